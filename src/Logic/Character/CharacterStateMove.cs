/// <summary>
/// Walks the path (MoveAlongPath through SetSpeed) until a target is in range.
/// </summary>
public class CharacterStateMove : CharacterState
{
    public override void Enter()
    {
        m_owner.SetSpeed();
        m_owner.AnimationController.PlayAnimation(CharacterAnimation.CharacterAnimationState.WALK);
    }

    public override void Update()
    {
        m_owner.UpdateAttackTarget();
        if (m_owner.TargetCharacter != null && m_owner.AttackBasic != null)
        {
            m_fsm.SetNextState(m_owner.StateAttack);
            return;
        }
        m_owner.SetSpeed();
        m_owner.CheckMinionIdleAnimation();
    }

    public override void Exit()
    {
        m_owner.StopMove();
    }
}
