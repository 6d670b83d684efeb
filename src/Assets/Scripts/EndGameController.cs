using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndGameController : MonoBehaviour
{
	public GameObject Hud;
	public GameObject Menu;
	public GameObject Minimap;
	public GameObject VictoryObject;
	public GameObject DefeatObject;

	private bool _isDisplayingEndGame;
	private GameController Controller;
	private bool _gameWin;

	// Use this for initialization
	void Start ()
	{
		Controller = GameController.Instance;
		_isDisplayingEndGame = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// _isDisplayingEndGame latches once a Win or Lose state is seen, so StartEndGame runs only
		// once. Any other state keeps polling every frame.
		if ( Controller == null ||
		     _isDisplayingEndGame )
			return;

		if ( Controller.CurrentState == GameController.States.Win )
		{
			_isDisplayingEndGame = true;
			_gameWin = true;
		}
		else if ( Controller.CurrentState == GameController.States.Lose )
		{
			_isDisplayingEndGame = true;
			_gameWin = false;
		}

		if ( _isDisplayingEndGame )
		{
			StartEndGame();
		}

	}

	public void StartEndGame()
	{
		if ( _gameWin )
		{
			// camera position for minimap system
			Transform t = Controller.EnemyBase.transform.FindChild("pivots/camera");
			if (t)
			{
				Controller.CameraController.SetMinimapCameraPosition(t.position, true);
				Controller.CameraController.Target = Controller.EnemyBase;
			}
			else
				Controller.CameraController.Target = Controller.EnemyBase;
		}
		else
		{
			Controller.CameraController.Target = Controller.HeroBase;
		}

		// Every character except the camera target is forced idle and stops updating, so the scene
		// freezes behind the end-game text.
		foreach (Character c in Controller.GetAllCharacters())
		{
			if ( c != Controller.CameraController.Target )
			{
				c.ForceIdleState();
				c.CanUpdate = false;
			}
		}
		
		// Disable all towers.
		foreach (Tower tower in GameController.Instance.TowersRoot.GetComponentsInChildren<Tower>())
		{
			if ( tower != null )
				tower.gameObject.SetActive(false);
		}

		Hud.SetActive(false);
		Menu.SetActive(false);
		Minimap.SetActive(false);
		GoalController.Instance.Disable();

		StartCoroutine(EndGame());
	}

	IEnumerator EndGame()
	{
		// WaitForSeconds runs on scaled time, so these waits rely on the time scale still being
		// normal. It drops to zero only in ShowEndGamePopup, after both waits.
		yield return new WaitForSeconds(2);
		ActivateVictoryText(true);

		yield return new WaitForSeconds(2);
		ActivateVictoryText(false);

        ShowEndGamePopup();
	}


	/// <summary>
	/// Method to active/deactivate the victory/defeat object based on if the player won or lost the encounter.
	/// </summary>
	/// <param name="p_show">Boolean to say if the victory/defeat text should be shown. By default it is <c>true</c></param>
	public void ActivateVictoryText(bool p_show = true)
	{
		if ( VictoryObject == null && DefeatObject == null )
			return;

		if ( _gameWin )
			VictoryObject.SetActive(p_show);
		else
			DefeatObject.SetActive(p_show);
	}


	/// <summary>
	/// Shows the popup, victory or defeat, depending on the outcome of the encounter
	/// </summary>
	public void ShowEndGamePopup()
	{
		SoundManager.PauseAllSounds();

		if ( _gameWin )
		{
			PopupManager.Instance.ShowPopup(PopupManager.PopupType.VICTORY);
		}
		else
		{
			// We stop the game time here so that the animation will not
			// continue running.
			Time.timeScale = 0f;
			// The time scale set above stays at zero until a defeat screen button restores it
			// before loading a scene.
			PopupManager.Instance.ShowPopup(PopupManager.PopupType.DEFEAT);
		}
	}


	#region *** Button Actions ***

	/// <summary>
	/// Loads the level selection screen.
	/// </summary>
	private void LoadLevelSelectionScreen()
	{
		Application.LoadLevel("level_selection");
	}
	
	#endregion
}
