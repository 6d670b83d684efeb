/*
 * A tower is a Character with two interchangeable visuals, one for the enemy side and one for the
 * hero side. SetTowerConfig activates the root that matches m_isEnemy and points the sprite,
 * animation and projectile pivot references at it. Its state machine starts in the activate state.
 * OnHit drives it into the death state at zero health, and PlayerBuilt flips it to the hero side
 * and re-enters activation. Each frame the cannon pivot is aimed at the current target.
 * GetAttackTarget chooses that target by priority list first, then by whether the candidate
 * targets this tower, then by distance.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tower : Character 
{
		/// <summary>
		/// Scene references for one side's visuals. Init, PlayerBuilt and SetTowerConfig choose
		/// between TowerEnemy and TowerHero using m_isEnemy.
		/// </summary>
		[System.Serializable]
		public class TowerConfig
		{
				public GameObject TowerRoot;
				public exSpriteAnimation SpriteAnimationElement;
				public exSprite SpriteElement;
				public Transform TowerBody;
				public Transform TowerCannon;
				public Transform ProjectilePivot;
				public Transform CannonPivot;//used for rotation towards target
		}

		public enum TowerStatus{
				NONE,
				EMPTY,
				DESTROYED,
				RESTORING,
				PLAYER,
				ENEMY
		}

		private bool m_wasDestroyed;
		public Tower.TowerStatus _ownerStatus;
		protected TowerStateActivate _stateActivate;
		protected TowerStateBuilding _stateBuilding;
		protected TowerStateSelection _stateSelection;

		public CharacterAnimation[] _animationsElement;
		private exSprite _spriteElement;
		private exSpriteAnimation _spriteAnimationElement;
		public TowerConfig TowerEnemy;
		public TowerConfig TowerHero;

		public float m_RestoreTime = 5f;
		public float m_TurnEnemyTime = 5f;

		public bool WasDestroyed{
				get { return m_wasDestroyed; }	
		}
		public TowerStateActivate StateActivate{
				get { return _stateActivate; }	
		}
		public TowerStateBuilding StateBuilding{
				get { return _stateBuilding; }	
		}
		public TowerStateSelection StateSelection{
				get { return _stateSelection; }	
		}

		public override void Init ()
		{
				base.Init ();
				m_wasDestroyed = false;
				SetTowerConfig();
		}

		protected override void StartFsm ()
		{
				_stateActivate 		= new TowerStateActivate ();
				_stateIdle 				= new TowerStateIdle ();
				_stateAttack 			= new TowerStateAttack ();
				_stateDeath 			= new TowerStateDestroyed ();
				_stateBuilding 		= new TowerStateBuilding ();
				_stateSelection 	= new TowerStateSelection ();

				// The state array lists every state the machine can enter. StateActivate is both
				// in the list and passed as the initial state.
				Fsm<Character>.StateBase[] states = new Fsm<Character>.StateBase[] { StateActivate, StateIdle, StateAttack, StateDeath, StateBuilding, StateSelection };
				_fsm = new Fsm<Character>( this, states, StateActivate );
		}

		// Update is called once per frame
		public override void Update ()
		{

				base.Update ();
				RotateCannonTowardsTarget();
		}

		private void RotateCannonTowardsTarget() {
				// Each side's pivot is optional. A tower whose active config has no CannonPivot
				// never rotates its cannon.
				if (m_isEnemy && TowerEnemy.CannonPivot == null) {
						return;
				}

				if (!m_isEnemy && TowerHero.CannonPivot == null) {
						return;
				}

				if (m_targetCharacter == null) {
						// Reset to original rotation
						if (m_isEnemy) {
								TowerEnemy.CannonPivot.localRotation = Quaternion.identity;
						} else {
								TowerHero.CannonPivot.localRotation = Quaternion.identity;
						}
						return;
				}

				var direction = 1f;

				if(m_targetCharacter.transform.position.x < transform.position.x)
				{
						direction = -1f;
				}

				// Vector3.Angle returns 0 to 180 degrees, measured between the facing axis,
				// flipped when the target is to the left, and the vector from target to tower.
				var fromTarget = transform.position - m_targetCharacter.transform.position;

				var targetAngle = Vector3.Angle(direction * transform.right, fromTarget);
				
				

				// These two clamps keep the angle out of the band between 20 and 110 degrees, so
				// the result is always 0 to 20 or 110 to 180. Example: tower at the origin facing
				// +x, target at (1,0,5). fromTarget is (-1,0,-5), the angle is about 101, it is
				// clamped to 110, and because the target's z is larger it becomes -110.
				if (targetAngle < 110 && targetAngle > 90) {
						targetAngle = 110;
				}

				if (targetAngle > 20 && targetAngle <= 90) {
						targetAngle = 20;
				}
				

				// Vector3.Angle has no sign, so the side is taken from z: targets with greater z
				// rotate the pivot the other way around its local z axis.
				if(m_targetCharacter.transform.position.z > transform.position.z)
				{
						targetAngle = -targetAngle;
				}

				Quaternion targetRotation = Quaternion.Euler(0,0,targetAngle);

				if (m_isEnemy) {
						TowerEnemy.CannonPivot.localRotation = targetRotation;
				} else {
						TowerHero.CannonPivot.localRotation = targetRotation;
				}
		}

		public override void OnHit(AttackData p_attackData, Character p_characterAttacking)
		{
				// Hits on an already dead tower are ignored, so the death transition and flags
				// happen once.
				if(_fsm.CurrentState != StateDeath)
				{
						// Damage equal to or above the remaining health destroys the tower.
						// Example: 30 health and 30 damage leaves health at 0 and switches to the
						// death state.
						if(CurrentStats.Health - p_attackData.Damage <= 0)
						{
								CurrentStats.Health = 0;
								
								_fsm.SetNextState(StateDeath);
								_fsm.ChangeState();

								m_wasDestroyed = true;
								_ownerStatus = TowerStatus.DESTROYED;
						}
						else
						{
								Feedback.PF("self_damage");
								CurrentStats.Health -= p_attackData.Damage;
						}
				}
		}

		public void PlayElementAnimation(CharacterAnimation.CharacterAnimationState p_state){
				string animName = GetAnimationState(p_state);
				if(!string.IsNullOrEmpty(animName) && _spriteAnimationElement != null){
						// Stopping first makes the clip restart even when the same animation is
						// already playing.
						_spriteAnimationElement.Stop();
						_spriteAnimationElement.Play(animName);
				}
		}

		private string GetAnimationState( CharacterAnimation.CharacterAnimationState p_state ){
				string outputName = string.Empty;
				// The first entry whose state matches wins. An empty name is returned when none
				// match, which PlayElementAnimation treats as nothing to play.
				foreach(CharacterAnimation anim in _animationsElement)
				{
						if(anim.State == p_state)
						{
								outputName = anim.AnimationClipName;
								break;
						}
				}

				return outputName;
		}

		public override void Rotate (Vector3 p_targetPosition)
		{
				// Only the body's x scale sign flips. Abs keeps its magnitude, so calling this
				// repeatedly with the same side does not toggle it.
				Transform t = m_isEnemy ? TowerEnemy.TowerBody : TowerHero.TowerBody;
				var localScale = t.localScale;
				if (transform.position.x > p_targetPosition.x) {
						localScale.x = Mathf.Abs(localScale.x) * -1f;
						t.localScale = localScale;

				} else {
						localScale.x = Mathf.Abs(localScale.x);
						t.localScale = localScale;
						
				}
		}
		public void RotateCannon(){
		}

		public override void UpdateAttackTarget()
		{
				// Heroes are dropped as targets here, even if otherwise valid.
				if (m_targetCharacter == null || !IsValidTarget(m_targetCharacter) || m_targetCharacter.SelfCharacterType == Character.CharacterType.Hero) //if current target is invalid, remove it
				{
						m_targetCharacter = GetAttackTarget(); //get another target
				}
				else if (m_targetCharacter.TargetCharacter != this) //so! the target isn't targeting the tower... maybe another tower is in range?
				{
						Character potentialTarget = GetAttackTarget();
						
						if (potentialTarget != null && potentialTarget.TargetCharacter == this) //okay, this character is targeting the tower, update target reference!
								m_targetCharacter = potentialTarget;
				}
		}

		protected override Character GetAttackTarget()
		{
				Character target = null;
				float distance = float.PositiveInfinity;
				
				bool usePriority = AttackPriorityList != null && AttackPriorityList.Count > 0;
				
				int highestPriority = (usePriority ? AttackPriorityList.Count : 0);
				
				int currentPriority = highestPriority;
				
				Character[] allCharacters = GameController.Instance.GetAllCharacters();
				
				// The first pass sorts every valid character into the engaged or ignored set. The
				// random roll against _engageChance for the character's type is made once per
				// character, so that decision holds until it becomes invalid and is removed.
				// Characters already targeting this tower are always engaged.
				foreach (var t in allCharacters) {
						
						if (!IsValidTarget (t)) {
								
								_charactersInRange.Remove (t);
								_ignoredCharactersInRange.Remove (t);
								
						} else {
								if (_charactersInRange.Contains (t) || _ignoredCharactersInRange.Contains (t)) {
										continue;
								}
								var randVal = UnityEngine.Random.value;
								if (randVal <= _engageChance [t.SelfCharacterType] || t.TargetCharacter == this) {
										_charactersInRange.Add (t);
								} else {
										
										_ignoredCharactersInRange.Add (t);
								}
						}
				}
				
				foreach (var potentialTarget in _charactersInRange)
				{
						// Priority is the character type's index in AttackPriorityList, so a lower
						// index means higher priority. Types missing from the list get -1 and are
						// skipped. Without a list, every candidate is priority 0.
						currentPriority = (usePriority ? AttackPriorityList.FindIndex(p => p == potentialTarget.SelfCharacterType) : 0);
						// highestPriority starts at the list length, so any listed type passes the
						// first time. Afterwards, only candidates equal to or better than the
						// current best pass.
						if (currentPriority < 0 || currentPriority > highestPriority || potentialTarget == null) continue;
						
						if(SelfCharacterType == CharacterType.Tower)
						{
								if(potentialTarget.SelfCharacterName == CharacterName.EnemyHotDog)
										continue;
						}
						
						if(_baseHeroIgnoreHotdog && SelfCharacterName == CharacterName.BaseHero)
						{
								if(potentialTarget.SelfCharacterName == CharacterName.EnemyHotDog)
										continue;//ignore the hotdog :)
						}
						
						float potentialTargetDistance = Vector3.Distance(potentialTarget.transform.position, transform.position);
						// For base-type targets, distance is measured to the closest point on the
						// bounds of the first child collider, not to the transform. This lets a
						// large base count as in range sooner.
						if(potentialTarget.SelfCharacterType == CharacterType.Base)
						{
								var bossColliders = potentialTarget.GetComponentsInChildren<Collider>();
								if(bossColliders != null)
								{
										var closestPoint = bossColliders[0].ClosestPointOnBounds(transform.position);
										potentialTargetDistance = Vector3.Distance(closestPoint, transform.position);
								}
						}
						
						//if this potential target has higher priority than the previous target, update the target
						if (currentPriority < highestPriority)
						{
								highestPriority = currentPriority;
								target = potentialTarget;
								//save priority distance
								distance = Vector3.Distance (potentialTarget.transform.position, transform.position);
								if(potentialTarget.SelfCharacterType == CharacterType.Base)
								{
										var bossColliders = potentialTarget.GetComponentsInChildren<Collider>();
										if(bossColliders != null)
										{
												var closestPoint = bossColliders[0].ClosestPointOnBounds(transform.position);
												distance = Vector3.Distance(closestPoint, transform.position);
										}
								}
						}
						//if the new potential target has the same priority as the current target
						else if (target == null)
						{
								highestPriority = currentPriority;
								target = potentialTarget;
								distance = potentialTargetDistance;
						}
						else //go a level deeper
						{
								if (potentialTarget.TargetCharacter == this)
								{
										//a potential target that is already target locked has higher priority than other targets that aren't target locked
										if (target.TargetCharacter != this)
										{
												highestPriority = currentPriority;
												target = potentialTarget;
												distance = potentialTargetDistance;
										}
								}
								else if (target.TargetCharacter != this) //the current target isn't target locked with this tower
								{
										//the new potential target is closer than the current character
										if (potentialTargetDistance < distance)
										{
												highestPriority = currentPriority;
												target = potentialTarget;
												distance = potentialTargetDistance;
										}
								}
						}
				}
				
				return target;

		}

		public bool IsDestroyed ()
		{
				// Returns true while the state machine is in the building state.
				return _fsm.CurrentState == _stateBuilding;				
		}

		public void PlayerBuilt ()
		{
				// IsEnemy must be set before SetTowerConfig, because that method reads m_isEnemy
				// to choose which visual root to enable.
				IsEnemy = false;
				SetTowerConfig ();
				_fsm.SetNextState(_stateActivate);
				_fsm.ChangeState();
		}

		public void SetTowerConfig ()
		{
				if (m_isEnemy) {
						_spriteElement = TowerEnemy.TowerRoot.GetComponentInChildren<exSprite> ();
						_spriteAnimationElement = TowerEnemy.TowerRoot.GetComponentInChildren<exSpriteAnimation> ();
						ProjectilePivot = TowerEnemy.ProjectilePivot;
						TowerEnemy.TowerRoot.SetActive (true);
						TowerHero.TowerRoot.SetActive (false);
				} else {
						_spriteElement = TowerHero.TowerRoot.GetComponentInChildren<exSprite> ();
						_spriteAnimationElement = TowerHero.TowerRoot.GetComponentInChildren<exSpriteAnimation> ();
						ProjectilePivot = TowerHero.ProjectilePivot;
						TowerHero.TowerRoot.SetActive (true);
						TowerEnemy.TowerRoot.SetActive (false);
				}
				// Tells the animation controller which side's animations to use, so it stays
				// consistent with the visuals just enabled.
				_animationController.IsEnemyAnimation = m_isEnemy;
		}

		void OnDrawGizmos()
		{
				Gizmos.color = Color.yellow;
				// Editor-only drawing: yellow shows the attack area centred one Range to the left,
				// and blue shows the attack range around the tower.
				Gizmos.DrawWireSphere(transform.position + Vector3.left * AttackBasic.Range, AttackBasic.Area);
				Gizmos.color = Color.blue;
				Gizmos.DrawWireSphere(transform.position, AttackBasic.Range);
		}
}
