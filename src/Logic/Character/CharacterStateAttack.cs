/// <summary>
/// Attacks the target on cooldown: the ATTACK animation's events deal the hit.
/// </summary>
public class CharacterStateAttack : CharacterState
{
    public override void Enter()
    {
        // The character stops on entry. This state leaves only through the idle state, once no
        // target or basic attack remains.
        m_owner.StopMove();
    }

    public override void Update()
    {
        CharacterAnimationController anim = m_owner.AnimationController;
        // Nothing is checked again while an ATTACK clip plays, so a swing is never retargeted or
        // cut short here.
        if (anim.IsPlaying(CharacterAnimation.CharacterAnimationState.ATTACK))
        {
            return;
        }
        m_owner.UpdateAttackTarget();
        Character target = m_owner.TargetCharacter;
        if (target == null || m_owner.AttackBasic == null)
        {
            m_fsm.SetNextState(m_owner.StateIdle);
        }
        else if (m_owner.AttackBasicCooldown <= 0)
        {
            m_owner.CurrentAttackData = m_owner.AttackBasic;
            // The cooldown is reloaded from the attack's Cooldown before the strike. While it
            // stays above 0, the IDLE clip shows between swings.
            m_owner.AttackBasicCooldown = m_owner.CurrentAttackData.Cooldown;
            Strike(target);
        }
        else if (!anim.IsPlaying(CharacterAnimation.CharacterAnimationState.IDLE))
        {
            anim.PlayAnimation(CharacterAnimation.CharacterAnimationState.IDLE);
        }
    }

    protected virtual void Strike(Character p_target)
    {
        CharacterAnimationController anim = m_owner.AnimationController;
        string clip = anim.GetAnimationState(CharacterAnimation.CharacterAnimationState.ATTACK);
        m_owner.Rotate(m_owner.TargetDirection);
        // A character with no ATTACK clip only turns to its target, and its cooldown is still
        // spent.
        if (!string.IsNullOrEmpty(clip))
        {
            anim.PlayAnimation(clip, m_owner.BuffedAttackSpeed);
        }
    }
}
