/*
 * Keeps this RectTransform's sizeDelta equal to a target's sizeDelta plus padding on each side;
 * for example, a 200×50 target with padding (10, 5) gives 220×60. It recalculates every
 * LateUpdate, and on gizmo drawing in edit mode while enabled. Begin adds or reuses the component
 * and sizes it at once.
 */
using UnityEngine;
using SYLELIX;

[RequireComponent(typeof(RectTransform))]
public class UISizer : MonoBehaviour
{
    [SerializeField]
    public RectTransform target;
    public Vector2 padding;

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

    public static UISizer Begin(RectTransform rt, RectTransform target)
    {
        var s = rt.gameObject.GetOrAddComponent<UISizer>();
        s.target = target;
        s.Calibrate();
        return s;
    }

    private void Calibrate()
    {
        if (target != null)
        {
            rectTransform.sizeDelta = target.sizeDelta + padding * 2;
        }
    }

    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            if (enabled)
            {
                Calibrate();
            }
        }
    }

    void LateUpdate()
    {
        Calibrate();
    }
}
