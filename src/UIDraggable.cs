/*
 * Lets a UI element be dragged and dropped. On drag start, an empty placeholder takes the item's
 * slot in its parent, and the item moves to the hierarchy root, scaled up and faded. While
 * dragging, the item follows the pointer and the placeholder moves to the nearest child slot of
 * placeholderParent, which UIDroppable redirects on enter and exit. On drag end, the item returns
 * to parentToReturnTo at the placeholder's index, and SetDroppable can change that parent.
 * m_dragging ignores the second end call, since UIDroppable.OnDrop ends the drag itself before the
 * event system does.
 */
using SYLELIX;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(CanvasGroup))]
public class UIDraggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Scale applied while dragging; dragAlpha 1 skips the alpha tweens entirely.
    /// </summary>
    [SerializeField]
    private float dragScale = 1.15f;

    [SerializeField]
    private float dragAlpha = 0.5f;

    public System.Action OnBeginDragDelegate;
    public System.Action<UIDroppable> OnEndDragDelegate;
    public System.Action<Vector2> OnDragDelegate;

    /// <summary>
    /// Captured at drag start and replaced by SetDroppable when a drop is accepted.
    /// </summary>
    [SerializeField, HideInInspector]
    public RectTransform parentToReturnTo;

    [SerializeField, HideInInspector]
    public RectTransform placeholderParent;

    [SerializeField, HideInInspector]
    RectTransform placeholder;

    CanvasGroup cg;

    public bool autoSetIndex = true;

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

    /// <summary>
    /// Replaces any previous end-drag callback; the callback receives the accepting droppable, or
    /// null when there is none.
    /// </summary>
    public static UIDraggable Begin(GameObject obj, Action<UIDroppable> OnDragEnd)
    {
        var ret = obj.GetOrAddComponent<UIDraggable>();
        ret.OnEndDragDelegate = (UIDroppable o) =>
        {
            OnDragEnd(o);
        };
        return ret;
    }

    void Awake()
    {
        cg = gameObject.GetOrAddComponent<CanvasGroup>();
    }

    bool m_dragging = false;
    Vector2 m_dragOffset;
    Vector2 m_startPos;
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (m_dragging)
        {
            return;
        }
        m_dragging = true;

        // Resets didPress on a LongPressHandler on the same object, if there is one.
        var press = GetComponent<SYLELIX.LongPressHandler>();
        if(press != null)
        {
            press.didPress = false;
        }

        // Restored on drag end, so the item keeps its own anchored position within whichever
        // parent it lands in.
        m_startPos = rectTransform.anchoredPosition;

        parentToReturnTo = transform.parent.GetComponent<RectTransform>();
        placeholderParent = parentToReturnTo;

        // The placeholder copies the item's size, position and sibling index, so it holds the
        // item's slot in the original parent.
        placeholder = new GameObject().AddComponent<RectTransform>();
        placeholder.sizeDelta = rectTransform.sizeDelta;
        placeholder.Reparent(parentToReturnTo, true);
        placeholder.anchoredPosition = rectTransform.anchoredPosition;
        placeholder.transform.localScale = Vector3.one;
        placeholder.transform.SetSiblingIndex(transform.GetSiblingIndex());

        transform.SetParent(transform.root);

        // Disabling raycasts on the dragged item lets pointer events reach droppables beneath it.
        cg.blocksRaycasts = false;

        if (OnBeginDragDelegate != null) { OnBeginDragDelegate(); }

        transform.localScale = Vector3.one * dragScale;
        if (dragAlpha != 1)
        {
            TweenAlpha.Begin(gameObject, 0, dragAlpha);
        }

        if(eventData != null)
        {
            // Keeps the grab point under the pointer: an item at (100,100) grabbed at (90,95) gets
            // offset (10,5).
            m_dragOffset = transform.position.ToV2() - eventData.position;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!m_dragging)
        {
            return;
        }

        transform.position = eventData.position + m_dragOffset;

        // The placeholder follows placeholderParent when a droppable has redirected it.
        if (placeholder.transform.parent != placeholderParent)
        {
            placeholder.Reparent(placeholderParent, true);
        }


        if (autoSetIndex)
        {
            // Picks the child nearest to the dragged item in world distance, with the placeholder
            // itself among the candidates.
            int newSiblingIndex = placeholderParent.childCount;
            var minDist = float.MaxValue;
            for (int i = 0; i < placeholderParent.childCount; i++)
            {
                var t = placeholderParent.GetChild(i);

                var dist = (transform.position - t.position).magnitude;
                if (dist < minDist)
                {
                    minDist = dist;
                    newSiblingIndex = i;
                }
            }

            placeholder.transform.SetSiblingIndex(newSiblingIndex);
        }

        if(OnDragDelegate != null)
        {
            OnDragDelegate(eventData.delta);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_dragging)
        {
            return;
        }
        m_dragging = false;

        // Reparenting keeps world position; the anchored position is reset to m_startPos a few
        // steps later.
        rectTransform.Reparent(parentToReturnTo, true);

        transform.SetSiblingIndex(placeholder.transform.GetSiblingIndex());

        cg.blocksRaycasts = true;
        placeholder.gameObject.SetActive(false);
        Destroy(placeholder.gameObject);

        m_dragging = false;

        transform.localScale = Vector3.one;
        if(dragAlpha != 1)
        {
            TweenAlpha.Begin(gameObject, 0, 1);
        }
        rectTransform.anchoredPosition = m_startPos;

        // m_droppable is null unless a droppable accepted the drop during this drag.
        if (OnEndDragDelegate != null) { OnEndDragDelegate(m_droppable); }
        m_droppable = null;
    }

    UIDroppable m_droppable;
    public void SetDroppable(UIDroppable droppable)
    {
        m_droppable = droppable;
        // Makes the accepting droppable the parent the item returns to in OnEndDrag.
        parentToReturnTo = droppable.rectTransform;
    }

    private void OnDestroy()
    {
        // Cleans up the placeholder if the item is destroyed mid-drag.
        if (placeholder != null)
        {
            Destroy(placeholder.gameObject);
        }
    }
}
