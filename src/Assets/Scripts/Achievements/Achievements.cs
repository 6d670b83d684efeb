/*
 * Six achievement conditions, each a subclass of AchievementCondition. In Awake each one sets its
 * ID, badge name and icon, then registers its game object with GameEventController so that one
 * event type calls its AchievementCheck method by name. AchievementCheck decides whether to call
 * the base AchievementUnlocked. That call marks the condition achieved, fires the
 * AchievementUnlocked game event and deactivates the object. The two seasonal conditions keep a
 * set of qualifying levels that shrinks across calls, so their progress lives on the component
 * rather than being recomputed from scratch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// Stop messing with it : Toggle accessibility settings 
// Ready for action : Complete the Donut Graveyard tutorial 
// The bigger they are : Defeat The Master boss 
// Awesome autumn : Get 100% in all missions for autumn 
// Unhappy holidays : Defeat the Emperor boss
// Wicked winter : get 100% in all missions for winter

public class StopMessingWithIt : AchievementCondition {
    protected void Awake() {
        _achievementID = Achievement.StopMessingWithIt;
        _achieved = false;
        _badgeName = "Stop Messing With It";
        _badgeIcon = "StopMessingWithIt";
        // Any SettingsChanged event triggers the check, but it unlocks only if the profile already
        // has TutorialComplete set. Settings changes made before the tutorial is done are dropped.
        GameEventController.RegisterForEvent(this.gameObject, GameEventType.SettingsChanged, "AchievementCheck");
    }

    override protected void AchievementCheck(System.Object[] p_params) {
        if(GameProfileController.Instance.Data.TutorialComplete) {
            AchievementUnlocked();
        }
    }
}

public class ReadyForAction : AchievementCondition {
    protected void Awake() {
        _achievementID = Achievement.ReadyForAction;
        _achieved = false;
        _badgeName = "Ready For Action";
        _badgeIcon = "ReadyForAction";
        GameEventController.RegisterForEvent(this.gameObject, GameEventType.TutorialFinished, "AchievementCheck");
    }

    override protected void AchievementCheck(System.Object[] p_params) {
        // No condition is checked: the first TutorialFinished event unlocks it.
        AchievementUnlocked();
    }
}

public class TheBiggerTheyAre : AchievementCondition {
    protected void Awake() {
        _achievementID = Achievement.TheBiggerTheyAre;
        _achieved = false;
        _badgeName = "The Bigger They Are";
        _badgeIcon = "TheBiggerTheyAre";
        GameEventController.RegisterForEvent(this.gameObject, GameEventType.BossKilled, "AchievementCheck");
    }

    override protected void AchievementCheck(System.Object[] p_params) {
        // The boss is expected as the first event parameter. Anything that is not a Boss,
        // including null, is ignored.
        Boss boss = p_params[0] as Boss;
        if(boss == null) {
            return;
        }
        // Only a kill of the BossFall character counts. Other bosses reaching the same BossKilled
        // event are skipped.
        if(boss.SelfCharacterName == Character.CharacterName.BossFall) {
            AchievementUnlocked();
        }
    }
}

public class AwesomeAutumn : AchievementCondition {
    /// <summary>
    /// Holds the autumn levels that have not yet qualified. Entries are only ever removed, so a
    /// level that qualified once stays counted even if a later profile read differs.
    /// </summary>
    private HashSet<LevelName> m_threeStarSet;
    /// <summary>
    /// Maps loop index to level, so the index used for Scores and CompletedAllMissions in the
    /// profile is the same index that names the level.
    /// </summary>
    Dictionary<int, LevelName> m_intToLevelName;
    protected void Awake() {
        _achievementID = Achievement.AwesomeAutumn;
        _achieved = false;
        _badgeName = "Awesome Autumn";
        _badgeIcon = "AwesomeAutumn";
        m_threeStarSet = new HashSet<LevelName>();
        m_threeStarSet.Add(LevelName.Fall_1_1);
        m_threeStarSet.Add(LevelName.Fall_1_2);
        m_threeStarSet.Add(LevelName.Fall_1_3);
        m_threeStarSet.Add(LevelName.Fall_1_4);

        m_intToLevelName = new Dictionary<int, LevelName>();
        m_intToLevelName[0] = LevelName.Fall_1_1;
        m_intToLevelName[1] = LevelName.Fall_1_2;
        m_intToLevelName[2] = LevelName.Fall_1_3;
        m_intToLevelName[3] = LevelName.Fall_1_4;
        GameEventController.RegisterForEvent(this.gameObject, GameEventType.Score3Stars, "AchievementCheck" );
    }

    override protected void AchievementCheck(System.Object[] p_params) {
        if(_achieved) {
            return;
        }
        var scores = GameProfileController.Instance.Data.Scores;
        var completedAllMissions = GameProfileController.Instance.Data.CompletedAllMissions;
        // Profile slots 0 to 3 are the four autumn levels. Example: if only slots 0 and 2 have
        // three stars and all missions done, the set keeps Fall_1_2 and Fall_1_4, the count is 2,
        // and nothing unlocks yet.
        for(int i = 0; i < 4; ++i) {
            if(LevelScoreController.Instance.GetNumberStars(m_intToLevelName[i], scores[i]) == NumberStars.Three && completedAllMissions[i]) {
                m_threeStarSet.Remove(m_intToLevelName[i]);
            }
        }
        if(m_threeStarSet.Count == 0) {
            AchievementUnlocked();
        }
    }
}

public class UnhappyHolidays : AchievementCondition {
    protected void Awake() {
        _achievementID = Achievement.UnhappyHolidays;
        _achieved = false;
        _badgeName = "Unhappy Holidays";
        _badgeIcon = "UnhappyHolidays";
        GameEventController.RegisterForEvent(this.gameObject, GameEventType.BossKilled, "AchievementCheck");
    }

    override protected void AchievementCheck(System.Object[] p_params) {
        Boss boss = p_params[0] as Boss;
        if(boss == null) {
            return;
        }
        // Only a kill of the BossWinter character unlocks. It shares the BossKilled event with
        // TheBiggerTheyAre, and each filters on its own boss name.
        if(boss.SelfCharacterName == Character.CharacterName.BossWinter) {
            AchievementUnlocked();
        }
    }
}

public class WickedWinter : AchievementCondition {
    private HashSet<LevelName> m_threeStarSet;
    Dictionary<int, LevelName> m_intToLevelName;
    protected void Awake() {
        _achievementID = Achievement.WickedWinter;
        _achieved = false;
        _badgeName = "Wicked Winter";
        _badgeIcon = "WickedWinter";
        m_threeStarSet = new HashSet<LevelName>();
        m_threeStarSet.Add(LevelName.Winter_2_1);
        m_threeStarSet.Add(LevelName.Winter_2_2);
        m_threeStarSet.Add(LevelName.Winter_2_3);
        m_threeStarSet.Add(LevelName.Winter_2_4);

        m_intToLevelName = new Dictionary<int, LevelName>();
        // Keys start at 4 because the winter levels occupy profile slots 4 to 7, after the four
        // autumn slots. The loop below indexes both this dictionary and the profile arrays with
        // the same i.
        m_intToLevelName[4] = LevelName.Winter_2_1;
        m_intToLevelName[5] = LevelName.Winter_2_2;
        m_intToLevelName[6] = LevelName.Winter_2_3;
        m_intToLevelName[7] = LevelName.Winter_2_4;
        GameEventController.RegisterForEvent(this.gameObject, GameEventType.Score3Stars, "AchievementCheck");
    }

    override protected void AchievementCheck(System.Object[] p_params) {
        if(_achieved) {
            return;
        }
        var scores = GameProfileController.Instance.Data.Scores;
        var completedAllMissions = GameProfileController.Instance.Data.CompletedAllMissions;
        // This mirrors AwesomeAutumn over slots 4 to 7. It unlocks once all four winter levels
        // have been removed from m_threeStarSet.
        for(int i = 4; i < 8; ++i) {
            if(LevelScoreController.Instance.GetNumberStars(m_intToLevelName[i], scores[i]) == NumberStars.Three && completedAllMissions[i]) {
                m_threeStarSet.Remove(m_intToLevelName[i]);
            }
        }
        if(m_threeStarSet.Count == 0) {
            AchievementUnlocked();
        }
    }
}

public class Prankmasters : AchievementCondition {
    protected void Awake() {
        _achievementID = Achievement.Prankmasters;
        _achieved = false;
        _badgeName = "Prankmasters";
        _badgeIcon = "Prankmasters";
        GameEventController.RegisterForEvent(this.gameObject, GameEventType.GameCompleted, "AchievementCheck");
    }
    override protected void AchievementCheck(System.Object[] p_params) {
        // Unlocks on the first GameCompleted event with no further check.
        AchievementUnlocked();
    }
}
