/*
 * Replaces tower instances with built tower types and keeps a countdown per tower type, so a type
 * cannot be built again until its cooldown runs out. Build methods load the timer from the
 * prefab's Stats.Cooldown. Update ticks it down to zero, and the Get…Cooldown methods report the
 * remaining fraction for display. Repairs are tracked separately: RepairTower restores full health
 * and sets Repaired, which Update clears once the repair timer counts up to 25 seconds.
 */
using UnityEngine;

public class TowerController : MonoBehaviour
{
		public Tower RangedTower;
		public Tower AreaTower;
		public Tower IceTower;
		public Tower LaserTower;

		private float m_rangedTowerTimer = 0f;
		private float m_areaTowerTimer = 0f;
		private float m_iceTowerTimer = 0f;
		private float m_laserTowerTimer = 0f;

		public bool IsRangedTowerAvailable;
		public bool IsAreaTowerAvailable;
		public bool IsIceTowerAvailable;
		public bool IsLaserTowerAvailable;

		private bool m_repaired = false;
		private float m_towerRepairCooldown = 25f;
		/// <summary>
		/// Starts at infinity, so RepairCooldown reads infinite until the first repair sets it to
		/// 0.
		/// </summary>
		private float m_repairCooldown = float.PositiveInfinity;

		public float TowerRepairCooldown {
				get { return m_towerRepairCooldown; }
		}

		public float RepairCooldown {
				get { return m_repairCooldown; }
		}

		public bool Repaired {
				get { return m_repaired; }
		}

		//This replaces the Original Tower for the requested new tower, destroying the original one.
		public Tower ChangeTower ( Tower p_original, Tower p_new ){

				Tower newTower = Instantiate( p_new ) as Tower;
				// PlayerBuilt below sets IsEnemy to false, so the new tower always ends up on the
				// hero side whatever this assigns.
				newTower.IsEnemy = !p_original.IsEnemy;
				newTower.transform.parent = p_original.transform.parent;
				newTower.transform.position = p_original.transform.position;
				newTower.transform.rotation = p_original.transform.rotation;
				newTower.transform.localScale = p_original.transform.localScale;
				// The body is flipped to face the enemy base's position before activation.
				newTower.Rotate(GameController.Instance.EnemyBase.transform.position);
				newTower.PlayerBuilt();

				// The original is removed in the same frame, so callers must switch to the
				// returned tower.
				DestroyImmediate(p_original.gameObject);

				return newTower;
		}

		public Tower BuildRangedTower (Tower p_original) {
				// The cooldown starts when the build is requested, using the prefab's stat.
				m_rangedTowerTimer = RangedTower.Stats.Cooldown;
				return ChangeTower(p_original, RangedTower);
		}

		public Tower BuildAreaTower ( Tower p_original ) {
				m_areaTowerTimer = AreaTower.Stats.Cooldown;
				return ChangeTower( p_original, AreaTower );
		}

		public Tower BuildIceTower ( Tower p_original ) {
				m_iceTowerTimer = IceTower.Stats.Cooldown;
				return ChangeTower( p_original, IceTower );
		}

		public Tower BuildLaserTower ( Tower p_original ) {
				m_laserTowerTimer = LaserTower.Stats.Cooldown;
				return ChangeTower( p_original, LaserTower );
		}

		public bool IsBuildRangedTowerReady () {
				return m_rangedTowerTimer <= 0;
		}

		public bool IsBuildAreaTowerReady () {
				return m_areaTowerTimer <= 0;
		}
		
		public bool IsBuildIceTowerReady () {
				return m_iceTowerTimer <= 0;
		}

		public bool IsBuildLaserTowerReady () {
				return m_laserTowerTimer <= 0;
		}

		public float GetRangedTowerCooldown () {
				// Fraction of cooldown left, from 1 just after building to 0 when ready. Example:
				// a 10 second cooldown with 4 seconds elapsed leaves 6 and returns 0.6.
				return m_rangedTowerTimer / RangedTower.Stats.Cooldown;
		}

		public float GetAreaTowerCooldown () {
				return m_areaTowerTimer / AreaTower.Stats.Cooldown;
		}
		
		public float GetIceTowerCooldown () {
				return m_iceTowerTimer / IceTower.Stats.Cooldown;
		}
		
		public float GetLaserTowerCooldown () {
				return m_laserTowerTimer / LaserTower.Stats.Cooldown;
		}

		public void Update () {

				if (m_rangedTowerTimer > 0) {
						// Max clamps at zero so the ready checks and the reported fraction never
						// go negative.
						m_rangedTowerTimer = Mathf.Max(m_rangedTowerTimer - Time.deltaTime, 0f);
				}

				if (m_areaTowerTimer > 0) {
						m_areaTowerTimer = Mathf.Max(m_areaTowerTimer - Time.deltaTime, 0f);
				}

				if (m_iceTowerTimer > 0) {
						m_iceTowerTimer = Mathf.Max(m_iceTowerTimer - Time.deltaTime, 0f);
				}

				if (m_laserTowerTimer > 0) {
						m_laserTowerTimer = Mathf.Max(m_laserTowerTimer - Time.deltaTime, 0f);
				}

				if (m_repaired) {
						// Counts up from 0. Once 25 seconds have accumulated, Repaired turns false
						// again.
						if (m_repairCooldown >= TowerRepairCooldown) {
								m_repaired = false;
						} else {
								m_repairCooldown += Time.deltaTime;
						}
				}
		}

		public void RepairTower(Tower p_tower) {
				// Towers in the death state cannot be repaired, and the repair timer is left
				// untouched for them.
				if (p_tower.GetCurrentState() == p_tower.StateDeath) {
						return;
				}
				m_repaired = true;
				p_tower.CurrentStats.Health = p_tower.GetMaxHealth();
				m_repairCooldown = 0f;
				// The TowerRepaired event is only raised in tutorial levels.
				if (GameController.Instance.IsTutorialLevel) {
						GameEventController.FireEvent(GameEventType.TowerRepaired);
				}
		}
}
