/*
 * Runs a list of tutorial steps one at a time. Awake copies Steps into RemainingSteps and numbers
 * and hides every step. Run shows the first step, and Update hides and removes each completed
 * step, shows the next, and sets IsComplete once none remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialBlock : MonoBehaviour
{
     #region Fields
    [SerializeField]
    public List<TutorialStep> _steps;
    #endregion
    
    #region Nested Types


    #endregion Nested Types

    #region Properties
    public List<TutorialStep> Steps
    {
        // Creates the list on first read, so Steps is never null.
        get { return _steps ?? (_steps = new List<TutorialStep>()); }
    }

    public List<TutorialStep> RemainingSteps;

    private bool m_isComplete;
    public bool IsComplete { get { return m_isComplete; } }
    #endregion

    #region Methods and Coroutines
    void Awake(){
        Debug.Log(gameObject.name + " LOADED");
        RemainingSteps = new List<TutorialStep>(Steps);
        int counter = 0;
        foreach(TutorialStep step in RemainingSteps){
            counter++;
            // Names get a 1-based order prefix; for example, a second step named Intro becomes
            // 2_Intro.
            step.gameObject.name = counter.ToString() + "_" + step.gameObject.name;
            step.gameObject.SetActive(false);
        }

    }

    public void Run(){
        RemainingSteps[0].gameObject.SetActive(true);
    }
    
    void Update(){
        if(m_isComplete) return;
        if(RemainingSteps[0].IsComplete){
            RemainingSteps[0].gameObject.SetActive(false);
            RemainingSteps.RemoveAt(0);
            if(RemainingSteps.Count > 0){
                RemainingSteps[0].gameObject.SetActive(true);
            }
            else{
                m_isComplete = true;
            }
        }
    }
    #endregion Methods and Coroutines
}
