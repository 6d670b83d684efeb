using UnityEngine;
using System;

/// <summary>
/// Creates popups from configured prefabs through WindowsManager and forwards button presses to the
/// Event actions.
/// </summary>
public class PopupManager : MonoBehaviour {
	[Serializable]
	public class PopupConfig{
		public string Name;
		public PopupType Type;
		public string Path;
		public GameObject Prefab;
	}

	public enum PopupType{
		CONFIRMATION,
		ALERT,
		ERROR,
		CUSTOM,
		LOADING,
		VICTORY,
		DEFEAT,
		PAUSE,
		BATTLE_LOG,
		INTEL,
		TUTORIAL,
		SETTINGS
	}

	#region Attributes

	#region Public

	
	/// <summary>
	/// Hold all popup configurations, such as GameObject source and path to save it on resources folder.
	/// </summary>
	/// <returns>The config.</returns>
	public PopupConfig[] PopupConfigs;

	/// <summary>
	/// Event invoked when "Confirm" button is pressed.
	/// </summary>
	/// <returns>The confirmed.</returns>
	public Action EventPopupConfirmed;

	/// <summary>
	/// Event invoked when "Reject" button is pressed.
	/// </summary>
	/// <returns>The confirmed.</returns>
	public Action EventPopupNotConfirmed;

	/// <summary>
	/// Event invoked when "Close" button is pressed.
	/// </summary>
	/// <returns>The confirmed.</returns>
	public Action EventClosePopup;

	#region Accessors

	private GameObject _currentPopup;

	/// <summary>
	/// Gets the current active popup object.
	/// </summary>
	/// <value>The current popup.</value>
	public GameObject CurrentPopup {
		get { return _currentPopup;}
	}


	#endregion

	#region Singleton

	private static PopupManager m_Instance;

	/// <summary>
	/// Gets the instance or creates a new one if it does not already exists.
	/// </summary>
	/// <value>The instance.</value>
	public static PopupManager Instance{
		get{
			// The manager is first searched for among loaded objects. A new one, kept across scene
			// loads, is created only when none exists.
			if (m_Instance == null) {	
				m_Instance = FindObjectOfType (typeof(PopupManager)) as PopupManager;
				if (m_Instance == null) {	
					GameObject go = new GameObject("PopupManager");
					DontDestroyOnLoad(go);
					m_Instance = go.AddComponent<PopupManager>();
				}	
			}
			return m_Instance;
		}
	}
	#endregion

	#endregion

	#endregion

	#region Methods

	#region MonoBehaviour

	void Start () {
		LoadPopups();
	}

	#endregion

	#region Functions

	/// <summary>
	/// This function should be used pressed the "close" button to be more semantically correct.
	/// </summary>
	public void ClosePopup () {

		// The window is closed before EventClosePopup runs. With a tweener, the window is still
		// animating out when handlers run.
		WindowsManager.Instance.Close();
		if(EventClosePopup != null){
			EventClosePopup();
		}
	}

	/// <summary>
	/// Loads the popups setted by user. Maybe it's better to call it first than at start, depending on you requirements.
	/// </summary>
	public void LoadPopups () {
		foreach(PopupConfig popConfig in PopupConfigs){
			// Only configs without an assigned prefab are loaded from Resources by Path.
			if(popConfig.Prefab == null){
				popConfig.Prefab = Resources.Load(popConfig.Path) as GameObject;
			}
		}
	}

	/// <summary>
	/// Unloads the popups setted by user. Use it if you want to clear memory or something like that.
	/// </summary>
	public void UnloadPopups () {
		foreach(PopupConfig popConfig in PopupConfigs){
			// This also drops prefabs assigned in the inspector. LoadPopups can bring back only
			// those that have a Path.
			popConfig.Prefab = null;
		}
	}

	/// <summary>
	/// Ons the confirmation of the "Confirm" button
	/// </summary>
	private void PopupConfirmed () {
		// Private, but reached by name through UIButtonMessage. The confirm handler runs before
		// the popup closes.
		if(EventPopupConfirmed != null){
			EventPopupConfirmed();
		}
		Debug.Log("Teste Confirmed");
		ClosePopup();
	}
	
