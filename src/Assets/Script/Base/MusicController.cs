/*
 * At Start, plays the theme and ambient sounds of the first SceneTheme whose SceneTypeName occurs
 * in the loaded scene's name, and keeps the returned source IDs.
 */
using UnityEngine;
using System.Collections.Generic;

public class MusicController : MonoBehaviour
{
	[System.Serializable]
	public class SceneTheme
	{
		public string SceneTypeName;
		public string ThemeAudioName;
		public string AmbientAudioName;
	}

	public List<SceneTheme> Themes;

	public string VictoryThemeName;
	public string DefeatThemeName;
	public string LevelUp;

    // Keep track of the current IDs
	private string m_themeAudioSourceID;
	private string m_ambientAudioSourceID;


	void Start()
	{

		foreach (SceneTheme theme in Themes)
        {

			// This is a substring match, so a theme named "fall" would match scene "fall_1.2".
			// Only the first match in list order is used.
			if (Application.loadedLevelName.Contains(theme.SceneTypeName))
            {
				m_themeAudioSourceID = SoundManager.PlaySound(theme.ThemeAudioName, false, null, 1f);

				m_ambientAudioSourceID = SoundManager.PlaySound(theme.AmbientAudioName, false, null, 1f);

				// Stop iteration
				break;
			}
		}
	}

}
