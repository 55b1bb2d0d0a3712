// Stands in for the engine: audio (nothing is heard; a source plays for its clip's length).
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] m_Data;
        int m_Frequency;

        public float length => m_Frequency > 0 ? (float)m_Data.Length / m_Frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, m_Data = new float[lengthSamples * channels], m_Frequency = frequency * channels };

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, m_Data, offsetSamples, Math.Min(data.Length, m_Data.Length - offsetSamples));
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        float m_Until, m_Remaining;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        /// <summary>
        /// Unity asks the audio system; this stub only compares unscaled time with the end time
        /// that Play, PlayOneShot or UnPause set.
        /// </summary>
        public bool isPlaying => Time.unscaledTime < m_Until;

        float Span(AudioClip c) => loop && c == clip ? float.PositiveInfinity : c.length / Math.Max(0.01f, Math.Abs(pitch));

        public void Play()
        {
            if (clip != null) m_Until = Time.unscaledTime + Span(clip);
        }

        public void PlayOneShot(AudioClip c, float volumeScale = 1f)
        {
            if (c != null) m_Until = Math.Max(m_Until, Time.unscaledTime + c.length / Math.Max(0.01f, Math.Abs(pitch)));
        }

        public void Pause()
        {
            m_Remaining = Math.Max(0f, m_Until - Time.unscaledTime);
            m_Until = 0f;
        }

        public void UnPause()
        {
            if (m_Remaining > 0f) m_Until = Time.unscaledTime + m_Remaining;
            m_Remaining = 0f;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
