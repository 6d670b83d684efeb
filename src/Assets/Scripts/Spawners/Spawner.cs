/*
 * Runs timed enemy waves: a coroutine cycles through Groups forever, waiting StartDelay before the
 * first wave and each group's InitialDelay before later ones. Characters within a wave are spawned
 * IntervalBetweenSpawns apart. Each spawned character is placed under CharactersRoot and attached
 * to DestinationPath. A WallFall event switches the cycle to Groups2. Each wave is bracketed by
 * the enemy base's start and end spawn animations. SpawnMinion places a single character on the
 * path in reverse, near a given position.
 */
using UnityEngine;
using System.Collections;

public class Spawner : MonoBehaviour
{
		public Transform CharactersRoot;
		public Path DestinationPath;
		public float StartDelay;
		public SpawnGroup[] Groups;
		/// <summary>
		/// This is the alternate wave list used after the WallFall event. It is only listened for
		/// when it is non-empty.
		/// </summary>
		public SpawnGroup[] Groups2;

		/// <summary>
		/// This index is shared by GetCurrentGroup, ActivateSecondGroup and SpawnLoopCR, so it
		/// refers to Groups or Groups2 depending on m_group2Active.
		/// </summary>
		private int m_currentGroup;
		private bool m_group2Active;
		[SerializeField]
		private bool m_enableSpawner;
		public bool EnableSpawner
		{
				get{
						return m_enableSpawner;
				}
				set{
						m_enableSpawner = value;
				}
		}

		protected virtual void Start () 
		{
				// With the serialized flag off, nothing spawns until StartSpawn is called from
				// elsewhere.
				if (m_enableSpawner)
						StartSpawn();
		}

		public virtual void StartSpawn()
		{
				m_enableSpawner = true;

				if (Groups != null && Groups.Length > 0)
						StartCoroutine (SpawnLoopCR ());

				if (Groups2 != null && Groups2.Length > 0) {
						GameEventController.RegisterForEvent ( this.gameObject, GameEventType.WallFall, "ActivateSecondGroup");
				}
		}

		public void ActivateSecondGroup(){
				Debug.Log ("Activating Secondary Group List!");
				m_group2Active = true;
				// Resets the shared index so it addresses Groups2, which SpawnLoopCR reads through
				// GetCurrentGroup at the top of its next pass.
				m_currentGroup = 0;
		}

		private SpawnGroup GetCurrentGroup()
		{
				if (m_group2Active && Groups2 != null && Groups2.Length > 0)
						return Groups2[m_currentGroup];
				return Groups[m_currentGroup];
		}

		private IEnumerator SpawnLoopCR ()
		{
				bool firstWave = true;
				m_currentGroup = 0;
				// This loop never ends on its own. It keeps spawning until the coroutine is
				// stopped or the object is disabled or destroyed.
				while (true)
				{
						SpawnGroup group = GetCurrentGroup();
					
						if (firstWave) 
						{
								firstWave = false;
								yield return new WaitForSeconds(StartDelay);
						} 
						else 
						{
								yield return new WaitForSeconds(group.InitialDelay);
						}

						EnemyBaseStartSpawn ();

						for (int i = 0 ; i < group.Characters.Length ; i++) 
						{
								if (i > 0) yield return new WaitForSeconds(group.IntervalBetweenSpawns);

								Spawn (group.Characters[i]);
						}

						// The end-of-spawn animation is delayed by one second after the last
						// character of the wave appears.
						Invoke ("EnemyBaseEndSpawn", 1.0f);

						// The index wraps with the length of whichever list is active. Example:
						// with 3 groups, after group 2 comes group 0.
						if (m_group2Active && Groups2 != null && Groups2.Length > 0) {
								m_currentGroup = (m_currentGroup + 1) % Groups2.Length;
						} else {
								m_currentGroup = (m_currentGroup + 1) % Groups.Length;
						}
				}
		}

		private void EnemyBaseStartSpawn(){
				if(GameController.Instance.EnemyBase == null){
						return;
				}
				if (GameController.Instance.EnemyBase.SelfCharacterName == Character.CharacterName.BaseEnemy) {
						GameController.Instance.EnemyBase.AnimationController.PlayAnimation (CharacterAnimation.CharacterAnimationState.START_SPAWN);
				}

		}

		private void EnemyBaseEndSpawn(){
				if(GameController.Instance.EnemyBase == null){
						return;
				}
				if (GameController.Instance.EnemyBase.SelfCharacterName == Character.CharacterName.BaseEnemy) {
						GameController.Instance.EnemyBase.AnimationController.PlayAnimation (CharacterAnimation.CharacterAnimationState.END_SPAWN);
				}
		}

		private IEnumerator BossSpawnLoopCR () {

				SpawnGroup group = Groups[m_currentGroup];

				for (var i = 0; i < group.Characters.Length; i++) {
						if (i > 0) yield return new WaitForSeconds(group.IntervalBetweenSpawns);
						
						Spawn (group.Characters[i]);
						
				}

				m_currentGroup = (m_currentGroup + 1) % Groups.Length;
		}

		private void Spawn ( Transform p_character )
		{
				Transform character = Instantiate(p_character, transform.position, p_character.rotation) as Transform;
				character.parent = CharactersRoot;
				
				AnchorToPath a2p = character.GetComponentInChildren<AnchorToPath>();
				if (a2p) {
						a2p.Path = DestinationPath;
						a2p.PathPosition = 0f;
						// Records the group this character came from, as it is at spawn time.
						a2p.OriginalGroup = GetCurrentGroup();
						a2p.GenerateRandomPathChoices();
				}
		}

		public Character SpawnMinion (GameObject p_character, Vector3 p_playerPosition, Vector3 p_position, float p_offset = 0.0f, bool p_forceUpdatePosition = false )
		{
				// Instantiated without a position, so the clone starts at the prefab's own
				// transform. SetNearestToPositionMinion below then places it on the path.
				Transform character = Instantiate(p_character.transform) as Transform;
				character.parent = CharactersRoot;
				var characterComponent = character.GetComponent<Character>();

				AnchorToPath a2p = character.GetComponentInChildren<AnchorToPath>();
				if (a2p) {
						a2p.Path = DestinationPath;
						// Invert makes the minion travel the path in the opposite direction from
						// spawned waves.
						a2p.Invert = true;
						a2p.SetNearestToPositionMinion(p_playerPosition, p_position);
				}
				if(characterComponent) {
						var mover = character.GetComponent<MoveAlongPath>();
						if(mover) {
								// Path movement speed is copied from the character's stats. The
								// return value is null when the prefab has no Character component.
								mover.Speed = characterComponent.Stats.Speed;
						}
				}
				
				return characterComponent;
		}
}
