/*
 * Fills a popup prefab's labels and wires its close button and three numbered buttons to
 * UIButtonMessage targets from a PopupInfo, which the popup manager passes in after creating the
 * window. Buttons one and two fall back to the manager's PopupConfirmed and PopupNotConfirmed
 * handlers when no target is given, the close button falls back to this object's ClosePopup, and
 * button three has no fallback. PopupInfo is the plain data holder callers fill; one constructor
 * leaves the targets empty and the other points them all at the manager.
 */
using UnityEngine;
using System;

public class PopupControl : MonoBehaviour {

	#region Attributes

	#region Public

	public PopupManager.PopupType Type;

	public UILabel TitleLabel;
	public UILabel MessageLabel;

	public GameObject CloseButton;
	public GameObject Button1;
	public GameObject Button2;
	public GameObject Button3;

	public string Title = "Title";
	public string Message = "Description";
	public bool PlayAnimations = true;

	public UITweener[] Tweens;

	#endregion

	#endregion

	#region Methods

	#region MonoBehaviour

	public PopupControl (string p_title, string p_message) {
		this.Title = p_title;
		this.Message = p_message;
	}

	/// <summary>
	/// Stores the texts and updates only the labels that are assigned.
	/// </summary>
	public void SetTexts(string p_title, string p_message){
		this.Title = p_title;
		this.Message = p_message;
		if(TitleLabel){
			TitleLabel.text = this.Title;
		}
		if(MessageLabel){
			MessageLabel.text = this.Message;
		}
	}

	void Awake(){
    	
	}
	
	#endregion

	#region Functions

	public void PlayTweens(bool p_playForward = true){
		foreach(UITweener tween in Tweens){
			tween.Play(p_playForward);
		}
	}
	/// <summary>
	/// Labels take their text from the info, not from this object's Title and Message fields, which
	/// stay unchanged.
	/// </summary>
	public void SetInfo(PopupInfo popupInfo){
		if(TitleLabel){
			TitleLabel.text = popupInfo.Title;
		}
		if(MessageLabel){
			MessageLabel.text = popupInfo.Message;
		}
		if(CloseButton != null){
			if(string.IsNullOrEmpty(popupInfo.ButtonCloseFunctionToInvoke)){
				SetCloseButton();
			}
			else{
				SetCloseButton(popupInfo.ButtonCloseFunctionToInvoke, popupInfo.ButtonCloseTarget);
			}
		}

		SetButtonOne(popupInfo.ButtonOneFunctionToInvoke, popupInfo.ButtonOneTarget);
		SetButtonTwo(popupInfo.ButtonTwoFunctionToInvoke, popupInfo.ButtonTwoTarget);
		SetButtonThree(popupInfo.ButtonThreeFunctionToInvoke, popupInfo.ButtonThreeTarget);
		// A confirmation with only a first button target gets that button moved to x = 0,
		// centering it.
		if(popupInfo.Type == PopupManager.PopupType.CONFIRMATION && popupInfo.ButtonOneTarget != null && popupInfo.ButtonTwoTarget == null){
			Vector3 tempPos = Button1.transform.localPosition;
			tempPos.x = 0;
			Button1.transform.localPosition = tempPos;
		}
	}

	/// <summary>
	/// Adds a UIButtonMessage if none exists, so repeated calls reuse one component.
	/// </summary>
	public void SetCloseButton(string p_functionName = null, GameObject p_target = null){	
		if(CloseButton != null){
			UIButtonMessage button = CloseButton.GetComponent<UIButtonMessage>();
			if(button == null){
				button = CloseButton.AddComponent<UIButtonMessage>();
			}
			if(string.IsNullOrEmpty(p_functionName)){
				SetButton(button, "ClosePopup", this.gameObject);
			}
			else{
				SetButton(button, p_functionName, p_target);
			}
		}
	}
	
	public void SetButtonOne(string p_functionName = null, GameObject p_target = null){
		if(Button1){
			UIButtonMessage button = Button1.transform.GetComponent<UIButtonMessage>();
			if(button == null){
				button = Button1.AddComponent<UIButtonMessage>();
			}
			// A missing target routes the press to the manager, which raises EventPopupConfirmed
			// and then closes the popup.
			if(p_target){
				SetButton(button, p_functionName, p_target);
			}
			else{
				SetButton(button, "PopupConfirmed", PopupManager.Instance.gameObject);
			}
		}
	}
	
