using System.Collections.Generic;
using System.Linq;

namespace MelvaTia.JuicyBlocks.Utils {  /// <summary>
  /// .Net's System.Linq.Enumerable extension methods don't cover
  /// everything. This file covers much of the rest of its functionality.
  /// </summary>
  public static class EnumerableExtensions {
    /// <summary>
    /// Avoids enumerating.
    /// </summary>
    public static bool IsEmpty<T> (this IEnumerable<T> self) {
      var collection = self as ICollection<T>;
      return (collection != null) ?
        collection.IsEmpty() :
        !self.GetEnumerator().MoveNext();
    }
  }
}
