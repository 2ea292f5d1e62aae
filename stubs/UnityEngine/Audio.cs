/*
 * Stand-in for the Unity engine's audio: AudioClip (a silent clip of a given length),
 * AudioSource (plays by advancing its time with the frames, in real time as the engine's audio
 * does, and stops at the clip's end unless looping) and AudioLowPassFilter (its settings only).
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int m_Samples;
        int m_Frequency;

        public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The channels and stream arguments are ignored and no sample data is kept, only the
            // length, while Unity's AudioClip.Create allocates a clip that holds samples for each
            // channel.
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> s_Playing = new List<AudioSource>();

        static AudioSource()
        {
            Host.AfterUpdate += Advance;
            Host.Resetting += s_Playing.Clear;
        }

        float m_Volume = 1f;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Time;

        public AudioClip clip;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float maxDistance = 500f;

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool isPlaying { get { return m_Playing; } }
        public float time { get { return m_Time; } set { m_Time = clip == null ? 0f : Mathf.Clamp(value, 0f, clip.length); } }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            if (m_Playing)
            {
                m_Time = 0f;
                return;
            }
            m_Playing = true;
            s_Playing.Add(this);
        }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
            s_Playing.Remove(this);
        }

        void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        void OnDisable()
        {
            Stop();
        }

        static void Advance()
        {
            foreach (var source in s_Playing.ToArray())
            {
                if (source == null || source.clip == null)
                {
                    s_Playing.Remove(source);
                    continue;
                }
                float length = source.clip.length;
                source.m_Time += Time.unscaledDeltaTime * source.pitch;
                if (source.m_Time < length)
                {
                    continue;
                }
                if (source.loop && length > 0f)
                {
                    source.m_Time %= length;
                }
                else
                {
                    source.Stop();
                }
            }
        }
    }

    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
        public float lowpassResonanceQ = 1f;
    }
}
