using UnityEngine;

/// <summary>
/// Regenerates RegenPerSecond health up to the maximum, then idles.
/// </summary>
public class HeroStateRestore : CharacterState
{
	public float RegenPerSecond;

	public override void Enter()
	{
		m_owner.AnimationController.PlayAnimation(CharacterAnimation.CharacterAnimationState.IDLE);
	}

	public override void Update()
	{
		float max = m_owner.GetMaxHealth();
		m_owner.CurrentStats.Health = Mathf.Min(m_owner.CurrentStats.Health + RegenPerSecond * Time.deltaTime, max);
		if (m_owner.CurrentStats.Health >= max)
			m_fsm.SetNextState(m_owner.StateIdle);
	}
}
