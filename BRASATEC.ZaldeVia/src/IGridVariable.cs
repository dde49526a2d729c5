using System;
using System.Collections.Generic;
using System.Collections;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Represents a variable on a grid question.
    /// </summary>
    public interface IGridVariable : IExtenderItem, IClipboardXml
    {
        /// <summary>Gets or sets the text align that applies to text grid variables.</summary>
        EAlign.Enum CellTextAlign { get; set; }

        /// <summary>Gets or sets the text align multi-edit status.</summary>
        EMultiEditValueStatus.Enum CellTextAlignMEVStatus { get; set; }

        /// <summary>Gets or sets the text vertical align that applies to text grid variables.</summary>
        EAlign.Enum CellTextVAlign { get; set; }

        /// <summary>Gets or sets the text vertical align multi-edit status.</summary>
        EMultiEditValueStatus.Enum CellTextVAlignMEVStatus { get; set; }

        /// <summary>
        /// Gets or sets the text used as an error string when needed.
        /// </summary>
        string ErrorString { get; set; }

        /// <summary>Gets or sets the error string multi-edit status.</summary>
        EMultiEditValueStatus.Enum ErrorStringMEVStatus { get; set; }

        /// <summary>Gets or sets the input label.</summary>
        string InputLabel { get; set; }

        /// <summary>Gets or sets the input label multi-edit status.</summary>
        EMultiEditValueStatus.Enum InputLabelMEVStatus { get; set; }

        /// <summary>Gets or sets the input label position.</summary>
        EAlign.Enum InputLabelPos { get; set; }

        /// <summary>Gets or sets the input label position multi-edit status.</summary>
        EMultiEditValueStatus.Enum InputLabelPosMEVStatus { get; set; }

        /// <summary>
        /// Gets the required property.
        /// </summary>
        bool Required { get; }

        /// <summary>Gets the grid variable type.</summary>
        EGridVariableType.Enum VariableType { get; }

        /// <summary>Gets or sets the grid variable type's multi-edit status.</summary>
        EMultiEditValueStatus.Enum VariableTypeMEVStatus { get; set; }

        /// <summary>Creates an exact copy of the grid variable object.</summary>
        /// <returns>The created clone</returns>
        IGridVariable Clone();

        /// <summary>Merges the properties of two gridded question variables for use in the grid variable multi-edit dialog.</summary>
        /// <param name="oVariable">The gridded question variable to merge with the one on which this method is applied.</param>
        /// <returns>One gridded question variable having properties of both the input gridded question variable
        /// and the gridded question variable on which this method is applied</returns>
        IGridVariable CombineForMultiEdit(IGridVariable oVariable);

        /// <summary>Copies properties from a grid variable to another grid variable.</summary>
        /// <param name="oVariable">The grid variable to copy properties from</param>
        void CopySettings(IGridVariable oVariable);

        /// <summary>Sets up the grid variable for use in the multi-edit dialog.</summary>
        /// <remarks>This method must be called after this object has been combined with another via
        /// CombineForMultiEdit().</remarks>
        void PrepareForMultiEditDlg();

        /// <summary>Prepares (modifies) the grid variable for rendering within the preview questionnaire pages.</summary>
        /// <param name="oOrigStudy">The original study</param>
        /// <param name="oPreviewStudy"></param>
        /// <remarks>OrigStudy should not be changed by this function.</remarks>
        void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy);

        /// <summary>Saves the changes upon performing a grid variable multi-edit.</summary>
        /// <param name="oVariable">The grid variable</param>
        /// <remarks>This function simply sets the properties in this object that the user
        /// changed in the grid variable multi-edit dialog to those in the supplied input
        /// object.</remarks>
        void SaveFromMultiEdit(IGridVariable oVariable);

        /// <summary>Checks a grid variable's properties for verification.</summary>
        /// <param name="oStudy">A study object.</param>
        /// <param name="oSymbolTables">The study's symbol tables.</param>
        /// <param name="lPage">The page index</param>
        /// <param name="oResults">A collection of results.</param>
        /// <param name="enumVariableDir">The variable direction</param>
        /// <param name="enumSubVarlistType">The type of list enclosing the subquestions</param>
        /// <param name="lNumSubVars">The number of subquestions</param>
        /// <param name="strErrorPrefix">The error prefix</param>
        /// <param name="strQuestName">The question using this</param>
        void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lPage, CVerifyResultCollection oResults, EGridDirection.Enum enumVariableDir, EListType.Enum enumSubVarListType, int lNumSubVars, string strErrorPrefix, string strQuestName);

        /// <summary>Loads a grid variable's upload symbols.</summary>
        /// <param name="oSymbolTable">The symbol table</param>
        /// <param name="oCallback">A callback for dwpr properties</param>
        /// <param name="enumType">A value of the ESymbolUse enumerator indicating how the symbols are used</param>
        /// <param name="oOwner">The question using this</param>
        /// <param name="iVariableIdx">The index for symbol name</param>
        /// <param name="oVarsPList">A predefined list with all variables</param>
        /// <param name="oSubVarsPList">A predefined list with all subquestions</param>
        /// <param name="lNumSubVars">The number of subquestions</param>
        /// <param name="strLoopSuffix">The loop suffix if used</param>
        void LoadUploadSymbols(System.Collections.Generic.IList<CUploadSymbol> oSymbolTable, IReportProgress
            oCallback, ESymbolUse.Enum enumType, CGridQuestion oOwner, int iVariableIdx, CPredefinedList
            oVarsPList, CPredefinedList oSubVarsPList, int lNumSubVars, string strLoopSuffix = "");

        /// <summary>Gets a grid variable for questionnaire preview.</summary>
        /// <param name="strQuestionName">The grid question using this</param>
        /// <param name="oSymbolTables">The symbol tables that contains symbols referenced by the grid variable</param>
        IQstItem GetQstObject(string strQuestionName, CSymbolTables oSymbolTables);

        /// <summary>Loads a grid variable from a study file (ZaldeVia).</summary>
        /// <param name="oStudyFile">The study file</param>
        void Load(CStudyFile oStudyFile);

        /// <summary>Saves a grid variable to a study file (ZaldeVia).</summary>
        /// <param name="oStudyFile">The study file</param>
        void Save(CStudyFile oStudyFile);

        /// <summary>Prints a grid variable to a print to file object.</summary>
        /// <param name="oFile">A reference to the instance of the print to file object</param>
        /// <param name="dictSettings">The settings</param>
        /// <param name="bForce">Force print</param>
        void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce);
    }
}
