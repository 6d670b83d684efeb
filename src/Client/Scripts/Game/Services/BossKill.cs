/*
 * Completes the goal when a BossKilled event carries a Character whose SelfCharacterName equals
 * BossName; kills of other characters are ignored.
 */
using UnityEngine;

public class BossKill : VictoryCondition
{
	public Character.CharacterName BossName;
	public bool Killed;

	private void Awake()
	{
		GameEventController.RegisterForEvent(gameObject, GameEventType.BossKilled, "EventBossKilled");
	}

	private void EventBossKilled(object[] p_params)
	{
		Character boss = p_params[0] as Character;
		if (boss != null && boss.SelfCharacterName == BossName)
		{
			Killed = true;
			Advance(true);
		}
	}
}
