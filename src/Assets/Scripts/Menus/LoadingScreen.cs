/*
 * Shows a randomly chosen localized loading hint when the object wakes.
 */
using UnityEngine;
using System;

public class LoadingScreen : MonoBehaviour {



    #region Attributes

	public UILabel LoadingHint;

	public int NumberOfHints;

	#endregion

	#region Methods

	#region Events
	
	void Awake(){
		if(NumberOfHints <= 0){
			NumberOfHints = 1;
		}
		// Truncation makes the top value rare: with NumberOfHints 3 the selector is almost always
		// 1 or 2, giving keys like loadLevel_hint_01.
		int selector = (int)(UnityEngine.Random.Range(1f, NumberOfHints));
		string hintKey = "loadLevel_hint_" + selector.ToString("00");
		LoadingHint.text = Localization.Localize(hintKey);

	}
	#endregion
	#endregion
}
