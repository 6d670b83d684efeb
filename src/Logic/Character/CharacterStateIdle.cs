/// <summary>
/// Stands, looks for a target to attack; a character on a path goes on walking it.
/// </summary>
public class CharacterStateIdle : CharacterState
{
    public override void Enter()
    {
        m_owner.AnimationController.PlayAnimation(CharacterAnimation.CharacterAnimationState.IDLE);
    }

    public override void Update()
    {
        m_owner.UpdateAttackTarget();
        if (m_owner.TargetCharacter != null && m_owner.AttackBasic != null)
        {
            m_fsm.SetNextState(m_owner.StateAttack);
        }
        else if (m_owner.CanMove && m_owner.StateMove != null && m_owner.GetComponent<MoveAlongPath>() != null)
        {
            m_fsm.SetNextState(m_owner.StateMove);
        }
        else
        {
            m_owner.CheckMinionIdleAnimation();
        }
    }
}
