// Stand-in for ex2D (exDev): sprite animation clips played by name; a clip's events send their message to the object.
using System.Collections.Generic;
using UnityEngine;

public class exSpriteAnimClip : ScriptableObject
{
    [System.Serializable]
    public class EventInfo
    {
        public float time;
        public string methodName;
        public string stringParam;
    }

    public float length = 1f;
    public WrapMode wrapMode = WrapMode.Once;
    public List<EventInfo> eventInfos = new List<EventInfo>();
}

public class exSpriteAnimState
{
    public exSpriteAnimClip clip;
    public float length;
    public float speed = 1f;
    public float time;

    public exSpriteAnimState(exSpriteAnimClip p_clip)
    {
        clip = p_clip;
        length = p_clip.length;
    }
}

public class exSpriteAnimation : MonoBehaviour
{
    public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();

    private Dictionary<string, exSpriteAnimState> m_states;
    private exSpriteAnimState m_current;
    private bool m_playing;
    private int m_plays;
    private float m_fired;

    public exSpriteAnimState GetAnimation(string p_name)
    {
        if (m_states == null)
        {
            m_states = new Dictionary<string, exSpriteAnimState>();
        }
        exSpriteAnimState state;
        if (!m_states.TryGetValue(p_name, out state))
        {
            exSpriteAnimClip clip = animations.Find(p_clip => p_clip != null && p_clip.name == p_name);
            if (clip == null)
            {
                return null;
            }
            m_states[p_name] = state = new exSpriteAnimState(clip);
        }
        return state;
    }

    public void Play(string p_name)
    {
        exSpriteAnimState state = GetAnimation(p_name);
        if (state == null)
        {
            return;
        }
        m_current = state;
        m_playing = true;
        m_plays++;
        m_fired = -1f;
        state.time = 0f;
    }

    public void Stop()
    {
        m_playing = false;
        m_current = null;
    }

    public bool IsPlaying(string p_name)
    {
        return enabled && m_playing && m_current.clip.name == p_name;
    }

    public bool IsPaused(string p_name)
    {
        return !enabled && m_playing && m_current.clip.name == p_name;
    }

    void Update()
    {
        if (!m_playing)
        {
            return;
        }
        exSpriteAnimState state = m_current;
        int plays = m_plays;
        state.time += Time.deltaTime * state.speed;
        while (true)
        {
            float end = Mathf.Min(state.time, state.length);
            foreach (exSpriteAnimClip.EventInfo info in state.clip.eventInfos)
            {
                if (info.time > m_fired && info.time <= end)
                {
                    SendMessage(info.methodName, info.stringParam, SendMessageOptions.DontRequireReceiver);
                    if (plays != m_plays || !m_playing)
                    {
                        return;
                    }
                }
            }
            m_fired = end;
            if (state.time < state.length)
            {
                return;
            }
            if (state.clip.wrapMode != WrapMode.Loop || state.length <= 0f)
            {
                state.time = state.length;
                m_playing = false;
                return;
            }
            state.time -= state.length;
            m_fired = -1f;
        }
    }
}
