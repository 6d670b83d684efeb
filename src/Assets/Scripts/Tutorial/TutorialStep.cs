/*
 * Marks one tutorial step done when its CompleteOn game event arrives. Start registers Complete
 * for that event and, when FireTutorialStep is set, fires TutorialStep. Complete unregisters
 * first. It fires TutorialFinished when this step is the last step of the last block of the
 * scene's TutorialController.
 */
using UnityEngine;

public class TutorialStep : MonoBehaviour
{
    #region Fields
    public GameEventType CompleteOn = GameEventType.Move;
    public bool FireTutorialStep;
    private bool m_isComplete;
    #endregion

    #region Properties
    public bool IsComplete { get { return m_isComplete; } }
    #endregion

    #region Methods and Coroutines
    void Start()
    {
        GameEventController.RegisterForEvent(gameObject, CompleteOn, "Complete");
        if (FireTutorialStep)
        {
            GameEventController.FireEvent(GameEventType.TutorialStep);
        }
    }

    void Complete()
    {
        GameEventController.UnregisterForEvent(gameObject, CompleteOn);
        m_isComplete = true;
        TutorialController tutorial = FindObjectOfType(typeof(TutorialController)) as TutorialController;
        TutorialBlock last = tutorial.TutorialBlocks[tutorial.TutorialBlocks.Length - 1];
        if (last.Steps[last.Steps.Count - 1] == this)
        {
            GameEventController.FireEvent(GameEventType.TutorialFinished);
        }
    }
    #endregion Methods and Coroutines
}
