/*
 * Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: the component side of
 * the object model, enabling and disabling, and coroutines (null, WaitForSeconds, WaitForEndOfFrame,
 * nested enumerators and coroutines).
 */
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_OnEnabled;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public string tag { get { return m_GameObject.tag; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        internal override void DestroyNow()
        {
            if (m_Destroyed)
            {
                return;
            }
            // Destroying a Transform here destroys its whole game object, while Unity refuses to
            // destroy a Transform component and logs an error instead.
            if (this is Transform)
            {
                m_GameObject.DestroyNow();
                return;
            }
            Lifecycle.Destroying(this);
            m_GameObject.m_Components.Remove(this);
            m_Destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (gameObject != null && gameObject.activeInHierarchy && !Host.Loading)
                {
                    Lifecycle.EnabledChanged(this, value);
                }
            }
        }

        internal void SetEnabledQuiet(bool value) { m_Enabled = value; }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            m_Coroutines.Add(coroutine);
            Host.s_Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in m_Coroutines.ToArray())
            {
                coroutine.Stop();
            }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A running coroutine: steps its enumerator each frame according to what it yielded.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Waiting;
        float m_WaitLeft;
        internal bool m_Done;
        int m_StepFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal bool WaitsForEndOfFrame { get { return m_Waiting is WaitForEndOfFrame; } }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
        }

        /// <summary>Called once a frame after Update (and at the end of the frame for those waiting on it).</summary>
        internal void Tick(bool endOfFrame)
        {
            if (m_Done || WaitsForEndOfFrame != endOfFrame || (!endOfFrame && m_StepFrame == Time.frameCount))
            {
                return;
            }
            if (m_Waiting is WaitForSeconds)
            {
                m_WaitLeft -= Time.deltaTime;
                if (m_WaitLeft > 0f)
                {
                    return;
                }
            }
            else if (m_Waiting is Coroutine && !((Coroutine)m_Waiting).m_Done)
            {
                return;
            }
            Step();
        }

        internal void Step()
        {
            m_Waiting = null;
            m_StepFrame = Time.frameCount;
            while (!m_Done)
            {
                if (m_Stack.Count == 0)
                {
                    Stop();
                    return;
                }
                var top = m_Stack.Peek();
                if (!top.MoveNext())
                {
                    m_Stack.Pop();
                    continue;
                }
                var yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    m_Stack.Push((IEnumerator)yielded);
                    continue;
                }
                m_Waiting = yielded;
                if (yielded is WaitForSeconds)
                {
                    m_WaitLeft = ((WaitForSeconds)yielded).m_Seconds;
                }
                return;
            }
        }
    }
}
