/*
 * Formats a score with culture-specific group separators and no decimals.
 */
using System;

namespace MelvaTia.JuicyBlocks.Utils {
  public class TextUtils {
    public static string FormatScore (long score) {
      return String.Format("{0:N0}", score);
    }
  }
}
