/*
 * A string item that renders as a single-quoted literal, with backslashes and quotes escaped and
 * every line ending normalized to a single newline.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Collections.Generic;

    public class CQstString : IQstItem
    {
        private string m_strValue = "";

        public string GetQstText(Dictionary<string, string> oObfuscationKeys)
        {
            string str = this.m_strValue;
            // Backslashes must be doubled before quotes are escaped, or the backslash added before
            // each quote would be doubled as well. a'b\c renders as 'a\'b\\c'.
            str = str.Replace(@"\", @"\\");
            str = str.Replace("'", @"\'");
            // CRLF is collapsed before lone CR is converted; otherwise each CRLF would become two
            // newlines.
            str = str.Replace("\r\n", "\n");
            str = str.Replace("\r", "\n");
            return ("'" + str + "'");
        }

        public string Value
        {
            set
            {
                this.m_strValue = value;
            }
        }
    }
}
