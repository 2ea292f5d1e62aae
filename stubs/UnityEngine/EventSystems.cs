/*
 * Stand-in for the Unity engine's event system (UnityEngine.EventSystems): the UIBehaviour base of
 * the UI components, EventSystem.current, PointerEventData, the pointer and drag handler
 * interfaces, and ExecuteEvents, which sends an event up the hierarchy as the engine does.
 */
using System;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable()
        {
            current = this;
        }

        void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public GameObject pointerDrag { get; set; }
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }

    public static class ExecuteEvents
    {
        /// <summary>From the target up through its parents, the first active object with handlers of T
        /// (disabled Behaviours left out) gets the event on each of them; an exception is logged.</summary>
        internal static void Pointer<T>(GameObject target, PointerEventData data, Action<T, PointerEventData> handler)
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                bool handled = false;
                foreach (var component in t.gameObject.GetComponents<Component>())
                {
                    var behaviour = component as Behaviour;
                    if (!(component is T) || (behaviour != null && !behaviour.enabled))
                    {
                        continue;
                    }
                    handled = true;
                    try
                    {
                        handler((T)(object)component, data);
                    }
                    catch (Exception e)
                    {
                        Host.Exception(e);
                    }
                }
                if (handled)
                {
                    return;
                }
            }
        }
    }
}
