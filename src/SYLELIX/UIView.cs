/*
 * Shows and hides a UI panel with an in or out transition, notifying the IOnShowBegin,
 * IOnShowComplete, IOnHideBegin and IOnHideComplete components on the same object. A repeated Show
 * or Hide only runs its callback at once. Each call can first wait a one-shot delay set by
 * DelayTransition. It then takes its transition, easing and cross flag from this view's fields, or
 * from UI.Instance when Begin had to add the component. Popup-layer views also toggle the
 * background layer. A cross transition fires the completion callbacks when the animation starts
 * instead of after it.
 */
using UnityEngine;
using System;
using System.Linq;

namespace SYLELIX
{
    public class UIView : MonoBehaviour
    {
        public Action onShowComplete;
        public Action onHideComplete;
        
        [SerializeField]
        private UITransition m_transitionIn;
        [SerializeField]
        private UITransition m_transitionOut;
        [SerializeField]
        private Easings.Functions m_transitionEaseIn = Easings.Functions.QuadraticEaseInOut;
        [SerializeField]
        private Easings.Functions m_transitionEaseOut = Easings.Functions.QuadraticEaseInOut;
        [SerializeField]
        private float m_transitionDuration;
        [SerializeField]
        private bool m_crossTransition;

        private float m_transitionDelay = 0;
        
        /// <summary>
        /// Stays true for components that already exist; Begin sets it false when it adds the
        /// component, so those views use the global UI.Instance transition settings.
        /// </summary>
        private bool m_overrideGlobalTransition = true;

        private bool m_isDisplayed;

        private string m_key;
        public string key
        {
            // Falls back to the GameObject name when no key has been set or it is empty.
            get { return !string.IsNullOrEmpty(m_key) ? m_key : name; }
            set { m_key = value; }
        }
        
        [SerializeField][HideInInspector]
        public string layer;

        [SerializeField][HideInInspector]
        private RectTransform cachedRectTransform;
        protected RectTransform rectTransform
        {
            get
            {
                if (cachedRectTransform == null)
                {
                    cachedRectTransform = GetComponent<RectTransform>();
                }
                return cachedRectTransform;
            }
        }
        /// <summary>
        /// A duration of zero or less uses the global one; in and out share the same field.
        /// </summary>
        public float TransitionDurationIn { get { return m_transitionDuration > 0 ? m_transitionDuration : UI.Instance.transitionDuration; } }
        public float TransitionDurationOut { get { return m_transitionDuration > 0 ? m_transitionDuration : UI.Instance.transitionDuration; } }
        public bool HasTransitionIn { get { return m_overrideGlobalTransition; } }
        public bool HasTransitionOut { get { return m_overrideGlobalTransition; } }

        public static UIView Begin(GameObject obj)
        {
            var view = obj.GetComponent<UIView>();
            if (view == null)
            {
                view = obj.AddComponent<UIView>();
                view.m_overrideGlobalTransition = false;
            }
            return view;
        }

        /// <summary>
        /// Consumed by the next Show or Hide, which resets it to 0 once the delayed call is
        /// scheduled.
        /// </summary>
        public void DelayTransition(float delay)
        {
            m_transitionDelay = delay;
        }

        public void Show(Action onComplete = null)
        {
            if (m_isDisplayed)
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }
            // Set before the transition, so a second Show during the animation returns at once and
            // runs its onComplete before the animation ends.
            m_isDisplayed = true;
            gameObject.SetActive(true);
            gameObject.GetComponents<IOnShowBegin>().ToList().ForEach(o =>
           {
               o.OnShowBegin();
           });
            Action complete = () =>
            {
                if (onShowComplete != null)
                {
                    onShowComplete();
                    // Cleared after firing, so onShowComplete is one-shot and must be assigned
                    // again for each show.
                    onShowComplete = null;
                }
                gameObject.GetComponents<IOnShowComplete>().ToList().ForEach(o =>
                {
                    o.OnShowComplete();
                });
                if (onComplete != null)
                {
                    onComplete();
                }
            };
            if (m_transitionDelay == 0)
            {
                show(complete);
            }
            else
            {
                Sequencer.Sequence()
                   .Delay(m_transitionDelay)
                   .Append(() =>
                   {
                       show(complete);
                   }, 0);
                m_transitionDelay = 0;
            }
        }

