using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Provides data for a data generator respondent.
    /// </summary>
    public interface IDataGeneratorRespondent
    {
        /// <summary>
        /// Gets the respondent number.
        /// </summary>
        int RespondentNumber { get; }
        /// <summary>
        /// Gets a list of data fields. Each element contains a &lt;field&gt; for each
        /// data field.
        /// </summary>
        List<XElement> DataFields { get; }
        /// <summary>
        /// Gets the respondent's answers to questions.
        /// </summary>
        IDictionary<string, string> DataAnswers { get; }
        /// <summary>
        /// Moves the respondent to the next page.
        /// </summary>
        /// <returns><c>true</c> if the respondent can visit another page in the forward
        /// direction, <c>false</c> if the respondent is at the end and not skipping to
        /// another part of the study</returns>
        bool GetNextPage();
        /// <summary>
        /// Invalidates the current page. Should be called each time a respondent
        /// answers questions.
        /// </summary>
        void InvalidatePage();
    }
}
