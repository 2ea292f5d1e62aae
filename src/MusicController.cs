/*
 * Plays random background tracks one after another. Play picks a clip that differs from the
 * previous one, fades out the old source and starts the new one after an optional wait, then sets
 * a countdown. Update counts that down to trigger the next Play. Update also eases a muffle level
 * toward its target and applies it to a low-pass filter added to each source. Nothing happens
 * until Play is first called.
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicController : MonoBehaviour {
    [SerializeField] private bool crossFade = true;
    [SerializeField] private float fadeInDuration = 1.0f;
    [SerializeField] private float fadeOutDuration = 1.0f;
    [SerializeField] private float nextTrackWaitDuration = 1.0f;
    [SerializeField] private float muffleDuration = 0.3f;
    [SerializeField] private float LPFCutoff = 750f;
    [SerializeField] private float LPFResonance = 1.0f;

    [SerializeField] private AudioClip[] clips;

    /// <summary>
    /// Seconds left until the next track starts.
    /// </summary>
    private float m_counter;
    /// <summary>
    /// Linear muffle progress from 0 to 1. m_muffleValue holds its eased form, where 0 is clear and
    /// 1 is fully muffled.
    /// </summary>
    private float m_muffleTime;
    private float m_muffleValue;

    private bool m_isMuffled;
    private bool m_playing;

    public bool IsPlaying { get { return m_playing; } }

    private AudioClip m_clip;
    private List<AudioLowPassFilter> filters = new List<AudioLowPassFilter>();
    private AudioSource m_source;
    private SYLELIX.TSequence m_start;

    public void SetMuffled(bool isMuffled) {
        m_isMuffled = isMuffled;
    }

    private void SetMuffled(AudioLowPassFilter filter, float value) {
        // A value of 0 gives a 5000 Hz cutoff and a Q of 1, and a value of 1 gives LPFCutoff and
        // LPFResonance. With the default 750 Hz, a value of 0.5 gives 750 + 0.5 × 4250 = 2875 Hz.
        filter.cutoffFrequency = LPFCutoff + (1.0f - value) * (5000f - LPFCutoff);
        filter.lowpassResonanceQ = LPFResonance + (1.0f - value) * (1.0f - LPFResonance);
    }

    void Update() {
        if (!m_playing) {
            return;
        }

        m_counter -= Time.deltaTime;
        if (m_counter <= 0) {
            Play();
        }

        // The filters are only touched while the muffle level has not yet reached its target.
        if ((m_isMuffled && m_muffleValue < 1.0f) || (!m_isMuffled && m_muffleValue > 0.0f)) {
            float dt = Time.deltaTime / muffleDuration;
            if (m_isMuffled) {
                m_muffleTime = Mathf.Clamp01(m_muffleTime + dt);
            }
            else {
                m_muffleTime = Mathf.Clamp01(m_muffleTime - dt);
            }

            m_muffleValue = Easings.QuadraticEaseInOut(m_muffleTime);

            SYLELIX.Util.RemoveDestroyedObjects(filters);

            foreach (var filter in filters) {
                SetMuffled(filter, m_muffleValue);
            }
        }
    }

    /// <summary>
    /// Play the same song from the start
    /// </summary>
    public void Restart() {
        if (m_source != null) {
            SYLELIX.AudioUtil.Restart(m_source);
        }
    }

    /// <summary>
    /// Plays a new random song
    /// </summary>
    public void Play() {
        if (clips.Length == 0) {
            return;
        }

        AudioClip clip = SYLELIX.Util.GetRandom<AudioClip>(clips);

        // Draws again until the clip differs from the last one. With a single clip the same track
        // repeats.
        while (clips.Length > 1 && (m_clip != null && m_clip == clip)) {
            clip = SYLELIX.Util.GetRandom<AudioClip>(clips);
        }

        m_clip = clip;

        // Example: a 180 s clip with the default 1 s wait schedules the next track after 181 s.
        m_counter = m_clip.length + nextTrackWaitDuration;
        // When crossfading, or when nothing was playing, the new track starts at once. Otherwise
        // it waits for the fade-out plus the gap, which is 2 s with the defaults.
        float waitTime = (m_source == null || crossFade) ? 0.0f : fadeOutDuration + nextTrackWaitDuration;

        // Stop must run before the new source is assigned, because it fades out and clears
        // m_source and cancels a start still waiting. It also resets m_playing, which is set
        // again below.
        Stop();

        m_source = SYLELIX.AudioUtil.SetMusic(SYLELIX.Audio.Get(clip.name));

        m_start = SYLELIX.Sequencer.Sequence()
            .Wait(waitTime)
            .Append(() => {
                SYLELIX.AudioUtil.PlayFadeInOut(m_source, fadeInDuration);
                // Each new source gets its own filter, set to the current muffle level, so a track
                // that starts while muffled sounds muffled at once.
                AddFilter(m_source);
            }, 0f);

        m_playing = true;
    }

    public void Stop() {
        if (m_source != null) {
            m_start.Kill();
            SYLELIX.AudioUtil.StopFadeOut(m_source, fadeOutDuration, true);
            m_source = null;
        }

        m_playing = false;
    }

    private void AddFilter(AudioSource source) {
        var filter = source.gameObject.AddComponent<AudioLowPassFilter>();
        filters.Add(filter);
        SetMuffled(filter, m_muffleValue);
    }
}
