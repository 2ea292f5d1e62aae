/*
 * Extends Unity's ScrollRect into a paged list that tracks which child of the content lies under a
 * center point, and can glide the content until a chosen child sits on that point. In the editor,
 * gizmo drawing builds any missing pieces: a viewport with a transparent Image and a RectMask2D,
 * and a content object holding a UILayout. Awake repeats that setup, and in play mode it also
 * gives each existing child a click handler and a CanvasGroup. After ScrollRect's own LateUpdate,
 * each frame recomputes the current index and raises OnIndexChanged when it changes. Then, while
 * no drag is active, it eases either toward a requested target index or, with centerOnScroll,
 * toward the current index once the scroll slows.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace SYLELIX
{
    public class UIScrollView : ScrollRect
    {
        [SerializeField][HideInInspector]
        private RectMask2D viewportMask;

        [SerializeField][HideInInspector]
        private Graphic viewportGraphic;

        [SerializeField][HideInInspector]
        private UILayout contentGrid;
        
        [SerializeField]
        private IntEvent OnIndexChanged = new IntEvent();

        [SerializeField]
        private int m_index;
        
        public int Index { get { return m_index; } }

        /// <summary>
        /// -1 means no centering is pending. CenterOnIndex sets it, and it is cleared when a drag
        /// begins or when CenterOnTarget arrives.
        /// </summary>
        [SerializeField]
        private int m_indexTarget = -1;
        public bool dragDisabled;
        public bool centerOnScroll;
        public bool centerOnItemClicked;
        /// <summary>
        /// When above zero, drag deltas along the enabled axes are summed, and ScrollRect only
        /// receives drag events once the absolute sum exceeds this value.
        /// </summary>
        public float minDistanceToScroll;
        /// <summary>
        /// Used as the Lerp fraction per second: a value of 8 at 60 fps moves about 13% of the
        /// remaining distance each frame.
        /// </summary>
        public float centerOnStrength = 8;
        public float centerOnVelocity = 1000;
        /// <summary>
        /// Below this speed the scroll velocity is zeroed whenever no drag is active.
        /// </summary>
        public float stopVelocity = 100;
        private float m_velocitySqr;
        private float m_dragDelta;
        private bool m_dragging;

        [SerializeField][HideInInspector]
        private RectTransform cachedRectTransform;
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

        public RectTransform viewport { get { return viewportGraphic.rectTransform; } }
        
        /// <summary>
        /// Only creates what is missing. The mask must exist first, because the Image and the
        /// content both hang off its GameObject. Assigning content hands the UILayout's
        /// RectTransform to ScrollRect.
        /// </summary>
        private void Calibrate()
        {
            if (viewportMask == null)
            {
                viewportMask = gameObject.GetOrAddComponentAsChild<RectMask2D>("Viewport");
                viewportMask.rectTransform.SetAnchor(AnchorPreset.StretchAll);
            }
            if (viewportGraphic == null)
            {
                viewportGraphic = viewportMask.gameObject.GetOrAddComponent<Image>();
                viewportGraphic.color = Color.clear;
            }
            if (contentGrid == null)
            {
                contentGrid = viewportMask.gameObject.GetOrAddComponentAsChild<UILayout>("Content");
                content = contentGrid.rectTransform;
            }
        }

        [SerializeField][HideInInspector]
        private bool m_firstFrame = true;
        void OnDrawGizmos()
        {
            if (!Application.isPlaying)
            {
                if (m_firstFrame)
                {
                    m_firstFrame = false;
                    name = "ScrollView";
                    rectTransform.SetAnchor(AnchorPreset.StretchAll);
                }
                Calibrate();
            }
            DebugDraw();
        }

        private void DebugDraw()
        {
            if (!enabled) return;
            Util.DrawOutline(rectTransform, Color.green);
            Util.DrawOutline(viewportGraphic.rectTransform, Color.red);
            Gizmos.color = Color.magenta;
            Gizmos.DrawWireSphere(CenterOnPosition, 15);
            if (items.Count > 0)
            {
                // Index starts at -1, so it is clamped to pick a drawable item.
                Gizmos.DrawWireSphere(items[Util.Clamp(Index, 0, items.Count - 1)].transform.position, 15);
            }
            items.ForEach(o =>
            {
                Util.DrawOutline(o, Color.blue);
            });
        }

        [SerializeField]
        private RectTransform m_CenterOnTransform;
        /// <summary>
        /// Falls back to the scroll view's own rect when no center transform is assigned.
        /// </summary>
        private RectTransform CenterOnTransform { get { return m_CenterOnTransform != null ? m_CenterOnTransform : rectTransform; } }
        private Vector2 CenterOnPosition { get { return CenterOnTransform.position; } }
        private Vector2 MinPosition { get { return content.WorldCorners()[0]; } }
        private Vector2 MaxPosition { get { return content.WorldCorners()[2]; } }

        #region Public methods

        public List<RectTransform> items { get { return contentGrid.rectTransforms; } }
        public RectTransform GetIndex(int index)
        {
            return items.HasIndex(index) ? items[index] : null;
        }

        /// <summary>
        /// Both indices start at -1, so the first item found under the center point always counts
        /// as a change and raises OnIndexChanged.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            m_index = m_indexTarget = -1;
            Calibrate();
            if (Application.isPlaying)
            {
                InitializeItems();
            }
        }

        public void SnapContent()
        {
            contentGrid.Unfold(true);
        }

        /// <summary>
        /// Places the content on item 0 at once and leaves index 0 as the target; the next
        /// CenterOnTarget call finds it already in place and clears it.
        /// </summary>
        public void ResetPosition()
        {
            CenterOnIndex(0, true);
            SnapContent();
        }

        public void ResetContentPosition()
        {
            contentGrid.rectTransform.anchoredPosition = Vector2.zero;
        }

        public void CenterOnFirst()
        {
            CenterOnIndex(0);
        }

        public void CenterOnLast()
        {
            CenterOnIndex(items.Count - 1);
        }

        public RectTransform Add(RectTransform rt)
        {
            // Read before reparenting, so it is the item count at that moment; this value is fixed
            // into the click callback.
            int index = items.Count;
            rt.ReparentAndReset(contentGrid.transform);
            InitializeItem(index, rt);
            SnapContent();
            return rt;
        }

        private void InitializeItems()
        {
            for (int i = 0; i < items.Count; i++)
            {
                InitializeItem(i, items[i]);
            }
        }

        private void InitializeItem(int index, RectTransform item)
        {
            // The lambda captures index by value, so a click always centers on the index the item
            // had when it was initialized.
            ClickHandler.Add(item.gameObject, () => { CenterOnTargetClick(index); });
            // UpdateIndex uses this entry to switch the item's interactable flag.
            canvasGroupDictionary[item] = item.gameObject.GetOrAddComponent<CanvasGroup>();
        }

        private Dictionary<RectTransform, CanvasGroup> canvasGroupDictionary = new Dictionary<RectTransform, CanvasGroup>();

        #endregion

        #region Events

        protected override void LateUpdate()
        {
            base.LateUpdate();
            OnUpdate();
        }
        
        public override void OnBeginDrag(PointerEventData eventData)
        {
            if (dragDisabled) return;
            base.OnBeginDrag(eventData);
            m_dragging = true;
            // Dropping the target lets the user take over from a glide that is still in progress.
            m_indexTarget = -1;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (dragDisabled) return;
            // Example with a threshold of 20 and deltas of 8, 8, 8: the first two events leave the
            // content still and reset m_dragging. The third brings the sum to 24 and restarts
            // ScrollRect's drag from the current pointer, so the content does not jump. Signed
            // deltas mean back-and-forth motion can cancel out.
            if (minDistanceToScroll > 0)
            {
                // With both axes enabled, x and y add into the same sum.
                if (horizontal) m_dragDelta += eventData.delta.x;
                if (vertical) m_dragDelta += eventData.delta.y;
                bool shouldDrag = Mathf.Abs(m_dragDelta) > minDistanceToScroll;
                if (shouldDrag)
                {
                    if (!m_dragging)
                    {
                        base.OnBeginDrag(eventData);
                    }
                    base.OnDrag(eventData);
                }
                // While this is false between threshold crossings, OnUpdate treats the view as not
                // dragging and may start centering.
                m_dragging = shouldDrag;
            }
            else
            {
                base.OnDrag(eventData);
            }
        }
        
        public override void OnEndDrag(PointerEventData eventData)
        {
            if (dragDisabled) return;
            base.OnEndDrag(eventData);
            m_dragging = false;
            m_dragDelta = 0;
        }

        public bool interactCenterObjectOnly;
        
        private void OnUpdate()
        {
            if (!Application.isPlaying) return;

            UpdateIndex();

            if (!m_dragging)
            {
                // Squared values avoid a square root: a stopVelocity of 100 compares against
                // 10000.
                m_velocitySqr = velocity.sqrMagnitude;
                if (m_velocitySqr < stopVelocity * stopVelocity)
                {
                    velocity = Vector2.zero;
                }

                // A requested target takes priority over snapping to the nearest item.
                if (m_indexTarget != -1)
                {
                    CenterOnTarget(m_indexTarget, centerOnStrength);
                }
                else if (centerOnScroll && m_velocitySqr < centerOnVelocity * centerOnVelocity)
                {
                    // The strength falls as speed rises: (centerOnVelocity × centerOnStrength) /
                    // (centerOnVelocity + speed²). With the defaults 1000 and 8, a speed of 0
                    // gives 8, a speed² of 1000 gives 4, and a speed of 500 gives about 0.032. The
                    // result is a gentle pull that firms up as the scroll stops.
                    CenterOnTarget(m_index, (centerOnVelocity * centerOnStrength) / (centerOnVelocity + m_velocitySqr));
                }
            }
        }

        #endregion

        #region Index

        /// <summary>
        /// When the center point falls in a gap between items, GetCurrentIndex returns -1 and the
        /// previous index is kept.
        /// </summary>
        private void UpdateIndex()
        {
            if (items.Count > 0)
            {
                int index = GetCurrentIndex();
                if (index != -1 && index != m_index)
                {
                    m_index = Mathf.Clamp(index, 0, items.Count - 1);
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (canvasGroupDictionary.ContainsKey(items[i]))
                        {
                            // With interactCenterObjectOnly set, only the centered item stays
                            // interactable; otherwise all registered items are.
                            canvasGroupDictionary.Get(items[i]).interactable = interactCenterObjectOnly ? i == m_index : true;
                        }
                    }
                    OnIndexChanged.Invoke(m_index);
                }
            }
        }
        #endregion

        #region CenterOn

        private void CenterOnTargetClick(int index)
        {
            if (centerOnItemClicked)
            {
                CenterOnIndex(index);
            }
        }

        /// <summary>
        /// Within 0.1 units (a squared distance under 0.01) it snaps exactly into place and clears
        /// the target. Otherwise it lerps by strength × deltaTime, which Vector2.Lerp clamps to 1,
        /// so a very large strength jumps straight there.
        /// </summary>
        private void CenterOnTarget(int index, float strength)
        {
            if (items.HasIndex(index))
            {
                var position = GetContentPosition(index);
                if ((content.anchoredPosition - position).sqrMagnitude < 0.01f)
                {
                    content.anchoredPosition = position;
                    m_indexTarget = -1;
                    return;
                }
                content.anchoredPosition = Vector2.Lerp(content.anchoredPosition, position, strength * Time.deltaTime);
            }
        }

        /// <summary>
        /// Out-of-range indices are clamped, so 10 with 4 items becomes 3 and -5 becomes 0. An
        /// empty list does nothing. Without immediate, this only sets the target, and OnUpdate
        /// glides to it while no drag is active.
        /// </summary>
        public void CenterOnIndex(int index, bool immediate = false)
        {
            if (items.Count > 0)
            {
                index = Util.Clamp(index, 0, items.Count - 1);
                m_indexTarget = index;

                if (immediate)
                {
                    content.anchoredPosition = GetContentPosition(index);
                }
            }
        }

        /// <summary>
        /// Finds the item's point in content space, shifts it by a term from the content pivot,
        /// negates it, and adds the center point in scroll-view space. This yields the
        /// anchoredPosition that puts the item under the center point.
        /// </summary>
        private Vector2 GetContentPosition(int index)
        {
            var position = -(content.InverseTransformPoint(items[index].position).ToV2() + Vector2.Scale(content.pivot - Vector2.one * 0.5f, rectTransform.rect.size)) + rectTransform.InverseTransformPoint(CenterOnPosition).ToV2();

            // Clamps so the content never scrolls past its own edges. For example, with pivot x 0,
            // content width 1000 and view width 400: extra is 600, so x is held between -600 and
            // 0. An axis that is disabled, or where the content fits, is pinned to 0.
            var extra = content.rect.size - rectTransform.rect.size;
            var min = Vector2.Scale(content.pivot - Vector2.one, extra);
            var max = Vector2.Scale(content.pivot, extra);

            position = Vector2.Max(position, new Vector2(extra.x <= 0 ? 0 : horizontal ? min.x : 0, extra.y <= 0 ? 0 : vertical ? min.y : 0));
            position = Vector2.Min(position, new Vector2(extra.x <= 0 ? 0 : horizontal ? max.x : 0, extra.y <= 0 ? 0 : vertical ? max.y : 0));
            return position;
        }

        private int GetCurrentIndex()
        {
            // Moves the center point into content space relative to the content's middle, then
            // finds the first item whose box (anchoredPosition ± half sizeDelta) contains it. The
            // comparisons are strict, so a point exactly on an edge matches nothing. A disabled
            // axis always counts as inside.
            var offset = content.InverseTransformPoint(CenterOnPosition).ToV2() + Vector2.Scale(content.pivot - Vector2.one * 0.5f, content.rect.size);
            for (int i = 0; i < items.Count; i++)
            {
                var rt = items[i];
                var min = rt.anchoredPosition - rt.sizeDelta / 2;
                var max = rt.anchoredPosition + rt.sizeDelta / 2;

                bool isWithinViewHeight = vertical ? offset.y > min.y && offset.y < max.y : true;
                bool isWithinViewWidth = horizontal ? offset.x > min.x && offset.x < max.x : true;

                if (isWithinViewWidth && isWithinViewHeight)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion
    }
}