        private void show(Action callback)
        {            
            var dir = HasTransitionIn ? m_transitionIn : UI.Instance.transitionIn;
            var ease = HasTransitionIn ? m_transitionEaseIn : UI.Instance.transitionEaseIn;
            var crossTransition = HasTransitionIn ? m_crossTransition : UI.Instance.crossTransition;
            var duration = TransitionDurationIn;
            if (layer == UILayers.Popup.ToString())
            {
                UI.Instance.SetBackgroundLayer(true, duration);
            }
            // Moves the view in front of its siblings and clears any offset left by a previous
            // slide-out before animating.
            transform.SetAsLastSibling();
            rectTransform.anchoredPosition3D = Vector3.zero;

            Action complete = () =>
            {
                if (!crossTransition)
                {
                    callback();
                }
            };
            // With a cross transition the completion runs now, and the animation ends with a
            // no-op.
            if (crossTransition)
            {
                callback();
            }
            switch (dir)
            {
                case UITransition.None:
                    // Even without an animation, completion waits for the transition duration.
                    Sequencer.Invoke(complete, duration);
                    break;
                case UITransition.Fade:
                    UIFader.Begin(rectTransform).FadeIn(duration, complete);
                    break;
                case UITransition.Top:
                case UITransition.Bottom:
                case UITransition.Left:
                case UITransition.Right:
                    TransitionIn(dir, ease, complete);
                    break;
                // Non-popup views complete when the foreground layer fades; popups complete
                // immediately.
                case UITransition.FadeLayer:
                    if (layer != UILayers.Popup.ToString())
                    {
                        UI.Instance.SetForegroundLayer(false, duration, complete);
                    }
                    else
                    {
                        complete();
                    }
                    break;
            }
        }

        public void Hide(Action onComplete = null)
        {
            if (!m_isDisplayed)
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }
            m_isDisplayed = false;
            gameObject.GetComponents<IOnHideBegin>().ToList().ForEach(o =>
            {
                o.OnHideBegin();
            });
            Action callback = () =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            };
            // Always runs after the animation and deactivates the object last, after the hide
            // listeners have run.
            Action complete = () =>
            {
                if (onHideComplete != null)
                {
                    onHideComplete();
                    onHideComplete = null;
                }
                gameObject.GetComponents<IOnHideComplete>().ToList().ForEach(o =>
                {
                    o.OnHideComplete();
                });
                gameObject.SetActive(false);
            };
            if (m_transitionDelay == 0)
            {
                hide(complete, callback);
            }
            else
            {
                Sequencer.Sequence()
                   .Delay(m_transitionDelay)
                   .Append(() =>
                   {
                       hide(complete, callback);
                   }, 0);
                m_transitionDelay = 0;
            }
        }

        private void hide(Action complete, Action callback)
        {
            var dir = HasTransitionOut ? m_transitionOut : UI.Instance.transitionOut;
            var ease = HasTransitionOut ? m_transitionEaseOut : UI.Instance.transitionEaseOut;
            var crossTransition = HasTransitionOut ? m_crossTransition : UI.Instance.crossTransition;
            var duration = TransitionDurationOut;
            if (layer == UILayers.Popup.ToString())
            {
                UI.Instance.SetBackgroundLayer(false, duration);
            }

            // complete always waits for the animation so the object deactivates at the end; only
            // the caller's callback moves to the start under a cross transition.
            Action rootComplete = () =>
            {
                complete();
                if (!crossTransition)
                {
                    callback();
                }
            };
            if (crossTransition)
            {
                callback();
            }

            switch (dir)
            {
                case UITransition.None:
                    Sequencer.Invoke(rootComplete, duration);
                    break;
                case UITransition.Fade:
                    UIFader.Begin(rectTransform).FadeOut(duration, rootComplete);
                    break;
                case UITransition.Top:
                case UITransition.Bottom:
                case UITransition.Left:
                case UITransition.Right:
                    TransitionOut(dir, ease, rootComplete);
                    break;
                case UITransition.FadeLayer:
                    if (layer != UILayers.Popup.ToString())
                    {
                        UI.Instance.SetForegroundLayer(true, duration, rootComplete);
                    }
                    else
                    {
                        rootComplete();
                    }
                    break;
            }
        }

        #region Transitions

        /// <summary>
        /// Places the view one screen size off in the given direction and tweens it to zero. For
        /// example, Right with a screen width of 1920 starts at x 1920 and slides left to 0.
        /// </summary>
        protected void TransitionIn(UITransition dir, Easings.Functions ease, Action onComplete = null)
        {
            var size = UI.ScreenSize;
            var anchoredPosition = Vector3.zero;
            float x = dir == UITransition.Right ? size.x : (dir == UITransition.Left ? -size.x : 0);
            float y = dir == UITransition.Bottom ? -size.y : (dir == UITransition.Top ? size.y : 0);
            anchoredPosition = new Vector3(x, y);

            rectTransform.anchoredPosition = anchoredPosition;
            var tweener = TweenPosition.Begin(rectTransform.gameObject, TransitionDurationIn, Vector3.zero);
            tweener.method = ease;
            tweener.SetOnFinished(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
            tweener.ResetToBeginning();
        }

        /// <summary>
        /// Tweens from the current position to one screen size off: Left moves to x -width and Top
        /// to y +height.
        /// </summary>
        protected void TransitionOut(UITransition dir, Easings.Functions ease, Action onComplete = null)
        {
            var size = UI.ScreenSize;
            var anchoredPosition = Vector3.zero;
            float x = dir == UITransition.Right ? size.x : (dir == UITransition.Left ? -size.x : 0);
            float y = dir == UITransition.Bottom ? -size.y : (dir == UITransition.Top ? size.y : 0);
            anchoredPosition = new Vector3(x, y);

            var tweener = TweenPosition.Begin(rectTransform.gameObject, TransitionDurationOut, anchoredPosition);
            tweener.method = ease;
            tweener.SetOnFinished(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        #endregion
    }
}
