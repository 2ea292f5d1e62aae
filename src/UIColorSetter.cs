/*
 * Recolors each Image on this object with the config UX color at Index every frame, in edit mode
 * as well; an out-of-range Index gives white. The Image list is refreshed in Awake and on editor
 * gizmo draws.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIColorSetter : MonoBehaviour
{
    public int Index;
    public Color Color;

    [SerializeField, HideInInspector]private Image[] images;

    private void Update()
    {
        Color = OMPApp.Config.GetUXColor(Index);

        foreach (var image in images)
        {
            image.color = Color;
        }
    }

    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
            Calibrate();
    }

    void Awake()
    {
        Calibrate();
    }

    void Calibrate()
    {
        images = GetComponents<Image>();
    }
}
