using System;
using System.Collections.Generic;
using System.Collections;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Provides functionality that every CQuestion object needs to have.
    /// </summary>
    public interface IQuestion : IClipboardXml
    {
        /// <summary>
        /// Gets the size, in bytes, of what a question writes to disk
        /// in the old persistance mechanism.
        /// </summary>
        int CiWSize { get; }

        /// <summary>Determines whether a question is allowed to be copied to the clipboard.</summary>
        bool IsClipboardable { get; }

        /// <summary>Gets or sets the question name.</summary>
        string Name { get; set; }

        /// <summary>Gets the question type.</summary>
        EQuestionType.Enum QuestionType { get; }

        /// <summary>Gets or sets the question skip array.</summary>
        CSkipArray Skips { get; set; }

        /// <summary>Gets or sets the question offset.</summary>
        int QstOffset { get; set; }

        /// <summary>Adds the symbol names that the derived object needs.</summary>
        /// <param name="oListMgr">A reference to the notification object</param>
        /// <param name="lstNames">The desitination</param>
        void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames);

        /// <summary>Adds variable symbols to the list of symbol tables.</summary>
        /// <param name="oTableBuilder">The symbol table builder</param>
        void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder);

        /// <summary>Creates an exact copy of the question.</summary>
        /// <returns>The created clone</returns>
        IQuestion Clone();

        /// <summary>
        /// Indicates whether a message should invalidate the design.
        /// </summary>
        /// <param name="enumMsg">The type of the message</param>
        /// <param name="varArgs">The arguement list</param>
        /// <returns>True/False</returns>
        bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs);

        /// <summary>
        /// Gets any other names that the question needs.
        /// </summary>
        /// <param name="oManagedNames">List manager's managed names</param>
        /// <param name="oNameTypes">
        /// This int array is populated with constant EIlType.Enum values,
        /// based on whether the corresponding names from the managed names
        /// return by CNameManager are part of our question.</param>
        void GetAdditionalNames(List<string> oManagedNames, CLongArray oNameTypes);

        /// <summary>Gets used lists from all description fields.</summary>
        /// <returns>A collection of list symbols</returns>
        List<string> GetUsedLists();

        /// <summary>
        /// Handles action message (EEventMessage)
        /// </summary>
        /// <param name="enumMsg">The type of the message.</param>
        /// <param name="varArgs">The arguement list.</param>
        void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs);

        /// <summary>Prepares the study to preview a page.</summary>
        /// <param name="oOrigStudy">The  original study</param>
        /// <param name="oPreviewStudy">THe preview study</param>
        /// <remarks>OrigStudy should NOT be changed by this function.</remarks>
        void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy);

        /// <summary>Prepares the study to test a study.</summary>
        /// <param name="oOrigStudy">The original study</param>
        /// <param name="oTestStudy">The test study</param>
        /// <remarks>OrigStudy should NOT be changed by this function.</remarks>
        void PrepareTestStudy(CStudy oOrigStudy, CStudy oPreviewStudy);

        /// <summary>Renames additional names from the dictionary parameter.</summary>
        /// <param name="oNames">A hashtable whose key is the prior question name and whose
        /// value is the new name</param>
        void RenameAdditionalNames(Hashtable oNames);

        /// <summary>
        /// Indicates whether this question has an object for question view.
        /// </summary>
        bool HasQstObject { get; }

        /// <summary>
        /// Gets a question object for the question view.
        /// </summary>
        /// <param name="oSymbolTables">The symbol table</param>
        /// <returns>A derived object used in the question view</returns>
        IQstItem GetQstObject(CSymbolTables oSymbolTables);

        /// <summary>
        /// Gets a question object for the question view for the page list section.
        /// </summary>
        /// <param name="oSymbolTables">The symbol table</param>
        /// <returns>A derived object used in the question view.</returns>
        IQstItem GetQstObjectForPageListSection(CSymbolTables oSymbolTables);

        /// <summary>Adds question symbols to the symbol table.</summary>
        /// <param name="oSymbolTable">The symbol table</param>
        /// <param name="oCallback">A reference to a callback object</param>
        /// <param name="enumType">A value of the ESymbolUse enumerator indicating how the symbols are used</param>
        /// <param name="strLoopSuffix">Suffix to use for handling loops</param>
        void LoadUploadSymbols(System.Collections.Generic.IList<CUploadSymbol> oSymbolTable, IReportProgress
            oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "");

        /// <summary>Loads a question from a study file (ZaldeVia).</summary>
        /// <param name="oStudyFile">The study file</param>
        void Load(CStudyFile oStudyFile);

        /// <summary>Saves a question to a study file (ZaldeVia).</summary>
        /// <param name="oStudyFile">The study file</param>
        void Save(CStudyFile oStudyFile);

        /// <summary>Verifies a question.</summary>
        /// <param name="oStudy">The study</param>
        /// <param name="oSymbolTables">The symbol tables</param>
        /// <param name="lQuestionIdx">The index of the question</param>
        /// <param name="lPage">The index of the page</param>
        /// <param name="oResults">The results to add to</param>
        void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lQuestionIdx, int lPage, CVerifyResultCollection oResults);
    }
}
