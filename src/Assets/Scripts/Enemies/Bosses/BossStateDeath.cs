/// <summary>
/// Plays DEATH and fires BossKilled with the boss.
/// </summary>
public class BossStateDeath : CharacterStateDeath
{
    protected override GameEventType KillEvent { get { return GameEventType.BossKilled; } }
}
