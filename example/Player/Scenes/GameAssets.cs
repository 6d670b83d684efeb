/*
 * Builds the prefabs that scenes load from Resources and registers each under its resource path
 * inside one Host.Batch call: the sound manager with its sound table, the per-level score
 * thresholds, the achievement controller with its popup, and the confirmation, settings, credits,
 * battle log and pause popups. Each builder creates a live object through Ui, wires the component
 * fields to child nodes, and hands the root to Host.MakePrefab. The Sounds table is the single
 * source of sound keys. Its row index picks the sound type and the looping, and other scenes refer
 * to these keys by name.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using PopupType = PopupManager.PopupType;

/// <summary>
/// The assets the code loads from Resources: SoundManager, LevelScoreController, AchievementController and the
/// popups of the menus ("Popups/TYPE").
/// </summary>
public static class GameAssets
{
    /// <summary>The sound table: categories of keys; music and ambience loop.</summary>
    public static readonly string[][] Sounds =
    {
        new[] { "Music", "music_fall", "music_winter", "music_tutorial", "music_title" },
        new[] { "Ambience", "ambience_fall", "ambience_winter", "ambience_tutorial" },
        new[] { "Effects", "self_damage", "enable_slow", "disable_slow", "disable_invincible", "summon", "spawn", "swap",
            "target_default", "target_selection", "tower_selected", "base_selected", "teleport_end", "level_up", "click",
            "projector_slide_change", "projector_end", "missions", "durations", "score" },
        new[] { "UI", "login", "play_as_guest" }
    };

    /// <summary>
    /// The popup paths are "Popups/" plus the PopupType value, so the credits popup is the one
    /// registered under PopupType.CUSTOM. The battle log popup is built in LevelSelectionScene.
    /// </summary>
    public static void Register()
    {
        Host.Batch(() =>
        {
            Host.RegisterResource("SoundManager", SoundManagerPrefab());
            Host.RegisterResource("LevelScoreController", LevelScores());
            Host.RegisterResource("AchievementController", Achievements());
            Host.RegisterResource("Popups/" + PopupType.CONFIRMATION, Confirmation());
            Host.RegisterResource("Popups/" + PopupType.SETTINGS, Settings());
            Host.RegisterResource("Popups/" + PopupType.CUSTOM, Credits());
            Host.RegisterResource("Popups/" + PopupType.BATTLE_LOG, LevelSelectionScene.BattleLogPopup());
            Host.RegisterResource("Popups/" + PopupType.PAUSE, Pause());
        });
    }

    private static GameObject SoundManagerPrefab()
    {
        SoundManager manager = Ui.Add<SoundManager>("SoundManager");
        manager.DynamicPool = true;
        Ui.Set(manager, "_uiSoundsEnabled", true);
        manager.SoundTable = new SoundTableCategory[Sounds.Length];
        for (int i = 0; i < Sounds.Length; i++)
        {
            // Rows 0 and 1 (Music, Ambience) become SoundType.Music, row 2 becomes Effect, and any
            // later row becomes UI. For example, row 3 "UI" gives SoundType.UI.
            SoundType type = i < 2 ? SoundType.Music : i == 2 ? SoundType.Effect : SoundType.UI;
            // Element 0 of each row is the category name, not a key, so the item array is one
            // shorter than the row. The Music row has 5 entries and so gives 4 items.
            SoundTableCategory category = manager.SoundTable[i] = new SoundTableCategory { Name = Sounds[i][0], Sounds = new SoundTableItem[Sounds[i].Length - 1] };
            for (int j = 1; j < Sounds[i].Length; j++)
            {
                // Both the clip argument and Loop follow the same row test. The two looping rows
                // get 60f and every other row gets 1f.
                AudioClip clip = Ui.Clip<AudioClip>(Sounds[i][j], i < 2 ? 60f : 1f);
                category.Sounds[j - 1] = new SoundTableItem { Key = Sounds[i][j], Clip = clip, Type = type, Loop = i < 2, Volume = 1f };
            }
        }
        return Host.MakePrefab(manager.gameObject);
    }

    private static GameObject LevelScores()
    {
        LevelScoreController scores = Ui.Add<LevelScoreController>("LevelScoreController");
        // One LevelScore per LevelName value, indexed by position. The cast (LevelName)i assumes
        // the enum values run 0..n-1 without gaps.
        scores.StarScores = new LevelScore[Enum.GetValues(typeof(LevelName)).Length];
        for (int i = 0; i < scores.StarScores.Length; i++)
        {
            LevelScore score = scores.StarScores[i] = ScriptableObject.CreateInstance<LevelScore>();
            score.LevelID = (LevelName)i;
            score.TwoStarsScore = 1500;
            // Every fourth level (i = 3, 7, ...) gets a three-star threshold of 1800, and all
            // others get 2500. The two-star threshold stays at 1500 for all.
            score.ThreeStarsScore = i % 4 == 3 ? 1800 : 2500;
            score.TimeScore = 1000;
            score.MaxScoreTime = 120f;
            score.MinScoreTime = 600f;
            score.SubGoalAScore = 250;
            score.SubGoalBScore = 250;
        }
        return Host.MakePrefab(scores.gameObject);
    }

    private static GameObject Achievements()
    {
        AchievementController controller = Ui.Add<AchievementController>("AchievementController");
        // Each condition component sits on its own child node, named after its type, under the
        // controller.
        foreach (Type condition in new[] { typeof(StopMessingWithIt), typeof(ReadyForAction), typeof(TheBiggerTheyAre),
            typeof(AwesomeAutumn), typeof(UnhappyHolidays), typeof(WickedWinter), typeof(Prankmasters) })
        {
            Ui.Node(condition.Name, controller.transform).AddComponent(condition);
        }
        // The achievement popup is built as a separate prefab and assigned to the controller
        // before the controller itself becomes a prefab.
        GameObject popup = Ui.Node("AchievementPopup");
        Ui.Sprite(popup, "achievement_frame");
        Ui.Sprite("Badge", popup.transform, "");
        Ui.Label("AchievementTitle", popup.transform, "achievement_unlocked", true);
        Ui.Label("BadgeName", popup.transform);
        controller.AchievementPopup = Host.MakePrefab(popup);
        return Host.MakePrefab(controller.gameObject);
    }

    private static GameObject Confirmation()
    {
        PopupControl control = Ui.Popup("ConfirmationPopup", PopupType.CONFIRMATION);
        control.TitleLabel = Ui.Label("Title", control.transform);
        control.MessageLabel = Ui.Label("Message", control.transform);
        // Yes and No are created with a null target and a null function, so this code sets no
        // message method on them.
        control.Button1 = Ui.Button("Yes", control.transform, null, null);
        control.Button2 = Ui.Button("No", control.transform, null, null);
        return Host.MakePrefab(control.gameObject);
    }

    private static GameObject Settings()
    {
        PopupControl control = Ui.Popup("SettingsPopup", PopupType.SETTINGS);
        Transform root = control.transform;
        control.Button1 = Ui.Button("SettingsClose", root, null, null);
        PopupSettings settings = control.gameObject.AddComponent<PopupSettings>();
        // Switch fills the animation and state fields of PopupSettings through its out parameters
        // and returns the button sprite.
        settings.SFXButton = Switch(root, "SFX", "OnPressSFX", out settings.SFXAnimation, out settings.SFXState);
        settings.MusicButton = Switch(root, "Music", "OnPressMusic", out settings.MusicAnimation, out settings.MusicState);
        // The Credits button sends OpenCredits to the popup object itself, the same object that
        // carries PopupControl and PopupSettings.
        Ui.Button("Credits", root, control.gameObject, "OpenCredits");
        GameObject uiSounds = Ui.Node("UISounds", root);
        uiSounds.AddComponent<BoxCollider>();
        uiSounds.AddComponent<UICheckbox>();
        // The UI sound toggle is a checkbox with a collider, and its UISoundControl is set to the
        // UI sound type from the Sounds table.
        uiSounds.AddComponent<UISoundControl>().Type = SoundType.UI;
        return Host.MakePrefab(control.gameObject);
    }

    /// <summary>An on/off switch of the popup p_parent: its button sprite calling p_function, its slide and its state label NAMEState.</summary>
    private static UISprite Switch(Transform p_parent, string p_name, string p_function, out TweenPosition p_slide, out UILabel p_state)
    {
        // The button target is p_parent.gameObject. Callers pass the popup root, so p_function
        // reaches the components added to that popup. Both the sprite ("switch_btn_on") and the
        // label ("settings_on") start in the on state.
        UISprite sprite = Ui.Sprite(Ui.Button(p_name, p_parent, p_parent.gameObject, p_function), "switch_btn_on");
        p_slide = sprite.gameObject.AddComponent<TweenPosition>();
        p_state = Ui.Label(p_name + "State", p_parent, "settings_on", true);
        return sprite;
    }

    /// <summary>The pause popup: resume, home, restart, the missions and heroes tabs, the music and effects switches.</summary>
    private static GameObject Pause()
    {
        PopupControl control = Ui.Popup("PausePopup", PopupType.PAUSE);
        Transform root = control.transform;
        PauseScreen pause = control.gameObject.AddComponent<PauseScreen>();
        control.CloseButton = Ui.Button("Resume", root, null, null);
        control.Button1 = Ui.Button("Home", root, null, null);
        control.Button2 = Ui.Button("Restart", root, null, null);
        Ui.Button("MissionsTab", root, control.gameObject, "SwitchToMissionTab");
        Ui.Button("HeroesTab", root, control.gameObject, "SwitchToHeroesTab");
        // The music and SFX switches send different messages here (OnPressSfx) than in the
        // settings popup (OnPressSFX), matching the method names used by each component.
        pause.MusicButtonSprite = Switch(root, "Music", "OnPressMusic", out pause.MusicButton, out pause.MusicStatusLabel);
        pause.SfxButtonSprite = Switch(root, "SFX", "OnPressSfx", out pause.SfxButton, out pause.SfxStatusLabel);
        pause.ChangePortraitAnimation = LevelSelectionScene.Folder("Folders", root, "change_folder_pause").GetComponent<Animation>();
        Transform missions = Ui.Node("Missions", root).transform, heroes = Ui.Node("Heroes", root).transform;
        // This must run after every explicit assignment above. Only public fields still null get a
        // generic node, so the switch, folder and button fields are left alone. Value-type fields
        // never read as null and are skipped.
        foreach (FieldInfo field in typeof(PauseScreen).GetFields().Where(p_field => p_field.GetValue(pause) == null))
        {
            // A field whose name starts with Primary or Secondary goes under the Heroes node, and
            // any other field goes under Missions.
            Transform folder = field.Name.StartsWith("Primary") || field.Name.StartsWith("Secondary") ? heroes : missions;
            // A UILabel field gets a label, and every other null field gets an empty sprite. Each
            // node is named after its field.
            field.SetValue(pause, field.FieldType == typeof(UILabel) ? (object)Ui.Label(field.Name, folder) : Ui.Sprite(field.Name, folder, ""));
        }
        return Host.MakePrefab(control.gameObject);
    }

    private static GameObject Credits()
    {
        CreditsController credits = Ui.Add<CreditsController>("CreditsPopup");
        Transform root = credits.transform;
        // The speed label starts at "1x". The Faster, Slower and Skip buttons send their messages
        // to the credits controller.
        credits.TextSpeed = 100f;
        credits.TextSpeedLabel = Ui.Label("Speed", root, "1x");
        Ui.Button("Skip", root, credits.gameObject, "SkipClick");
        Ui.Button("Faster", root, credits.gameObject, "SpeedUp");
        Ui.Button("Slower", root, credits.gameObject, "SpeedDown");
        // The company name and credit item objects are turned into prefabs separately. The
        // controller keeps references to the components created here.
        credits.CompanyName = Ui.Add<CreditsCompanyName>("Company");
        credits.CompanyName.CompanyNameLabel = Ui.Label("CompanyName", credits.CompanyName.transform);
        Host.MakePrefab(credits.CompanyName.gameObject);
        credits.CreditItem = Ui.Add<CreditsItem>("Credit");
        credits.CreditItem.Role = Ui.Label("Role", credits.CreditItem.transform);
        credits.CreditItem.Names = Ui.Label("Names", credits.CreditItem.transform);
        Host.MakePrefab(credits.CreditItem.gameObject);
        // Two companies, each with one role and one name. The role strings are keys such as
        // "created_by" and "game".
        credits.CompaniesList = new[]
        {
            new CreditsController.CompanyData { CompanyName = "Cartoon Network", Roles = new[] { new CreditsController.RoleData { Role = "created_by", Names = new[] { "J. G. Quintel" } } } },
            new CreditsController.CompanyData { CompanyName = "Regular Show Lane Battle", Roles = new[] { new CreditsController.RoleData { Role = "game", Names = new[] { "Cartoon Network Games" } } } }
        };
        return Host.MakePrefab(credits.gameObject);
    }
}
