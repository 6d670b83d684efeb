/*
 * Drives one game unit through a finite state machine of idle, move, attack and death states,
 * ticked from Update only while _canUpdate is true. Awake builds the states, then Init copies the
 * serialized CharacterStats into a mutable CurrentStats and builds a per-type engage-chance table.
 * Targeting scans every character from GameController, filters them with IsValidTarget, rolls
 * engagement once per character into two cached sets, and picks by priority list first and
 * distance second. OnHit scales damage by the attacker's strength, applies timed buffs that
 * CheckBuffTime later expires, and forces the death state at zero health. Summon attacks spawn
 * minions inactive and reveal them through a chain of delayed Invoke calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour
{
    #region Enums
    /// <summary>
    /// Identifies specific units; targeting rules compare against EnemyHotDog and BaseHero, and
    /// OnHit plays extra animations only for BaseEnemy.
    /// </summary>
    public enum CharacterName
    {
        Undefined,
        Mordecai,               //Protagonist character    
        Rigby,                  //Ally character
        EnemyHotDog,            //Small hot dog enemy
        EnemyMelee,             //Small enemy that moves in a melee type attack to enemy protagonist
        EnemyRanged,            //Small enemy that moves into ranged attack position to enemy protagonist
        GolemMinion,
        PaperMinion,
        TowerArea,
        TowerLaser,
        TowerRanged,
        TowerSlow,
        BossFall,
        BossWinter,
        BossSpring,
        BossSummer,
        BaseHero,               //Base of the protagonists
        BaseEnemy,              //Base Of the enemies
    }
    /// <summary>
    /// Keys of _engageChance and entries of AttackPriorityList; Init fills a chance for all six
    /// values, so lookups by SelfCharacterType never miss.
    /// </summary>
    public enum CharacterType
    {
        Undefined,              
        Hero,                   //Character that can do different attacks and gets level
        Tower,                  //place able fixed characters that can be updated but cant change attacks, they are always defensive
        Minion,
        Base,                   //The protagonist life and lose condition / enemy life and victory condition
        Boss,
    }
    #endregion
    #region FSM
    /// <summary>
    /// States are built in StartFsm and exposed read-only so other code can compare the FSM's
    /// current state against them by reference, as IsDead and IsValidTarget do.
    /// </summary>
    protected CharacterStateIdle _stateIdle;
    public CharacterStateIdle StateIdle
    {
        get { return _stateIdle; }
    }

    protected CharacterStateAttack _stateAttack;
    public CharacterStateAttack StateAttack
    {
        get { return _stateAttack; }
    }

    protected CharacterStateMove _stateMove;
    public CharacterStateMove StateMove
    {
        get { return _stateMove; }
    }

    protected CharacterStateDeath _stateDeath;
    public CharacterStateDeath StateDeath
    {
        get { return _stateDeath; }
    }

    /// <summary>
    /// Built in StartFsm and ticked in Update; pairing SetNextState with ChangeState, as
    /// ForceIdleState and ForceDeath do, switches state immediately instead of waiting for the next
    /// tick.
    /// </summary>
    protected Fsm<Character> _fsm;
    protected CharacterAnimationController _animationController;
    public CharacterAnimationController AnimationController
    {
        get { return _animationController; }
    }
    #endregion

    /// <summary>
    /// Either ForcedFeedbackDispatcher or the first dispatcher found in children; it can be null,
    /// so every caller checks it before playing feedback.
    /// </summary>
    protected FeedbackDispatcher _feedbackDispatcher;
    public FeedbackDispatcher Feedback
    {
        get { return _feedbackDispatcher; }
    }

    /// <summary>
    /// May be null; SetSpeed and StopMove touch it only when it exists and m_canMove is true.
    /// </summary>
    protected MoveAlongPath _moveAlongPath;

    #region Char Infos
    #region Global
    /// <summary>
    /// Gates ShowLog; when false, logging calls cost only the string concatenation at the call
    /// site.
    /// </summary>
    public bool EnableDebug = true;
    /// <summary>
    /// Exposed read-only through CanMove; when false, SetSpeed and StopMove leave the path mover
    /// untouched.
    /// </summary>
    public bool m_canMove = true;
    /// <summary>
    /// Side flag; IsValidTarget rejects any target with the same value, and
    /// DamageCharacterForTutorial acts only when it is false.
    /// </summary>
    public bool m_isEnemy = true;
    /// <summary>
    /// Rotate flips right only when this is true and the direction points toward positive x, so a
    /// false value always yields a non-flipped rotation.
    /// </summary>
    public bool m_defaultRightOrientation = true;

    public void ShowLog(string log)
    {
        if (EnableDebug)
        {
            Debug.Log("Owner: " + name + " - " + log);
        }
    }

    /// <summary>
    /// Wraps _canUpdate; setting it false freezes the FSM, the cooldown countdown and buff expiry
    /// together.
    /// </summary>
    public bool CanUpdate
    {
        get { return _canUpdate; }
        set { _canUpdate = value; }
    }
    public bool CanMove
    {
        get { return m_canMove; }
    }
    public bool IsEnemy
    {
        get { return m_isEnemy; }
        set { m_isEnemy = value; }
    }
    #endregion

    #region Buff
    /// <summary>
    /// True from ApplyAttackEffect until CheckBuffTime sees the duration elapse.
    /// </summary>
    protected bool _isBuffed;
    public bool IsBuffed
    {
        get { return _isBuffed; }
        set { _isBuffed = value; }
    }
    /// <summary>
    /// Only SLOW changes speeds, and INVINCIBLE makes OnHit skip damage; CheckBuffTime resets it to
    /// NONE on expiry, so the speed getters need no separate _isBuffed check.
    /// </summary>
    public AttackData.Effect CurrentBuffEffect;
    /// <summary>
    /// Speed 4 with a SLOW of intensity 0.25 gives 4 × 0.75 = 3; any other effect returns the stat
    /// speed unchanged.
    /// </summary>
    public float BuffedSpeed
    {
        get
        {
            return CurrentStats.Speed * (CurrentBuffEffect == AttackData.Effect.SLOW ? (1 - _buffEffectIntensity) : 1);
        }
    }
    /// <summary>
    /// Multiplies the character's attack speed by the current attack's own speed, then applies the
    /// slow factor: 1.5 × 2 × (1 − 0.5) = 1.5. CurrentAttackData must be set before reading this.
    /// </summary>
    public float BuffedAttackSpeed
    {
        get
        {
            return CurrentStats.AttackSpeed * CurrentAttackData.Speed * (CurrentBuffEffect == AttackData.Effect.SLOW ? (1 - _buffEffectIntensity) : 1);
        }
    }
    /// <summary>
    /// Fraction removed by SLOW; an intensity of 1 would bring both buffed speeds to zero.
    /// </summary>
    protected float _buffEffectIntensity;
    /// <summary>
    /// Seconds the effect lasts; _buffTime counts up toward it from zero.
    /// </summary>
    protected float _buffEffectDuration;
    protected float _buffTime;
    #endregion
    #region Attack
    /// <summary>
    /// Decremented by frame time on each update with no floor, so it keeps going negative once
    /// elapsed.
    /// </summary>
    protected float m_attackBasicCooldown;
    #endregion
    #region Position 
    /// <summary>
    /// Reading this replaces the stored point with the target character's current position whenever
    /// a target is set, so a standoff point from SetAttackTarget survives only in the field and in
    /// TargetDistance, which reads the field directly.
    /// </summary>
    public Vector3 TargetPosition
    {
        set
        {
            m_targetPosition = value;
            ShowLog("Set Target Position:" + this.name);
        }
        get
        {
            if(m_targetCharacter != null)
            {
                m_targetPosition = m_targetCharacter.transform.position;
            }
            return m_targetPosition;
        }
    }
    protected Vector3 m_targetPosition;
    /// <summary>
    /// Goes through the TargetPosition getter, so it tracks a moving target; it is the zero vector
    /// when the target point equals this position.
    /// </summary>
    public Vector3 TargetDirection
    {
        get{ return (TargetPosition - transform.position).normalized; }
    }
    protected Vector3 m_targetDirection;
    #endregion
    #region Targets
    protected Character m_targetCharacter;
    public Character TargetCharacter
    {
        get
        {
            return m_targetCharacter;
        }
        set
        {
            m_targetCharacter = value;
        }
    }

    protected GameObject m_rangeObject;

    /// <summary>
    /// Filled by AttackSummon and emptied by EnableSummonedMinions; EndAttackSummon is therefore
    /// true before any summon and once the minions are revealed.
    /// </summary>
    protected List<Character> _summonedMinions;
    public bool EndAttackSummon{ get{ return _summonedMinions.Count == 0; }}
    #endregion
    #region Level
    /// <summary>
    /// Read by ThrowProjectile, BuffedAttackSpeed and, when no argument is passed, by
    /// ApplyAttackEffect.
    /// </summary>
    protected AttackData    m_CurrentAttackData;
    public AttackData       CurrentAttackData
    {
        get{ return m_CurrentAttackData; }
        set{ m_CurrentAttackData = value;}
    }

    /// <summary>
    /// Holds AttackBasic while TurnOffAttack has it set to null.
    /// </summary>
    private AttackData m_attackToRestore;

    public float AttackBasicCooldown
    {
        get { return m_attackBasicCooldown; }
        set { m_attackBasicCooldown = value; }
    }

    /// <summary>
    /// Zero means initial stats; GetMaxHealth reads level-up entry m_level − 1 for any higher
    /// level.
    /// </summary>
    protected int m_level;
    public int      CurrentLevel
    {
        get { return m_level; }
        set{ m_level = value; }

    }

    /// <summary>
    /// Equals the number of level-up entries in m_stats, set in Init.
    /// </summary>
    private int     m_maxLevel;
    public int      MaxLevel
    {
        get { return m_maxLevel; }
    }

    /// <summary>
    /// Serialized source of base and per-level values; Init copies from it, and runtime changes go
    /// to m_currentStats instead.
    /// </summary>
    [SerializeField]
    protected CharacterStats m_stats;
    public CharacterStats Stats
    {
        get { return m_stats; }
    }

    /// <summary>
    /// Mutable runtime copy; OnHit, ForceDeath and the tutorial step lower its health.
    /// </summary>
    protected BaseStats m_currentStats;
    public BaseStats CurrentStats
    {
        get{ return m_currentStats; }
        set{ m_currentStats = value; }
    }
    #endregion
    #endregion

    #region Interval Variables and Transforms

    /// <summary>
    /// Toggled by the context-menu entries below; it only changes targeting for a character named
    /// BaseHero.
    /// </summary>
    public bool             _baseHeroIgnoreHotdog;

    //Pivots Definition
    public Transform        m_effectsPivot;
    /// <summary>
    /// ThrowProjectile spawns nothing when this is unset.
    /// </summary>
    public Transform        ProjectilePivot;
    public Transform        HitPivot;
    /// <summary>
    /// When set, summoned minions appear here with small offsets; otherwise they appear at this
    /// character's position.
    /// </summary>
    public Transform        SummonPivot;

    /// <summary>
    /// Prefab instantiated per summoned minion; it must carry a LineRendererTween, which is drawn
    /// from this character to the minion.
    /// </summary>
    public GameObject       m_summonFeedback;
    /// <summary>
    /// Probability from 0 to 1 of engaging each target type, compared against
    /// UnityEngine.Random.value when a target first becomes valid.
    /// </summary>
    protected Dictionary<CharacterType, float>  _engageChance;
    /// <summary>
    /// Valid targets that won the engage roll; only these are scored in GetAttackTarget.
    /// </summary>
    protected HashSet<Character>                _charactersInRange;
    /// <summary>
    /// Valid targets that lost the roll; they stay ignored until they become invalid and are
    /// removed, which lets them be rolled again.
    /// </summary>
    protected HashSet<Character>                _ignoredCharactersInRange;

	#endregion
    #region Attack_Target
    /// <summary>
    /// Null while TurnOffAttack is active; Init reads its engage chances, falling back to 1 for
    /// every type when it is unset.
    /// </summary>
    public AttackData AttackBasic;
    /// <summary>
    /// A lower index means a higher priority; when the list has entries, types absent from it are
    /// never targeted.
    /// </summary>
    public List<CharacterType> AttackPriorityList; // order dictates priority
    public CharacterType SelfCharacterType;
    public CharacterName SelfCharacterName;
    /// <summary>
    /// Values of 0.0001 seconds or more disable AttackBasic for that long after Init.
    /// </summary>
    public float InitialAttackDelay;
    /// <summary>
    /// Minions are auto-destroyed after this many seconds, and summoned minions start their alpha
    /// animation at 75% of the summoner's value.
    /// </summary>
    public float LifeTime = 1;
    #endregion

    public BossSpawner BossSpawnController;
    public FeedbackDispatcher ForcedFeedbackDispatcher;

    private bool _canUpdate;

    #region Awake-Start
    /// <summary>
    /// States must exist before Init and before the idle state is queued; Init does not switch
    /// state itself, so the first FSM update performs the transition.
    /// </summary>
    private void Awake()
    {
        if (SelfCharacterType == CharacterType.Undefined)
        {
            Debug.Log("SelfCharacterType not set for " + gameObject.name + ".");
        }
        StartFsm();
        Init();
        _fsm.SetNextState(StateIdle);
	}

    #endregion

    #region Updates
    /// <summary>
    /// Virtual, so subclasses that override it must call this version to keep the FSM, cooldown and
    /// buffs running.
    /// </summary>
    public virtual void Update()
    {
        if (_canUpdate)
        {
            _fsm.Update();
            m_attackBasicCooldown -= Time.deltaTime;
            CheckBuffTime();
        } 
    }

    /// <summary>
    /// Also restarts the character: it resets the level and rebuilds the stats, caches and engage
    /// table from the serialized data.
    /// </summary>
    public virtual void Init()
    {
        _animationController = GetComponent<CharacterAnimationController>();
        if (ForcedFeedbackDispatcher != null)
        {
            _feedbackDispatcher = ForcedFeedbackDispatcher;
        }
        else
        {
            _feedbackDispatcher = GetComponentInChildren<FeedbackDispatcher>();
        }

        _moveAlongPath = GetComponent<MoveAlongPath>();
        _canUpdate = true;
        m_level = 0;

        // In tutorial levels, heroes and towers subscribe to TutorialStep with
        // DamageCharacterForTutorial as the handler name; heroes also start at level 2.
        if (GameController.Instance.IsTutorialLevel)
        {
            if(
                this is Hero ||
                (this is Tower)
            )
            {
                GameEventController.RegisterForEvent(gameObject, GameEventType.TutorialStep, "DamageCharacterForTutorial");

                if(this is Hero)
                {
                    m_level = 2;
                }
            }
        }

        //Set Max Level
        m_currentStats = new BaseStats();
        // Copies the field values one by one, so later changes to CurrentStats never alter the
        // serialized m_stats; Strength is not copied here.
        m_currentStats.Health            = m_stats.Health;
        m_currentStats.Defense           = m_stats.Defense;
        m_currentStats.Speed             = m_stats.Speed;
        m_currentStats.AttackSpeed       = m_stats.AttackSpeed;
        m_currentStats.Range             = m_stats.Range; 
        m_currentStats.Xp                = m_stats.Xp;
        m_currentStats.RewardXp          = m_stats.RewardXp;
        m_maxLevel  = m_stats.m_LevelUpStats.Length;

        // Minions schedule their own destruction after LifeTime seconds when an AutoDestroy
        // component is present.
        if (SelfCharacterType == CharacterType.Minion) {
            AutoDestroy autoDestroy = GetComponent<AutoDestroy>();
            if (autoDestroy) { autoDestroy.Destroy(LifeTime, false); }
        }

        // Requires a CharacterAnimationController on the same object, since this line dereferences
        // it without a check.
        _animationController.IsEnemyAnimation = m_isEnemy;
        _animationController.DefaultOrientationRight = m_defaultRightOrientation;

        _charactersInRange = new HashSet<Character>();
        _ignoredCharactersInRange = new HashSet<Character>();
        _engageChance = new Dictionary<CharacterType, float>();
        // The Unity object truth test treats an unset AttackBasic as false, giving a certain
        // engagement for every type.
        _engageChance[CharacterType.Base] = AttackBasic ? AttackBasic.EngageChanceBase : 1.0f;
        _engageChance[CharacterType.Boss] = AttackBasic ? AttackBasic.EngageChanceBoss : 1.0f;
        _engageChance[CharacterType.Hero] = AttackBasic ? AttackBasic.EngageChanceHero : 1.0f;
        _engageChance[CharacterType.Minion] = AttackBasic ? AttackBasic.EngageChanceMinion : 1.0f;
        _engageChance[CharacterType.Tower] = AttackBasic ? AttackBasic.EngageChanceTower : 1.0f;
        _engageChance[CharacterType.Undefined] = 1.0f;
        // Works as a threshold, so tiny float values count as no delay.
        if (InitialAttackDelay >= 0.0001) { TurnOffAttack(InitialAttackDelay); }

        // Created last; EndAttackSummon reads this list and would fail before Init runs.
        _summonedMinions = new List<Character>();
    }
    #endregion

    #region FSM Start
    /// <summary>
    /// Virtual so subclasses can supply other states; the four fields must be assigned before the
    /// Fsm is built, since the array holds their current values.
    /// </summary>
    protected virtual void StartFsm()
    {
        _stateIdle      = new CharacterStateIdle();
        _stateAttack    = new CharacterStateAttack();
        _stateMove      = new CharacterStateMove();
        _stateDeath     = new CharacterStateDeath();

        //Create a list of states in the current character
        Fsm<Character>.StateBase[] states = {
                                                StateIdle,
                                                StateMove,
                                                StateAttack,
                                                StateDeath
        };

        //CALl the starting state of each character, in this case everyone start with the idle state, but we can change that
        _fsm = new Fsm<Character>(this, states, StateIdle);
    }
    #endregion

    #region Character Attacking, and Rotating
    /// <summary>
    /// Uses the stored field, not the TargetPosition getter, so after SetAttackTarget it measures
    /// to the standoff point rather than to the target.
    /// </summary>
    public virtual float TargetDistance()
    {
        return Vector3.Distance(m_targetPosition, transform.position);
    }

    /// <summary>
    /// Objects on the "Tower" layer never rotate.
    /// </summary>
    public virtual void Rotate(Vector3 p_direction)
    {

        if (gameObject.layer != LayerMask.NameToLayer("Tower"))
        {
            bool flipRight = m_defaultRightOrientation && p_direction.x > 0;
            AnimationController.Rotate(flipRight);
            RotatePivot(flipRight);
        }
    }
    /// <summary>
    /// Turns the effects pivot to face right (0°) or left (180° about Y) to match the sprite flip.
    /// </summary>
    public void RotatePivot(bool p_flipRight)
    {
        if (m_effectsPivot != null)
        {
            if (p_flipRight)
            {
                m_effectsPivot.localEulerAngles = Vector3.zero;
            }
            else
            {
                m_effectsPivot.localEulerAngles = new Vector3(0, 180, 0);
            }
        }
    }
    /// <summary>
    /// Example: Range 5 and the target 10 units away gives a point 4 units from the target on this
    /// character's side; when already within range, the stored position is left unchanged.
    /// </summary>
    public void SetAttackTarget(Character p_Target)
    {
        Vector3 dist    = transform.position - p_Target.transform.position;
        Vector3 point   = p_Target.transform.position + dist.normalized * CurrentStats.Range * 0.8f;
        
        //Target the attack position to fight
        if (dist.magnitude > CurrentStats.Range)
        {

            m_targetPosition = point;
        }
        TargetCharacter  = p_Target;
    }
    #endregion
    #region On Hit Actions
    /// <summary>
    /// Virtual entry for incoming damage; it returns early for hidden characters, inactive heroes,
    /// characters already dead and invincible ones.
    /// </summary>
    public virtual void OnHit(AttackData p_attackData, Character p_characterAttacking)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        Hero h = this as Hero;
        if (h != null)
        {
            if (!h.IsActive)
            {
                return;
            }
        }

        if (_fsm.CurrentState != StateDeath)
        {
            //IF Attack.Effect Invulnerability, return -> No damage applied
            float actualDamage            = p_attackData.Damage; 
            if (p_characterAttacking.CurrentStats.Strength > 0f)
            {
                actualDamage *= p_characterAttacking.CurrentStats.Strength;
            }

            // Damage feedback plays before the invincibility check, so an invincible character
            // still shows being hit.
            if (this.Feedback != null)
            {
                this.Feedback.PF("self_damage");
            }

            // Returning here also stops the incoming attack's effect from replacing the
            // invincibility buff.
            if (_isBuffed && CurrentBuffEffect == AttackData.Effect.INVINCIBLE)
            {
                return;
            }

            //IF CURRENT Attack.Effect IS NONE, APPLY THE FORCED EFFECT TO ANIMATE
            ApplyAttackEffect(p_attackData);

            // Example: health 8 and damage 10 clamp health to 0 and switch to death at once;
            // health 12 leaves 2.
            if (CurrentStats.Health - actualDamage <= 0)
            {
                CurrentStats.Health = 0;
                _fsm.SetNextState(StateDeath);
                _fsm.ChangeState();

                if (SelfCharacterName == CharacterName.BaseEnemy && AnimationController != null)
                {
                    AnimationController.PlayAnimation(CharacterAnimation.CharacterAnimationState.DESTROYED);
                }
            }
            else
            {
                CurrentStats.Health -= actualDamage;

                if (SelfCharacterName == CharacterName.BaseEnemy && AnimationController != null)
                {
                    AnimationController.PlayAnimation(CharacterAnimation.CharacterAnimationState.ON_HIT);
                }
            }
        }
    }

    /// <summary>
    /// A null argument falls back to the current attack; any effect other than NONE or SUMMON
    /// replaces the active buff and restarts its timer.
    /// </summary>
    public void ApplyAttackEffect(AttackData p_attackData = null)
    {
        AttackData attackData = p_attackData == null ? m_CurrentAttackData : p_attackData;
        if (attackData.AttackEffect != AttackData.Effect.NONE && attackData.AttackEffect != AttackData.Effect.SUMMON )
        {
            _isBuffed = true;
            CurrentBuffEffect = attackData.AttackEffect;

            _buffEffectDuration = attackData.EffectDurationTime;
            _buffEffectIntensity = attackData.AttackEffectIntensity;

            _buffTime = 0;

            if (attackData.AttackEffect == AttackData.Effect.SLOW && this.Feedback)
            {
                this.Feedback.PF("enable_slow");
            }
        }
    }
    #endregion
    #region TARGET CONTROL
    /// <summary>
    /// Keeps the current target while it remains valid and in range; otherwise a new one is
    /// searched, which may be null.
    /// </summary>
    public virtual void UpdateAttackTarget()
    {
        // make sure it has a valid target
        if (m_targetCharacter == null || !IsValidTarget(m_targetCharacter))
        {
            // find new target
            m_targetCharacter = GetAttackTarget();
        }
    }

    /// <summary>
    /// Range-checked variant used during targeting.
    /// </summary>
    protected bool IsValidTarget(Character p_target)
    {
        return IsValidTarget(p_target, true);
    }
    /// <summary>
    /// Checks run from cheapest to costliest, and the range test is optional for callers that only
    /// care about liveness and side.
    /// </summary>
    protected bool IsValidTarget(Character p_target, bool p_evaluateRange)
    {
        // skip null
        if (p_target == null)
        {
            return false;
        }

        // skip self
        if (p_target == this)
        {
            return false;
        }

        // skip disabled
        if (!p_target.gameObject.activeInHierarchy)
        {
            return false;
        }

        // skip dead
        if (p_target.CurrentStats.Health <= 0)
        {
            return false;
        }

        // skip allies
        if (p_target.m_isEnemy == m_isEnemy)
        {
            return false;
        }

        // skip death
        if (p_target.GetCurrentState() == p_target.StateDeath)
        {
            return false;
        }

        Hero h = p_target as Hero;
        if (h != null)
        {
            if (!h.IsActive)
            {
                return false;
            }
        }

        // skip out of range
        if (p_evaluateRange)
        {
            Vector3 potentialPos = p_target.transform.position;
            // Bases and bosses measure range to the nearest point on their first child collider's
            // bounds, so large bodies can be reached from their edge.
            if (p_target.SelfCharacterType == CharacterType.Base || p_target.SelfCharacterType == CharacterType.Boss) //Spawn the range from the collider, not from the pivot
            {
                Collider[] cds = p_target.GetComponentsInChildren<Collider>();
                if (cds != null)
                {
                    potentialPos = cds [0].ClosestPointOnBounds (transform.position);
                }
            }

            if (Vector3.Distance(potentialPos, transform.position) > CurrentStats.Range)
            {
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// First pass keeps the two range sets in step with the valid characters; second pass scores
    /// the engaged ones by priority index, then by distance.
    /// </summary>
    protected virtual Character GetAttackTarget()
    {
        Character bestTarget        = null;
        float bestDistance          = float.PositiveInfinity;
        bool usePriorityList        = (AttackPriorityList != null && AttackPriorityList.Count > 0);
        // Starting at Count means any listed type, with an index below Count, beats the initial
        // value; with no list, every target has index 0 and only distance decides.
        int bestPriorityIndex       = usePriorityList ? AttackPriorityList.Count : 0;
        int targetPriorityIndex     = bestPriorityIndex;

        // update charactersInRange list
        Character[] allCharacters   = GameController.Instance.GetAllCharacters();
        // The engage roll happens once per character while it stays valid, not every frame;
        // removal on invalidity clears its earlier result.
        for( int i = 0; i < allCharacters.Length; i++ )
        {
            // skip invalids
            if (!IsValidTarget(allCharacters[i]))
            { 
                _charactersInRange.Remove(allCharacters[i]);
                _ignoredCharactersInRange.Remove(allCharacters[i]);
                continue; 
            }

            // skip already in range
            if (_charactersInRange.Contains(allCharacters[i]) || _ignoredCharactersInRange.Contains(allCharacters[i]))
			{
				continue;
			}


			// add to list if character is under chance
			if (UnityEngine.Random.value <= _engageChance[allCharacters[i].SelfCharacterType])
			{
				_charactersInRange.Add(allCharacters[i]);
            }
            else
            {
                _ignoredCharactersInRange.Add(allCharacters[i]);
            }
        }
            
        // iterate through
        foreach (Character potentialTarget in _charactersInRange)
        {
            // FindIndex returns −1 for types not in the list, and the next check skips them.
            targetPriorityIndex = usePriorityList ? AttackPriorityList.FindIndex(p => p == potentialTarget.SelfCharacterType) : 0;

            // check if can set new target
            // skip invalid priority
            if (targetPriorityIndex < 0 || targetPriorityIndex > bestPriorityIndex)
            {
                continue;
            }

            // skip null
            if (potentialTarget == null)
            {
                continue;
            }

            // skip bypass rules
            {
                // tower should not attack hotdog
                if (SelfCharacterType == CharacterType.Tower &&
                    potentialTarget.SelfCharacterName == CharacterName.EnemyHotDog)
                {
                    continue;
                }

                if(_baseHeroIgnoreHotdog)
                {
                    //the hero base should not attack the hotdog while the player dont attack the enemy base
                    if (SelfCharacterName == CharacterName.BaseHero &&
                        potentialTarget.SelfCharacterName == CharacterName.EnemyHotDog)
                    {
                        continue;
                    }
                }
            }

            float potentialDistance = Vector3.Distance(potentialTarget.transform.position, transform.position);

            if (potentialTarget.SelfCharacterType == CharacterType.Base || potentialTarget.SelfCharacterType == CharacterType.Boss) //Spawn the range from the collider, not from the pivot
            {
                Collider[] cds = potentialTarget.GetComponentsInChildren<Collider>();
                if (cds != null)
                {
                    Vector3 vp = cds [0].ClosestPointOnBounds (transform.position);
                    potentialDistance = Vector3.Distance (vp, transform.position);
                }
            }

            // A higher-priority type replaces the best target regardless of distance. Example:
            // with the list [Hero, Minion], a hero 8 units away beats a minion 2 units away.
            if (targetPriorityIndex < bestPriorityIndex)
            {
                // higher priority
                bestPriorityIndex   = targetPriorityIndex;
                bestTarget          = potentialTarget;
                bestDistance        = Vector3.Distance(potentialTarget.transform.position, transform.position);
                if (potentialTarget.SelfCharacterType == CharacterType.Base) //Spawn the range from the collider, not from the pivot
                {
                    Collider[] cds = potentialTarget.GetComponentsInChildren<Collider>();
                    if (cds != null)
                    {
                        Vector3 vp = cds [0].ClosestPointOnBounds (transform.position);
                        bestDistance = Vector3.Distance (vp, transform.position);
                    }
                }
            }
            else if (potentialTarget == null || potentialDistance < bestDistance)
            {
                // closer target
                bestPriorityIndex   = targetPriorityIndex;
                bestTarget          = potentialTarget;
                bestDistance        = potentialDistance;
            }
        }

        return bestTarget;
    }
    #endregion

    /// <summary>
    /// Stores the current basic attack and restores it by name after the given seconds through
    /// Unity's Invoke.
    /// </summary>
    public void TurnOffAttack(float p_duration)
    {
        m_attackToRestore = AttackBasic;
        AttackBasic = null;
        Invoke("RestoreAttack", p_duration);
    }

    private void RestoreAttack()
    {
        AttackBasic = m_attackToRestore;
    }

    /// <summary>
    /// Fires only for ranged attacks with a projectile pivot; the spawned prefab must carry a
    /// Projectile component, which receives the attack data, the current target and this shooter.
    /// </summary>
    public virtual void ThrowProjectile()
    {
        if (m_CurrentAttackData.AttackType == AttackData.Type.RANGED && ProjectilePivot)
        {
            GameObject projectile       = Instantiate(m_CurrentAttackData.ProjectilePrefab) as GameObject;
            projectile.transform.position = ProjectilePivot.position;
            
            projectile.GetComponent<Projectile>().Shoot(m_CurrentAttackData, m_targetCharacter, this);
        }
    }

    #region MOVE_CONTROL
    /// <summary>
    /// Reapplies BuffedSpeed, so calling it after a buff change updates movement speed.
    /// </summary>
    public virtual void SetSpeed()
    {
        if (m_canMove && _moveAlongPath != null)
        {
            _moveAlongPath.Speed = BuffedSpeed;
            _moveAlongPath.enabled = true;
        }
    }

    public virtual void StopMove()
    {
        if (m_canMove && _moveAlongPath != null)
        {
            _moveAlongPath.enabled = false;
            _moveAlongPath.Speed = 0;
        }
    }
    #endregion MOVECONTROL

    #region SPAWN_CONTROL

    /// <summary>
    /// Only a Boss with a spawner spawns the next group, then sets the basic attack's cooldown to
    /// the current phase's time between actions.
    /// </summary>
    public virtual void SpawnMinions()
    {
        if (BossSpawnController == null)
        {
            return;
        }

        Boss targetBoss = this as Boss;
        if (targetBoss == null)
        {
            return;
        }

        BossSpawnController.SpawnNextGroup();
        AttackBasic.Cooldown = targetBoss.CurrentPhase.TimeBetweenActions;
    }
    #endregion SPAWN_CONTROL

    #region CHARACTER_LOGIC_HELPERS

    /// <summary>
    /// True only after entering the death state and once the death animation has stopped, so
    /// callers can wait for the animation before removing the body.
    /// </summary>
    public bool IsDead()
    {
        return _fsm.CurrentState == _stateDeath && !AnimationController.IsPlaying(CharacterAnimation.CharacterAnimationState.DEATH);
    }

    /// <summary>
    /// Example: level 2 reads level-up entry 1; level 0 reads the initial stats.
    /// </summary>
    public float GetMaxHealth()
    {
        if( m_level > 0 )
        {
            return Stats.m_LevelUpStats[m_level-1].Health;
        }

        return Stats.m_InitialStats.Health;
    }

    /// <summary>
    /// Returns null if the current state is not a CharacterState.
    /// </summary>
    public CharacterState GetCurrentState()
    {
        return _fsm.CurrentState as CharacterState;
    }

    public void ForceIdleState()
    {
        _fsm.SetNextState(StateIdle);
        _fsm.ChangeState();
    }

    /// <summary>
    /// Zeroing health first makes IsValidTarget reject this character even before the death state
    /// is checked.
    /// </summary>
    public void ForceDeath()
    {
        m_currentStats.Health = 0; //We check for the Character.StateDeath down the line.
        _fsm.SetNextState(StateDeath);
        _fsm.ChangeState();
    }

    #endregion CHARACTER_LOGIC_HELPERS


    /// <summary>
    /// Example: with a duration of 2, the timer grows each update and the buff ends on the first
    /// update after it reaches 2, turning off slow or invincible feedback.
    /// </summary>
    protected void CheckBuffTime()
    {
        if (!_isBuffed)
        {
            return;
        }
 
        if(_buffTime < _buffEffectDuration)
        {
            _buffTime += Time.deltaTime;
        }

        else
        {
            _isBuffed = false;
            if ( CurrentBuffEffect == AttackData.Effect.SLOW && this.Feedback)
            {
                this.Feedback.PF("disable_slow");
            }

            if (CurrentBuffEffect == AttackData.Effect.INVINCIBLE && this.Feedback)
            {
                this.Feedback.PF("disable_invincible");
            }
            CurrentBuffEffect = AttackData.Effect.NONE;
        }  
    }

    /// <summary>
    /// Requires an object named "SpawnController" carrying a Spawner; it does nothing for attacks
    /// whose effect is not SUMMON.
    /// </summary>
    public void AttackSummon(AttackData p_currentAttackData)
    {

        if (p_currentAttackData.AttackEffect == AttackData.Effect.SUMMON)
        {
            Spawner spawner = GameObject.Find("SpawnController").GetComponent<Spawner>();
            int qtde =  p_currentAttackData.SummonQuantity;
            // A new list replaces any minions still pending from an earlier summon.
            _summonedMinions = new List<Character>();

            for (int i = 0; i < qtde; i++)
            {
                if (p_currentAttackData.SummonPrefab != null)
                {
                    Vector3 summonPivotPosition = SummonPivot != null ? SummonPivot.position : transform.position;
                    if (SummonPivot != null)
                    {
                        // Minion 0 and any beyond the third use the pivot unchanged; minions 1 and
                        // 2 shift 0.2 back on x and 0.2 to either side on z.
                        switch (i)
                        {
                            case 1:
                                summonPivotPosition.x -= 0.2f;
                                summonPivotPosition.z -= 0.2f;
                                break;
                            case 2:
                                summonPivotPosition.x -= 0.2f;
                                summonPivotPosition.z += 0.2f;
                                break;
                        }  
                    }
                    else
                    {
                        summonPivotPosition = transform.position;
                    }

                    // Passes a value growing with the index: 0, 0.8, 1.6 for the first three
                    // minions.
                    Character minion = spawner.SpawnMinion(p_currentAttackData.SummonPrefab, transform.position, summonPivotPosition, i * .8f, true);

                    if (minion.Feedback != null)
                    {
                        minion.Feedback.PF("summon");
                    }

                    if (m_summonFeedback != null)
                    {
                        GameObject summon = Instantiate(m_summonFeedback) as GameObject;
                        LineRendererTween lineRendererTween = summon.GetComponent<LineRendererTween>();
                        lineRendererTween.StartPosition = transform.position;
                        lineRendererTween.EndPosition = minion.transform.position;

                        lineRendererTween.Duration = p_currentAttackData.SummonDelay;
                    }

                    AlphaAnimation alphaAnim = minion.GetComponent<AlphaAnimation>();
                    if (alphaAnim)
                    {
                        alphaAnim.Delay = LifeTime * 0.75f;
                    }

                    // Kept hidden until EnableSummonedMinions reactivates it.
                    minion.gameObject.SetActive(false);
                    _summonedMinions.Add(minion);
                }
            }

            //Invoke here and not in the CharacterStateAttack, because sometimes the attack animation will be long than the delay to spawn, so
            //The animation of attack would be cropped.
            Invoke("FeedbackSummonedMinions", p_currentAttackData.SummonDelay);
        }
    }

    /// <summary>
    /// Each camera-shake helper plays a shake of its own strength on the camera's dispatcher and
    /// does nothing when the camera has none.
    /// </summary>
    private void FeedbackCameraShakeHigh()
    {
        GameObject targetCamera = GameController.Instance.CameraController.gameObject;
        FeedbackDispatcher fDispatcher = targetCamera.GetComponent<FeedbackDispatcher>();
        if (fDispatcher != null)
        {
            fDispatcher.PF("camera_shake_high");
        }
    }

    private void FeedbackCameraShakeMedium()
    {
        GameObject targetCamera = GameController.Instance.CameraController.gameObject;
        FeedbackDispatcher fDispatcher = targetCamera.GetComponent<FeedbackDispatcher>();
        if (fDispatcher != null)
        {
            fDispatcher.PF("camera_shake_medium");
        }
    }

    private void FeedbackCameraShakeLow()
    {
        GameObject targetCamera = GameController.Instance.CameraController.gameObject;
        FeedbackDispatcher fDispatcher = targetCamera.GetComponent<FeedbackDispatcher>();
        if (fDispatcher != null)
        {
            fDispatcher.PF("camera_shake_low");
        }
    }

    /// <summary>
    /// Plays spawn feedback on the hidden minions, then reveals them half a second later.
    /// </summary>
    public void FeedbackSummonedMinions()
    {
        //Feedback before appearing.
        foreach (Character c in _summonedMinions)
        {
            if (c.Feedback)
            {
                c.Feedback.PF("spawn");
            }
        }


        Invoke("EnableSummonedMinions", .5f);
    }

    /// <summary>
    /// Activates each minion, forces it back to idle, then empties the list, which sets
    /// EndAttackSummon to true.
    /// </summary>
    public void EnableSummonedMinions()
    {
        foreach (Character c in _summonedMinions)
        {
            c.gameObject.SetActive(true);
            c.ForceIdleState();
        }
        _summonedMinions.Clear();
    }

    /// <summary>
    /// Only minions with a path mover keep walk or idle animations in step with their movement
    /// speed.
    /// </summary>
    public void CheckMinionIdleAnimation()
    {
        if (SelfCharacterType != CharacterType.Minion)
        {
            return;
        }

        if (_moveAlongPath != null)
        {
            if (Mathf.Abs(_moveAlongPath.Speed) > 0.1f && ! _animationController.IsPlaying(CharacterAnimation.CharacterAnimationState.WALK))
            {
                _animationController.PlayAnimation(CharacterAnimation.CharacterAnimationState.WALK);
            }
            if (_moveAlongPath.Speed == 0 && _fsm.CurrentState == _stateIdle && !_animationController.IsPlaying(CharacterAnimation.CharacterAnimationState.IDLE))
            {
                _animationController.PlayAnimation(CharacterAnimation.CharacterAnimationState.IDLE);
            }
        }
    }

    #region CHEAT

    /// <summary>
    /// Editor context-menu toggles for the hero base hot dog rule.
    /// </summary>
    [ContextMenu("Enable Base Ignore Hotdog")]
    public void EnableBaseHeroIgnoreHotdog()
    {
        Debug.Log("ENABLE BASE IGNORING HOTDOG");
        _baseHeroIgnoreHotdog = true;
    }
    
    [ContextMenu("Disable Base Ignore Hotdog")]
    public void DisableBaseHeroIgnoreHotdog()
    {
        Debug.Log("DISABLE BASE IGNORING HOTDOG");
        _baseHeroIgnoreHotdog = false;
    }

    #endregion CHEAT


    /// <summary>
    /// Called by name through the tutorial event; it leaves allied characters at 10% of their
    /// current health, for example 200 becomes 20.
    /// </summary>
    public void DamageCharacterForTutorial()
    {
        if(IsEnemy) {return;}

        CurrentStats.Health *= 0.1f;
    }
}
