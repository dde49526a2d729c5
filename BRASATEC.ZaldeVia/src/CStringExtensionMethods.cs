/*
 * Provides string helpers. SubstringBefore and SubstringAfter split a string at the first full,
 * ordinal, character-by-character match of a search value. XmlEscape replaces the five XML special
 * characters with entity references in place.
 */
using System;
using System.Linq;
using System.Text;

namespace BRASATEC.ZaldeVia
{
    public static class CStringExtensionMethods
    {
        /// <summary>
        /// Returns the part before the first full match, or the whole string when value never fully
        /// occurs. Value must be non-empty, since value[0] is read for each character.
        /// </summary>
        public static string SubstringBefore(this string str, string value)
        {
            StringBuilder out_str = new StringBuilder();
            for (int i = 0; i < str.Length; ++i)
            {
                if (str[i] == value[0])
                {
                    int j=i+1, k=1;
                    // Compares the rest of value starting at the next position. A match cut off by
                    // the end of str leaves k short, so it does not count.
                    for (; j < str.Length && k < value.Length && str[j] == value[k]; ++j, ++k)
                        ;
                    // For example, "a-b-c".SubstringBefore("-") stops at index 1 and returns "a".
                    if (k == value.Length)
                        break;
                }
                out_str.Append(str[i]);
            }
            return out_str.ToString();
        }

        public static string SubstringAfter(this string str, string value)
        {
            StringBuilder out_str = new StringBuilder();
            int i=0;
            for (; i < str.Length; ++i)
            {
                if (str[i] == value[0])
                {
                    int j = i + 1, k = 1;
                    for (; j < str.Length && k < value.Length && str[j] == value[k]; ++j, ++k)
                        ;
                    // A full match moves i past it: for "key=val" with "=", i goes from 3 to 4, so
                    // "val" is copied. With no match, i ends at str.Length and the result is
                    // empty.
                    if (k == value.Length)
                    {
                        i += k;
                        break;
                    }
                }
            }
            for (; i < str.Length; ++i)
                out_str.Append(str[i]);

			if (out_str.Length > 0)
				return out_str.ToString();
			else
				return string.Empty;
        }

        public static string XmlEscape(this string str)
        {
            StringBuilder sb = new StringBuilder(str);
            for (int i = 0; i < sb.Length; ++i)
            {
                string strEscape = null;
                switch (sb[i])
                {
                    case '\'':
                        strEscape = "&apos;";
                        break;
                    case '"':
                        strEscape = "&quot;";
                        break;
                    case '<':
                        strEscape = "&lt;";
                        break;
                    case '>':
                        strEscape = "&gt;";
                        break;
                    case '&':
                        strEscape = "&amp;";
                        break;
                    default:
                        break;
                }

                if (strEscape != null)
                {
                    // The replace is limited to the single character at i, so no other occurrence
                    // changes.
                    sb.Replace(sb[i].ToString(), strEscape, i, 1);
                    // Skipping past the inserted entity keeps its own "&" from being escaped
                    // again. In "a<b", i jumps from 1 to 4, then the loop moves it to 5, the "b".
                    i += strEscape.Length - 1; // -1 to account for ++
                }
            }

            return sb.ToString();
        }
    }
}
