using UnityEngine;
using System.Collections.Generic;

public class Hero : Character
{
		
	public FakeHeroStats FakeStats;
	public AttackData SpecialAttack1;												//the first special ability
	public AttackData SpecialAttack2;												//the second special ability
	public AttackData ReturnToBaseAbility;											//the return base ability
	private float m_specialAttack1Cooldown;											//it's on cooldown
	private float m_specialAttack2Cooldown;											//it's on cooldown

	protected HeroStateMove _stateMove;												//move when player clicks the ground
	protected HeroStateRestore _stateRestore;										//restore health state applied with appropriate asset
	private InputController _inputController;										//instance of the input controller
	private NavMeshAgent _navMeshAgent;												//the hero's navmesh agent
	
	private bool m_blockingInput;													//when using a skill
	private bool m_forceAttack;														//when specific attack requeste/hit rest to false when click ground
	protected bool m_IsTowerClick;													//if the player clicked a tower
	public bool m_isActive = true;													//is currently being controlled

	//Getters & Setters
	public float SpecialAttack1CooldownPercent { get { return Mathf.Clamp (m_specialAttack1Cooldown / SpecialAttack1.Cooldown, 0f, 1f); } }
	/// <summary>
	/// Like the line above, the remaining cooldown as a 0..1 fraction. For example, 3 s left of a 6
	/// s cooldown gives 0.5, and the initial -1 or any small overshoot below zero clamps to 0.
	/// </summary>
	public float SpecialAttack2CooldownPercent { get { return Mathf.Clamp (m_specialAttack2Cooldown / SpecialAttack2.Cooldown, 0f, 1f); } }
	
	public bool IsActive					{ get { return m_isActive; } 				set { m_isActive = value; } }
	public bool BlockingInput				{ get { return m_blockingInput; } 			set { m_blockingInput = value; } }
	public bool ForceAttack					{ get { return m_forceAttack; } 			set { m_forceAttack = value; } }			
	public HeroStateMove StateMove			{ get { return _stateMove; } }
	public HeroStateRestore StateRestore	{ get { return _stateRestore; } }
	public NavMeshAgent CurrentNavMeshAgent	{ get { return _navMeshAgent; } }
	/// <summary>
	/// Assign through this property rather than m_targetCharacter so the old target gets
	/// "target_default" and the new one "target_selection". A null on either side skips that side.
	/// </summary>
	public Character TargetCharacter {
		get { return m_targetCharacter; } 
		set {			
			if (m_targetCharacter != null && m_targetCharacter.Feedback != null) {
				m_targetCharacter.Feedback.PF("target_default");
			} 
			m_targetCharacter = value;
			if (m_targetCharacter != null && m_targetCharacter.Feedback != null) {
				m_targetCharacter.Feedback.PF("target_selection");
			}
		}
	}
		
	public override void Init()
	{
		base.Init ();
		
		//set cooldown the first time
		m_specialAttack1Cooldown = -1;
		// Both start below zero so the cooldown percents read 0; UpdateSpecialCooldowns only
		// counts down values at or above zero.
		m_specialAttack2Cooldown = -1;
		
		m_forceAttack = false;
		m_blockingInput = false;
		
		//setup the inoput controller
		_inputController = GameObject.Find("InputController").GetComponent<InputController> ();
		// Every hero subscribes to all input events, and each handler returns early unless
		// m_isActive is set, so only the active hero reacts.
		if(_inputController != null)
		{
			_inputController.Attack1 += HandleAttack1;
			_inputController.Attack2 += HandleAttack2;						
			_inputController.AbilityReturn += HandleReturn;
			_inputController.ActionMove += HandleMove;
			_inputController.ActionTower += HandleTowerSelection;
			_inputController.ActionEnemy += HandleEnemySelection;
			_inputController.ActionBase += HandleBaseSelection;
		}
		
		//setup the navmesh agent
		_navMeshAgent = GetComponent<NavMeshAgent> ();			
        // Names the private EventSomethingKilled handler by string; keep the two in step when
        // renaming.
        GameEventController.RegisterForEvent(gameObject, GameEventType.All, "EventSomethingKilled");
				
		//start fsm		
		ForceIdleState();
	}
	
		
	protected override void StartFsm()
	{		
		// Hero versions replace the base idle, attack and death states, and move and restore are
		// added; idle is the starting state.
		_stateIdle = new HeroStateIdle();		
		_stateAttack = new HeroStateAttack();	
		_stateMove = new HeroStateMove();
		_stateDeath = new HeroStateDeath();
		_stateRestore = new HeroStateRestore();		
		Fsm<Character>.StateBase[] fsmStates = new Fsm<Character>.StateBase[] { StateIdle, 
			StateAttack, StateMove, StateDeath, StateRestore};
		_fsm = new Fsm<Character>(this, fsmStates, StateIdle);				
	}
	
