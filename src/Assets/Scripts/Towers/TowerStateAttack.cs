/// <summary>
/// Shoots a projectile at the target on cooldown.
/// </summary>
public class TowerStateAttack : CharacterStateAttack
{
	/// <summary>
	/// Faces the target before the ATTACK animation and the projectile.
	/// </summary>
	protected override void Strike(Character p_target)
	{
		Tower tower = (Tower)m_owner;
		tower.Rotate(p_target.transform.position);
		tower.PlayElementAnimation(CharacterAnimation.CharacterAnimationState.ATTACK);
		tower.ThrowProjectile();
	}
}
