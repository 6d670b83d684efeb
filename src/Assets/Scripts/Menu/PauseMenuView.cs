/*
 * Fills the tabs of the pause screen and handles its toggles. Start writes the main goal and the
 * two subgoals from GoalController as upper-case text, each with a complete or incomplete checkbox
 * sprite. It also fills the heroes tab from the primary and secondary hero and sets the music and
 * sound switches to match the saved profile. The press handlers flip music or sound, save the new
 * value to the profile and update the switch. The tab methods play one folder animation forward or
 * backward to move between the missions and heroes tabs.
 */
using UnityEngine;
using System.Collections.Generic;

public class PauseScreen : MonoBehaviour
{
    #region FIELDS

    // Missions Tab
    public UILabel MainGoalDescription;
    public UILabel MainGoalProgress;
    public UISprite MainGoalCheckbox;
    public UILabel SubgoalDescriptionA;
    public UILabel SubgoalProgressA;
    public UISprite SubgoalCheckboxA;
    public UILabel SubgoalDescriptionB;
    public UILabel SubgoalProgressB;
    public UISprite SubgoalCheckboxB;

    // Settings Tab
    public TweenPosition MusicButton;
    public UILabel MusicStatusLabel;
    public UISprite MusicButtonSprite;
    public TweenPosition SfxButton;
    public UILabel SfxStatusLabel;
    public UISprite SfxButtonSprite;

    // Characters Tab
    public Animation ChangePortraitAnimation;
    public UILabel PrimaryHeroName;
    public UILabel PrimaryLevelLabel;
    public UISprite PrimaryExperienceSprite;
    public UILabel PrimaryStrengthLabel;
    public UILabel PrimaryDefenseLabel;
    public UILabel PrimarySpeedLabel;
    public UILabel PrimaryRangeLabel;
    public UILabel PrimaryHealthLabel;
    public UILabel SecondaryHeroName;
    public UILabel SecondaryLevelLabel;
    public UISprite SecondaryExperienceSprite;
    public UILabel SecondaryStrengthLabel;
    public UILabel SecondaryDefenseLabel;
    public UILabel SecondarySpeedLabel;
    public UILabel SecondaryRangeLabel;
    public UILabel SecondaryHealthLabel;

    private bool m_missionsTab;  // true for missions, false for heroes

    private Hero m_primaryHero;
    private Hero m_secondaryHero;

    private bool m_playingSfx;
    private bool m_playingMusic;

    /// <summary>
    /// Maps a goal's completed flag to the checkbox sprite name.
    /// </summary>
    private Dictionary<bool, string> m_completedMapper;

    #endregion

    #region METHODS

    private void Start()
    {
        m_completedMapper = new Dictionary<bool, string>();
        m_completedMapper[true] = "mission_complete";
        m_completedMapper[false] = "mission_incomplete";

        m_missionsTab = true;
        m_primaryHero = HeroController.Instance.GetPrimaryHero();
        m_secondaryHero = HeroController.Instance.GetSecondaryHero();

        MainGoalDescription.text = GoalController.Instance.GetMainGoalDescription().ToUpper();
        MainGoalProgress.text = GoalController.Instance.GetMainGoalProgression().ToUpper();
        MainGoalCheckbox.spriteName = m_completedMapper[GoalController.Instance.MainGoal.GoalCompleted];

        SubgoalDescriptionA.text = GoalController.Instance.GetSubGoalADescription().ToUpper();
        SubgoalProgressA.text = GoalController.Instance.GetSubGoalAProgression().ToUpper();
        // Reads SubGoals[0] and SubGoals[1], so the goal controller must hold at least two
        // subgoals.
        SubgoalCheckboxA.spriteName = m_completedMapper[GoalController.Instance.SubGoals[0].GoalCompleted];

        SubgoalDescriptionB.text = GoalController.Instance.GetSubGoalBDescription().ToUpper();
        SubgoalProgressB.text = GoalController.Instance.GetSubGoalBProgression().ToUpper();
        SubgoalCheckboxB.spriteName = m_completedMapper[GoalController.Instance.SubGoals[1].GoalCompleted];

        UpdateHeroesPage();

        m_playingSfx = GameProfileController.Instance.Data.Sound;
        m_playingMusic = GameProfileController.Instance.Data.Music;

        // Only the off case is handled here; playing the switch tween forward shows the off
        // position, the same direction OnPressMusic uses when turning music off.
        if (!m_playingMusic)
        {
            MusicButton.Play(true);
            MusicButtonSprite.spriteName = "switch_btn_off";
            MusicStatusLabel.text = "settings_off";
        }

        if (!m_playingSfx)
        {
            SfxButton.Play(true);
            SfxButtonSprite.spriteName = "switch_btn_off";
            SfxStatusLabel.text = "settings_off";
        }
    }

