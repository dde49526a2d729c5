using System;
using System.Globalization;

namespace BRASATEC.ZaldeVia
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// A fast way to determine if a double is a whole number without going through a string conversion
        /// </summary>
        /// <returns>A value indicating whether or not this instance is a whole number</returns>
        public static bool HasNoDecimal(this Double d)
        {
            // Double.Epsilon is the smallest positive double, so this is in effect d % 1 == 0. For
            // example, 3.0 gives 0 and is true, and -2.5 gives -0.5 and is false. NaN and
            // infinities give NaN, so the result is false.
            return Math.Abs(d % 1) < Double.Epsilon;
        }

        /// <summary>
        /// A fast way to determine if a double has decimal places without going through a string conversion
        /// </summary>
        /// <returns>A value indicating whether or not this instance has decimal places</returns>
        public static bool HasDecimal(this Double d)
        {
            return Math.Abs(d % 1) >= Double.Epsilon;
        }

        public static ValueType TryToLong(this double d)
        {
            if (d.HasNoDecimal())
            {
                // Convert.ToInt64 throws OverflowException for whole values outside the long
                // range, such as 1e19.
                return (ValueType)Convert.ToInt64(d);
            }
            else
            {
                // Fractional values come back as a boxed double, so callers must check the runtime
                // type.
                return (ValueType)d;
            }
        }

        public static ValueType TryToInt(this double d)
        {
            if (d.HasNoDecimal())
            {
                // Whole values beyond the int range, such as 3e9, make Convert.ToInt32 throw
                // OverflowException.
                return (ValueType)Convert.ToInt32(d);
            }
            else
            {
                return (ValueType)d;
            }
        }

        public static string ToFloatingPointString(this double d, int digits = 15)
        {
            // Fixed-point text loses its trailing zeros and then a bare separator. For example,
            // 2.5 gives "2.500000000000000", which becomes "2.5", and 3 gives "3.", which becomes
            // "3".
            string s = d.ToString("F" + digits, CultureInfo.InvariantCulture);
            return digits > 0 ? s.TrimEnd('0').TrimEnd(CultureInfo.InvariantCulture.NumberFormat.CurrencyDecimalSeparator[0]) : s;
        }
    }
}
