/*
 * Every frame, shows one object and hides the other according to the profile's TutorialComplete
 * flag; both fields must be assigned.
 */
using UnityEngine;

public class TutorialObjectSelector : MonoBehaviour
{
    #region Fields
    public GameObject ActiveIfTutorialComplete;
    public GameObject InactiveIfTutorialComplete;
    #endregion
    
    #region Nested Types


    #endregion Nested Types

    #region Properties

    #endregion
    #region Methods and Coroutines

    // Update is called once per frame
    void Update ()
    {
        var tutorialComplete = GameProfileController.Instance.Data.TutorialComplete;
        // Rechecking each frame makes the swap happen as soon as the flag changes, for example
        // when TutorialController sets it.
        ActiveIfTutorialComplete.SetActive (tutorialComplete);
        InactiveIfTutorialComplete.SetActive (!tutorialComplete);
    }

    #endregion Methods and Coroutines
}