	public override void Update ()
	{
		// Space adds 5 XP only while IDKFA is set and this hero is the active one.
		if (Input.GetKeyDown(KeyCode.Space) && GameController.Instance.IDKFA && m_isActive){
			CurrentStats.Xp += 5;
		}
		
		//process fsm
		base.Update ();

		//check for level up
		CheckLevelUp ();		
		UpdateSpecialCooldowns ();
	}

	public void UpdateSpecialCooldowns()
	{
		// Counts down only while non-negative, so a finished cooldown stops just below zero (0.01
		// - 0.016 = -0.006) and stays there until the ability is used again.
		if(m_specialAttack1Cooldown >= 0)
			m_specialAttack1Cooldown -= Time.deltaTime;
		
		if(m_specialAttack2Cooldown >= 0)
			m_specialAttack2Cooldown -= Time.deltaTime;
	}
			
	#region Input controllers
	
	public void HandleAttack1()
	{
		// Input is ignored while inactive, dead or mid-skill, and also until EndAttackSummon is
		// set.
		if(!m_isActive || _fsm.CurrentState == _stateDeath || m_blockingInput)
			return;
		
		if (!EndAttackSummon)
			return;
		
		CurrentAttackData = SpecialAttack1;
		
		//start the cooldown
		m_specialAttack1Cooldown = SpecialAttack1.Cooldown;
		
		//the hero will try to attack since there no cooldown resetted
		if(_fsm.CurrentState != StateAttack)
		{
			// Not attacking: enter the attack state now with the special's data.
			_fsm.SetNextState(StateAttack);
			_fsm.ChangeState();
		}
		else
		{
			// Already attacking: drop to idle and queue attack again, so the attack state is
			// re-entered with the special instead of carrying on the current attack.
			_fsm.SetNextState(StateIdle);
			_fsm.ChangeState();
			
			// Reassigned after the idle change so the queued attack still uses this ability.
			CurrentAttackData = SpecialAttack1;
			_fsm.SetNextState(StateAttack);
		}
		
		// Blocks every handler, moves included, until cleared through BlockingInput or by
		// EnableHeroOnReturn.
		m_blockingInput = true;
	}
	
	public void HandleAttack2()
	{
		// Mirrors HandleAttack1 for the second ability; keep the two in step.
		if(!m_isActive || _fsm.CurrentState == _stateDeath || m_blockingInput)
			return;
		
		if (!EndAttackSummon)
			return;
		
		CurrentAttackData = SpecialAttack2;
		
		//start the cooldown
		m_specialAttack2Cooldown = SpecialAttack2.Cooldown;
		
		//the hero will try to attack since there no cooldown resetted
		if(_fsm.CurrentState != StateAttack)
		{
			_fsm.SetNextState(StateAttack);
			_fsm.ChangeState();
		}
		else
		{
			_fsm.SetNextState(StateIdle);
			_fsm.ChangeState();
		
			CurrentAttackData = SpecialAttack2;
			_fsm.SetNextState(StateAttack);
		}				
		
		m_blockingInput = true;
	}	
	
	public void HandleTowerSelection(Transform p_tower)
	{
		if(!m_isActive || _fsm.CurrentState == _stateDeath || p_tower == null || m_blockingInput)
			return;
		
		// The clicked collider may sit on a child of the tower or on the tower itself; the parent
		// is checked first.
		var tower = p_tower.transform.parent.GetComponent<Tower>() ?? p_tower.transform.GetComponent<Tower>();
		if(tower == null)
			return;
		
		//we select only the enemy tower
		if(!tower.m_isEnemy)
			return;
		
		if(!IsValidTarget(tower, false))
			return;
		
		//if we select the same, try again
		if(tower != m_targetCharacter)
		{
			TargetCharacter = tower;
			tower.Feedback.PF("tower_selected");
			
			if(_fsm.CurrentState != StateAttack || 
				Vector3.Distance(tower.transform.position, transform.position) > CurrentStats.Range)
					HandleAttackMove(m_targetCharacter.transform.position);
		}		
		else if(_fsm.CurrentState != StateAttack)
			HandleAttackMove(m_targetCharacter.transform.position);				
	}		
	
