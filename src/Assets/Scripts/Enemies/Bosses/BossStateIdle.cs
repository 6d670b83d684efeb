/// <summary>
/// Uses the current phase's attacks in turn on a target: each plays the clip named like its AttackData.
/// </summary>
public class BossStateIdle : CharacterStateIdle
{
    private string m_clip;

    public override void Update()
    {
        Boss boss = (Boss)m_owner;
        CharacterAnimationController anim = boss.AnimationController;
        if (m_clip != null)
        {
            if (anim.IsPlaying(m_clip))
            {
                return;
            }
            m_clip = null;
            anim.PlayAnimation(CharacterAnimation.CharacterAnimationState.IDLE);
        }
        if (boss.AttackBasic == null)
        {
            boss.GetNextAttack();
        }
        boss.UpdateAttackTarget();
        if (boss.TargetCharacter != null && boss.AttackBasic != null && boss.AttackBasicCooldown <= 0)
        {
            boss.CurrentAttackData = boss.AttackBasic;
            boss.Rotate(boss.TargetDirection);
            m_clip = boss.AttackBasic.name;
            anim.PlayAnimation(m_clip);
            boss.GetNextAttack();
        }
    }
}
