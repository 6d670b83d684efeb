/*
 * Inspector data for one spawn wave: its delays and the character prefabs spawned in order.
 */
using UnityEngine;

public class SpawnGroup : MonoBehaviour
{
		public float InitialDelay;
		public float IntervalBetweenSpawns;
		public Transform[] Characters;
}
