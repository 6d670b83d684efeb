/// <summary>
/// Basic attacks as any character (chasing a forced target out of range); a special or the return
/// plays its animation once, then the hero takes input again.
/// </summary>
public class HeroStateAttack : CharacterStateAttack
{
	private string m_special;

	public override void Enter()
	{
		Hero hero = (Hero)m_owner;
		AttackData data = hero.CurrentAttackData;
		// This is cleared on every entry, so an attack that is not special falls through to the
		// basic path in Update.
		m_special = null;
		if (data == null)
			return;
		// The data is matched by reference. Specials 1 and 2 use the hero's GameStrings animation
		// names, the return uses the clip named after its AttackData, and any other attack leaves
		// m_special null.
		if (data == hero.SpecialAttack1)
			m_special = GameStrings.For[hero.SelfCharacterName].AnimationSpecial1;
		else if (data == hero.SpecialAttack2)
			m_special = GameStrings.For[hero.SelfCharacterName].AnimationSpecial2;
		else if (data == hero.ReturnToBaseAbility)
			m_special = data.name;
		if (m_special == null)
			return;
		if (hero.TargetCharacter != null)
			hero.Rotate(hero.TargetDirection);
		hero.AnimationController.PlayAnimation(m_special);
	}

	public override void Update()
	{
		Hero hero = (Hero)m_owner;
		if (m_special != null)
		{
			// Nothing else runs while the special clip plays, and the hero goes idle only after it
			// ends.
			if (!hero.AnimationController.IsPlaying(m_special))
				m_fsm.SetNextState(hero.StateIdle);
			return;
		}
		Character target = hero.TargetCharacter;
		// A forced target out of range is chased only after the current ATTACK clip has finished,
		// so a swing is not cut off.
		if (hero.ForceAttack && target != null && !HeroStateMove.InRange(hero, target)
			&& !hero.AnimationController.IsPlaying(CharacterAnimation.CharacterAnimationState.ATTACK))
		{
			hero.StateMove.SetDestination(target.transform.position);
			m_fsm.SetNextState(hero.StateMove);
			return;
		}
		base.Update();
		if (hero.TargetCharacter == null)
			hero.ForceAttack = false;
	}

	public override void Exit()
	{
		Hero hero = (Hero)m_owner;
		if (m_special == null)
			return;
		m_special = null;
		// Leaving a special puts the basic attack back, and the active hero takes input again.
		hero.CurrentAttackData = hero.AttackBasic;
		if (hero.IsActive)
			hero.BlockingInput = false;
	}
}
