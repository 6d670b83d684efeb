/*
 * Registers builders for the boot, login, title, load level, level selection and end comic scenes
 * with Host, keyed by scene name. The builders chain the game's flow by name. Boot points at login
 * and title, login leads to title, the title screen loads level_selection or tutorial, and the
 * comic returns to title_screen. Level selection is built in LevelSelectionScene.
 */
using UnityEngine;
using PopupType = PopupManager.PopupType;

/// <summary>
/// The scenes of the menus and the site: boot, login, title_screen, load_level, level_selection, comic_end_web.
/// </summary>
public static class MenuScenes
{
    public const string Boot = "boot";

    public static void Register()
    {
        Host.RegisterScene(Boot, BuildBoot);
        Host.RegisterScene("login", BuildLogin);
        Host.RegisterScene("title_screen", BuildTitle);
        // The load level scene is registered under LoadLevelController's own name constant rather
        // than a literal, so it stays in step with that controller.
        Host.RegisterScene(LoadLevelController.LoadLevelSceneName, BuildLoadLevel);
        Host.RegisterScene("level_selection", LevelSelectionScene.Build);
        Host.RegisterScene("comic_end_web", BuildComic);
    }

    /// <summary>
    /// Boot has no UI root, only the loader node. SkipLoginScene is false, so the login scene is
    /// not skipped.
    /// </summary>
    private static void BuildBoot()
    {
        GameObject loader = Ui.Node("ApplicationLoader");
        loader.AddComponent<CNApplicationLoadController>();
        CNLoadingController loading = loader.AddComponent<CNLoadingController>();
        loading.LoginScene = "login";
        loading.TitleScene = "title_screen";
        loading.SkipLoginScene = false;
    }

    private static void BuildLogin()
    {
        Transform root = Ui.Root();
        CNLoginController login = Ui.Add<CNLoginController>("LoginScreen", root);
        login.TitleScene = "title_screen";
        // Both feedback sound keys come from the UI row of GameAssets.Sounds.
        Ui.Feedback(login.gameObject, "login", "play_as_guest");
        Ui.Button("Login", root, login.gameObject, "LoginButton");
        Ui.Button("PlayAsGuest", root, login.gameObject, "PlayAsGuestButton");
    }

    private static void BuildTitle()
    {
        Transform root = Ui.Root();
        Ui.Popups(root, PopupType.SETTINGS, PopupType.CUSTOM);
        TitleScreen title = Ui.Add<TitleScreen>("TitleScreen", root);
        title.FullScreenIcon = Ui.Sprite(Ui.Button("FullScreen", root, title.gameObject, "SetFullScreen"), "fullscreen_icon");
        Ui.Button("Settings", root, title.gameObject, "ShowSettings");
        LoadLevel load = Ui.Add<LoadLevel>("Loader", root);
        // NewGame and ContinueGame are sent to this loader, which holds the primary
        // (level_selection) and secondary (tutorial) targets.
        load.PrimaryLevelToLoad = "level_selection";
        load.SecondaryLevelToLoad = "tutorial";
        Ui.Button("NewGame", root, load.gameObject, "NewGame");
        Ui.Button("Continue", root, load.gameObject, "ContinueGame");
        Ui.Add<TimeComponent>("InternetTime");
        AudioSource music = Ui.Add<AudioSource>("TitleMusic");
        music.loop = true;
        // The title music takes its settings from the looping "music_title" entry of the sound
        // table.
        SoundSettingsFromTable table = music.gameObject.AddComponent<SoundSettingsFromTable>();
        table.KeyInTable = "music_title";
        table.AutoAddVolumeControl = true;
        Ui.Add<ChangeLanguage>("Language");
    }

    private static void BuildLoadLevel()
    {
        Transform root = Ui.Root();
        LoadLevelController loader = Ui.Add<LoadLevelController>("LoadLevel", root);
        loader.InitialDelay = 1f;
        loader.FinalDelay = 0.5f;
        LoadingScreen screen = loader.gameObject.AddComponent<LoadingScreen>();
        screen.NumberOfHints = 5;
        screen.LoadingHint = Ui.Label("Hint", root);
        Ui.Sprite("Fade", root, "black").gameObject.AddComponent<TransitionControllerNGUI>();
        // The spinner rotates about the forward axis.
        Ui.Sprite("Spinner", root, "loading_icon").gameObject.AddComponent<Rotator>().Axis = Vector3.forward;
    }

    private static void BuildComic()
    {
        Transform root = Ui.Root();
        ComicController comic = Ui.Add<ComicController>("Comic", root);
        comic.NextScene = "title_screen";
        Ui.Feedback(comic.gameObject, "projector_slide_change", "projector_end");
        UISprite slide = Ui.Sprite("Slide", root, "");
        slide.gameObject.AddComponent<TweenAlpha>();
        slide.gameObject.AddComponent<TweenPosition>();
        UILabel subtitle = Ui.Label("Subtitle", root);
        subtitle.gameObject.AddComponent<TweenAlpha>();
        // The slide and subtitle are set through private field names, so those names must match
        // ComicController's fields.
        Ui.Set(comic, "m_slide", slide);
        Ui.Set(comic, "m_subtitle", subtitle);
        UIAtlas atlas = Ui.Add<UIAtlas>("ComicAtlas", root);
        comic.Slides = new ComicController.ComicSlide[3];
        for (int i = 0; i < comic.Slides.Length; i++)
        {
            string name = "comic_end_0" + (i + 1);
            // Slide i uses "comic_end_01" to "comic_end_03" as both sprite and subtitle. All three
            // slides share one atlas and last 4 each.
            comic.Slides[i] = new ComicController.ComicSlide { ComicAtlas = atlas, ComicSprite = name, Subtitle = name, Duration = 4f };
        }
    }
}
