/*
 * Runs a level. It sets up the two heroes, their swap and return-to-base timers, the tower list
 * and score tracking, then drives a state machine in Update from Start to Play and on to Win or
 * Lose when a base dies. Heroes live in a two-element array, and the active one is the first with
 * IsActive set. SwitchHero toggles both flags and re-derives the active and standby references
 * from them. The static GetAreaCharacters and OnAreaHit resolve area damage through a physics
 * overlap. Win and Lose each run their reporting once, and Win writes a better score to the
 * profile.
 */
using UnityEngine;
using System.Linq.Expressions;
using System.Collections.Generic;

public class GameController : MonoBehaviour {
    public enum States {
        Intro,
        Start,
        Play,
        Pause,
        Win,
        Lose
    }

    public GameObject CharactersRoot;
	public GameObject TowersRoot;
    public GameObject EffectsRoot;
    public HeroHudController HudController;
	
    public Transform HeroSpawnPoint;

    public Character HeroBase;
    public Character EnemyBase;
    
    /// <summary>
    /// Seconds required between voluntary swaps; _cooldown counts up toward this value.
    /// </summary>
    public float SwapCooldown = 5;
    /// <summary>
    /// Health added to the standby hero once per accumulated second of frame time.
    /// </summary>
    public float RegenPerSecond = 2;
    public int UnlockLevelSpecialAttackOne = 3;
    public int UnlockLevelSpecialAttackTwo = 5;

    /// <summary>
    /// Loaded into _returnToBaseCooldown by ResetReturnCooldown and counted down in Update.
    /// </summary>
    public float ReturnToBaseCooldown = 10f;
    public float ReturnToBaseDuration = 3f;

	public CameraController m_cameraController;
	public Spawner m_spawnerController;

	protected float _timer;

    private List<Character> m_ListMinions;
	private Tower[] m_ListTowers;

    private Hero[] m_heroes;

    private Hero m_currentHeroActive;
    private Hero m_secondaryHero;
    public GameEventTracker m_gameEventTracker;

    public bool IsTutorialLevel;
    public bool IsLastLevel;
	
    private bool m_wallIsUp;

    public Tower[] ListTowers { get { return m_ListTowers; } }
    public bool WallIsUp { get { return m_wallIsUp; } }

    public float CurrentHighScore { get { return _currentHighScore;} }
    public GameEventTracker EventTracker { get { return m_gameEventTracker; } }

	// Property 
    public CameraController CameraController 
	{
		get { return m_cameraController; }
	}

	public Spawner SpawnerController 
	{
		get { return m_spawnerController; }
	}

    public Hero ActiveHero
    {
        get { return m_currentHeroActive; }
    }

    public Hero StandbyHero
    {
        get { return m_secondaryHero; }
    }
	
	public float HeroCooldownPercent 
	{
		// The fraction of the swap cooldown still remaining: 1 right after a swap and 0 when a
		// swap is ready. Example: SwapCooldown 5 and _cooldown 2 give 1 - 0.4 = 0.6.
		get { return 1- Mathf.Clamp(_cooldown / SwapCooldown, 0, 1); }
	}

    public float ReturnCooldown
    {
        get { return _returnToBaseCooldown; }
    }

	public Transform SwapPivot;
	
	public States CurrentState;

	private float _cooldown;
    private float _returnToBaseCooldown;

    private float _timeGameplay = 0;
    private float _currentHighScore = 0;

    /// <summary>
    /// Set true in Init and cleared on the first Win or Lose frame, so the end-of-level report and
    /// save run only once.
    /// </summary>
    private bool m_outputOnlyOnce = true;

    //Cheats
    public bool IDKFA;
    /// <summary>
    /// Collects the letters of the cheat code as they are pressed; see Update.
    /// </summary>
    private string m_IDKFAString;

    private FeedbackDispatcher m_feedbackDispatcher;
    public FeedbackDispatcher Feedback
    {
        get
        {
            if (m_feedbackDispatcher == null)
            {
                m_feedbackDispatcher = GetComponent<FeedbackDispatcher>();
            }

            return m_feedbackDispatcher;
        }
    }

