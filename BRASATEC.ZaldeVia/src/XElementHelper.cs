using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Reading helpers for the clipboard XML, called as XElementHelper.Text(element) or element.Text().
    /// </summary>
    public static class XElementHelper
    {
        /// <summary>
        /// The element's text, or an empty string where the element is missing.
        /// </summary>
        public static string Text(this XElement element)
        {
            return element == null ? string.Empty : element.Value;
        }
    }
}
