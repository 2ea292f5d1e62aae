using System;
using UnityEngine;

namespace SYLELIX
{
    /// <summary>
    /// Base of the tween components: after delay, eases its value from the start to the end over
    /// duration with method, then disables itself and calls the finished callback once.
    /// </summary>
    public abstract class UITweener : MonoBehaviour
    {
        #region Inspector
        public Easings.Functions method = Easings.Functions.QuadraticEaseInOut;
        public float duration;
        public float delay;
        #endregion

        private float m_time;
        private Action m_onFinished;

        #region Public Methods
        public void SetOnFinished(Action onFinished)
        {
            m_onFinished = onFinished;
        }

        public void ResetToBeginning()
        {
            m_time = 0;
            Sample(0);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Restarts the tween (a zero duration shows the end value at once) and drops any earlier callback.
        /// </summary>
        protected void Play(float duration)
        {
            this.duration = duration;
            delay = 0;
            m_time = 0;
            m_onFinished = null;
            enabled = true;
            if (duration <= 0)
            {
                Sample(1);
            }
        }

        protected abstract void Sample(float factor);
        #endregion

        #region Unity Methods
        private void Update()
        {
            m_time += Time.deltaTime;
            float t = duration > 0 ? Mathf.Clamp01((m_time - delay) / duration) : 1;
            Sample(Easings.Interpolate(t, method));

            if (m_time >= delay + duration)
            {
                enabled = false;
                var onFinished = m_onFinished;
                m_onFinished = null;
                if (onFinished != null)
                {
                    onFinished();
                }
            }
        }
        #endregion
    }
}
