/*
 * Serializable record of one scene object with flags for lightmapping, light probes and realtime
 * lighting. Unity serializes the private fields, and the properties read and write them unchanged.
 */
using UnityEngine;

/// <summary>
/// This class is used to store all objects in the current scene and modify their lightmapping/realtime light status.
/// </summary>
[System.Serializable]
public class SceneItem
{
    /// <summary>
    /// SerializeField lets Unity save these private fields, so renaming one drops values stored in
    /// existing assets.
    /// </summary>
    [SerializeField]
    private GameObject m_gameObject;

    [SerializeField]
    private bool m_lightmapEnabled;

    [SerializeField]
    private bool m_probesEnabled;

    [SerializeField]
    private bool m_realtimeEnabled;

    /// <summary>
    /// Holds a plain reference, since this class is not a Component.
    /// </summary>
    public GameObject gameObject
    {
        get
        {
            return m_gameObject;
        }
        set
        {
            m_gameObject = value;
        }
    }

    public bool lightmapEnabled
    {
        get
        {
            return m_lightmapEnabled;
        }
        set
        {
            m_lightmapEnabled = value;
        }
    }

    public bool probesEnabled
    {
        get
        {
            return m_probesEnabled;
        }
        set
        {
            m_probesEnabled = value;
        }
    }

    public bool realtimeEnabled
    {
        get
        {
            return m_realtimeEnabled;
        }
        set
        {
            m_realtimeEnabled = value;
        }
    }
}
