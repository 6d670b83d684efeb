using UnityEngine;



/// <summary>
/// Runs in the editor, so editing CurrentLanguage in the inspector switches language.
/// </summary>
[ExecuteInEditMode]
public class ChangeLanguage : MonoBehaviour 
{
	public string CurrentLanguage;
	
	private string _lastCurrentLanguage;
	
	// Change Instance Language code
	private void SetLanguage (string p_language) 
	{
		Localization.instance.currentLanguage = p_language;
        // The value is read back. If Localization keeps another language, the two fields stay
        // different and Update retries every frame.
        if (Localization.instance.currentLanguage == p_language)
        {
            CurrentLanguage = _lastCurrentLanguage = p_language;
        }
	}

	// Use this for initialization
	void Start () 
	{
		CurrentLanguage = _lastCurrentLanguage = Localization.instance.currentLanguage;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( CurrentLanguage != _lastCurrentLanguage )
		{
			SetLanguage (CurrentLanguage);
		}
	}
}
