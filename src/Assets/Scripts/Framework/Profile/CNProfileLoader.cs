/*
 * Loads the player's saved profile by chaining requests through CNProfileController: a login
 * check, an authorization check, the three cookie values, and finally a GET to the configured
 * service URL. Each step subscribes a handler to the controller's matching event and makes the
 * request. The handler removes itself before starting the next step, so it runs once per request.
 * A failed check or missing ids ends the chain early, and every ending goes through ProfileLoaded,
 * which clears the busy flag and raises OnProfileLoaded.
 */
using System;
using System.Collections;
using LitJson;
using UnityEngine;

public class CNProfileLoader : MonoBehaviour {
	private static CNProfileLoader m_profileLoader;
	public static int ProfileVersion = 0;
	
	public event Action<Boolean> OnProfileLoaded;
	
	private Boolean m_loading = false;
	/// <summary>
	/// Starts at -10 so the first call is never throttled.
	/// </summary>
	private float m_lastLoad = -10f;
	
	public static CNProfileLoader Instance {
		get {
			if (m_profileLoader == null) {
				GameObject cnObj = new GameObject("CNProfileLoader");
				m_profileLoader = cnObj.AddComponent<CNProfileLoader>();
			}
			return m_profileLoader;
		}
	}
	
	private void DebugLog(string p_text) {
		Debug.Log(p_text);
	}
	
	public void LoadProfile() {
		// Ignores the call while a load is running or within five seconds of the last start: after
		// a start at 3s, a call at 6s is skipped and one at 9s proceeds.
		if (m_loading || (this.m_lastLoad > 0f && Time.time - m_lastLoad < 5f)) {
			return;
		}
		m_loading = true;
		m_lastLoad = Time.time;
		CNProfileController.Instance.onCheckLogin += CheckLogin;
		CNProfileController.Instance.CheckUserLogin();
	}


	protected void CheckLogin(bool p_valid) {
		CNProfileController.Instance.onCheckLogin -= CheckLogin;
		DebugLog("CheckLogin");
		if (p_valid) {
			CNProfileController.Instance.onCheckAuthorization += CheckAuthorization;
			CNProfileController.Instance.CheckAuthorization();
		}
		else {
			ProfileLoaded(false);
		}
	}

	protected void CheckAuthorization(bool p_valid) {
		CNProfileController.Instance.onCheckAuthorization -= CheckAuthorization;
		DebugLog("CheckAuthorization");
		if (p_valid) {
			CNProfileController.Instance.onTEGIdReceived += TEGIdReceived;
			CNProfileController.Instance.RequestTEGId();
		}
		else {
			ProfileLoaded(false);
		}
	}

	protected void TEGIdReceived(string p_data) {
		CNProfileController.Instance.onTEGIdReceived -= TEGIdReceived;
		CNProfileController.Instance.onAuthIdReceived += AuthIdReceived;
		CNProfileController.Instance.RequestAuthId();
	}

	protected void AuthIdReceived(string p_data) {
		CNProfileController.Instance.onAuthIdReceived -= AuthIdReceived;
		CNProfileController.Instance.onAuthPassReceived += AuthPassReceived;
		CNProfileController.Instance.RequestAuthPass();
	}

	protected void AuthPassReceived(string p_data) {
		CNProfileController.Instance.onAuthPassReceived -= AuthPassReceived;
		// Only TEGid and AUTHid are checked before the profile request.
		if (!string.IsNullOrEmpty(CNProfileController.TEGid) && !string.IsNullOrEmpty(CNProfileController.AUTHid)) {
			StartCoroutine(LoadPlayerProfile());
		}
		else {
			ProfileLoaded(false);
		}
	}

	private IEnumerator LoadPlayerProfile() {
		string url = Singleton<GameConfiguration>.Instance.ServiceUrl;
		WWW con = null;
		// With no service URL configured, con stays null and the load ends on the not-logged-in
		// branch.
		if(!string.IsNullOrEmpty(url)) {
			con = new WWW(url);
			yield return con; // wait for the download to complete
		}
		yield return null;
		Boolean profileLoaded = false;

		if (con != null) {
			if (con.isDone) {
				if (string.IsNullOrEmpty(con.error)) {
					string response = con.text;
					DebugLog("LoadPlayerProfile Response: " + response);
					try {
						// A response without the text "version" is rejected before any JSON
						// parsing.
						if( response.Contains("version")) {
							JsonData data = JsonMapper.ToObject(response);
							if(data != null) {
								if(data["version"] != null) {
									ProfileVersion = (int) data["version"];
								}
								else {
									Debug.LogError("data[version] == null");
								}
								if(data["data"] != null) {
									DebugLog("data[\"data\"]: " + data["data"]);
									// The data member is serialized back to JSON and then mapped
									// onto GameProfile.
									string tempData = JsonMapper.ToJson(data["data"]);
									DebugLog("tempData: " + tempData);
									if (!string.IsNullOrEmpty(tempData)) {
										DebugLog("Loading Profile Data with: " + tempData);
										GameProfileController.Instance.Data = JsonMapper.ToObject<GameProfile>(tempData);
										DebugLog("Profile Data after Load: " + GameProfileController.Instance.Data);
										profileLoaded = GameProfileController.Instance.Data != null;
									}
									else {
										Debug.LogError("tempData == null || empty");
									}
								}
								else {
									Debug.LogError("Failed to load data from the API. A new profile will be created.\n" + response);
								}
							}
							else {
								Debug.LogError("data == null : " + data);
							}
						}
						else {
							Debug.LogError("Invalid data received from API. \n" + response);
						}
					}
					catch(Exception e) {
						Debug.LogError("Failed to load data from the API. A new profile will be created.\n" + e.Message + "\n" + e.StackTrace + "\n" + response);
					}
					yield return null;
					// Set after any error-free response, whether or not the data parsed;
					// profileLoaded carries the parse result separately.
					CNProfileController.ProfileLoaded = true;
				}
				else {
					Debug.LogError("Failed to load user profile from the server at " + url + "\n" + con.error);
				}
			}
			else {
				Debug.LogError("Failed to connect to the server at " + url);
			}
		}
		else {
			Debug.LogError("User is not logged in.");
		}
		ProfileLoaded(profileLoaded);
	}
 
#region Classes
	protected class ApiError {
		public Int32 code;
		public Boolean success;
		public String description;
	}
#endregion
	
	protected void ProfileLoaded(Boolean p_loaded) {
		// Clearing m_loading lets the next LoadProfile call through, subject to the five-second
		// gap.
		m_loading = false;
		DebugLog("ProfileLoader.ProfileLoaded: " + p_loaded);
		if (OnProfileLoaded != null) {
			OnProfileLoaded(p_loaded);
		}
	}
}
