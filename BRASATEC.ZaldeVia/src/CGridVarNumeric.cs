/*
 * Holds the settings of one numeric cell variable in a grid question and moves them between
 * several forms: a clipboard XML element, a line-based study file, .NET binary serialization, a
 * QST object, and upload/export symbols. Each setting has a multi-edit status. CombineForMultiEdit
 * builds a merged variable from two variables and marks settings that differ as UNDEFINED.
 * SaveFromMultiEdit later copies back only the settings whose status is CHANGED. Save writes
 * study-file version 4, and Load picks one of four readers from the stored version number, asking
 * the study file for permission before reading an older version. StudyVerify checks the expression
 * fields, and LoadUploadSymbols emits one symbol per sub variable, each with a deferred
 * export-symbol builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A numeric grid variable. Every value setting is paired with a status property, and the same
    /// setting list is repeated in GetElement, SetElement, Save, each reader, Clone, CopySettings,
    /// GetObjectData and both constructors. A new setting must be added to each of these, or it is
    /// silently lost by that path.
    /// </summary>
    [Serializable]
    public class CGridVarNumeric : DataClipboardModel<CGridVarNumeric>, IGridVariable, IExtenderItem, IClipboardXml
    {
        #region Implement IClipboardXml

        /// <summary>
        /// Study-file format number that Save writes first and Load matches against. Because the
        /// switch in Load uses this constant as a case label, raising it requires adding an
        /// explicit case for the old number; otherwise files saved with the old number fall to the
        /// default branch and throw.
        /// </summary>
        private const int CurrentVersion = 4;
        /// <summary>
        /// Version of the clipboard XML layout, kept separate from the study-file version.
        /// SetElement reads an element only when its version attribute equals this exact string;
        /// any other version leaves the object unchanged.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "1";
        /// <summary>
        /// Root element name for clipboard XML. SetElement compares the incoming element's name
        /// with it and ignores elements of any other kind.
        /// </summary>
        public const string ClipboardXmlElementName = "gridVarNumeric";
        public override string ElementName { get { return ClipboardXmlElementName; } }
        /// <summary>
        /// Writes every value setting as a child element. The multi-edit statuses are not included.
        /// LINQ to XML stores the booleans as "true"/"false" and the enums as their member names,
        /// which the boolean casts and Enum.Parse in SetElement read back.
        /// </summary>
        public override XElement GetElement()
        {
            return new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("allowDecimalValues", AllowDecimalValues),
                new XElement("requireResponse", RequireResponse),
                new XElement("cellTextAlign", CellTextAlign),
                new XElement("cellTextVAlign", CellTextVAlign),
                new XElement("inputLabelPos", InputLabelPos),
                new XElement("errorString", ErrorString),
                new XElement("inputLabel", InputLabel),
                new XElement("minValue", MinValue),
                new XElement("maxValue", MaxValue),
                new XElement("naValue", NAValue),
                new XElement("inputBoxWidth", InputBoxWidth));
        }

        /// <summary>
        /// Restores settings from an element produced by GetElement. If the root name or version
        /// attribute does not match, the method returns without changing anything.
        /// </summary>
        public override void SetElement(XElement xml)
        {
            if (xml.Name == ClipboardXmlElementName)
            {
                var version = xml.Attribute("version").Value;
                if (version == ClipboardXmlCurrentVersion)
                {
                    // Unlike the alignment entries below, these two booleans are read without a
                    // presence check.
                    AllowDecimalValues = (bool)xml.Element("allowDecimalValues");
                    RequireResponse = (bool)xml.Element("requireResponse");
                    // The three alignment entries are optional. When one is absent, the property
                    // keeps the value it already had.
                    var entry = xml.Element("cellTextAlign");
                    if (entry != null)
                    {
                        // Enum.Parse expects the member name that GetElement wrote. A name that is
                        // not a member of EAlign.Enum makes Enum.Parse throw ArgumentException.
                        CellTextAlign = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), entry.Value);
                    }
                    entry = xml.Element("cellTextVAlign");
                    if (entry != null)
                    {
                        CellTextVAlign = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), entry.Value);
                    }
                    entry = xml.Element("inputLabelPos");
                    if (entry != null)
                    {
                        InputLabelPos = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), entry.Value);
                    }
                    // The six text settings go through XElementHelper.Text with whatever
                    // xml.Element returns, including null for a missing child.
                    ErrorString = XElementHelper.Text(xml.Element("errorString"));
                    InputLabel = XElementHelper.Text(xml.Element("inputLabel"));
                    MinValue = XElementHelper.Text(xml.Element("minValue"));
                    MaxValue = XElementHelper.Text(xml.Element("maxValue"));
                    NAValue = XElementHelper.Text(xml.Element("naValue"));
                    InputBoxWidth = XElementHelper.Text(xml.Element("inputBoxWidth"));
                }
            }
        }

        #endregion

        // Using for designer convenience only
        public EMultiEditValueStatus.Enum AllowDecimalValuesMEVStatus { get; set; }
        /// <summary>
        /// Multi-edit statuses, one per setting. The constructor sets each to NORMAL.
        /// CombineForMultiEdit sets UNDEFINED where two variables disagree. SaveFromMultiEdit
        /// copies a value only when its status is CHANGED.
        /// </summary>
        public EMultiEditValueStatus.Enum CellTextAlignMEVStatus { get; set; }
        public EMultiEditValueStatus.Enum CellTextVAlignMEVStatus { get; set; }
        public EMultiEditValueStatus.Enum ErrorStringMEVStatus { get; set; }
        public EMultiEditValueStatus.Enum InputBoxWidthMEVStatus { get; set; }
        public EMultiEditValueStatus.Enum InputLabelMEVStatus { get; set; }
        public EMultiEditValueStatus.Enum InputLabelPosMEVStatus { get; set; }
        public EMultiEditValueStatus.Enum MaxValueMEVStatus { get; set; }
        public EMultiEditValueStatus.Enum MinValueMEVStatus { get; set; }
        public EMultiEditValueStatus.Enum NAValueMEVStatus { get; set; }
        public EMultiEditValueStatus.Enum RequireResponseMEVStatus { get; set; }
        /// <summary>
        /// Copied by CopySettings and serialized, but SaveFromMultiEdit in this class never reads
        /// it.
        /// </summary>
        public EMultiEditValueStatus.Enum VariableTypeMEVStatus { get; set; }

        /// <summary>
        /// Chooses "double" or "int" as the upload type, 15 export decimal places and the wider
        /// export widths, and adds the "decimal" flag to the QST object.
        /// </summary>
        public bool AllowDecimalValues { get; set; }

        public EAlign.Enum CellTextAlign { get; set; }
        /// <summary>
        /// The explicit IGridVariable members forward to the public properties. Interface callers
        /// and direct callers therefore read and write the same value.
        /// </summary>
        EAlign.Enum IGridVariable.CellTextAlign { get { return CellTextAlign; } set { CellTextAlign = value; } }
        EMultiEditValueStatus.Enum IGridVariable.CellTextAlignMEVStatus { get { return CellTextAlignMEVStatus; } set { CellTextAlignMEVStatus = value; } }
        public EAlign.Enum CellTextVAlign { get; set; }
        EAlign.Enum IGridVariable.CellTextVAlign { get { return CellTextVAlign; } set { CellTextVAlign = value; } }
        EMultiEditValueStatus.Enum IGridVariable.CellTextVAlignMEVStatus { get { return CellTextVAlignMEVStatus; } set { CellTextVAlignMEVStatus = value; } }

        public string ErrorString { get; set; }
        string IGridVariable.ErrorString { get { return ErrorString; } set { ErrorString = value; } }
        EMultiEditValueStatus.Enum IGridVariable.ErrorStringMEVStatus { get { return ErrorStringMEVStatus; } set { ErrorStringMEVStatus = value; } }

        /// <summary>
        /// Optional width text. When it is blank or whitespace, GetQstObject computes a width from
        /// the bounds, N/A value and decimal flag. Otherwise StudyVerify checks it as a numeric
        /// expression.
        /// </summary>
        public string InputBoxWidth { get; set; }

        public string InputLabel { get; set; }
        string IGridVariable.InputLabel { get { return InputLabel; } set { InputLabel = value; } }
        EMultiEditValueStatus.Enum IGridVariable.InputLabelMEVStatus { get { return InputLabelMEVStatus; } set { InputLabelMEVStatus = value; } }
        public EAlign.Enum InputLabelPos { get; set; }
        EAlign.Enum IGridVariable.InputLabelPos { get { return InputLabelPos; } set { InputLabelPos = value; } }
        EMultiEditValueStatus.Enum IGridVariable.InputLabelPosMEVStatus { get { return InputLabelPosMEVStatus; } set { InputLabelPosMEVStatus = value; } }

        /// <summary>
        /// The bounds are strings holding numeric expressions. They are verified by StudyVerify and
        /// passed through ScriptMethods.STEP for the QST object. The constructor defaults them to
        /// "0" and "100".
        /// </summary>
        public string MaxValue { get; set; }

        public string MinValue { get; set; }

        /// <summary>
        /// An empty string means no N/A value. StudyVerify and GetQstObject both skip the field in
        /// that case.
        /// </summary>
        public string NAValue { get; set; }

        public bool RequireResponse { get; set; }
        /// <summary>
        /// Read-only alias of RequireResponse. It has no setter and its own status.
        /// </summary>
        public bool Required { get { return RequireResponse; } }

        /// <summary>
        /// Fixed as NUMERIC. CombineForMultiEdit and SaveFromMultiEdit test this value on the other
        /// variable before casting it to CGridVarNumeric.
        /// </summary>
        public EGridVariableType.Enum VariableType { get { return EGridVariableType.Enum.NUMERIC; } }
        EMultiEditValueStatus.Enum IGridVariable.VariableTypeMEVStatus { get { return VariableTypeMEVStatus; } set { VariableTypeMEVStatus = value; } }

        /// <summary>
        /// Make a clone of this object.
        /// </summary>
        IGridVariable IGridVariable.Clone() { return Clone(); }

        /// <summary>
        /// Combine 2 grid variables for a multi edit operation.  It is assumed that the objects are properly casted
        /// before this function is called and any settings that are common to both property pages are coded here.
        /// </summary>
        /// <param name="oVariable">The first property page used for the muli edit operation.  The multi edit status
        /// should be set for the settings in common.  This function sets the multi edit status for all remaining settings.</param>
        public IGridVariable CombineForMultiEdit(IGridVariable oVariable)
        {
            IGridVariable oNewVariable;
            // The numeric-only settings are compared only when the other variable is also numeric.
            // Example: this MinValue is "0" and the other is "10". The merged object keeps its
            // constructor default "0" for MinValue but gets MinValueMEVStatus set to UNDEFINED.
            if (oVariable.VariableType == EGridVariableType.Enum.NUMERIC)
            {
                CGridVarNumeric oNumericVar = new CGridVarNumeric();
                // This cast depends on the NUMERIC check above.
                CGridVarNumeric oOtherVar = (CGridVarNumeric)oVariable;

                // Equal settings are copied. A differing setting keeps the new object's default
                // and is flagged UNDEFINED, so SaveFromMultiEdit ignores it unless its status is
                // later set to CHANGED.
                if (AllowDecimalValues == oOtherVar.AllowDecimalValues)
                {
                    oNumericVar.AllowDecimalValues = AllowDecimalValues;
                }
                else
                {
                    oNumericVar.AllowDecimalValuesMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                }

                // String == compares values exactly, so "0" and "0.0", or "100" and " 100", count
                // as different and become UNDEFINED.
                if (InputBoxWidth == oOtherVar.InputBoxWidth)
                {
                    oNumericVar.InputBoxWidth = InputBoxWidth;
                }
                else
                {
                    oNumericVar.InputBoxWidthMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                }

                if (MaxValue == oOtherVar.MaxValue)
                {
                    oNumericVar.MaxValue = MaxValue;
                }
                else
                {
                    oNumericVar.MaxValueMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                }

                if (MinValue == oOtherVar.MinValue)
                {
                    oNumericVar.MinValue = MinValue;
                }
                else
                {
                    oNumericVar.MinValueMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                }

                if (NAValue == oOtherVar.NAValue)
                {
                    oNumericVar.NAValue = NAValue;
                }
                else
                {
                    oNumericVar.NAValueMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                }

                if (RequireResponse == oOtherVar.RequireResponse)
                {
                    oNumericVar.RequireResponse = RequireResponse;
                }
                else
                {
                    oNumericVar.RequireResponseMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                }
                oNewVariable = oNumericVar;
            }
            else
            {
                // When the other variable is not numeric, the result is a new CGridVar. Only the
                // alignment, error text, label and label position settings below are merged into
                // it.
                oNewVariable = new CGridVar();
            }

            // These common settings are compared through IGridVariable, so they apply to either
            // result type.
            if (CellTextAlign == oVariable.CellTextAlign)
            {
                oNewVariable.CellTextAlign = CellTextAlign;
            }
            else
            {
                oNewVariable.CellTextAlignMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            }

            if (CellTextVAlign == oVariable.CellTextVAlign)
            {
                oNewVariable.CellTextVAlign = CellTextVAlign;
            }
            else
            {
                oNewVariable.CellTextVAlignMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            }

            if (ErrorString == oVariable.ErrorString)
            {
                oNewVariable.ErrorString = ErrorString;
            }
            else
            {
                oNewVariable.ErrorStringMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            }

            if (InputLabel == oVariable.InputLabel)
            {
                oNewVariable.InputLabel = InputLabel;
            }
            else
            {
                oNewVariable.InputLabelMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            }

            if (InputLabelPos == oVariable.InputLabelPos)
            {
                oNewVariable.InputLabelPos = InputLabelPos;
            }
            else
            {
                oNewVariable.InputLabelPosMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            }
            return oNewVariable;

        }

        /// <summary>
        /// Pick up the static settings from another CGridVarNumeric object.  Variable type, name, label and 
        /// extenders remain unchanged.
        /// </summary>
        void IGridVariable.CopySettings(IGridVariable oVariable) { CopySettings(oVariable); }

        /// <summary>
        /// Tasks that must be performed to prepare for a multi edit dialog be displayed
        /// </summary>
        public void PrepareForMultiEditDlg() { }

        /// <summary>
        /// Tasks that must be performed to prepare for a preview study to be created
        /// </summary>
        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            // Prepares this instance in place for a preview. It clears the error text, and it
            // replaces bounds or an N/A value that GlobalMethods.IsDouble rejects, so the preview
            // gets plain numbers.
            ErrorString = "";

            // Both bounds are reset together. With MinValue "5" and MaxValue set to non-numeric
            // text, the result is MinValue "0" and MaxValue "100", so the valid "5" is also lost.
            if (!GlobalMethods.IsDouble( MinValue, false) || !GlobalMethods.IsDouble( MaxValue, false))
            {
                MinValue = "0";
                MaxValue = "100";
            }
            if (!GlobalMethods.IsDouble(NAValue, false))
            {
                // Emptying the N/A value makes StudyVerify and GetQstObject treat it as absent.
                NAValue = "";
            }
        }

        /// <summary>
        /// Set the MEV status codes in the main class
        /// </summary>
        public void SaveFromMultiEdit(IGridVariable oVariable)
        {
            // Applies the edits from a multi-edit variable to this instance. Only settings whose
            // status on the edited variable is CHANGED are copied; NORMAL and UNDEFINED leave this
            // instance's value as it was.
            if (oVariable.CellTextAlignMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
            {
                CellTextAlign = oVariable.CellTextAlign;
            }

            if (oVariable.CellTextVAlignMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
            {
                CellTextVAlign = oVariable.CellTextVAlign;
            }

            if (oVariable.ErrorStringMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
            {
                ErrorString = oVariable.ErrorString;
            }

            if (oVariable.InputLabelMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
            {
                InputLabel = oVariable.InputLabel;
            }

            if (oVariable.InputLabelPosMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
            {
                InputLabelPos = oVariable.InputLabelPos;
            }

            // The numeric-only settings are applied only when the edited variable reports NUMERIC.
            // When the multi-edit result is a CGridVar, only the common settings above can change.
            if (oVariable.VariableType == EGridVariableType.Enum.NUMERIC)
            {
                CGridVarNumeric oNumericVar = (CGridVarNumeric)oVariable;

                if (oNumericVar.AllowDecimalValuesMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                {
                    AllowDecimalValues = oNumericVar.AllowDecimalValues;
                }

                if (oNumericVar.InputBoxWidthMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                {
                    InputBoxWidth = oNumericVar.InputBoxWidth;
                }

                if (oNumericVar.MaxValueMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                {
                    MaxValue = oNumericVar.MaxValue;
                }

                if (oNumericVar.MinValueMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                {
                    MinValue = oNumericVar.MinValue;
                }

                if (oNumericVar.NAValueMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                {
                    NAValue = oNumericVar.NAValue;
                }

                if (oNumericVar.RequireResponseMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                {
                    RequireResponse = oNumericVar.RequireResponse;
                }
            }
        }

        /// <summary>
        /// Verify that the grid variable is defined properly
        /// </summary>
        /// <param name="oStudy">The study object</param>
        /// <param name="oSymbolTables">The symbol tables</param>
        /// <param name="lPage">The page the grid is on</param>
        /// <param name="oResults">The verification result collection</param>
        /// <param name="enumVariableDir">The direction of variables on the grid (vertical or horizontal)</param>
        /// <param name="enumSubVarListType">The type of the lists on the sub variable direction (list or stack)</param>
        /// <param name="lNumSubVars">The number of variables on the sub variable direction</param>
        /// <param name="strErrorPrefix">The error string prefix.  Should indicate what variable and sub variable this is</param>
        /// <param name="strQuestName">The quest name stored on the script error.  This name is usually the name of the grid</param>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lPage, CVerifyResultCollection oResults,
                                EGridDirection.Enum enumVariableDir, EListType.Enum enumSubVarListType,
                                int lNumSubVars, string strErrorPrefix, string strQuestName)
        {
            // Each check adds any problem to oResults. The prefix names both the variable and the
            // field that failed.
            ScriptMethods.VerifyScriptInText(ErrorString, oSymbolTables, oResults, strErrorPrefix + "Error Text - ");
            ScriptMethods.VerifyScriptInText(InputLabel, oSymbolTables, oResults, strErrorPrefix + "Cell Input Labels - ");
            ScriptMethods.VerifyNumericExpression(MinValue, oSymbolTables, oResults, strErrorPrefix + "Minimum Value - ");
            ScriptMethods.VerifyNumericExpression(MaxValue, oSymbolTables, oResults, strErrorPrefix + "Maximum Value - ");
            // The N/A value is optional, so an empty string is not verified. Any other text must
            // pass as a numeric expression.
            if (NAValue != "")
            {
                ScriptMethods.VerifyNumericExpression(NAValue, oSymbolTables, oResults, strErrorPrefix + "N/A Value - ");
            }
            // Trimming makes a whitespace-only width count as blank, the same test that
            // GetQstObject uses before computing a width.
            if (InputBoxWidth.Trim() != "")
            {
                ScriptMethods.VerifyNumericExpression(InputBoxWidth, oSymbolTables, oResults, strErrorPrefix + "Input Box Width - ");
            }
        }

        /// <summary>
        /// Create a list of symbols for the grid variable.  For a numeric grid variable, all sub variables are each one variable.
        /// </summary>
        /// <param name="oSymbolTable">The list to create symbols into</param>
        /// <param name="oCallback">The progress reporting callback</param>
        /// <param name="enumType">The type of symbol (answer or process)</param>
        /// <param name="oOwner">The grid object that owns this grid variable</param>
        /// <param name="iVariableIdx">The 0 based index of this variable on the question return list.</param>
        /// <param name="oVarsPList">The variables predefined list</param>
        /// <param name="oSubVarsPList">The sub variables predefined list</param>
        /// <param name="lNumSubVars">The number of sub variables</param>
        /// <param name="strLoopSuffix">The loop suffix appended to the symbol's name upon request</param>
        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback,
                                      ESymbolUse.Enum enumType, CGridQuestion oOwner, int iVariableIdx,
                                      CPredefinedList oVarsPList, CPredefinedList oSubVarsPList, int lNumSubVars,
                                      string strLoopSuffix = "")
        {
            // A field type made from the GRID and NUMERIC type names joined by a space. Every
            // symbol's verifier from this variable carries this text.
            string strParentQstType = EQuestionType.EnumToString(EQuestionType.Enum.GRID) + " " +
                EQuestionType.EnumToString(EQuestionType.Enum.NUMERIC);

            // One upload symbol is added for each sub variable. Indexes passed to GetGridVarName
            // are 1-based: variable index 0 and sub index 2 are passed as 1 and 3. With
            // lNumSubVars zero or less, no symbols are added.
            for (int iSubIndex = 0; iSubIndex < lNumSubVars; iSubIndex++)
            {
                // The verifier receives the bound and N/A strings as they stand, without
                // evaluating them.
                var symbol = new CUploadSymbol
                {
                    SymbolUse = enumType,
                    Name = ScriptMethods.GetGridVarName(oOwner.VariableDir, oOwner.Name, iVariableIdx + 1, iSubIndex + 1) + strLoopSuffix,
                    UploadType = AllowDecimalValues ? "double" : "int",
                    IsGeneratable = true,
                    Verifier = new CNumericVerifier
                    {
                        FieldType = strParentQstType,
                        Decimal = AllowDecimalValues,
                        Max = MaxValue,
                        Min = MinValue,
                        NaValue = NAValue
                    },
                    Owner = oOwner
                };
                // Progress is reported once per symbol, after its name is built.
                oCallback.SendMessage("Loading upload symbol " + symbol.Name);
                // The export builder is deferred. Its inputs are stored in this array, and the
                // delegate unpacks them from oValues by position. The order here must match the
                // indexes read at the start of the lambda. The lambda still reads
                // AllowDecimalValues from this instance when it runs, so a change made after the
                // symbol is created affects the export.
                symbol.ToExportSymbolArgs = new object[] { symbol.Name, oVarsPList, oSubVarsPList, iVariableIdx, iSubIndex, oOwner, strLoopSuffix };
                symbol.ToExportSymbol = (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
                {
                    // 1. Unpack arguments
                    string m_strName = (string)oValues[0];
                    CPredefinedList oVarsPList2 = (CPredefinedList)oValues[1];
                    CPredefinedList oSubVarsPList2 = (CPredefinedList)oValues[2];
                    int iVariableIdx2 = (int)oValues[3];
                    int iSubIndex2 = (int)oValues[4];
                    CGridQuestion oOwner2 = (CGridQuestion)oValues[5];
                    string strLoopSuffix2 = (string)oValues[6];

                    // 1.2 create output variable
                    CExportSymbol oExportSymbol = new CExportSymbol();

                    int lRow;
                    int lCol;
                    // GetRecodeValues returns the row and column numbers used in the export name.
                    // Example: owner "Q5", row 2, column 3 and an empty loop suffix give the name
                    // "Q5_r2_c3".
                    oOwner2.GetRecodeValues(oRecodeMap, iVariableIdx2, iSubIndex2, oVarsPList2, oSubVarsPList2, out lRow,
                                            out lCol);

                    // 2.1 recode loopsuffix if present
                    if (oRecodeMap != null)
                        strLoopSuffix2 = oRecodeMap.RecodeLoopSuffix(oOwner2.Name, strLoopSuffix2);

                    // 3.2 set name
                    oExportSymbol.Name = oOwner2.Name + "_r" + lRow + "_c" + lCol + strLoopSuffix2;
                    // The export is always numeric. Only decimal variables get 15 decimal places.
                    oExportSymbol.ExportType = EExportType.Enum.NUMERIC;
                    if (AllowDecimalValues)
                    {
                        oExportSymbol.NumDecimalPlaces = 15;
                    }
                    // Fixed-width jobs use width 25 for decimal values and 9 for integers. Other
                    // jobs set width 16 for decimal values only, and integers get no width here.
                    if (oJob.FixedWidths)
                    {
                        if (AllowDecimalValues)
                        {
                            oExportSymbol.Width = 25;
                        }
                        else
                        {
                            oExportSymbol.Width = 9;
                        }
                    }
                    else
                    {
                        if (AllowDecimalValues)
                        {
                            oExportSymbol.Width = 16;
                        }
                    }
                    // The label passed to GetVariableLabel joins the variable and sub variable
                    // labels from the predefined lists, each followed by a space. Both indexes
                    // must be valid positions in their lists.
                    oExportSymbol.VariableLabel = oOwner2.GetVariableLabel(oJob, oVarsPList2[iVariableIdx2].Label + " " + oSubVarsPList2[iSubIndex2].Label + " ");
                    // Tags the export symbol with the upload symbol's name built above.
                    oExportSymbol.DataTags.Add(m_strName);

                    // Each upload symbol yields exactly one export symbol.
                    return (new CExportSymbol[] { oExportSymbol }).ToList();
                };
                oSymbolTable.Add(symbol);
            }
        }

        /// <summary>
        /// Get the object that should be written to the QST file.
        /// </summary>
        public IQstItem GetQstObject(string strQuestionName, CSymbolTables oSymbolTables)
        {
            // Builds a "NumericVar" QST item. The name, min, max and width entries are always
            // present. The required, na, decimal and errtxt entries appear only when their setting
            // is set or non-empty.
            var factory = new CQstItemFactory();
            var oObj = new CQstObject() {QstType = "NumericVar"};
            oObj.AddItem("name", factory.GetNewString(strQuestionName));
            if (RequireResponse)
            {
                // "required" is written as the long 1 only when true. A false value is expressed
                // by leaving the key out.
                oObj.AddItem("required", factory.GetNewLong(1));
            }
            // The bound expressions are converted with ScriptMethods.STEP against the symbol
            // tables, not written raw.
            oObj.AddItem("min", factory.GetNewString(ScriptMethods.STEP(MinValue, oSymbolTables)));
            oObj.AddItem("max", factory.GetNewString(ScriptMethods.STEP(MaxValue, oSymbolTables)));
            if (NAValue != "")
            {
                oObj.AddItem("na", factory.GetNewString(ScriptMethods.STEP(NAValue, oSymbolTables)));
            }
            string strWidth;
            // With a blank width, a default comes from
            // CNumericQuestion.ComputeNumericInputBoxWidth. That value is also passed through STEP
            // like a user-entered width.
            if (InputBoxWidth.Trim() == "")
            {
                strWidth = CNumericQuestion.ComputeNumericInputBoxWidth(this.MinValue, this.MaxValue, this.NAValue,
                    this.AllowDecimalValues).ToString();
            }
            else
            {
                strWidth = InputBoxWidth;
            }
            oObj.AddItem("width", factory.GetNewString(ScriptMethods.STEP(strWidth, oSymbolTables)));
            if (AllowDecimalValues)
            {
                oObj.AddItem("decimal", factory.GetNewLong(1));
            }
            if (ErrorString != "")
            {
                // The error text goes through ESTEP rather than STEP.
                oObj.AddItem("errtxt", factory.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));
            }
            return oObj;
        }

        /// <summary>
        /// Used by CGridQuestion.Load to load the study file
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            // The first line is always the format number written by Save. The rest of the block
            // depends on it.
            int iVersion = oStudyFile.Stream.ReadLineInt32();

            Action<CStudyFile> fVersion;
            var needsConversion = true;
            switch (iVersion)
            {
                // Only the current version skips the conversion prompt.
                case CurrentVersion:
                    fVersion = ReadStudyFileCurrentVersion;
                    needsConversion = false;
                    break;
                case 3:
                    fVersion = ReadStudyFileVersion3;
                    break;
                case 2:
                    fVersion = ReadStudyFileVersion2;
                    break;
                case 1:
                    fVersion = ReadStudyFileVersion1;
                    break;
                default:
                    // An unknown version stops the load with the stream's current line number in
                    // the message.
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // For an older version, the study file is asked whether to convert. A false answer
            // cancels the load before any setting is read, leaving the object unchanged.
            if (needsConversion && !oStudyFile.ShouldConvert())
            {
                // Allow the user to cancel the load.
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            // The chosen reader consumes the remaining lines of this variable's block.
            fVersion(oStudyFile);
        }

        /// <summary>
        /// Used by CGridQuestion.Save to save the study file
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            // The write order here must match ReadStudyFileCurrentVersion exactly. Enums are
            // written as integers. ErrorString is a single line, while the other texts are text
            // blocks, which the readers read back with ReadTextBlock.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(AllowDecimalValues);
            oStudyFile.Stream.WriteLine(RequireResponse);
            oStudyFile.Stream.WriteLine((int)CellTextAlign);
            oStudyFile.Stream.WriteLine((int)CellTextVAlign);
            oStudyFile.Stream.WriteLine((int)InputLabelPos);
            oStudyFile.Stream.WriteLine(ErrorString);
            oStudyFile.Stream.WriteTextBlock(InputLabel);
            oStudyFile.Stream.WriteTextBlock(MaxValue);
            oStudyFile.Stream.WriteTextBlock(MinValue);
            oStudyFile.Stream.WriteTextBlock(NAValue);
            oStudyFile.Stream.WriteTextBlock(InputBoxWidth);
        }

        //=============================================================================================================
        //=============================================================================================================
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // Reads the fields in the order Save writes them. The enum values are cast back from
            // integers without range checks.
            AllowDecimalValues = oStudyFile.Stream.ReadLineBoolean();
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            CellTextAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            CellTextVAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            InputLabelPos = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            ErrorString = oStudyFile.Stream.ReadLine();
            InputLabel = oStudyFile.Stream.ReadTextBlock();
            MaxValue = oStudyFile.Stream.ReadTextBlock();
            MinValue = oStudyFile.Stream.ReadTextBlock();
            NAValue = oStudyFile.Stream.ReadTextBlock();
            InputBoxWidth = oStudyFile.Stream.ReadTextBlock();
        }
        //=============================================================================================================
        //=============================================================================================================
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // Version 1 discards both cell alignments and one extra integer after InputLabelPos.
            // It reads the bounds as single lines rather than text blocks. NAValue and
            // InputBoxWidth are not in this layout, so they keep their current values.
            AllowDecimalValues = oStudyFile.Stream.ReadLineBoolean();
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            InputLabelPos = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            ErrorString = oStudyFile.Stream.ReadLine();
            InputLabel = oStudyFile.Stream.ReadTextBlock();
            MaxValue = oStudyFile.Stream.ReadLine();
            MinValue = oStudyFile.Stream.ReadLine();
        }
        //=============================================================================================================
        //=============================================================================================================
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            // Version 2 is like version 1 without the extra integer. The bounds are text blocks
            // and InputBoxWidth is present, but NAValue is still absent and keeps its current
            // value.
            AllowDecimalValues = oStudyFile.Stream.ReadLineBoolean();
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            InputLabelPos = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            ErrorString = oStudyFile.Stream.ReadLine();
            InputLabel = oStudyFile.Stream.ReadTextBlock();
            MaxValue = oStudyFile.Stream.ReadTextBlock();
            MinValue = oStudyFile.Stream.ReadTextBlock();
            InputBoxWidth = oStudyFile.Stream.ReadTextBlock();
        }
        //=============================================================================================================
        //=============================================================================================================
        private void ReadStudyFileVersion3(CStudyFile oStudyFile)
        {
            // Version 3 keeps both alignments. It differs from the current layout only by lacking
            // NAValue, which keeps its current value.
            AllowDecimalValues = oStudyFile.Stream.ReadLineBoolean();
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            CellTextAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            CellTextVAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            InputLabelPos = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            ErrorString = oStudyFile.Stream.ReadLine();
            InputLabel = oStudyFile.Stream.ReadTextBlock();
            MaxValue = oStudyFile.Stream.ReadTextBlock();
            MinValue = oStudyFile.Stream.ReadTextBlock();
            InputBoxWidth = oStudyFile.Stream.ReadTextBlock();
        }
        //=============================================================================================================
        //=============================================================================================================
        public void PrintToFile(IPrintToFile oFile, System.Collections.Hashtable dictSettings, bool bForce)
        {
            // The type line is always printed. Everything else needs the question-details key in
            // dictSettings.
            oFile.Label2("Type");
            oFile.WriteLine("Numeric");

            if(dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS))
            {
                oFile.Label2("Required");
                oFile.WriteLine(((RequireResponse) ? ("YES") : ("NO")));

                // Error text needs its own key as well and is skipped when empty.
                if(dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT) &&
                    ErrorString != "")
                {
                    oFile.Label2("Error Text");
                    oFile.WriteLine(ErrorString);
                }

                oFile.Label2("Min Value");
                // The expression is written with BRASATECScript, then followed by an empty
                // WriteLine. The N/A value is printed this way even when empty.
                oFile.BRASATECScript(MinValue);
                oFile.WriteLine("");

                oFile.Label2("Max Value");
                oFile.BRASATECScript(MaxValue);
                oFile.WriteLine("");

                oFile.Label2("N/A Value");
                oFile.BRASATECScript(NAValue);
                oFile.WriteLine("");

                if(InputLabel != "")
                {
                    oFile.Label2("Cell Input Labels");
                    oFile.WriteLine(InputLabel);
                }
            }
        }

        //=============================================================================================================
        //=============================================================================================================
        public override CGridVarNumeric Clone()
        {
            // The copy gets every value setting, but not the multi-edit statuses. The initializer
            // runs after the parameterless constructor, so the clone's statuses are all NORMAL.
            return new CGridVarNumeric
            {
                AllowDecimalValues = AllowDecimalValues,
                CellTextAlign = CellTextAlign,
                CellTextVAlign = CellTextVAlign,
                ErrorString = ErrorString,
                InputBoxWidth = InputBoxWidth,
                InputLabel = InputLabel,
                InputLabelPos = InputLabelPos,
                MaxValue = MaxValue,
                MinValue = MinValue,
                NAValue = NAValue,
                RequireResponse = RequireResponse
            };
        }

        /// <summary>
        /// Pick up the static settings from another CGridVarNumeric object.  Variable type, name, label and 
        /// extenders remain unchanged.
        /// </summary>
        /// <param name="oGridVar"></param>
        public void CopySettings(IGridVariable oGridVar)
        {
            // Common settings and their statuses are copied from any IGridVariable.
            // VariableTypeMEVStatus is copied too, although VariableType itself is fixed.
            CellTextAlign = oGridVar.CellTextAlign;
            CellTextAlignMEVStatus = oGridVar.CellTextAlignMEVStatus;
            CellTextVAlign = oGridVar.CellTextVAlign;
            CellTextVAlignMEVStatus = oGridVar.CellTextVAlignMEVStatus;
            ErrorString = oGridVar.ErrorString;
            ErrorStringMEVStatus = oGridVar.ErrorStringMEVStatus;
            InputLabel = oGridVar.InputLabel;
            InputLabelMEVStatus = oGridVar.InputLabelMEVStatus;
            InputLabelPos = oGridVar.InputLabelPos;
            InputLabelPosMEVStatus = oGridVar.InputLabelPosMEVStatus;
            VariableTypeMEVStatus = oGridVar.VariableTypeMEVStatus;

            // The numeric-only settings are copied only when the simple type names match. A source
            // of any other class, including a subclass of this one, contributes only the common
            // settings above.
            if (oGridVar.GetType().Name == this.GetType().Name)
            {
            	var oCopyFrom = (CGridVarNumeric)oGridVar;
                AllowDecimalValues = oCopyFrom.AllowDecimalValues;
                AllowDecimalValuesMEVStatus = oCopyFrom.AllowDecimalValuesMEVStatus;
                InputBoxWidth = oCopyFrom.InputBoxWidth;
                InputBoxWidthMEVStatus = oCopyFrom.InputBoxWidthMEVStatus;
                MaxValue = oCopyFrom.MaxValue;
                MaxValueMEVStatus = oCopyFrom.MaxValueMEVStatus;
                MinValue = oCopyFrom.MinValue;
                MinValueMEVStatus = oCopyFrom.MinValueMEVStatus;
                NAValue = oCopyFrom.NAValue;
                NAValueMEVStatus = oCopyFrom.NAValueMEVStatus;
                RequireResponse = oCopyFrom.RequireResponse;
                RequireResponseMEVStatus = oCopyFrom.RequireResponseMEVStatus;
            }
        }

        //=============================================================================================================
        //=============================================================================================================
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Unlike the XML and study-file formats, this form includes the multi-edit statuses.
            // Every key name here must match one read by the serialization constructor.
            info.AddValue("AllowDecimalValuesMEVStatus", AllowDecimalValuesMEVStatus);
            info.AddValue("CellTextAlignMEVStatus", CellTextAlignMEVStatus);
            info.AddValue("CellTextVAlignMEVStatus", CellTextVAlignMEVStatus);
            info.AddValue("ErrorStringMEVStatus", ErrorStringMEVStatus);
            info.AddValue("InputBoxWidthMEVStatus", InputBoxWidthMEVStatus);
            info.AddValue("InputLabelMEVStatus", InputLabelMEVStatus);
            info.AddValue("InputLabelPosMEVStatus", InputLabelPosMEVStatus);
            info.AddValue("MaxValueMEVStatus", MaxValueMEVStatus);
            info.AddValue("MinValueMEVStatus", MinValueMEVStatus);
            info.AddValue("NAValueMEVStatus", NAValueMEVStatus);
            info.AddValue("RequireResponseMEVStatus", RequireResponseMEVStatus);
            info.AddValue("VariableTypeMEVStatus", VariableTypeMEVStatus);

            info.AddValue("AllowDecimalValues", AllowDecimalValues);
            info.AddValue("RequireResponse", RequireResponse);
            info.AddValue("CellTextAlign", CellTextAlign);
            info.AddValue("CellTextVAlign", CellTextVAlign);
            info.AddValue("InputLabelPos", InputLabelPos);
            info.AddValue("ErrorString", ErrorString);
            info.AddValue("InputBoxWidth", InputBoxWidth);
            info.AddValue("InputLabel", InputLabel);
            info.AddValue("MaxValue", MaxValue);
            info.AddValue("MinValue", MinValue);
            info.AddValue("NAValue", NAValue);
        }

        //=============================================================================================================
        /// <summary>
        /// Initializes an instance of CGridVarNumeric
        /// </summary>
        public CGridVarNumeric()
        {
            // A new variable starts with every status NORMAL, and with a required integer answer
            // between "0" and "100". It has no N/A value, no error text, no label and a blank
            // width, so the width is computed later. Its label position is LEFT and both cell
            // alignments are DEFAULT.
            AllowDecimalValuesMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            CellTextAlignMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            CellTextVAlignMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            ErrorStringMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            InputBoxWidthMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            InputLabelMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            InputLabelPosMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            MaxValueMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            MinValueMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            NAValueMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            RequireResponseMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            VariableTypeMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            
            AllowDecimalValues = false;
            RequireResponse = true;
            CellTextAlign = EAlign.Enum.DEFAULT;
            CellTextVAlign = EAlign.Enum.DEFAULT;
            InputLabelPos = EAlign.Enum.LEFT;
            ErrorString = "";
            InputBoxWidth = "";
            InputLabel = "";
            MaxValue = "100";
            MinValue = "0";
            NAValue = "";
        }


        //=============================================================================================================
        /// <summary>
        /// Initializes an instance of CGridVarNumeric
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The context.</param>
        public CGridVarNumeric(SerializationInfo info, StreamingContext context)
        {
            // Reads back every key written by GetObjectData. A stream missing any of these keys
            // makes SerializationInfo throw SerializationException.
            AllowDecimalValuesMEVStatus
                = (EMultiEditValueStatus.Enum)info.GetValue("AllowDecimalValuesMEVStatus", typeof(EMultiEditValueStatus.Enum));
            CellTextAlignMEVStatus
                = (EMultiEditValueStatus.Enum)info.GetValue("CellTextAlignMEVStatus", typeof(EMultiEditValueStatus.Enum));
            CellTextVAlignMEVStatus
                = (EMultiEditValueStatus.Enum)info.GetValue("CellTextVAlignMEVStatus", typeof(EMultiEditValueStatus.Enum));
            ErrorStringMEVStatus
                = (EMultiEditValueStatus.Enum)info.GetValue("ErrorStringMEVStatus", typeof(EMultiEditValueStatus.Enum));
            InputBoxWidthMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("InputBoxWidthMEVStatus", typeof(EMultiEditValueStatus.Enum));
            InputLabelMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("InputLabelMEVStatus", typeof(EMultiEditValueStatus.Enum));
            InputLabelPosMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("InputLabelPosMEVStatus", typeof(EMultiEditValueStatus.Enum));
            MaxValueMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("MaxValueMEVStatus", typeof(EMultiEditValueStatus.Enum));
            MinValueMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("MinValueMEVStatus", typeof(EMultiEditValueStatus.Enum));
            NAValueMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("NAValueMEVStatus", typeof(EMultiEditValueStatus.Enum));
            RequireResponseMEVStatus
                = (EMultiEditValueStatus.Enum)info.GetValue("RequireResponseMEVStatus", typeof(EMultiEditValueStatus.Enum));
            VariableTypeMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("VariableTypeMEVStatus", typeof(EMultiEditValueStatus.Enum));

            AllowDecimalValues = info.GetBoolean("AllowDecimalValues");
            RequireResponse = info.GetBoolean("RequireResponse");
            CellTextAlign = (EAlign.Enum)info.GetValue("CellTextAlign", typeof(EAlign.Enum));
            CellTextVAlign = (EAlign.Enum)info.GetValue("CellTextVAlign", typeof(EAlign.Enum));
            InputLabelPos = (EAlign.Enum)info.GetValue("InputLabelPos", typeof(EAlign.Enum));
            ErrorString = info.GetString("ErrorString");
            InputBoxWidth = info.GetString("InputBoxWidth");
            InputLabel = info.GetString("InputLabel");
            MaxValue = info.GetString("MaxValue");
            MinValue = info.GetString("MinValue");
            NAValue = info.GetString("NAValue");
        }
    }
}
