/*
 * Raises hover-enter and hover-exit callbacks when the event system reports the pointer entering
 * or leaving the object. Set and Add fetch or create the component and register one callback on
 * each event. Each pointer event runs the matching listeners and then a protected virtual hook for
 * subclasses.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace SYLELIX
{
    public class HoverHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        UnityEvent OnHoverEnter = new UnityEvent();
        UnityEvent OnHoverExit = new UnityEvent();

        public static HoverHandler Set(GameObject target, Action OnHoverEnter, Action OnHoverExit)
        {
            HoverHandler hoverHandler = target.GetOrAddComponent<HoverHandler>();

            hoverHandler.OnHoverEnter.SetListener(OnHoverEnter);
            hoverHandler.OnHoverExit.SetListener(OnHoverExit);

            return hoverHandler;
        }

        /// <summary>
        /// The exit callback is optional here and defaults to null, which is passed on to
        /// AddListener as given.
        /// </summary>
        public static HoverHandler Add(GameObject target, Action OnHoverEnter, Action OnHoverExit = null)
        {
            HoverHandler hoverHandler = target.GetOrAddComponent<HoverHandler>();

            hoverHandler.OnHoverEnter.AddListener(OnHoverEnter);
            hoverHandler.OnHoverExit.AddListener(OnHoverExit);

            return hoverHandler;
        }

        // For pointer event system
        public void OnPointerEnter(PointerEventData eventData)
        {

            OnMouseEnter();
        }

        public void OnPointerExit(PointerEventData eventData)
        {

            OnMouseExit();
        }

        void OnMouseEnter()
        {
            OnHoverEnter.Invoke();
            onHoverEnter();
        }

        void OnMouseExit()
        {
            // Exit listeners run before the onHoverExit override, matching the order used on
            // enter.
            OnHoverExit.Invoke();
            onHoverExit();
        }

        protected virtual void onHoverEnter()
        {

        }

        protected virtual void onHoverExit()
        {

        }
    }
}
