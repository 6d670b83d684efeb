/*
 * Runs start-up: it tells the hosting page that Unity has loaded, keeps running in the background,
 * and downloads config.xml from the configured game path. A successful parse hands over to the
 * profile loader, whose callback unsubscribes itself and tells CNLoadingController to continue; a
 * failed download or parse logs the error and continues straight away with false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ApplicationLoadController : MonoBehaviour
{
    /*
     * Constants
     */
    private const string CONFIG_FILE_LOCATION = "config.xml";
	
	
	/*
	 * Unity Methods
	 */
    protected void Start()
    {
        Application.ExternalCall("AchievementUnityComm.doUnityLoaded");

        Application.runInBackground = true;
        StartCoroutine (LoadConfigurationFile ());
    }

    protected IEnumerator LoadConfigurationFile () {
		WWW con = new WWW( Singleton<GameConfiguration>.Instance.GamePath + CONFIG_FILE_LOCATION);
		yield return con;
		if( con.isDone && string.IsNullOrEmpty(con.error)) {
			// Substring from the first '<' discards any text ahead of the XML.
			if( Singleton<GameConfiguration>.Instance.LoadFromXml( con.text.Substring(con.text.IndexOf('<')) ) ) {

                CNProfileLoader.Instance.OnProfileLoaded += ProfileLoaded;
                CNProfileLoader.Instance.LoadProfile();
                yield break;
            }
        }
        Debug.LogError("Failed to load the configuration file " + CONFIG_FILE_LOCATION + ": " + con.error);
        ProfileLoaded(false);
	}

    protected void ProfileLoaded(bool p_success)
    {
        CNProfileLoader.Instance.OnProfileLoaded -= ProfileLoaded;

        Debug.Log("LoadController.ProfileLoaded: " + p_success);

        GetComponent<CNLoadingController>().LoadComplete();
    }
}