	public void HandleEnemySelection(Transform p_enemy)
	{
		if(!m_isActive || _fsm.CurrentState == _stateDeath || p_enemy == null || m_blockingInput)
			return;
		
		var enemy = p_enemy.transform.parent.GetComponent<Character>() ?? p_enemy.transform.GetComponent<Character>();		
		if(enemy == null)
			return;
		
		//we select only the enemy
		if(!enemy.m_isEnemy)
			return;
		
		if(!IsValidTarget(enemy, false))
			return;
		
		//if we select the same, try again
		if(enemy != m_targetCharacter)
		{
			TargetCharacter = enemy;						
			if(_fsm.CurrentState != StateAttack || 
				Vector3.Distance(enemy.transform.position, transform.position) > CurrentStats.Range)
					HandleAttackMove(m_targetCharacter.transform.position);
		}		
		else if(_fsm.CurrentState != StateAttack)
			HandleAttackMove(m_targetCharacter.transform.position);
	}		
	
	public void HandleBaseSelection(Transform p_base)
	{
		if(!m_isActive || _fsm.CurrentState == _stateDeath || p_base == null || m_blockingInput)
			return;
		
		//the colider is on a 3rd child level ( BaseTower - Tower - Arrow )
		var tower = p_base.transform.parent.parent.GetComponent<Character>() 
					?? p_base.transform.parent.GetComponent<Character>() 
					?? p_base.transform.GetComponent<Character>();
		if(tower == null)
			return;
		
		//we select only the enemy tower
		if(!tower.m_isEnemy)
			return;
		
		if(!IsValidTarget(tower, false))
			return;
		
		// While the wall is up the base can't be attacked; the click becomes a plain move to it,
		// which also clears the target and force attack.
		if (GameController.Instance.WallIsUp) {			
			HandleMove(tower.transform.position);
			return;
		}
		
		//if we select the same, try again
		if(tower != m_targetCharacter)
		{
			TargetCharacter = tower;
			if(tower.Feedback != null)
				tower.Feedback.PF("base_selected");
			
			if(_fsm.CurrentState != StateAttack || 
				Vector3.Distance(tower.transform.position, transform.position) > CurrentStats.Range)
					HandleAttackMove(m_targetCharacter.transform.position);
		}
		else if(_fsm.CurrentState != StateAttack)
			HandleAttackMove(m_targetCharacter.transform.position);		
	}		
	
	//handle directed attack	
	private void HandleAttackMove(Vector3 p_movePosition)
	{
		if(!m_isActive || _fsm.CurrentState == _stateDeath || m_blockingInput)
			return;
		
		// Makes UpdateAttackTarget keep this target while it has health instead of retargeting
		// automatically.
		m_forceAttack = true;
		// Already moving: only the destination changes. Otherwise the move state is entered.
		if(StateMove.IsMoving)			
			StateMove.SetDestination(p_movePosition);				
		else
		{						
			StateMove.SetDestination(p_movePosition);
			_fsm.SetNextState(StateMove);
			_fsm.ChangeState();
		}								
	}
	
	public void HandleMove(Vector3 p_movePosition)
	{
		if(!m_isActive || _fsm.CurrentState == _stateDeath || m_blockingInput)
			return;
		
		m_forceAttack = false;
		TargetCharacter = null;
		
		if(StateMove.IsMoving)			
			StateMove.SetDestination(p_movePosition);		
		else
		{
			StateMove.SetDestination(p_movePosition);
			_fsm.SetNextState(StateMove);
			_fsm.ChangeState();
		}
		
		if (GameController.Instance.IsTutorialLevel)
			GameEventController.FireEvent(GameEventType.Move);
	}	
	
	public void HandleReturn()
	{
		// Unlike the specials it doesn't check EndAttackSummon or start a cooldown here. The
		// return cooldown is reset in ReturnToBase.
		if(!m_isActive || _fsm.CurrentState == _stateDeath || m_blockingInput)
			return;
		
		CurrentAttackData = ReturnToBaseAbility;
		m_forceAttack = false;
		TargetCharacter = null;
		
		//the hero will try to attack since there no cooldown resetted
		if(_fsm.CurrentState != StateAttack)
		{
			_fsm.SetNextState(StateAttack);
			_fsm.ChangeState();
		}
		else
		{
			_fsm.SetNextState(StateIdle);
			_fsm.ChangeState();
			
			CurrentAttackData = ReturnToBaseAbility;
			_fsm.SetNextState(StateAttack);
		}		
		
		m_blockingInput = true;
	}	
	#endregion
	
