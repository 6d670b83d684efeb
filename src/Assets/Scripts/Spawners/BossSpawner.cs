/*
 * Spawns enemy waves only on demand: each call to SpawnNextGroup releases the current group's
 * characters one at a time from Update, then moves to the next group in Groups, wrapping around.
 * Its Start overrides Spawner.Start without calling it, so the base class's timed coroutine loop
 * never starts for this component.
 */
using UnityEngine;

public class BossSpawner : Spawner
{
		public SpawnGroup CurrentSpawnGroup;
		
		private int m_spawnGroupIndex;
		private int m_characterIndex;
		private float m_timer;
		private bool m_spawning;
		private bool m_firstSpawn;


		protected override void Start() {
				m_timer = -1f;
				m_spawning = false;
				m_firstSpawn = true;
				// Null when there are no groups. SpawnNextGroup then has no group to read.
				CurrentSpawnGroup = Groups == null || Groups.Length < 1 ? null : Groups[0];
				m_spawnGroupIndex = 0;
				m_characterIndex = 0;
		}

		public void SpawnNextGroup() {
				// The timer is loaded here, but the first character spawns on the next Update
				// without waiting for it.
				m_timer = CurrentSpawnGroup.IntervalBetweenSpawns;
				m_spawning = true;
				m_firstSpawn = true;
				m_characterIndex = 0;
		}

		protected void Update() {

				if (!m_spawning) {
						return;
				}

				// Once every character in the group is spawned, spawning stops and the next group
				// is queued. Example: with 3 groups, index 2 wraps to 0.
				if (m_characterIndex >= CurrentSpawnGroup.Characters.Length) {
						m_spawning = false;
						m_spawnGroupIndex = (m_spawnGroupIndex + 1 ) % Groups.Length;
						CurrentSpawnGroup = Groups[m_spawnGroupIndex];
						return;
				}

				if (m_firstSpawn) {
						Spawn( CurrentSpawnGroup.Characters[0] );
						m_characterIndex++;
						m_firstSpawn = false;
						return;
				}

				// Example: with an interval of 2, the characters after the first arrive roughly
				// every 2 seconds of frame time.
				m_timer -= Time.deltaTime;
				if (m_timer <= 0f) {
						Spawn (CurrentSpawnGroup.Characters[m_characterIndex] );
						m_timer = CurrentSpawnGroup.IntervalBetweenSpawns;
						m_characterIndex++;
				}
		}

		private void Spawn ( Transform p_character ) {
				// Unlike Spawner.Spawn, this copy does not set OriginalGroup on the path anchor.
				Transform character = Instantiate(p_character, transform.position, p_character.rotation) as Transform;
				character.parent = CharactersRoot;

				AnchorToPath a2p = character.GetComponentInChildren<AnchorToPath>();
				if (a2p) {
						a2p.Path = DestinationPath;
						a2p.PathPosition = 0f;
						a2p.GenerateRandomPathChoices();
				}
		}

}
