/*
 * Stand-in for the DOTween tweening library (DG.Tweening), holding the calls of Basics.cs and
 * Sequences.cs. Tweens run for real over the frames: each frame after Update the live tweens
 * advance by Time.deltaTime. A tweener takes its start value on its first update and eases with
 * OutQuad (DOTween's default); a sequence plays its nested tweens linearly on a timeline and they
 * do not run on their own. Loops of -1 are infinite; Yoyo plays every other loop backwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Holds only ErrorsOnly, whereas DOTween's LogBehaviour also has Default and Verbose.
    /// </summary>
    public enum LogBehaviour { ErrorsOnly }

    /// <summary>
    /// Lacks the Incremental loop type that DOTween offers.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast }

    public static class DOTween
    {
        static readonly List<Tween> s_Live = new List<Tween>();

        static DOTween()
        {
            Host.AfterUpdate += () =>
            {
                foreach (var tween in s_Live.ToArray())
                {
                    if (tween.Goto(tween.m_Elapsed + Time.deltaTime))
                    {
                        s_Live.Remove(tween);
                    }
                }
            };
            Host.Resetting += s_Live.Clear;
        }

        /// <summary>
        /// Ignores all three arguments, unlike DOTween.Init, which applies the recycling, safe-mode
        /// and logging settings; here no tween is recycled and no safe mode catches a destroyed
        /// target.
        /// </summary>
        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour) { }

        public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return Play(new Tweener(getter, setter, endValue, duration, false));
        }

        public static Sequence Sequence()
        {
            return Play(new Sequence());
        }

        internal static T Play<T>(T tween) where T : Tween
        {
            s_Live.Add(tween);
            return tween;
        }

        internal static void Nest(Tween tween)
        {
            s_Live.Remove(tween);
        }
    }

    public abstract class Tween
    {
        internal float m_Duration;
        internal float m_Elapsed;
        internal bool m_Started;
        int m_Loops = 1;
        LoopType m_LoopType;

        public Tween SetLoops(int loops, LoopType loopType)
        {
            m_Loops = loops;
            m_LoopType = loopType;
            return this;
        }

        public float Duration(bool includeLoops)
        {
            return !includeLoops ? m_Duration : (m_Loops < 0 ? float.PositiveInfinity : m_Duration * m_Loops);
        }

        /// <summary>Moves to the given time since the start, loops included; true once complete.</summary>
        internal bool Goto(float time)
        {
            m_Elapsed = time;
            if (!m_Started)
            {
                m_Started = true;
                Begin();
            }
            bool complete = m_Duration <= 0f || (m_Loops >= 0 && time >= m_Duration * m_Loops);
            int loop = complete ? Math.Max(m_Loops - 1, 0) : (int)(time / m_Duration);
            float position = complete ? m_Duration : time - loop * m_Duration;
            Apply(m_LoopType == LoopType.Yoyo && loop % 2 == 1 ? m_Duration - position : position);
            return complete;
        }

        internal virtual void Begin() { }

        internal abstract void Apply(float position);
    }

    public class Tweener : Tween
    {
        readonly Func<Vector3> m_Getter;
        readonly Action<Vector3> m_Setter;
        readonly bool m_Angles;
        Vector3 m_Start;
        Vector3 m_End;
        bool m_Relative;

        internal Tweener(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, bool angles)
        {
            m_Getter = getter;
            m_Setter = setter;
            m_End = endValue;
            m_Duration = duration;
            m_Angles = angles;
        }

        public Tweener SetRelative()
        {
            m_Relative = true;
            return this;
        }

        internal override void Begin()
        {
            m_Start = m_Getter();
            if (m_Relative)
            {
                m_End += m_Start;
            }
            else if (m_Angles)
            {
                m_End = m_Start + new Vector3(Shortest(m_End.x - m_Start.x), Shortest(m_End.y - m_Start.y), Shortest(m_End.z - m_Start.z));
            }
        }

        static float Shortest(float degrees)
        {
            degrees %= 360f;
            return degrees > 180f ? degrees - 360f : (degrees < -180f ? degrees + 360f : degrees);
        }

        internal override void Apply(float position)
        {
            float t = m_Duration > 0f ? position / m_Duration : 1f;
            m_Setter(Vector3.LerpUnclamped(m_Start, m_End, t * (2f - t)));
        }
    }

    public class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> m_Children = new List<KeyValuePair<float, Tween>>();
        float m_LastStart;

        internal Sequence() { }

        public Sequence Append(Tween tween)
        {
            return Insert(m_Duration, tween);
        }

        public Sequence Join(Tween tween)
        {
            return Insert(m_LastStart, tween);
        }

        public Sequence Insert(float atPosition, Tween tween)
        {
            DOTween.Nest(tween);
            m_Children.Add(new KeyValuePair<float, Tween>(atPosition, tween));
            m_LastStart = atPosition;
            m_Duration = Math.Max(m_Duration, atPosition + tween.Duration(true));
            return this;
        }

        internal override void Apply(float position)
        {
            foreach (var child in m_Children)
            {
                if (child.Value.m_Started || position >= child.Key)
                {
                    child.Value.Goto(Mathf.Clamp(position - child.Key, 0f, child.Value.Duration(true)));
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => new Vector3(target.position.x, 0f, 0f),
                v => target.position = new Vector3(v.x, target.position.y, target.position.z), new Vector3(endValue, 0f, 0f), duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => new Vector3(0f, target.position.y, 0f),
                v => target.position = new Vector3(target.position.x, v.y, target.position.z), new Vector3(0f, endValue, 0f), duration);
        }

        /// <summary>
        /// The mode argument is ignored; this stub's RotateMode holds only Fast, while DOTween also
        /// has FastBeyond360, WorldAxisAdd and LocalAxisAdd.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return DOTween.Play(new Tweener(() => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, true));
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => new Vector3(0f, target.localScale.y, 0f),
                v => target.localScale = new Vector3(target.localScale.x, v.y, target.localScale.z), new Vector3(0f, endValue, 0f), duration);
        }
    }
}
