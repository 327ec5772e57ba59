// Stand-in for the Unity engine (UnityEngine): AudioSource, AudioListener. No sound device headless:
// a source that is told to play is playing (its time runs with the frame loop) until it stops or its clip ends.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        bool m_Playing;
        bool m_Paused;
        float m_StartedAt;
        float m_Offset;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        float Elapsed
        {
            get { return m_Paused ? m_Offset : m_Offset + (Time.unscaledTime - m_StartedAt) * Mathf.Abs(pitch); }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused)
                {
                    return false;
                }
                if (!loop && clip != null && clip.length > 0f && Elapsed >= clip.length)
                {
                    m_Playing = false;
                }
                return m_Playing;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_Paused = false;
            m_Offset = 0f;
            m_StartedAt = Time.unscaledTime;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (m_Playing && !m_Paused)
            {
                m_Offset = Elapsed;
                m_Paused = true;
            }
        }

        public void UnPause()
        {
            if (m_Paused)
            {
                m_Paused = false;
                m_StartedAt = Time.unscaledTime;
            }
        }
    }

    public sealed class AudioListener : Behaviour
    {
    }
}
