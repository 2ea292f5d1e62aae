/*
 * Stand-in for the Unity engine's events (UnityEngine.Events): UnityAction delegates and
 * UnityEvent / UnityEvent<T> with runtime listeners.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        /// <summary>
        /// Only listeners added at runtime are kept, while Unity also stores and invokes listeners
        /// set up in the Inspector, which do not exist here.
        /// </summary>
        [NonSerialized] readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Listeners.Add(call); }
        public void RemoveAllListeners() { m_Listeners.Clear(); }

        public void Invoke()
        {
            foreach (var listener in m_Listeners.ToArray())
            {
                listener();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (var listener in m_Listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
