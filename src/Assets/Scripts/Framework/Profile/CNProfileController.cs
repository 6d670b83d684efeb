/*
 * Bridges the game to the hosting web page. It asks page Javascript, one request at a time,
 * whether the user is logged in and authorized, and asks for three cookie values. It also posts
 * the serialized game profile to the configured service. Each request records its name and starts
 * a one-second countdown that Update checks. A reply comes back through a private callback method,
 * which accepts it only if it matches the pending request; if no reply matches, the countdown
 * reports a failure. Results reach listeners through events, and the cookie values sit in static
 * fields that IsLogged and the save request read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using Object = UnityEngine.Object;

public class CNProfileController : MonoBehaviour {
	// JS Calls
	private const string LOGIN_REQUEST = "isLoggedIn";
	private const string LOGGED = "LOGGED";
	private const string LOGIN_FAILED = "LOG_FAILED";
	private const string AUTHORIZATION_REQUEST = "checkAuthorization";
	private const string AUTHORIZED = "AUTHORIZED";
	private const string AUTHORIZATION_FAILED = "AUTHORIZED_FAILED";
	private const string COOKIE_REQUEST = "readCookie";
	private const string TEGID_COOKIE = "TEGid";
	private const string AUTHID_COOKIE = "authid";
	private const string AUTHPASS_COOKIE = "authpass";
	private const string JS_REQUEST_METHOD = "UnityRequest";
	/// <summary>
	/// Seconds a Javascript request may stay unanswered before ControlJSRequestTimeOut reports it
	/// as failed; DoJSRequest and ResetJSRequest restart the countdown from this value.
	/// </summary>
	private const float JS_TIMEOUT_DELAY = 1f;
	
	// Public properties
	public static string TEGid = null;
	public static string AUTHid = null;
	public static string AUTHPass = null;
	public static bool ProfileLoaded;
	
	// Events
	public event Action<string> onTEGIdReceived;
	public event Action<string> onAuthIdReceived;
	public event Action<string> onAuthPassReceived;
	public event Action<bool> onCheckLogin;
	public event Action<bool> onCheckAuthorization;
	
	// Private properties
	private static bool m_logged = false;
	private float m_jsRequestTime = 0f;
	/// <summary>
	/// Set by DoJSRequest and cleared by ResetJSRequest; while it is true, every public request
	/// method refuses a new call and reports failure at once.
	/// </summary>
	private bool m_waitingJSToAnswer = false;
	/// <summary>
	/// Name of the pending request, matched by IsResult and by the timeout switch.
	/// </summary>
	private string m_lastJSCall;
	/// <summary>
	/// Which cookie the pending readCookie request asked for, so the timeout knows which handler
	/// receives null.
	/// </summary>
	private string m_cookieName;
	private float m_lastSaveTime;
	/// <summary>
	/// Counts refused saves; SaveUserInformation drops m_con once this passes 10.
	/// </summary>
	private int m_failedSaves = 0;
	/// <summary>
	/// Non-null while a save request is in flight; SaveUserData refuses to start another until
	/// SaveProfileRoutine disposes it and sets it back to null.
	/// </summary>
	private WWW m_con;
	
	// Singleton
	private static CNProfileController m_profileController;

	private System.Boolean SimulateJSSuccessfulResponse = false;

	public static Boolean IsLogged {
		get {
			// Once m_logged becomes true, the getter returns it without rechecking; no shown code
			// sets it back to false.
			if (m_logged)
				return m_logged;
			else {
				// Logged in means all three cookie values are non-empty and the profile request
				// has finished.
				m_logged = !string.IsNullOrEmpty(CNProfileController.TEGid)
							&& !string.IsNullOrEmpty(CNProfileController.AUTHid)
							&& !string.IsNullOrEmpty(CNProfileController.AUTHPass)
							&& CNProfileController.ProfileLoaded;
				if(!m_logged) {
					// Reading IsLogged while logged out also starts a profile load, which
					// CNProfileLoader throttles.
					CNProfileLoader.Instance.LoadProfile();
				}
				return m_logged;
			}
		}
	}
	
	public static CNProfileController Instance {
		get {
			if (m_profileController == null) {
				// Reuses a controller already in the scene before creating one; a created one
				// survives scene loads.
				m_profileController = FindObjectOfType(typeof(CNProfileController)) as CNProfileController;
				if (m_profileController == null) {
					GameObject tempObj = new GameObject("CNProfileController");
					m_profileController = tempObj.AddComponent<CNProfileController>();
					DontDestroyOnLoad(tempObj);
				}
			}
			
			return m_profileController;
		}
	}
	
	#region Unity Methods
	private void DebugLog(string p_text) {
		Debug.Log(p_text);
	}
	
	private void Awake() {
		// Duplicates are destroyed only after Instance has assigned the static field; a scene copy
		// that wakes first is picked up later by FindObjectOfType.
		if (m_profileController != null && m_profileController != this) {
			Destroy(gameObject);
		}
	}
	
	private void Start() {
		if (m_con != null) {
			m_con.Dispose();
			m_con = null;
		}
	}
	
	// Use this for initialization
	public void Initialize() {
	}
	
	// Update is called once per frame
	private void Update() {
		// Check timout on JS request
		ControlJSRequestTimeOut();
		
		if(Time.time - m_lastSaveTime < JS_TIMEOUT_DELAY) return;
	}
	
	public void SaveUserInformation(Boolean p_forced) {
		if(p_forced) {
			Debug.Log("[HARD SAVE]");
		}
		m_lastSaveTime = Time.time;
		// Serializes the current profile with LitJson.
		string profileData = JsonMapper.ToJson(GameProfileController.Instance.Data);
		// On the eleventh refused save, any connection still held is dropped so the check in
		// SaveUserData stops blocking new saves.
		if(m_failedSaves > 10) {
			if(m_con != null) {
				m_con.Dispose();
			}
			m_con = null;
			m_failedSaves = 0;
		}
		Debug.Log("Requesting SaveUserInformation: " + profileData);
		if(!string.IsNullOrEmpty(profileData)) {
			SaveUserData(profileData);
		}
		else {
			Debug.Log("SaveUserInformation> profileData is null or empty.");
		}
	}
	#endregion
	
	#region Web Comm Methods
	protected void SaveUserData(string p_data) {
		// A save while logged out counts as a refused save and starts the login chain instead of
		// posting.
		if(!CNProfileController.IsLogged) {
			m_failedSaves++;
			CNProfileLoader.Instance.LoadProfile();
			Debug.LogWarning("Not logged... Not saving. Trying to log in:");
			return;
		}
    if (m_con != null) {
			m_failedSaves++;
      Debug.LogWarning("Connection not done yet...");
			return;
    }
		
		GameConfiguration cnConfig = Singleton<GameConfiguration>.Instance;
		// The stored profile version goes in the query, e.g. version 3 gives ServiceUrl +
		// "?version=3"; the server's reply updates it.
		string url = string.Concat(cnConfig.ServiceUrl, "?version=", CNProfileLoader.ProfileVersion.ToString());
		m_failedSaves = 0;
		// ASCIIEncoding turns any non-ASCII character in the JSON into '?'.
		ASCIIEncoding encoding = new ASCIIEncoding();
		byte[] postData = encoding.GetBytes(p_data);


		Hashtable headers = new Hashtable ();
		headers.Add ("Content-Type", "application/json");
		// The three cookie values are sent as one Cookie header in the form TEGid=...; authid=...;
		// authpass=....
		headers.Add ("Cookie", string.Concat ("TEGid=", TEGid, "; authid=" , AUTHid , "; authpass=" , AUTHPass));
		Debug.Log ("url: " + url);
		Debug.Log ("postData: " + p_data);
		Debug.Log ("headers: TEGid=" + TEGid + "; authid=" + AUTHid + "; authpass=" + (string.IsNullOrEmpty(AUTHPass) ? "" : "***"));
		StartCoroutine(SaveProfileRoutine(url, postData, headers));
	}
	
	private IEnumerator SaveProfileRoutine(string p_url, byte[] p_postData, Hashtable p_headers) {
		// Passing post data makes WWW send a POST; assigning m_con here makes later SaveUserData
		// calls see a save in flight.
		m_con = new WWW(p_url, p_postData, p_headers);
	  yield return m_con; // wait for the download to complete
    
		if (m_con != null) {
			if(string.IsNullOrEmpty(m_con.error)) {
				string response = m_con.text;
				JsonData data = JsonMapper.ToObject(response);
				try {
					if(data != null && data["version"] != null) {
						Debug.Log("SaveProfileRoutine Response: " + response);
						// The version from the reply becomes the one sent with the next save.
						CNProfileLoader.ProfileVersion = (int) data["version"];
					}
					else {
						Debug.LogError("Failed to parse received data on profile save. Current version: " + CNProfileLoader.ProfileVersion + ". Received data:\n" + response);
					}
				}
				catch(Exception e) {
					Debug.LogError("Failed to parse received data on profile save. Current version: " + CNProfileLoader.ProfileVersion + ". Received data:\n" + response + "\nException: " + e.Message + "\nStack trace:\n" + e.StackTrace);
				}
			}
			else {
				Debug.LogError("Failed to save user's profile:\n" + m_con.error);
			}
		}
		else {
			Debug.LogError("Failed to establish connection:\n" + m_con);
		}
		// Disposing and clearing m_con is what lets the next SaveUserData call proceed.
		if (m_con != null) {
			m_con.Dispose();
			m_con = null;
		}
		Debug.Log("SaveProfileRoutine Finished. Connection: " + m_con);
	}
	#endregion
	
	
	#region Web Communication
	private void ControlJSRequestTimeOut() {
		if (!m_waitingJSToAnswer)
			return;
			
		// Counts down by frame time; at 60 frames per second the one-second delay expires after
		// about 60 Update calls.
		m_jsRequestTime = m_jsRequestTime - Time.deltaTime;
		if (m_jsRequestTime > 0f)
			return;
			
		// Reports the pending request as failed: false for login and authorization, null for
		// whichever cookie was requested.
		switch (m_lastJSCall) {
		case CNProfileController.LOGIN_REQUEST:
			OnLogin(false);
			break;
		case CNProfileController.AUTHORIZATION_REQUEST:
			OnAuthorization(false);
			break;
		case CNProfileController.COOKIE_REQUEST:
			if (m_cookieName.Equals(CNProfileController.TEGID_COOKIE)) {
				OnTEGIdReceived(null);
			}
			else if (m_cookieName.Equals(CNProfileController.AUTHID_COOKIE)) {
				OnAuthIdReceived(null);
			}
			else if (m_cookieName.Equals(CNProfileController.AUTHPASS_COOKIE)) {
				OnAuthPassReceived(null);
			}
			break;
		}
		
		m_cookieName = string.Empty;
		// Clearing m_lastJSCall makes IsResult reject any reply that arrives after the timeout.
		ResetJSRequest();
	}
	
	private void ResetJSRequest() {
		m_waitingJSToAnswer = false;
		m_jsRequestTime = CNProfileController.JS_TIMEOUT_DELAY;
		m_lastJSCall = string.Empty;
	}
	
	private bool IsResult(string p_requestName) {
		// A reply for a different request than the pending one is ignored, and the pending request
		// keeps waiting.
		if (!m_lastJSCall.Equals(p_requestName)) {
			return false;
		}
		else {
			ResetJSRequest();
			return true;
		}
	}
	
	private void DoJSRequest(string request, string callback, params string[] p_params) {
		m_lastJSCall = request;
		m_waitingJSToAnswer = true;
		m_jsRequestTime = CNProfileController.JS_TIMEOUT_DELAY;
		if (p_params == null || p_params.Length <= 0){
			// Calls the page function UnityRequest with this GameObject's name, the name of a
			// private method in the Javascript Callbacks region, the request name and, for
			// readCookie, the cookie name.
			Application.ExternalCall(JS_REQUEST_METHOD, this.gameObject.name, callback, request);
		}else{
			Application.ExternalCall(JS_REQUEST_METHOD, this.gameObject.name, callback, request, p_params);
		}
	}
	#endregion
	
	#region Public Calls
	public void CheckUserLogin() {
		// Only one Javascript request may be pending; a second call fails at once through the same
		// event rather than queueing.
		if (m_waitingJSToAnswer) {
			OnLogin(false);
			return;
		}
		
		DoJSRequest(LOGIN_REQUEST, "LoginCheckResult");
	}
	
	public void CheckAuthorization() {
		if (m_waitingJSToAnswer) {
			OnAuthorization(false);
			return;
		}
		
		DoJSRequest(AUTHORIZATION_REQUEST, "AuthorizationCheckResult");
	}
	
	public void RequestTEGId() {
		if (m_waitingJSToAnswer) {
			OnTEGIdReceived(null);
			return;
		}
		
		m_cookieName = TEGID_COOKIE;
		DoJSRequest(COOKIE_REQUEST, "TEGidResult", m_cookieName);
	}
	
	public void RequestAuthId() {
		if (m_waitingJSToAnswer) {
			OnAuthIdReceived(null);
			return;
		}
		
		m_cookieName = AUTHID_COOKIE;
		DoJSRequest(COOKIE_REQUEST, "AuthIdResult", m_cookieName);
	}
	
	public void RequestAuthPass() {
		if (m_waitingJSToAnswer) {
			OnAuthPassReceived(null);
			return;
		}
		
		m_cookieName = AUTHPASS_COOKIE;
		DoJSRequest(COOKIE_REQUEST, "AuthPassResult", m_cookieName);
	}
	#endregion
	
	#region Javascript Result Methods
	private void OnLogin(bool result) {
		if (onCheckLogin != null) {
			onCheckLogin(result);
		}
	}

	private void OnAuthorization(bool result) {
		if (onCheckAuthorization != null) {
			onCheckAuthorization(result);
		}
	}

	private void OnTEGIdReceived(string result) {
		result = ParseJSResult(result);
		Debug.LogError("Received TEGid [" + result + "] from website.");
		// Empty results, including the null sent on timeout, are stored as null so IsLogged and
		// the loader treat them as missing.
		TEGid = string.IsNullOrEmpty(result) ? null : result;
		if (onTEGIdReceived != null) {
			onTEGIdReceived(TEGid);
		}
	}

	private void OnAuthIdReceived(string result) {
		result = ParseJSResult(result);
		Debug.LogError("Received authid [" + result + "] from website.");
		AUTHid = string.IsNullOrEmpty(result) ? null : result;
		if (onAuthIdReceived != null) {
			onAuthIdReceived(AUTHid);
		}
	}

	private void OnAuthPassReceived(string result) {
		result = ParseJSResult(result);
		Debug.LogError("Received authpass [" + (string.IsNullOrEmpty(result) ? result : "***") + "] from website.");
		AUTHPass = string.IsNullOrEmpty(result) ? null : result;
		if (onAuthPassReceived != null) {
			onAuthPassReceived(AUTHPass);
		}
	}
	
	private string ParseJSResult(string p_data) {
		if (!string.IsNullOrEmpty(p_data)) {
			// Keeps the text after the first '=': "TEGid=abc" gives "abc" and "a=b=c" gives "b";
			// empty input or input without '=' is returned unchanged.
			string[] split = p_data.Split(new char[] { '=' });
			if (split.Length > 1) {
				return split[1];
			}
		}
		
		return p_data;
	}
	#endregion
	
	#region Javascript Callbacks
	private void LoginCheckResult(string p_result) {
		if (!IsResult(LOGIN_REQUEST))
			return;
			
		if (string.IsNullOrEmpty(p_result)) {
			OnLogin(false);
		}
		else {
			// Only the exact reply LOGGED counts as logged in; LOG_FAILED or anything else gives
			// false.
			OnLogin(p_result.Equals(LOGGED));
		}
	}
	
	private void AuthorizationCheckResult(string p_result) {
		if (!IsResult(AUTHORIZATION_REQUEST))
			return;
			
		if (string.IsNullOrEmpty (p_result)) {
			OnAuthorization(false);
		}
		else {
			OnAuthorization (p_result.Equals(AUTHORIZED));
		}
	}
	
	private void TEGidResult(string p_result) {
		if (!IsResult (COOKIE_REQUEST))
			return;
		// The cookie name is cleared before the handler runs because the loader's handler starts
		// the next cookie request, which sets its own name.
		m_cookieName = string.Empty;
		OnTEGIdReceived(p_result);
	}

	private void AuthIdResult(string p_result) {
		if (!IsResult(COOKIE_REQUEST))
			return;
		m_cookieName = string.Empty;
		OnAuthIdReceived(p_result);
	}

	private void AuthPassResult(string p_result) {
		if (!IsResult(COOKIE_REQUEST))
			return;
		OnAuthPassReceived(p_result);
		m_cookieName = string.Empty;
	}
	#endregion
}