	public void SetButtonTwo(string p_functionName = null, GameObject p_target = null){
		if(Button2){
			UIButtonMessage button = Button2.transform.GetComponent<UIButtonMessage>();
			if(button == null){
				button = Button2.AddComponent<UIButtonMessage>();
			}
			if(p_target){
				SetButton(button, p_functionName, p_target);
			}
			else{
				SetButton(button, "PopupNotConfirmed", PopupManager.Instance.gameObject);
			}
		}
	}
	
	/// <summary>
	/// There is no default here: with a null target SetButton changes nothing, so the button keeps
	/// its previous wiring.
	/// </summary>
	public void SetButtonThree(string p_functionName, GameObject p_target = null){
		if(Button3){
			UIButtonMessage button = Button3.transform.GetComponent<UIButtonMessage>();
			if(button == null){
				button = Button3.AddComponent<UIButtonMessage>();
			}
			SetButton(button, p_functionName, p_target);
		}
	}
	
	/// <summary>
	/// Both the target and the button must be non-null; otherwise the call does nothing and the
	/// previous function name and target remain.
	/// </summary>
	private void SetButton (UIButtonMessage p_button, string p_functionInvoked, GameObject p_target) {
		if(p_target != null && p_button != null){	
			p_button.functionName = p_functionInvoked;
			p_button.target = p_target;
		}
	}

	
	/// <summary>
	/// Default close handler, routed through the manager so EventClosePopup is raised after the
	/// window manager closes the window.
	/// </summary>
	public void ClosePopup () {
		PopupManager.Instance.ClosePopup();
	}

	#endregion

	#endregion

	
}


public class PopupInfo {
	public PopupManager.PopupType Type;

	public GameObject ButtonOneTarget;
	public GameObject ButtonTwoTarget;
	public GameObject ButtonThreeTarget;
	public GameObject ButtonCloseTarget;

	public string ButtonOneFunctionToInvoke;
	public string ButtonTwoFunctionToInvoke;
	public string ButtonThreeFunctionToInvoke;
	public string ButtonCloseFunctionToInvoke;

	public string Title = "Title";
	public string Message = "Description";
	public bool PlayAnimations = true;

	public UITweener[] Tweens;
	/// <summary>
	/// Defaults to a confirmation with animations off; the button targets stay null, so SetInfo
	/// falls back to the manager's handlers for buttons one and two.
	/// </summary>
	public PopupInfo() {
		Type = PopupManager.PopupType.CONFIRMATION;
		Title = "Title";
		Message = "Description";
		PlayAnimations = false;
	}
	/// <summary>
	/// Points buttons one, two and close at the manager's PopupConfirmed, PopupNotConfirmed and
	/// ClosePopup; button three stays unset.
	/// </summary>
	public PopupInfo (PopupManager.PopupType p_type, string p_title, string p_message) {
		this.Type = p_type;
		this.Title = p_title;
		this.Message = p_message;
		this.ButtonOneTarget = PopupManager.Instance.gameObject;
		this.ButtonTwoTarget = PopupManager.Instance.gameObject;
		this.ButtonCloseTarget = PopupManager.Instance.gameObject;
		this.ButtonOneFunctionToInvoke = "PopupConfirmed";
		this.ButtonTwoFunctionToInvoke = "PopupNotConfirmed";
		this.ButtonCloseFunctionToInvoke = "ClosePopup";
	}
	public void SetTexts(string p_title, string p_message){
		this.Title = p_title;
		this.Message = p_message;
	}

	public void SetButtonOne(string p_functionToCall, GameObject p_target){
		this.ButtonOneFunctionToInvoke = p_functionToCall;
		this.ButtonOneTarget = p_target;
	}

	public void SetButtonTwo(string p_functionToCall, GameObject p_target){
		this.ButtonTwoFunctionToInvoke = p_functionToCall;
		this.ButtonTwoTarget = p_target;
	}

	public void SetButtonClose(string p_functionToCall, GameObject p_target){
		this.ButtonCloseFunctionToInvoke = p_functionToCall;
		this.ButtonCloseTarget = p_target;
	}
}
