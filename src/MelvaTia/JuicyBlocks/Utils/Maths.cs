/*
 * Unclamped inverse lerp: min 2, max 4, value 5 gives 1.5. Equal bounds divide by zero.
 */
using UnityEngine;

namespace MelvaTia.JuicyBlocks.Utils {
  public static class Maths {
    public static float InverseLerpUnclamped (float min, float max, float value) {
      float delta = max - min;
      float offset = value - min;
      return offset / delta;
    }
  }
}
