/*
 * Turns event-system drag callbacks into three UnityEvents (begin, update, end), each followed by
 * a protected virtual hook. Set and Add fetch or create the component and register one callback
 * per phase, and Begin simply forwards to Set. The m_dragging flag ties the phases together: it is
 * raised on begin, and update and end fire only while it is set, so they never fire without a
 * begin.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace SYLELIX
{
    public class DragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Protected so subclasses can check whether a drag started through this component is in
        /// progress.
        /// </summary>
        protected bool m_dragging;

        UnityEvent OnDragBegin = new UnityEvent();
        UnityEvent OnDragUpdate = new UnityEvent();
        UnityEvent OnDragEnd = new UnityEvent();

        public static DragHandler Begin(GameObject target, System.Action OnDragBegin, System.Action OnDragUpdate, System.Action OnDragEnd)
        {
            return Set(target, OnDragBegin, OnDragUpdate, OnDragEnd);
        }

        public static DragHandler Set(GameObject target, System.Action OnDragBegin, System.Action OnDragUpdate, System.Action OnDragEnd)
        {
            DragHandler dragger = target.GetOrAddComponent<DragHandler>();

            dragger.OnDragBegin.SetListener(OnDragBegin);
            dragger.OnDragUpdate.SetListener(OnDragUpdate);
            dragger.OnDragEnd.SetListener(OnDragEnd);

            return dragger;
        }

        public static DragHandler Add(GameObject target, System.Action OnDragBegin, System.Action OnDragUpdate, System.Action OnDragEnd)
        {
            DragHandler dragger = target.GetOrAddComponent<DragHandler>();

            dragger.OnDragBegin.AddListener(OnDragBegin);
            dragger.OnDragUpdate.AddListener(OnDragUpdate);
            dragger.OnDragEnd.AddListener(OnDragEnd);

            return dragger;
        }

        // For pointer event system
        public void OnBeginDrag(PointerEventData eventData)
        {
            OnMouseDown();
        }

        // For pointer event system
        public void OnDrag(PointerEventData eventData)
        {
            OnMouseDrag();
        }

        // For pointer event system
        public void OnEndDrag(PointerEventData eventData)
        {
            OnMouseUp();
        }

        void OnMouseDown()
        {
            m_dragging = true;
            OnDragBegin.Invoke();
            onDragBegin();
        }

        void OnMouseUp()
        {
            // Guards against an end-drag arriving with no matching begin, so listeners only ever
            // see end after begin.
            if (!m_dragging) return;

            OnDragEnd.Invoke();
            onDragEnd();

            // Cleared only after the callbacks run, so onDragEnd overrides still see m_dragging as
            // true.
            m_dragging = false;
        }

        void OnMouseDrag()
        {
            // Drag updates outside a begun drag are ignored, so update listeners never run before
            // begin listeners.
            if (!m_dragging) return;

            OnDragUpdate.Invoke();
            onDragUpdate();
        }

        protected virtual void onDragBegin()
        {

        }

        protected virtual void onDragEnd()
        {

        }

        protected virtual void onDragUpdate()
        {

        }
    }
}
