/*
 * Title-screen handlers that activate achievements on start, open the settings popup, and toggle
 * fullscreen at the current resolution with a matching icon.
 */
using System;
using UnityEngine;

public class TitleScreen : MonoBehaviour {

	#region Attributes

	public UISprite FullScreenIcon;

	#endregion

	#region Methods
	
	#region MonoBehaviour

	void Start () {
    	AchievementController.Activate();
	}
	
	#endregion
	
	#region Events
	/// <summary>
	/// The popup's first button calls ShowCredits on this object by name, so renaming ShowCredits
	/// breaks it; ShowCredits only closes the popup.
	/// </summary>
	public void ShowSettings(){
		PopupInfo popInfo = new PopupInfo();
		popInfo.Type = PopupManager.PopupType.SETTINGS;
		popInfo.ButtonOneTarget = this.gameObject;
		popInfo.ButtonOneFunctionToInvoke = "ShowCredits";
		PopupManager.Instance.ShowPopup(popInfo);
	}

	public void ShowCredits(){
		PopupManager.Instance.ClosePopup();
	}

	public void SetFullScreen(){
		if(Screen.fullScreen){
			Screen.fullScreen = false;
			Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, false);
			FullScreenIcon.spriteName = "fullscreen_icon";
		}
		else{
            Screen.fullScreen = true;
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
			FullScreenIcon.spriteName = "fullscreen_off_icon";
        }
	}
	#endregion

	#endregion
}
