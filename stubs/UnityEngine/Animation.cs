// Stand-in for Unity's engine (UnityEngine): legacy Animation with named clips of a length, advancing in game time; ParticleSystem.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
    }

    [Serializable]
    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public float time;
        public bool enabled;
        public WrapMode wrapMode;

        public float length { get { return (object)clip == null ? 0f : clip.length; } }
    }

    public class Animation : Behaviour, ITicking
    {
        public AnimationClip clip;
        public WrapMode wrapMode;
        [SerializeField]
        List<AnimationState> m_states = new List<AnimationState>();

        public AnimationState this[string p_name] { get { return m_states.Find(s => s.name == p_name); } }
        public bool isPlaying { get { return m_states.Exists(s => s.enabled); } }
        public bool IsPlaying(string p_name) { AnimationState s = this[p_name]; return s != null && s.enabled; }
        public bool Play() { return (object)clip != null && Play(m_states.Find(s => s.clip == clip).name); }

        public void AddClip(AnimationClip p_clip, string p_name)
        {
            m_states.RemoveAll(s => s.name == p_name);
            m_states.Add(new AnimationState { name = p_name, clip = p_clip, wrapMode = p_clip.wrapMode });
        }

        // Plays the named clip from where its time is, stopping the others.
        public bool Play(string p_name)
        {
            AnimationState state = this[p_name];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + p_name + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in m_states)
            {
                if (s != state && s.enabled)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
            state.enabled = true;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in m_states)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        public void Stop(string p_name)
        {
            AnimationState s = this[p_name];
            if (s != null)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        void ITicking.Tick()
        {
            foreach (AnimationState s in m_states)
            {
                if (!s.enabled)
                {
                    continue;
                }
                s.time += Time.deltaTime * s.speed;
                WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
                {
                    s.time = s.length > 0f ? Mathf.Repeat(s.time, s.length) : 0f;
                }
                else if (mode == WrapMode.ClampForever)
                {
                    s.time = Mathf.Clamp(s.time, 0f, s.length);
                }
                else if (s.speed >= 0f ? s.time >= s.length : s.time <= 0f)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
        }
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public float startLifetime = 5f;
        public bool enableEmission = true;
        public bool loop = true;
        bool m_playing;

        public bool isPlaying { get { return m_playing; } }

        public void Play()
        {
            m_playing = true;
        }

        public void Stop()
        {
            m_playing = false;
        }
    }
}
