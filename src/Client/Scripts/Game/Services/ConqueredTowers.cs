/*
 * Counts destroyed enemy towers from TowerDestroyed events, calling Advance with true once
 * TowersToConquer is reached. With ConquerAllTowers, Start replaces that target with the enemy
 * towers in GameController's list.
 */
using UnityEngine;

public class ConqueredTowers : VictoryCondition
{
	public bool ConquerAllTowers;
	public int TowersToConquer;
	public int TowersConquered;

	private void Awake()
	{
		GameEventController.RegisterForEvent(gameObject, GameEventType.TowerDestroyed, "EventTowerDestroyed");
	}

	private void Start()
	{
		if (ConquerAllTowers)
		{
			TowersToConquer = 0;
			foreach (Tower tower in GameController.Instance.ListTowers)
			{
				TowersToConquer += tower.IsEnemy ? 1 : 0;
			}
		}
	}

	private void EventTowerDestroyed(object[] p_params)
	{
		Character tower = p_params[0] as Character;
		if (!GoalCompleted && tower != null && tower.IsEnemy)
		{
			TowersConquered++;
			Advance(TowersConquered >= TowersToConquer);
		}
	}
}
