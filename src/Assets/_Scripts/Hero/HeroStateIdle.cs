/// <summary>
/// Stands; attacks a target in range, or chases a forced one.
/// </summary>
public class HeroStateIdle : CharacterStateIdle
{
	public override void Update()
	{
		Hero hero = (Hero)m_owner;
		if (!hero.IsActive)
			return;
		hero.UpdateAttackTarget();
		Character target = hero.TargetCharacter;
		if (target == null || hero.AttackBasic == null)
			return;
		if (HeroStateMove.InRange(hero, target))
			m_fsm.SetNextState(hero.StateAttack);
		else if (hero.ForceAttack)
		{
			hero.StateMove.SetDestination(target.transform.position);
			m_fsm.SetNextState(hero.StateMove);
		}
	}
}
