/*
 * Victory goals call Advance to flag a step; once GoalCompleted is set, it stays true.
 */
using UnityEngine;

public class VictoryCondition : MonoBehaviour
{
	public bool GoalCompleted;
	public bool AdvancedStep;
	public EnemyWall m_wall;

	protected void Advance(bool p_completed)
	{
		AdvancedStep = true;
		GoalCompleted |= p_completed;
	}
}
