/*
 * Runs the level's opening cinematic and then hands control to the player. Start caches the
 * GameController parts, and StartIntro freezes play: it switches off the hero, spawner, input,
 * hero base and HUD children, and puts the camera at the end of the intro path. Update holds the
 * camera for an optional boss delay, then slides it back along the path. When the camera reaches
 * the start, Update plays the hero base intro, which chains through Invoke calls to the hero
 * reveal, any description popups and the countdown. When the countdown runs out, EndIntro restores
 * everything and sets the flag that stops Update.
 */
using UnityEngine;

public class GameStartController : MonoBehaviour
{
	
	private GameController 	_gameController;
	private Spawner 		_spawnerController;
	private CameraController 	_cameraController;
	private Character 			_heroBase;
	
	[SerializeField] public GameObject CountdownPrefab;
    [SerializeField] public GameObject GameStartLabelPrefab;
	[SerializeField] public InputController _inputController;
	[SerializeField] public GameObject HudAnchor;
    [SerializeField]
    public Path CameraPathIntro;
    [SerializeField]
    public Character.CharacterName[] PopupDescriptions;

    
    /// <summary>
    /// Seconds the camera holds at the path end before the slide starts. This is used only when the
    /// camera controller reports a boss.
    /// </summary>
    public float DelayBossIntro = 3.0f;
    private bool _hasDelay = false;

	public float 	Duration = 8f;
	public float CarTimeSpawn = 5.0f;
    public float IntervalCar = 0.5f;
    public float CountdownDuration = 3.0f;
    public float IntroTextAppears = 2.0f;

	private Vector3 				_carPosition = Vector3.zero;
	
	public string 		GameStartLabel = "gameDay1";


    public string       HeroBaseIntro = "hero_base_intro";
    private CharacterAnimationController _heroBaseAnimationController;
    /// <summary>
    /// PlayCarAnimation replaces this with the idle name the controller holds at that moment, so
    /// EndIntro can put that idle back after the intro clip has used its slot.
    /// </summary>
    private string      _heroBaseIdle = "hero_base_idle";

	private bool 					_gameStartEnded;
	private bool 					_playedCarAnimation;

    /// <summary>
    /// Index into PopupDescriptions of the popup on screen. -1 means none has been shown yet, and
    /// ShowDescriptionPopup increments it before use.
    /// </summary>
    private int                     _currentPopup = -1;

    public string GameStartAlert = "gameStart";

    // Countdown annd game start text shizzle
    private bool _countdown;
    private float _timeCountdown = 3.0f;
    private UILabel _countdownLabel;
    private bool _displayedGameStartLabel;

    /// <summary>
    /// Seconds since the intro started. If there is a boss delay, it counts from the end of that
    /// delay instead, because it is reset to zero there.
    /// </summary>
    private float _time;

	private void Start ()
	{
		_gameController = GameController.Instance;
		_spawnerController = GameController.Instance.SpawnerController;
		_cameraController = GameController.Instance.CameraController;
		_heroBase = GameController.Instance.HeroBase;
       
        // If the hero base's own reference is empty, the component is looked up on the hero base
        // instead.
        if(GameController.Instance.HeroBase.AnimationController != null)
        {
            _heroBaseAnimationController = GameController.Instance.HeroBase.AnimationController;
        }
        else
        {
            _heroBaseAnimationController = GameController.Instance.HeroBase.GetComponent<CharacterAnimationController>();
        }

		StartIntro();
	}

