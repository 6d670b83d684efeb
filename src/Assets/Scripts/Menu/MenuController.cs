/*
 * Handles the in-game pause popup, its confirmation dialogs and fullscreen toggling. PauseGame
 * flips between the Play and Pause states. Pausing opens a pause popup whose close, first and
 * second buttons call ClosePause, GoHomeConfirmation and RestartLevelConfirmation on this object
 * by name. It then pauses sounds and sets Time.timeScale to 0. The confirmation popups in turn
 * call GoHome or RestartLevel, or CloseConfirmation on cancel.
 */
using UnityEngine;

/// <summary>
/// Class that controls the scene changing and menu system.
/// </summary>
public class MenuController : MonoBehaviour
{
    #region FIELDS

    public GameObject PauseMenu;
    public UISprite fullscreenIcon;

    #endregion

    #region METHODS

    #region Pause Functions

    private void PauseGame()
    {
        if (GameController.Instance.CurrentState == GameController.States.Play)
        {
            GameController.Instance.CurrentState = GameController.States.Pause;

            PopupInfo paramsPopup = new PopupInfo();
            paramsPopup.Type = PopupManager.PopupType.PAUSE;
            paramsPopup.ButtonCloseTarget = this.gameObject;
            paramsPopup.ButtonCloseFunctionToInvoke = "ClosePause";
            paramsPopup.ButtonOneTarget = this.gameObject;
            paramsPopup.ButtonOneFunctionToInvoke = "GoHomeConfirmation";
            paramsPopup.ButtonTwoTarget = this.gameObject;
            paramsPopup.ButtonTwoFunctionToInvoke = "RestartLevelConfirmation";

            PopupManager.Instance.ShowPopup(paramsPopup);
            GameObject popup = PopupManager.Instance.CurrentPopup;
            popup.SetActive(true);

            // Sounds and time are paused only after the popup is shown and activated.
            PauseControl();

        }
        else
        {
            // Any state other than Play, not only Pause, leads here and resumes play.
            GameController.Instance.CurrentState = GameController.States.Play;
            PopupManager.Instance.ClosePopup();

            ResumeControl();
        }
    }

    /// <summary>
    /// Pauses everything related to the game.
    /// </summary>
    private void PauseControl()
    {

        SoundManager.PauseAllSounds();
        Time.timeScale = 0.0f;
    }

    /// <summary>
    /// Resumes everything related to the game.
    /// </summary>
    private void ResumeControl()
    {


        SoundManager.ResumeAllSounds();
        Time.timeScale = 1.0f;
    }

    void ClosePause()
    {
        GameController.Instance.CurrentState = GameController.States.Play;
        PopupManager.Instance.ClosePopup();

        ResumeControl();
    }

    #endregion
    #region Confirmation Popup and Related Functions

    private void GoHomeConfirmation()
    {
        PopupManager.Instance.ShowConfirmation("Level Selection?", "GoHome",
                    "CloseConfirmation", this.gameObject);
    }

    void GoHome()
    {
        // Time.timeScale is global and carries across scene loads, so it is restored to 1 before
        // leaving; otherwise the next scene would start frozen.
        ResumeControl();
        Application.LoadLevel("level_selection");
    }

    void CloseConfirmation()
    {
        PopupManager.Instance.ClosePopup();
    }

    void RestartLevelConfirmation()
    {
        PopupManager.Instance.ShowConfirmation("Restart level?", "RestartLevel",
                    "CloseConfirmation", this.gameObject);
    }

    void RestartLevel()
    {
        ResumeControl();
        Application.LoadLevel(Application.loadedLevelName);
    }

    #endregion

    void ToggleFullscreen()
    {
        if (Screen.fullScreen)
        {
            Screen.fullScreen = false;
            // Applies the monitor's current resolution together with the new fullscreen flag.
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, false);            
            // The icon is swapped on each toggle: icon_fullscreen_on once windowed and
            // icon_fullscreen_off once fullscreen.
            fullscreenIcon.spriteName = "icon_fullscreen_on";
        }
        else
        {
            Screen.fullScreen = true;
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
            fullscreenIcon.spriteName = "icon_fullscreen_off";
        }
    }

    #endregion
}
