using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Base Interface for objects used in the question view.
    /// </summary>
    public interface IQstItem
    {
        /// <summary>Gets the text to display in the question view.</summary>
        string GetQstText(Dictionary<string, string> oObfuscationKeys);
    }
}