	private void Update ()
	{
		if (_gameStartEnded)
			return;

        if(_hasDelay)
        {
            // While the delay runs, the camera stays at the path end and the frame returns early,
            // so no slide, countdown or label work happens. _time is reset to zero so the slide
            // timing starts after the delay.
            if(_time >= DelayBossIntro)
            {
                _hasDelay = false;
                _time = 0.0f;
            }
            else
            {
                _time += Time.deltaTime;
                MoveCamera(1.0f);
            }

            return;
        }

        if (_time <= Duration)
        {
		    // The camera moves from the path end to its start over CarTimeSpawn seconds. With
		    // CarTimeSpawn 5 and _time 2, 2/5 = 0.4 gives 0.6 of the path. From _time 5 on, the
		    // clamp holds it at 0.
		    float percentage = Mathf.Clamp(_time/CarTimeSpawn,0,1f);
		    percentage = 1f - percentage;
		
		    MoveCamera(percentage);
		
		    //if car spawned then leave later
		    if (percentage == 0 && !_playedCarAnimation)
		    {
			    // Reaching the path start triggers the hero base intro once. _playedCarAnimation
			    // stops it from repeating while _time stays under Duration.
			    PlayCarAnimation();
		    }
        }

        if (_countdown)
        {
            // The label shows the whole seconds left, rounded up: 2.3 left shows 3 and 0.4 shows
            // 1. Once the time is used up, the localized start alert replaces the number and
            // EndIntro ends the intro.
            if (_timeCountdown <= 0f)
            {
                _countdownLabel.text = Localization.Localize(GameStartAlert);
                EndIntro();
                _countdown = false;
            }
            else
            {
                _countdownLabel.text = Mathf.Floor(_timeCountdown + 1.0f).ToString();
                _timeCountdown -= Time.deltaTime;
            }
        }

        // The game start label appears once, after IntroTextAppears seconds on the same _time
        // clock as the slide.
        if(_time > IntroTextAppears && !_displayedGameStartLabel)
        {
            CreateGameStartLabel();
            _displayedGameStartLabel = true;
        }

        _time += Time.deltaTime;
	}

