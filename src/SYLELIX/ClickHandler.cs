/*
 * Attaches click callbacks to a GameObject. Set and Add fetch or create the component, then call
 * SetListener or AddListener on its private UnityEvent. Each click from the event system runs
 * those listeners and then the onClick hook for subclasses.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace SYLELIX
{
    public class ClickHandler : MonoBehaviour, IPointerClickHandler
    {
        UnityEvent OnClick = new UnityEvent();

        public static ClickHandler Set(GameObject target, Action OnClick)
        {
            ClickHandler clickHandler = target.GetOrAddComponent<ClickHandler>();

            clickHandler.OnClick.SetListener(OnClick);

            return clickHandler;
        }

        public static ClickHandler Add(GameObject target, Action OnClick)
        {
            ClickHandler clickHandler = target.GetOrAddComponent<ClickHandler>();

            clickHandler.OnClick.AddListener(OnClick);

            return clickHandler;
        }

        // For pointer event system
        public void OnPointerClick(PointerEventData eventData)
        {
            OnMouseUpAsButton();
        }

        void OnMouseUpAsButton()
        {
            OnClick.Invoke();
            // Runs after the UnityEvent listeners, so an override always runs after them.
            onClick();
        }

        protected virtual void onClick()
        {

        }
    }
}
