// Stand-in for Unity's engine (UnityEngine): legacy Animation with named clips of a length, advancing in game time; ParticleSystem.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        /// <summary>
        /// Unity's WrapMode also has Default, PingPong and ClampForever; this stub has only Once
        /// and Loop.
        /// </summary>
        Once = 1,
        Loop = 2
    }

    public class AnimationClip : Object
    {
        [SerializeField]
        float m_length;

        public float length { get { return m_length; } }
    }

    // Public fields: Instantiate copies them.
    [Serializable]
    public class AnimationState
    {
        public string name;
        public float length;
        public float speed = 1f;
        public float time;
        public bool enabled;
    }

    public class Animation : Behaviour, ITicking
    {
        [SerializeField]
        List<AnimationState> m_states = new List<AnimationState>();

        public AnimationState this[string p_name] { get { return m_states.Find(s => s.name == p_name); } }
        public bool isPlaying { get { return m_states.Exists(s => s.enabled); } }
        public bool IsPlaying(string p_name) { AnimationState s = this[p_name]; return s != null && s.enabled; }

        public void AddClip(AnimationClip p_clip, string p_name)
        {
            m_states.Add(new AnimationState { name = p_name, length = p_clip.length });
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

        void ITicking.Tick()
        {
            foreach (AnimationState s in m_states)
            {
                if (!s.enabled)
                {
                    continue;
                }
                s.time += Time.deltaTime * s.speed;
                // Here every enabled state stops and rewinds at its end, because states carry no
                // wrap mode; in Unity a state set to Loop keeps playing.
                if (s.speed >= 0f ? s.time >= s.length : s.time <= 0f)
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
        [SerializeField]
        float m_duration = 5f;

        public float duration { get { return m_duration; } }
        public float startLifetime = 5f;
        public bool enableEmission = true;
    }
}
