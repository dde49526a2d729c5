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

            for (var i = 0; i < xm.Count; i++)
            {
                var mx = xm[i];
                var my = ym[i];

                // Sanity check: do strings have identical format?
                if (my.Index < textIndex)
                    return string.CompareOrdinal(x, y);

                // Compare the text first
                var textResult = string.CompareOrdinal(x.Substring(textIndex, mx.Index - textIndex),
                                                       y.Substring(textIndex, my.Index - textIndex));

                // Sanity check: do strings have identical format?
                if (mx.Index != my.Index)
                    return textResult;

                // If the text is different, the decision is made - X<Y or X>Y
                if (textResult != 0)
                    return textResult;

                // Save last matched index for final comparison
                textIndex = mx.Index + mx.Length;

                // int.Parse throws OverflowException on a digit run above int.MaxValue, e.g. a run
                // of 11 digits.
                var numberResult = int.Parse(mx.Value).CompareTo(int.Parse(my.Value));

                // Even if the text is identical, the second comparison might produce some result.
                // Example: test1 vs test01 - the number comparison will return 0-1=-1 hence the test1 < test01
                if (textResult == 0 && numberResult != 0)
                    return numberResult;
            }

            // A longer number run in x can move textIndex past the end of y; x is then ordered
            // after y and Substring is never called with a bad start.
            if (textIndex > y.Length)
            {
                return 1;
            }

            // All the numbers are equal, so the text after the last number decides, e.g. "a1b"
            // against "a1c".
            return string.CompareOrdinal(x.Substring(textIndex), y.Substring(textIndex));
        }
    }
}
