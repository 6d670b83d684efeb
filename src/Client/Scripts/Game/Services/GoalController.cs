/*
 * Tracks one main goal and any number of subgoals, and shows their changes on a sliding panel.
 * Each frame, Update compares every condition's completion and AdvancedStep flag with its cached
 * state and queues the conditions that changed. It also drops the enemy wall when the main goal
 * completes and reports subgoal changes to LevelScoreController. Queued conditions are shown one
 * at a time: Show fills the panel and plays the tween forward, the tween callback schedules Hide
 * five seconds later, and only after the reverse tween ends can the next one show. The Get methods
 * build the panel texts and the progress fraction from each condition's concrete type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoalController : MonoBehaviour
{
	public GameObject 		GoalUpdate;
	private UILabel 		m_goalDescription;
	private UILabel 		m_goalProgression;
	private UISprite 		m_goalSlider;


	public VictoryCondition MainGoal;					// The main goal of the level. This could be destroying all the towers, level up your hero, etc. It is also the condition that destroys the wall
	public VictoryCondition[] SubGoals;					// Subgoals that can also be completed in your level. If both subgoals are completed, you'll get a bonus

    public UILabel[]        GoalLabels;
    
	/// <summary>
	/// Index 0 mirrors MainGoal and index i mirrors SubGoals[i-1]. InitializeGoals builds it, and
	/// must run before Update uses it.
	/// </summary>
	private List<bool> 		m_goalCompleted;			// Saves which goals are completed, so that changes in goal completion can be detected

	private UISprite 		m_mainGoalCheck;			// Sprite that shows that the maingoal is completed
	private UISprite 		m_subGoalACheck;			// Sprite that shows that the first subgoal is completed
	private UISprite 		m_subGoalBCheck;			// Sprite that shows that the second subgoal is completed

	public TweenPosition 		m_tween;

	public EnemyWall 		EnemyWall;					// Reference to the wall, the wall gets activated when the main goal is completed

	private Queue<VictoryCondition> m_goalsUpdated;		// Store which victory condition got updated, so that we know which goal to display on the goalupdate whiteboard

	/// <summary>
	/// True from Show until Hide. While it is set, no other queued goal is displayed.
	/// </summary>
	private bool isDisplaying = false;





	private static GoalController m_instance;
	public static GoalController Instance
	{
		get	{
			// Uses an existing GoalController in the scene if there is one. Otherwise it creates a
			// new object that persists across scene loads and adds a fresh component to it.
			if(m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(GoalController)) as GoalController;
				if (m_instance == null) {
					GameObject tmp = new GameObject("_GoalController");
					DontDestroyOnLoad(tmp);
					m_instance = tmp.AddComponent<GoalController>();			
				}
			}
			return m_instance;		
		}
	}

	void Start()
	{
		InitializeGoals();
	}
	
	public void InitializeGoals()
	{
		m_goalCompleted = new List<bool>();
		m_goalsUpdated = new Queue<VictoryCondition>();

		// Every condition gets the same wall reference and a false entry in the completion list,
		// so the list is always one longer than SubGoals.
		MainGoal.m_wall = this.EnemyWall;
		m_goalCompleted.Add(false);

		ShowGoalCompleted(MainGoal, 0);

        int index = 1;
		foreach(VictoryCondition subPart in SubGoals)
		{
			subPart.m_wall = this.EnemyWall;

            ShowGoalCompleted(subPart, index);
			m_goalCompleted.Add(false);
            index++;
		}


		// The tween reports the end of both the show and the hide plays to TweenPositionFinished.
		m_tween.eventReceiver = gameObject;
		m_tween.callWhenFinished  = "TweenPositionFinished";

		// GoalUpdate must contain these child paths, each with the component requested.
		m_goalDescription = GoalUpdate.transform.FindChild("texts/mission_description").GetComponent<UILabel>();
		m_goalProgression = GoalUpdate.transform.FindChild("texts/mission_steps").GetComponent<UILabel>();
		m_goalSlider = GoalUpdate.transform.FindChild("misison_progress/fill").GetComponent<UISprite>();
	}

	// Update is called once per frame
	void Update () 
	{
		for (int i=0; i< m_goalCompleted.Count; i++)
		{
			if (i == 0)
			{
				// A change in completion or a reported step queues the goal once. Clearing
				// AdvancedStep afterwards stops the same step from being queued again on the next
				// frame.
				if (m_goalCompleted[i] != MainGoal.GoalCompleted || MainGoal.AdvancedStep)
				{
					AddGoalToQueue(MainGoal);

					if (m_goalCompleted[i] != MainGoal.GoalCompleted)
						m_goalCompleted[i] = MainGoal.GoalCompleted;

					MainGoal.AdvancedStep = false;
				}
			}
			else
			{
				if (m_goalCompleted[i] != SubGoals[i-1].GoalCompleted || SubGoals[i-1].AdvancedStep)
				{
					AddGoalToQueue(SubGoals[i-1]);

					if (m_goalCompleted[i] != SubGoals[i-1].GoalCompleted)
						m_goalCompleted[i] = SubGoals[i-1].GoalCompleted;

                    // Each subgoal change is also passed to LevelScoreController, with true for
                    // the first subgoal and false for any later one.
                    bool firstSubGoal = (i-1) == 0;
                    SubGoals[i - 1].AdvancedStep = false;
                    LevelScoreController.Instance.SubGoalCompleted(firstSubGoal);

				}
			}
		}

		// Display starts only when something is queued, nothing is on show and the last hide tween
		// has finished.
		if (m_goalsUpdated != null && m_goalsUpdated.Count > 0 && !isDisplaying && isHideTweenCompleted)
			Show();
	}

	public void AddGoalToQueue(VictoryCondition p_condition)
	{
		m_goalsUpdated.Enqueue(p_condition);

		// Whenever the main goal is queued while completed, the wall is told to fall.
		if (p_condition == MainGoal && EnemyWall != null && p_condition.GoalCompleted)
		{
			EnemyWall.Fall();

		}
	}

	public void ShowGoalCompleted(VictoryCondition p_condition, int p_index = 0)
	{
	}

	public string GetDescription(VictoryCondition p_condition)
	{
		string description = string.Empty;

		// Types are matched exactly, so a subclass of these conditions gets an empty string. The
		// text includes a count: 2 of 5 towers gives a (2/5) suffix.
		if (p_condition.GetType() == typeof(ConqueredTowers))
		{
			ConqueredTowers cond = p_condition as ConqueredTowers;
			
			if (cond)
			{
				if (cond.ConquerAllTowers)
				{
					description = "Destroy All Enemy Prank Machines (" + cond.TowersConquered + "/" + cond.TowersToConquer + ")";
				}
				else
				{
					description = "Prank machines destroyed (" + cond.TowersConquered +"/"+ cond.TowersToConquer + ")";
				}
			}
		}
		
		if (p_condition.GetType() == typeof(LevelUpUntilLevel))
		{
			LevelUpUntilLevel cond = p_condition as LevelUpUntilLevel;
			
			if (cond)
			{
				description = "Level up ";
				// When one character is to be levelled, it is named by its value. Any other count
				// uses the both-heroes wording.
				if (cond.CharactersToLevelUp.Count == 1)
				{
					description += cond.CharactersToLevelUp[0].ToString();
				}
				else
				{
					description += "both heroes";
				}
				description += " to level " + cond.TargetLevel + " (" + cond.CharactersLeveled +"/"+ cond.CharactersToLevelUp.Count + ")";
			}
		}
		
		
		if (p_condition.GetType() == typeof(DestroyedMinions))
		{
			DestroyedMinions cond = p_condition as DestroyedMinions;
			
			if (cond)
			{
				description = "Defeat " + cond.MinionsToDestroy + " minions (" + cond.MinionsKilled +"/"+ cond.MinionsToDestroy + ")";
			}
		}
		
		
		if (p_condition.GetType() == typeof(BossKill))
		{
			BossKill cond = p_condition as BossKill;
			
			if (cond)
			{
				if (cond.BossName == Character.CharacterName.BossFall)
				{
					description = "Defeat Death";
				}
				else if (cond.BossName == Character.CharacterName.BossWinter)
				{
					description = "Defeat Santa";
				}
				else
				{
					description = "Kill the boss";
				}
			}
		}

		return description;
	}
	public string GetProgression(VictoryCondition p_condition)
	{
		string progression = string.Empty;

		// A null condition returns an empty string. Each case writes a done/total pair: 3 of 10
		// minions gives 3/10, and a boss reads 1/1 once killed.
		if (p_condition == null) return progression;

		if (p_condition.GetType() == typeof(ConqueredTowers))
		{
			ConqueredTowers cond = p_condition as ConqueredTowers;
			
			if (cond)
			{
                progression = cond.TowersConquered.ToString() + "/" + cond.TowersToConquer.ToString();

			}
		}
		
		if (p_condition.GetType() == typeof(LevelUpUntilLevel))
		{
			LevelUpUntilLevel cond = p_condition as LevelUpUntilLevel;
			
			if (cond)
			{
                progression = cond.CharactersLeveled.ToString() + "/" + cond.CharactersToLevelUp.Count.ToString();

			}
		}
		
		
		if (p_condition.GetType() == typeof(DestroyedMinions))
		{
			DestroyedMinions cond = p_condition as DestroyedMinions;
			
			if (cond)
			{
                progression = cond.MinionsKilled.ToString() + "/" + cond.MinionsToDestroy.ToString();

			}
		}
		
		
		if (p_condition.GetType() == typeof(BossKill))
		{
			BossKill cond = p_condition as BossKill;
			
			if (cond.Killed)
			{
                progression = "1/1";
			}
            else
            {
                progression = "0/1";
            }
            
		}
		
		return progression;
	}

    public float GetProgressionPercentage(VictoryCondition p_condition)
    {
        float progression = 0.0f;

        if (p_condition == null) return progression;

        if (p_condition.GetType() == typeof(ConqueredTowers))
        {
            ConqueredTowers cond = p_condition as ConqueredTowers;

            if (cond)
            {
                // Ratio of done to total: 3 towers out of 4 gives 0.75.
                progression = (float)cond.TowersConquered / (float)cond.TowersToConquer;

            }
        }

        if (p_condition.GetType() == typeof(LevelUpUntilLevel))
        {
            LevelUpUntilLevel cond = p_condition as LevelUpUntilLevel;

            if (cond)
            {
                progression = (float)cond.CharactersLeveled / (float)cond.CharactersToLevelUp.Count;
            }
        }


        if (p_condition.GetType() == typeof(DestroyedMinions))
        {
            DestroyedMinions cond = p_condition as DestroyedMinions;

            if (cond)
            {
                progression = (float)cond.MinionsKilled / (float)cond.MinionsToDestroy;
            }
        }


        if (p_condition.GetType() == typeof(BossKill))
        {
            BossKill cond = p_condition as BossKill;

            if (cond.Killed)
            {
                progression = 1.0f;
            }
            else
            {
                progression = 0.0f;
            }

        }

        // Clamping keeps the slider fill between 0 and 1, so 12 minions killed out of 10 still
        // gives 1.
        progression = Mathf.Clamp(progression, 0.0f, 1.0f);

        return progression;
    }


    public string GetOnlyDescription(VictoryCondition p_condition)
    {
        string description = string.Empty;

        if (p_condition == null) return description;

        // Uses the same wording as GetDescription but without the running counts. Show puts this
        // text in the panel's description label.
        if (p_condition.GetType() == typeof(ConqueredTowers))
        {
            ConqueredTowers cond = p_condition as ConqueredTowers;

            if (cond)
            {
                if (cond.ConquerAllTowers)
                {
                    description = "Destroy All Enemy Prank Machines ";
                }
                else
                {
                    description = "Prank machines destroyed " + cond.TowersToConquer;
                }
            }
        }

        if (p_condition.GetType() == typeof(LevelUpUntilLevel))
        {
            LevelUpUntilLevel cond = p_condition as LevelUpUntilLevel;
            description = "Level up ";
            if (cond)
            {
                if (cond.CharactersToLevelUp.Count == 1)
                {
                    description += cond.CharactersToLevelUp[0].ToString();
                }
                else
                {
                    description += "both heroes";
                }

                description += " to level " + cond.TargetLevel;
            }
        }


        if (p_condition.GetType() == typeof(DestroyedMinions))
        {
            DestroyedMinions cond = p_condition as DestroyedMinions;

            if (cond)
            {
                description = "Defeat " + cond.MinionsToDestroy + " minions";
            }
        }


        if (p_condition.GetType() == typeof(BossKill))
        {
            BossKill cond = p_condition as BossKill;

            if (cond)
            {
                if (cond.BossName == Character.CharacterName.BossFall)
                {
                    description = "Defeat Death";
                }
                else if (cond.BossName == Character.CharacterName.BossWinter)
                {
                    description = "Defeat Santa";
                }
                else
                {
                    description = "Kill the boss";
                }
            }
        }

        return description;
    }
    
    public string GetMainGoalDescription()
    {
        return GetOnlyDescription(MainGoal);
    }

    /// <summary>
    /// The ContextMenu attributes let these be run from the component's menu in the Unity editor.
    /// They return an empty string when that subgoal does not exist.
    /// </summary>
    [ContextMenu("SubGoalA")]
    public string GetSubGoalADescription()
    {
        string description = string.Empty;

        if(SubGoals.Length > 0)
            description = GetOnlyDescription(SubGoals[0]);

        return description;
    }

    [ContextMenu("SubGoalB")]
    public string GetSubGoalBDescription()
    {
        string description = string.Empty;

        if(SubGoals.Length > 1)
            description = GetOnlyDescription(SubGoals[1]);

        return description;
    }

    public string GetMainGoalProgression()
    {
        return GetProgression(MainGoal);
    }

    [ContextMenu("SubGoalA Progression")]
    public string GetSubGoalAProgression()
    {
        string description = string.Empty;

        if(SubGoals.Length > 0)
        description = GetProgression(SubGoals[0]);

        return description;
    }

    [ContextMenu("SubGoalB Progression")]
    public string GetSubGoalBProgression()
    {
        string description = string.Empty;

        if(SubGoals.Length > 1)
            description = GetProgression(SubGoals[1]);

        return description;
    }

    /// <summary>
    /// Starts true so the first queued goal can show before any hide has run.
    /// </summary>
    private bool isHideTweenCompleted = true;

    void TweenPositionFinished()
    {
        //after display...   hide
        if (isDisplaying)
        {
            CancelInvoke("Hide");
            Invoke("Hide", 5f);
        }
        else
        {
            isHideTweenCompleted = true;
        }
    }
    



	public void Show()
    {
        // When the object is inactive, nothing is dequeued, so queued goals wait until it is
        // active again.
        if(!gameObject.activeInHierarchy)
            return;


        Debug.Log("SHOW " + m_goalsUpdated.Count);

        // Each Show takes one condition; the rest stay queued for later cycles.
        VictoryCondition condition = m_goalsUpdated.Dequeue();

        m_goalDescription.text = GetOnlyDescription(condition);
        m_goalProgression.text = GetProgression(condition);
        m_goalSlider.fillAmount = GetProgressionPercentage(condition);

        //display
        isDisplaying = true;
        m_tween.Play(true);
	}

    public void Hide()
    {
        if (!gameObject.activeInHierarchy)
            return;

        
        // Clearing isDisplaying first makes the end of the reverse tween take the hide branch of
        // TweenPositionFinished.
        isDisplaying = false;
        isHideTweenCompleted = false;
        m_tween.Play(false);
    }




    public void Disable()
    {
        GoalUpdate.SetActive(false);
    }
}
