/*
 * Finds and stores the first Tower on this object or its children at Start.
 */
using UnityEngine;

public class Spot : MonoBehaviour
{
	public Tower RangedTower;
	public Tower AreaTower;
	public Tower IceTower;
	public Tower LaserTower;
	
	private Tower m_currentTower;

	void Start()
	{
		m_currentTower = GetComponentInChildren<Tower>();
	}
}
