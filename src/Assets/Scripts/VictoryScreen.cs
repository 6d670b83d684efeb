/*
 * Runs the victory screen's count-up presentation. Awake snapshots the elapsed time, minion kills,
 * final score and star thresholds, then blanks the labels and zeroes each goal counter. Update
 * plays four phases in order (goal progress, game time, minion kills, score with stars), each
 * gated by its finished flag and by the m_waitTime countdown that pauses between phases; a mouse
 * click jumps straight to the final values. The button handlers reset Time.timeScale before
 * loading a scene, and the confirmation popups call back into this component by method name, so
 * those names must stay as they are.
 */
using System;
using UnityEngine;

public class VictoryScreen : MonoBehaviour
{
    // Labels for showing stuff
    public UILabel GameTime;
    public UILabel MinionKills;
    public UILabel GameScore;
    public GameObject FirstStar;
    public GameObject SecondStar;
    public GameObject ThirdStar;
    public GameObject ReplayButton;
    public UILabel MainGoal;
    public UILabel SubGoalA;
    public UILabel SubGoalB;    
    public UILabel MainGoalProgression;
    public UILabel SubGoalAProgression;
    public UILabel SubGoalBProgression;
    public GameObject MainGoalCheck;
    public GameObject SubGoalACheck;
    public GameObject SubGoalBCheck;
    public GameObject NewRecord;
    public exSpriteAnimation PopsSpriteAnimation;

    /// <summary>
    /// Compared with the loaded scene name: on a match the replay button is hidden and
    /// GoToNextLevel loads the web end scene instead of level selection.
    /// </summary>
    public string EndLevelWebVersion = "winter_2.4";
    public string EndLevelMobileVersion = "winter_2.4";
    public string PopsMagicAnimation = "pops_magic";
    public string PopsIdleAnimation = "pops_idle";
    
    // Private variables
    private GameController m_gameController;
    private float m_gameDuration;
    private int m_minionsKilled;
    private int m_finalScore;
    private int m_twoStarScore;
    private int m_threeStarScore;
    /// <summary>
    /// Fallback length in seconds for the star effect, kept when the sprite animation or its clip
    /// is missing; it is also how long phase 4 pauses after each star.
    /// </summary>
    private float m_popsAnimationLength = 1.1f;

    /// <summary>
    /// Duration in seconds of each phase; m_lerpHelper goes from 0 to 1 over this time, adding
    /// Time.fixedDeltaTime / duration each frame.
    /// </summary>
    private float m_animMissionDuration;
    private float m_animTimeDuration;
    private float m_animMinionDuration;
    private float m_animScoreDuration;
    private bool m_animMissionFinished;
    private bool m_animTimeFinished;
    private bool m_animMinionFinished;
    private bool m_animScoreFinished;

    /// <summary>
    /// Shared 0..1 interpolation factor; each phase resets it to 0 when it ends, so the next phase
    /// starts its count from zero.
    /// </summary>
    private float m_lerpHelper;
    /// <summary>
    /// Countdown before the current phase may run; every phase branch needs it at or below zero.
    /// </summary>
    private float m_waitTime;
    /// <summary>
    /// Index of the goal being animated in phase 1: 0 main goal, 1 sub goal A, 2 sub goal B, 3 all
    /// done.
    /// </summary>
    private int m_countMissions;

    FeedbackDispatcher m_feedbackDispatcher;

    /// <summary>
    /// Looks up the FeedbackDispatcher on this object the first time it is used and caches it.
    /// </summary>
    public FeedbackDispatcher Feedback
    {
        get
        {
            if( m_feedbackDispatcher == null )
            {
                m_feedbackDispatcher = GetComponent<FeedbackDispatcher>();
            }
            return m_feedbackDispatcher;
        }
    }
    
