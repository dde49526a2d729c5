namespace BRASATEC.Analysis
{
    public static class StringExtensions
    {
        /// <summary>
        /// A new string with the same characters.
        /// </summary>
        public static string Copy(this string s)
        {
            return s == null ? null : new string(s.ToCharArray());
        }

        /// <summary>
        /// True when the whole string is a whole number, e.g. "1001" or "-3", not "12a" or "".
        /// </summary>
        public static bool IsInteger(this string s)
        {
            long l;
            return long.TryParse(s, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out l);
        }
    }
}