	#region Attack handling	
	
	public float GetInvalidAttackAngle()
	{
		if(m_targetCharacter == null)
			return 0;
		
		float invalidAngle = 0;
		// 20 for tower and base targets, 0 for minions, other types or no target.
		switch(m_targetCharacter.SelfCharacterType)
		{
		case CharacterType.Tower:									
            if (CurrentStats.Range < 1.6f)
				invalidAngle = 20f;
			else
				invalidAngle = 20f;
						
			break;
		case CharacterType.Base:				
            if (CurrentStats.Range < 1.6f)
				invalidAngle = 20f;
			else
				invalidAngle = 20f;
						
			break;
		case CharacterType.Minion:				
            if (CurrentStats.Range < 1.6f)
				invalidAngle = 0f;
			else
				invalidAngle = 0f;
			
			break;		
		default:				
			invalidAngle = 0f;
			break;
		}
		
		return invalidAngle;
	}
	
	public override void UpdateAttackTarget()
	{
		//if there was a direct attack, keep attacking that target
		if(m_forceAttack && TargetCharacter != null && TargetCharacter.CurrentStats.Health > 0)
			return;
		
		//invalid target, nulls target and find a new one
		if(m_targetCharacter == null || !IsValidTarget(m_targetCharacter) )
		{			
			TargetCharacter = GetAttackTarget();
		}
		//check if someone else is aggroing to us
		else if(!m_forceAttack && m_targetCharacter.TargetCharacter != this)
		{
			//I can attack the target but someone else is attacked so on auto-attack 
			//get the target attacked by someone else			
			//likewise if by some change someone else will choose the same target overriding this				
			var t = GetAttackTarget();		
			if(t != null && t.TargetCharacter == this)
				TargetCharacter = t;			
		}
	}
	
	protected override Character GetAttackTarget()
	{						
		Character target = null;
		float closestDistance = float.PositiveInfinity;
		
		//if there is no priority list, we aggro every character		
		bool usePriorityList = AttackPriorityList != null && AttackPriorityList.Count > 0;
		// Priority is the type's index in AttackPriorityList, where lower means more important. It
		// starts at Count so any listed type beats it. With list [Hero, Minion, Tower], a minion
		// (1) replaces the start value 3, and a tower (2) is then skipped. Without a list every
		// candidate has priority 0.
		int currentAttackPriority = usePriorityList ? AttackPriorityList.Count : 0;
		int finalAttackPriority = currentAttackPriority;
				
		//get all the characters		
		var enemies = GameController.Instance.GetAllCharacters();
		
		//remove friendlies and distanced and append our range
		foreach(var potentialTarget in enemies)
		{
			//invalid target, not in our range, not on the level we progress
			if(!IsValidTarget(potentialTarget))
			{			
				_charactersInRange.Remove(potentialTarget);
				_ignoredCharactersInRange.Remove(potentialTarget);
				continue;			
			}
			else if(_charactersInRange.Contains(potentialTarget) || _ignoredCharactersInRange.Contains(potentialTarget))
			{
				continue;
			}
			else
			{				
				// Each newly valid character is rolled once against its type's engage chance, or
				// always engaged if it targets this hero. It then stays in the engaged or ignored
				// set until it becomes invalid, so the roll isn't repeated every frame.
				if(Random.value <= _engageChance[potentialTarget.SelfCharacterType] || potentialTarget.TargetCharacter == this)				
					_charactersInRange.Add(potentialTarget);					
				else
					_ignoredCharactersInRange.Add(potentialTarget);				
			}
		}			
		
		//iterate the each char in our range
		foreach(Character potentialTarget in _charactersInRange)
		{			
			//check for each char in our range instead of check in our list
			//and then see how far it is
			finalAttackPriority = usePriorityList ? AttackPriorityList.FindIndex(p => p == potentialTarget.SelfCharacterType) : 0;
			
			//invalid attack priority
			if(finalAttackPriority < 0 || finalAttackPriority > currentAttackPriority || potentialTarget == null)
			{
				continue;
			}
			else if(SelfCharacterType == CharacterType.Tower && potentialTarget.SelfCharacterName == CharacterName.EnemyHotDog)
			{
				continue;
			}
			else if(_baseHeroIgnoreHotdog && SelfCharacterName == CharacterName.BaseHero && potentialTarget.SelfCharacterName == CharacterName.EnemyHotDog)
			{
				continue;
			}

			float distance = Vector3.Distance(potentialTarget.transform.position, transform.position);
			
			// For bases, distance is measured to the closest point on the first child collider's
			// bounds, so a large base counts as near when its edge is.
			if(potentialTarget.SelfCharacterType == CharacterType.Base)
			{
				Collider[] colliders = potentialTarget.GetComponentsInChildren<Collider>();
				if (colliders != null)
				{
					var closestPoint = colliders[0].ClosestPointOnBounds(transform.position);
					distance = Vector3.Distance(closestPoint, transform.position);
				}
			}
			
			//if we found a more 'important' type of target
			if(finalAttackPriority < currentAttackPriority)
			{
				currentAttackPriority = finalAttackPriority;
				
				target = potentialTarget;
				closestDistance = Vector3.Distance(potentialTarget.transform.position, transform.position);
				if(potentialTarget.SelfCharacterType == CharacterType.Base)
				{
					Collider[] colliders = potentialTarget.GetComponentsInChildren<Collider>();
					if (colliders != null)
					{
						var closestPoint = colliders[0].ClosestPointOnBounds(transform.position);
						closestDistance = Vector3.Distance(closestPoint, transform.position);
					}
				}
			}
			else if(target == null) //there is no target, the first found will be the first
			{
				currentAttackPriority = finalAttackPriority;
				
				target = potentialTarget;
				closestDistance = distance;
				continue;
			}
			else if(potentialTarget.TargetCharacter == this) 
			{
				if(target.TargetCharacter != this)
				{
					currentAttackPriority = finalAttackPriority;
					
					target = potentialTarget;
					closestDistance = distance;
				}
			}
			else if(target.TargetCharacter != this && distance < closestDistance) //found someone closer
			{
				currentAttackPriority = finalAttackPriority;
				
				target = potentialTarget;
				closestDistance = distance;				
			}
		}
		
		return target;
	}
		
	
	#endregion
	
