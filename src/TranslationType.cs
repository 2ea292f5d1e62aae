/*
 * What a TranslationEvent eases: the position along the transform's forward, the position, the
 * rotation or the scale.
 */
public enum TranslationType
{
    PositionForward,
    Position,
    Rotation,
    Scale
}
