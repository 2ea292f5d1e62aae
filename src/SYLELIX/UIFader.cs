/*
 * Fades a RectTransform through a CanvasGroup. Begin ensures both components exist. FadeIn and
 * FadeOut activate the object, stop any running fade and start a coroutine that steps alpha every
 * 0.03 seconds, then set the final value and call the callback. Raycasts stay blocked during a
 * fade and are released only when a fade-out finishes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace SYLELIX
{
    public class UIFader : MonoBehaviour
    {

        #region Inspector

        [SerializeField, HideInInspector]
        public CanvasGroup cg;

        private Coroutine m_coroutine;
        #endregion Inspector

        #region --STATIC METHODS--
        public static UIFader Begin(RectTransform rt)
        {
            // Calling Begin again reuses the existing UIFader and re-fetches its CanvasGroup.
            var fader = Util.GetOrAddComponent<UIFader>(rt.gameObject);
            fader.Init();
            return fader;
        }

        protected void Init()
        {
            cg = Util.GetOrAddComponent<CanvasGroup>(gameObject);
        }

        #endregion Static Methods

        #region --PUBLIC METHODS--
        public void SetVisible(bool isVisible)
        {
            cg.alpha = isVisible ? 1 : 0;
        }

        public void FadeIn(float fadeDuration, Action onFinished = null, bool reset = false)
        {
            gameObject.SetActive(true);

            // If a parent is inactive the object still cannot run coroutines, so the fade is
            // skipped and onFinished is never called.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            cg.blocksRaycasts = true;
            // Only one fade runs at a time; a stopped fade never calls its onFinished.
            if (m_coroutine != null)
            {
                StopCoroutine(m_coroutine);
            }
            m_coroutine = StartCoroutine(fadeIn(fadeDuration, onFinished, reset));
        }

        public void FadeOut(float fadeDuration, Action onFinished = null, bool reset = false)
        {
            gameObject.SetActive(true);

            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            cg.blocksRaycasts = true;
            if (m_coroutine != null)
            {
                StopCoroutine(m_coroutine);
            }
            m_coroutine = StartCoroutine(fadeOut(fadeDuration, onFinished, reset));
        }
        #endregion Public Methods

        #region --COROUTINES--

        /// <summary>
        /// Alpha rises by dt / fadeDuration from its current value each step; for 0.3 seconds that
        /// is about ten steps of 0.1 from zero. Alpha is then set to 1, and a non-positive duration
        /// jumps straight there.
        /// </summary>
        IEnumerator fadeIn(float fadeDuration, Action onFinished, bool reset)
        {
            if (reset)
            {
                SetVisible(false);
            }

            float dt = .03f;
            if (fadeDuration > 0)
            {
                float fadeTime = 0;
                while (fadeTime < fadeDuration)
                {
                    fadeTime += dt;
                    cg.alpha += dt / fadeDuration;
                    yield return CoroutineHelper.Wait(dt);
                }
            }

            cg.alpha = 1;
            cg.blocksRaycasts = true;
            if (onFinished != null) { onFinished(); }
        }


        /// <summary>
        /// Mirror of fadeIn, lowering alpha by dt / fadeDuration per step; raycast blocking is
        /// turned off at the end so the hidden layer no longer takes input.
        /// </summary>
        IEnumerator fadeOut(float fadeDuration, Action onFinished, bool reset)
        {
            if (reset)
            {
                SetVisible(true);
            }

            float dt = .03f;
            if (fadeDuration > 0)
            {
                float fadeTime = 0;
                while (fadeTime < fadeDuration)
                {
                    fadeTime += dt;
                    cg.alpha -= dt / fadeDuration;
                    yield return CoroutineHelper.Wait(dt);
                }
            }

            cg.blocksRaycasts = false;
            cg.alpha = 0;
            if (onFinished != null) { onFinished(); }
        }

        #endregion Coroutines
    }
}