	#region Return to base
	
	public void ReturnToBase()
	{
		//emergency on end game/level
		if (GameController.Instance.CurrentState != GameController.States.Play)
        	return;
		
		//if we're dead
		if(IsDead())
			return;
		
		//disable the viz		
		IsActive = false;		
		// Stays disabled while MoveHeroToSpawn sets the position directly, and is enabled again
		// there.
		CurrentNavMeshAgent.enabled = false;
		
		//sprite anim disable
		exSprite exSprite = GetComponentInChildren<exSprite>();
		if(exSprite) exSprite.enabled = false;
		
		// Only the first RangeController and LifeBar are toggled; includeInactive finds them while
		// hidden.
		var rc = GetComponentsInChildren<RangeController>(true);
		if(rc.Length > 0 && rc[0] != null)
			rc[0].gameObject.SetActive(false);
		
		//hide the life bar
		var lifeBars = GetComponentsInChildren<LifeBar>(true);		
		if(lifeBars.Length > 0 && lifeBars[0] != null)
			lifeBars[0].gameObject.SetActive(false);
		
		//reset the cooldown
		float cooldown = GameController.Instance.ReturnToBaseDuration;
		// With a 5 s duration: moved at 2 s, particles at 4 s, control back at 5 s. The methods
		// are named by string, so renaming breaks these calls.
		Invoke("MoveHeroToSpawn", 0.4f * cooldown);
		Invoke("PlayReturnParticles", 0.8f * cooldown);		
		Invoke("EnableHeroOnReturn", cooldown);
		GameController.Instance.ResetReturnCooldown();
    }			
	
	private void MoveHeroToSpawn()
	{
		transform.position = GameController.Instance.HeroSpawnPoint.position;
		CurrentNavMeshAgent.enabled = true;
	}
	
	private void PlayReturnParticles()
	{
		if(Feedback != null)
			Feedback.PF("teleport_end");
	}
	
	private void EnableHeroOnReturn()
	{		
		// Clears the block set by HandleReturn.
		m_blockingInput = false;		
		IsActive = true;

		//sprite anim enable
		exSprite exSprite = GetComponentInChildren<exSprite>();
		if(exSprite) exSprite.enabled = true;
		
		var rc = GetComponentsInChildren<RangeController>(true);
		if(rc.Length > 0 && rc[0] != null)
			rc[0].gameObject.SetActive(true);
		
		//show the life bar		
		var lifeBars = GetComponentsInChildren<LifeBar>(true);		
		if(lifeBars.Length > 0 && lifeBars[0] != null)
			lifeBars[0].gameObject.SetActive(true);
	}
	
