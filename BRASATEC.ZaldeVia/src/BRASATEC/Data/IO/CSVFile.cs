using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BRASATEC.Data.IO
{
    /// <summary>
    /// Lines of the CSV files the analyses write, separated by the list separator of the culture
    /// the values were formatted in.
    /// </summary>
    public static class CSVFile
    {
        /// <summary>
        /// Joins the fields with the culture's list separator. With quoteWhenNeeded, a field that
        /// holds the separator, a quote or a line break is put in quotes, its quotes doubled.
        /// </summary>
        public static string FormatLine(IEnumerable<string> fields, CultureInfo culture, bool quoteWhenNeeded)
        {
            string separator = culture.TextInfo.ListSeparator;
            return string.Join(separator, fields.Select(f => quoteWhenNeeded ? Quote(f ?? string.Empty, separator) : f));
        }

        private static string Quote(string field, string separator)
        {
            if (field.Contains(separator) || field.Contains("\"") || field.Contains("\r") || field.Contains("\n"))
            {
                return "\"" + field.Replace("\"", "\"\"") + "\"";
            }
            return field;
        }
    }
}
