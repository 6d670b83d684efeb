/*
 * Drives the battle log popup shown before a level. SetLevel fills the briefing folder for one
 * level with its saved score, duration, minion count, star sprites and localized text. The heroes
 * folder shows one hero at a time, with its stats, level-up rewards and an animated sprite. Awake
 * builds the hero lookup and list and fills the first hero's stats, and SetLevel then supplies
 * m_level. m_heroListIndex is shared by the hero-cycling methods, UpdateHeroStats, ShowSpecial1/2
 * and Update, and it indexes both m_heroList and HeroAnimationObjects, so the two arrays are
 * expected to line up. Update puts the sprite back on its idle animation whenever the last
 * requested animation stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleLog : MonoBehaviour 
{    
    public UISprite FolderStar01;
    public UISprite FolderStar02;
    public UISprite FolderStar03;

    public UILabel FolderHighScore;
    public UILabel FolderGameDuration;
    public UILabel FolderMinionsKilled;

    public GameObject BriefingFolder;
    public GameObject HeroesFolder;
    
    /// <summary>
    /// Objects expected to carry a Hero component; Awake skips entries without one, so an index
    /// into m_heroList can differ from the index here.
    /// </summary>
    public GameObject[] AvailableHeroes;

    /// <summary>
    /// Animated hero sprites addressed by m_heroListIndex; each object's parent carries the
    /// change_hero_L and change_hero_R slide animations.
    /// </summary>
    public GameObject[] HeroAnimationObjects;

    public UISprite StartingHeroSprite1;
    public UISprite StartingHeroSprite2;
    
    public UISprite LevelPicture;

    //picture for each level
    public string[] Pictures;

    public UILabel MissionDate;

    public UILabel MissionDescription;
    
    public UILabel HeroName;
    public UILabel HeroDescription;
    public UILabel HeroStrength;
    public UILabel HeroDefense;
    public UILabel HeroSpeed;
    public UILabel HeroRange;
    public UILabel HeroHealth;

    /// <summary>
    /// Icons for the five level-up slots: slots 1, 2 and 4 show a stat icon with a "+value" label,
    /// and slots 3 and 5 show a special-attack icon whose sprite name ShowSpecial1/2 reuse as the
    /// SpecialInfo key.
    /// </summary>
    public UISprite HeroLv1Sprite;
    public UILabel HeroLv1Label;
    public UISprite HeroLv2Sprite;
    public UILabel HeroLv2Label;
    public UISprite HeroLv3Sprite;
    public UISprite HeroLv4Sprite;
    public UILabel HeroLv4Label;
    public UISprite HeroLv5Sprite;

    /// <summary>
    /// Box captions, filled by Awake with the fixed numbers 1 to 5.
    /// </summary>
    public UILabel	HeroBoxLv1Label;
    public UILabel	HeroBoxLv2Label;
    public UILabel	HeroBoxLv3Label;
    public UILabel	HeroBoxLv4Label;
    public UILabel	HeroBoxLv5Label;

    public UIButton BriefingTab;
    public UIButton HeroesTab;
    
    public GameObject SpecialInfo;
    public UISprite SpecialInfoIcon;
    public UILabel SpecialInfoName;
    public UILabel SpecialInfoDescription;

    /// <summary>
    /// Rewound and replayed on every tab switch in ChangeTab.
    /// </summary>
    public TweenRotation ButtonsRotation;
    public GameObject HeroBox;

    private exSprite m_sprite;
    private exSpriteAnimation m_spriteAnimation;
    /// <summary>
    /// Animation of the hero sliding out; DisableSpriteAfterAnimationCR copies it when it starts,
    /// because a later hero change overwrites this field.
    /// </summary>
    private exSpriteAnimation m_previousSpriteAnimation;

    /// <summary>
    /// Name of the last animation sent through PlayAnimation; Update checks it to tell when that
    /// animation has stopped.
    /// </summary>
    private string m_animationPlaying;

    private LevelName m_level;

    private int m_levelScore;
    private bool m_completedAllMissions;
    private int m_minionsKilled;
    private float m_gameDuration;

    /// <summary>
    /// True while the briefing folder is in front. ChangeTab flips it, and the tab handlers check
    /// it so that clicking the tab already in front plays no animation.
    /// </summary>
    private bool m_briefingInFront;

    /// <summary>
    /// Hero names that StartLevel looks up in m_heroes; Awake sets them to fixed defaults.
    /// </summary>
    private Character.CharacterName m_primaryHero;
    private Character.CharacterName m_secondaryHero;

    /// <summary>
    /// Heroes keyed by their own character name; a later hero with the same name replaces the
    /// earlier one here, though both stay in m_heroList.
    /// </summary>
    private Dictionary<Character.CharacterName, Hero> m_heroes;
    private List<Hero> m_heroList;
    /// <summary>
    /// Index of the shown hero, kept in 0..m_heroList.Count-1 by the wrap-around in ChangeHeroRight
    /// and ChangeHeroLeft.
    /// </summary>
    private int m_heroListIndex;

    void Awake()
    {
        // Briefing starts in front, which matches BriefingTab being disabled further down.
        m_briefingInFront = true;

        m_primaryHero = Character.CharacterName.Mordecai;
        m_secondaryHero = Character.CharacterName.Rigby;

        m_heroes = new Dictionary<Character.CharacterName, Hero>();
        m_heroList = new List<Hero>();

        m_heroListIndex = 0;
        
        // Keeps only objects with a Hero component, in array order.
        foreach (GameObject go in AvailableHeroes)
        {
            Hero hero = go.GetComponent<Hero>();
            
            if (hero != null)
            {
                m_heroes[hero.SelfCharacterName] = hero;
                m_heroList.Add(hero);
            }
        }

        // With no heroes, every later index into m_heroList would fail, so the popup closes before
        // the sprite and stats setup runs.
        if (m_heroList.Count == 0)
        {
            Debug.Log("No Heroes added to the Battle Log list. Closing Battle Log.");
            CloseBattleLog();
            return;
        }
        
        // Only logs a message; setup carries on in either case.
        if (AvailableHeroes.Length != HeroAnimationObjects.Length)
        {
            Debug.Log("AvailableHeroes[] and HeroAnimationObjects[] do not have the same length. Closing Battle Log.");
        }

        // Starts on the first animation object, matching m_heroListIndex 0.
        m_sprite = HeroAnimationObjects[0].GetComponent<exSprite>();
        m_spriteAnimation = HeroAnimationObjects[0].GetComponent<exSpriteAnimation>();
        m_previousSpriteAnimation = null;

        // Activates the object for the current index and hides every other one.
        foreach (GameObject go in HeroAnimationObjects)
        {
            if (go == HeroAnimationObjects[m_heroListIndex])
            {
                go.SetActive(true);
            }
            else
            {
                go.SetActive(false);
            }
        }

        HeroBoxLv1Label.text = "1";
        HeroBoxLv2Label.text = "2";
        HeroBoxLv3Label.text = "3";
        HeroBoxLv4Label.text = "4";
        HeroBoxLv5Label.text = "5";

        // The briefing is in front, so only the heroes tab stays clickable.
        BriefingTab.isEnabled = false;

        // Fills the heroes folder for hero 0; this also closes SpecialInfo and shows HeroBox.
        UpdateHeroStats();
    }

    public void SetLevel(LevelName p_level)
    {
        // Accepts only values from 0 to the number of LevelName members minus one. Anything else
        // closes the popup and leaves m_level unchanged.
        if ((int)p_level < 0 || (int)p_level >= System.Enum.GetValues(typeof(LevelName)).Length)
        {
            Debug.Log("Invalid level chosen. Closing Battle Log.");
            CloseBattleLog();
            return;
        }

        m_level = p_level;
        UpdateBattleLog();
    }

    void UpdateBattleLog()
    {
        // Each profile array is indexed by the level's enum value, so each needs an entry for
        // every level.
        m_levelScore = GameProfileController.Instance.Data.Scores[(int)m_level];
        m_completedAllMissions = GameProfileController.Instance.Data.CompletedAllMissions[(int)m_level];
        m_minionsKilled = GameProfileController.Instance.Data.MinionsKilled[(int)m_level];
        // LevelDuration entries are read through .Value, in seconds, because the result is passed
        // to TimeSpan.FromSeconds.
        m_gameDuration = (float)GameProfileController.Instance.Data.LevelDuration[(int)m_level].Value;
        
        System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(m_gameDuration);
        
        // Folds hours into minutes: 3725 seconds is 1 h 2 min 5 s, which is shown as 62:05.
        FolderGameDuration.text = string.Format("{0:D2}:{1:D2}", timeSpan.Hours * 60 + timeSpan.Minutes, timeSpan.Seconds);
        
        FolderMinionsKilled.text = m_minionsKilled.ToString();
        
        FolderHighScore.text = m_levelScore.ToString();

        LevelPicture.spriteName = Pictures[(int)m_level];

        // GetNumberStars turns the score into a star count, and the switch lights that many star
        // sprites from left to right.
        NumberStars stars = LevelScoreController.Instance.GetNumberStars(m_level, m_levelScore);

        switch (stars)
        {
            case NumberStars.One:
                FolderStar01.spriteName = GameStrings.For[NumberStars.One];
                FolderStar02.spriteName = GameStrings.For[NumberStars.Zero];
                FolderStar03.spriteName = GameStrings.For[NumberStars.Zero];
                break;

            case NumberStars.Two:
                FolderStar01.spriteName = GameStrings.For[NumberStars.One];
                FolderStar02.spriteName = GameStrings.For[NumberStars.One];
                FolderStar03.spriteName = GameStrings.For[NumberStars.Zero];
                break;

            case NumberStars.Three:
                FolderStar01.spriteName = GameStrings.For[NumberStars.One];
                FolderStar02.spriteName = GameStrings.For[NumberStars.One];

                // The third star also needs every mission of the level completed. Three stars by
                // score with missions left shows only two lit.
                if(m_completedAllMissions)
                {
                    FolderStar03.spriteName = GameStrings.For[NumberStars.One];
                }
                else
                {
                    FolderStar03.spriteName = GameStrings.For[NumberStars.Zero];
                }
                break;

            // Zero stars, or any other value, leaves all three stars empty.
            default:
                FolderStar01.spriteName = GameStrings.For[NumberStars.Zero];
                FolderStar02.spriteName = GameStrings.For[NumberStars.Zero];
                FolderStar03.spriteName = GameStrings.For[NumberStars.Zero];
                break;
        }

		// Localization keys are built from the level's scene name, with a level_title_ or
		// level_description_ prefix.
		MissionDate.text = Localization.Localize("level_title_" + LevelNamesExtensions.GetSceneName(m_level));
		MissionDescription.text = Localization.Localize("level_description_" + LevelNamesExtensions.GetSceneName(m_level));
    }

    void UpdateHeroStats()
    {
		// Puts HeroBox back in place of SpecialInfo, so the new hero's stats are not hidden behind
		// the previous hero's special card.
		CloseSpecialInfo();

        Hero hero = m_heroList[m_heroListIndex];

        // GameStrings.For supplies each hero's localization keys and sprite names; the text is
        // upper-cased after it is localized.
        HeroName.text = Localization.Localize(GameStrings.For[hero.SelfCharacterName].HeroName).ToUpper();
        HeroDescription.text = Localization.Localize(GameStrings.For[hero.SelfCharacterName].HeroDescription).ToUpper();
        HeroStrength.text = hero.FakeStats.Strength.ToString();
        HeroDefense.text = hero.FakeStats.Defense.ToString();
        HeroSpeed.text = hero.FakeStats.Speed.ToString();
        HeroRange.text = hero.FakeStats.Range.ToString();
        HeroHealth.text = hero.FakeStats.Health.ToString();
        
        // Slots 1, 2 and 4 read LevelUpStats at indexes 0, 1 and 3. Each shows the stat's icon,
        // resized by MakePixelPerfect, and the bonus as "+value", so a Value of 5 gives "+5".
        HeroLv1Sprite.spriteName = GameStrings.For[hero.FakeStats.LevelUpStats[0].Stat];
        HeroLv1Sprite.MakePixelPerfect();
        HeroLv1Label.text = "+" + hero.FakeStats.LevelUpStats[0].Value.ToString();
        
        HeroLv2Sprite.spriteName = GameStrings.For[hero.FakeStats.LevelUpStats[1].Stat];
        HeroLv2Sprite.MakePixelPerfect();
        HeroLv2Label.text = "+" + hero.FakeStats.LevelUpStats[1].Value.ToString();
        
        // Slots 3 and 5 show special-attack icons instead of a stat bonus; ShowSpecial1/2 pass
        // these sprite names on to ShowSpecialInfo.
        HeroLv3Sprite.spriteName = GameStrings.For[hero.SelfCharacterName].Special1BattleLogSprite;
        HeroLv3Sprite.MakePixelPerfect();

        HeroLv4Sprite.spriteName = GameStrings.For[hero.FakeStats.LevelUpStats[3].Stat];
        HeroLv4Sprite.MakePixelPerfect();
        HeroLv4Label.text = "+" + hero.FakeStats.LevelUpStats[3].Value.ToString();
        
        HeroLv5Sprite.spriteName = GameStrings.For[hero.SelfCharacterName].Special2BattleLogSprite;
        HeroLv5Sprite.MakePixelPerfect();
    }

    public void ChangeStartingHero() {}

    /// <summary>
    /// Swaps which tab button is clickable and animates only if the briefing is currently in front.
    /// </summary>
    public void ChangeToHeroesTab()
    {
        HeroesTab.isEnabled = false;
        BriefingTab.isEnabled = true;
        
        if(m_briefingInFront)
        {
            ChangeTab();
        }
    }

    /// <summary>
    /// Mirror of ChangeToHeroesTab for the briefing side.
    /// </summary>
    public void ChangeToBriefingTab()
    {
        HeroesTab.isEnabled = true;
        BriefingTab.isEnabled = false;
        
        if(!m_briefingInFront)
        {
            ChangeTab();
        }        
    }
    
    /// <summary>
    /// Both folders share the clip change_folder_card. The folder going back plays it in reverse
    /// from its end (speed -1, time = length), and the folder coming forward plays it from 0 at
    /// speed 1.
    /// </summary>
    private void ChangeTab()
    {
        if(m_briefingInFront)
        {
            m_briefingInFront = false;
            
            BriefingFolder.animation["change_folder_card"].speed = -1f;
            BriefingFolder.animation["change_folder_card"].time = BriefingFolder.animation["change_folder_card"].length;
            
            HeroesFolder.animation["change_folder_card"].speed = 1f;
            HeroesFolder.animation["change_folder_card"].time = 0f;
        }
        else
        {
            m_briefingInFront = true;
            
            BriefingFolder.animation["change_folder_card"].speed = 1f;
            BriefingFolder.animation["change_folder_card"].time = 0f;
            
            HeroesFolder.animation["change_folder_card"].speed = -1f;
            HeroesFolder.animation["change_folder_card"].time = HeroesFolder.animation["change_folder_card"].length;
        }
        
        BriefingFolder.animation.Play("change_folder_card");
        HeroesFolder.animation.Play("change_folder_card");
        
        // Reset rewinds the tween so the buttons rotate again on every switch.
        ButtonsRotation.Reset();
        ButtonsRotation.Play(true);
    }

    /// <summary>
    /// Slides the current hero out and the next one in, wrapping from the last hero to index 0
    /// (with 3 heroes, index 2 goes to 0).
    /// </summary>
    public void ChangeHeroRight()
    {
		// Captured before the index moves, so it refers to the outgoing hero.
		m_previousSpriteAnimation = HeroAnimationObjects[m_heroListIndex].GetComponent<exSpriteAnimation>();
		
        ++m_heroListIndex;
        if (m_heroListIndex >= m_heroList.Count)
        {
            m_heroListIndex = 0;
        }

        m_sprite = HeroAnimationObjects[m_heroListIndex].GetComponent<exSprite>();
		m_spriteAnimation = HeroAnimationObjects[m_heroListIndex].GetComponent<exSpriteAnimation>();
        // The incoming object is activated so it is visible during the slide; the coroutine hides
        // the outgoing one later.
        m_spriteAnimation.gameObject.SetActive(true);
        
		// The incoming hero's parent plays change_hero_L backwards from its end, while the
		// outgoing one plays change_hero_R forwards; ChangeHeroLeft uses the opposite pair.
		m_spriteAnimation.transform.parent.animation["change_hero_L"].speed = -1f;
        m_spriteAnimation.transform.parent.animation["change_hero_L"].time = m_spriteAnimation.transform.parent.animation["change_hero_L"].length;
        m_spriteAnimation.transform.parent.animation.Play("change_hero_L");
		
		m_previousSpriteAnimation.transform.parent.animation["change_hero_R"].speed = 1f;
		m_previousSpriteAnimation.transform.parent.animation["change_hero_R"].time = 0f;
		m_previousSpriteAnimation.transform.parent.animation.Play("change_hero_R");
        
		// Each call starts a separate instance of the coroutine, and each instance waits on its
		// own outgoing hero.
		StartCoroutine("DisableSpriteAfterAnimationCR");
		
        // Starts the new hero on idle, then refreshes the stats panel.
        ShowIdle();
        
        UpdateHeroStats();
    }
	
	/// <summary>
	/// Waits frame by frame until the outgoing hero's parent animation stops, then hides that hero.
	/// </summary>
	IEnumerator DisableSpriteAfterAnimationCR()
	{
		// Copied into a local because a hero change made during the wait overwrites
		// m_previousSpriteAnimation.
		exSpriteAnimation previousSpriteAnimation = m_previousSpriteAnimation;
		while( previousSpriteAnimation.transform.parent.animation.isPlaying )
		{
			yield return new WaitForEndOfFrame();
		}
		
		// Skips hiding if the player cycled back to this hero during the wait. For example, with
		// two heroes, two quick clicks return to the first hero, which must stay visible.
		if( previousSpriteAnimation != m_spriteAnimation )
		{
			previousSpriteAnimation.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Mirror of ChangeHeroRight moving backwards, wrapping from 0 to the last index (with 3
    /// heroes, index 0 goes to 2).
    /// </summary>
    public void ChangeHeroLeft()
    {
		m_previousSpriteAnimation = HeroAnimationObjects[m_heroListIndex].GetComponent<exSpriteAnimation>();
		
        --m_heroListIndex;
        if (m_heroListIndex < 0)
        {
            m_heroListIndex = m_heroList.Count-1;
        }

        m_sprite = HeroAnimationObjects[m_heroListIndex].GetComponent<exSprite>();
		m_spriteAnimation = HeroAnimationObjects[m_heroListIndex].GetComponent<exSpriteAnimation>();
        m_spriteAnimation.gameObject.SetActive(true);
        
		m_spriteAnimation.transform.parent.animation["change_hero_R"].speed = -1f;
        m_spriteAnimation.transform.parent.animation["change_hero_R"].time = m_spriteAnimation.transform.parent.animation["change_hero_R"].length;
        m_spriteAnimation.transform.parent.animation.Play("change_hero_R");
		
		m_previousSpriteAnimation.transform.parent.animation["change_hero_L"].speed = 1f;
		m_previousSpriteAnimation.transform.parent.animation["change_hero_L"].time = 0f;
		m_previousSpriteAnimation.transform.parent.animation.Play("change_hero_L");
        
		StartCoroutine("DisableSpriteAfterAnimationCR");        
		
        ShowIdle();

        UpdateHeroStats();
    }

    /// <summary>
    /// Plays the hero's first special animation and opens its info card, keyed by the slot-3 icon;
    /// Update returns the sprite to idle when the animation stops.
    /// </summary>
    public void ShowSpecial1()
    {
        Hero hero = m_heroList[m_heroListIndex];
        
        PlayAnimation(GameStrings.For[hero.SelfCharacterName].AnimationSpecial1);
        ShowSpecialInfo(HeroLv3Sprite.spriteName);
    }

    public void ShowSpecial2()
    {
        Hero hero = m_heroList[m_heroListIndex];

        PlayAnimation(GameStrings.For[hero.SelfCharacterName].AnimationSpecial2);
        ShowSpecialInfo(HeroLv5Sprite.spriteName);
    }
    
    /// <summary>
    /// Maps the four known special icon names to localization keys; any other icon leaves the name
    /// and description text from the previous call.
    /// </summary>
    private void ShowSpecialInfo(string p_icon)
    {
        switch(p_icon)
        {
            case "mordecai_special_01":
                SpecialInfoName.text = Localization.Localize("specialName_mordecai_01");
                SpecialInfoDescription.text = Localization.Localize("specialInfo_mordecai_01");
                break;
                
            case "mordecai_special_02":
                SpecialInfoName.text = Localization.Localize("specialName_mordecai_02");
                SpecialInfoDescription.text = Localization.Localize("specialInfo_mordecai_02");
                break;
                
            case "rigby_special_01":
                SpecialInfoName.text = Localization.Localize("specialName_rigby_01");
                SpecialInfoDescription.text = Localization.Localize("specialInfo_rigby_01");
                break;
                
            case "rigby_special_02":
                SpecialInfoName.text = Localization.Localize("specialName_rigby_02");
                SpecialInfoDescription.text = Localization.Localize("specialInfo_rigby_02");
                break;
        }
        
        // Shows the card with a restarted scale tween and hides HeroBox, the reverse of
        // CloseSpecialInfo.
        SpecialInfo.SetActive(true);
        SpecialInfo.GetComponent<TweenScale>().Reset();
        SpecialInfo.GetComponent<TweenScale>().Play(true);
        
        HeroBox.SetActive(false);
        
        SpecialInfoIcon.spriteName = p_icon;
    }
    
    /// <summary>
    /// Called by UpdateHeroStats on every hero change.
    /// </summary>
    private void CloseSpecialInfo()
    {
		SpecialInfo.SetActive(false);
		HeroBox.SetActive(true);
		
		HeroBox.GetComponent<TweenScale>().Reset();
		HeroBox.GetComponent<TweenScale>().Play(true);
    }
    
    public void ShowIdle()
    {
        Hero hero = m_heroList[m_heroListIndex];
        PlayAnimation(GameStrings.For[hero.SelfCharacterName].AnimationIdle);
    }
    
    /// <summary>
    /// Stores the name so Update can tell when the animation has stopped.
    /// </summary>
    private void PlayAnimation(string p_animation)
    {
        m_animationPlaying = p_animation;
        m_spriteAnimation.Play(m_animationPlaying);
    }

    /// <summary>
    /// Also used by Awake and SetLevel when setup input is rejected.
    /// </summary>
    public void CloseBattleLog()
    {
        PopupManager.Instance.ClosePopup();
    }

    /// <summary>
    /// Passes both heroes' names to HeroController and then loads m_level. m_heroes must contain
    /// both default names, or the dictionary lookup throws.
    /// </summary>
    public void StartLevel()
    {
        HeroController.Instance.PrimaryHero = m_heroes[m_primaryHero].SelfCharacterName;
        HeroController.Instance.SecondaryHero = m_heroes[m_secondaryHero].SelfCharacterName;
        LoadLevelController.LoadLevel(m_level, true);
    }
    
    /// <summary>
    /// Every frame, once the last requested animation is no longer playing (a finished special, for
    /// example), restarts the current hero's idle animation.
    /// </summary>
    void Update()
    {
        if (!m_spriteAnimation.IsPlaying(m_animationPlaying))
        {            
            Hero hero = m_heroList[m_heroListIndex];
            PlayAnimation(GameStrings.For[hero.SelfCharacterName].AnimationIdle);
        }
    }

    struct AnimationNames
    {
        public string idleAnimation;
        public string specialAttack1;
        public string specialAttack2;
    }

    struct StatsPageStrings
    {
        public string heroName;
        public string heroDescription;
        public string heroSpecial1;
        public string heroSpecial2;
    }
}
