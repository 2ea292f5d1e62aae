/*
 * Stand-in for the Unity engine's UI (UnityEngine.UI with Canvas, CanvasGroup, Sprite, Font,
 * TextGenerator and RectTransformUtility from UnityEngine, and SortingGroup): components that hold
 * their state, Button/Toggle/Slider/ScrollRect reacting to pointer events as the engine's do, a
 * root Canvas sized to the screen each frame, and the screen-to-rectangle maths. Nothing is drawn.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 size { get; set; }
    }

    public sealed class Sprite : Object
    {
        Bounds m_Bounds;

        /// <summary>
        /// This is never set, so bounds.size stays zero, while Unity gives the sprite's size in
        /// world units.
        /// </summary>
        public Bounds bounds { get { return m_Bounds; } }
    }

    public sealed class Font : Object
    {
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
    }

    public sealed class TextGenerator
    {
        /// <summary>An estimate: half the font size for each character shown (rich-text tags left out).</summary>
        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            return Regex.Replace(str ?? string.Empty, "<[^>]*>", string.Empty).Length * settings.fontSize * 0.5f;
        }
    }

    /// <summary>A root Canvas (no Canvas above it) covers the screen: anchors at zero, the screen's size,
    /// its centre at the screen's centre; kept so on Awake and every frame.</summary>
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        Camera m_WorldCamera;
        int m_SortingOrder;
        bool m_OverrideSorting;
        string m_SortingLayerName = "Default";

        public Camera worldCamera { get { return m_WorldCamera; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }

        void Awake()
        {
            Drive();
        }

        void OnEnable()
        {
            Host.AfterUpdate += Drive;
        }

        void OnDisable()
        {
            Host.AfterUpdate -= Drive;
        }

        void Drive()
        {
            var rect = transform as RectTransform;
            if (rect == null || (transform.parent != null && transform.parent.GetComponentInParent<Canvas>() != null))
            {
                return;
            }
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.zero;
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = new Vector2(Screen.width, Screen.height);
            rect.rotation = Quaternion.identity;
            rect.localScale = Vector3.one;
            rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        bool m_Interactable = true;
        bool m_BlocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
    }

    public static class RectTransformUtility
    {
        /// <summary>Casts the screen point onto the rectangle's plane (straight along z without a camera, else
        /// through the camera's view) and gives it in the rectangle's local space.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
            Vector3 direction = Vector3.forward;
            if (cam != null)
            {
                float width = cam.targetTexture != null ? cam.targetTexture.width : Screen.width;
                float height = cam.targetTexture != null ? cam.targetTexture.height : Screen.height;
                float halfHeight = cam.orthographic ? cam.orthographicSize : (float)Math.Tan(cam.fieldOfView * Mathf.PI / 360f);
                var view = new Vector3((screenPoint.x / width * 2f - 1f) * halfHeight * width / height, (screenPoint.y / height * 2f - 1f) * halfHeight, 1f);
                var camTransform = cam.transform;
                origin = cam.orthographic ? camTransform.position + camTransform.rotation * new Vector3(view.x, view.y, 0f) : camTransform.position;
                direction = cam.orthographic ? camTransform.forward : camTransform.rotation * view;
            }
            var normal = rect.forward;
            float facing = Vector3.Dot(direction, normal);
            if (Mathf.Abs(facing) < 1e-6f)
            {
                return false;
            }
            var hit = origin + direction * (Vector3.Dot(rect.position - origin, normal) / facing);
            localPoint = rect.InverseTransformPoint(hit);
            return true;
        }
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        string m_SortingLayerName = "Default";
        int m_SortingOrder;

        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// The body is empty, so the Canvas is never rescaled, while Unity's CanvasScaler sets its
    /// scale factor from the screen and a reference resolution.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        string m_Text = string.Empty;
        Font m_Font;
        int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings { fontSize = m_FontSize };
        }
    }

    public class Image : Graphic
    {
        Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class RawImage : Graphic
    {
        Texture m_Texture;
        Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Both do nothing here, while Unity recomputes layout groups and content size fitters
        /// under the given rectangle.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>Interactable, active and enabled, and no enabled CanvasGroup above forbids it.</summary>
        internal bool CanInteract()
        {
            if (!m_Interactable || !isActiveAndEnabled)
            {
                return false;
            }
            // Every CanvasGroup up to the root is checked, while Unity stops at a group with
            // ignoreParentGroups set, a setting this stub lacks.
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        UnityEvent m_OnClick = new UnityEvent();

        public UnityEvent onClick { get { return m_OnClick; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here, while Unity's Button ignores all but the left
            // button.
            if (CanInteract())
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        bool m_IsOn;
        UnityEvent<bool> m_OnValueChanged = new UnityEvent<bool>();

        public UnityEvent<bool> onValueChanged { get { return m_OnValueChanged; } }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    m_OnValueChanged.Invoke(value);
                }
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // As with Button, any pointer button toggles here, unlike Unity, which takes the left
            // button only.
            if (CanInteract())
            {
                isOn = !isOn;
            }
        }
    }

    /// <summary>The value stays within minValue..maxValue; onValueChanged is raised when it changes, also
    /// when a new range moves it.</summary>
    public class Slider : Selectable
    {
        float m_MinValue;
        float m_MaxValue = 1f;
        float m_Value;
        UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();

        public UnityEvent<float> onValueChanged { get { return m_OnValueChanged; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }

        /// <summary>
        /// Only code changes the value here, because this Slider handles no pointer or drag events,
        /// while Unity's moves to the pointer on press and drag.
        /// </summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                var clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_Value != clamped)
                {
                    m_Value = clamped;
                    m_OnValueChanged.Invoke(clamped);
                }
            }
        }
    }

    /// <summary>Dragging moves content by the pointer's travel in the scroll rect's space, on the axes
    /// allowed.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        RectTransform m_Content;
        bool m_Horizontal = true;
        bool m_Vertical = true;
        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] bool m_Dragging;
        [NonSerialized] Vector2 m_PointerStart;
        [NonSerialized] Vector2 m_ContentStart;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        /// <summary>
        /// This is empty, so there is no inertia, elasticity or clamping of content to the
        /// viewport, and velocity is stored but never moves anything. Unity's LateUpdate applies
        /// all three.
        /// </summary>
        protected virtual void LateUpdate() { }

        Vector2 LocalCursor(PointerEventData eventData)
        {
            Vector2 local;
            // This always casts without a camera onto the scroll rect itself, while Unity uses its
            // viewport and the event's press camera, so canvases rendered through a camera behave
            // differently.
            RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, eventData.position, null, out local);
            return local;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!isActiveAndEnabled || m_Content == null)
            {
                return;
            }
            m_Velocity = Vector2.zero;
            m_PointerStart = LocalCursor(eventData);
            m_ContentStart = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !isActiveAndEnabled || m_Content == null)
            {
                return;
            }
            var position = m_ContentStart + LocalCursor(eventData) - m_PointerStart;
            var current = m_Content.anchoredPosition;
            m_Content.anchoredPosition = new Vector2(m_Horizontal ? position.x : current.x, m_Vertical ? position.y : current.y);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            m_Dragging = false;
        }
    }
}
