/*
 * Stand-in for the Easings helper (Robert Penner's easing equations): the easing functions that
 * src/ names, with the In/Out/InOut family of each, computed for real on progress p in [0, 1].
 */
using System;

public static class Easings
{
    /// <summary>
    /// Holds only the linear, quadratic, elastic and bounce curves, whereas the public Easings
    /// helper also has cubic, quartic, quintic, sine, circular, exponential and back families.
    /// </summary>
    public enum Functions
    {
        Linear,
        QuadraticEaseIn,
        QuadraticEaseOut,
        QuadraticEaseInOut,
        ElasticEaseIn,
        ElasticEaseOut,
        ElasticEaseInOut,
        BounceEaseIn,
        BounceEaseOut,
        BounceEaseInOut
    }

    const float k_ElasticFrequency = 13f * (float)Math.PI / 2f;

    public static float Interpolate(float p, Functions function)
    {
        switch (function)
        {
            case Functions.QuadraticEaseIn: return p * p;
            case Functions.QuadraticEaseOut: return p * (2f - p);
            case Functions.QuadraticEaseInOut: return QuadraticEaseInOut(p);
            case Functions.ElasticEaseIn: return ElasticEaseIn(p);
            case Functions.ElasticEaseOut: return 1f - ElasticEaseIn(1f - p);
            case Functions.ElasticEaseInOut: return p < 0.5f ? 0.5f * ElasticEaseIn(2f * p) : 1f - 0.5f * ElasticEaseIn(2f - 2f * p);
            case Functions.BounceEaseIn: return 1f - BounceEaseOut(1f - p);
            case Functions.BounceEaseOut: return BounceEaseOut(p);
            case Functions.BounceEaseInOut: return p < 0.5f ? 0.5f - 0.5f * BounceEaseOut(1f - 2f * p) : 0.5f + 0.5f * BounceEaseOut(2f * p - 1f);
            default: return p;
        }
    }

    public static float QuadraticEaseInOut(float p)
    {
        return p < 0.5f ? 2f * p * p : -2f * p * p + 4f * p - 1f;
    }

    static float ElasticEaseIn(float p)
    {
        return (float)(Math.Sin(k_ElasticFrequency * p) * Math.Pow(2.0, 10.0 * (p - 1f)));
    }

    static float BounceEaseOut(float p)
    {
        const float n = 7.5625f, d = 2.75f;
        if (p < 1f / d) return n * p * p;
        if (p < 2f / d) return n * (p -= 1.5f / d) * p + 0.75f;
        if (p < 2.5f / d) return n * (p -= 2.25f / d) * p + 0.9375f;
        return n * (p -= 2.625f / d) * p + 0.984375f;
    }
}