	private void SetHeroBase (bool p_active)
	{
		
		// Shows or hides the hero base by flipping every Animation and SkinnedMeshRenderer under
		// it, without deactivating its GameObject.
		Animation[] animations = _heroBase.GetComponentsInChildren<Animation>();
		foreach (Animation anim in animations)
		{
			anim.enabled = p_active;
        }

		SkinnedMeshRenderer[] meshRenderers = _heroBase.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer render in meshRenderers)
		{
			render.enabled = p_active;
		}
	}

	public void StartIntro ()
	{
		_gameController.CurrentState = GameController.States.Intro;

		GameController.Instance.ActiveHero.gameObject.SetActive(false);
		_spawnerController.EnableSpawner = false;

		// disable all input controlls
		_inputController.DisableInput();

        // Save start car position for animation
		_carPosition = _heroBase.transform.position;

        _heroBase.CanUpdate = false;

		// disable the activation of the mainbase
		SetHeroBase(false);

        // Disable All Hud except cinematic objects
        for (int i = 0; i < HudAnchor.transform.childCount; i++)
        {
            HudAnchor.transform.GetChild(i).gameObject.SetActive(false);
        }
        
        // A boss level gets the extra camera hold handled at the top of Update.
        _hasDelay = _gameController.CameraController.HasBoss;

        // The camera is placed at the path end right away, so the first frame already shows the
        // intro start point.
        MoveCamera(1.0f);   
	}

	public void EndIntro ()
	{
		// Reverses StartIntro and starts spawning. This runs only from the countdown, and the
		// countdown starts only after PlayCarAnimation has saved _heroBaseIdle.
		_gameController.CurrentState = GameController.States.Start;
		_spawnerController.EnableSpawner = true;
		_spawnerController.StartSpawn();
		
		_inputController.EnableInput();
        
        _heroBase.CanUpdate = true;

        // Set idle animation
        _heroBaseAnimationController.SetAnimationName(CharacterAnimation.CharacterAnimationState.IDLE, _heroBaseIdle);
        _heroBase.ForceIdleState();

        // Only an enemy base that is a Boss gets started. Any other base type is left as it is.
        Boss boss = GameController.Instance.EnemyBase as Boss;

        if(boss != null)
        {
            boss.StartBoss();
        }

        _gameStartEnded = true;
	}

	private void PlayCarAnimation ()
	{
		//enable the activation of the mainbase
		SetHeroBase(true);
        _heroBase.CanUpdate = true;
        
        // Enable Idle Hero Base animation
        _heroBaseIdle = _heroBaseAnimationController.GetAnimationState(CharacterAnimation.CharacterAnimationState.IDLE);
        _heroBaseAnimationController.SetAnimationName(CharacterAnimation.CharacterAnimationState.IDLE, HeroBaseIntro);
        _heroBaseAnimationController.PlayAnimation(HeroBaseIntro);
        _heroBase.ForceIdleState();

		_playedCarAnimation= true;

        // Waits exactly the intro clip's length before revealing the hero and moving on.
        float animLength = _heroBaseAnimationController.GetAnimationLength(HeroBaseIntro);

        Invoke("CheckPopupDescription", animLength);
	}

    private void CheckPopupDescription()
    {
        GameController.Instance.ActiveHero.gameObject.SetActive(true);

        // Both branches wait IntervalCar seconds, then either show the first description popup or
        // go straight to the countdown.
        if(PopupDescriptions != null && PopupDescriptions.Length > 0)
        {
            // Wait animationt to be over
            Invoke("ShowDescriptionPopup", IntervalCar);
        }
        else
        {
            Invoke("StartCountDown", IntervalCar);
        }
    }

    private void ShowDescriptionPopup()
    {
        HudAnchor.SetActive(true);
        
        // On the first call this moves from -1 to the first entry.
        _currentPopup ++;

        PopupInfo popInfo = new PopupInfo();
        popInfo.Type = PopupManager.PopupType.INTEL;
        popInfo.ButtonCloseTarget = this.gameObject;

        // With three descriptions, indices 0 and 1 set the close button to CheckNextPopup, and
        // index 2 sets it to CloseDescriptionPopup, which leads to the countdown. The second Show
        // argument tells the popup whether more follow.
        string funcToInvoke = (_currentPopup < (PopupDescriptions.Length - 1)) ? "CheckNextPopup" : "CloseDescriptionPopup";

        popInfo.ButtonCloseFunctionToInvoke = funcToInvoke;

        PopupManager.Instance.ShowPopup(popInfo);

        PopupDescription popup = PopupManager.Instance.CurrentPopup.GetComponent<PopupDescription>();

        popup.Show( PopupDescriptions[_currentPopup], (_currentPopup < PopupDescriptions.Length - 1 ) );
    }

    void CheckNextPopup()
    {
        PopupManager.Instance.ClosePopup();

        // The time scale is set back to normal before the next popup, or before the countdown in
        // CloseDescriptionPopup.
        Time.timeScale = 1.0f;

        if(_currentPopup < PopupDescriptions.Length - 1 )
        {
            ShowDescriptionPopup();
        }
    }

    private void CloseDescriptionPopup()
    {
        Time.timeScale = 1.0f;

        PopupManager.Instance.ClosePopup();

        StartCountDown();
    }

    private void MoveCamera (float p_percentage)
    {
        if (CameraPathIntro != null)
        {
            // Maps the fraction onto the start section's length: a 40-unit section at 0.25 gives
            // the point 10 units along it. Nothing moves when no path is assigned.
            float pathPosition = CameraPathIntro.StartSection.Length * p_percentage;
            Vector3 pos = CameraPathIntro.StartSection.GetAtPosition(pathPosition);

            _cameraController.SetMinimapCameraPosition(pos, false);
        }
    }

    private void StartCountDown()
    {
        // Re-Activate all UI except cinematic objects
        for (int i = 0; i < HudAnchor.transform.childCount; i++)
        {
            // Children whose name contains the WindowsManager background name stay hidden. Every
            // other HUD child that StartIntro switched off comes back.
            if(!HudAnchor.transform.GetChild(i).name.Contains(WindowsManager.Instance.Background.name))
            {
                HudAnchor.transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    
        GameObject tmpGO = Instantiate(CountdownPrefab) as GameObject;
        tmpGO.transform.parent = HudAnchor.transform;
        tmpGO.transform.localPosition = new Vector3(0.0f, 0.0f, -300.0f);
        tmpGO.transform.localScale = Vector3.one;

        // The countdown prefab must have a numbers/count child carrying a UILabel. Setting
        // _countdown hands the ticking over to Update.
        _countdownLabel = tmpGO.transform.FindChild("numbers/count").GetComponent<UILabel>();

        _timeCountdown = CountdownDuration;
        _countdown = true;
    }

    void CreateGameStartLabel()
    {
        // The label is parented under the HUD anchor, at its origin and at unit scale.
        GameObject tmpGO = Instantiate(GameStartLabelPrefab) as GameObject;
        tmpGO.transform.parent = HudAnchor.transform;
        tmpGO.transform.localPosition = Vector3.zero;
        tmpGO.transform.localScale = Vector3.one;
    }
}
