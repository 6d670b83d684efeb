/*
 * Menu and boot tests that run the game from its first scene through Play and check printed text,
 * scene names and profile state. Calls to the web page are printed with a [page] prefix, and the
 * logged-in boot works on a profile file made by Play.Profiles. Where a test must act between
 * frames it builds a Session over a TextWriter.Synchronized wrapper and reads it with Play.Text,
 * so the text can be read while the game may still be writing. One test swaps Host.ExternalCall to
 * delay and drop page answers, and another polls the session against the wall clock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        [Fact]
        public void BootAsGuestAsksThePageAndOpensTheLogin()
        {
            // A guest boot reports the page that Unity loaded, finds no profile and opens the
            // login scene.
            string output = Play.Run("", "wait 2", "show");
            Assert.Contains("[page] AchievementUnityComm.doUnityLoaded()", output);
            Assert.Contains("LoadController.ProfileLoaded: False", output);
            Assert.Contains("scene: login", Play.After(output, "show"));

            // Without its config file the game still opens, with no profile.
            output = Play.Run("", () => typeof(GameConfiguration).GetField("m_gamePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Singleton<GameConfiguration>.Instance, "file:///missing/"),
                "change", "wait 2", "show");
            Assert.Contains("LoadController.ProfileLoaded: False", output);
            Assert.Contains("scene: login", Play.After(output, "show"));
        }

        [Fact]
        public void BootLoggedInLoadsTheProfileFromTheServiceAndOpensTheTitle()
        {
            // The logged-in boot loads a version 1 profile from the file Play.Profiles wrote and
            // reaches the title screen.
            string output = Play.Run("--logged-in --profiles " + Play.Profiles(false, 2600), "wait 3", "show");
            Assert.Contains("Received TEGid [player] from website.", output);
            Assert.Contains("LoadPlayerProfile Response: {\"version\":1,\"data\":{", output);
            Assert.Contains("LoadController.ProfileLoaded: True", output);
            Assert.Contains("scene: title_screen", Play.After(output, "show"));

            // A page that answers a frame later and never gives one cookie: its request times out and the boot goes on.
            foreach (string cookie in new[] { "authid", "authpass" })
            {
                // Each cookie round gets its own session and writer, so the text checked at the
                // end belongs only to that boot.
                StringWriter text = new StringWriter();
                TextWriter synced = TextWriter.Synchronized(text);
                Session session = new Session(synced, "--logged-in");
                // The current ExternalCall is kept as page, and the replacement queues each call
                // instead of running it.
                Action<string, object[]> page = Host.ExternalCall;
                List<Action> answers = new List<Action>();
                Host.ExternalCall = (p_function, p_args) => answers.Add(() =>
                {
                    // A call is dropped when its fourth argument is a string array whose first
                    // entry is the cookie under test; every other call goes on to the kept
                    // handler.
                    if (!(p_args.Length > 3 && p_args[3] is string[] && ((string[])p_args[3])[0] == cookie))
                    {
                        page(p_function, p_args);
                    }
                });
                // Each of the 60 rounds first runs the answers queued in the round before, then
                // waits 0.1 seconds, so answers come one round late and 6 seconds of game time
                // pass in all.
                for (int i = 0; i < 60; i++)
                {
                    Action[] now = answers.ToArray();
                    answers.Clear();
                    Array.ForEach(now, p_answer => p_answer());
                    session.Execute("wait 0.1");
                }
                // Only the ProfileLoaded line is required, True or False, showing that the boot
                // went on without the missing answer.
                Assert.Contains("LoadController.ProfileLoaded: ", Play.Text(synced, text));
            }
        }

        [Fact]
        public void PlayAsGuestAndLoginAsGuestReachTheTitle()
        {
            // Play as guest logs its reset and reaches the title; Login opens the page's login
            // window and the title follows within 6 seconds.
            string guest = Play.Run("", "wait 2", "click PlayAsGuest", "wait 3", "show");
            Assert.Contains("Not Logged Reset", guest);
            Assert.Contains("scene: title_screen", Play.After(guest, "show"));
            string login = Play.Run("", "wait 2", "click Login", "wait 6", "show");
            Assert.Contains("[page] AchievementModule.onOpenWindow(login)", login);
            Assert.Contains("scene: title_screen", Play.After(login, "show"));
        }

        [Fact]
        public void SiteTrackingCallsGoThroughThePage()
        {
            // INIT tracking is sent at boot, START only after PlayAsGuest.
            string output = Play.Run("", "wait 2", "click PlayAsGuest");
            Assert.Contains("[page] cnGameTracking(INIT)", output);
            Assert.Contains("[page] cnGameTracking(START)", Play.After(output, "click PlayAsGuest"));
            Assert.Contains("[page] AchievementUnityComm.doUnityGameStarted()", output);
        }

        [Fact]
        public void TitleSettingsSwitchMusicAndEffectsAndFullScreen()
        {
            // shows[0] is the title with music at full volume; [1] follows Music off, SFX twice
            // and UISounds off; [2] follows Music and UISounds back on; [3] follows Music off
            // again, SettingsClose and FullScreen; [4] follows FullScreen again, so the run ends
            // windowed with music off in the profile.
            string output = Play.Run("", "wait 2", "click PlayAsGuest", "wait 3", "show", "click Settings", "click Music", "click SFX", "click SFX", "click UISounds", "wait 1", "show",
                "click Music", "click UISounds", "wait 1", "show", "click Music", "click SettingsClose", "click FullScreen", "show", "click FullScreen", "show");
            string[] shows = Play.Shows(output);
            // Taken after the popup closed and full screen was entered.
            string settings = shows[3];
            Assert.Contains("sound TitleMusic: playing, volume 1.0", shows[0]);
            Assert.Contains("label SettingsPopup(Clone)/MusicState: OFF", shows[1]);
            Assert.Contains("sprite SettingsPopup(Clone)/Music: switch_btn_off", shows[1]);
            Assert.Contains("label SettingsPopup(Clone)/SFXState: ON", shows[1]);
            Assert.Contains("sound TitleMusic: playing, volume 0.0", shows[1]);
            Assert.Contains("click sounds: volume 0.0", shows[1]);
            Assert.Contains("sound TitleMusic: playing, volume 1.0", shows[2]);
            Assert.Contains("click sounds: volume 1.0", shows[2]);
            Assert.DoesNotContain("popup:", settings);
            Assert.Contains("sprite UIRoot/FullScreen: fullscreen_off_icon", settings);
            Assert.Contains("scene: title_screen (full screen)", settings);
            Assert.Contains("sprite UIRoot/FullScreen: fullscreen_icon", shows[4]);
            Assert.False(Screen.fullScreen);
            Assert.False(GameProfileController.Instance.Data.Music);

            // A popup closed with its tween takes the background away; after CloseAll a new popup is the only one.
            Play.Run("", () => WindowsManager.Instance.CurrentWindow.AddComponent<TweenPosition>(), "wait 2", "click PlayAsGuest", "wait 3", "click Settings", "change", "click SettingsClose", "wait 1");
            Assert.DoesNotContain(Host.SceneObjects, p_go => p_go.name == "PopupBackground(Clone)" && p_go.activeInHierarchy);
            // With CloseAll called first, Settings is opened twice and the window then on top must
            // sit at local z = -30.
            Play.Run("", () => WindowsManager.Instance.CloseAll(), "wait 2", "click PlayAsGuest", "wait 3", "click Settings", "change", "wait 1", "click Settings");
            Assert.Equal(-30f, WindowsManager.Instance.CurrentWindow.transform.localPosition.z);
        }

        [Fact]
        public void TitleCreditsScrollSpeedUpAndSkip()
        {
            // Two Faster clicks show 3x; Skip closes the credits popup, and on a second viewing 30
            // seconds is long enough for the credits to close by themselves.
            string output = Play.Run("", "wait 2", "click PlayAsGuest", "wait 3", "click Settings", "click Credits", "click Faster", "click Faster", "show", "click Skip", "show",
                "click Settings", "click Credits", "wait 30", "show");
            Assert.Contains("label Company(Clone)/CompanyName: CARTOON NETWORK", output);
            Assert.Contains("label CreditsPopup(Clone)/Speed: 3x", output);
            Assert.DoesNotContain("popup:", Play.After(output, "click Skip"));
            Assert.DoesNotContain("popup:", Play.After(output, "wait 30"));
        }

        [Fact]
        public void LoadingShowsAHintThenContinueOpensTheLevelSelection()
        {
            // Half a second after Continue the loading scene shows a hint matching a capitalised
            // word followed by a space; two seconds later the level selection is open.
            string output = Play.Run("", "wait 2", "click PlayAsGuest", "wait 3", "click Continue", "wait 0.5", "show", "wait 2", "show");
            string loading = Play.After(output, "wait 0.5");
            Assert.Contains("scene: load_level", loading);
            Assert.Matches("label UIRoot/Hint: [A-Z][a-z]+ ", loading);
            Assert.Contains("scene: level_selection", Play.After(output, "wait 2"));
        }

        [Fact]
        public void NewGameResetsTheProfileAndLoadsTheTutorial()
        {
            // New game on a profile with a score sets the first score to 0, and the last entry in
            // LevelHistory is the tutorial.
            string output = Play.Run("--logged-in --profiles " + Play.Profiles(true, 2600), "wait 3", "click NewGame", "wait 3");
            Assert.Contains("New Game Reset", output);
            Assert.Equal(0, GameProfileController.Instance.Data.Scores[0]);
            Assert.Equal("tutorial", LoadLevelController.LevelHistory.ToArray()[LoadLevelController.LevelHistory.Count - 1]);
        }

        [Fact]
        public void LevelSelectionShowsStarsFromTheProfileAndTheBattleLog()
        {
            // With scores 2600 and 1600, level 1 shows three stars and level 2 two, and the
            // buttons end at Level3; the later shows are the Level2 briefing with 1600 as high
            // score, Rigby's Special2 info after the hero tab is turned right, and the info
            // closed.
            string output = Play.Run("--logged-in --profiles " + Play.Profiles(true, 2600, 1600), "wait 3", "click Continue", "wait 3", "show", "click Level2", "show",
                "click HeroesTab", "click HeroRight", "click Special2", "show", "click CloseSpecialInfo", "show");
            string map = Play.After(output, "wait 3");
            Assert.Contains("sprite Stars1/star_03: star_on", map);
            Assert.Contains("sprite Stars2/star_02: star_on", map);
            Assert.DoesNotContain("Stars2/star_03", map);
            // Removing carriage returns lets the expected "\n" match whichever line endings the
            // output uses.
            Assert.Contains("buttons: FullScreen, Settings, Home, Tutorial, Level1, Level2, Level3\n", map.Replace("\r", ""));
            string log = Play.After(output, "click Level2");
            Assert.Contains("label Briefing/HighScore: 1600", log);
            Assert.Contains("label Briefing/MissionTitle: Fall 1.2", log);
            Assert.Contains("sprite Briefing/Star3: star_off", log);
            Assert.Contains("label HeroBox/HeroName: MORDECAI", log);
            Assert.Contains("sprite SpecialInfo/SpecialIcon: rigby_special_02", Play.After(output, "click Special2"));
            string closed = Play.After(output, "click CloseSpecialInfo");
            Assert.Contains("label HeroBox/HeroName: RIGBY", closed);
            Assert.DoesNotContain("SpecialInfo/", closed);
        }

        [Fact]
        public void LevelSelectionSettingsCreditsAndHomeAsksThenGoesBackToTheTitle()
        {
            // Home asks for confirmation and the scene stays level_selection until Yes; FullScreen
            // clicked twice leaves the icon_fullscreen_on sprite before Home.
            string output = Play.Run("", "wait 2", "click PlayAsGuest", "wait 3", "click Continue", "wait 3", "click Settings", "click Music", "show", "click SettingsClose", "show",
                "click Settings", "click Credits", "show", "click Skip", "click FullScreen", "click FullScreen", "click Home", "show", "click Yes", "show");
            string[] shows = Play.Shows(output);
            Assert.Contains("label SettingsPopup(Clone)/MusicState: OFF", shows[0]);
            Assert.DoesNotContain("popup:", shows[1]);
            Assert.Contains("popup: CreditsPopup(Clone)", shows[2]);
            Assert.Contains("label ConfirmationPopup(Clone)/Message: Back to Title Screen?", Play.After(output, "click Home"));
            Assert.Contains("scene: level_selection\n", Play.After(output, "click Home").Replace("\r", ""));
            Assert.Contains("sprite UIRoot/FullScreen: icon_fullscreen_on", Play.After(output, "click Home"));
            Assert.Contains("scene: title_screen", Play.After(output, "click Yes"));
        }

        [Fact]
        public void TheComicShowsItsSlidesThenLoadsTheNextScene()
        {
            // The subtitle shows after 1 second, the third slide by 9 seconds, and by 18 seconds
            // the comic has loaded the title screen.
            string output = Play.Run("--scene comic_end_web", "wait 1", "show", "wait 8", "show", "wait 9", "show");
            Assert.Contains("label UIRoot/Subtitle: The last prank machine is down.", Play.After(output, "wait 1"));
            Assert.Contains("sprite UIRoot/Slide: comic_end_03", Play.After(output, "wait 8"));
            Assert.Contains("scene: title_screen", Play.After(output, "wait 9"));
        }

        [Fact]
        public void TheProfileIsSavedToTheServiceAndLoadedBack()
        {
            // Both runs share one profile file, so the music change stored as version 2 in the
            // first run is loaded back by the second with music off.
            string file = Play.Profiles(true, 2600);
            string first = Play.Run("--logged-in --profiles " + file, "wait 3", "click Settings", "click Music", "click SettingsClose", "click Continue", "wait 3");
            Assert.Contains("[profile service] stored the profile of player, version 2", first);
            Assert.Contains("SaveProfileRoutine Response: {\"version\":2}", first);
            string second = Play.Run("--logged-in --profiles " + file, "wait 3", "click Settings", "show");
            Assert.Matches("LoadPlayerProfile Response: {\"version\":[2-9],.*\"Music\":false", second);
            Assert.Contains("label SettingsPopup(Clone)/MusicState: OFF", second);
        }

        [Fact]
        public void InternetTimeComesFromTheTimePage()
        {
            // The internet time comes in outside the frame loop, so after the commands the test
            // runs show every 50 ms of real time, for up to 10 seconds, until the clock line says
            // internet time.
            StringWriter output = new StringWriter();
            TextWriter synced = TextWriter.Synchronized(output);
            Session session = new Session(synced);
            foreach (string command in new[] { "wait 2", "click PlayAsGuest", "wait 3" })
            {
                session.Execute(command);
            }
            for (Stopwatch watch = Stopwatch.StartNew(); !Play.Text(synced, output).Contains("(internet time)") && watch.ElapsedMilliseconds < 10000; Thread.Sleep(50))
            {
                session.Execute("show");
            }
            Assert.Contains("InternetTime> Sync Request ...", Play.Text(synced, output));
            // The clock's date is compared with today's UTC date in dd/MM/yyyy form.
            Assert.Matches("clock InternetTime: Time: " + System.DateTime.UtcNow.ToString("dd/MM/yyyy") + " - .* \\(internet time\\)", Play.Text(synced, output));
        }
    }
}
