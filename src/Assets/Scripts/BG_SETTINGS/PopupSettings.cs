/*
 * Shows and toggles the sound-effects and music switches of a settings popup. Start copies both
 * flags from the game profile and draws any switch that is off. Each press handler flips its flag,
 * writes it back to the profile, fires SettingsChanged and redraws that switch's sprite, label and
 * slide tween. OpenCredits swaps the open popup for the CUSTOM one.
 */
using UnityEngine;

public class PopupSettings : MonoBehaviour {

	#region Attributes

	private bool _soundEffects;
	private bool _music;
	
	public TweenPosition SFXAnimation;
	public TweenPosition MusicAnimation;


	public UISprite SFXButton;
	public UISprite MusicButton;

	public UILabel SFXState;
	public UILabel MusicState;

	#endregion

	#region Methods
	
	#region MonoBehaviour
	
	/// <summary>
	/// Only the off case is drawn here; a switch that is on keeps the look it already has in the
	/// scene.
	/// </summary>
	void Start(){
		_soundEffects = GameProfileController.Instance.Data.Sound;
		_music = GameProfileController.Instance.Data.Music;
		
		if(!_soundEffects){
			SFXAnimation.Play(!(_soundEffects));
			SFXButton.spriteName = "switch_btn_off";
			SFXState.text = "settings_off";
		}
		if(!_music){
			MusicAnimation.Play(!(_music));
			MusicButton.spriteName = "switch_btn_off";
			MusicState.text = "settings_off";
		}
	}

	#endregion

	#region Events

	/// <summary>
	/// The profile is written before the event fires, so listeners read the new value.
	/// </summary>
	void OnPressSFX(){
		_soundEffects = !_soundEffects;

		GameProfileController.Instance.Sound = _soundEffects;
		GameEventController.FireEvent(GameEventType.SettingsChanged);

		SwitchSFX();
	}

	void OnPressMusic(){
		_music = !_music;
		
		GameProfileController.Instance.Music = _music;
		GameEventController.FireEvent(GameEventType.SettingsChanged);
		
		SwitchMusic();
	}

	#endregion

	#region Functions
	void SwitchSFX(){
		SFXAnimation.Play (!(_soundEffects));
		if(!_soundEffects){
			SFXButton.spriteName = "switch_btn_off";
			SFXState.text = Localization.Localize("settings_off").ToUpper();
		}
		else{
			SFXButton.spriteName = "switch_btn_on";
			SFXState.text = Localization.Localize("settings_on").ToUpper();
		}
	}

	void SwitchMusic(){
		MusicAnimation.Play (!(_music));
		if(!_music){
			MusicButton.spriteName = "switch_btn_off";
			MusicState.text = Localization.Localize("settings_off").ToUpper();
		}
		else{
			MusicButton.spriteName = "switch_btn_on";
			MusicState.text = Localization.Localize("settings_on").ToUpper();
		}
	}
	void OpenCredits(){
		PopupManager.Instance.ClosePopup();
		PopupManager.Instance.ShowPopup (PopupManager.PopupType.CUSTOM);
	}
	
	#endregion
	
	#endregion
	
}
