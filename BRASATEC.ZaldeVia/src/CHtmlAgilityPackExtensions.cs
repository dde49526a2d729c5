/*
 * Maps an HtmlAgilityPack node to the matching element in a WinForms browser document by replaying
 * the node's XPath. Each step picks the n-th candidate with that tag, and its children become the
 * next candidates. Any step that fails ends the walk with null.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using HtmlAgilityPack;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Extension methods for the HtmlAgilityPack classes.
    /// </summary>
    static class CHtmlAgilityPackExtensions
    {
        /// <summary>
        /// Walks the node's XPath one step at a time, narrowing the search to the direct children of
        /// each element matched in the browser document.
        /// </summary>
        public static HtmlElement ToHtmlElement(this HtmlNode node, System.Windows.Forms.HtmlDocument document)
        {
            if (document == null)
            {
                return null;
            }

            var buffer = document.All;

            HtmlElement found = null;

            Regex expression = new Regex(@"/(?<tag>\w+)(?:\[(?<index>\d+)\])?");

            int tags = 0;
            int unwound = 0;

            foreach (Match matchTag in expression.Matches(node.XPath))
            {
                // Steps without [n] keep -1, which no count reaches, so such a step finds nothing.
                int index = -1;

                tags++;

                if (matchTag.Groups["index"].Success)
                {
                    index = Int32.Parse(matchTag.Groups["index"].Value);
                }
                string tagName = matchTag.Groups["tag"].Value.ToLower();

                // Same-tag candidates are counted from 1, so for "/div[2]" the second div is
                // taken.
                int found_count = 1;

                foreach (HtmlElement element in buffer)
                {
                    if (element.TagName.ToLower() == tagName)
                    {
                        if (found_count == index)
                        {
                            found = element;
                            buffer = element.Children;
                            unwound++;
                            break;
                        }
                        found_count++;
                    }
                }

                // unwound falls behind tags only when this step matched nothing.
                if (unwound != tags)
                {
                    break;
                }
            }

            if (unwound == tags)
            {
                return found;
            }

            return null;
        }
    }
}
