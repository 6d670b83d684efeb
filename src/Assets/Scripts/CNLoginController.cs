/*
 * Handles the login screen. The guest button records START and goes on as not logged in, which
 * resets profile data. The login button hooks Logged to the profile loader and asks the hosting
 * page to open its login window, while Update polls CNProfileController each frame and moves to
 * TitleScene once the player is logged.
 */
using UnityEngine;

public class CNLoginController : MonoBehaviour
{
    /*
     * Properties
     */
    public string TitleScene;

    private bool m_login;

    /*
	 * Unity
	 */
	
    private void Start()
    {
    }
	
	public void LoginButton()
	{
        FeedbackDispatcher feedback = GetComponent<FeedbackDispatcher>();
        if (feedback)
        {
            feedback.PF("play_as_guest");
        }

        Login();
	}
    public void PlayAsGuestButton()
	{
        FeedbackDispatcher feedback = GetComponent<FeedbackDispatcher>();
        if (feedback)
        {
            feedback.PF("login");
        }

        CNGameTracking.Track("START");
        Logged(false);
    }

    private void Login()
    {
        CNProfileLoader.Instance.OnProfileLoaded += Logged;

        Application.ExternalCall("AchievementModule.onOpenWindow", "login");
    }

    private void Logged(bool p_logged)
    {
        if (!p_logged)
        {
            Debug.Log("Not Logged Reset");
            GameProfileController.Instance.Data.Reset();
    	}

    	LoadLevelController.LoadLevel(TitleScene, true);
    }


    protected void Update()
    {
        // Track sends INIT only on its first call, so calling it every frame adds no further
        // events.
        CNGameTracking.Track("INIT");

        if (!CNProfileController.IsLogged)
        {
            return;
        }

        Logged(true);
    }
}
