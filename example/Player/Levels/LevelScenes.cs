/*
 * Builds every playable level scene in code from a compact table of level records. Register hands
 * the host one builder per scene name, and Build lays out, in order, the UI root and popups, the
 * forked lane with its spawners and two bases, the towers, the camera, the game controller, the
 * HUD, the goals and the start, end and music controllers. Objects built early, such as the path,
 * spawner, bases and HUD nodes, are wired into controllers made later, so the steps depend on that
 * order. Reusable pieces such as popups, labels and buttons come from the Prefabs cache and are
 * built once per key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Name = Character.CharacterName;
using PopupType = PopupManager.PopupType;

/// <summary>What makes one level: its towers, waves, intel, goals and whether the season's boss holds the end.</summary>
public class LevelData
{
    /// <summary>
    /// The text before the first underscore is the season: "fall_1.2" gives "fall", and "tutorial"
    /// has no underscore so it gives "tutorial". Build uses the season to pick the boss, and the
    /// full name as the game-start label and its cache key.
    /// </summary>
    public string Scene;
    /// <summary>
    /// Upper- and lower-case letters are counted separately, and their order within each case
    /// decides where each tower stands.
    /// </summary>
    public string Towers;       // a letter a tower: R ranged, A area, I ice, L laser; lower case: the heroes' tower
    /// <summary>
    /// Each string becomes one SpawnGroup, and each letter a minion prefab in that group; a letter
    /// outside MRHGP makes Prefabs.Minion throw.
    /// </summary>
    public string[] Waves;      // a letter a minion: M melee, R ranged, H hot dog, G golem, P paper
    /// <summary>
    /// L builds this with empty entries removed, so an empty source string gives a zero-length
    /// array and also marks the level as a boss level.
    /// </summary>
    public string[] Waves2;     // the waves once the wall is down
    /// <summary>
    /// Each entry is parsed into a CharacterName when the scene is built, so a name that is not a
    /// member of that enum throws there.
    /// </summary>
    public string[] Intel;      // the intel popups of the intro
    public int Minions;         // sub-goal A: minions to defeat
    public int HeroLevel;       // sub-goal B: the level both heroes reach
    /// <summary>
    /// L sets this from whether the second-wave string is empty, not from a separate argument.
    /// </summary>
    public bool Boss;           // the boss instead of the enemy base and its wall
    public bool Tutorial;       // the heroes stand in the scene (GameController.IsTutorialLevel)
}

/// <summary>
/// The level scenes: one builder fed with each level's data. The lane runs along x from the enemy base (x 15) to the
/// heroes' base (x -15) and forks in two; the camera looks down from behind; the UI root stands apart below the world.
/// </summary>
public static class LevelScenes
{
    /// <summary>
    /// The last entry counts as the final level (GameController.IsLastLevel). The second-wave
    /// string doubles as the boss switch: "fall_1.4" passes "", so it gets Boss true and no wall.
    /// </summary>
    public static readonly LevelData[] Levels =
    {
        L("fall_1.1", "RR", "MM MR", "MMR", "EnemyMelee EnemyRanged", 6, 2),
        L("fall_1.2", "RAr", "MR MH", "MRH", "EnemyHotDog TowerArea", 8, 2),
        L("fall_1.3", "RIa", "MRH MMR", "MMRH", "TowerSlow", 10, 3),
        L("fall_1.4", "ra", "MR MH", "", "BossFall GolemMinion", 8, 3),
        L("winter_2.1", "RL", "MR MRH", "MMRH", "TowerLaser", 8, 3),
        L("winter_2.2", "RILr", "MMR MRH", "MRRH", "EnemyRanged", 10, 4),
        L("winter_2.3", "RAIL", "MRH MMRH", "MMRRH", "EnemyHotDog", 12, 4),
        L("winter_2.4", "ria", "MRH", "", "BossWinter PaperMinion", 10, 5)
    };

    /// <summary>The tutorial's level.</summary>
    public static readonly LevelData Tutorial = L("tutorial", "Rr", "M MR", "MR", "EnemyMelee", 3, 2, true);

    /// <summary>
    /// Flat triples of enum name, title and description. Intel() reads them three at a time, so the
    /// length must stay a multiple of three; eleven triples give eleven descriptions. Each first
    /// entry must be a name that Prefabs.Of can build.
    /// </summary>
    private static readonly string[] s_intel =
    {
        "EnemyMelee", "Melee minion", "Walks the lanes and hits whatever stands in its way.",
        "EnemyRanged", "Ranged minion", "Shoots from afar, prank machines included.",
        "EnemyHotDog", "Hot dog", "Runs for your base; prank machines ignore it.",
        "GolemMinion", "Golem", "Called by Death: slow and tough.",
        "PaperMinion", "Paper minion", "Called by Santa: quick, and it shoots.",
        "TowerRanged", "Prank machine", "Shoots heroes in range. Destroy it and build your own.",
        "TowerArea", "Blast machine", "Its shots hurt all around the target.",
        "TowerSlow", "Ice machine", "Its shots slow down whatever they hit.",
        "TowerLaser", "Laser machine", "Slow to fire, hits hard.",
        "BossFall", "Death", "Shoots and calls golems; hurt, he smashes and summons.",
        "BossWinter", "Santa", "Shoots and calls paper minions; hurt, he smashes and summons."
    };

    /// <summary>
    /// Registers each of the eight levels plus the tutorial under its scene name; the scene is only
    /// built when the host calls the registered delegate.
    /// </summary>
    public static void Register()
    {
        // The tutorial is appended after the season levels, so it is registered but is never the
        // last entry of Levels.
        foreach (LevelData level in Levels.Concat(new[] { Tutorial }))
        {
            Host.RegisterScene(level.Scene, () => Build(level));
        }
    }

    /// <summary>
    /// Builds one complete scene for p_level. Later steps read objects made by earlier ones, for
    /// example the spawner, bases and Characters root that the game controller and spawners are
    /// given, so the order of the regions matters.
    /// </summary>
    public static void Build(LevelData p_level)
    {
        // Only "winter" changes anything below; every other season, the tutorial included, gets
        // the fall boss and golem wave.
        string season = p_level.Scene.Split('_')[0];
        Transform ui = Ui.Root();
        // The config indices set below follow this argument order: 2 is INTEL, 3 VICTORY and 4
        // DEFEAT.
        PopupManager popups = Ui.Popups(ui, PopupType.CONFIRMATION, PopupType.PAUSE, PopupType.INTEL, PopupType.VICTORY, PopupType.DEFEAT);
        // These three popup prefabs are cached by Prefabs.Get, so every later scene reuses the
        // instance built the first time.
        popups.PopupConfigs[2].Prefab = Intel();
        popups.PopupConfigs[3].Prefab = Victory();
        popups.PopupConfigs[4].Prefab = Defeat();
        Ui.Add<HeroController>("HeroController").PrefabList = Prefabs.Heroes();
        InputController input = Ui.Add<InputController>("InputController");
        input.InputPivot = Ui.Node("InputPivot").transform;
        Ui.Feedback(input.gameObject, "click");
        // The box spans x -30 to 30, z -15 to 15, and y -1 to 0, so its top face lies at ground
        // height y 0.
        BoxCollider ground = Ui.Add<BoxCollider>("Ground");
        ground.center = new Vector3(0f, -0.5f, 0f);
        ground.size = new Vector3(60f, 1f, 30f);
        Transform characters = Ui.Node("Characters").transform, towers = Ui.Node("Towers").transform, bases = Ui.Node("Bases").transform;
        if (p_level.Tutorial)
        {
            // In the tutorial both hero prefabs are instantiated at x -12, next to the heroes'
            // base, and parented under Characters.
            Array.ForEach(Prefabs.Heroes(), p_hero => ((GameObject)UnityEngine.Object.Instantiate(p_hero, new Vector3(-12f, 0f, 0f), Quaternion.identity)).transform.parent = characters);
        }

        #region Lane, spawners, bases
        Path path = Ui.Add<Path>("Path");
        // Start runs from x 12.5 to 7 and End from -7 to -12.5; the two lanes between them cover x
        // 5 to -5, North at z 2.5 to 3 and South at z -2.5 to -3.
        Section start = Section(path.transform, "Start", 12.5f, 0f, 9f, 0f, 7f, 0f), end = Section(path.transform, "End", -7f, 0f, -10f, 0f, -12.5f, 0f);
        Section[] lanes = { Section(path.transform, "North", 5f, 2.5f, 0f, 3f, -5f, 2.5f), Section(path.transform, "South", 5f, -2.5f, 0f, -3f, -5f, -2.5f) };
        path.StartSection = start;
        // Start's Next and End's Previous share this one array instance, so both ends see the same
        // two lanes.
        start.Next = end.Previous = lanes;
        lanes[0].Previous = lanes[1].Previous = new[] { start };
        lanes[0].Next = lanes[1].Next = new[] { end };
        // The first-wave groups come from p_level.Waves; Spawner places the controller at x 13,
        // just behind the lane start.
        Spawner spawner = Spawner<Spawner>("SpawnController", characters, path, p_level.Waves);
        // The second waves are children of the same spawner object; on boss levels Waves2 is
        // empty, so this is a zero-length array.
        spawner.Groups2 = Waves(spawner, p_level.Waves2);
        spawner.StartDelay = 3f;
        // The heroes' base has 300 health and a 4.5 range, and fires a ranged 6-damage shot every
        // 1.2 s; its intro clip lasts 1.5 s.
        Character heroBase = Prefabs.Actor<Character>("HeroBase", Name.BaseHero, Character.CharacterType.Base, false, Prefabs.BaseLayer, 3f,
            Prefabs.Stats(300f, 0f, 4.5f, 0), null, Prefabs.Attack("base_shot", 6f, 4.5f, 1.2f, true), Prefabs.Clip("hero_base_intro", null, 1.5f));
        heroBase.transform.parent = bases;
        heroBase.transform.position = new Vector3(-15f, 0f, 0f);
        Character enemyBase;
        EnemyWall wall = null;
        if (p_level.Boss)
        {
            // The boss is a fresh instance of the cached season prefab and is named after its own
            // enum value, for example BossWinter.
            enemyBase = ((GameObject)UnityEngine.Object.Instantiate(Prefabs.Boss(season == "winter"))).GetComponent<Boss>();
            enemyBase.name = enemyBase.SelfCharacterName.ToString();
            // The string goes into the params array as a single wave, so "PP" is one group of two
            // paper minions and "GG" one of two golems.
            enemyBase.BossSpawnController = Spawner<BossSpawner>("BossSpawner", characters, path, season == "winter" ? "PP" : "GG");
        }
        else
        {
            // The enemy base fires slightly slower than the heroes' base (1.5 s against 1.2 s) and
            // rewards 500 score.
            enemyBase = Prefabs.Actor<Character>("EnemyBase", Name.BaseEnemy, Character.CharacterType.Base, true, Prefabs.BaseLayer, 3f,
                Prefabs.Stats(300f, 0f, 4.5f, 0, 0, 500), null, Prefabs.Attack("base_shot", 6f, 4.5f, 1.5f, true));
            Prefabs.Node("camera", Prefabs.Node("pivots", enemyBase.transform).transform);
            wall = Ui.Add<EnemyWall>("EnemyWall");
            // The clip is registered under the wall's WallAnimation name, so playing that name on
            // this Animation finds it.
            Ui.Add<Animation>("WallAnimation", wall.transform).AddClip(Ui.Clip<AnimationClip>(wall.WallAnimation, 1f), wall.WallAnimation);
            // The block carries a NavMeshObstacle, so agents are kept off the wall's spot at x 12
            // while the block is active.
            wall.DisableObjectOnDestroy = Ui.Node("WallBlock", wall.transform);
            wall.DisableObjectOnDestroy.AddComponent<exSprite>();
            wall.DisableObjectOnDestroy.AddComponent<NavMeshObstacle>();
            wall.transform.position = new Vector3(12f, 0f, 0f);
        }
        // A null parent makes the egg a scene root, placed behind the heroes' base on the north
        // side (x -13, z 6).
        GameObject egg = Prefabs.Node("EasterEgg", null, -13f, 0f, 6f);
        egg.layer = LayerMask.NameToLayer("EasterEgg");
        egg.AddComponent<BoxCollider>();
        egg.AddComponent<exSprite>();
        EasterEggController easter = egg.AddComponent<EasterEggController>();
        easter.IdleAnimation = Prefabs.Clip("egg_idle");
        easter.ReactionAnimation = Prefabs.Clip("egg_reaction");
        // Both clips are also listed on the sprite animation, so the controller's idle and
        // reaction clips can be played by it.
        egg.AddComponent<exSpriteAnimation>().animations.AddRange(new[] { easter.IdleAnimation, easter.ReactionAnimation });
        // A trigger where the enemies enter the lane; nothing in the game listens to it, so the start prints what it sees.
        SphereCollider zone = Prefabs.Node("Gate", null, 10f, -0.9f, 0f).AddComponent<SphereCollider>();
        zone.isTrigger = true;
        zone.radius = 1f;
        TriggerComponent gate = zone.gameObject.AddComponent<TriggerComponent>();
        // The mask holds only layer 10, the enemy layer, which is 1024; minions and bosses have
        // their colliders on that layer.
        gate.Target.value = 1 << Prefabs.EnemyLayer;
        // The collider's parent is named because Prefabs puts each character's collider on a child
        // object, so the parent is the character itself.
        gate.OnEnter = p_collider => Debug.Log(gate.name + ": " + p_collider.transform.parent.name + " entered the lane");
        enemyBase.transform.parent = bases;
        enemyBase.transform.position = new Vector3(15f, 0f, 0f);
        int enemies = 0, ours = 0;
        // Worked for "RILr": R (enemy index 0) stands at (5, 5), I (1) at (5, -5), L (2) at (0,
        // 5), and the lower-case r (ours index 0) at (-9, 2.8). Enemy towers step 5 toward the
        // heroes every two, ours step 4 toward the enemy, alternating north and south.
        foreach (char kind in p_level.Towers)
        {
            bool enemy = char.IsUpper(kind);
            // Each case keeps its own counter, so heroes' towers start their layout at index 0 no
            // matter how many enemy towers come before them.
            int index = enemy ? enemies++ : ours++;
            Tower tower = ((GameObject)UnityEngine.Object.Instantiate(Prefabs.Tower(char.ToUpper(kind)))).GetComponent<Tower>();
            // The counters are already incremented here, so the suffix is the 1-based position
            // across both kinds: "RILr" gives TowerRanged1, TowerSlow2, TowerLaser3 and
            // TowerRanged4.
            tower.name = tower.SelfCharacterName.ToString() + (enemies + ours);
            tower.IsEnemy = enemy;
            tower.transform.parent = towers;
            tower.transform.position = new Vector3(enemy ? 5f - 5f * (index / 2) : -9f + 4f * (index / 2), 0f, (index % 2 == 0 ? 1f : -1f) * (enemy ? 5f : 2.8f));
        }
        #endregion

        #region Camera and game
        Path intro = Ui.Add<Path>("CameraPath");
        // A single straight section along z 0, from the heroes' end at x -12 to x 13 near the
        // enemy base, used as the camera's intro path.
        intro.StartSection = Section(intro.transform, "Intro", -12f, 0f, 0f, 0f, 13f, 0f);
        // This path is only followed by the camera, so no lane mesh is generated for it.
        intro.StartSection.DoGenerateMesh = false;
        CameraController view = Ui.Add<CameraController>("CameraController");
        view.Distance = -8f;
        view.HasBoss = p_level.Boss;
        view.CurrentCamera = Ui.Add<Camera>("Camera", view.transform);
        view.CurrentCamera.gameObject.tag = "MainCamera";
        // With the rig at (-12, 10, -8) and the camera pitched down 50°, the view starts above the
        // heroes' base, looking down from behind.
        view.CurrentCamera.transform.localRotation = Quaternion.Euler(50f, 0f, 0f);
        view.transform.position = new Vector3(-12f, 10f, -8f);
        GameController game = Ui.Add<GameController>("GameController");
        Ui.Feedback(game.gameObject, "swap");
        game.m_gameEventTracker = game.gameObject.AddComponent<GameEventTracker>();
        game.CharactersRoot = characters.gameObject;
        game.TowersRoot = towers.gameObject;
        game.HeroSpawnPoint = Prefabs.Node("HeroSpawnPoint", null, -12f).transform;
        game.SwapPivot = Ui.Node("SwapPivot").transform;
        game.HeroBase = heroBase;
        game.EnemyBase = enemyBase;
        game.m_cameraController = view;
        game.m_spawnerController = spawner;
        game.IsTutorialLevel = p_level.Tutorial;
        // A reference comparison against the last table entry, so only winter_2.4 is the last
        // level; the tutorial never is.
        game.IsLastLevel = p_level == Levels[Levels.Length - 1];
        #endregion

        #region HUD
        Transform hud = Ui.Node("Hud", ui).transform;
        SpecialsHudController specials = Ui.Add<SpecialsHudController>("Specials", hud);
        // The number picks the button's message: 1 calls ActionButton0 and 2 calls ActionButton1
        // on the specials controller.
        specials.AttackHud1 = Special(specials, 1);
        specials.AttackHud2 = Special(specials, 2);
        specials.ReturnBaseButtonCollider = Ui.Button("Return", specials.transform, specials.gameObject, "ActionReturn").collider;
        specials.ReturnBaseCooldown = Ui.Sprite("ReturnCooldown", specials.transform, "return_cooldown");
        game.HudController = Ui.Add<HeroHudController>("Heroes", hud);
        // A single portrait button serves both heroes; tapping it sends SwitchHero to the game
        // controller.
        game.HudController.Portraits = new[] { Ui.Button("Swap", game.HudController.transform, game.gameObject, "SwitchHero").collider };
        MenuController menu = Ui.Add<MenuController>("Menu", hud);
        Ui.Button("Pause", menu.transform, menu.gameObject, "PauseGame");
        menu.fullscreenIcon = Ui.Sprite(Ui.Button("FullScreen", menu.transform, menu.gameObject, "ToggleFullscreen"), "icon_fullscreen_on");
        GameObject minimap = Ui.Add<MinimapController>("Minimap", hud).gameObject;
        TowerController builder = Ui.Add<TowerController>("TowerController");
        // The builder gets the Tower components of the cached prefabs, not scene instances, and
        // all four kinds are made available.
        builder.RangedTower = Prefabs.Tower('R').GetComponent<Tower>();
        builder.AreaTower = Prefabs.Tower('A').GetComponent<Tower>();
        builder.IceTower = Prefabs.Tower('I').GetComponent<Tower>();
        builder.LaserTower = Prefabs.Tower('L').GetComponent<Tower>();
        builder.IsRangedTowerAvailable = builder.IsAreaTowerAvailable = builder.IsIceTowerAvailable = builder.IsLaserTowerAvailable = true;
        TowerBuildUIController build = Ui.Add<TowerBuildUIController>("TowerBuild", hud);
        // The build UI uses the Camera component on the UI root, which the ui transform is
        // expected to have.
        build.GameUICamera = ui.GetComponent<Camera>();
        build.Controller = builder;
        build.Minimap = minimap.GetComponent<MinimapController>();
        build.TowersParent = towers.gameObject;
        // Cached under "BuildButton", so every scene reuses the first button prefab.
        build.Button = Prefabs.Get("BuildButton", () =>
        {
            GameObject button = Ui.Node("BuildButton");
            button.layer = Ui.UILayer;
            button.AddComponent<BoxCollider>();
            button.AddComponent<BuildButtonUIController>();
            Ui.Sprite("Icon", button.transform, "build_repair");
            return button;
        }).GetComponent<BuildButtonUIController>();
        // The label prefab removes itself 2 s after it is spawned.
        Ui.Add<LevelUpListener>("LevelUp", hud).LevelUpPrefab = Expiring("LevelUpLabel", "LEVEL UP!", 2f);
        WallIsDownView wallView = Ui.Add<WallIsDownView>("WallIsDown", Ui.Node("Alerts", hud).transform);
        wallView.Wall = wallView.gameObject;
        Ui.Sprite(wallView.Wall, "wall_down");
        wallView.Wall.AddComponent<UISpriteAnimation>();
        wallView.Label = Ui.Label("Label", wallView.transform, "The wall is down!").gameObject;
        // Both alert parts start fully transparent, and their alpha tweens start from 0 and stay
        // disabled until something enables them.
        foreach (GameObject faded in new[] { wallView.Wall, wallView.Label })
        {
            faded.GetComponent<UIWidget>().alpha = 0f;
            TweenAlpha fade = faded.AddComponent<TweenAlpha>();
            fade.from = 0f;
            fade.enabled = false;
        }
        // The label grows over 3 s, then calls Deactivate on the alert object to end the alert.
        TweenScale grow = wallView.Label.AddComponent<TweenScale>();
        grow.duration = 3f;
        grow.eventReceiver = wallView.gameObject;
        grow.callWhenFinished = "Deactivate";
        grow.enabled = false;
        if (p_level.Tutorial)
        {
            TutorialHud(hud, menu.gameObject);
        }
        #endregion

        #region Goals, start, end, music
        GoalController goals = Ui.Add<GoalController>("GoalController");
        goals.EnemyWall = wall;
        goals.GoalUpdate = Ui.Node("GoalUpdate", hud);
        goals.m_tween = goals.GoalUpdate.AddComponent<TweenPosition>();
        goals.m_tween.enabled = false;
        Transform texts = Ui.Node("texts", goals.GoalUpdate.transform).transform;
        Ui.Label("mission_description", texts);
        Ui.Label("mission_steps", texts);
        Ui.Sprite("fill", Ui.Node("misison_progress", goals.GoalUpdate.transform).transform, "progress_fill");
        // A boss level is won by killing the boss named by the enemy base's own enum value;
        // otherwise every tower must be conquered, and the wall is passed in as well.
        if (p_level.Boss)
        {
            BossKill kill = Ui.Add<BossKill>("MainGoal", goals.transform);
            kill.BossName = enemyBase.SelfCharacterName;
            goals.MainGoal = kill;
        }
        else
        {
            ConqueredTowers conquer = Ui.Add<ConqueredTowers>("MainGoal", goals.transform);
            conquer.ConquerAllTowers = true;
            goals.MainGoal = conquer;
        }
        DestroyedMinions minions = Ui.Add<DestroyedMinions>("SubGoalA", goals.transform);
        minions.MinionsToDestroy = p_level.Minions;
        LevelUpUntilLevel levelUp = Ui.Add<LevelUpUntilLevel>("SubGoalB", goals.transform);
        // Sub-goal B needs both heroes at HeroLevel, for example level 4 on winter_2.2.
        levelUp.CharactersToLevelUp = new List<Name> { Name.Mordecai, Name.Rigby };
        levelUp.TargetLevel = p_level.HeroLevel;
        goals.SubGoals = new VictoryCondition[] { minions, levelUp };
        GameStartController gameStart = Ui.Add<GameStartController>("GameStart");
        // The countdown prefab removes itself after 5 s and is cached, so later scenes reuse it.
        gameStart.CountdownPrefab = Prefabs.Get("Countdown", () =>
        {
            GameObject countdown = Ui.Node("Countdown");
            countdown.AddComponent<AutoDestroy>().TimeToDestroy = 5f;
            Ui.Label("count", Ui.Node("numbers", countdown.transform).transform);
            return countdown;
        });
        // Worked: "winter_2.3" shows "WINTER 2.3" for 3 s. The scene name is the cache key, so
        // each scene keeps its own label prefab.
        gameStart.GameStartLabelPrefab = Expiring(p_level.Scene, p_level.Scene.Replace('_', ' ').ToUpper(), 3f);
        gameStart._inputController = input;
        gameStart.HudAnchor = hud.gameObject;
        gameStart.CameraPathIntro = intro;
        // "EnemyHotDog TowerArea" gives two intel popups in that order; an unknown name throws at
        // this point.
        gameStart.PopupDescriptions = Array.ConvertAll(p_level.Intel, p_name => (Name)Enum.Parse(typeof(Name), p_name));
        EndGameController endGame = Ui.Add<EndGameController>("EndGame");
        endGame.Hud = hud.gameObject;
        endGame.Menu = menu.gameObject;
        endGame.Minimap = minimap;
        endGame.VictoryObject = Ui.Label("Victory", ui, "VICTORY").gameObject;
        endGame.DefeatObject = Ui.Label("Defeat", ui, "DEFEAT").gameObject;
        // Both end labels start hidden.
        endGame.VictoryObject.SetActive(false);
        endGame.DefeatObject.SetActive(false);
        MusicController music = Ui.Add<MusicController>("Music");
        music.Themes = new List<MusicController.SceneTheme>();
        // The themes are keyed by the season part of the scene name: "fall" plays music_fall with
        // ambience_fall.
        foreach (string theme in new[] { "fall", "winter", "tutorial" })
        {
            music.Themes.Add(new MusicController.SceneTheme { SceneTypeName = theme, ThemeAudioName = "music_" + theme, AmbientAudioName = "ambience_" + theme });
        }
        // The whole UI tree is moved 100 units below the world.
        ui.position = new Vector3(0f, -100f, 0f);
        #endregion
    }

    /// <summary>
    /// The tutorial: blocks of steps, each a hint shown while it waits for its event; the last step first hurts the
    /// heroes and their towers (the TutorialStep event) and waits for a repair. Once done, the way to the map shows.
    /// </summary>
    private static void TutorialHud(Transform p_hud, GameObject p_menu)
    {
        TutorialController tutorial = Ui.Add<TutorialController>("Tutorial", p_hud);
        tutorial.TutorialBlocks = new[] { Block(tutorial, "Basics", "Move:Tap the ground to move.", "HeroSwap:Tap the portrait to swap heroes."),
            Block(tutorial, "Skills", "SpecialAttack:Use a special or return to base.", "TowerRepaired:Your machine is hit! Tap its button to repair it.") };
        // The second step of the Skills block is the TowerRepaired step, the one whose
        // TutorialStep event hurts the heroes and their towers.
        tutorial.TutorialBlocks[1].Steps[1].FireTutorialStep = true;
        TutorialObjectSelector selector = Ui.Add<TutorialObjectSelector>("TutorialSelector", p_hud);
        // The label and the map button are shown in turn, depending on whether the tutorial has
        // been completed.
        selector.InactiveIfTutorialComplete = Ui.Label("TutorialGoal", p_hud, "Finish the tutorial to open the map.").gameObject;
        selector.ActiveIfTutorialComplete = Ui.Button("ToMap", p_hud, p_menu, "GoHome");
    }

    /// <summary>A block of steps given as "EVENT:hint".</summary>
    private static TutorialBlock Block(TutorialController p_tutorial, string p_name, params string[] p_steps)
    {
        TutorialBlock block = Ui.Add<TutorialBlock>(p_name, p_tutorial.transform);
        block._steps = p_steps.Select(p_step =>
        {
            // The event name before the colon also names the label object, and only the first
            // piece after it becomes the hint, so a hint containing a second colon would be cut
            // short there.
            string[] parts = p_step.Split(':');
            TutorialStep step = Ui.Label(parts[0], block.transform, parts[1]).gameObject.AddComponent<TutorialStep>();
            // The name must be a GameEventType member, for example Move or HeroSwap, or Enum.Parse
            // throws.
            step.CompleteOn = (GameEventType)Enum.Parse(typeof(GameEventType), parts[0]);
            return step;
        }).ToList();
        return block;
    }

    /// <summary>
    /// Packs one level's table row. Waves is split without removing empty entries, while Waves2
    /// drops them, so "" gives no second waves and sets Boss. For the tutorial, p_tutorial defaults
    /// to false elsewhere.
    /// </summary>
    private static LevelData L(string p_scene, string p_towers, string p_waves, string p_waves2, string p_intel, int p_minions, int p_heroLevel, bool p_tutorial = false)
    {
        return new LevelData { Scene = p_scene, Towers = p_towers, Waves = p_waves.Split(' '), Waves2 = p_waves2.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries),
            Intel = p_intel.Split(' '), Minions = p_minions, HeroLevel = p_heroLevel, Boss = p_waves2 == "", Tutorial = p_tutorial };
    }

    /// <summary>A section of a path through the nodes at the (x, z) pairs of p_xz.</summary>
    private static Section Section(Transform p_parent, string p_name, params float[] p_xz)
    {
        Section section = Ui.Add<Section>(p_name, p_parent);
        // Six floats give three nodes; any trailing odd value is ignored by the integer division.
        section.Nodes = new Node[p_xz.Length / 2];
        for (int i = 0; i < section.Nodes.Length; i++)
        {
            // Each pair is read as (x, z), with y fixed at 0, and every node is 2 wide.
            section.Nodes[i] = Prefabs.Node("node" + i, section.transform, p_xz[2 * i], 0f, p_xz[2 * i + 1]).AddComponent<Node>();
            section.Nodes[i].Width = 2f;
        }
        return section;
    }

    /// <summary>
    /// Shared by the level spawner and the boss spawner; both start at (13, 0, 0) and send their
    /// minions along the same lane path.
    /// </summary>
    private static T Spawner<T>(string p_name, Transform p_characters, Path p_path, params string[] p_waves) where T : Spawner
    {
        T spawner = Ui.Add<T>(p_name);
        spawner.transform.position = new Vector3(13f, 0f, 0f);
        spawner.CharactersRoot = p_characters;
        spawner.DestinationPath = p_path;
        spawner.Groups = Waves(spawner, p_waves);
        return spawner;
    }

    private static SpawnGroup[] Waves(Spawner p_spawner, string[] p_waves)
    {
        // Each wave string becomes a child SpawnGroup that waits 10 s and then releases one minion
        // every 1.5 s: "MRH" spawns melee, ranged and hot dog, 1.5 s apart.
        return Array.ConvertAll(p_waves, p_wave =>
        {
            SpawnGroup group = Ui.Add<SpawnGroup>("Wave", p_spawner.transform);
            group.InitialDelay = 10f;
            group.IntervalBetweenSpawns = 1.5f;
            // The characters are the cached prefab transforms, so every group with the same letter
            // shares one prefab.
            group.Characters = Array.ConvertAll(p_wave.ToCharArray(), p_kind => Prefabs.Minion(p_kind).transform);
            return group;
        });
    }

    private static SpecialHud Special(SpecialsHudController p_hud, int p_number)
    {
        SpecialHud special = Ui.Add<SpecialHud>("SpecialHud" + p_number, p_hud.transform);
        special.gameObject.AddComponent<TweenScale>().enabled = false;
        special.SpecialLocked = Ui.Sprite("Locked", special.transform, "special_lock").gameObject;
        special.SpecialCooldown = Ui.Sprite("Cooldown", special.transform, "special_cooldown");
        // The button sends ActionButton0 or ActionButton1 to the specials controller, one less
        // than p_number.
        GameObject button = Ui.Button("Special" + p_number, special.transform, p_hud.gameObject, "ActionButton" + (p_number - 1));
        special.SpecialButton = button.AddComponent<UIButton>();
        button.AddComponent<UIButtonScale>();
        // Icon and frame start with no sprite name.
        special.SpecialIcon = Ui.Sprite("Icon", special.transform, "");
        special.SpecialBase = Ui.Sprite("Frame", special.transform, "");
        special.UnlockAnimation = Ui.Node("Unlock", special.transform, false);
        return special;
    }

    /// <summary>A label prefab that goes away after p_time.</summary>
    private static GameObject Expiring(string p_name, string p_text, float p_time)
    {
        // Cached by p_name, so a second call with the same name returns the first prefab and its
        // text, even if p_text differs.
        return Prefabs.Get(p_name, () =>
        {
            UILabel label = Ui.Label(p_name, null, p_text);
            label.gameObject.AddComponent<AutoDestroy>().TimeToDestroy = p_time;
            return label.gameObject;
        });
    }

    #region Popups
    /// <summary>The intel popup: a description of each enemy, its numbers read from its prefab.</summary>
    private static GameObject Intel()
    {
        return Prefabs.Get("IntelPopup", () =>
        {
            PopupControl control = Ui.Popup("IntelPopup", PopupType.INTEL);
            PopupDescription intel = control.gameObject.AddComponent<PopupDescription>();
            foreach (string field in new[] { "Title", "Description", "Damage", "Range", "AttackSpeed", "Cooldown", "CooldownHealthLabel" })
            {
                // Each label is assigned to the PopupDescription field of the same name through
                // Ui.Set.
                Ui.Set(intel, field, Ui.Label(field, control.transform));
            }
            intel.Icon = Ui.Sprite("Icon", control.transform, "");
            intel.CooldownFieldID = "Cooldown";
            intel.HealthFieldID = "Health";
            control.CloseButton = Ui.Button("Close", control.transform, null, null);
            intel.Descriptions = new PopupDescription.PopupDescriptionInfo[s_intel.Length / 3];
            for (int i = 0; i < intel.Descriptions.Length; i++)
            {
                // The enemy's prefab is built here through Prefabs.Of if it is not cached yet, so
                // opening the intel prefab also builds every described character.
                Name who = (Name)Enum.Parse(typeof(Name), s_intel[3 * i]);
                Character enemy = Prefabs.Of(who).GetComponent<Character>();
                // Bosses are made without a basic attack, so they fall back to their first phase's
                // first attack; for either boss that is boss_shoot, giving "12" damage and "4s".
                AttackData attack = enemy.AttackBasic ?? ((Boss)enemy).BossPhases[0].AttackList[0];
                // The sprite name is the lower-cased enum name: EnemyMelee gives intel_enemymelee.
                intel.Descriptions[i] = new PopupDescription.PopupDescriptionInfo { EnemyType = who, TitleID = s_intel[3 * i + 1], DescriptionID = s_intel[3 * i + 2],
                    DamageID = attack.Damage.ToString(), RangeID = enemy.Stats.Range.ToString(), AttackSpeedID = attack.Cooldown + "s", CooldownID = enemy.Stats.Health.ToString(),
                    spriteName = "intel_" + who.ToString().ToLower(), IsBoss = enemy is Boss, IsCooldownField = false };
            }
            return control.gameObject;
        });
    }

    /// <summary>The victory popup: time, kills and score counting up, stars, the three goals, next level, replay and home.</summary>
    private static GameObject Victory()
    {
        return Prefabs.Get("VictoryPopup", () =>
        {
            PopupControl control = Ui.Popup("VictoryPopup", PopupType.VICTORY);
            Transform root = control.transform;
            VictoryScreen screen = control.gameObject.AddComponent<VictoryScreen>();
            // Feedback hooks for three events, named missions, durations and score, are added to
            // the popup.
            Ui.Feedback(control.gameObject, "missions", "durations", "score");
            screen.GameTime = Ui.Label("Time", root);
            screen.MinionKills = Ui.Label("Kills", root);
            screen.GameScore = Ui.Label("Score", root);
            screen.FirstStar = Ui.Sprite("Star1", root, "star_on").gameObject;
            screen.SecondStar = Ui.Sprite("Star2", root, "star_on").gameObject;
            screen.ThirdStar = Ui.Sprite("Star3", root, "star_on").gameObject;
            screen.ReplayButton = Ui.Button("Replay", root, control.gameObject, "RestartLevelConfirmation");
            Ui.Button("NextLevel", root, control.gameObject, "GoToNextLevel");
            Ui.Button("Home", root, control.gameObject, "GoHomeConfirmation");
            // For each goal this fills three fields by name, for example MainGoal,
            // MainGoalProgression and MainGoalCheck, and the check sprite starts hidden.
            foreach (string goal in new[] { "MainGoal", "SubGoalA", "SubGoalB" })
            {
                Ui.Set(screen, goal, Ui.Label(goal, root));
                Ui.Set(screen, goal + "Progression", Ui.Label(goal + "Steps", root));
                GameObject check = Ui.Sprite(goal + "Check", root, "check").gameObject;
                check.SetActive(false);
                Ui.Set(screen, goal + "Check", check);
            }
            screen.NewRecord = Ui.Label("NewRecord", root, "NEW RECORD!").gameObject;
            screen.NewRecord.SetActive(false);
            screen.PopsSpriteAnimation = Ui.Add<exSpriteAnimation>("Pops", root);
            // The clip names come from the screen's own PopsMagicAnimation and PopsIdleAnimation
            // fields; the magic clip lasts 1.1 s.
            screen.PopsSpriteAnimation.animations.Add(Prefabs.Clip(screen.PopsMagicAnimation, null, 1.1f));
            screen.PopsSpriteAnimation.animations.Add(Prefabs.Clip(screen.PopsIdleAnimation));
            return control.gameObject;
        });
    }

    /// <summary>
    /// The defeat popup: a title plus restart and home buttons that send their confirmation
    /// messages to the popup's own object.
    /// </summary>
    private static GameObject Defeat()
    {
        return Prefabs.Get("DefeatPopup", () =>
        {
            PopupControl control = Ui.Popup("DefeatPopup", PopupType.DEFEAT);
            control.gameObject.AddComponent<DefeatScreen>();
            Ui.Label("Title", control.transform, "DEFEAT");
            Ui.Button("Restart", control.transform, control.gameObject, "RestartLevelConfirmation");
            Ui.Button("Home", control.transform, control.gameObject, "GoHomeConfirmation");
            return control.gameObject;
        });
    }
    #endregion
}
