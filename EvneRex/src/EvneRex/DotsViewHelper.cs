/*
 * Splits a list into consecutive slices of at most maxCountInGroup items; for example, 7 items
 * split by 3 give slices of 3, 3 and 1.
 */
using System.Collections.Generic;

namespace EvneRex
{
    public class DotsViewHelper
    {
        public static IEnumerable<List<T>> ConvertToGroups<T>(int maxCountInGroup, List<T> items)
        {
            for (int i = 0; i < items.Count; i += maxCountInGroup)
                yield return items.GetRange(i, System.Math.Min(maxCountInGroup, items.Count - i));
        }
    }
}
