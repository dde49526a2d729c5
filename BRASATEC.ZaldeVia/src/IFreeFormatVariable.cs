using System;
using System.Collections.Generic;
using System.Collections;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Represents a variable on a free format question.
    /// </summary>
    public interface IFreeFormatVariable : IClipboardXml
    {
        /// <summary>Gets or sets the free format question.</summary>
        CFreeFormatQuestion FreeFormatQuestion { get; set; }

        /// <summary>Gets or sets the name of the variable.</summary>
        string Name { get; set; }

        /// <summary>Gets the type of variable.</summary>
        EFreeFormatVariableType.Enum VariableType { get; }

        /// <summary>Adds symbols required by the variable to the supplied list.</summary>
        /// <param name="oListMgr">A list manager interface</param>
        /// <param name="lstNames">The list manager</param>
        void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames);

        /// <summary>Adds symbols required to the symbol tables for verification.</summary>
        /// <param name="oTableBuilder">The symbol table builder</param>
        void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder);

        /// <summary>Creates an exact copy of the variable.</summary>
        /// <returns>THe created clone</returns>
        IFreeFormatVariable Clone();

        /// <summary>Prepares the study to preview a page.</summary>
        /// <param name="oOrigStudy">The original study</param>
        /// <param name="oPreviewStudy">The preview study</param>
        /// <remarks>OrigStudy SHOULD NOT be changed by this function!</remarks>
        void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy);

        /// <summary>Prepares the study to previe page.</summary>
        /// <param name="oOrigStudy">The original study</param>
        /// <param name="oTestStudy">The test study</param>
        /// <remarks>OrigStudy SHOULD NOT be changed by this function.</remarks>
        void PrepareTestStudy(CStudy oOrigStudy, CStudy oPreviewStudy);

        /// <summary>Gets a free format variable for questionnaire preview.</summary>
        /// <param name="oSymbolTables">The symbol tables that contain</param>
        /// symbols referenced by the free format variable
        IQstItem GetQstObject(CSymbolTables oSymbolTables);

        /// <summary>Adds variable symbols to a symbol table.</summary>
        /// <param name="oSymbolTable">The symbol table</param>
        /// <param name="oCallback">A callback for dwpr properties</param>
        /// <param name="enumType">A value of the ESymbolUse enumerator indicating how the symbols are used</param>
        /// <param name="strLoopSuffix">Suffix to use for handling loops</param>
        void LoadUploadSymbols(System.Collections.Generic.IList<CUploadSymbol> oSymbolTable, IReportProgress
            oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "");

        /// <summary>Loads a free format variable from a study file (ZaldeVia).</summary>
        /// <param name="oStudyFile">The study file</param>
        void Load(CStudyFile oStudyFile);

        /// <summary>Saves a free format variable to a study file (ZaldeVia).</summary>
        /// <param name="oStudyFile">The study file</param>
        void Save(CStudyFile oStudyFile);

        /// <summary>Prints a free format variable to a print to file object.</summary>
        /// <param name="oFile">A reference to the instance of the print to file object</param>
        /// <param name="dictSettings">The settings</param>
        /// <param name="bForce">Force print</param>
        void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce);

        /// <summary>Verifies a free format variable.</summary>
        /// <param name="oStudy">The study</param>
        /// <param name="oSymbolTables">The symbol tables</param>
        /// <param name="oResults">A set of results to add to</param>
        void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults);
    }
}
