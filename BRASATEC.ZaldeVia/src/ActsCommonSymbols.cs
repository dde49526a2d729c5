using System;
using System.Windows.Forms;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Holds data for a response to a question.
    /// </summary>
    public struct ResponderEventArgs
    {
        /// <summary>The respondent.</summary>
        public CDataGeneratorRespondent Respondent;
        /// <summary>The question element.</summary>
        public XElement Question;
        /// <summary>The question name (element name).</summary>
        public string Name;
        /// <summary>The respondent's answer to the question.</summary>
        public string Value;
        /// <summary>The order in which respondents treat questions and how they treat loops.</summary>
        public ResponderOrder Order;
        /// <summary>
        /// When generating dummy respondents, if respondents repeat the same question multiple times,
        /// LoopSuffix is appended to the element name so they can keep track of what the respondent has answered.
        /// </summary>
        public string LoopSuffix;
    }

    /// <summary>
    /// Manages a verification log.
    /// </summary>
    public interface IVerifyResultsLog
    {
        /// <summary>Add a message to the log.</summary>
        /// <param name="strMessage">The message.</param>
        void AppendVerifyMessage(string strMessage);
        /// <summary>Clear the log.</summary>
        void ClearLog();
    }

    /// <summary>
    /// Indicates something is an ICL symbol.
    /// </summary>
    public interface ISymbol
    {
        /// <summary>Gets the type of symbol.</summary>
        EIlType.Enum ILType { get; }
        /// <summary>Gets the name of the symbol.</summary>
        string Name { get; }
    }

    /// <summary>
    /// Base delegate for a const list item click event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A ListItemClickEventArgs that contains the event data.</param>
    public delegate void ListItemClickHandler(object sender, ListItemClickEventArgs e);

    /// <summary>
    /// Manages files produced by I and L forms.
    /// </summary>
    public interface ILanguageFile
    {
        /// <summary>Gets or sets the source language.</summary>
        string SourceLanguage { get; set; }
        /// <summary>Gets or sets the target language.</summary>
        string TargetLanguage { get; set; }
        /// <summary>Gets or sets the study name.</summary>
        string StudyName { get; set; }
        /// <summary>Gets or sets whether to prompt on language conflicts.</summary>
        bool PromptOnLanguageConflicts { get; set; }
        /// <summary>See CLanguageFileForm.</summary>
        DialogResult LanguageConflictChoice { get; set; }

        /// <summary>Load an I form.</summary>
        /// <param name="strFilename">The file to load.</param>
        /// <returns>true if successful</returns>
        bool Load(string strFilename);
        /// <summary>Save an L form.</summary>
        /// <param name="strFilename">The file to save.</param>
        void Save(string strFilename);
        /// <summary>Add a translation to the L form.</summary>
        /// <param name="strTransId">The translation ID.</param>
        /// <param name="strValue">The value.</param>
        void AddTransUnit(string strTransId, string strValue);
        /// <summary>Return whether a translation ID exists.</summary>
        /// <param name="strTransId">The translation ID to find.</param>
        /// <returns>True if the translation ID is found</returns>
        bool TransUnitExists(string strTransId);
        /// <summary>Get all translation IDs.</summary>
        /// <returns>The translation IDs</returns>
        string[] GetTransUnitIds();
        /// <summary>Gets a translation corresponding to writing language.</summary>
        /// <param name="strTransId">The translation ID.</param>
        /// <returns>Value, Source, Context, Comment</returns>
        string[] GetTransUnit(string strTransId);
    }

    /// <summary>
    /// Holds data for referencing export symbols from other places, e.g. text insertion dialog.
    /// </summary>
    public interface ICreateExportSymbols
    {
        /// <summary>Gets whether questions are exported in fixed widths (not comma delimited).</summary>
        bool FixedWidths { get; }
        /// <summary>See EExportMultipleResponseFormat.</summary>
        EExportMultipleResponseFormat.Enum MultipleResponseFormat { get; set; }
        /// <summary>See EExportVariableLabelSource.</summary>
        EExportVariableLabelSource.Enum SPSSVariableLabelSource { get; set; }
        /// <summary>Get or set whether to strip out HTML in variable and value labels.</summary>
        bool StripHtmlFromLabels { get; set; }
    }
}
