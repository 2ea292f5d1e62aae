/*
 * Runs timed action chains from one singleton MonoBehaviour. Sequencer keeps the live TSequence
 * list, and each Update ticks every sequence once. Register and Unregister only write to staging
 * lists, which Update applies before and after ticking. This lets a sequence be created or killed
 * from inside a running callback without changing the list being iterated. A TSequence runs its
 * actions one at a time after an optional delay, then repeats them or kills itself. The static
 * helpers build common chains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SYLELIX
{
    public class Sequencer : SingletonMono<Sequencer>
    {
        [SerializeField] List<TSequence> sequences = new List<TSequence>();
        /// <summary>
        /// Staging lists: Register and Unregister write here instead of to sequences, so changes
        /// made during Tick never alter the list being iterated.
        /// </summary>
        List<TSequence> sequencesToRemove = new List<TSequence>();
        List<TSequence> sequencesToAdd = new List<TSequence>();

        /// <summary>
        /// Repeats every interval seconds and checks the condition each time; the sequence kills
        /// itself once the condition is true.
        /// </summary>
        public static TSequence While(Func<bool> condition, float interval = 0.05f)
        {
            return Sequence().While(condition, interval);
        }

        /// <summary>
        /// The optional duration keeps the sequence busy for that long after the action runs.
        /// </summary>
        public static TSequence Invoke(Action action, float delay, float duration = 0f)
        {
            return Sequence().Delay(delay).Append(action, duration);
        }

        public static TSequence Sequence()
        {
            return Instance.sequence();
        }

        /// <summary>
        /// Unregister writes only to the staging lists, so iterating sequences here stays valid.
        /// The Clear also drops sequences created this frame that never reached the live list.
        /// </summary>
        public static void KillAll()
        {
            foreach (TSequence seq in Instance.sequences)
            {
                Instance.Unregister(seq);
            }
            Instance.sequencesToAdd.Clear();
        }

        TSequence sequence()
        {
            TSequence seq = new TSequence();
            Register(seq);
            return seq;
        }

        public void Register(TSequence seq)
        {
            // Removing any pending removal lets a sequence killed and restarted in the same frame
            // stay alive.
            sequencesToRemove.Remove(seq);
            sequencesToAdd.AddDistinct(seq);
        }

        public void Unregister(TSequence seq)
        {
            sequencesToAdd.Remove(seq);
            sequencesToRemove.AddDistinct(seq);
        }

        void Update()
        {
            // Additions are applied first, so a sequence created during the previous frame starts
            // ticking this frame.
            foreach (TSequence seq in sequencesToAdd)
            {
                sequences.AddDistinct(seq);
            }
            sequencesToAdd.Clear();

            foreach (TSequence seq in sequences)
            {
                seq.Tick();
            }

            // Removals are applied after ticking, so a sequence that kills itself still finishes
            // its current Tick.
            foreach (TSequence seq in sequencesToRemove)
            {
                sequences.Remove(seq);
            }
            sequencesToRemove.Clear();
        }
    }

    [Serializable]
    public class TSequence
    {
        /// <summary>
        /// Pending actions are kept in order; only the first is active. Finished actions move to
        /// actionsComplete so a repeat can restore them.
        /// </summary>
        List<ITAction> actions = new List<ITAction>();
        List<ITAction> actionsComplete = new List<ITAction>();

        [SerializeField] bool actionInvoked;
        [SerializeField] bool isPaused;
        [SerializeField] bool repeatIntervalRandom;
        [SerializeField] float delay;
        [SerializeField] float actionDuration;
        [SerializeField] float delayMin;
        [SerializeField] float delayMax;
        [SerializeField] float repeatIntervalMin;
        [SerializeField] float repeatIntervalMax;
        /// <summary>
        /// -1 repeats forever, 0 (the default) means run once and then kill, and n means n extra
        /// runs.
        /// </summary>
        [SerializeField] int repeatCount;

        float m_repeatInterval;
        float m_repeatIntervalValue;
        float m_delay;
        float m_delayValue;
        float m_actionTimer;
        int m_repeatCount;

        public Action<TSequence> OnRepeat;

        public TSequence While(Func<bool> condition, float interval = 0.05f)
        {
            Repeat(interval);

            // The check is an action with zero duration, so the repeat interval alone sets how
            // often the condition is polled.
            actions.Add(new TAction()
            {
                callback = () =>
                {
                    if (condition())
                    {
                        Kill();
                    }

                    return 0f;
                }
            });

            return this;
        }

        public TSequence Append(TSequence seq)
        {
            foreach (ITAction action in seq.actions)
            {
                actions.Add(action);
            }

            // The source sequence is killed so its actions, which are now shared with this one, do
            // not also run on their own.
            seq.Kill();

            return this;
        }

        /// <summary>
        /// The callback's return value is how many seconds the sequence waits before moving to the
        /// next action.
        /// </summary>
        public TSequence AppendTimed(Func<float> callback)
        {
            actions.Add(new TAction() { callback = callback });

            return this;
        }

        public TSequence Append(Action callback, float duration = 0f)
        {
            actions.Add(new TAction()
            {
                callback = () =>
                {
                    if (callback != null) callback();

                    return duration;
                }
            });

            return this;
        }

        public TSequence Wait(float duration)
        {
            actions.Add(new TAction()
            {
                callback = () =>
                {
                    return duration;
                }
            });

            return this;
        }

        /// <summary>
        /// The delay applies once per run: m_delay stays clamped at delay afterwards, so repeats
        /// skip it until Reset clears m_delay.
        /// </summary>
        public TSequence Delay(float delay)
        {
            this.delay = delay;

            return this;
        }

        /// <summary>
        /// Setting the interval here replaces any random interval picked earlier, until the next
        /// repeat picks a new one.
        /// </summary>
        public TSequence Repeat(float repeatInterval = 0f, int repeatCount = -1)
        {
            this.repeatCount = repeatCount;
            m_repeatIntervalValue = repeatInterval;

            return this;
        }

        public TSequence RepeatStop()
        {
            repeatCount = 0;
            m_repeatIntervalValue = 0f;

            return this;
        }

        public TSequence RepeatRandom(float min, float max)
        {
            repeatIntervalMin = min;
            repeatIntervalMax = max;
            randomiseRepeatInterval();

            return this;
        }

        /// <summary>
        /// A max of zero or less keeps the current interval unchanged.
        /// </summary>
        void randomiseRepeatInterval()
        {
            if (repeatIntervalMax > 0f)
            {
                m_repeatIntervalValue = UnityEngine.Random.Range(repeatIntervalMin, repeatIntervalMax);
            }
        }

        public TSequence Pause(bool isPaused = true)
        {
            this.isPaused = isPaused;

            return this;
        }

        /// <summary>
        /// Register cancels any pending removal, so a killed sequence can be restarted with its
        /// actions restored.
        /// </summary>
        public TSequence Restart()
        {
            Reset();

            Pause(false);

            Sequencer.Instance.Register(this);

            return this;
        }

        public void Kill()
        {
            Sequencer.Instance.Unregister(this);
        }

        public void Tick()
        {
            if (isPaused) return;

            if (delay > 0f)
            {
                m_delay += UnityEngine.Time.deltaTime;

                // With delay 1 and 0.4 s frames, the first two ticks return early; the third
                // reaches 1.2, clamps to 1 and runs actions on that same tick.
                if (m_delay >= delay)
                {
                    m_delay = delay;
                }

                else
                {
                    return;
                }
            }

            if (actions.Count > 0)
            {
                ITAction tAction = actions[0];

                if (!actionInvoked)
                {
                    // The callback runs only on the first tick of its action, and its result fixes
                    // how long the action holds. A null callback counts as zero seconds.
                    actionDuration = tAction.Callback != null ? tAction.Callback() : 0f;
                    actionInvoked = true;
                }

                m_actionTimer += UnityEngine.Time.deltaTime;

                // The timer already includes this frame, so a zero-duration action completes on
                // the tick it runs. Still, only one action completes per tick, so a chain of three
                // instant actions takes three frames.
                if (m_actionTimer >= actionDuration)
                {
                    actions.Remove(tAction);
                    actionsComplete.Add(tAction);
                    ResetFlags();
                }
            }

            else
            {
                // With repeatCount 2, the actions run three times in total: after the first and
                // second runs m_repeatCount is 0 and then 1, both below 2. After the third run it
                // is 2, so the sequence kills itself.
                if (repeatCount != 0 && (repeatCount == -1 || m_repeatCount < repeatCount))
                {
                    m_repeatInterval += UnityEngine.Time.deltaTime;

                    if (m_repeatInterval >= m_repeatIntervalValue)
                    {
                        m_repeatCount++;

                        m_repeatInterval = 0f;

                        randomiseRepeatInterval();

                        // Putting the completed actions back lets the next Tick start again from
                        // the first action.
                        ResetActions();

                        if (OnRepeat != null) OnRepeat(this);
                    }
                }

                else
                    Kill();
            }
        }

        public void Reset()
        {
            ResetFlags();
            ResetActions();
            // The delay, repeatCount and interval settings are kept; only the progress counters go
            // back to zero.
            m_repeatInterval = m_delay  = m_repeatCount = 0;
            isPaused = false;
        }

        void ResetActions()
        {
            // Walking backwards and inserting at 0 keeps the original order: completed [A,B,C]
            // becomes C, then B,C, then A,B,C, ahead of any unfinished actions.
            for (int i = actionsComplete.Count - 1; i >= 0; i--)
            {
                actions.Insert(0, actionsComplete[i]);
            }

            actionsComplete.Clear();
        }

        void ResetFlags()
        {
            actionInvoked = false;
            m_actionTimer = 0f;
        }
    }

    /// <summary>
    /// Wraps a callback that runs the step and returns how many seconds the step holds the
    /// sequence.
    /// </summary>
    public class TAction : ITAction
    {
        public Func<float> callback;

        public Func<float> Callback { get { return callback; } }
    }
}
