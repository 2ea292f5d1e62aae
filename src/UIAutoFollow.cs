/*
 * Moves this RectTransform onto Target's position every frame; doing it in LateUpdate means
 * Target's movement for that frame is already applied.
 */
using UnityEngine;

public class UIAutoFollow : MonoBehaviour
{
    public RectTransform Target;

    private RectTransform cachedRectTransform;

    private void Start()
    {
        cachedRectTransform = GetComponent<RectTransform>();
    }

    private void LateUpdate()
    {
        if (Target != null)
            cachedRectTransform.position = Target.position;
    }
}
