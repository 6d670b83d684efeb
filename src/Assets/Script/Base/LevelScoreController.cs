using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Score controller. Before beginning a new level, call ToggleCapture(true)
/// to enable the level's score capturing controller. Upon failure or victory,
/// call ToggleCapture(false) to complete the level's score computation.
/// </summary>
public class LevelScoreController : MonoBehaviour
{
	[SerializeField] public LevelScore[] StarScores;

	#region SINGLETON
	static LevelScoreController m_instance;
	/// <summary>
	/// Finds an instance in the scene, or else loads the LevelScoreController prefab from
	/// Resources.
	/// </summary>
	public static LevelScoreController Instance
	{
	   get
	   {
		  if (m_instance == null)
		  {
			 m_instance = GameObject.FindObjectOfType(typeof(LevelScoreController)) as LevelScoreController;
			 
			 if (m_instance == null)
			 {
				GameObject go = Instantiate(Resources.Load("LevelScoreController")) as GameObject;
				
				m_instance = go.GetComponent<LevelScoreController>();

				m_instance.name = "_LevelScoreController";
			 
				m_instance.gameObject.SetActive(true);
			 }
		  }
		  
		  return m_instance;
	   }
	}
	#endregion
	
	#region VARIABLES
	// Hold the LevelScore of the level currently being played
	LevelScore m_currentLevelScore;
	// Score from killed enemies
	int m_currentKillScore;
	// Score from sub-goals completition
	int m_currentGoalScore;
	// Time elapsed, used to calculte the time score
	float m_currentTimeElapsed;
	// Toggled when a level begins and ends
	bool m_controllerActive;
	// Gives access to the StarScore assigned to LevelName
	Dictionary<LevelName, LevelScore> m_levelScoreMap;
	#endregion

	void Awake()
	{
		// Check for duplicate Level entries on StarScores[]
		HashSet<LevelName> levelSet = new HashSet<LevelName>();
		bool differentLevelsInStarScores = true;
		// Duplicates are only logged; Array.Find below keeps the first entry for a level.
		foreach(LevelScore LS in StarScores)
		{
			differentLevelsInStarScores = differentLevelsInStarScores && levelSet.Add(LS.LevelID);
		}

		if (!differentLevelsInStarScores)
		{
			Debug.Log("LevelScoreController.StarScore[] contains different scores for the same levels.");
		}

		// Build the LevelName -> LevelScore map
		m_levelScoreMap = new Dictionary<LevelName, LevelScore>();

		// Every LevelName gets a key, so lookups never throw; levels without an entry map to null.
		foreach (LevelName level in System.Enum.GetValues(typeof(LevelName)))
		{
			m_levelScoreMap[level] = System.Array.Find(StarScores, p => p.LevelID == level);
		}

		// Initialize members
		m_currentLevelScore = (StarScores != null && StarScores.Length > 0) ? StarScores[0] : null;

		// All event types are routed to TrackEvent, which filters them.
		GameEventController.RegisterForEvent(gameObject, GameEventType.All, "TrackEvent");

		// Initialize missing variables
		m_currentKillScore = 0;
		m_currentTimeElapsed = 0f;
		m_currentGoalScore = 0;
		m_controllerActive = true;
	}

	/// <summary>
	/// Clear all currently holded score values, and enable this controller.
	/// </summary>
	public void Clear()
	{
		m_currentKillScore = 0;
		m_currentGoalScore = 0;
		m_currentTimeElapsed = 0f;
		m_controllerActive = true;
	}

	/// <summary>
	/// Toggle capture state. If the Controller is Idle, it will be Capturing, otherwise, it will be Idle.
	/// </summary>
	public void ToggleCapture()
	{
		ToggleCapture(!m_controllerActive);
	}

	/// <summary>
	/// Toggle capture state. If forceState is true, the Controller will be Capturing, otherwise, it will be Idle.
	/// </summary>
	public void ToggleCapture(bool forceState)
	{
		m_controllerActive = forceState;
	}

