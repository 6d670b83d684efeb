/*
 * Counts enemy minions from MinionKilled events; Advance gets true once MinionsToDestroy is
 * reached, and no counting happens after GoalCompleted.
 */
using UnityEngine;

public class DestroyedMinions : VictoryCondition
{
	public int MinionsToDestroy;
	public int MinionsKilled;

	private void Awake()
	{
		GameEventController.RegisterForEvent(gameObject, GameEventType.MinionKilled, "EventMinionKilled");
	}

	private void EventMinionKilled(object[] p_params)
	{
		Character minion = p_params[0] as Character;
		if (!GoalCompleted && minion != null && minion.IsEnemy)
		{
			MinionsKilled++;
			Advance(MinionsKilled >= MinionsToDestroy);
		}
	}
}