	//usually called on level start
	public void SpawnHero()
	{
		var baseCharacter = GameController.Instance.HeroBase;
		transform.position = baseCharacter.transform.position;
	}
	#endregion
	
	#region XP and Level
	
	//level up magic
    public void CheckLevelUp()
    {
		// Nothing happens below level 0 or past the end of the level table.
		if (CurrentLevel < 0 || CurrentLevel >= Stats.m_LevelUpStats.Length)
			return;
		
        if (CurrentStats.Xp >= GetRequiredXpByLevel (CurrentLevel)) 
		{
            // Surplus XP is discarded: 120 XP against a 100 threshold leaves 100.
            CurrentStats.Xp = GetRequiredXpByLevel(CurrentLevel);
            LevelUp();            
        }
    }
	
    public void LevelUp()
    {
		// Entry CurrentLevel holds the stats for the next level. Health is set to the table value,
		// not added to. The event fires even when the table is exhausted.
		if (CurrentLevel <= Stats.m_LevelUpStats.Length - 1) 
		{
			CurrentStats.Health = Stats.m_LevelUpStats [CurrentLevel].Health;			
			CurrentStats.Defense = Stats.m_LevelUpStats [CurrentLevel].Defense;
			CurrentStats.Speed = Stats.m_LevelUpStats [CurrentLevel].Speed;			
			CurrentStats.AttackSpeed = Stats.m_LevelUpStats [CurrentLevel].AttackSpeed;
			CurrentStats.Range = Stats.m_LevelUpStats [CurrentLevel].Range;
                        
			CurrentLevel++;
        }
		
		GameEventController.FireEvent(GameEventType.LevelUp, CurrentLevel, this);
		
		var fbd = GetComponent<FeedbackDispatcher>();
		if(fbd != null)
			fbd.PF("level_up");
    }
	
	//sets the state to restore
	public void SetRestoreState(int p_restore)
	{
		// Only queues the state; ChangeState isn't called here.
		StateRestore.RegenPerSecond = p_restore;
		_fsm.SetNextState(StateRestore);		
	}
	
	//interupts the current action
	public void InterruptState()
	{
		_fsm.SetNextState(StateIdle);
	}
	
	public int GetRequiredXpByLevel (int p_level)
	{
		// -1 for negative levels; past the table end, the last threshold is repeated.
		if (p_level < 0)
			return -1;
				
		if (p_level < m_stats.m_LevelUpStats.Length)
			return Stats.m_LevelUpStats[p_level].Xp;
		
		if (p_level >= m_stats.m_LevelUpStats.Length)
			return Stats.m_LevelUpStats[Stats.m_LevelUpStats.Length - 1].Xp;

		return -1;		
    }	
	
    public float GetXpPercentToNextLevel()
    {
		float percent = 0;
		
		if(CurrentLevel >= MaxLevel)
		{			 
			percent = 1; //max XP
		}
		else if(CurrentLevel > 0)
		{
			// Thresholds are cumulative: thresholds 100 and 250 with 175 XP at level 1 give (175 -
			// 100) / 150 = 0.5.
			float lvlPrev = GetRequiredXpByLevel(CurrentLevel - 1);
	        float lvlNext = GetRequiredXpByLevel(CurrentLevel);
		
			float current = (CurrentStats.Xp - lvlPrev) / (lvlNext - lvlPrev);
			percent = Mathf.Min(current, 1);			
		}
		else if(CurrentLevel <= 0)
		{
	        float lvlNext = GetRequiredXpByLevel(CurrentLevel);
			float current = (CurrentStats.Xp) / (lvlNext);
			percent = Mathf.Min(current, 1);
		}
        
        return percent;        
    }
	
	#endregion
	
    private void EventSomethingKilled(object[] p_params)
    {
        // Expects [0] the event type and [1] the killed character.
        if (p_params == null || p_params.Length < 2 || !(p_params[0] is GameEventType))
            return;

		// Both heroes are registered, so only the active one collects XP.
		if (this != GameController.Instance.ActiveHero)
			return;
		
        GameEventType eventType = (GameEventType)p_params[0];
        Character characterKilled = p_params[1] as Character;
        if (characterKilled == null || !characterKilled.IsEnemy)
            return;

        switch (eventType)
        {
            // Only minion kills and tower destructions grant RewardXp; other event types are
            // ignored.
            case GameEventType.MinionKilled:
            case GameEventType.TowerDestroyed:
                CurrentStats.Xp += characterKilled.CurrentStats.RewardXp;
                break;
        }
    }
}