    /// <summary>
    /// Shows each hero's stats as the base values plus one level-up entry per level reached: for
    /// level L, LevelUpStats[0] through [L-1] are added to the matching stat. With base strength 10
    /// at level 2 and entries Strength +2 and Health +5, strength shows 12 and health its base plus
    /// 5. LevelUpStats must have at least CurrentLevel entries, or the indexing throws. A null hero
    /// leaves its labels untouched.
    /// </summary>
    private void UpdateHeroesPage()
    {
        // The same locals serve both heroes; each block assigns every base value first, so the
        // primary hero's totals do not carry into the secondary's.
        int strength;
        int defense = 0;
        float speed;
        float range;
        float health = 0;
        if (m_primaryHero != null)
        {
            // Add static status.
            strength = m_primaryHero.FakeStats.Strength;
            defense = m_primaryHero.FakeStats.Defense;
            speed = m_primaryHero.FakeStats.Speed;
            range = m_primaryHero.FakeStats.Range;
            health = m_primaryHero.FakeStats.Health;
            // Add current level status.
            for (int index = 0; index < m_primaryHero.CurrentLevel; index++)
            {
                // Entries whose stat matches none of the five cases add nothing.
                switch (m_primaryHero.FakeStats.LevelUpStats[index].Stat)
                {
                    case StatName.Strength:
                        strength += m_primaryHero.FakeStats.LevelUpStats[index].Value;
                        break;
                    case StatName.Defense:
                        defense += m_primaryHero.FakeStats.LevelUpStats[index].Value;
                        break;
                    case StatName.Speed:
                        speed += m_primaryHero.FakeStats.LevelUpStats[index].Value;
                        break;
                    case StatName.Range:
                        range += m_primaryHero.FakeStats.LevelUpStats[index].Value;
                        break;
                    case StatName.Health:
                        health += m_primaryHero.FakeStats.LevelUpStats[index].Value;
                        break;
                }
            }


            PrimaryHeroName.text = Localization.Localize(GameStrings.For[m_primaryHero.SelfCharacterName].HeroName).ToUpper();
            PrimaryLevelLabel.text = m_primaryHero.CurrentLevel.ToString();
            // Fill amount for the experience bar, the progress towards the next level.
            PrimaryExperienceSprite.fillAmount = m_primaryHero.GetXpPercentToNextLevel();
            PrimaryStrengthLabel.text = strength.ToString();
            PrimaryDefenseLabel.text = defense.ToString();
            PrimarySpeedLabel.text = speed.ToString();
            PrimaryRangeLabel.text = range.ToString();
            PrimaryHealthLabel.text = health.ToString();
        }

        if (m_secondaryHero != null)
        {
            // Add static status.
            strength = m_secondaryHero.FakeStats.Strength;
            defense = m_secondaryHero.FakeStats.Defense;
            speed = m_secondaryHero.FakeStats.Speed;
            range = m_secondaryHero.FakeStats.Range;
            health = m_secondaryHero.FakeStats.Health;
            // Add current level status.
            for (int index = 0; index < m_secondaryHero.CurrentLevel; index++)
            {
                // Same accumulation as for the primary hero, over the secondary hero's own
                // level-up entries.
                switch (m_secondaryHero.FakeStats.LevelUpStats[index].Stat)
                {
                    case StatName.Strength:
                        strength += m_secondaryHero.FakeStats.LevelUpStats[index].Value;
                        break;
                    case StatName.Defense:
                        defense += m_secondaryHero.FakeStats.LevelUpStats[index].Value;
                        break;
                    case StatName.Speed:
                        speed += m_secondaryHero.FakeStats.LevelUpStats[index].Value;
                        break;
                    case StatName.Range:
                        range += m_secondaryHero.FakeStats.LevelUpStats[index].Value;
                        break;
                    case StatName.Health:
                        health += m_secondaryHero.FakeStats.LevelUpStats[index].Value;
                        break;
                }
            }

            SecondaryHeroName.text = Localization.Localize(GameStrings.For[m_secondaryHero.SelfCharacterName].HeroName).ToUpper();
            SecondaryLevelLabel.text = m_secondaryHero.CurrentLevel.ToString();
            SecondaryExperienceSprite.fillAmount = m_secondaryHero.GetXpPercentToNextLevel();
            SecondaryStrengthLabel.text = strength.ToString();
            SecondaryDefenseLabel.text = defense.ToString();
            SecondarySpeedLabel.text = speed.ToString();
            SecondaryRangeLabel.text = range.ToString();
            SecondaryHealthLabel.text = health.ToString();
        }
    }

