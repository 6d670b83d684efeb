// Stand-in for Unity's engine (UnityEngine): audio sources whose clips play in real time and stop at their end unless looping.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField]
        float m_length;

        public float length { get { return m_length; } }
    }

    public class AudioListener : Behaviour
    {
    }

    public static class AudioSettings
    {
        /// <summary>
        /// Unity's dspTime is the audio system's own clock; this stub returns
        /// Time.realtimeSinceStartup instead, and PlayScheduled and SetScheduledEndTime compare
        /// against it.
        /// </summary>
        public static double dspTime { get { return Time.realtimeSinceStartup; } }
    }

    public class AudioSource : Behaviour, ITicking
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float minDistance = 1f;
        bool m_playing, m_paused;
        float m_time;
        double m_start = -1, m_end = -1;
        // Play On Awake (on by default): a source of a scene being built plays its clip at its first frame, once the
        // scene's Awake calls have set it; one that a script adds later starts silent.
        bool m_playOnAwake = Host.s_batch > 0;

        public bool isPlaying { get { return m_playing; } }
        public float time { get { return m_time; } set { m_time = value; } }

        // Resumes a paused source, else plays from the start.
        public void Play()
        {
            if (!m_paused)
            {
                m_time = 0f;
            }
            m_paused = false;
            m_playing = (object)clip != null;
        }

        public void Pause()
        {
            m_paused = m_playing;
            m_playing = false;
        }

        public void Stop()
        {
            m_playing = m_paused = false;
            m_time = 0f;
            m_start = m_end = -1;
        }

        public void PlayScheduled(double p_time)
        {
            m_start = p_time;
        }

        public void SetScheduledEndTime(double p_time)
        {
            m_end = p_time;
        }

        void ITicking.Tick()
        {
            if (m_playOnAwake)
            {
                m_playOnAwake = false;
                if ((object)clip != null)
                {
                    Play();
                }
            }
            if (m_start >= 0 && AudioSettings.dspTime >= m_start)
            {
                m_start = -1;
                m_paused = false;
                Play();
            }
            if (m_end >= 0 && AudioSettings.dspTime >= m_end)
            {
                Stop();
            }
            if (!m_playing || (object)clip == null)
            {
                return;
            }
            m_time += Host.FrameTime * pitch;
            if (m_time >= clip.length)
            {
                if (loop && clip.length > 0f)
                {
                    m_time %= clip.length;
                }
                else
                {
                    m_playing = false;
                    m_time = 0f;
                }
            }
        }
    }
}
