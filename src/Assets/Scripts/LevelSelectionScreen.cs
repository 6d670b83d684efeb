/*
 * Sets up the level selection map from saved progress and sends level, settings, home and tutorial
 * buttons to popups. Awake reads each level's score and mission flag and activates buttons,
 * pictures and star ribbons for levels with at least one star. It leaves the first starless
 * level's button as it is, hides later starless ones, highlights the next level's pin and saves
 * the profile. A level click opens the battle log for that level and hides CarObject until the
 * popup closes. At that point CloseBattleLog shows the car again and unsubscribes itself.
 */
using UnityEngine;

public class LevelSelectionScreen : MonoBehaviour
{	    
    public LevelInfo[] Levels;
    
    public UISprite FullScreenIcon;
    
    //--- Level Path related stuff
    public GameObject CarObject;
    
    /// <summary>
    /// Per-level arrays in the same order as Levels.
    /// </summary>
    private int[] m_levelScores;
    private bool[] m_completedAllMissions;
    
    private NumberStars[] m_numberStars; 
    
    void Awake()
    {
        m_levelScores = new int[Levels.Length];
        m_completedAllMissions = new bool[Levels.Length];
        m_numberStars = new NumberStars[Levels.Length];

        // Only the first starless level keeps its button; every starless level after it is hidden.
        bool isNextLevel = true;

        // Counts levels with stars; after the loop it is the index to highlight, so two starred
        // levels put the highlight on index 2.
        int currentLevelIndex = 0;
        for( int i = 0; i < Levels.Length; i++ )
        {
            m_levelScores[i] = GameProfileController.Instance.Data.Scores[i];
            m_completedAllMissions[i] = GameProfileController.Instance.Data.CompletedAllMissions[i];

            m_numberStars[i] = LevelScoreController.Instance.GetNumberStars( Levels[i].Level, m_levelScores[i] );
            
            GameObject button = Levels[i].Button.gameObject;
            GameObject ribbon = Levels[i].StarsRibbon;

            if( m_numberStars[i] <= NumberStars.Zero )
            {
                if( isNextLevel )
                    isNextLevel = false;
                else
                    button.SetActive(false);
            }
            else
            {
                button.SetActive(true);
                if(Levels[i].MinionPicture != null)
                    Levels[i].MinionPicture.SetActive(true);
                if(Levels[i].TowerPicture != null)
                    Levels[i].TowerPicture.SetActive(true);

                ribbon.SetActive( true );
                
                if( m_numberStars[i] >= NumberStars.One )
                {
                    ribbon.transform.FindChild("star_01").gameObject.SetActive(true);
                }
                if( m_numberStars[i] >= NumberStars.Two )
                {
                    ribbon.transform.FindChild("star_02").gameObject.SetActive(true);
                }
                // The third star also needs all missions completed, as in the battle log.
                if( m_numberStars[i] >= NumberStars.Three && m_completedAllMissions[i])
                {
                    ribbon.transform.FindChild("star_03").gameObject.SetActive(true);
                }

                currentLevelIndex++;
            }
        }
        
        // Skipped when every level has stars.
        if( currentLevelIndex < Levels.Length )
            Levels[currentLevelIndex].Button.transform.FindChild("pin/pin_highlight").gameObject.SetActive(true);
        
        GameProfileController.Instance.SaveProfile(true);
    }
    

    /// <summary>
    /// Stores the level for BattleStart and subscribes CloseBattleLog only when CarObject exists.
    /// It then shows the battle log popup, activates it and calls SetLevel after that activation.
    /// </summary>
    void HandleSelectedLevel( int p_level )
    {
        m_levelNameSelected = Levels[p_level].Level;
        
        if( CarObject )
        {
            CarObject.SetActive(false);
            PopupManager.Instance.EventClosePopup += CloseBattleLog;
        }
                
        PopupManager.Instance.ShowPopup(PopupManager.PopupType.BATTLE_LOG);
        
        GameObject go = PopupManager.Instance.CurrentPopup;
        go.SetActive(true);        
        go.GetComponent<BattleLog>().SetLevel(Levels[p_level].Level);
        
        //--- change ALL the exSprites camera in this popup (terrible... but works)
        exSprite[] spritesInside = go.GetComponentsInChildren<exSprite>(true);
        
        // The components were collected including inactive children, so hero sprites that
        // BattleLog hides also render through the UI camera once they are shown.
        foreach( exSprite sp in spritesInside )
        {
            sp.renderCamera = UICamera.mainCamera;
        }        
    }
    
