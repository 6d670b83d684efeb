using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manages many windows on UIRootPanel. It can only call one per time, 
/// so the last ones should be closed before a new one is shown.
/// </summary>
public class WindowsManager : MonoBehaviour {

	#region Attriubutes
	/// <summary>
	/// The UI root panel.
	/// </summary>
	public Transform UIRootPanel;
	/// <summary>
	/// The background.
	/// </summary>
	public GameObject Background;
	/// <summary>
	/// The instantiated copy of Background, placed just behind the top window.
	/// </summary>
	private GameObject _background;

	#region Publics
	#region Accesors
	private GameObject m_currentWindow;

	/// <summary>
	/// Gets the current window.
	/// </summary>
	/// <value>The current window.</value>
	public GameObject CurrentWindow {
		get { return m_currentWindow;}
	}
	
	#endregion
	#region Singleton
	
	private static WindowsManager m_Instance;
	
	/// <summary>
	/// Instance of current Window Manager.
	/// </summary>
	/// <value>The instance.</value>
	public static WindowsManager Instance{
		get{
			if (m_Instance == null) {	
				m_Instance = FindObjectOfType (typeof(WindowsManager)) as WindowsManager;
				if (m_Instance == null) {	
					GameObject go = new GameObject("WindowsManager");
					DontDestroyOnLoad(go);
					m_Instance = go.AddComponent<WindowsManager>();
				}	
			}
			return m_Instance;
		}
	}
	#endregion
	#endregion

	#region Privates

	/// <summary>
	/// Holds all the windows created during current instance of the system.
	/// </summary>
	private List<GameObject> m_listWindows;

	private BoxCollider m_colliderBlock;

	/// <summary>
	/// Window i is placed at z = (i + 1) * -30, e.g. -30, -60, -90 for three windows.
	/// </summary>
	private float m_offsetZ = -30f;
	#endregion

	#endregion

	#region Methods
	#region MonoBehaviour
	
	// Use this for initialization
	void Awake () {
		m_listWindows = new List<GameObject>();
		CreateBackground();
	}

	#endregion

	#region Functions
	private void CreateBackground(){
		_background = Instantiate(Background) as GameObject;
		// Scale is saved and restored because setting Transform.parent keeps the world scale,
		// which changes the local scale under UIRootPanel.
		Vector3 tempScale = _background.transform.localScale;
		_background.transform.parent = UIRootPanel;
		_background.transform.localScale = tempScale;
		// Hidden until a window is shown. Its BoxCollider is what Lock and Unlock toggle.
		_background.SetActive(false);
		if(_background){
			m_colliderBlock = _background.GetComponent<BoxCollider>();
		}
	}

	/// <summary>
	/// Creates a window.
	/// </summary>
	/// <returns>The window.</returns>
	/// <param name="p_windowPrefab">P_window prefab.</param>
	public GameObject CreateWindow (GameObject p_windowPrefab) {
		if(UIRootPanel == null){
			Debug.LogWarning ("Need to set UIRootPanel on WindowManager");
			return null;
		}
		GameObject popup = Instantiate(p_windowPrefab) as GameObject;
		Vector3 tempScale = popup.transform.localScale;
		popup.transform.parent = UIRootPanel;
		popup.transform.localScale = tempScale;
		m_listWindows.Add(popup);
		// A new window always becomes current and sits on top of the stack.
		m_currentWindow = popup;

		Reorder();
		return popup;
	}

	/// <summary>
	/// Lock this instance.
	/// </summary>
	public void Lock () {
		if(m_colliderBlock != null){
			m_colliderBlock.enabled = true;
		}
	}
	
	/// <summary>
	/// Unlock this instance.
	/// </summary>
	public void Unlock () {
		if(m_colliderBlock != null){
			m_colliderBlock.enabled = false;
		}
	}

	private void Reorder () {
		for (int i = 0; i < m_listWindows.Count; i++) {
			Vector3 tempPos = m_listWindows[i].transform.localPosition;
			tempPos.z = (i + 1) * m_offsetZ;
			m_listWindows[i].transform.localPosition = tempPos;

			TweenPosition tween = m_listWindows[i].GetComponent<TweenPosition>();
			if(tween){
				// The tween's from and to z are pinned too, so playing it moves only x and y and
				// keeps the stacking.
				tween.from.z = tempPos.z;
				tween.to.z = tempPos.z;
			}
		}
		if(_background != null && m_currentWindow != null){
			Vector3 backLocPos = _background.transform.localPosition;
			// The background sits one unit behind the top window. With two windows, 2 * -30 + 1 =
			// -59.
			backLocPos.z = m_listWindows.Count * m_offsetZ + 1;
			_background.transform.localPosition = backLocPos;
			_background.SetActive(true);
		}
		else{
			_background.SetActive(false);
		}
	}

	/// <summary>
	/// Closes all windows.
	/// </summary>
	public void CloseAll () {
		foreach(GameObject window in m_listWindows){
			// Detaching takes the window out of UIRootPanel at once, since Destroy only takes
			// effect at the end of the frame.
			window.transform.parent = null;
			Destroy(window);
		}
		m_listWindows.Clear();
		m_currentWindow = null;
		if(_background){
			_background.SetActive(false);
		}
	}

	/// <summary>
	/// Close the current window.
	/// If shows animation by default, set p_closeImmediately to override this.
	/// </summary>
	/// <param name="p_closeImmediately">If set to <c>true</c> p_close immediately.</param>
	public void Close (bool p_closeImmediately = false){
		if(m_currentWindow == null){
			return;
		}
		

		if(_background){
			int index = m_listWindows.IndexOf(m_currentWindow);
			Vector3 backLocPos = _background.transform.localPosition;

			// The background moves one unit behind the window below. Closing index 2 puts it at
			// -59, just behind the window at -60. Closing index 0 hides it.
			if(index > 0){
				backLocPos.z = index * m_offsetZ + 1;
				_background.transform.localPosition = backLocPos;
			}
			else{
				_background.SetActive(false);
			}
		}
		UITweener tweener = m_currentWindow.GetComponent<UITweener>();
		// With a tweener, destruction waits until the reverse play finishes and calls
		// DestroyCurrentWindow by name.
		if(tweener && !p_closeImmediately){
			tweener.Play(false);
			tweener.eventReceiver = this.gameObject;
			tweener.callWhenFinished = "DestroyCurrentWindow";
		}
		else{
			DestroyCurrentWindow();
		}
	}

	/// <summary>
	/// Private, but called by name from the tween's finish callback. The last window left in the
	/// list becomes current.
	/// </summary>
	private void DestroyCurrentWindow () {
		if(m_currentWindow != null){

			m_listWindows.Remove(m_currentWindow);
			m_currentWindow.transform.parent = null;
			Destroy(m_currentWindow);
			
			if(m_listWindows.Count > 0){
				m_currentWindow = m_listWindows[m_listWindows.Count - 1];
			}
			else{
				m_currentWindow = null;
			}
			Reorder();
		}
	}
	#endregion

	#endregion
}
