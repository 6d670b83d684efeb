/*
 * Loads scenes either directly or through a loading scene, keeps recent scene names and hands
 * parameters on through a static field. A clean load stores the target name and opens load_level,
 * where this component fades the screen and loads that target asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadLevelController : MonoBehaviour
{
    public const string LoadLevelSceneName = "load_level";

    private const int LevelHistorySize = 10;


    public static object[] Params;

    public float InitialDelay;
    public float FinalDelay;

    GameObject m_rootObject;

    static string m_sceneToLoad;

    public static Queue<string> LevelHistory { get; private set; }

    static LoadLevelController()
    {
        LevelHistory = new Queue<string>();
    }


    public static void LoadLevel(LevelName p_level, bool p_clean = true, params object[] p_params)
    {
        LoadLevel(p_level.GetSceneName(), p_clean, p_params);
    }
	
    public static void LoadLevel(string p_sceneName, bool p_clean = true, params object[] p_params)
    {
        // Only the last 10 names are kept; the eleventh enqueue drops the oldest.
        LevelHistory.Enqueue(p_sceneName);

        if (LevelHistory.Count > LevelHistorySize)
        {
            LevelHistory.Dequeue();
        }

        // Each load overwrites Params, so the next scene sees only the latest call's values.
        Params = p_params;

        if (!p_clean)
        {
            Application.LoadLevel(p_sceneName);
        }
        else
        {
            m_sceneToLoad = p_sceneName;
            Application.LoadLevel(LoadLevelSceneName);
        }
    }

    IEnumerator LoadSceneCR()
    {
        yield return new WaitForSeconds(InitialDelay);

        TransitionControllerNGUI.FadeOut();
        while (!TransitionControllerNGUI.IsFadeOutFinished())
            yield return null;

        // The target comes from the static name set by a clean LoadLevel call before this scene
        // opened.
        yield return Application.LoadLevelAsync(m_sceneToLoad);

        yield return new WaitForSeconds(FinalDelay);

        Destroy(m_rootObject);
    }

    // Use this for initialization
    void Start()
    {
        TransitionControllerNGUI.FadeIn();
        StartCoroutine(LoadSceneCR());
    }
}
