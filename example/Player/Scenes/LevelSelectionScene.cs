/*
 * Builds the level selection map scene and the battle log popup, and supplies Folder, which the
 * pause popup in GameAssets also uses. The scene has a car on a nine-node path, eight level
 * buttons tied to LevelName values, and the buttons that send messages to LevelSelectionScreen.
 * The battle log wires its briefing and heroes folders, per-hero animation objects and tabs to
 * BattleLog fields, then becomes a prefab. Both the hero list and the animation clips come from
 * Prefabs. Buttons are bound by target object and method name, so a renamed handler breaks only at
 * run time.
 */
using System;
using UnityEngine;
using PopupType = PopupManager.PopupType;

/// <summary>
/// The level_selection scene (the map with the eight level buttons, the car on its path, the heroes) and the
/// BATTLE_LOG popup.
/// </summary>
public static class LevelSelectionScene
{
    public static void Build()
    {
        Transform root = Ui.Root();
        // The scene holds the confirmation, battle log, settings and credits (CUSTOM) popups that
        // its buttons open.
        Ui.Popups(root, PopupType.CONFIRMATION, PopupType.BATTLE_LOG, PopupType.SETTINGS, PopupType.CUSTOM);
        Ui.Add<HeroController>("HeroController").PrefabList = Prefabs.Heroes();
        LevelSelectionPath path = Ui.Add<LevelSelectionPath>("MapPath");
        path.Car = Ui.Node("Car", path.transform);
        path.Car.AddComponent<exSprite>();
        path.Car.AddComponent<FlipSpriteByMovement>().MainCamera = root.GetComponent<Camera>();
        exSpriteAnimation smear = path.Car.AddComponent<exSpriteAnimation>();
        CarSmearAnimation car = path.Car.AddComponent<CarSmearAnimation>();
        // For each of the two character names, a looping clip "car_" plus the lowercase name is
        // added to the car's sprite animation. The smear entry refers to that clip by its name.
        car.smearAnimations = Array.ConvertAll(new[] { Character.CharacterName.Mordecai, Character.CharacterName.Rigby }, p_hero =>
        {
            exSpriteAnimClip clip = Prefabs.Clip("car_" + p_hero.ToString().ToLower());
            clip.wrapMode = WrapMode.Loop;
            smear.animations.Add(clip);
            return new CarSmearAnimation.SmearAnimation { CharacterName = p_hero, AnimationName = clip.name };
        });
        GameObject clouds = Ui.Node("Clouds");
        // The cloud mesh has four vertices, all at the origin. ScrollingUVs scrolls it only along
        // U, at 0.05.
        clouds.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[4] };
        clouds.AddComponent<MeshRenderer>();
        clouds.AddComponent<ScrollingUVs>().uvAnimationRate = new Vector2(0.05f, 0f);
        path.Nodes = new GameObject[9];
        path.LevelNode = new int[8];
        for (int i = 0; i < path.Nodes.Length; i++)
        {
            path.Nodes[i] = Ui.Node("Node" + i, path.transform);
            // Nodes snake across three rows of three, with row = i / 3 and z = row * 3. Even rows
            // run left to right (x = (i % 3) * 4) and odd rows run right to left (x = (2 - i % 3)
            // * 4). For example, i = 3 gives x = 8, z = 3, and i = 5 gives x = 0, z = 3.
            path.Nodes[i].transform.position = new Vector3((i / 3 % 2 == 0 ? i % 3 : 2 - i % 3) * 4f, 0f, i / 3 * 3f);
            if (i > 0)
            {
                // Node 0 is the start and belongs to no level, so level k sits on node k + 1.
                // LevelNode holds 1..8.
                path.LevelNode[i - 1] = i;
            }
        }
        LevelSelectionScreen screen = Ui.Add<LevelSelectionScreen>("LevelSelection", root);
        screen.CarObject = path.Car;
        screen.FullScreenIcon = Ui.Sprite(Ui.Button("FullScreen", root, screen.gameObject, "SetFullScreen"), "icon_fullscreen_on");
        Ui.Button("Settings", root, screen.gameObject, "ShowSettings");
        Ui.Button("Home", root, screen.gameObject, "GoHomeConfirmation");
        Ui.Button("Tutorial", root, screen.gameObject, "StartTutorialConfirmation");
        screen.Levels = new LevelSelectionScreen.LevelInfo[8];
        for (int i = 0; i < screen.Levels.Length; i++)
        {
            // Level buttons send SelectedLevel0 to SelectedLevel7 to the screen, zero-based, while
            // the node names run Level1 to Level8.
            GameObject button = Ui.Button("Level" + (i + 1), root, screen.gameObject, "SelectedLevel" + i);
            Ui.Sprite(button, "level_pin");
            // The pin highlight and the three star sprites are created inactive.
            Ui.Sprite("pin_highlight", Ui.Node("pin", button.transform).transform, "pin_highlight").gameObject.SetActive(false);
            GameObject stars = Ui.Node("Stars" + (i + 1), button.transform, false);
            for (int j = 1; j <= 3; j++)
            {
                Ui.Sprite("star_0" + j, stars.transform, "star_on").gameObject.SetActive(false);
            }
            // Level i maps to LevelName value i, the same mapping used by GameAssets' score table
            // and the battle log pictures.
            screen.Levels[i] = new LevelSelectionScreen.LevelInfo { Level = (LevelName)i, Button = button, StarsRibbon = stars };
        }
    }

    /// <summary>The battle log: briefing folder (stars, high score, time, kills, mission) and heroes folder.</summary>
    public static GameObject BattleLogPopup()
    {
        BattleLog log = Ui.Add<BattleLog>("BattleLogPopup");
        Transform root = log.transform;
        GameObject target = log.gameObject;
        log.BriefingFolder = Folder("Briefing", root);
        Transform briefing = log.BriefingFolder.transform;
        log.FolderStar01 = Ui.Sprite("Star1", briefing, "");
        log.FolderStar02 = Ui.Sprite("Star2", briefing, "");
        log.FolderStar03 = Ui.Sprite("Star3", briefing, "");
        log.FolderHighScore = Ui.Label("HighScore", briefing);
        log.FolderGameDuration = Ui.Label("Duration", briefing);
        log.FolderMinionsKilled = Ui.Label("MinionsKilled", briefing);
        log.LevelPicture = Ui.Sprite("LevelPicture", briefing, "");
        log.Pictures = new string[8];
        for (int i = 0; i < log.Pictures.Length; i++)
        {
            // The picture key for each of the eight levels is "picture_" plus the level's scene
            // name.
            log.Pictures[i] = "picture_" + ((LevelName)i).GetSceneName();
        }
        log.MissionDate = Ui.Label("MissionTitle", briefing);
        log.MissionDescription = Ui.Label("MissionDescription", briefing);
        log.HeroesFolder = Folder("Heroes", root);
        Transform heroes = log.HeroesFolder.transform;
        log.AvailableHeroes = Prefabs.Heroes();
        log.HeroAnimationObjects = new GameObject[log.AvailableHeroes.Length];
        // Each hero gets an Animation node holding the left and right turn clips, with a child
        // exSpriteAnimation holding its idle and two special clips.
        for (int i = 0; i < log.AvailableHeroes.Length; i++)
        {
            Animation turn = Ui.Add<Animation>("HeroTurn" + i, heroes);
            AddClip(turn, "change_hero_L");
            AddClip(turn, "change_hero_R");
            // The clip prefix is the hero's SelfCharacterName lowercased, so a hero named X uses
            // "x_idle", "x_special_01" and "x_special_02".
            string hero = log.AvailableHeroes[i].GetComponent<Hero>().SelfCharacterName.ToString().ToLower();
            exSpriteAnimation animation = Ui.Add<exSpriteAnimation>("HeroAnimation" + i, turn.transform);
            animation.gameObject.AddComponent<exSprite>();
            foreach (string clip in new[] { "_idle", "_special_01", "_special_02" })
            {
                animation.animations.Add(Prefabs.Clip(hero + clip, null, 1.5f));
            }
            log.HeroAnimationObjects[i] = animation.gameObject;
        }
        log.HeroBox = Ui.Node("HeroBox", heroes);
        log.HeroBox.AddComponent<TweenScale>();
        Transform box = log.HeroBox.transform;
        log.HeroName = Ui.Label("HeroName", box);
        log.HeroDescription = Ui.Label("HeroDescription", box);
        log.HeroStrength = Ui.Label("Strength", box);
        log.HeroDefense = Ui.Label("Defense", box);
        log.HeroSpeed = Ui.Label("Speed", box);
        log.HeroRange = Ui.Label("Range", box);
        log.HeroHealth = Ui.Label("Health", box);
        log.HeroLv1Sprite = Ui.Sprite("Lv1", box, "");
        log.HeroLv1Label = Ui.Label("Lv1Bonus", box);
        log.HeroLv2Sprite = Ui.Sprite("Lv2", box, "");
        log.HeroLv2Label = Ui.Label("Lv2Bonus", box);
        // Levels 3 and 5 are buttons that send ShowSpecial1 and ShowSpecial2 to open SpecialInfo.
        // Levels 1, 2 and 4 are plain sprites with bonus labels.
        log.HeroLv3Sprite = Ui.Sprite(Ui.Button("Special1", box, target, "ShowSpecial1"), "");
        log.HeroLv4Sprite = Ui.Sprite("Lv4", box, "");
        log.HeroLv4Label = Ui.Label("Lv4Bonus", box);
        log.HeroLv5Sprite = Ui.Sprite(Ui.Button("Special2", box, target, "ShowSpecial2"), "");
        log.HeroBoxLv1Label = Ui.Label("Lv1Box", box);
        log.HeroBoxLv2Label = Ui.Label("Lv2Box", box);
        log.HeroBoxLv3Label = Ui.Label("Lv3Box", box);
        log.HeroBoxLv4Label = Ui.Label("Lv4Box", box);
        log.HeroBoxLv5Label = Ui.Label("Lv5Box", box);
        log.SpecialInfo = Ui.Node("SpecialInfo", heroes);
        log.SpecialInfo.AddComponent<TweenScale>();
        log.SpecialInfoIcon = Ui.Sprite("SpecialIcon", log.SpecialInfo.transform, "");
        log.SpecialInfoName = Ui.Label("SpecialName", log.SpecialInfo.transform);
        log.SpecialInfoDescription = Ui.Label("SpecialDescription", log.SpecialInfo.transform);
        Ui.Button("CloseSpecialInfo", log.SpecialInfo.transform, target, "CloseSpecialInfo");
        Ui.Button("HeroLeft", heroes, target, "ChangeHeroLeft");
        Ui.Button("HeroRight", heroes, target, "ChangeHeroRight");
        GameObject tabs = Ui.Node("Tabs", root);
        // Both tabs are children of one node, and BattleLog rotates that node with this tween.
        log.ButtonsRotation = tabs.AddComponent<TweenRotation>();
        // Ui.Button returns a GameObject, and a UIButton is added to it so BattleLog can reference
        // the tab as a UIButton.
        log.BriefingTab = Ui.Button("BriefingTab", tabs.transform, target, "ChangeToBriefingTab").AddComponent<UIButton>();
        log.HeroesTab = Ui.Button("HeroesTab", tabs.transform, target, "ChangeToHeroesTab").AddComponent<UIButton>();
        Ui.Button("StartBattle", root, target, "StartLevel");
        Ui.Button("CloseBattleLog", root, target, "CloseBattleLog");
        return Host.MakePrefab(log.gameObject);
    }

    /// <summary>
    /// A folder is a node with an Animation holding one clip. The battle log folders use the
    /// default clip, and the pause popup passes its own clip.
    /// </summary>
    public static GameObject Folder(string p_name, Transform p_parent, string p_clip = "change_folder_card")
    {
        Animation animation = Ui.Add<Animation>(p_name, p_parent);
        AddClip(animation, p_clip);
        return animation.gameObject;
    }

    private static void AddClip(Animation p_animation, string p_name)
    {
        // The clip is registered under its own name, so callers play it by that same string.
        p_animation.AddClip(Ui.Clip<AnimationClip>(p_name, 0.5f), p_name);
    }
}
