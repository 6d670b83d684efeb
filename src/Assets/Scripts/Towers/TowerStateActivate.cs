using UnityEngine;

/// <summary>
/// A built tower comes up with full health: ACTIVATE, then idle after m_RestoreTime.
/// </summary>
public class TowerStateActivate : CharacterState
{
	private float m_time;

	public override void Enter()
	{
		Tower tower = (Tower)m_owner;
		m_time = 0;
		tower.CurrentStats.Health = tower.GetMaxHealth();
		tower._ownerStatus = Tower.TowerStatus.RESTORING;
		tower.PlayElementAnimation(CharacterAnimation.CharacterAnimationState.ACTIVATE);
	}

	public override void Update()
	{
		Tower tower = (Tower)m_owner;
		m_time += Time.deltaTime;
		// Status stays RESTORING until m_RestoreTime seconds pass, then becomes ENEMY or PLAYER by
		// side.
		if (m_time >= tower.m_RestoreTime)
		{
			tower._ownerStatus = tower.IsEnemy ? Tower.TowerStatus.ENEMY : Tower.TowerStatus.PLAYER;
			m_fsm.SetNextState(tower.StateIdle);
		}
	}
}
