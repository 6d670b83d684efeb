/*
 * Moves a Hero with its NavMeshAgent toward m_destination. While ForceAttack is set and there is a
 * target, it follows that target until InRange switches to the attack state, or until the target
 * is dead or inactive. SetDestination only stores the point until Enter sets m_isMoving, so a
 * destination given from another state is applied on entry. Exit clears the flag and the agent's
 * path.
 */
using UnityEngine;

/// <summary>
/// Walks the NavMeshAgent to the clicked point, or chases a forced target until it is in range.
/// </summary>
public class HeroStateMove : CharacterState
{
	private Vector3 m_destination;
	private bool m_isMoving;

	public bool IsMoving { get { return m_isMoving; } }

	public static bool InRange(Character p_owner, Character p_target)
	{
		Vector3 position = p_target.transform.position;
		// Bases and bosses are measured to the nearest point on the bounds of their first child
		// collider, so a large body is in reach at its edge. Other characters are measured to
		// their pivot.
		if (p_target.SelfCharacterType == Character.CharacterType.Base || p_target.SelfCharacterType == Character.CharacterType.Boss)
		{
			Collider[] colliders = p_target.GetComponentsInChildren<Collider>();
			if (colliders.Length > 0)
				position = colliders[0].ClosestPointOnBounds(p_owner.transform.position);
		}
		return Vector3.Distance(position, p_owner.transform.position) <= p_owner.CurrentStats.Range;
	}

	public void SetDestination(Vector3 p_destination)
	{
		m_destination = p_destination;
		if (m_isMoving)
		{
			NavMeshAgent agent = ((Hero)m_owner).CurrentNavMeshAgent;
			agent.speed = m_owner.BuffedSpeed;
			agent.SetDestination(m_destination);
		}
	}

	public override void Enter()
	{
		m_isMoving = true;
		SetDestination(m_destination);
		m_owner.AnimationController.PlayAnimation(CharacterAnimation.CharacterAnimationState.WALK);
	}

	public override void Update()
	{
		Hero hero = (Hero)m_owner;
		Character target = hero.TargetCharacter;
		if (hero.ForceAttack && target != null)
		{
			if (target.CurrentStats.Health <= 0 || !target.gameObject.activeInHierarchy)
			{
				hero.ForceAttack = false;
				m_fsm.SetNextState(hero.StateIdle);
				return;
			}
			if (InRange(hero, target))
			{
				m_fsm.SetNextState(hero.StateAttack);
				return;
			}
			// The path is requested again only after the target has moved more than 0.1 units from
			// the stored destination.
			if (Vector3.Distance(target.transform.position, m_destination) > 0.1f)
				SetDestination(target.transform.position);
		}
		hero.Rotate(m_destination - hero.transform.position);
		NavMeshAgent agent = hero.CurrentNavMeshAgent;
		// pathPending is checked so the move does not end before the agent has worked out its
		// path.
		if (!agent.pathPending && agent.remainingDistance <= agent.stoppingDistance)
			m_fsm.SetNextState(hero.StateIdle);
	}

	public override void Exit()
	{
		m_isMoving = false;
		((Hero)m_owner).CurrentNavMeshAgent.ResetPath();
	}
}