	/// <summary>
	/// Track game events and points while the controller is capturing.
	/// </summary>
	/// <param name="p_params">
	/// Support params of the form: {GameEventType.EnemyKilled, null}.		
	/// </param>
	public void TrackEvent(object[] p_params)
	{
		// Only exactly {GameEventType, Character} is counted; anything else is ignored.
		if (!m_controllerActive || p_params == null || p_params.Length == 0 || !(p_params[0] is GameEventType))
		{
			return;
		}

		if (p_params.Length != 2)
		{
			return;
		}

		GameEventType type = (GameEventType)p_params[0];
		Character target = p_params[1] as Character;

		if (target == null)
		{
			return;
		}

		switch (type)
		{
			// All four kill events add the character's RewardScore the same way.
			case GameEventType.MinionKilled:
				m_currentKillScore += target.Stats.RewardScore;
				break;
			case GameEventType.TowerDestroyed:
				m_currentKillScore += target.Stats.RewardScore;
				break;
			case GameEventType.BaseDestroyed:
				m_currentKillScore += target.Stats.RewardScore;
				break;
			case GameEventType.BossKilled:
				m_currentKillScore += target.Stats.RewardScore;
				break;
		}
	}
	
	/// <summary>
	/// Set the LevelName that is being played. This will ensure the correct LevelScore associated
	/// a LevelName entry.
	/// </summary>
	public void SetCurrentLevel(LevelName p_level)
	{
		// Null when StarScores has no entry for the level.
		m_currentLevelScore = m_levelScoreMap[p_level];
	}

	/// <summary>
	/// Get the killing points accumulated.
	/// </summary>
	public int GetKillScore()
	{
		return m_currentKillScore;
	}

	/// <summary>
	/// Get the time in seconds accumulated.
	/// </summary>
	public float GetTimeElapsed()
	{
		return m_currentTimeElapsed;
	}

	/// <summary>
	/// Set the time elapsed.
	/// </summary>
	public void SetTimeElapsed(float p_timeElapsed)
	{
		// While idle, updates are dropped and the last captured time is kept.
		if (m_controllerActive)
		{
			m_currentTimeElapsed = p_timeElapsed;
		}
	}

	/// <summary>
	/// Compute and return time score based in the time measured and the min-max interval that extrapolates a score range. Ignores LevelName.
	/// </summary>
	public int GetTimeScore()
	{
		if (m_levelScoreMap == null)
		{
			return 0;
		}
		// For debugging purposes only
		if (m_currentLevelScore == null)
		{
			// With no current level, the loaded scene name decides; an unknown scene resolves to
			// Fall_1_1.
			m_currentLevelScore = m_levelScoreMap[LevelNamesExtensions.GetLevelName(Application.loadedLevelName)];
		}

		if (m_currentLevelScore == null)
		{
			return 0;
		}

		return GetTimeScore(m_currentLevelScore.LevelID, m_currentTimeElapsed);
	}

	/// <summary>
	/// Compute and return a time score based in the time measured and the min-max interval that extrapolates a score range.
	/// </summary>
	public int GetTimeScore(float p_time)
	{
		// For debugging purposes only
		if (m_currentLevelScore == null)
		{
			m_currentLevelScore = m_levelScoreMap[LevelNamesExtensions.GetLevelName(Application.loadedLevelName)];
		}
		return GetTimeScore(m_currentLevelScore.LevelID, p_time);
	}

	/// <summary>
	/// Compute and return a time score based in the time measured and the min-max interval that extrapolates a score range.
	/// </summary>
	public int GetTimeScore(LevelName p_levelId, float p_time)
	{
		// -1 marks a level with no LevelScore entry.
		if (m_levelScoreMap[p_levelId] == null)
		{
			return -1;
		}

		float maxTime = m_levelScoreMap[p_levelId].MaxScoreTime;
		float minTime = m_levelScoreMap[p_levelId].MinScoreTime;
		int maxScore = m_levelScoreMap[p_levelId].TimeScore;

		// If the time range is empty we return zero directly as we wouldn't
		// have a consistent time range.
		if (maxTime - minTime == 0)
		{
			Debug.Log("LevelScore #"+((int)p_levelId)+" has the same MaxScoreTime and MinScoreTime.");
			return 0;
		}

		// Compute where the current time measured <I>(p_time)</I> is whithin the time range established.
		float clampedTime = Mathf.Min(minTime, Mathf.Max(maxTime, p_time)) - minTime;
		float timeRange = maxTime - minTime;

		// Give a zero score factor if the clamped time is less or equal to zero.
		float scoreFactor = 0f;

		if (timeRange != 0)
		{
			// Example: 120 s gives -60 / -120 = 0.5; 60 s or less gives 1; 180 s or more gives 0.
			scoreFactor = Mathf.Clamp(clampedTime / timeRange, 0.0f, 1.0f);
		}

		// With the factor of how much the time has surpass it's range, we then extrapolate
		// the score values that correspond the time factor.
		int timeScore = (int)(maxScore * scoreFactor);

		return timeScore;
	}

