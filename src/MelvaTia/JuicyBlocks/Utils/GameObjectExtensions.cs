/*
 * Sends a message to a game object and then, depth-first, to each of its descendants.
 */
using UnityEngine;

namespace MelvaTia.JuicyBlocks.Utils {
  public static class GameObjectExtensions {
    /// <summary>
    /// Call a message any game object hierarchy.
    /// </summary>
    public static void SendMessageToChildren (this GameObject self, string methodName) {
      // With DontRequireReceiver, objects that lack the method are skipped without an error.
      self.SendMessage(methodName, options: SendMessageOptions.DontRequireReceiver);
      for (int i = 0; i < self.transform.childCount; ++i) {
        self.transform.GetChild(i).gameObject.SendMessageToChildren(methodName);
      }
    }
  }
}
