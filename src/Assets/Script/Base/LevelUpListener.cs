/*
 * Spawns LevelUpPrefab under this object whenever a LevelUp game event arrives with at least one
 * parameter.
 */
using UnityEngine;

public class LevelUpListener : MonoBehaviour
{

	public GameObject LevelUpPrefab;

	void Start()
	{
		GameEventController.RegisterForEvent(gameObject, GameEventType.LevelUp, "EventLevelUp");
	}

	void EventLevelUp(object[] p_params)
	{
		if (p_params == null || p_params.Length < 1)
		{
			return;
		}

		if (LevelUpPrefab)
		{
			GameObject o = Instantiate(LevelUpPrefab) as GameObject;
			Vector3 p = o.transform.localPosition;
			o.transform.parent = transform;
			// Setting the parent keeps the world position, so the prefab's own local position is
			// reapplied afterwards.
			o.transform.localPosition = p;
			o.transform.localScale = Vector3.one;

		}
	}
}