	/// <summary>
	/// Return the quantity of stars calculated from current score and current level.
	/// </summary>
	/// <returns>Number of stars.</returns>
	public NumberStars GetNumberStars()
	{
		return GetNumberStars(m_currentLevelScore.LevelID, GetFinalScore());
	}

	/// <summary>
	/// Return the quantity of stars calculated from the score given and the current level.
	/// </summary>
	/// <returns>
	/// The number stars given a score.
	/// </returns>
	/// <param name='p_score'>Previously earned score.</param>
	public NumberStars GetNumberStars(int p_score)
	{
		return GetNumberStars(m_currentLevelScore.LevelID, p_score);
	}

	/// <summary>
	/// Return the quantity of stars calculated from the score given and the level with LevelName given.
	/// </summary>
	/// <returns>
	/// The number stars given a level name and a score.
	/// </returns>
	/// <param name='p_score'>Previously earned score.</param>
	/// <param name='p_levelId'>Valid level name.</param>
	public NumberStars GetNumberStars(LevelName p_levelId, int p_score)
	{
		if (m_levelScoreMap[p_levelId] == null)
		{
			Debug.Log("Error: Level not found in LevelScoreController.StarScores[]");
			return NumberStars.Error;
		}

		int twoStarsScore = m_levelScoreMap[p_levelId].TwoStarsScore;
		int threeStarsScore = m_levelScoreMap[p_levelId].ThreeStarsScore;

		// Checked from the top threshold down; any positive score below TwoStarsScore earns one
		// star, zero or less earns none.
		if (p_score >= threeStarsScore)
		{
			return NumberStars.Three;
		}
		else if (p_score >= twoStarsScore)
		{
			return NumberStars.Two;
		}
		else if (p_score > 0)
		{
			return NumberStars.One;
		}

		return NumberStars.Zero;
	}

	/// <summary>
	/// Get the score required to earn two stars of current level.
	/// </summary>
	public int GetTwoStarsScore()
	{
		if (m_currentLevelScore == null)
		{
			return -1;
		}

		return GetTwoStarsScore(m_currentLevelScore.LevelID);
	}

	/// <summary>
	/// Get the score required to earn two stars of level with LevelName given.
	/// </summary>
	/// <param name='p_levelId'>Valid level name.</param>
	public int GetTwoStarsScore(LevelName p_levelId)
	{
		if (m_levelScoreMap == null)
		{
			return -1;
		}

		return m_levelScoreMap[p_levelId].TwoStarsScore;
	}

	/// <summary>
	/// Get the score required to earn three stars of current level.
	/// </summary>
	public int GetThreeStarsScore()
	{
		if (m_currentLevelScore == null)
		{
			return -1;
		}

		return GetThreeStarsScore(m_currentLevelScore.LevelID);
	}

	/// <summary>
	/// Get the score required to earn three stars of level with LevelName given.
	/// </summary>
	/// <param name='p_levelId'>Valid level name.</param>
	public int GetThreeStarsScore(LevelName p_levelId)
	{
		if (m_levelScoreMap == null)
		{
			return -1;
		}

		return m_levelScoreMap[p_levelId].ThreeStarsScore;
	}

	/// <summary>
	/// Return the result of the total score. 
	/// </summary>
	public int GetFinalScore()
	{
		// Kill, sub-goal and time scores summed; the time part can be -1 when the level has no
		// entry.
		return m_currentKillScore + m_currentGoalScore + GetTimeScore();
	}

	/// <summary>
	/// Return the result of the total score, adding p_time into the calculations.
	/// </summary>
	/// <param name="p_time">Time in seconds.</param>
	public int GetFinalScore(float p_time)
	{
		return m_currentKillScore + m_currentGoalScore + GetTimeScore(p_time);
	}

	/// <summary>
	/// Return the result of the total score, explicitly specifying the level.
	/// </summary>
	/// <param name="p_time">Time in seconds.</param>
	public int GetFinalScore(LevelName p_levelId, float p_time)
	{
		return m_currentKillScore + m_currentGoalScore + GetTimeScore(p_levelId, p_time);
	}

	/// <summary>
	/// Unlike TrackEvent, this adds points even while capture is off.
	/// </summary>
	public void SubGoalCompleted(bool p_isSubGoalA)
	{
		if (p_isSubGoalA)
		{
			m_currentGoalScore += m_currentLevelScore.SubGoalAScore;
		}
		else
		{
			m_currentGoalScore += m_currentLevelScore.SubGoalBScore;
		}
	}
}
