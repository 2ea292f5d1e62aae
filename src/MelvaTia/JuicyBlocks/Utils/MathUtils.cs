using UnityEngine;

namespace MelvaTia.JuicyBlocks.Utils {
  public static class MathUtils {
    public static float PowLerpAmount (float lerpAmountPerSecond, float deltaTime) {
      return 1 - Mathf.Pow(1 - lerpAmountPerSecond, deltaTime);
    }

    public static float FlashWarning (float frequency, float amplitude, float t, float chirpPow) {
      float period = 1 / frequency;
      float curve = Mathf.Pow(Mathf.Clamp01(t), 2);
      amplitude = Mathf.Lerp(amplitude, 0, t);
      // Mid amplitude is the low value of the flashing.
      float midAmplitude = Mathf.Lerp(0, 1 - amplitude, curve);
      // Max amplitude is the high value of the flashing.
      float maxAmplitude = midAmplitude + amplitude;
      float sinVal = Mathf.Sin(2 * Mathf.PI * Mathf.Pow(t, chirpPow) * frequency);
      float lerpVal = 0.5f + 0.5f * sinVal;
      float result = Mathf.Lerp(midAmplitude, maxAmplitude, lerpVal);
      return result;
    }

    // This complies with WGSL and GLSL's modulo-1 implementation.
    public static float Frac (float t) {
      return t - Mathf.Floor(t);
    }

    public static void Swap<T> (ref T a, ref T b) {
      var t = b;
      b = a;
      a = t;
    }

    public static bool SwapIfOutOfOrder (ref int a, ref int b) {
      if (b > a) {
        Swap(ref a, ref b);
        return true;
      }
      return false;
    }
  }
}
