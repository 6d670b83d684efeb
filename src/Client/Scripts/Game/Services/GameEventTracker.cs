/*
 * Counts five kinds of game events over this component's lifetime: Awake subscribes the object to
 * every event type with TrackEvent as the handler name, and TrackEvent adds one to the matching
 * counter, which the read-only properties expose.
 */
using UnityEngine;

// Generic class that listens to events and counts occurences of each type of event
public class GameEventTracker : MonoBehaviour {

    private int m_minionsKilled;
    private int m_towersDestroyed;
    private int m_basesDestroyed;
    private int m_bossesKilled;
    private int m_heroDeaths;

    public int MinionsKilled
    {
        get { return m_minionsKilled; }
    }

    public int TowersDestroyed
    {
        get { return m_towersDestroyed; }
    }

    public int BasesDestroyed
    {
        get { return m_basesDestroyed; }
    }

    public int BossesKilled
    {
        get { return m_bossesKilled; }
    }

    public int HeroDeaths
    {
        get { return m_heroDeaths; }
    }

    public void Awake()
    {
        // The string must match the TrackEvent method name below. Renaming one without the other
        // stops all counting.
        GameEventController.RegisterForEvent(gameObject, GameEventType.All, "TrackEvent");

        m_minionsKilled = 0;
        m_towersDestroyed = 0;
        m_basesDestroyed = 0;
        m_bossesKilled = 0;
        m_heroDeaths = 0;
    }

    // Called when an event occurs
    public void TrackEvent(object[] p_params)
    {
        // Payloads that are null or empty, or whose first element is not a GameEventType, are
        // ignored. Event types without a case below leave every counter unchanged.
        if (p_params == null || p_params.Length == 0 || !(p_params[0] is GameEventType))
        {
            return;
        }

        GameEventType eventType = (GameEventType)p_params[0];

        switch (eventType)
        {
            case GameEventType.MinionKilled:
                m_minionsKilled++;
                break;
            case GameEventType.TowerDestroyed:
                m_towersDestroyed++;
                break;
            case GameEventType.BaseDestroyed:
                m_basesDestroyed++;
                break;
            case GameEventType.BossKilled:
                m_bossesKilled++;
                break;
            case GameEventType.HeroDeath:
                m_heroDeaths++;
                break;
        }
    }
}
