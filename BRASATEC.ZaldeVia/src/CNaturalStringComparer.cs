using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// String comparer that understand names like "pages01" and "pages2".
    /// </summary>
    class CNaturalStringComparer : IComparer<string>
    {
        private const RegexOptions StringRegexOptions = RegexOptions.Compiled;
        private static readonly Regex RxNumberSort = new Regex(@"\d+", StringRegexOptions);


        /// <summary>
        /// Compares two strings.
        /// </summary>
        /// <param name="x">First string</param>
        /// <param name="y">Second string</param>
        /// <returns>Less than 0 if x is less than y, greater than 0 if x greater than y, 0 if they are equal</returns>
        public int Compare(string x, string y)
        {
            // Only strings with the same number of digit runs, at least one each, are compared
            // piece by piece; everything else falls back to plain ordinal order.
            var xm = RxNumberSort.Matches(x);
            var ym = RxNumberSort.Matches(y);

            // Sanity check: do strings have identical format?
            if (xm.Count != ym.Count ||
                xm.Count == 0 ||
                ym.Count == 0)
                return string.CompareOrdinal(x, y);

            var textIndex = 0;
            var yTextIndex = 0;

            for (var i = 0; i < xm.Count; i++)
            {
                var mx = xm[i];
                var my = ym[i];

                // Sanity check: do strings have identical format?
                if (my.Index < yTextIndex)
                    return string.CompareOrdinal(x, y);

                // Compare the text first
                var textResult = string.CompareOrdinal(x.Substring(textIndex, mx.Index - textIndex),
                                                       y.Substring(yTextIndex, my.Index - yTextIndex));

                // Sanity check: do strings have identical format?
                if (mx.Index - textIndex != my.Index - yTextIndex)
                    return textResult;

                // If the text is different, the decision is made - X<Y or X>Y
                if (textResult != 0)
                    return textResult;

                // Save last matched index for final comparison
                textIndex = mx.Index + mx.Length;
                yTextIndex = my.Index + my.Length;

                // Digit runs are compared by value without parsing, so runs of any length work.
                var nx = mx.Value.TrimStart('0');
                var ny = my.Value.TrimStart('0');
                var numberResult = nx.Length != ny.Length ? nx.Length.CompareTo(ny.Length) : nx != ny ? string.CompareOrdinal(nx, ny) : mx.Length.CompareTo(my.Length);

                // Even if the text is identical, the second comparison might produce some result.
                // Example: test1 vs test01 - equal values, so the shorter run comes first: test1 < test01
                if (textResult == 0 && numberResult != 0)
                    return numberResult;
            }

            // Each string keeps its own index, so yTextIndex stays within y and Substring is
            // never called with a bad start.
            if (yTextIndex > y.Length)
            {
                return 1;
            }

            // All the numbers are equal, so the text after the last number decides, e.g. "a1b"
            // against "a1c".
            return string.CompareOrdinal(x.Substring(textIndex), y.Substring(yTextIndex));
        }
    }
}
