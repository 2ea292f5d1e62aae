/*
 * Rect helpers for converting between absolute and normalized points, moving, scaling, reordering
 * corners and intersecting.
 */
using UnityEngine;

namespace MelvaTia.JuicyBlocks.Utils {
  public static class RectExtensions {
    /// <summary>
    /// Example: x 10, width 20, point.x 15 gives 0.25. NormalizedToPointUnclamped maps 0.25 back to
    /// 15.
    /// </summary>
    public static Vector2 PointToNormalizedUnclamped (this Rect rect, Vector2 point) {
      return new Vector2(
          (point.x - rect.x) / rect.width,
          (point.y - rect.y) / rect.height);
    }

    public static Vector2 NormalizedToPointUnclamped (this Rect rect, Vector2 point) {
      return new Vector2(
          rect.x + point.x * rect.width,
          rect.y + point.y * rect.height);
    }

    public static Rect Translate (this Rect rect, Vector2 offset) {
      return new Rect(rect.position + offset, rect.size);
    }

    /// <summary>
    /// Both corners scale about the origin, not the rect's center. A negative scale leaves min
    /// above max, which UnNegative reorders.
    /// </summary>
    public static Rect Scale (this Rect rect, Vector2 scale) {
      return Rect.MinMaxRect(rect.xMin * scale.x, rect.yMin * scale.y, rect.xMax * scale.x, rect.yMax * scale.y);
    }

    /// <summary>
    /// Swaps corner coordinates so width and height come out non-negative.
    /// </summary>
    public static Rect UnNegative (this Rect rect) {
      return Rect.MinMaxRect(Mathf.Min(rect.xMin, rect.xMax), Mathf.Min(rect.yMin, rect.yMax), Mathf.Max(rect.xMin, rect.xMax), Mathf.Max(rect.yMin, rect.yMax));
    }

    /// <summary>
    /// Rects that do not overlap give a negative width or height rather than an empty rect.
    /// </summary>
    public static Rect Intersect (Rect a, Rect b){
      float left = Mathf.Max(a.xMin, b.xMin);
      float bottom = Mathf.Max(a.yMin, b.yMin);
      float right = Mathf.Min(a.xMax, b.xMax);
      float top = Mathf.Min(a.yMax, b.yMax);
      return Rect.MinMaxRect(left, bottom, right, top);
    }
  }
}
