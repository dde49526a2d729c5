using System;
using System.Collections.Generic;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Stable in-place sorting of lists and arrays.
    /// </summary>
    public static class ListSortExtensions
    {
        /// <summary>
        /// Sorts the items in place, stably: items that compare equal keep their order. Without a comparison the
        /// items' default order is used.
        /// </summary>
        public static void TimSort<T>(this IList<T> items, Comparison<T> comparison = null)
        {
            IComparer<T> oComparer = comparison == null ? Comparer<T>.Default : Comparer<T>.Create(comparison);
            // Enumerable.OrderBy is a stable sort.
            T[] aoSorted = items.OrderBy(x => x, oComparer).ToArray();
            for (int i = 0; i < aoSorted.Length; i++)
            {
                items[i] = aoSorted[i];
            }
        }
    }
}
