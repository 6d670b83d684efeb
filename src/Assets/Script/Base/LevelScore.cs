using UnityEngine;

/// <summary>
/// Given a level, this gameobject holds its score info.
/// </summary>
public class LevelScore : ScriptableObject
{
	/// <summary>
	/// A nonzero time score needs MaxScoreTime lower than MinScoreTime; equal values score 0 and
	/// log.
	/// </summary>
	public LevelName LevelID;
	public int TwoStarsScore;
	public int ThreeStarsScore;
	public int TimeScore;
	public float MaxScoreTime;			// calculated time equal or below this value will give max score
	public float MinScoreTime;			// calculated time equal or greater than this value will give no score
	public int SubGoalAScore;			// reward value for the first sub goal
	public int SubGoalBScore;			// reward value for the second sub goal
}