	/// <summary>
	/// Called when "Reject" button is pressed. Should close the popup too.
	/// </summary>
	private void PopupNotConfirmed () {
		// The popup closes first and the handler runs after, the reverse of the order in
		// PopupConfirmed.
		ClosePopup();
		Debug.Log("Teste Not Confirmed");

		if(EventPopupNotConfirmed != null){
			EventPopupNotConfirmed();
		}
	}
	
	/// <summary>
	/// Shows a generic popup that require a "Confirm" button and a "Reject" button.
	/// </summary>
	/// <param name="popupInfo">Popup info.</param>
	public void ShowPopup (PopupInfo popupInfo) {
		this.ShowPopup (popupInfo.Type);
		// Reads the _currentPopup set by ShowPopup(type) just above.
		PopupControl popControl = _currentPopup.GetComponent<PopupControl>();
		
		if(popControl){
			popControl.SetInfo(popupInfo);
		}
	}

	/// <summary>
	/// Shows the popup.
	/// </summary>
	/// <param name="p_type">P_type.</param>
	public void ShowPopup (PopupType p_type) {
		PopupConfig config = null;
		// The first config with a matching type wins. Later entries with the same type are never
		// used.
		foreach (PopupConfig popConfig in PopupConfigs) {
			if (popConfig.Type == p_type) {
				config = popConfig;
				break;
			}
		}
		if (config != null) {
			// Each call creates a new window on top of the stack, and earlier popups stay open
			// underneath.
			_currentPopup = WindowsManager.Instance.CreateWindow(config.Prefab);
			_currentPopup.SetActive(true);
		}
		else {
			Debug.LogWarning("PopupType " + p_type + " could not be found!");
		}

	}

	/// <summary>
	/// Shows the confirmation.
	/// </summary>
	/// <param name="p_message">P_message.</param>
	/// <param name="p_title">P_title.</param>
	public void ShowConfirmation (string p_message, string p_title) {
		PopupInfo info = new PopupInfo(PopupType.CONFIRMATION, p_title, p_message);
		ShowPopup(info);
	}

	public void ShowConfirmation (string p_message, string p_confirmedMethod, string p_notConfirmedMethod, GameObject p_target) {
		PopupInfo info = new PopupInfo(PopupType.CONFIRMATION, string.Empty, p_message);
		// Both buttons go to the same target under different method names. The close button keeps
		// the constructor's ClosePopup wiring.
		info.ButtonOneTarget = p_target;
		info.ButtonOneFunctionToInvoke = p_confirmedMethod;
		info.ButtonTwoTarget = p_target;
		info.ButtonTwoFunctionToInvoke = p_notConfirmedMethod;
		ShowPopup(info);
	}

	public void ShowAlert (string p_message, string p_title) {
		PopupInfo info = new PopupInfo(PopupType.ALERT, p_title, p_message);
		ShowPopup(info);
	}
	
	public void ShowError (string p_message, string p_title) {
		PopupInfo info = new PopupInfo(PopupType.ERROR, p_title, p_message);
		ShowPopup(info);
	}

	/// <summary>
	/// Shows a Generic popup, based on CUSTOM prefab.
	/// </summary>
	/// <param name="p_title">P_title.</param>
	/// <param name="p_message">P_message.</param>
	public void ShowGenericPopup (string p_title, string p_message) {
		// The default constructor leaves the button targets null, so PopupControl wires buttons
		// one and two to this manager's handlers.
		PopupInfo info = new PopupInfo();
		info.Type = PopupType.CUSTOM;
		info.Title = p_title;
		info.Message = p_message;
		ShowPopup(info.Type);

		if(_currentPopup != null){
			PopupControl popControl = _currentPopup.GetComponent<PopupControl>();
			if(popControl){
				popControl.SetInfo(info);
			}
		}
	}

	public void ShowTutorial (string p_message, string p_title) {
		PopupInfo info = new PopupInfo(PopupType.TUTORIAL, p_title, p_message);
		ShowPopup(info);
	}
	#endregion

	#endregion
}