    /// <summary>
    /// Toggles full screen at the current resolution and swaps the icon sprite to match.
    /// </summary>
    public void SetFullScreen()
    {
        if (Screen.fullScreen)
        {
            Screen.fullScreen = false;
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, false);
            FullScreenIcon.spriteName = "icon_fullscreen_on";
        }
        else
        {
            Screen.fullScreen = true;
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
            FullScreenIcon.spriteName = "icon_fullscreen_off";
        }
    }
    
    /// <summary>
    /// The settings popup's first button calls ShowCredits on this object by name, and ShowCredits
    /// only closes the popup.
    /// </summary>
    public void ShowSettings()
    {
        PopupInfo info = new PopupInfo();
        info.Type = PopupManager.PopupType.SETTINGS;
        info.ButtonOneTarget = this.gameObject;
        info.ButtonOneFunctionToInvoke = "ShowCredits";
        
        PopupManager.Instance.ShowPopup(info);
    }
    
    public void ShowCredits()
    {
        PopupManager.Instance.ClosePopup();
    }
    
    /// <summary>
    /// Hides the car while the confirmation is open; the cancel callback CloseConfirmation shows it
    /// again.
    /// </summary>
    private void GoHomeConfirmation()
    {
        if( CarObject )
        {
            CarObject.SetActive(false);
        }
        
        PopupManager.Instance.ShowConfirmation("Back to Title Screen?", "GoHome", "CloseConfirmation", this.gameObject);
    }
    
    private void GoHome()
    {
        Application.LoadLevel("title_screen");
    }
    
    private void CloseConfirmation()
    {
        if( CarObject )
        {
            CarObject.SetActive(true);
        }
        
        PopupManager.Instance.ClosePopup();
    }
    
    private void StartTutorialConfirmation()
    {
        if( CarObject )
        {
            CarObject.SetActive(false);
        }
        
        PopupManager.Instance.ShowConfirmation("Play tutorial again?", "StartTutorial", "CloseConfirmation", this.gameObject);
    }
    
    private void StartTutorial()
    {
        Application.LoadLevel("tutorial");
    }
        
    /// <summary>
    /// Per-button entry points with fixed indexes 0 to 7 into Levels.
    /// </summary>
    private void SelectedLevel0()
    {
        HandleSelectedLevel(0);
    }

    private void SelectedLevel1()
    {
        HandleSelectedLevel(1);
    }

    private void SelectedLevel2()
    {
        HandleSelectedLevel(2);
    }
    
    private void SelectedLevel3()
    {
        HandleSelectedLevel(3);
    }

    private void SelectedLevel4()
    {
        HandleSelectedLevel(4);
    }

    private void SelectedLevel5()
    {
        HandleSelectedLevel(5);
    }
    
    private void SelectedLevel6()
    {
        HandleSelectedLevel(6);
    }
    
    private void SelectedLevel7()
    {
        HandleSelectedLevel(7);
    }
    
    private void BattleStart()
    {
        LoadLevelController.LoadLevel(m_levelNameSelected,true);
    }
    
    /// <summary>
    /// Unsubscribes itself so later popup closes do not reach it; it is subscribed only when
    /// HandleSelectedLevel found a CarObject.
    /// </summary>
    private void CloseBattleLog()
    {
        if( CarObject )
        {
            CarObject.SetActive(true);
        }

        PopupManager.Instance.EventClosePopup -= CloseBattleLog;
    }

    /// <summary>
    /// Set by HandleSelectedLevel and read by BattleStart.
    /// </summary>
    LevelName m_levelNameSelected;
    
    [System.Serializable]
    public class LevelInfo
    {
        public LevelName Level;
        public GameObject Button;
		public GameObject MinionPicture;
		public GameObject TowerPicture;
        public GameObject StarsRibbon;
    }
}
