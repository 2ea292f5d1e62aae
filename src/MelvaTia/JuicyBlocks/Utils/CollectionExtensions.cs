using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MelvaTia.JuicyBlocks.Utils {
  /// <summary>
  /// .Net's System.Collections.Generic.List<T> implementation doesn't cover
  /// everything. This file covers more of its functionality.
  /// </summary>
  public static class CollectionExtensions {
    public static bool IsEmpty<T> (this ICollection<T> self) {
      return self.Count == 0;
    }

    /// <summary>
    /// This is to ICollection<T> what
    /// System.Collections.Generic.List<T>.AddRange is to
    /// System.Collections.Generic.List<T>.
    /// </summary>
    public static void AddRange<T> (this ICollection<T> self, IEnumerable<T> items) {
      foreach (T item in items) {
        self.Add(item);
      }
    }

    /// <summary>
    /// This is to ICollection<T> what
    /// System.Collections.Generic.List<T>.RemoveAll is to
    /// System.Collections.Generic.List<T>.
    /// </summary>
    public static void RemoveRange<T> (this ICollection<T> self, IEnumerable<T> items) {
      foreach (T item in items) {
        self.Remove(item);
      }
    }

    /// <summary>
    /// Returns a random element from the collection.
    /// </summary>
    public static T SelectRandom<T> (this ICollection<T> self) {
      int count = self.Count;
      if (count == 0) {
        throw new ArgumentException("Empty", "self");
      }
      int index = UnityEngine.Random.Range(0, self.Count);
      return self.ElementAt(index);
    }

    /// <summary>
    /// Returns a random element from the collection or default(T) if
    /// empty.
    /// </summary>
    public static T SelectRandomOrDefault<T> (this ICollection<T> self) {
      int count = self.Count;
      if (count == 0) {
        return default(T);
      }
      int index = UnityEngine.Random.Range(0, self.Count);
      return self.ElementAt(index);
    }
  }
}
