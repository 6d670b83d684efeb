/*
 * Button handlers that load one of two scene names set in the Inspector through
 * LoadLevelController, and toggle fullscreen at the current screen resolution while swapping the
 * icon to match.
 */
using UnityEngine;

/// <summary>
/// LoadLevel is responsible for loading the levels.
/// </summary>
public class LoadLevel : MonoBehaviour {

	#region Attributes

	public string PrimaryLevelToLoad;
	public string SecondaryLevelToLoad;
	
	public UISprite fullscreenIcon;

	#endregion
  
  	#region Methods

	#region Events
	public void Load () {
		LoadLevelController.LoadLevel(PrimaryLevelToLoad);
	}

	public void LoadSecondary () {
		LoadLevelController.LoadLevel(SecondaryLevelToLoad);
	}

	public void SetFullScreen(){
		if(Screen.fullScreen){
			Screen.fullScreen = false;
			Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, false);
			fullscreenIcon.spriteName = "icon_fullscreen_on";
		}
		else{
            Screen.fullScreen = true;
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
			fullscreenIcon.spriteName = "icon_fullscreen_off";
        }
	}

	void PlayAsGuest(){
		Load();
	}

	void Login(){
    }

	/// <summary>
	/// Clears the saved profile first, then loads the secondary scene a quarter second later;
	/// Invoke calls LoadSecondary by name, so renaming that method breaks this.
	/// </summary>
	void NewGame(){
		Debug.Log("New Game Reset");

		GameProfileController.Instance.Data.Reset ();
		
		Invoke ("LoadSecondary", 0.25f);
	}

	void ContinueGame(){
        Invoke("Load", 0.25f);
	}
	#endregion

	#endregion

}