    public void OnPressMusic()
    {
        GameEventController.FireEvent(GameEventType.SettingsChanged);
        // Uses the state before the flip: the switch plays forward when turning music off and
        // backward when turning it on.
        MusicButton.Play(m_playingMusic);
        m_playingMusic = !m_playingMusic;
        GameProfileController.Instance.Music = m_playingMusic;

        if (m_playingMusic)
        {
            MusicStatusLabel.text = Localization.Localize("settings_on").ToUpper();
            MusicButtonSprite.spriteName = "switch_btn_on";
        }
        else
        {
            MusicStatusLabel.text = Localization.Localize("settings_off").ToUpper();
            MusicButtonSprite.spriteName = "switch_btn_off";
        }
    }

    public void OnPressSfx()
    {
        GameEventController.FireEvent(GameEventType.SettingsChanged);
        // Same pattern as OnPressMusic, for sound effects.
        SfxButton.Play(m_playingSfx);
        m_playingSfx = !m_playingSfx;
        GameProfileController.Instance.Sound = m_playingSfx;
        if (m_playingSfx)
        {
            SfxStatusLabel.text = Localization.Localize("settings_on").ToUpper();
            SfxButtonSprite.spriteName = "switch_btn_on";
        }
        else
        {
            SfxStatusLabel.text = Localization.Localize("settings_off").ToUpper();
            SfxButtonSprite.spriteName = "switch_btn_off";
        }
    }

    public void SwitchToHeroesTab()
    {
        // Pressing the tab that is already shown does nothing, so the animation is not replayed.
        if (!m_missionsTab)
        {
            return;
        }

        m_missionsTab = false;
        // Speed -1 starting at the clip's end plays the folder animation backward to reach the
        // heroes tab; SwitchToMissionTab plays the same clip forward from 0.
        ChangePortraitAnimation["change_folder_pause"].speed = -1;
        ChangePortraitAnimation["change_folder_pause"].time = ChangePortraitAnimation["change_folder_pause"].length;
        ChangePortraitAnimation.Play("change_folder_pause");
    }

    public void SwitchToMissionTab()
    {
        if (m_missionsTab)
        {
            return;
        }

        m_missionsTab = true;
        ChangePortraitAnimation["change_folder_pause"].speed = 1;
        ChangePortraitAnimation["change_folder_pause"].time = 0;
        ChangePortraitAnimation.Play("change_folder_pause");
    }

    #endregion
}
