/*
 * Static helpers that forward game events, scores and badges to JavaScript in the hosting web page
 * through Application.ExternalCall. Track sends INIT, START and PLAY at most once each and sends
 * the earlier stages first, so a first PLAY emits INIT, START, PLAY in that order. BUY and TIME
 * SPENT go out on every call, and other names are ignored. UpdateTimer turns accumulated frame
 * time into one TIME SPENT event per minute.
 */
using UnityEngine;

public class CNGameTracking : MonoBehaviour
{
	/*
	 * Unity
	 */
	public static bool CNStart;
	public static bool CNInit;
	public static bool CNPlay;

    private static float m_CNTimer = 0;

    /// <summary>
    /// Each flag is set before its event is sent and is never cleared here, so repeat calls send
    /// nothing.
    /// </summary>
    public static void Track(string p_type)
    {
        switch (p_type)
        {
            case "INIT":
                if (!CNInit)
                {
                    CNInit = true;
                    SendTracking(p_type);
                }
                break;
            case "START":
                if (!CNStart)
                {

                    Track("INIT");

                    CNStart = true;
                    SendTracking(p_type);

                    Application.ExternalCall("AchievementUnityComm.doUnityGameStarted");
                }
                break;
            case "PLAY":
                if (!CNPlay)
                {
                    Track("START");

                    CNPlay = true;
                    SendTracking(p_type);
                }
                break;
            case "BUY":
            case "TIME SPENT":
                SendTracking(p_type);
                break;
        }

    }

    private static void SendTracking(string p_type)
    {
        Application.ExternalCall("cnGameTracking", p_type);
    }

    public static void SendScore(int p_score)
    {
        Debug.Log("Sending Score: " + p_score);

        Application.ExternalCall("TopScoresModuleComm.onScore", p_score);
    }

    public static void SendBadge(string p_badge)
    {
        // This call forwards the achievement earned to CN with a value of "1"
        //      Which value is sent doesnt matter
        Debug.Log("Sending Badge: " + p_badge);
        Application.ExternalCall("AchievementUnityComm.doSendStat", p_badge + ",1");
    }


    /// <summary>
    /// Maps a fixed set of badge names to numeric ids and returns 0 for any other name.
    /// </summary>
    private static int GetBadgeID(string p_badge)
    {
        switch (p_badge)
        {
            case "Ben10_Ready, Setting, Go!":
                return 200;
            case "Ben10_Mr. Moneybags":
                return 201;
            case "Ben10_Fill 'Er Up":
                return 202;
            case "Ben10_Jack of All Trades":
                return 203;
            case "Ben10_Treasure Seeker":
                return 204;
            case "Ben10_Brainpower":
                return 205;
        }

        return 0;
    }
	
	
	/*
	 * Unity
	 */
	public static void UpdateTimer(float p_deltaTime)
	{
		m_CNTimer += p_deltaTime;
		if( m_CNTimer>60 )
		{
			// The remainder is kept rather than reset: at 60.5 seconds one event is sent and 0.5
			// carries into the next minute. The test is strict, so exactly 60 waits for a later
			// frame.
			m_CNTimer -= 60;
			Track( "TIME SPENT" );
		}
	}
}
