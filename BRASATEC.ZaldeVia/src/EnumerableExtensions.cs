using System;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Position queries on sequences.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The zero-based position of the first item that oMatch accepts, or -1 when none does.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> oItems, Func<T, bool> oMatch)
        {
            int lIndex = 0;
            foreach (T oItem in oItems)
            {
                if (oMatch(oItem))
                {
                    return lIndex;
                }
                lIndex++;
            }
            return -1;
        }
    }
}
