/// <summary>
/// A destroyed tower (Tower.IsDestroyed) waiting for the player to build it (PlayerBuilt).
/// </summary>
public class TowerStateBuilding : CharacterState
{
	/// <summary>
	/// Has no exit of its own; PlayerBuilt moves the tower to Activate.
	/// </summary>
	public override void Enter()
	{
		((Tower)m_owner).PlayElementAnimation(CharacterAnimation.CharacterAnimationState.DEACTIVATE_IDLE);
	}
}
