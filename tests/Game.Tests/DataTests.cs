using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EventReceiver : MonoBehaviour
    {
        /// <summary>
        /// Holds one entry per event received, in the order the events were fired; each entry is
        /// the parameter array the controller passed.
        /// </summary>
        public List<object[]> Received = new List<object[]>();

        /// <summary>A new object that keeps the parameters of each event of p_type.</summary>
        public static EventReceiver Listen(GameEventType p_type)
        {
            GameObject go = new GameObject("receiver");
            EventReceiver receiver = go.AddComponent<EventReceiver>();
            // The handler is found by this string, so it must match the name of OnEvent below.
            GameEventController.RegisterForEvent(go, p_type, "OnEvent");
            return receiver;
        }

        private void OnEvent(object[] p_params)
        {
            Received.Add(p_params);
        }
    }

    public class DataTests
    {
        /// <summary>
        /// These three classes differ only in constructor access, for the Singleton test.
        /// </summary>
        class WithPrivate { private WithPrivate() { } }
        class WithPublic { public WithPublic() { } }
        class WithInternal { internal WithInternal() { } }

        [Fact]
        public void EventsReachTheirReceiversAndAllReceivesEveryEventFirst()
        {
            Host.Reset();
            EventReceiver kills = EventReceiver.Listen(GameEventType.MinionKilled);
            EventReceiver all = EventReceiver.Listen(GameEventType.All);
            EventReceiver any = EventReceiver.Listen(GameEventType.OnAny);

            // MinionKilled carries one parameter and HeroSwap none; the All receiver is expected
            // to get the event type put in front of them.
            GameEventController.FireEvent(GameEventType.MinionKilled, "minion");
            GameEventController.FireEvent(GameEventType.HeroSwap);

            Assert.Single(kills.Received);
            Assert.Equal(new object[] { "minion" }, kills.Received[0]);
            Assert.Equal(2, all.Received.Count);
            Assert.Equal(new object[] { GameEventType.MinionKilled, "minion" }, all.Received[0]);
            Assert.Equal(new object[] { GameEventType.HeroSwap }, all.Received[1]);
            // The OnAny receiver also gets both events, but its parameters are not checked.
            Assert.Equal(2, any.Received.Count);

            // After All is unregistered, only the OnAny receiver gets the next HeroSwap: all stays
            // at 2 and any goes to 3.
            GameEventController.UnregisterForEvent(all.gameObject, GameEventType.All);
            GameEventController.FireEvent(GameEventType.HeroSwap);
            Assert.Equal(2, all.Received.Count);
            Assert.Equal(3, any.Received.Count);
            GameEventController.UnregisterForEvent(kills.gameObject, GameEventType.MinionKilled);
            GameEventController.UnregisterForEvent(any.gameObject, GameEventType.OnAny);
        }

        [Fact]
        public void LevelScoresGiveTimeScoreStarsAndFinalScore()
        {
            Host.Reset();
            LevelScoreController scores = null;
            Character minion = null;
            Host.Batch(() =>
            {
                LevelScore level = ScriptableObject.CreateInstance<LevelScore>();
                level.LevelID = LevelName.Fall_1_2;
                level.TwoStarsScore = 500;
                level.ThreeStarsScore = 1000;
                level.TimeScore = 400;
                level.MaxScoreTime = 60;
                level.MinScoreTime = 300;
                level.SubGoalAScore = 100;
                level.SubGoalBScore = 50;
                scores = new GameObject("scores").AddComponent<LevelScoreController>();
                scores.StarScores = new[] { level };

                CharacterStats stats = ScriptableObject.CreateInstance<CharacterStats>();
                stats.m_InitialStats = new BaseStats { RewardScore = 25 };
                GameObject minionObject = new GameObject("minion");
                minion = minionObject.AddComponent<Character>();
                Ui.Set(minion, "m_stats", stats);
                Host.MakePrefab(minionObject);
            });

            // Up to MaxScoreTime 60 the full TimeScore of 400 is expected. At 180 s, halfway
            // between 60 and MinScoreTime 300, half of it (200) is expected, and at 500 s nothing.
            Assert.Equal(400, scores.GetTimeScore(LevelName.Fall_1_2, 30));
            Assert.Equal(400, scores.GetTimeScore(LevelName.Fall_1_2, 60));
            Assert.Equal(200, scores.GetTimeScore(LevelName.Fall_1_2, 180));
            Assert.Equal(0, scores.GetTimeScore(LevelName.Fall_1_2, 500));
            // Fall_1_1 has no LevelScore in StarScores, so a time score of -1 and, below, Error
            // stars are expected.
            Assert.Equal(-1, scores.GetTimeScore(LevelName.Fall_1_1, 30));

            // 0 gives Zero, 1 gives One, 999 gives Two because it is under ThreeStarsScore 1000,
            // and 1000 gives Three.
            Assert.Equal(NumberStars.Zero, scores.GetNumberStars(LevelName.Fall_1_2, 0));
            Assert.Equal(NumberStars.One, scores.GetNumberStars(LevelName.Fall_1_2, 1));
            Assert.Equal(NumberStars.Two, scores.GetNumberStars(LevelName.Fall_1_2, 999));
            Assert.Equal(NumberStars.Three, scores.GetNumberStars(LevelName.Fall_1_2, 1000));
            Assert.Equal(NumberStars.Error, scores.GetNumberStars(LevelName.Fall_1_1, 1000));

            scores.SetCurrentLevel(LevelName.Fall_1_2);
            GameEventController.FireEvent(GameEventType.MinionKilled, minion);
            GameEventController.FireEvent(GameEventType.BossKilled, minion);
            GameEventController.FireEvent(GameEventType.HeroSwap, minion);
            scores.SubGoalCompleted(true);
            scores.ToggleCapture(false);
            GameEventController.FireEvent(GameEventType.MinionKilled, minion);

            // Expected to be 50, twice the minion's RewardScore of 25.
            Assert.Equal(50, scores.GetKillScore());
            // The kill score of 50, SubGoalAScore of 100 and the time score of 200 for 180 s add
            // up to 350. That is under TwoStarsScore 500, so One star is expected.
            Assert.Equal(50 + 100 + 200, scores.GetFinalScore(180));
            Assert.Equal(NumberStars.One, scores.GetNumberStars(scores.GetFinalScore(180)));
            // Leaves no registration of the score controller behind.
            GameEventController.UnregisterForEvent(scores.gameObject, GameEventType.All);
        }

        [Fact]
        public void ProfileResetsAndCopies()
        {
            Host.Reset();
            GameProfile profile = GameProfileController.Instance.Data;
            // Reset gives eight score slots, and the checks below expect all of them to go back to
            // zero.
            profile.Reset();
            Assert.Equal(8, profile.Scores.Length);
            profile.TutorialComplete = true;
            profile.Scores[7] = 900;
            profile.CompletedAllMissions[2] = true;
            profile.LevelDuration[1].Value = 75;
            profile.Sound = false;
            profile.Achievements = (int)(Achievement.ReadyForAction | Achievement.Prankmasters);

            // Setting Data to null makes the next read return a different profile, with its eight
            // scores at zero.
            GameProfileController.Instance.Data = null;
            GameProfile copy = GameProfileController.Instance.Data;
            Assert.NotSame(profile, copy);
            Assert.Equal(new int[8], copy.Scores);
            // A null CompletedAllMissions stands for a profile without that field; UpdateProfile
            // is expected to fill it from the source.
            copy.CompletedAllMissions = null; // an older profile's
            copy.UpdateProfile(profile);
            Assert.True(copy.TutorialComplete);
            Assert.Equal(900, copy.Scores[7]);
            // The scores must be copied into a new array rather than shared: the Reset below
            // leaves copy.Scores[7] at 900.
            Assert.NotSame(profile.Scores, copy.Scores);
            Assert.True(copy.CompletedAllMissions[2]);
            Assert.Equal(75, copy.LevelDuration[1].Value);
            Assert.False(copy.Sound);
            Assert.Equal(profile.Achievements, copy.Achievements);
            // ToString is expected to list the achievement flags by name, one per line.
            Assert.Contains("ReadyForAction\nPrankmasters", copy.ToString());

            profile.Reset();
            Assert.False(profile.TutorialComplete);
            Assert.Equal(new int[8], profile.Scores);
            Assert.Equal(new bool[8], profile.CompletedAllMissions);
            Assert.Equal(0, profile.LevelDuration[1].Value);
            Assert.Equal(0, profile.Achievements);
            Assert.Equal(900, copy.Scores[7]);
            // Drops this profile so that a later read starts from a fresh one.
            GameProfileController.Instance.Data = null;
        }

        [Fact]
        public void ConfigurationReadsServerSettingsFromXml()
        {
            // The true argument lets Activator use a non-public constructor.
            GameConfiguration config = (GameConfiguration)Activator.CreateInstance(typeof(GameConfiguration), true);
            // Reads one server-configuration element: the base address becomes ServiceUrl, the
            // data path with intro.jpg appended becomes IntroImage, and the timer is read as a
            // float.
            Assert.True(config.LoadFromXml("<config><server-configuration>"
                + "<server-base-address>http://service/profile</server-base-address><data-path>http://data/</data-path>"
                + "<intro-image-timer-sec>4.5</intro-image-timer-sec></server-configuration></config>"));
            Assert.Equal("http://service/profile", config.ServiceUrl);
            Assert.Equal("http://data/intro.jpg", config.IntroImage);
            Assert.Equal(4.5f, config.IntroImageTimer);
            // A missing server-configuration, two of them, or text that isn't XML all make
            // LoadFromXml return false.
            Assert.False(config.LoadFromXml("<config/>"));
            Assert.False(config.LoadFromXml("<config><server-configuration/><server-configuration/></config>"));
            Assert.False(config.LoadFromXml("not xml"));
        }

        [Fact]
        public void SingletonNeedsAPrivateConstructor()
        {
            // Only a private constructor is accepted, and each read returns the same instance.
            Assert.Same(Singleton<WithPrivate>.Instance, Singleton<WithPrivate>.Instance);
            Assert.Throws<SingletonException>(() => Singleton<WithPublic>.Instance);
            Assert.Throws<SingletonException>(() => Singleton<WithInternal>.Instance);
        }

        [Fact]
        public void SceneNamesMapToLevelsInOrder()
        {
            // winter_2.3 is expected to map to Winter_2_3, member 6 of LevelName, and Fall_1_4
            // back to fall_1.4.
            Assert.Equal(LevelName.Winter_2_3, "winter_2.3".GetLevelName());
            Assert.Equal(6, (int)"winter_2.3".GetLevelName());
            Assert.Equal("fall_1.4", LevelName.Fall_1_4.GetSceneName());
        }
    }
}
