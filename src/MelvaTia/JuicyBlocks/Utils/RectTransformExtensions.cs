/*
 * RectTransform helpers for stretching to a parent or anchor rect and for mapping between screen
 * points and normalized points inside the rect. The two mapping methods share one static corner
 * buffer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelvaTia.JuicyBlocks.Utils {
  public static class RectTransformExtensions {
    public static void FillParent (this RectTransform self) {
      self.FillAnchorRect(new Rect(Vector2.zero, Vector2.one));
    }

    /// <summary>
    /// Anchors are set to the given normalized rect and every offset is zeroed, so the edges sit
    /// exactly on the anchors. The pivot is centered and a layout rebuild is queued.
    /// </summary>
    public static void FillAnchorRect (this RectTransform self, Rect anchor) {
      self.anchorMin = anchor.min;
      self.anchorMax = anchor.max;
      self.sizeDelta = Vector2.zero;
      self.offsetMin = Vector2.zero;
      self.offsetMax = Vector2.zero;
      self.pivot = new Vector2(0.5f, 0.5f);
      LayoutRebuilder.MarkLayoutForRebuild(self);
    }

    /// <summary>
    /// screenCorners needs at least four slots, filled bottom-left, top-left, top-right,
    /// bottom-right. A null camera leaves the world coordinates unconverted.
    /// </summary>
    public static void GetScreenCorners (this RectTransform self, Vector3[] screenCorners, Camera camera) {
      self.GetWorldCorners(screenCorners);
      if (camera != null) {
        for (int i = 0; i < 4; ++i) {
          screenCorners[i] = camera.WorldToScreenPoint(screenCorners[i]);
        }
      }
    }

    /// <summary>
    /// The rect's bottom edge (corner 0 to 3) and left edge (0 to 1) serve as axes. Example:
    /// corners at (100,50), (100,250) and (400,50) map (0.5,0.25) to (250,100).
    /// </summary>
    public static Vector2 NormalizedPointToScreenPoint (this RectTransform self, Vector2 normalizedPoint, Camera camera) {
      GetScreenCorners(self, s_ScreenCorners, camera);
      Vector2 x = (s_ScreenCorners[3] - s_ScreenCorners[0]).XY();
      Vector2 y = (s_ScreenCorners[1] - s_ScreenCorners[0]).XY();
      Vector2 origin = s_ScreenCorners[0].XY();
      return origin + (normalizedPoint.x * x) + (normalizedPoint.y * y);
    }

    /// <summary>
    /// Each coordinate is the projection onto one edge divided by that edge's squared length. This
    /// inverts NormalizedPointToScreenPoint when the edges are perpendicular. An empty rect divides
    /// by zero.
    /// </summary>
    public static Vector2 ScreenPointToNormalizedPoint (this RectTransform self, Vector2 screenPoint, Camera camera) {
      GetScreenCorners(self, s_ScreenCorners, camera);
      Vector2 x = (s_ScreenCorners[3] - s_ScreenCorners[0]).XY();
      Vector2 y = (s_ScreenCorners[1] - s_ScreenCorners[0]).XY();
      Vector2 origin = s_ScreenCorners[0].XY();
      Vector2 rightPoint = screenPoint - origin;
      float normalizedX = Vector2.Dot(x, rightPoint) / x.sqrMagnitude;
      float normalizedY = Vector2.Dot(y, rightPoint) / y.sqrMagnitude;
      return new Vector2(normalizedX, normalizedY);
    }

    /// <summary>
    /// This buffer is overwritten by each mapping call.
    /// </summary>
    private static Vector3[] s_ScreenCorners = new Vector3[4];
  }
}
