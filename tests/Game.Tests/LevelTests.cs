/*
 * End-to-end level tests that drive the whole game by text commands through Play and then check
 * the printed output and the live singletons. Play.Run and Level return the session's text. Shows
 * cuts that text into the snapshots printed by each show command, in order, and After gives the
 * text that follows a given command. Intro, Idkfa and LevelFive are command strings joined by ';'
 * before running, and some tests pass a lambda together with a change command in the list.
 * GameController.Instance and similar singletons still hold the last run's game when a test reads
 * them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Returns every live Character whose object name starts with p_name, so "GolemMinion"
        /// matches its clones and "TowerRanged1" would also match a name such as TowerRanged10;
        /// callers index [0], which throws when nothing matches.
        /// </summary>
        private static Character[] Characters(string p_name)
        {
            return UnityEngine.Object.FindObjectsOfType(typeof(Character)).Cast<Character>().Where(p_character => p_character.name.StartsWith(p_name)).ToArray();
        }

        [Fact]
        public void ALevelStartsFromTheBattleLogWithItsIntroIntelAndCountdown()
        {
            // shows[0] is the HUD after the 5 second intro, [1] and [2] are the two intel popups
            // on either side of the first Close, [3] is the countdown at 3, one second after the
            // second Close, and [4] is GO! three seconds later.
            string output = Play.Run("", "wait 2", "click PlayAsGuest", "wait 3", "click Continue", "wait 3", "click Level1", "click StartBattle", "wait 5", "show",
                "wait 6", "show", "click Close", "show", "click Close", "wait 1", "show", "wait 3", "show");
            string[] shows = Shows(output);
            Assert.Contains("scene: fall_1.1", shows[0]);
            Assert.Contains("[page] cnGameTracking(PLAY)", output);
            Assert.Contains("label Hud/fall_1.1(Clone): FALL 1.1", shows[0]);
            Assert.Contains("label IntelPopup(Clone)/Title: Melee minion", shows[1]);
            Assert.Contains("label IntelPopup(Clone)/Title: Ranged minion", shows[2]);
            Assert.Contains("label numbers/count: 3", shows[3]);
            Assert.Contains("label numbers/count: GO!", shows[4]);
            Assert.Equal(GameController.States.Play, GameController.Instance.CurrentState);
        }

        [Fact]
        public void WavesWalkThePathsAndFightTheHeroAndTheTowers()
        {
            // After 12 seconds the regex expects a moving enemy clone whose z coordinate starts
            // with 1, 2, -1 or -2; by 30 seconds at least one minion has died and TowerRanged3 is
            // below 80, the health a rebuilt tower shows below.
            string[] shows = Shows(Level("fall_1.2", "wait 12;show;wait 18"));
            Assert.Matches(@"character Enemy\w+\(Clone\): health \d+, state CharacterStateMove, at \(-?\d+\.\d, 0\.0, -?[12]", shows[0]);
            Assert.True(GameController.Instance.EventTracker.MinionsKilled > 0);
            Assert.True(Characters("TowerRanged3")[0].CurrentStats.Health < 80f);
        }

        [Fact]
        public void TheHeroMovesByTaps()
        {
            // "tap x z" targets world x and z: tapping 0 2 leaves the hero idle at (0, 0, 2) with
            // 120 health after 4.5 seconds.
            string[] shows = Shows(Level("fall_1.1", "tap 0 2;wait 4.5;show"));
            Assert.Contains("character Mordecai(Clone): health 120, state HeroStateIdle, at (0.0, 0.0, 2.0)", shows[0]);
        }

        [Fact]
        public void SpecialsUnlockAtLevelsThreeAndFiveAndFire()
        {
            // The first show follows six Space presses and has only Special1's icon; clicking
            // Special2 then fails, four more presses bring its icon for the second show, and
            // Special1 is clicked after a further 19 seconds.
            string output = Level("fall_1.1", Idkfa + "key Space;key Space;key Space;key Space;key Space;key Space;wait 2;show;click Special2;"
                + "key Space;key Space;key Space;key Space;wait 2;show;wait 19;click Special1;wait 0.5");
            Assert.Contains("sprite SpecialHud1/Icon: hud_mordecai_special_01", Shows(output)[0]);
            Assert.Contains("cannot click Special2: Special2 is disabled", output);
            Assert.Contains("sprite SpecialHud2/Icon: hud_mordecai_special_02", Shows(output)[1]);
            Assert.True(GameController.Instance.EventTracker.MinionsKilled >= 2);
        }

        [Fact]
        public void TheHeroReturnsToBaseAndSwaps()
        {
            // After walking to the origin, Return brings the hero to the base spot at x = -12
            // within 4 seconds; Swap then puts Rigby in Mordecai's place.
            string[] shows = Shows(Level("fall_1.1", "tap 0 0;wait 3;click Return;wait 4;show;click Swap;show"));
            Assert.Contains("character Mordecai(Clone): health 120, state HeroStateIdle, at (-12.0, 0.0, 0.0)", shows[0]);
            Assert.Contains("character Rigby(Clone)", shows[1]);
            Assert.DoesNotContain("Mordecai", shows[1]);
        }

        [Fact]
        public void ADestroyedTowerIsRebuiltAndADamagedOneRepaired()
        {
            // The hero is sent at TowerRanged1; 16 seconds later its button builds a TowerRanged
            // clone at (5, 0, 5), still activating a second on; ten seconds later TowerRanged3 is
            // below 80 until its button repairs it.
            string[] shows = Shows(Level("fall_1.2", "tap TowerRanged1;wait 16;click TowerRanged1_button;wait 1;show;wait 10;show;click TowerRanged3_button;show"));
            Assert.Contains("character TowerRanged(Clone): health 80, state TowerStateActivate, at (5.0, 0.0, 5.0)", shows[0]);
            Assert.DoesNotContain("character TowerRanged3: health 80,", shows[1]);
            Assert.Contains("character TowerRanged3: health 80,", shows[2]);

            // A tower with no cannon pivot leaves its cannon alone.
            Assert.DoesNotContain("Exception", Level("fall_1.1", "change;wait 1", () => ((Tower)Characters("TowerRanged1")[0]).TowerEnemy.CannonPivot = null));
        }

        [Fact]
        public void TheHeroAttacksATappedTowerGoalsAdvanceAndTheWallFalls()
        {
            // After 14 seconds TowerRanged1 is at 0 health and building, one of two mission steps
            // is done, the secondary group is switched on and the wall still stands; felling
            // TowerRanged2 removes WallBlock, completes the main goal and lowers the wall.
            string output = Level("fall_1.1", "tap TowerRanged1;wait 14;show;tap TowerRanged2;wait 15;show");
            Assert.Contains("character TowerRanged1: health 0, state TowerStateBuilding", Shows(output)[0]);
            Assert.Contains("label texts/mission_steps: 1/2", Shows(output)[0]);
            Assert.Contains("Activating Secondary Group List!", output);
            Assert.Contains("WallBlock", Shows(output)[0]);
            Assert.DoesNotContain("WallBlock", Shows(output)[1]);
            Assert.True(GoalController.Instance.MainGoal.GoalCompleted);
            Assert.False(GameController.Instance.WallIsUp);
        }

        [Fact]
        public void TheBossChangesPhaseAndSummons()
        {
            // A Session is kept here instead of using Level, so the boss can be inspected between
            // commands.
            Session session = new Session(new StringWriter(), "--scene", "fall_1.4");
            Array.ForEach((Intro("fall_1.4") + Idkfa + LevelFive + "wait 2;tap BossFall;wait 8").Split(';'), session.Execute);
            Boss boss = (Boss)GameController.Instance.EnemyBase;
            Assert.Same(boss.BossPhases[0], boss.CurrentPhase);
            Assert.NotEmpty(Characters("GolemMinion"));
            Array.ForEach("click Special1;wait 2;click Special2".Split(';'), session.Execute);
            // Waits in 0.25 second steps, at most 80 of them or 20 seconds, while the summon
            // attack is still running, then expects phase two with the summon ended.
            for (int i = 0; i < 80 && boss.EndAttackSummon; i++)
            {
                session.Execute("wait 0.25");
            }
            Assert.Same(boss.BossPhases[1], boss.CurrentPhase);
            Assert.False(boss.EndAttackSummon);

            // Below two thresholds the lower one's phase is taken; an empty phase slot is passed over.
            BossPhase lowest = ScriptableObject.CreateInstance<BossPhase>();
            Level("fall_1.4", "change;wait 1", () =>
            {
                boss = (Boss)GameController.Instance.EnemyBase;
                lowest.AttackList = boss.BossPhases[1].AttackList;
                lowest.HealthPercent = 25f;
                boss.BossPhases = new[] { boss.BossPhases[0], boss.BossPhases[1], lowest, null };
                boss.Init();
                boss.CurrentStats.Health = 60f;
            });
            Assert.Same(lowest, ((Boss)GameController.Instance.EnemyBase).CurrentPhase);
        }

        [Fact]
        public void TheLevelIsWonWhenTheBaseOrTheBossFallsAndByTheCheat()
        {
            // Key U and a tap on the base win fall_1.1 with one base destroyed; fall_1.4 is won on
            // the boss, with one boss killed, an achievement stat and popup in the first show and
            // the star result in the second.
            Assert.Contains("Victory!", Level("fall_1.1", Idkfa + "key U;tap EnemyBase;wait 12"));
            Assert.Equal(1, GameController.Instance.EventTracker.BasesDestroyed);
            string boss = Level("fall_1.4", Idkfa + "key U;tap BossFall;wait 12;show;wait 33;show");
            Assert.Contains("Victory!", boss);
            Assert.Equal(1, GameController.Instance.EventTracker.BossesKilled);
            Assert.Contains("[page] AchievementUnityComm.doSendStat(202,1)", boss);
            Assert.Contains("label AchievementPopup(Clone)/BadgeName: The Bigger They Are", Shows(boss)[0]);
            // A three-star score with the sub-goals left undone gives two stars.
            Assert.Contains("sprite VictoryPopup(Clone)/Star2: star_on", Shows(boss)[1]);
            Assert.DoesNotContain("Star3", Shows(boss)[1]);
            // After keeps only the text following the key V command, so Victory! must be printed
            // after the cheat key itself.
            Assert.Contains("Victory!", Play.After(Level("fall_1.1", Idkfa + "key V"), "key V"));

            // The camera stays at the enemy base's camera pivot.
            Level("fall_1.1", Idkfa + "change;key V;wait 5", () => GameController.Instance.EnemyBase.transform.FindChild("pivots/camera").localPosition = new Vector3(-10f, 0f, 0f));
            Assert.InRange(GameController.Instance.CameraController.transform.position.x, 4f, 6f);
        }

        [Fact]
        public void TheLevelIsLostWhenTheHeroBaseFallsAndByTheCheat()
        {
            // With the hero tapped away to (-12, -12) for 80 seconds, winter_2.1's hero base falls
            // and Defeat! is printed; key D forces a defeat as V forced a victory.
            Assert.Contains("Defeat!", Level("winter_2.1", "tap -12 -12;wait 80"));
            Assert.True(GameController.Instance.HeroBase.IsDead());
            Assert.Contains("Defeat!", Play.After(Level("fall_1.1", Idkfa + "key D"), "key D"));
        }

        [Fact]
        public void TheVictoryPopupCountsUpShowsStarsAndTheScoreIsSavedAndSent()
        {
            // The profile file starts with a score of 100, so the victory sets a new record; the
            // first show, 12 seconds after V, has the time but no score, and the show after the
            // tap has the stars and the score later read back from Scores[0].
            string output = Play.Run("--logged-in --profiles " + Play.Profiles(true, 100), ("wait 3;click Continue;wait 3;click Level1;click StartBattle;wait 4;"
                + Intro("fall_1.1") + "wait 30;" + Idkfa + "key V;wait 12;show;tap 0 0;show").Split(';'));
            int score = GameProfileController.Instance.Data.Scores[0];
            Assert.Contains("label VictoryPopup(Clone)/Time: ", Shows(output)[0]);
            Assert.DoesNotContain("/Score", Shows(output)[0]);
            Assert.Contains("sprite VictoryPopup(Clone)/Star1: star_on", Shows(output)[1]);
            Assert.Contains("label VictoryPopup(Clone)/Score: " + score, Shows(output)[1]);
            Assert.Contains("label VictoryPopup(Clone)/NewRecord: NEW RECORD!", Shows(output)[1]);
            Assert.Contains("[page] TopScoresModuleComm.onScore(" + score + ")", output);
            Assert.Contains("[profile service] stored the profile of player", Play.After(output, "key V"));

            // A level with no event tracker saves and sends its score too.
            Assert.Contains("[page] TopScoresModuleComm.onScore(", Level("fall_1.1", Idkfa + "change;key V", () => GameController.Instance.m_gameEventTracker = null));
        }

        [Fact]
        public void NextLevelReplayAndHomeWork()
        {
            // Replay and Home each ask first: after Yes, Replay reloads fall_1.1 with no popup
            // open, and Home after a defeat reaches level selection; winter_2.4's victory has no
            // Replay, and NextLevel goes to the end comic.
            string[] shows = Shows(Play.Run("--scene fall_1.1", (Idkfa + "key V;wait 5;click Replay;click Yes;wait 1;show;" + Idkfa + "key D;wait 5;click Home;click Yes;wait 1;show").Split(';')));
            Assert.Contains("scene: fall_1.1", shows[0]);
            Assert.DoesNotContain("popup:", shows[0]);
            Assert.Contains("scene: level_selection", shows[1]);
            string[] last = Shows(Play.Run("--scene winter_2.4", (Idkfa + "key V;wait 5;show;click NextLevel;wait 1;show").Split(';')));
            Assert.DoesNotContain("Replay", last[0]);
            Assert.Contains("scene: comic_end_web", last[1]);
        }
    }
}
