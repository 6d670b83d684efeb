/// <summary>
/// Waits for a target in range, then attacks it.
/// </summary>
public class TowerStateIdle : CharacterStateIdle
{
	/// <summary>
	/// Plays the element's IDLE clip on entry.
	/// </summary>
	public override void Enter()
	{
		((Tower)m_owner).PlayElementAnimation(CharacterAnimation.CharacterAnimationState.IDLE);
	}
}
