/*
 * Detects two clicks that come close together and fires OnDoubleClick plus the onDoubleClick hook.
 * Each click zeroes a shared timer and raises clickCount, while Update keeps adding frame time to
 * that timer. When the timer passes clickDelay, Update drops any pending single click. For
 * example, with clickDelay 0.3, clicks at 0.0 s and 0.2 s fire the event. With clicks at 0.0 s and
 * 0.4 s, Update clears the count near 0.3 s, so the second click counts as a first click again.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace SYLELIX
{
    public class DoubleClickHandler : MonoBehaviour, IPointerClickHandler
    {
        UnityEvent OnDoubleClick = new UnityEvent();
        /// <summary>
        /// Window in seconds, measured from the latest click. Add and Set overwrite it with their
        /// argument.
        /// </summary>
        [SerializeField] float clickDelay = 0.3f;

        int clickCount;
        float clickDelayCounter;

        public static DoubleClickHandler Add(GameObject target, Action OnDoubleClick, float clickDelay = 0.3f)
        {
            DoubleClickHandler doubleClick = target.GetOrAddComponent<DoubleClickHandler>();

            doubleClick.OnDoubleClick.AddListener(OnDoubleClick);

            doubleClick.clickDelay = clickDelay;

            return doubleClick;
        }

        public static DoubleClickHandler Set(GameObject target, Action OnDoubleClick, float clickDelay = 0.3f)
        {
            DoubleClickHandler doubleClick = target.GetOrAddComponent<DoubleClickHandler>();

            doubleClick.OnDoubleClick.SetListener(OnDoubleClick);

            doubleClick.clickDelay = clickDelay;

            return doubleClick;
        }

        // For pointer event system
        public void OnPointerClick(PointerEventData eventData)
        {

            OnMouseUpAsButton();
        }

        void OnMouseUpAsButton()
        {
            // Restarting the timer on every click means the window is counted from the newest
            // click, not the first one.
            ResetCounter();

            clickCount++;

            if (clickCount == 2)
            {
                OnDoubleClick.Invoke();
                onDoubleClick();
                // Counting restarts after a double click, so a third quick click begins a new pair
                // instead of firing again.
                clickCount = 0;
            }
        }

        void Update()
        {
            clickDelayCounter += Time.deltaTime;

            if (clickDelayCounter > clickDelay)
            {
                clickCount = 0;
                ResetCounter();
            }
        }

        void ResetCounter()
        {
            clickDelayCounter = 0;
        }

        protected virtual void onDoubleClick()
        {

        }
    }
}
