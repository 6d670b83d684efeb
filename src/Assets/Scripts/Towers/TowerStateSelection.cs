/// <summary>
/// A tower held while the player chooses: no target, no attack.
/// </summary>
public class TowerStateSelection : CharacterState
{
	public override void Enter()
	{
		// The target is dropped on entry.
		m_owner.TargetCharacter = null;
	}
}
