/*
 * Option sets for the UI: transition sides and fades, UI layers, event triggers, and a
 * RectTransform anchor preset.
 */
namespace SYLELIX
{
    public enum UITransition
    {
        None,
        Fade,
        Top,
        Bottom,
        Left,
        Right,
        FadeLayer
    }

    public enum UILayers
    {
        Default,
        Popup
    }

    public enum EventType
    {
        OnStart,
        OnClick,
        OnDoubleClick,
        OnLongPress,
        OnHoverEnter
    }

    public enum AnchorPreset
    {
        StretchAll
    }
}
