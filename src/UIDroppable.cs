/*
 * Drop target for UIDraggable. While an item is dragged over it, it scales up and, when the item
 * uses autoSetIndex, takes over the item's placeholder; leaving hands the placeholder back. On
 * drop, OnDropDelegate decides acceptance, with null accepting everything; accepted items get this
 * object as their new parent, and the drag is then ended at once.
 */
using SYLELIX;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIDroppable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDropHandler
{

    public Func<UIDraggable, bool> OnDropDelegate;
    public Action<UIDraggable> OnEnterDelegate;
    public Action<UIDraggable> OnExitDelegate;

    [SerializeField]
    public float focusScale = 1.15f;

    public static UIDroppable Begin(GameObject obj, Func<UIDraggable, bool> OnDrop)
    {
        var ret = obj.GetOrAddComponent<UIDroppable>();
        ret.OnDropDelegate = (UIDraggable draggable) =>
        {
            return OnDrop(draggable);
        };
        return ret;
    }

    RectTransform cachedRectTransform;
    public RectTransform rectTransform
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

    public void OnPointerEnter(PointerEventData eventData)
    {
        // pointerDrag is null when the pointer enters without a drag in progress.
        if (eventData.pointerDrag == null)
        {
            return;
        }

        var draggable = eventData.pointerDrag.GetComponent<UIDraggable>();
        if (draggable != null && draggable.autoSetIndex)
        {
            draggable.placeholderParent = rectTransform;
        }

        if (draggable != null && OnEnterDelegate != null) { OnEnterDelegate(draggable); }

        if(draggable != null)
        {
            transform.localScale = Vector3.one * focusScale;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (eventData.pointerDrag == null)
        {
            return;
        }

        var draggable = eventData.pointerDrag.GetComponent<UIDraggable>();
        // The placeholder is returned only if this droppable currently holds it, so moving between
        // overlapping targets does not undo another target's claim.
        if (draggable != null && draggable.placeholderParent == transform)
        {
            draggable.placeholderParent = draggable.parentToReturnTo;
        }

        if (draggable != null && OnExitDelegate != null) { OnExitDelegate(draggable); }

        // The scale is reset even when the dragged object has no UIDraggable.
        transform.localScale = Vector3.one;
    }

    public void OnDrop(PointerEventData eventData)
    {
        transform.localScale = Vector3.one;

        var draggable = eventData.pointerDrag.GetComponent<UIDraggable>();
        if (draggable != null)
        {
            Debug.Log(draggable.name + " was dropped on " + gameObject.name);
            // A rejected drop still ends the drag, and the item returns to its original parent.
            if (OnDropDelegate == null || OnDropDelegate(draggable))
            {
                draggable.SetDroppable(this);
            }

            // Ends the drag here so the item settles before the event system's own end-drag call,
            // which the m_dragging guard then ignores.
            draggable.OnEndDrag(eventData);
        }
    }
}
