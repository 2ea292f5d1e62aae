/*
 * Stand-in for the Unity engine's Transform and RectTransform: the parent/child hierarchy with
 * sibling order, local and world position, rotation and scale, and the RectTransform layout maths
 * (anchors, pivot, anchoredPosition, sizeDelta, offsets, rect, world corners) as the engine does it.
 */
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        protected Transform() { }

        internal void CopyFrom(Transform other)
        {
            m_Parent = other.m_Parent;
            if (m_Parent != null)
            {
                m_Parent.m_Children[m_Parent.m_Children.IndexOf(other)] = this;
            }
            m_Children.AddRange(other.m_Children);
            foreach (var child in m_Children)
            {
                child.m_Parent = this;
            }
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
        }

        internal void CopyTransform(Transform source)
        {
            m_LocalPosition = source.m_LocalPosition;
            m_LocalRotation = source.m_LocalRotation;
            m_LocalScale = source.m_LocalScale;
            var from = source as RectTransform;
            var to = this as RectTransform;
            if (from != null && to != null)
            {
                to.anchorMin = from.anchorMin;
                to.anchorMax = from.anchorMax;
                to.anchoredPosition = from.anchoredPosition;
                to.sizeDelta = from.sizeDelta;
                to.pivot = from.pivot;
            }
        }

        /// <summary>Parents a new copy, as Instantiate does: no parent-changed or activation calls.</summary>
        internal void SetParentQuiet(Transform newParent, bool worldPositionStays)
        {
            var position = this.position;
            m_Parent = newParent;
            newParent.m_Children.Add(this);
            if (worldPositionStays)
            {
                this.position = position;
            }
        }

        #region Hierarchy

        public Transform parent { get { return m_Parent; } }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_Parent)
            {
                return;
            }
            var position = this.position;
            var rotation = this.rotation;
            var scale = lossyScale;
            var rectTransform = this as RectTransform;
            var size = rectTransform != null ? rectTransform.rect.size : Vector2.zero;
            bool wasActive = gameObject.activeInHierarchy;

            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = newParent;
            if (newParent != null)
            {
                newParent.m_Children.Add(this);
            }

            if (worldPositionStays)
            {
                this.rotation = rotation;
                var parentScale = newParent != null ? newParent.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
                this.position = position;
                // A RectTransform keeps its world rect: its anchors stay, its sizeDelta follows.
                if (rectTransform != null)
                {
                    rectTransform.sizeDelta += size - rectTransform.rect.size;
                }
            }

            Lifecycle.ParentChanged(this);
            if (wasActive != gameObject.activeInHierarchy)
            {
                Lifecycle.HierarchyActiveChanged(gameObject, !wasActive);
            }
        }

        static float Div(float a, float b) { return b != 0f ? a / b : a; }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index) { return m_Children[index]; }

        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }

        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.m_Children.Find(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        /// <summary>
        /// A root gives 0 here, while Unity gives its place among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null)
            {
                // A root is left where it is here, while Unity reorders it among the scene's root
                // objects.
                return;
            }
            m_Parent.m_Children.Remove(this);
            m_Parent.m_Children.Insert(Mathf.Clamp(index, 0, m_Parent.m_Children.Count), this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// <summary>
        /// This enumerates a copy of the child list, so children detached during a foreach are
        /// still visited, while Unity's enumerator reads the live children by index and can skip
        /// one when a child is removed.
        /// </summary>
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

        #endregion

        #region Space

        public virtual Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_Parent != null ? m_Parent.TransformPoint(localPosition) : localPosition; }
            set { localPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation; }
            set { m_LocalRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        /// <summary>
        /// The scales are multiplied axis by axis, ignoring any rotation above. Unity derives
        /// lossyScale from the world matrix, so under a rotated, unevenly scaled parent its result
        /// differs from this one.
        /// </summary>
        public Vector3 lossyScale { get { return m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale; } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            var local = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
            return m_Parent != null ? m_Parent.TransformPoint(local) : local;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = m_Parent != null ? m_Parent.InverseTransformPoint(point) : point;
            var unrotated = Quaternion.Inverse(m_LocalRotation) * (local - localPosition);
            return new Vector3(Div(unrotated.x, m_LocalScale.x), Div(unrotated.y, m_LocalScale.y), Div(unrotated.z, m_LocalScale.z));
        }

        #endregion
    }

    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition;
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
            set { m_AnchoredPosition = value; m_LocalPosition.z = value.z; }
        }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                var offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                var offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        Rect ParentRect
        {
            get
            {
                var parentRect = m_Parent as RectTransform;
                return parentRect != null ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
            }
        }

        public Rect rect
        {
            get
            {
                var parentSize = ParentRect.size;
                var size = Vector2.Scale(parentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-Vector2.Scale(m_Pivot, size), size);
            }
        }

        /// <summary>The pivot's place in the parent's space: the anchor reference point plus anchoredPosition.</summary>
        public override Vector3 localPosition
        {
            get
            {
                var parent = ParentRect;
                var anchor = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
                var p = parent.min + Vector2.Scale(parent.size, anchor) + m_AnchoredPosition;
                return new Vector3(p.x, p.y, m_LocalPosition.z);
            }
            set
            {
                var parent = ParentRect;
                var anchor = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
                m_AnchoredPosition = (Vector2)value - parent.min - Vector2.Scale(parent.size, anchor);
                m_LocalPosition.z = value.z;
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }
    }
}
