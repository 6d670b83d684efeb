/*
 * Plays tutorial blocks in array order, starting each one when the previous block reports
 * IsComplete. It marks the tutorial complete in the game profile after the last block, or when a
 * TutorialFinished event arrives.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour
{
    #region Fields
    public bool DestroyIfTutorialComplete;
    public TutorialBlock[] TutorialBlocks;
    private int m_currentBlock;
    #endregion
    
    #region Nested Types


    #endregion Nested Types

    #region Properties

    #endregion
    #region Methods and Coroutines
    
    void Start()
    {
        // With DestroyIfTutorialComplete set, a finished tutorial removes this object before it
        // registers for events or starts a block.
        if(DestroyIfTutorialComplete && GameProfileController.Instance.Data.TutorialComplete){
            Destroy(gameObject);
            return;            
        }
        GameEventController.RegisterForEvent(gameObject, GameEventType.TutorialFinished, "OnComplete");
        TutorialBlocks[0].Run();
    }

    private string m_debug;
    void OnGUI () {
        if(GameProfileController.Instance.Data.TutorialComplete){
            GUI.Label(new Rect(Screen.width * 0.5f - 50f, Screen.height * 0.5f - 50f, 100f, 100f), m_debug);
        }
    }

    void OnComplete(){

        GameProfileController.Instance.Data.TutorialComplete = true;
    }

    void Update()
    {
        
        if(TutorialBlocks[m_currentBlock].IsComplete){
            if(m_currentBlock < TutorialBlocks.Length - 1){
                m_currentBlock++;
                TutorialBlocks[m_currentBlock].Run();
            }
            else{
                OnComplete();
                // Disabling stops Update, so OnComplete runs only once from here.
                enabled = false;
            }
        }
    }
    #endregion Methods and Coroutines
}