    /// <summary>
    /// Awake this instance
    /// </summary>
    public void Awake()
    {
        // The values are read once here, so later changes to the score, such as the star effect
        // adding to it, do not alter what the animation counts up to.
        m_gameController = GameController.Instance;
        // Store the score when we enter this screen, because
        // when the Pops hits it on victory animation it will add
        // to the final score of the player.
        m_gameDuration = LevelScoreController.Instance.GetTimeElapsed();
        m_minionsKilled = m_gameController.EventTracker.MinionsKilled;
        m_finalScore = LevelScoreController.Instance.GetFinalScore();
        m_twoStarScore = LevelScoreController.Instance.GetTwoStarsScore();
        m_threeStarScore = LevelScoreController.Instance.GetThreeStarsScore();

        // Configure the animations in time
        m_animMissionFinished = false;
        m_animTimeFinished = false;
        m_animMinionFinished = false;
        m_animScoreFinished = false;
        // Phase timings: missions 3 s (1 s per goal), time 2 s, minion kills 1 s, score 3 s unless
        // the star clip overrides it below.
        m_animMissionDuration = 3f;
        m_animTimeDuration = 2f;
        m_animMinionDuration = 1f;
        m_animScoreDuration = 3f;

        // Configure the score Pops animation in time
        if( PopsSpriteAnimation && PopsSpriteAnimation.GetAnimation(PopsMagicAnimation) != null)
        {
            m_popsAnimationLength = PopsSpriteAnimation.GetAnimation(PopsMagicAnimation).length;
            // Gives the score count room for three star effects plus a short gap each; a 1.1 s
            // clip gives (1.1 + 0.2) * 3 = 3.9 s.
            m_animScoreDuration = (m_popsAnimationLength + 0.2f) * 3f;
        }

        m_lerpHelper = 0f;
        // One-second delay before phase 1 begins.
        m_waitTime = 1f;

        // Labels stay hidden until their phase enables them.
        GameTime.enabled = false;
        MinionKills.enabled = false;
        GameScore.enabled = false;

        FirstStar.SetActive(false);
        SecondStar.SetActive(false);
        ThirdStar.SetActive(false);

        gameObject.SetActive(true);

        // Set goals
        MainGoal.text = GoalController.Instance.GetMainGoalDescription().ToUpper();
        SubGoalA.text = GoalController.Instance.GetSubGoalADescription().ToUpper();
        SubGoalB.text = GoalController.Instance.GetSubGoalBDescription().ToUpper();
        // The lerp will animate this process
        m_countMissions = 0;
        // Keeps only the target half of a "done/target" string, so "3/5" is shown as "0/5" and
        // phase 1 counts the left side up. The string must contain a '/', or progress[1] is out of
        // range.
        string progression = GoalController.Instance.GetMainGoalProgression().ToUpper();
        string[] progress = progression.Split(new char[]{'/'});
        string final = string.Format("0/{0}", progress[1]);
        MainGoalProgression.text = final;
        
        progression = GoalController.Instance.GetSubGoalAProgression().ToUpper();
        progress = progression.Split(new char[]{'/'});
        final = string.Format("0/{0}", progress[1]);
        SubGoalAProgression.text = final;
        
        progression = GoalController.Instance.GetSubGoalBProgression().ToUpper();
        progress = progression.Split(new char[]{'/'});
        final = string.Format("0/{0}", progress[1]);
        SubGoalBProgression.text = final;

        // Hides the replay button when the loaded scene is the one named by EndLevelWebVersion.
        if( Application.loadedLevelName.Equals( EndLevelWebVersion ) )
        {
            ReplayButton.SetActive( false );
        }
    }

