/*
 * How a TranslationEvent carries on when it reaches its end.
 */
public enum TranslationRepeatType
{
    None,
    Loop,
    PingPong,
    Continuous
}
