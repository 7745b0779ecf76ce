// Stand-in for Unity's audio (the Unity engine is not rebuilt here): AudioClip, AudioSource,
// AudioListener and UnityEngine.Audio's AudioMixer, AudioMixerGroup and AudioMixerSnapshot. No sound
// is made: a source plays for its clip's length on the player clock; a mixer keeps the values of its
// exposed parameters (SetFloat exposes a name; GetFloat of a name never set answers false, as for an
// unexposed parameter in Unity).
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] AudioMixerGroup m_OutputAudioMixerGroup;
        float m_StartTime = -1f;
        float m_PausedAt = -1f;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }

        /// <summary>Playing from Play until Stop, or until the clip's length has passed unless it loops.</summary>
        public bool isPlaying
        {
            get
            {
                if (m_StartTime < 0f || m_PausedAt >= 0f || !isActiveAndEnabled) { return false; }
                return m_Loop || m_Clip == null || Time.time - m_StartTime < m_Clip.length / Mathf.Max(Mathf.Abs(m_Pitch), 0.0001f);
            }
        }

        public void Play()
        {
            m_StartTime = Time.time;
            m_PausedAt = -1f;
        }

        public void PlayOneShot(AudioClip clip) { }

        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public void Stop()
        {
            m_StartTime = -1f;
            m_PausedAt = -1f;
        }

        public void Pause()
        {
            if (m_StartTime >= 0f && m_PausedAt < 0f) { m_PausedAt = Time.time; }
        }

        public void UnPause()
        {
            if (m_PausedAt < 0f) { return; }
            m_StartTime += Time.time - m_PausedAt;
            m_PausedAt = -1f;
        }

        internal override void OnEngineDisable() { Stop(); }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Exposed = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            if (string.IsNullOrEmpty(name)) { return false; }
            m_Exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Exposed.TryGetValue(name ?? string.Empty, out value);
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return new[] { new AudioMixerGroup { name = string.IsNullOrEmpty(subPath) ? "Master" : subPath, audioMixer = this } };
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            return new AudioMixerSnapshot { name = name, audioMixer = this };
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        /// <summary>A snapshot holds no values here: there is nothing to blend.</summary>
        public void TransitionTo(float timeToReach) { }
    }
}
