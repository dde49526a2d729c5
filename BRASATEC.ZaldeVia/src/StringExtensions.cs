using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Extension methods for processing strings.
    /// </summary>
    static class StringExtensions
    {
        /// <summary>
        /// This single Font instance is shared by every measurement that omits a font, so it must
        /// not be disposed.
        /// </summary>
        private static readonly Font NewFont = new Font("Arial", 10.0F);

        /// <summary>
        /// Truncates a string to the maximum number of characters allowed.  
        /// A ... is appended if the string is truncated.
        /// </summary>
        /// <param name="value">The string to truncate.</param>
        /// <param name="maxLength">The maximum number of characters allowed.</param>
        /// <returns>Returns a string with a maximum length.</returns>
        public static string Truncate(this string value, int maxLength)
        {
            // maxLength must be at least 3 so that the ellipsis fits. The result is exactly
            // maxLength characters long: "abcdefghij" with 8 gives "abcde...".
            if (value.Length > maxLength)
            {
                return value.Substring(0, maxLength - 3) + "...";
            }

            return value;
        }

        /// <summary>
        /// Returns the size of the string with respect to a Font.
        /// </summary>
        /// <param name="value">The string whose size will be retrieved.</param>
        /// <param name="font">The Font which will be used to compute the size of the string.
        /// By default, this is an Arial font with point size 10.</param>
        public static Size GetPreferredSize(this string value, Font font = null)
        {
            // Passing null is the same as omitting the argument and selects the shared Arial 10
            // font.
            font = font ?? NewFont;
            // The size is in pixels as GDI text rendering draws it, which matches what Windows
            // Forms controls display.
            return TextRenderer.MeasureText(value, font);
        }

        /// <summary>
        /// Returns the width of the string with respect to a Font.
        /// </summary>
        /// <param name="value">The string whose width will be retrieved.</param>
        /// <param name="font">The Font which will be used to compute the width of the string.
        /// By default, this is an Arial font with point size 10.</param>
        public static int GetPreferredWidth(this string value, Font font = null)
        {
            return value.GetPreferredSize(font).Width;
        }

        /// <summary>
        /// Returns the height of the string with respect to a Font.
        /// </summary>
        /// <param name="value">The string whose height will be retrieved.</param>
        /// <param name="font">The Font which will be used to compute the height of the string.
        /// By default, this is an Arial font with point size 10.</param>
        public static int GetPreferredHeight(this string value, Font font = null)
        {
            return value.GetPreferredSize(font).Height;
        }

        /// <summary>
        /// True when the string is a whole number above zero written in digits only, e.g. "1001",
        /// so that int.Parse reads it; "0", "-3", "1.5", "12a" and "" are not.
        /// </summary>
        public static bool IsPositiveInteger(this string value)
        {
            int lValue;
            return int.TryParse(value, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out lValue) && lValue > 0;
        }
    }
}
