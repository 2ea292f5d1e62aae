/*
 * Fires OnLongPress and the onLongPress hook once a pointer has been held down for pressDuration
 * seconds. Pointer down arms the press and zeroes the counter, and Update adds frame time only
 * while it is armed. Pointer up disarms it. Reaching the duration fires once and disarms the
 * press, so holding longer does not repeat the event.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace SYLELIX
{
    public class LongPressHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        UnityEvent OnLongPress = new UnityEvent();

        [SerializeField]
        float pressDuration = 0.35f;
        float pressCounter = 0f;
        /// <summary>
        /// Public, so other code can read it or set it to false to cancel a press in progress.
        /// </summary>
        public bool didPress = false;

        public static LongPressHandler Add(GameObject target, Action OnLongPress, float pressDuration = 0.35f)
        {
            LongPressHandler longPress = target.GetOrAddComponent<LongPressHandler>();

            longPress.OnLongPress.AddListener(OnLongPress);

            longPress.pressDuration = pressDuration;

            return longPress;
        }

        public static LongPressHandler Set(GameObject target, Action OnLongPress, float pressDuration = 0.35f)
        {
            LongPressHandler longPress = target.GetOrAddComponent<LongPressHandler>();

            longPress.OnLongPress.SetListener(OnLongPress);

            longPress.pressDuration = pressDuration;

            return longPress;
        }

        // For pointer event system
        public void OnPointerUp(PointerEventData eventData)
        {
            OnMouseUp();
        }

        // For pointer event system
        public void OnPointerDown(PointerEventData eventData)
        {

            OnMouseDown();
        }

        void OnMouseUp()
        {
            didPress = false;
            // Releasing before the duration is reached simply discards the time held, and no event
            // fires.
            pressCounter = 0f;
        }

        void OnMouseDown()
        {
            didPress = true;
            pressCounter = 0f;
        }

        void Update()
        {
            if (didPress)
            {
                pressCounter += Time.deltaTime;
                // With the default 0.35 s and 0.1 s frames, the counter reads 0.1, 0.2, 0.3, then
                // 0.4, so the event fires on the fourth frame.
                if (pressCounter >= pressDuration)
                {
                    OnLongPress.Invoke();
                    onLongPress();
                    pressCounter = 0f;
                    // Disarming here is what limits a single hold to one event.
                    didPress = false;
                }
            }
        }

        protected virtual void onLongPress()
        {

        }


    }
}
