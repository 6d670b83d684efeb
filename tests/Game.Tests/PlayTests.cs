/*
 * End-to-end tests that drive a Session through Play's text commands (wait, click, tap, key, set,
 * show, change) and assert on the printed lines. Shows splits the output at each "show", so
 * shows[i] is whatever the i-th show printed. Level prepends each scene's intro of waits and popup
 * closes. Some tests also read GameProfileController.Instance.Data after the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    public class PlayTests
    {
        /// <summary>
        /// First throws if no line starts with p_start, which fails the test.
        /// </summary>
        private static string Line(string p_show, string p_start)
        {
            return p_show.Split('\n').First(p_line => p_line.StartsWith(p_start));
        }

        [Fact]
        public void PauseStopsTheGameShowsMissionsAndHeroesSwitchesMusicAndAsksBeforeLeaving()
        {
            // Show 0 is taken right after pausing and show 1 two seconds later, still paused. Show
            // 2 follows the music switch and show 3 follows resuming. Show 4 is the restart
            // confirmation, and show 5 follows leaving home.
            string output = Level("fall_1.1", "click FullScreen;tap 0 2;click Pause;show;wait 2;show;click HeroesTab;click Music;show;click Resume;wait 1;show;"
                + "click Pause;click Restart;show;click No;click Home;click Yes;wait 1;show");
            string[] shows = Shows(output);
            Assert.Contains("popup: PausePopup(Clone)", shows[0]);
            Assert.Contains("sprite Menu/FullScreen: icon_fullscreen_off", shows[0]);
            Assert.Contains("label Missions/MainGoalDescription: DESTROY ALL ENEMY PRANK MACHINES", shows[0]);
            Assert.Contains("label Missions/SubgoalProgressA: 0/6", shows[0]);
            Assert.Contains("label Heroes/PrimaryHeroName: MORDECAI", shows[0]);
            Assert.Contains("label Heroes/SecondaryStrengthLabel: 7", shows[0]);
            Assert.Contains("sound audio_music_fall_1: paused", shows[0]);
            // Mordecai's line matches across two paused seconds, so the game is stopped. After
            // resume it differs, since the earlier tap set him moving.
            Assert.Equal(Line(shows[0], "character Mordecai"), Line(shows[1], "character Mordecai"));
            Assert.Contains("label PausePopup(Clone)/MusicState: OFF", shows[2]);
            // Toggling music in the pause popup is written to the profile data.
            Assert.False(GameProfileController.Instance.Data.Music);
            Assert.DoesNotContain("popup:", shows[3]);
            Assert.Contains("sound audio_music_fall_1: playing", shows[3]);
            Assert.NotEqual(Line(shows[1], "character Mordecai"), Line(shows[3], "character Mordecai"));
            Assert.Contains("label ConfirmationPopup(Clone)/Message: Restart level?", shows[4]);
            Assert.Contains("scene: level_selection", shows[5]);
        }

        [Fact]
        public void TheTutorialRunsItsBlocksOfStepsThenSavesItsEndAndShowsTheWayToTheMap()
        {
            // Uses Run directly with its own opening waits, because Intro looks levels up in
            // LevelScenes.Levels.
            string[] shows = Shows(Play.Run("--scene tutorial", "wait 8;click Close;wait 4;show;tap 0 2;wait 1;click Swap;wait 1;show;click Return;wait 1;show;click TowerRanged2_button;wait 1;show".Split(';')));
            Assert.Contains("label Basics/1_Move: Tap the ground to move.", shows[0]);
            Assert.Contains("label Hud/TutorialGoal:", shows[0]);
            Assert.Contains("label Skills/1_SpecialAttack:", shows[1]);
            Assert.Contains("label Skills/2_TowerRepaired:", shows[2]);
            // The tower's health goes from 8 to 80 between shows 2 and 3, which completes the
            // repair step. The goal label then disappears and the ToMap button appears.
            Assert.Contains("character TowerRanged2: health 8,", shows[2]);
            Assert.Contains("character TowerRanged2: health 80,", shows[3]);
            Assert.DoesNotContain("TutorialGoal", shows[3]);
            Assert.Contains("buttons: Return, Swap, Pause, FullScreen, ToMap", shows[3]);
            Assert.True(GameProfileController.Instance.Data.TutorialComplete);
        }

        [Fact]
        public void AchievementsUnlockOnTheirEventsOnceSendTheirBadgesAndShowTheirPopups()
        {
            // The profile has eight scores of 2600. Music is switched off and back on before
            // entering level 8.
            string output = Play.Run("--logged-in --profiles " + Play.Profiles(true, 2600, 2600, 2600, 2600, 2600, 2600, 2600, 2600), ("wait 3;click Settings;click Music;click Music;"
                + "click SettingsClose;click Continue;wait 3;click Level8;click StartBattle;wait 14.5;click Close;click Close;wait 4;" + Idkfa + LevelFive + "click Swap;" + LevelFive
                + "wait 60;key U;tap BossWinter;wait 40;show").Split(';'));
            // Counting regex matches checks that stat 200 is sent exactly once in the whole
            // output.
            Assert.Single(Regex.Matches(output, @"doSendStat\(200,1\)"));
            Assert.Contains("\"Achievements\":1}", output);
            foreach (int badge in new[] { 203, 204, 205, 206 })
            {
                Assert.Contains("[page] AchievementUnityComm.doSendStat(" + badge + ",1)", output);
            }
            Assert.Contains("label AchievementPopup(Clone)/BadgeName: ", Shows(output)[0]);
            // The saved Achievements value is compared as flags, so this exact combination must be
            // set and no other flag.
            Assert.Equal(Achievement.StopMessingWithIt | Achievement.AwesomeAutumn | Achievement.UnhappyHolidays | Achievement.WickedWinter | Achievement.Prankmasters,
                (Achievement)GameProfileController.Instance.Data.Achievements);
        }

        [Fact]
        public void MusicAmbienceAndEffectsPlayPauseWithTheGameAndAreMutedByTheSwitches()
        {
            // Show 0 is the level start and show 1 follows a tap. Show 2 is paused with SFX and
            // Music off, and show 3 follows resuming and another tap.
            string[] shows = Shows(Level("fall_1.1", "show;tap 0 2;show;click Pause;click SFX;click Music;wait 1;show;click Resume;tap 0 0;show"));
            Assert.Contains("sound audio_music_fall_1: playing, volume 1.0", shows[0]);
            Assert.Contains("sound audio_ambience_fall_2: playing, volume 1.0", shows[0]);
            Assert.Matches(@"sound audio_click_\d+: playing, volume 1.0", shows[1]);
            Assert.Contains("sound audio_music_fall_1: paused, volume 0.0", shows[2]);
            // After resume the music plays again at volume 0: the switch silences it but does not
            // stop it. The new click sound is also at volume 0 because SFX is off.
            Assert.Contains("sound audio_music_fall_1: playing, volume 0.0", shows[3]);
            Assert.Matches(@"sound audio_click_\d+: playing, volume 0.0", shows[3]);

            // A sound with a follow-up plays it after itself, then both sources go back to the pool.
            shows = Shows(Level("fall_1.1", "change;wait 1.5;show;wait 2;show", () =>
            {
                // The change runs after the intro, so the projector sound starts during play.
                SoundManager.GetByKey("projector_end").FollowedBy = "projector_slide_change";
                SoundManager.PlaySound("projector_end");
            }));
            Assert.Matches(@"sound audio_projector_slide_change_\d+: playing", shows[0]);
            // 3.5 s after the change, no projector source is listed any more.
            Assert.DoesNotContain("sound audio_projector", shows[1]);
        }

        [Fact]
        public void TheRemainingComponentsWorkWhereTheGameUsesThem()
        {
            // The egg shows its reaction half a second after the tap and is back to idle after
            // another second. The key presses show a level-up effect that is gone two seconds
            // later.
            string output = Level("fall_1.1", "tap EasterEgg;wait 0.5;show;wait 1;" + Idkfa + "key Space;key Space;wait 0.5;show;wait 2;show");
            string[] shows = Shows(output);
            Assert.Contains("world sprite EasterEgg at (-13.0, 0.0, 6.0), playing egg_reaction", shows[0]);
            Assert.Contains("world sprite EasterEgg at (-13.0, 0.0, 6.0), playing egg_idle", shows[1]);
            Assert.Contains("world sprite Effects/LevelUpEffect(Clone)", shows[1]);
            Assert.DoesNotContain("LevelUpEffect", shows[2]);
            Assert.Contains("Gate: EnemyMelee(Clone) entered the lane", output);
            // \d{2,} requires at least ten vertices in the North path mesh.
            Assert.Matches(@"mesh Path/North: \d{2,} vertices", shows[0]);
            shows = Shows(Play.Run("--logged-in --profiles " + Play.Profiles(true, 2600, 2600, 2600, 2600), ("wait 3;set Language CurrentLanguage Spanish;click Settings;show;"
                + "click SettingsClose;click Continue;wait 0.5;show;wait 5;show;click Level1;click Special1;show").Split(';')));
            Assert.Contains("label SettingsPopup(Clone)/MusicState: SÍ", shows[0]);
            Assert.Matches(@"sprite UIRoot/Spinner: loading_icon, turned \(0\.0, 0\.0, \d+", shows[1]);
            Assert.Matches(@"world sprite MapPath/Car at \(.*\), flipped, playing car_mordecai", shows[2]);
            // The regex requires a cloud uv offset x from 0.1 up to below 1, so the clouds have
            // scrolled.
            Assert.Matches(@"mesh Clouds: 4 vertices, uv offset \(0\.[1-9]", shows[2]);
            Assert.Contains("label Briefing/MissionTitle: Otoño 1.1", shows[3]);
            Assert.Contains("label SpecialInfo/SpecialName: Golpazo", shows[3]);
            // A key is the text before the first '=' on each line of a language file; lines
            // without '=' are skipped.
            Func<string, IEnumerable<string>> keys = p_language => File.ReadLines(Host.DataPath + "/Resources/" + p_language + ".txt").Where(p_line => p_line.Contains("=")).Select(p_line => p_line.Split('=')[0]);
            // Every English key must exist in Spanish; keys that only Spanish has are allowed.
            Assert.Empty(keys("English").Except(keys("Spanish")));
        }
    }
}
