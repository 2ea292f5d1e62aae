/*
 * Base of the scene singletons: OnInitOrAwake runs once, on Awake or on the first access through
 * Singletons.Get, whichever comes first, and registers the instance with Singletons.
 */
using UnityEngine;

namespace NorvaFen.Tools
{
    public abstract class MonoSingleton : MonoBehaviour
    {
        private bool m_IsInitialized;

        protected virtual void Awake()
        {
            InitOrAwake();
        }

        internal void InitOrAwake()
        {
            if (m_IsInitialized)
            {
                return;
            }
            m_IsInitialized = true;
            OnInitOrAwake();
        }

        protected virtual void OnInitOrAwake()
        {
            Singletons.RegisterSingleton(GetType(), this);
        }
    }
}
