using System.Collections.Generic;
using UnityEngine;

namespace SYLELIX
{
    /// <summary>
    /// Lays its active children out in rows of columns cells, centred on itself, each cell the size
    /// of the largest child plus spacing, and sizes itself to fit them. While enabled it lays them out
    /// again whenever their number or the screen size changes.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class UILayout : MonoBehaviour
    {
        #region Inspector
        public int columns = 1;
        public Vector2 spacing;
        public float unfoldDuration = 0.25f;
        #endregion

        private Vector3 m_laidOut = -Vector3.one;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }

        public List<RectTransform> rectTransforms
        {
            get
            {
                var list = new List<RectTransform>();
                foreach (Transform child in transform)
                {
                    if (child.gameObject.activeSelf && child is RectTransform)
                    {
                        list.Add((RectTransform)child);
                    }
                }
                return list;
            }
        }

        #region Public Methods
        /// <summary>
        /// Moves the children to their cells: at once when immediate or unfoldDuration is 0, else
        /// sliding there over unfoldDuration.
        /// </summary>
        public void Unfold(bool immediate = false)
        {
            var items = rectTransforms;
            int cols = Mathf.Max(1, Mathf.Min(columns, items.Count));
            int rows = (items.Count + cols - 1) / cols;
            Vector2 cell = Vector2.zero;
            foreach (var item in items)
            {
                cell = Vector2.Max(cell, item.sizeDelta);
            }
            Vector2 step = cell + spacing;
            rectTransform.sizeDelta = Vector2.Max(Vector2.zero, new Vector2(cols * step.x - spacing.x, rows * step.y - spacing.y));

            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                item.anchorMin = item.anchorMax = Vector2.one * 0.5f;
                var position = new Vector2((i % cols - (cols - 1) * 0.5f) * step.x, ((rows - 1) * 0.5f - i / cols) * step.y);
                if (immediate || unfoldDuration <= 0)
                {
                    item.anchoredPosition = position;
                }
                else
                {
                    TweenPosition.Begin(item.gameObject, unfoldDuration, position);
                }
            }
            m_laidOut = new Vector3(Screen.width, Screen.height, items.Count);
        }
        #endregion

        #region Unity Methods
        private void LateUpdate()
        {
            if (m_laidOut != new Vector3(Screen.width, Screen.height, rectTransforms.Count))
            {
                Unfold(true);
            }
        }
        #endregion
    }
}
