using UnityEngine;

/// <summary>
/// Plays DEATH and fires the kill event with the character; a minion is removed when DEATH ends.
/// </summary>
public class CharacterStateDeath : CharacterState
{
    protected virtual GameEventType KillEvent
    {
        get { return m_owner.SelfCharacterType == Character.CharacterType.Base ? GameEventType.BaseDestroyed : GameEventType.MinionKilled; }
    }

    public override void Enter()
    {
        m_owner.StopMove();
        m_owner.AnimationController.PlayAnimation(CharacterAnimation.CharacterAnimationState.DEATH);
        GameEventController.FireEvent(KillEvent, m_owner);
    }

    public override void Update()
    {
        if (!m_owner.AnimationController.IsPlaying(CharacterAnimation.CharacterAnimationState.DEATH))
        {
            Ended();
        }
    }

    protected virtual void Ended()
    {
        if (m_owner.SelfCharacterType == Character.CharacterType.Minion)
        {
            Object.Destroy(m_owner.gameObject);
        }
    }
}
