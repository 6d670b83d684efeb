using UnityEngine;

public class DefeatScreen : MonoBehaviour
{
    /// <summary>
    /// The callbacks are passed by name, so these strings must match the private method names
    /// below.
    /// </summary>
    private void RestartLevelConfirmation()
    {
        // Show the confirmation story.
        PopupManager.Instance.ShowConfirmation("Restart level?", "RestartLevel", "CloseConfirmation", this.gameObject);
    }

    /// <summary>
    /// Time scale survives a scene load and sits at zero while the defeat popup shows, so it is
    /// restored before reloading.
    /// </summary>
    private void RestartLevel()
    {
        // Reset the game time and restart the level
        Time.timeScale = 1.0f;
        Application.LoadLevel(Application.loadedLevelName);
    }

    private void CloseConfirmation()
    {
        // Call the close method of the Popup manager.
        PopupManager.Instance.ClosePopup();
    }

    private void GoHomeConfirmation()
    {
        // Show the confirmation story.
        PopupManager.Instance.ShowConfirmation("Level Selection?", "GoHome", "CloseConfirmation", this.gameObject);
    }

    private void GoHome()
    {
        // Reset the game time and go to the level selection
        Time.timeScale = 1.0f;
        Application.LoadLevel("level_selection");
    }
}
