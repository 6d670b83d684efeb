/// <summary>
/// Plays DEATH, drops the target and fires HeroDeath (GameController then swaps heroes).
/// </summary>
public class HeroStateDeath : CharacterStateDeath
{
	protected override GameEventType KillEvent { get { return GameEventType.HeroDeath; } }

	public override void Enter()
	{
		Hero hero = (Hero)m_owner;
		hero.ForceAttack = false;
		hero.TargetCharacter = null;
		base.Enter();
	}
}
