/*
 * Starts the next scene once loading is done: keeps the screen awake, then loads LoginScene
 * synchronously unless SkipLoginScene is set, otherwise loads TitleScene asynchronously.
 */
using UnityEngine;

public class CNLoadingController : MonoBehaviour
{
    /*
    * Properties
    */
    public string LoginScene;
    public string TutorialScene;
    public string TitleScene;

    public bool SkipLoginScene = true;

    public void OnLoad()
    {
    }

    public void LoadComplete()
    {
        Load();
    }

    public void Load()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (!SkipLoginScene)
        {
            Application.LoadLevel(LoginScene);
        }
        else
        {
            Application.LoadLevelAsync(TitleScene);
        }
    }
}