    public void Update()
    {
        // After all four phases are done, including after a skip, Update does nothing more.
        if (m_animMissionFinished && m_animScoreFinished && m_animMinionFinished && m_animTimeFinished )
            return;

        // The user can click in the middle of the animation and skip it
            if (Input.GetMouseButtonUp(0))
            {
                // Skip path: marks every phase finished and writes the final values in one frame.
                m_animMissionFinished = true;
                m_animScoreFinished = true;
                m_animMinionFinished = true;
                m_animTimeFinished = true;

                GameTime.enabled = true;
                MinionKills.enabled = true;
                GameScore.enabled = true;

                TimeSpan time = TimeSpan.FromSeconds(m_gameDuration);
                // Hours are folded into minutes here, so 3725 s shows "62:05", while the animated
                // path shows "01:02:05".
                GameTime.text = String.Format("{0:D2}:{1:D2}", time.Hours * 60 + time.Minutes, time.Seconds);
                MinionKills.text = m_minionsKilled.ToString();
                GameScore.text = m_finalScore.ToString();
                // The third star needs all three goals completed and reads SubGoals[0] and [1], so
                // the goal list must have at least two sub goals.
                bool win = GoalController.Instance.MainGoal.GoalCompleted &&
                            GoalController.Instance.SubGoals[0].GoalCompleted &&
                            GoalController.Instance.SubGoals[1].GoalCompleted;

                // The activeInHierarchy checks keep a star that phase 4 already showed from being
                // switched on again, and stop Score3Stars from firing twice.
                if (!FirstStar.activeInHierarchy)
                {
                    FirstStar.SetActive(true);
                }
                if (!SecondStar.activeInHierarchy && m_finalScore >= m_twoStarScore)
                {
                    SecondStar.SetActive(true);
                }
                if (!ThirdStar.activeInHierarchy && win && m_finalScore >= m_threeStarScore)
                {
                    ThirdStar.SetActive(true);
                    GameEventController.FireEvent(GameEventType.Score3Stars, new object[] { Application.loadedLevelName.GetLevelName() });
                }

                MainGoalProgression.text = GoalController.Instance.GetMainGoalProgression().ToUpper();
                SubGoalAProgression.text = GoalController.Instance.GetSubGoalAProgression().ToUpper();
                SubGoalBProgression.text = GoalController.Instance.GetSubGoalBProgression().ToUpper();
                
                if (GoalController.Instance.MainGoal.GoalCompleted)
                {
                    MainGoalCheck.SetActive(true);
                }
                if (GoalController.Instance.SubGoals[0].GoalCompleted)
                {
                    SubGoalACheck.SetActive(true);
                }
                if (GoalController.Instance.SubGoals[1].GoalCompleted)
                {
                    SubGoalBCheck.SetActive(true);
                }
                // A new record needs the score to be strictly above the stored high score; equal
                // does not count.
                if (m_finalScore > GameController.Instance.CurrentHighScore)
                {
                    NewRecord.SetActive(true);
                }

                return;
            }


        // Each frame subtracts the fixed timestep, not the frame time, so with a 0.02 step the
        // one-second wait lasts 50 frames, however long those frames really take.
        m_waitTime -= Time.fixedDeltaTime;

        // ANIMATION PHASE 1 - MISSIONS 3 + 1 USELESS (FOR THE WINDOW TO DEAPPEAR)
        if (!m_animMissionFinished && m_waitTime <= 0f)
        {
            // Three goals share the phase duration, so each gets one third; with 3 s that is 1 s
            // per goal.
            float lerpTime = m_animMissionDuration / 3.0f;
            // Just take the 4th thing into account in order to smoothly change the panel
            string progress = String.Empty;
            string final;
            string[] percentageArray;
            if (m_countMissions == 0)
            {
                progress = GoalController.Instance.GetMainGoalProgression().ToUpper();
                percentageArray = progress.Split(new char[] {'/'});

                float value = 0;
                // If the done part does not parse, value stays 0 and the counter stays at 0.
                float.TryParse(percentageArray[0], out value);
                m_lerpHelper += Time.fixedDeltaTime / lerpTime;
                float result = Mathf.Lerp(0, value, m_lerpHelper);
                // The cast truncates, so the counter only shows whole numbers and reaches the full
                // value only once m_lerpHelper reaches 1.
                final = String.Format("{0}/{1}", (int)(result), percentageArray[1]);
                // The feedback sound plays only on frames where the shown number changes, not on
                // every frame.
                if (MainGoalProgression.text != final)
                {
                    Feedback.Play("missions");
                }

                MainGoalProgression.text = final;

                // Strictly greater than 1 here, where the sub goals use at least 1; once past it,
                // this goal is done and the next goal starts on a later frame.
                if (m_lerpHelper > 1f)
                {
                    m_countMissions++;
                    m_lerpHelper = 0f;
                    if (GoalController.Instance.MainGoal.GoalCompleted)
                    {
                        MainGoalCheck.SetActive(true);
                    }

                }
            }

            // Not an else branch, so when the main goal ends this frame, sub goal A starts at once
            // in the same frame.
            if (m_countMissions == 1)
            {
                progress = GoalController.Instance.GetSubGoalAProgression().ToUpper();
                percentageArray = progress.Split(new char[] {'/'});
                float value = 0;
                float.TryParse(percentageArray[0], out value);
                m_lerpHelper += Time.fixedDeltaTime / lerpTime;
                float result = Mathf.Lerp(0f, value, m_lerpHelper);
                final = String.Format("{0}/{1}", (int)(result), percentageArray[1]);
                if (SubGoalAProgression.text != final)
                {
                    Feedback.Play("missions");
                }

                SubGoalAProgression.text = final;

                // Together with the increment above, the helper goes up twice per frame here, so
                // sub goal A's count ends in about half of lerpTime.
                m_lerpHelper += Time.fixedDeltaTime / lerpTime;
                if (m_lerpHelper >= 1f)
                {
                    m_countMissions++;
                    m_lerpHelper = 0f;
                    if (GoalController.Instance.SubGoals[0].GoalCompleted)
                    {
                        SubGoalACheck.SetActive(true);
                    }
                }

            }

            if (m_countMissions == 2)
            {

                progress = GoalController.Instance.GetSubGoalBProgression().ToUpper();
                percentageArray = progress.Split(new char[] {'/'});
                float value = 0;
                float.TryParse(percentageArray[0], out value);
                m_lerpHelper += Time.fixedDeltaTime / lerpTime;
                float result = Mathf.Lerp(0f, value, m_lerpHelper);
                final = String.Format("{0}/{1}", (int)(result), percentageArray[1]);
                if (SubGoalBProgression.text != final)
                {
                    Feedback.Play("missions");
                }

                SubGoalBProgression.text = final;

                // As with sub goal A, the helper goes up twice per frame, so this count ends in
                // about half of lerpTime.
                m_lerpHelper += Time.fixedDeltaTime / lerpTime;
                if (m_lerpHelper >= 1f)
                {
                    m_countMissions++;
                    m_lerpHelper = 0f;
                    if (GoalController.Instance.SubGoals[1].GoalCompleted)
                    {
                        SubGoalBCheck.SetActive(true);
                    }
                }

            }
            
            // After the third goal, waits one second, then hands over to phase 2.
            if(m_countMissions == 3)
            {
                m_waitTime = 1f;
                m_lerpHelper = 0f;
                m_animMissionFinished = true;
            }
            
            // Returning here makes the phases run one after another, never two in the same frame.
            return;
        }

        // ANIMATION PHASE 2
        if (!m_animTimeFinished && m_waitTime <= 0f)
        {
            if (!GameTime.enabled)
            {
                GameTime.enabled = true;
            }

            // Interpolates the snapshot duration in seconds; the label drops the hours field while
            // the value is under one hour.
            float result = Mathf.Lerp(0, m_gameDuration, m_lerpHelper);
            TimeSpan time = TimeSpan.FromSeconds(result);
            string final;
            if (time.Hours == 0)
            {
                final = String.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
            }
            else
            {
                final = String.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
            }

            if (GameTime.text != final)
            {
                Feedback.Play("durations");
            }

            GameTime.text = final;
            m_lerpHelper += Time.fixedDeltaTime / m_animTimeDuration;
            if (m_lerpHelper >= 1f)
            {
                m_animTimeFinished = true;
                m_lerpHelper = 0f;
                m_waitTime = 1f;
                // Writes the exact final duration, since the last lerp step may fall just short of
                // it.
                time = TimeSpan.FromSeconds(m_gameDuration);
                if (time.Hours == 0)
                {
                    GameTime.text = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
                }
                else
                {
                    GameTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
                }
                
            }

            return;
        }

        // ANIMATION PHASE 3
        if (!m_animMinionFinished && m_waitTime <= 0f)
        {
            if (!MinionKills.enabled)
            {
                MinionKills.enabled = true;
            }

            // Counts kills up from 0; with 40 kills and a helper of 0.5 the label shows 20.
            float result = Mathf.Lerp(0f, m_minionsKilled, m_lerpHelper);
            if (MinionKills.text != ( (int)result ).ToString())
            {
                Feedback.Play("durations");
            }

            MinionKills.text = ((int)result).ToString();

            m_lerpHelper += Time.fixedDeltaTime / m_animMinionDuration;
            if (m_lerpHelper >= 1f)
            {
                m_animMinionFinished = true;
                m_lerpHelper = 0f;
                m_waitTime = 1f;
                // Ensures the label ends on the exact kill count despite truncation.
                MinionKills.text = m_minionsKilled.ToString();
            }

            return;
        }

        // ANIMATION PHASE 4
        if (!m_animScoreFinished && m_waitTime <= 0f)
        {
            if (!GameScore.enabled)
            {
                GameScore.enabled = true;
            }

            float result = Mathf.Lerp(0f, m_finalScore, m_lerpHelper);
            if (GameScore.text != ((int)result).ToString())
            {
                Feedback.Play("score");
            }

            GameScore.text = ((int) result).ToString();

            // The first star appears as soon as phase 4 starts. Setting m_waitTime to the clip
            // length pauses the score count until the effect has played, because this branch needs
            // m_waitTime <= 0.
            if (!FirstStar.activeInHierarchy)
            {
                FirstStar.SetActive(true);
                m_waitTime = m_popsAnimationLength;
                PopsSpriteAnimation.Play(PopsMagicAnimation);
            }

            // The second star appears once the counted score, not the final one, reaches the
            // two-star threshold, so it shows partway through the count.
            if (!SecondStar.activeInHierarchy && (int) result >= m_twoStarScore)
            {
                SecondStar.SetActive(true);
                m_waitTime = m_popsAnimationLength;
                PopsSpriteAnimation.Play(PopsMagicAnimation);
            }

            bool win = GoalController.Instance.MainGoal.GoalCompleted &&
                        GoalController.Instance.SubGoals[0].GoalCompleted &&
                        GoalController.Instance.SubGoals[1].GoalCompleted;
            // The third star needs all goals completed as well as the three-star score, and fires
            // Score3Stars with the level name.
            if (!ThirdStar.activeInHierarchy && win && (int) result >= m_threeStarScore)
            {
                ThirdStar.SetActive(true);
                m_waitTime = m_popsAnimationLength;
                PopsSpriteAnimation.Play(PopsMagicAnimation);
                GameEventController.FireEvent(GameEventType.Score3Stars, new object[] { Application.loadedLevelName.GetLevelName() });
            }

            m_lerpHelper += Time.fixedDeltaTime / m_animScoreDuration;
            if (m_lerpHelper >= 1f)
            {
                m_animScoreFinished = true;
                m_lerpHelper = 0f;
                m_waitTime = 1f;

                // Final settle: writes the exact score, checks for a new record and awards any
                // star the truncated count did not reach.
                GameScore.text = m_finalScore.ToString();
                if (m_finalScore > GameController.Instance.CurrentHighScore)
                {
                    NewRecord.SetActive(true);
                }
                // Just in case we dont want 3 score animation at the end
                if (!SecondStar.activeInHierarchy && m_finalScore >= m_twoStarScore)
                {
                    SecondStar.SetActive(true);
                    m_waitTime = m_popsAnimationLength;
                    PopsSpriteAnimation.Play(PopsMagicAnimation);
                }
                if (!ThirdStar.activeInHierarchy && win && m_finalScore >= m_threeStarScore)
                {
                    ThirdStar.SetActive(true);
                    m_waitTime = m_popsAnimationLength;
                    PopsSpriteAnimation.Play(PopsMagicAnimation);
                    GameEventController.FireEvent(GameEventType.Score3Stars, new object[] { Application.loadedLevelName.GetLevelName() });
                }

                if( PopsSpriteAnimation != null )
                {
                    // Returns the sprite to idle after one play of the magic clip, through Invoke
                    // by method name.
                    float popsMagicAnimationLength = PopsSpriteAnimation.GetAnimation( PopsMagicAnimation ).length;
                    Invoke("ReturnToPopsIdleAnimation", popsMagicAnimationLength);
                }
            }
            return;
        }
    }

