/*
 * Tests a segment from start to end against an axis-aligned box by slab clipping, reporting where
 * it enters as a fraction of the segment. Every call fills two shared scratch arrays.
 */
using UnityEngine;

using MelvaTia.JuicyBlocks.Utils;

namespace MelvaTia.JuicyBlocks.Utils {
  public static class Collisions {
    public static bool RaycastAgainstBox (
        Vector2 start,
        Vector2 end,
        Rect box,
        out float fraction) {
      Vector2 rayOffset = end - start;
      float[] offsets = RaycastAgainstBox_Offsets;
      float[] edges = RaycastAgainstBox_Edges;
      offsets[0] = -rayOffset.x;
      edges[0] = start.x - box.xMin;
      offsets[1] = rayOffset.x;
      edges[1] = box.xMax - start.x;
      offsets[2] = -rayOffset.y;
      edges[2] = start.y - box.yMin;
      offsets[3] = rayOffset.y;
      edges[3] = box.yMax - start.y;
      for (int i = 0; i < 4; ++i) {
        // A zero offset means the segment runs parallel to that side; a negative edge distance
        // means it lies wholly outside.
        if (offsets[i] == 0 && edges[i] < 0) {
          // This ray doesn't hit as it doesn't cross with this parallel boundary line.
          fraction = 1;
          return false;
        }
      }
      // Entry fraction is the latest slab entry, never below 0. Example: start (0,0), end (10,0),
      // box x 5..8, y -1..1 gives near -5/-10 = 0.5 and far 8/10 = 0.8, so the fraction is 0.5. A
      // start inside the box gives 0.
      float near = 0;
      for (int i = 0; i < 4; ++i) {
        if (offsets[i] < 0) {
          near = Mathf.Max(near, edges[i] / offsets[i]);
        }
      }
      float far = 1;
      for (int i = 0; i < 4; ++i) {
        if (offsets[i] > 0) {
          far = Mathf.Min(far, edges[i] / offsets[i]);
        }
      }
      if (near > far) {
        // The calculated interval of where this ray collides with this box doesn't make any sense.
        fraction = 1;
        return false;
      }
      fraction = near;
      return true;
    }

    /// <summary>
    /// These buffers are shared by all calls and overwritten each time, so calls must not overlap.
    /// </summary>
    static float[] RaycastAgainstBox_Offsets = new float[4];
    static float[] RaycastAgainstBox_Edges = new float[4];
  }
}
