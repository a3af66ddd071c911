// Stand-in for UnityEngine audio: AudioSource, AudioClip; UnityEngine.Audio: AudioMixer, AudioMixerGroup.
// Nothing is heard. A source plays its clip for clip.length / |pitch| seconds of unscaled time (forever when
// looping); a placeholder clip lasts 1 second. The mixer keeps the values set on it.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public float length { get; private set; } = 1f;
        public int frequency => 44100;
        public int channels => 2;
        public int samples => (int)(length * frequency);

        /// <summary>
        /// Only the length is kept, from lengthSamples / frequency; channels and stream are ignored
        /// and the clip always reports 44100 Hz and 2 channels, whereas a Unity clip reports the
        /// values given.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Volume = 1f, m_Pitch = 1f;
        bool m_Loop, m_Mute, m_PlayOnAwake = true;
        AudioMixerGroup m_Output;
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] double m_StartedAt;   // unscaled time at which position 0 would have played
        [NonSerialized] double m_PausedAt;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Math.Clamp(value, 0f, 1f); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public AudioMixerGroup outputAudioMixerGroup { get => m_Output; set => m_Output = value; }
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;

        double Now => Time.unscaledTimeAsDouble;
        double Duration => m_Clip == null ? 0 : m_Clip.length / Math.Max(Math.Abs(m_Pitch), 0.0001f);

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || m_Clip == null || !isActiveAndEnabled) return false;
                if (!m_Loop && Now - m_StartedAt >= Duration) m_Playing = false;
                return m_Playing;
            }
        }

        // Playback position in seconds of the clip.
        public float time
        {
            get
            {
                if (m_Clip == null || !m_Playing) return 0f;
                double elapsed = ((m_Paused ? m_PausedAt : Now) - m_StartedAt) * Math.Abs(m_Pitch);
                if (m_Loop && m_Clip.length > 0) elapsed %= m_Clip.length;
                return (float)Math.Min(elapsed, m_Clip.length);
            }
            set
            {
                double at = Math.Clamp(value, 0f, m_Clip != null ? m_Clip.length : 0f) / Math.Max(Math.Abs(m_Pitch), 0.0001f);
                m_StartedAt = (m_Paused ? m_PausedAt : Now) - at;
            }
        }

        public void Play()
        {
            if (m_Clip == null) return;
            m_Playing = true;
            m_Paused = false;
            m_StartedAt = Now;
        }

        /// <summary>
        /// The delay is ignored and playback starts at once, whereas Unity waits that many samples
        /// at 44.1 kHz.
        /// </summary>
        public void Play(ulong delay) => Play();

        /// <summary>
        /// Both overloads do nothing, so isPlaying and time are unaffected; in Unity the clip plays
        /// once on top of whatever the source is playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
        }

        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_Paused = true;
            m_PausedAt = Now;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_Paused = false;
            m_StartedAt += Now - m_PausedAt;
        }

        internal override void EngineEnable()
        {
            if (m_PlayOnAwake && m_Clip != null && !m_Playing) Play();
        }

        internal override void EngineDisable() => Stop();
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup() { }
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixer : Object
    {
        [NonSerialized] readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        [NonSerialized] readonly Dictionary<string, AudioMixerGroup> m_Groups = new Dictionary<string, AudioMixerGroup>();

        internal AudioMixer() { }

        public bool SetFloat(string name, float value)
        {
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => m_Values.TryGetValue(name, out value);

        public bool ClearFloat(string name) => m_Values.Remove(name);

        // The mixer's groups are not known: a path names one group (made on first use, the same one afterwards).
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string key = string.IsNullOrEmpty(subPath) ? "Master" : subPath.Trim('/');
            if (!m_Groups.TryGetValue(key, out var g))
                m_Groups[key] = g = new AudioMixerGroup { name = key.Substring(key.LastIndexOf('/') + 1), audioMixer = this };
            return new[] { g };
        }
    }
}