    /// <summary>
    /// Called through Invoke by its name string; renaming it stops the idle animation from coming
    /// back.
    /// </summary>
    private void ReturnToPopsIdleAnimation()
    {
        PopsSpriteAnimation.Play( PopsIdleAnimation );
    }

    /// <summary>
    /// The string arguments name methods on this component that the popup calls back, so they must
    /// match GoHome and CloseConfirmation.
    /// </summary>
    private void GoHomeConfirmation()
    {
        // Show the confirmation story.
        PopupManager.Instance.ShowConfirmation("Level Selection?", "GoHome", "CloseConfirmation", this.gameObject);
    }

    /// <summary>
    /// Time.timeScale is reset first because the scale is not reset by loading a scene, and the
    /// next scene would start paused.
    /// </summary>
    private void GoHome()
    {
        // Reset the game time and go to the level selection
        Time.timeScale = 1.0f;
        Application.LoadLevel("level_selection");
    }

    private void GoToNextLevel()
    {
        // Reset the game time and load the next screen
        Time.timeScale = 1.0f;
        // Level selection is the default; only the scene named by EndLevelWebVersion goes to the
        // web end comic.
        string nextLevel = "level_selection";

        if( Application.loadedLevelName.Equals( EndLevelWebVersion ) )
        {
            nextLevel = "comic_end_web";
        }

        Application.LoadLevel(nextLevel);
    }

    /// <summary>
    /// The popup calls back RestartLevel or CloseConfirmation by name on this object.
    /// </summary>
    private void RestartLevelConfirmation()
    {
        // Show the confirmation story.
        PopupManager.Instance.ShowConfirmation("Restart level?", "RestartLevel", "CloseConfirmation", this.gameObject);
    }

    /// <summary>
    /// Reloads the current scene by name after restoring normal time speed.
    /// </summary>
    private void RestartLevel()
    {
        // Reset the game time and restart the level
        Time.timeScale = 1.0f;
        Application.LoadLevel(Application.loadedLevelName);
    }

    /// <summary>
    /// Callback for the popup's cancel choice; only closes the popup and leaves the screen as it
    /// is.
    /// </summary>
    private void CloseConfirmation()
    {
        // Call the close method of the Popup manager.
        PopupManager.Instance.ClosePopup();
    }
}
