using UnityEngine;

namespace MelvaTia.JuicyBlocks.Utils {
  /// <summary>
  /// This is to UnityEngine.Vector3 what
  /// MelvaTia.JuicyBlocks.Utils.Vector2Extensions is to UnityEngine.Vector2.
  /// See MelvaTia.JuicyBlocks.Utils.Vector2Extensions documtation for why these
  /// exist.
  /// </summary>
  public static class Vector3Extensions {
    public static Vector2 XY (this Vector3 self) {
      return new Vector2(self.x, self.y);
    }
  }

  /// <summary>
  /// In short:
  /// 1. To avoid duplicating functionality between Vector2 & Vector3
  /// 2. To work around Unity's setter syntax for vector3.x & co.
  /// 3. To deglobalize the implementation - So we can inject our own vector2
  /// implementation where we want to preserve constness and we can switch
  /// between FMath and Unity
  /// </summary>
  public static class Vector2Extensions {
    public static Vector3 WithZ (this Vector2 self, float z) {
      return new Vector3(self.x, self.y, z);
    }
  }
}
