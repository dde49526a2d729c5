using System;

namespace BRASATEC.Analysis.Common
{
    /// <summary>
    /// Maps a value onto an attribute's levels and back, interpolating linearly between
    /// neighbouring levels.
    /// </summary>
    public static class LevelValues
    {
        /// <summary>
        /// The 0-based, possibly fractional, level position of dValue among the level values
        /// (in level order, rising or falling). E.g. 150 among {100, 200, 300} is 0.5. Values
        /// outside the levels are extrapolated from the nearest two.
        /// </summary>
        public static double ToLevelCode(double dValue, double[] adLevelValues)
        {
            int n = adLevelValues.Length;
            if (n == 0)
                throw new ArgumentException("There are no levels.");
            if (n == 1)
                return 0.0;

            int i = 0;
            while (i < n - 2 && !IsBetween(dValue, adLevelValues[i], adLevelValues[i + 1]))
                i++;
            if (!IsBetween(dValue, adLevelValues[i], adLevelValues[i + 1])
                && Math.Abs(dValue - adLevelValues[0]) < Math.Abs(dValue - adLevelValues[n - 1]))
                i = 0;

            double dSpan = adLevelValues[i + 1] - adLevelValues[i];
            return dSpan == 0.0 ? i : i + (dValue - adLevelValues[i]) / dSpan;
        }

        /// <summary>
        /// The value at a fractional level position, e.g. position 0.5 with level utilities
        /// {1, 3, 2} is 2. Positions outside the levels are extrapolated from the nearest two.
        /// </summary>
        public static double ToLevelValue(double dLevelCode, double[] adLevelValues)
        {
            int n = adLevelValues.Length;
            if (n == 0)
                throw new ArgumentException("There are no levels.");
            if (n == 1)
                return adLevelValues[0];

            int i = Math.Max(0, Math.Min(n - 2, (int)Math.Floor(dLevelCode)));
            return adLevelValues[i] + (dLevelCode - i) * (adLevelValues[i + 1] - adLevelValues[i]);
        }

        private static bool IsBetween(double d, double a, double b)
        {
            return (d >= a && d <= b) || (d <= a && d >= b);
        }
    }
}
