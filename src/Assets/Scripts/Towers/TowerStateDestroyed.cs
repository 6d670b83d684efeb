/// <summary>
/// Plays DEATH, fires TowerDestroyed, then leaves the tower to be built again.
/// </summary>
public class TowerStateDestroyed : CharacterStateDeath
{
	protected override GameEventType KillEvent { get { return GameEventType.TowerDestroyed; } }

	public override void Enter()
	{
		// The target is cleared before DEATH plays and the base state runs.
		m_owner.TargetCharacter = null;
		((Tower)m_owner).PlayElementAnimation(CharacterAnimation.CharacterAnimationState.DEATH);
		base.Enter();
	}

	protected override void Ended()
	{
		// After death the tower waits in StateBuilding, which IsDestroyed reports.
		m_fsm.SetNextState(((Tower)m_owner).StateBuilding);
	}
}