    /// <summary>
    /// Singleton.
    /// </summary>
    private static GameController m_Instance;
    public static GameController Instance
    {
        get
        {
            // Lazily finds an existing GameController in the scene; if there is none, creates one
            // on a new GameObject that is kept across scene loads.
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(GameController)) as GameController;
                if (m_Instance == null)
                {
                    GameObject go = new GameObject("GameController");
                    DontDestroyOnLoad(go);
                    m_Instance = go.AddComponent(typeof(GameController)) as GameController;
                }
            }
            return m_Instance;
        }
    }

    void Awake()
    {
        // ActiveHero and StandbyHero stay null until this Awake has run Init.
        Init();
        CNGameTracking.Track("PLAY");
        AchievementController.Activate();
    }

    /// <summary>
    /// initialize 
    /// </summary>
	public void Init()
	{
        m_ListMinions = new List<Character>();
		// GetTowers caches its result, so TowersRoot is read only on the first call and towers
		// added later are not picked up.
		m_ListTowers = GetTowers();

        // Outside tutorials, HeroController creates the heroes under CharactersRoot at the spawn
        // point. Tutorials instead take the Hero components already under CharactersRoot,
        // including inactive ones, register the first two, and start directly in Play.
        if (IsTutorialLevel == false)
        {
            HeroController.Instance.InstantiateHeroes(CharactersRoot.transform, HeroSpawnPoint.position);
            m_heroes = new Hero[2];
            m_heroes[0] = HeroController.Instance.GetPrimaryHero();
            m_heroes[1] = HeroController.Instance.GetSecondaryHero();
        }
        else
        {
            m_heroes = CharactersRoot.GetComponentsInChildren<Hero>(true);
            HeroController.Instance.SetHeroes(m_heroes[0], m_heroes[1]);
            this.CurrentState = States.Play;
        }
        
        // Active and standby come from the heroes' own IsActive flags, not from their order in the
        // array.
        m_currentHeroActive = GetCurrentHero();
        m_secondaryHero = GetSecondaryHero();

        if (IsTutorialLevel == false)
        {
            m_currentHeroActive.ForceIdleState();
            m_secondaryHero.ForceIdleState();
        }

        m_heroes[0].gameObject.SetActive(true);
        m_heroes[1].gameObject.SetActive(false);

        m_cameraController.ChangeTarget(m_currentHeroActive);

        // Starting at SwapCooldown makes the first swap available at once.
        _cooldown = SwapCooldown;
        _returnToBaseCooldown = 0f;
        m_outputOnlyOnce = true;

        LevelScoreController.Instance.Clear();
        // A new empty Effects object replaces EffectsRoot on every Init.
        EffectsRoot = new GameObject("Effects");
        m_wallIsUp = true;
        _currentHighScore = 0f;

        // WallFall events call the private WallDown by name, which clears WallIsUp.
        GameEventController.RegisterForEvent(this.gameObject, GameEventType.WallFall, "WallDown");

        m_IDKFAString = string.Empty;
	}

    /// <summary>
    /// Gets the towers from a root.
    /// </summary>
    /// <returns></returns>
	public Tower[] GetTowers()
	{
		if (m_ListTowers == null) {
			m_ListTowers = TowersRoot.GetComponentsInChildren <Tower>(true);
		}
        return m_ListTowers;
	}

    /// <summary>
    /// Gets all characters, including spawned minions.
    /// </summary>
    /// <returns></returns>
    public Character[] GetAllCharacters()
    {
        // Inactive objects under both roots are included, and HeroBase and EnemyBase are appended
        // explicitly after them.
        List<Character> characters = new List<Character>(CharactersRoot.GetComponentsInChildren<Character>(true));
        characters.AddRange(TowersRoot.GetComponentsInChildren<Character>(true));
        characters.Add(HeroBase);
        characters.Add(EnemyBase);
        return characters.ToArray();
    }

    public Hero GetCurrentHero()
    {
        // Returns the first hero with IsActive set, or null. GetSecondaryHero does the same with
        // the first inactive hero, so if both flags are equal, one of the two lookups returns
        // null.
        foreach (var hero in m_heroes)
        {
            if(hero.IsActive)
            {
                return hero;
            }
        }

        return null;
    }

    public Hero GetSecondaryHero()
    {
        foreach (var hero in m_heroes)
        {
            if (!hero.IsActive)
            {
                return hero;
            }
        }

        return null;
    }
    
    /// <summary>
    /// Switch the current Hero with the secondary Hero.
    /// </summary>
    public void SwitchHero()
    {
        if (this.CurrentState != States.Play)
            return;

        // A hero counts as dead when IsDead reports it or when health is at or below zero.
        bool heroDead = m_currentHeroActive.IsDead() || m_currentHeroActive.CurrentStats.Health <= 0;


        // Cooldown and standby health limit only voluntary swaps; a dead active hero is swapped
        // even mid-cooldown. Example: _cooldown 3 of 5 with a living hero returns here, while the
        // same cooldown with a dead hero continues.
        if (_cooldown < SwapCooldown || m_secondaryHero.CurrentStats.Health <= 0)
        {
            if (!heroDead)
                return;
        }

        // BlockingInput vetoes a swap from a living hero. For a dead hero the flag is cleared
        // below, so the outgoing hero does not keep blocking.
        if (m_currentHeroActive.BlockingInput && !heroDead)
            return;

        // Captured before the flags flip, so a voluntary swap places the incoming hero where the
        // outgoing one stood; after a death, the incoming hero appears at HeroSpawnPoint instead.
        Vector3 pos = m_currentHeroActive.transform.position;

        if (heroDead)
        {
            m_currentHeroActive.BlockingInput = false;
        }

        m_currentHeroActive.ForceIdleState();
        m_secondaryHero.ForceIdleState();

        // Toggling both flags swaps active and standby as long as the two flags differed before.
        m_heroes[0].IsActive = !m_heroes[0].IsActive;
        m_heroes[1].IsActive = !m_heroes[1].IsActive;

        m_currentHeroActive = GetCurrentHero();
        m_secondaryHero = GetSecondaryHero();

        if (!heroDead)
        {
            m_currentHeroActive.transform.position = pos;
        }
        else
        {
            m_currentHeroActive.transform.position = this.HeroSpawnPoint.position;
        }
        
        m_heroes[0].gameObject.SetActive(m_heroes[0].IsActive);
        m_heroes[1].gameObject.SetActive(m_heroes[1].IsActive);
        m_cameraController.ChangeTarget(m_currentHeroActive);
        m_cameraController.SetFollowTarget(true);
        // Restarts the cooldown that Update counts back up to SwapCooldown.
        _cooldown = 0;
        m_currentHeroActive.TargetCharacter = null;
        m_secondaryHero.TargetCharacter= null;
        SwapPivot.position = m_currentHeroActive.transform.position;

        this.Feedback.PF("swap");

        GameEventController.FireEvent(GameEventType.HeroSwap);
    }

	/// <summary>
    /// Gets all living characters in an area.
    /// </summary>
    /// <returns>The characters in the area</returns>
    /// <param name="p_position">Position</param>
    /// <param name="p_radius">Radius</param>
	public static List<Character> GetAreaCharacters(Vector3 p_position, float p_radius)
    {
        bool isDebug = false;

        m_position = p_position;
        m_radius = p_radius;
        
        // The set removes duplicates when one character has several colliders inside the sphere.
        HashSet<Character> characterSet = new HashSet<Character>();
        Collider[] cols = Physics.OverlapSphere(p_position, p_radius);
		foreach(Collider col in cols)
        {
            // Only a collider's direct parent is checked for a Character. Colliders without a
            // parent, or nested deeper, are skipped.
            if (!col.transform.parent)
            {
                if (isDebug)
                {
                    Debug.Log("orphan collider: " + col);
                }    
                continue;
            }
            
            Character c = col.transform.parent.GetComponent<Character>();

            // Characters with health at or below zero are left out.
            if (c && c.CurrentStats.Health > 0)
            {
                characterSet.Add(c);
                
                if (isDebug)
                {
                    Debug.Log("added to Characters: " + c.gameObject);
                }
            }
		}

        if (isDebug)
        {
            Debug.Log("finish");
        }

        return new List<Character>(characterSet);
    }

    static Vector3 m_position;
    static float m_radius = 0.1f;

    void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Called when a AttackData happen.
    /// </summary>
    /// <param name="p_attack">Attack.</param>
    /// <param name="p_owner">Owner.</param>
    /// <param name="p_center">Center.</param>
    public static void OnAreaHit(AttackData p_attack, Character p_owner, Vector3 p_center)
    {
        // The attack's Area value serves as the radius.
        List<Character> characters = GetAreaCharacters(p_center, p_attack.Area);

        foreach (Character character in characters)
        {
            // Only characters on the other side are hit, and a tower's area hit skips enemy
            // towers.
            if (character.IsEnemy != p_owner.IsEnemy)
            {
                if(p_owner.SelfCharacterType == Character.CharacterType.Tower && character.SelfCharacterType == Character.CharacterType.Tower) {
                    continue;
                }

                character.OnHit(p_attack, p_owner);
            }
        }
    }

    public void ResetReturnCooldown()
    {
        _returnToBaseCooldown = ReturnToBaseCooldown;
    }

    void Update()
    {
        // With IDKFA on, D forces Lose, V forces Win, and U sets the enemy base's health to 1 and
        // turns the active hero into a Boss type.
        CNGameTracking.UpdateTimer(Time.deltaTime);
        //cheats
        if (IDKFA)
        {
            if (Input.GetKeyDown(KeyCode.D))
            {
                this.CurrentState = States.Lose;
            }
            if (Input.GetKeyDown(KeyCode.V))
            {
                this.CurrentState = States.Win;
            }

            if (Input.GetKeyDown(KeyCode.U))
            {
                EnemyBase.CurrentStats.Health = 1;
                ActiveHero.SelfCharacterType = Character.CharacterType.Boss;
            }
        }
        else
        {
            // Each letter is added only once and in any order, and the string is never reset.
            // Example: pressing a, f, k, d, i across separate frames enables IDKFA on the frame
            // the fifth distinct letter arrives.
            int pastIDKFALength = m_IDKFAString.Length;

            if(Input.GetKeyDown(KeyCode.I) && !m_IDKFAString.Contains("i"))
            {
                m_IDKFAString += "i";
            }
            if (Input.GetKeyDown(KeyCode.D) && !m_IDKFAString.Contains("d"))
            {
                m_IDKFAString += "d";
            }
            if (Input.GetKeyDown(KeyCode.K) && !m_IDKFAString.Contains("k"))
            {
                m_IDKFAString += "k";
            }
            if (Input.GetKeyDown(KeyCode.F) && !m_IDKFAString.Contains("f"))
            {
                m_IDKFAString += "f";
            }
            if (Input.GetKeyDown(KeyCode.A) && !m_IDKFAString.Contains("a"))
            {
                m_IDKFAString += "a";
            }

            // The full check runs only on frames where a letter was added.
            if (pastIDKFALength < m_IDKFAString.Length)
            {
                if (m_IDKFAString.Contains("i") && m_IDKFAString.Contains("d") && m_IDKFAString.Contains("k") && m_IDKFAString.Contains("f") && m_IDKFAString.Contains("a"))
                {
                    IDKFA = true;
                    Debug.Log("IDKFA Enabled.");
                }
            }
        }

        // Start lasts one frame and resets gameplay time, while Intro and Pause do nothing here.
        // Play checks the enemy base before the hero base, so if both die on the same frame the
        // result is Win.
        switch (this.CurrentState)
        {
            case States.Start:
                this.CurrentState = States.Play;
                _timeGameplay = 0;
                break;
            case States.Play:
                if (EnemyBase.IsDead())
                {
                    this.CurrentState = States.Win;
                }
                else if (HeroBase.IsDead())
                {
                    this.CurrentState = States.Lose;
                }

                _timeGameplay += Time.deltaTime;
                break;
            case States.Pause:
                break;
            case States.Win:

                // The report, event and save below run on the first Win frame only.
                if (!m_outputOnlyOnce)
                    break;
                m_outputOnlyOnce = false;

                LevelScoreController.Instance.SetCurrentLevel(Application.loadedLevelName.GetLevelName());

                LevelScoreController.Instance.SetTimeElapsed(_timeGameplay);

                var victoryLog = new System.Text.StringBuilder();
                victoryLog.AppendLine("Victory! (click here for stats)");
                victoryLog.AppendLine("Gameplay Time: " + _timeGameplay);
                victoryLog.AppendLine(" Final Score: " + LevelScoreController.Instance.GetFinalScore());
                victoryLog.AppendLine(" Time Score: " + LevelScoreController.Instance.GetTimeScore());
                victoryLog.AppendLine(" Kill Score: " + LevelScoreController.Instance.GetKillScore());
                victoryLog.AppendLine(" Number of Stars: " + LevelScoreController.Instance.GetNumberStars());
                
                if (m_gameEventTracker != null)
                {
                    victoryLog.AppendLine("  Minions Killed: " + m_gameEventTracker.MinionsKilled);
                    victoryLog.AppendLine("  Towers Destroyed: " + m_gameEventTracker.TowersDestroyed);
                    victoryLog.AppendLine("  Bases Destroyed (Enemy): " + m_gameEventTracker.BasesDestroyed);
                    victoryLog.AppendLine("  Bosses Killed: " + m_gameEventTracker.BossesKilled);
                    victoryLog.AppendLine("  Hero Deaths: " + m_gameEventTracker.HeroDeaths);
                    victoryLog.AppendLine("  Mordecai Level: " + m_heroes[0].CurrentLevel);
                    victoryLog.AppendLine("  Rigby Level: " + m_heroes[1].CurrentLevel);
                }

                Debug.Log(victoryLog.ToString());

                LevelScoreController.Instance.ToggleCapture(false);

                GameEventController.FireEvent(GameEventType.GameWon);
                this.DisableSpawns();

                // Tutorial levels stop after disabling spawns, so they fire no GameCompleted, save
                // nothing and send no score.
                if (IsTutorialLevel)
                    break;
                
                //user completed the last level
                if (IsLastLevel)
                {
                    GameEventController.FireEvent(GameEventType.GameCompleted);
                }

                //save score and stats
                var levelId = (int) Application.loadedLevelName.GetLevelName();
                var newScore = LevelScoreController.Instance.GetFinalScore();
                var oldScore = GameProfileController.Instance.Data.Scores[levelId];
                // Holds the previous best, not the new score, even when the new score beats it.
                _currentHighScore = oldScore;

                // Mission completion, minions killed and duration are recorded only together with
                // a new best score, so a worse run leaves them all untouched. At least two sub
                // goals must exist.
                if (newScore > oldScore)
                {
                    GameProfileController.Instance.Data.Scores[levelId] = newScore;

                    GameProfileController.Instance.Data.CompletedAllMissions[levelId] = GoalController.Instance.MainGoal.GoalCompleted && 
                        GoalController.Instance.SubGoals[0].GoalCompleted && GoalController.Instance.SubGoals[1].GoalCompleted;
                    if (m_gameEventTracker != null)
                    {
                        GameProfileController.Instance.Data.MinionsKilled[levelId] = m_gameEventTracker.MinionsKilled;
                    }
                    GameProfileController.Instance.Data.LevelDuration[levelId].Value = _timeGameplay;

                    GameProfileController.Instance.SaveProfile(true);
                }

                // Sent whether or not it is a new best.
                CNGameTracking.SendScore(newScore);
                break;
            case States.Lose:
                // Lose reports once and disables spawns but saves nothing. Its log prints hero
                // levels plus one, while the Win log prints them as stored.
                if (!m_outputOnlyOnce)
                    break;
                m_outputOnlyOnce = false;

                LevelScoreController.Instance.SetCurrentLevel(Application.loadedLevelName.GetLevelName());

                var defeatLog = new System.Text.StringBuilder();
                defeatLog.AppendLine("Defeat! (click here for stats)");
                defeatLog.AppendLine("Gameplay Time: " + _timeGameplay);
                defeatLog.AppendLine(" Final Score: " + LevelScoreController.Instance.GetFinalScore());
                defeatLog.AppendLine(" Time Score: " + LevelScoreController.Instance.GetTimeScore());
                defeatLog.AppendLine(" Kill Score: " + LevelScoreController.Instance.GetKillScore());
                defeatLog.AppendLine(" Number of Stars: " + LevelScoreController.Instance.GetNumberStars());

                if (m_gameEventTracker != null)
                {
                    defeatLog.AppendLine("  Minions Killed: " + m_gameEventTracker.MinionsKilled);
                    defeatLog.AppendLine("  Towers Destroyed: " + m_gameEventTracker.TowersDestroyed);
                    defeatLog.AppendLine("  Bases Destroyed (Enemy): " + m_gameEventTracker.BasesDestroyed);
                    defeatLog.AppendLine("  Bosses Killed: " + m_gameEventTracker.BossesKilled);
                    defeatLog.AppendLine("  Hero Deaths: " + m_gameEventTracker.HeroDeaths);
                    defeatLog.AppendLine("  Mordecai Level: " + (m_heroes[0].CurrentLevel + 1));
                    defeatLog.AppendLine("  Rigby Level: " + (m_heroes[1].CurrentLevel + 1));
                }

                Debug.Log(defeatLog.ToString());

                LevelScoreController.Instance.ToggleCapture(false);
                this.DisableSpawns();
                break;
        }

        // Checked every frame, but SwitchHero returns unless the state is Play, so automatic swaps
        // happen only during play.
        if (this.m_currentHeroActive.IsDead() && m_secondaryHero.CurrentStats.Health > 0)
        {
            this.SwitchHero();
        }

		// Growth stops once the value passes SwapCooldown. With SwapCooldown 5, it ends at the
		// first frame total above 5.
		if (_cooldown <= SwapCooldown) {
			_cooldown += Time.deltaTime;
		}
        // The remaining return-to-base time, exposed through ReturnCooldown, falls to zero or just
        // below it.
        if (_returnToBaseCooldown > 0)
        {
            _returnToBaseCooldown -= Time.deltaTime;
        }

        // Standby regeneration: _timer gathers frame time, and once it reaches one second,
        // RegenPerSecond is added and the result is clamped. Example: RegenPerSecond 2 at 99 of
        // 100 health gives 101, clamped to 100. The frame that heals adds no time, so heals come
        // slightly less often than once per second.
        if (m_secondaryHero.CurrentStats.Health < m_secondaryHero.GetMaxHealth())
        {
            if (_timer >= 1)
            {
                m_secondaryHero.CurrentStats.Health += RegenPerSecond;
                if (m_secondaryHero.CurrentStats.Health > m_secondaryHero.GetMaxHealth())
                {
                    m_secondaryHero.CurrentStats.Health = m_secondaryHero.GetMaxHealth();
                }
                _timer = 0;
            }
            else
            {
                _timer += Time.deltaTime;
            }
        }

        // Only the standby hero's special cooldowns are advanced here.
        if (m_secondaryHero)
            m_secondaryHero.UpdateSpecialCooldowns();
    }

    private void DisableSpawns()
    {
        // Deactivates the spawner and disables every Character component under CharactersRoot,
        // including inactive ones, which stops their Update calls. Towers and bases outside that
        // root stay enabled.
        m_spawnerController.gameObject.SetActive(false);

        Character[] listCharacters = this.CharactersRoot.GetComponentsInChildren<Character>(true);
        foreach (var item in listCharacters)
        {
            item.enabled = false;
        }

        this.HudController.MutePortraits();
    }

    /// <summary>
    /// Called through the WallFall registration made in Init; WallIsUp becomes true again only when
    /// Init runs.
    /// </summary>
    private void WallDown()
    {
        m_wallIsUp = false;
    }
}
