/*
 * Eases a transform's position, rotation or scale by a fixed amount. TranslationData describes one
 * animation, and TranslationEvent stores the start value and writes the eased value on every
 * Update. TranslationHandler runs many events together, can pause them all, and drops events that
 * have finished. Nothing moves unless someone calls Update each frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class TranslationHandler {
    private List<TranslationEvent> events = new List<TranslationEvent>();
    private bool m_Paused;

    public void Pause(bool isPaused) {
        m_Paused = isPaused;
    }

    public void Play(TranslationData data) {
        events.Add(new TranslationEvent().Play(data));
    }

    public void Update() {
        if (m_Paused) {
            return;
        }

        // The loop runs backwards so that RemoveAt does not shift entries that have not been
        // visited yet. An event that stops during Update is removed on the following call.
        for (int i = events.Count - 1; i >= 0; i--) {
            TranslationEvent e = events[i];
            if (e.IsPlaying) {
                e.Update();
            }
            else {
                events.RemoveAt(i);
            }
        }
    }
}

public class TranslationEvent {
    private TranslationData m_data;
    /// <summary>
    /// Normalized progress from 0 to 1, later shaped by the easing function.
    /// </summary>
    private float m_time;
    private Vector3 m_start;
    /// <summary>
    /// Forward is stored once at Play, so PositionForward keeps its first heading even if the
    /// object turns while moving.
    /// </summary>
    private Vector3 m_transformForward;
    private bool m_isPlaying;
    private bool m_isPlayingForward = true;

    public bool IsPlaying { get { return m_isPlaying; } }
    public Transform transform { get { return m_data.transform; } }

    public TranslationEvent Play(TranslationData data) {
        m_data = data;
        m_time = 0.0f;
        m_start = Value;
        m_transformForward = m_data.transform.forward;
        m_isPlayingForward = true;
        m_isPlaying = true;
        return this;
    }

    public void Stop() {
        m_isPlaying = false;
    }

    /// <summary>
    /// The loop restart jumps straight back to the start value and resets progress to 0.
    /// </summary>
    public void Reset() {
        if (IsPlaying) {
            m_time = 0.0f;
            Value = m_start;
        }
    }

    public void Update() {
        if (IsPlaying) {
            // Progress grows by deltaTime/duration, or shrinks while ping-ponging back. For
            // example, a duration of 2 s at 0.02 s per frame adds 0.01 per frame and finishes in
            // 100 frames.
            m_time += Time.deltaTime / m_data.duration * (m_isPlayingForward ? 1 : -1);
            m_time = Mathf.Clamp01(m_time);
            // Example: with an amount of (0,2,0) and an eased value of 0.5, the result is the
            // start plus (0,1,0).
            Value = m_start + m_data.amount * Easings.Interpolate(m_time, m_data.ease);
            // PingPong flips direction, so progress runs back down to 0 and returns to the start.
            // Continuous takes the end value as the new start, so each cycle adds the amount
            // again; an amount of (0,90,0) keeps turning the object by 90 degrees.
            if ((m_isPlayingForward && m_time >= 1.0f) || (!m_isPlayingForward && m_time <= 0.0f)) {
                switch (m_data.repeat) {
                    case TranslationRepeatType.None:
                        Stop();
                        break;
                    case TranslationRepeatType.Loop:
                        Reset();
                        break;
                    case TranslationRepeatType.PingPong:
                        m_isPlayingForward = !m_isPlayingForward;
                        break;
                    case TranslationRepeatType.Continuous:
                        m_time = 0.0f;
                        m_start = Value;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Reads and writes the transform property chosen by type. Scale is always local, whatever
    /// worldSpace says.
    /// </summary>
    private Vector3 Value {
        get {
            switch (m_data.type) {
                case TranslationType.PositionForward:
                case TranslationType.Position:
                    return m_data.worldSpace ? transform.position : transform.localPosition;
                case TranslationType.Rotation:
                    return m_data.worldSpace ? transform.eulerAngles : transform.localEulerAngles;
                case TranslationType.Scale:
                    return transform.localScale;
                default:
                    return Vector3.zero;
            }
        }
        set {
            switch (m_data.type) {
                case TranslationType.PositionForward:
                    // Only the length of the eased offset is used, applied along the stored
                    // forward, so the amount's direction is ignored. For example, (3,4,0) ends 5
                    // units ahead.
                    var posForward = m_start + (value - m_start).magnitude * m_transformForward;
                    if (m_data.worldSpace) {
                        transform.position = posForward;
                    }
                    else {
                        transform.localPosition = posForward;
                    }
                    break;
                case TranslationType.Position:
                    if (m_data.worldSpace) {
                        transform.position = value;
                    }
                    else {
                        transform.localPosition = value;
                    }
                    break;
                case TranslationType.Rotation:
                    if (m_data.worldSpace) {
                        transform.eulerAngles = value;
                    }
                    else {
                        transform.localEulerAngles = value;
                    }
                    break;
                case TranslationType.Scale:
                    transform.localScale = value;
                    break;
            }
        }
    }
}

/// <summary>
/// Serializable so the settings can be edited in the Inspector. The transform is hidden there and
/// is assigned from code.
/// </summary>
[System.Serializable]
public class TranslationData {
    [HideInInspector] public Transform transform;
    public TranslationType type;
    public Easings.Functions ease;
    public Vector3 amount;
    public float duration;
    public TranslationRepeatType repeat;
    public bool worldSpace;
}
