/*
 * Picks a list element with the seeded sequence, consuming one value; an empty list gives
 * default(T).
 */
using System.Collections.Generic;

namespace SYLELIX
{
    public static class SeededRandomUtil
    {
        public static T GetSeededRandom<T>(this IList<T> list)
        {
            if (list.Count == 0)
                return default(T);
            return list[SeededRandom.Range(0, list.Count)];
        }
    }
}
