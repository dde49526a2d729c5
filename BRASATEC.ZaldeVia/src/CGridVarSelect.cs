/*
 * Holds the settings of one select-type grid variable (radio button, check box or combo box) and
 * turns them into each form the program needs: clipboard XML, the line-based study file, binary
 * serialization, verification results, the runtime question object, printed reports and
 * upload/export symbols. Multi-edit runs in three steps: PrepareForMultiEditDlg refreshes
 * ComboListType, CombineForMultiEdit merges two variables and marks differing settings UNDEFINED,
 * and SaveFromMultiEdit writes back only settings whose status is CHANGED. The upload loaders
 * register delegates that read their inputs back from ToExportSymbolArgs by position when an
 * export later runs. Several methods resolve lists through the global CListManager listener rather
 * than a study passed in.
 */
#region using statements

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using BRASATEC.ZaldeVia.Data;

using BRASATEC.Data;

using BRASATEC.Forms;

#endregion

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Select-type grid variable settings. Each public setting has a matching MEVStatus property
    /// that only the multi-edit methods change; the constructor sets every status to NORMAL. Binary
    /// serialization goes through GetObjectData and the SerializationInfo constructor at the end of
    /// the class, which must use the same key names.
    /// </summary>
    [Serializable]
    public class CGridVarSelect : DataClipboardModel<CGridVarSelect>, IGridVariable, IExtenderItem, IClipboardXml
    {
        /// <summary>
        /// Version number that Save writes as the first line. Load reads a file holding this value
        /// with no conversion and sends versions 1 and 2 to the older readers.
        /// </summary>
        private const int CurrentVersion = 3;

        /// <summary>
        /// Value of the version attribute in clipboard XML. SetElement ignores any element whose
        /// attribute differs, so changing this without also reading the old value makes older
        /// clipboard data load as a no-op.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "1";

        /// <summary>
        /// Root element name for clipboard XML. GetElement writes it, ElementName returns it and
        /// SetElement checks it before reading any field.
        /// </summary>
        public const string ClipboardXmlElementName = "gridVarSelect";

        /// <summary>
        /// Returns the same constant that GetElement writes and SetElement checks, so the three
        /// stay in agreement.
        /// </summary>
        public override string ElementName
        {
            get
            {
                return ClipboardXmlElementName;
            }
        }

        /// <summary>
        /// Writes one child element per setting. Booleans become XML boolean text and the enum
        /// settings become their member names through ToString, which is what the explicit bool
        /// casts and Enum.Parse in SetElement read back. MEV statuses and ComboListType are not
        /// part of the clipboard form.
        /// </summary>
        public override XElement GetElement()
        {
            return new XElement(
                ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("randomizeComboOpts", RandomizeComboOpts),
                new XElement("requireResponse", RequireResponse),
                new XElement("cellTextAlign", CellTextAlign),
                new XElement("cellTextVAlign", CellTextVAlign),
                new XElement("checkVerType", CheckVerType),
                new XElement("inputLabelPos", InputLabelPos),
                new XElement("selectType", SelectType),
                new XElement("maxChecks", MaxChecks),
                new XElement("minChecks", MinChecks),
                new XElement("comboDefaultText", ComboDefaultText),
                new XElement("comboList", ComboList),
                new XElement("errorString", ErrorString),
                new XElement("inputLabel", InputLabel)
                );
        }

        /// <summary>
        /// Reads the element only when both its name and its version attribute match; any other
        /// element leaves this object unchanged. The two booleans are required, because the
        /// explicit bool conversion of a missing element throws. Each enum element is optional, and
        /// a missing one keeps the current value. Enum.Parse throws on text that names no member.
        /// </summary>
        public override void SetElement(XElement xml)
        {
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                RandomizeComboOpts = (bool)xml.Element("randomizeComboOpts");
                RequireResponse = (bool)xml.Element("requireResponse");
                XElement oElem = xml.Element("cellTextAlign");
                if (oElem != null)
                {
                    this.CellTextAlign = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), oElem.Value);
                }
                oElem = xml.Element("cellTextVAlign");
                if (oElem != null)
                {
                    this.CellTextVAlign = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), oElem.Value);
                }
                oElem = xml.Element("checkVerType");
                if (oElem != null)
                {
                    this.CheckVerType = (ECheckVerificationType.Enum)Enum.Parse(typeof(ECheckVerificationType.Enum), oElem.Value);
                }
                oElem = xml.Element("inputLabelPos");
                if (oElem != null)
                {
                    this.InputLabelPos = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), oElem.Value);
                }
                oElem = xml.Element("selectType");
                if (oElem != null)
                {
                    this.SelectType = (ESelectQuestionType.Enum)Enum.Parse(typeof(ESelectQuestionType.Enum), oElem.Value);
                }
                // The string settings are passed to XElementHelper.Text with whatever xml.Element
                // returns, including null for a missing element.
                MaxChecks = XElementHelper.Text(xml.Element("maxChecks"));
                MinChecks = XElementHelper.Text(xml.Element("minChecks"));
                ComboDefaultText = XElementHelper.Text(xml.Element("comboDefaultText"));
                ComboList = XElementHelper.Text(xml.Element("comboList"));
                ErrorString = XElementHelper.Text(xml.Element("errorString"));
                InputLabel = XElementHelper.Text(xml.Element("inputLabel"));
            }
        }

        /// <summary>
        /// Whether combo options are randomized. StudyVerify, GetQstObject and PrintToFile read it,
        /// and the radio and check paths ignore it.
        /// </summary>
        public bool RandomizeComboOpts { get; set; }

        /// <summary>
        /// Required flag for radio and combo variables. For check boxes the Required property uses
        /// CheckVerType instead, and GetQstObject emits no required item for CHECK.
        /// </summary>
        public bool RequireResponse { get; set; }

        /// <summary>
        /// The IGridVariable members from here on are explicit implementations that forward to the
        /// public properties of the same name. A read or write through the interface therefore
        /// touches the same value as one through this class.
        /// </summary>
        EAlign.Enum IGridVariable.CellTextAlign
        {
            get
            {
                return this.CellTextAlign;
            }
            set
            {
                this.CellTextAlign = value;
            }
        }

        EMultiEditValueStatus.Enum IGridVariable.CellTextAlignMEVStatus
        {
            get
            {
                return this.CellTextAlignMEVStatus;
            }
            set
            {
                this.CellTextAlignMEVStatus = value;
            }
        }

        EAlign.Enum IGridVariable.CellTextVAlign
        {
            get
            {
                return this.CellTextVAlign;
            }
            set
            {
                this.CellTextVAlign = value;
            }
        }

        EMultiEditValueStatus.Enum IGridVariable.CellTextVAlignMEVStatus
        {
            get
            {
                return this.CellTextVAlignMEVStatus;
            }
            set
            {
                this.CellTextVAlignMEVStatus = value;
            }
        }

        string IGridVariable.ErrorString
        {
            get
            {
                return this.ErrorString;
            }
            set
            {
                this.ErrorString = value;
            }
        }

        EMultiEditValueStatus.Enum IGridVariable.ErrorStringMEVStatus
        {
            get
            {
                return this.ErrorStringMEVStatus;
            }
            set
            {
                this.ErrorStringMEVStatus = value;
            }
        }

        string IGridVariable.InputLabel
        {
            get
            {
                return this.InputLabel;
            }
            set
            {
                this.InputLabel = value;
            }
        }

        EMultiEditValueStatus.Enum IGridVariable.InputLabelMEVStatus
        {
            get
            {
                return this.InputLabelMEVStatus;
            }
            set
            {
                this.InputLabelMEVStatus = value;
            }
        }

        EAlign.Enum IGridVariable.InputLabelPos
        {
            get
            {
                return this.InputLabelPos;
            }
            set
            {
                this.InputLabelPos = value;
            }
        }

        EMultiEditValueStatus.Enum IGridVariable.InputLabelPosMEVStatus
        {
            get
            {
                return this.InputLabelPosMEVStatus;
            }
            set
            {
                this.InputLabelPosMEVStatus = value;
            }
        }

        /// <summary>
        /// Derived and read-only. For RADIO or COMBO it returns RequireResponse. For CHECK it is
        /// true only when CheckVerType is RANGE, so a check variable with RequireResponse true but
        /// CheckVerType NONE counts as not required.
        /// </summary>
        public bool Required
        {
            get
            {
                if (this.SelectType != ESelectQuestionType.Enum.CHECK)
                {
                    return this.RequireResponse;
                }
                else
                {
                    return this.CheckVerType == ECheckVerificationType.Enum.RANGE;
                }
            }
        }

        /// <summary>
        /// Always SELECT. CombineForMultiEdit and SaveFromMultiEdit test this value on the other
        /// variable to decide whether they may cast it to CGridVarSelect.
        /// </summary>
        public EGridVariableType.Enum VariableType
        {
            get
            {
                return EGridVariableType.Enum.SELECT;
            }
        }

        EMultiEditValueStatus.Enum IGridVariable.VariableTypeMEVStatus
        {
            get
            {
                return this.VariableTypeMEVStatus;
            }
            set
            {
                this.VariableTypeMEVStatus = value;
            }
        }

        /// <summary>
        /// Multi-edit status of each setting. CombineForMultiEdit sets a status to UNDEFINED where
        /// two variables differ, and SaveFromMultiEdit copies a value only when its status is
        /// CHANGED. Otherwise the statuses stay as the constructor, CopySettings or deserialization
        /// set them.
        /// </summary>
        public EMultiEditValueStatus.Enum CellTextAlignMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum CellTextVAlignMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum CheckVerTypeMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum ComboDefaultTextMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum ComboListMEVStatus { get; set; }

        /// <summary>
        /// Type of the list named by ComboList. PrepareForMultiEditDlg caches it so that
        /// CombineForMultiEdit can compare it, and the constructor defaults it to PREDEFINED.
        /// Binary serialization and CopySettings keep it; Save, GetElement and Clone do not.
        /// </summary>
        public EListType.Enum ComboListType { get; set; }

        public EMultiEditValueStatus.Enum ComboListTypeMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum ErrorStringMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum InputLabelMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum InputLabelPosMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum MaxChecksMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum MinChecksMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum RandomizeComboOptsMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum RequireResponseMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum SelectTypeMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum VariableTypeMEVStatus { get; set; }

        public EAlign.Enum CellTextAlign { get; set; }

        public EAlign.Enum CellTextVAlign { get; set; }

        public ECheckVerificationType.Enum CheckVerType { get; set; }

        /// <summary>
        /// Combo default text, which may hold script. StudyVerify checks it for COMBO only, and
        /// GetQstObject evaluates it with ESTEP as default_text when it is not empty.
        /// </summary>
        public string ComboDefaultText { get; set; }

        /// <summary>
        /// Name of the list the combo box offers. Verification, preview, multi-edit, upload loading
        /// and printing each resolve it by name through a list manager.
        /// </summary>
        public string ComboList { get; set; }

        /// <summary>
        /// Error text, which may hold script. StudyVerify checks it, GetQstObject evaluates it with
        /// ESTEP when it is not empty, and PreparePreviewStudy clears it.
        /// </summary>
        public string ErrorString { get; set; }

        /// <summary>
        /// Cell input label text. StudyVerify checks its script and PrintToFile prints it when it
        /// is not empty; the study file stores it as a text block.
        /// </summary>
        public string InputLabel { get; set; }

        public EAlign.Enum InputLabelPos { get; set; }

        /// <summary>
        /// The check limits are kept as strings because they may hold script expressions:
        /// StudyVerify checks them with VerifyNumericExpression and GetQstObject evaluates them
        /// with STEP. They take effect only when SelectType is CHECK and CheckVerType is RANGE, and
        /// both default to "0".
        /// </summary>
        public string MaxChecks { get; set; }

        public string MinChecks { get; set; }

        /// <summary>
        /// Kind of select control. It picks the branch in Required, StudyVerify, LoadUploadSymbols,
        /// GetQstObject and PrintToFile, and defaults to RADIO.
        /// </summary>
        public ESelectQuestionType.Enum SelectType { get; set; }

        /// <summary>
        /// Returns the typed Clone through the interface type; Clone describes which values are
        /// carried over.
        /// </summary>
        IGridVariable IGridVariable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Builds the combined variable shown when several grid variables are edited at once. Each
        /// setting that is equal in both is copied. Each differing setting keeps the constructor
        /// default and gets the status UNDEFINED, so MaxChecks "3" against "5" gives MaxChecks "0"
        /// with MaxChecksMEVStatus UNDEFINED. When the other variable is not SELECT, the result is
        /// a plain CGridVar, and only the settings common to all grid variables are merged.
        /// </summary>
        public IGridVariable CombineForMultiEdit(IGridVariable oVariable)
        {
            IGridVariable oRet;
            // A SELECT variable type is taken to mean that the object is a CGridVarSelect, and the
            // cast below depends on that.
            if (oVariable.VariableType == EGridVariableType.Enum.SELECT)
            {
                CGridVarSelect oGridVarSelect = new CGridVarSelect();
                CGridVarSelect oOtherGridVarSelect = (CGridVarSelect)oVariable;
                if (this.CheckVerType == oOtherGridVarSelect.CheckVerType)
                {
                    oGridVarSelect.CheckVerType = this.CheckVerType;
                }
                else
                {
                    oGridVarSelect.CheckVerTypeMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                }
                if (this.ComboDefaultText == oOtherGridVarSelect.ComboDefaultText)
                {
                    oGridVarSelect.ComboDefaultText = this.ComboDefaultText;
                }
                else
                {
                    oGridVarSelect.ComboDefaultTextMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                }
                if (this.ComboList == oOtherGridVarSelect.ComboList)
                {
                    oGridVarSelect.ComboList = this.ComboList;
                }
                else
                {
                    oGridVarSelect.ComboListMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                }
                // ComboListType is compared as cached. PrepareForMultiEditDlg must have refreshed
                // it on both variables for the comparison to reflect their current lists.
                if (ComboListType == oOtherGridVarSelect.ComboListType)
                {
                    oGridVarSelect.ComboListType = oOtherGridVarSelect.ComboListType;
                }
                else
                {
                    oGridVarSelect.ComboListTypeMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                }
                if (this.MaxChecks == oOtherGridVarSelect.MaxChecks)
                {
                    oGridVarSelect.MaxChecks = this.MaxChecks;
                }
                else
                {
                    oGridVarSelect.MaxChecksMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                }
                if (this.MinChecks == oOtherGridVarSelect.MinChecks)
                {
                    oGridVarSelect.MinChecks = this.MinChecks;
                }
                else
                {
                    oGridVarSelect.MinChecksMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                }
                if (this.RandomizeComboOpts == oOtherGridVarSelect.RandomizeComboOpts)
                {
                    oGridVarSelect.RandomizeComboOpts = this.RandomizeComboOpts;
                }
                else
                {
                    oGridVarSelect.RandomizeComboOptsMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                }
                if (this.RequireResponse == oOtherGridVarSelect.RequireResponse)
                {
                    oGridVarSelect.RequireResponse = this.RequireResponse;
                }
                else
                {
                    oGridVarSelect.RequireResponseMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                }
                if (this.SelectType == oOtherGridVarSelect.SelectType)
                {
                    oGridVarSelect.SelectType = this.SelectType;
                }
                else
                {
                    oGridVarSelect.SelectTypeMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                }
                oRet = oGridVarSelect;
            }
            else
            {
                oRet = new CGridVar();
            }
            // These five settings exist on every grid variable, so they are merged through the
            // interface whatever the type of the result.
            if (CellTextAlign == oVariable.CellTextAlign)
            {
                oRet.CellTextAlign = CellTextAlign;
            }
            else
            {
                oRet.CellTextAlignMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            }
            if (CellTextVAlign == oVariable.CellTextVAlign)
            {
                oRet.CellTextVAlign = CellTextVAlign;
            }
            else
            {
                oRet.CellTextVAlignMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            }
            if (ErrorString == oVariable.ErrorString)
            {
                oRet.ErrorString = ErrorString;
            }
            else
            {
                oRet.ErrorStringMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            }
            if (InputLabel == oVariable.InputLabel)
            {
                oRet.InputLabel = InputLabel;
            }
            else
            {
                oRet.InputLabelMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            }
            if (InputLabelPos == oVariable.InputLabelPos)
            {
                oRet.InputLabelPos = InputLabelPos;
            }
            else
            {
                oRet.InputLabelPosMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            }
            return oRet;
        }

        /// <summary>
        /// Forwards to the public CopySettings.
        /// </summary>
        void IGridVariable.CopySettings(IGridVariable oVariable)
        {
            this.CopySettings(oVariable);
        }

        /// <summary>
        /// For COMBO variables, finds the list through the global list manager and caches its type
        /// in ComboListType, falling back to PREDEFINED when no list has that name. Radio and check
        /// variables leave ComboListType unchanged.
        /// </summary>
        public void PrepareForMultiEditDlg()
        {
            if (SelectType == ESelectQuestionType.Enum.COMBO)
            {
                CListManager oManager = (CListManager)BRASATEC.ZaldeVia.CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);
                IList oList = oManager.GetListByName(ComboList);
                ComboListType = oList != null ? oList.ListType : EListType.Enum.PREDEFINED;
            }
        }

        /// <summary>
        /// Readies this variable for a preview study by clearing the error text. For a combo, it
        /// also clones the list from the original study into the preview study when the preview
        /// study has no list of that name yet, so a list already there is neither duplicated nor
        /// replaced.
        /// </summary>
        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            ErrorString = "";
            if (SelectType == ESelectQuestionType.Enum.COMBO)
            {
                if (oPreviewStudy.ListManager.GetListByName(ComboList) == null)
                {
                    IList oList = oOrigStudy.ListManager.GetListByName(ComboList);
                    if (oList != null)
                    {
                        oPreviewStudy.ListManager.Add(oList.Clone());
                    }
                }
            }
        }

        /// <summary>
        /// Writes back only the settings the multi-edit dialog marked CHANGED and leaves every
        /// other value as it was. The select-specific settings are considered only when the edited
        /// variable is itself SELECT, so a plain CGridVar from CombineForMultiEdit updates just the
        /// five common settings.
        /// </summary>
        public void SaveFromMultiEdit(IGridVariable oVariable)
        {
            if (oVariable.CellTextAlignMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
            {
                this.CellTextAlign = oVariable.CellTextAlign;
            }
            if (oVariable.CellTextVAlignMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
            {
                this.CellTextVAlign = oVariable.CellTextVAlign;
            }
            if (oVariable.ErrorStringMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
            {
                this.ErrorString = oVariable.ErrorString;
            }
            if (oVariable.InputLabelMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
            {
                this.InputLabel = oVariable.InputLabel;
            }
            if (oVariable.InputLabelPosMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
            {
                this.InputLabelPos = oVariable.InputLabelPos;
            }
            if (oVariable.VariableType == EGridVariableType.Enum.SELECT)
            {
                CGridVarSelect oOtherVariable = (CGridVarSelect)oVariable;
                if (oOtherVariable.CheckVerTypeMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                {
                    this.CheckVerType = oOtherVariable.CheckVerType;
                }
                if (oOtherVariable.ComboDefaultTextMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                {
                    this.ComboDefaultText = oOtherVariable.ComboDefaultText;
                }
                if (oOtherVariable.ComboListMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                {
                    this.ComboList = oOtherVariable.ComboList;
                }
                if (oOtherVariable.MaxChecksMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                {
                    this.MaxChecks = oOtherVariable.MaxChecks;
                }
                if (oOtherVariable.MinChecksMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                {
                    this.MinChecks = oOtherVariable.MinChecks;
                }
                if (oOtherVariable.RandomizeComboOptsMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                {
                    this.RandomizeComboOpts = oOtherVariable.RandomizeComboOpts;
                }
                if (oOtherVariable.RequireResponseMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                {
                    this.RequireResponse = oOtherVariable.RequireResponse;
                }
                if (oOtherVariable.SelectTypeMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                {
                    this.SelectType = oOtherVariable.SelectType;
                }
            }
        }

        /// <summary>
        /// Adds this variable's verification results to oResults. Script in the error text and
        /// input labels is always checked; range settings are checked only for CHECK with RANGE;
        /// list presence, list emptiness and the first-page rule are checked only for COMBO.
        /// lNumSubVars is the number of cells along the sub-variable list and bounds MaxChecks.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lPage, CVerifyResultCollection oResults,
            EGridDirection.Enum enumVariableDir, EListType.Enum enumSubVarListType, int lNumSubVars, string strErrorPrefix,
            string strQuestionName)
        {
            ScriptMethods.VerifyScriptInText(ErrorString, oSymbolTables, oResults, strErrorPrefix + "Error Text - ");
            ScriptMethods.VerifyScriptInText(InputLabel, oSymbolTables, oResults, strErrorPrefix + "Cell Input Labels - ");
            // The count bound applies only when GlobalMethods.IsDouble accepts MaxChecks. For
            // example, 4 sub-variables with MaxChecks "5" add one error here, while MaxChecks "4"
            // adds none.
            if (lNumSubVars > 0
                && this.SelectType == ESelectQuestionType.Enum.CHECK
                && this.CheckVerType == ECheckVerificationType.Enum.RANGE
                && GlobalMethods.IsDouble(MaxChecks, false)
                && int.Parse(MaxChecks) > lNumSubVars)
            {
                CVerifyResult oResult = new CVerifyResult();

                oResult.ErrorLevel = CVerifyResult.ERROR_LEVEL.ERROR;
                // The message names the Column list for row-direction variables and the Row list
                // otherwise. This is the same cross list that LoadRadioUploadSymbols picks.
                if (enumVariableDir == EGridDirection.Enum.ROWS)
                {
                    oResult.ErrorMessage = strErrorPrefix +
                        string.Format("The maximum checks must be less than or equal to the number of items in the {0} list (or parent list).", "Column");
                }
                else
                {
                    oResult.ErrorMessage = strErrorPrefix +
                        string.Format("The maximum checks must be less than or equal to the number of items in the {0} list (or parent list).", "Row");
                }
                oResults.Add(oResult);
            }
            // Min and max are checked as numeric expressions whenever the range is in force,
            // independently of the count bound above, so an expression that is not a plain number
            // still gets verified.
            if (SelectType == ESelectQuestionType.Enum.CHECK
                && CheckVerType == ECheckVerificationType.Enum.RANGE)
            {
                ScriptMethods.VerifyNumericExpression(MinChecks, oSymbolTables, oResults, strErrorPrefix + "Min Checks - ");
                ScriptMethods.VerifyNumericExpression(MaxChecks, oSymbolTables, oResults, strErrorPrefix + "Max Checks - ");
            }
            if (SelectType == ESelectQuestionType.Enum.COMBO)
            {
                IList oQstList = oStudy.ListManager.GetListByName(ComboList);
                if (oQstList != null)
                {
                    CListManager.CheckEmptyQuestionList(oQstList, strQuestionName, oResults);
                    // First-page rule: outside preview mode, a combo on page 1 may use neither a
                    // constructed list nor a predefined list with randomized options. A predefined
                    // list without randomizing passes.
                    if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW
                        && lPage == 1
                        && (oQstList.ListType == EListType.Enum.CONSTRUCTED
                        || (oQstList.ListType == EListType.Enum.PREDEFINED && this.RandomizeComboOpts)))
                    {
                        oResults.Add(
                            new CVerifyResult()
                            {
                                ErrorLevel = CVerifyResult.ERROR_LEVEL.ERROR,
                                ErrorMessage = strErrorPrefix + "Combo Box Response Options - Questions on the first page may not use either constructed lists or randomized predefined lists."
                            });
                    }
                }
                else
                {
                    oResults.Add(
                        new CVerifyResult()
                        {
                            ErrorLevel = CVerifyResult.ERROR_LEVEL.ERROR,
                            ErrorMessage = strErrorPrefix + "Combo Box Response Options - A list must be specified."
                        });
                }
                // The default text is verified whether or not the list was found.
                ScriptMethods.VerifyScriptInText(ComboDefaultText, oSymbolTables, oResults, strErrorPrefix + "Combo Box Default Text - ");
            }
        }

        #region Upload Symbols
        /// <summary>
        /// Adds this variable's upload symbols to oSymbolTable, choosing the loader by SelectType;
        /// any other select type adds nothing. iVariableIdx is zero-based, and strLoopSuffix is
        /// appended to each symbol name.
        /// </summary>
        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType,
            CGridQuestion oOwner, int iVariableIdx, CPredefinedList oVarsPList, CPredefinedList oSubVarsPList, int lNumSubVars,
            string strLoopSuffix = "")
        {
            switch (SelectType)
            {
                case ESelectQuestionType.Enum.CHECK:
                    LoadCheckUploadSymbols(oSymbolTable, oCallback, enumType, oOwner, iVariableIdx, oVarsPList, oSubVarsPList,
                        lNumSubVars, strLoopSuffix);
                    break;
                case ESelectQuestionType.Enum.COMBO:
                    LoadComboUploadSymbols(oSymbolTable, oCallback, enumType, oOwner, iVariableIdx, oVarsPList, oSubVarsPList,
                        lNumSubVars, strLoopSuffix);
                    break;
                // The radio loader takes no sub-variable count, because it makes a single symbol
                // for the whole row or column.
                case ESelectQuestionType.Enum.RADIO:
                    LoadRadioUploadSymbols(oSymbolTable, oCallback, enumType, oOwner, iVariableIdx, oVarsPList, oSubVarsPList,
                        strLoopSuffix);
                    break;
            }
        }

        /// <summary>
        /// Adds one int symbol per radio variable, holding the chosen item of the cross list. Its
        /// export and value-label delegates read their inputs from ToExportSymbolArgs by position,
        /// so the array order and the indexes in the delegates must change together.
        /// </summary>
        private void LoadRadioUploadSymbols(ICollection<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType,
            CGridQuestion oOwner, int iVariableIdx, CPredefinedList oVarsPList, CPredefinedList oSubVarsPList,
            string strLoopSuffix = "")
        {
            // The field type is the three enum names joined by spaces. The list verifier receives
            // it with "\r\nRequired" appended when RequireResponse is set.
            string strFieldType = EQuestionType.EnumToString(EQuestionType.Enum.GRID) + " "
                + EQuestionType.EnumToString(EQuestionType.Enum.SELECT) + " "
                + ESelectQuestionType.EnumToString(ESelectQuestionType.Enum.RADIO);
            // The answer is an item of the cross list: the column list when variables run along
            // rows, and the row list otherwise.
            string strListName = oOwner.VariableDir == EGridDirection.Enum.ROWS ? oOwner.ColListName : oOwner.RowListName;
            CListManager oManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);
            CUploadSymbol oSymbol = new CUploadSymbol()
            {
                SymbolUse = enumType,
                UploadType = "int",
                IsGeneratable = true,
                Verifier = new CListVerifier(strFieldType + (RequireResponse ? "\r\nRequired" : ""), oManager.GetListByName(strListName)),
                Owner = oOwner
            };
            // Upload names number the variable from 1. For example, owner Q5 with iVariableIdx 0
            // and an empty suffix gives Q5_r1 in the rows direction and Q5_c1 in the columns
            // direction.
            if (oOwner.VariableDir == EGridDirection.Enum.ROWS)
            {
                oSymbol.Name = oOwner.Name + "_r" + (iVariableIdx + 1) + strLoopSuffix;
            }
            else
            {
                oSymbol.Name = oOwner.Name + "_c" + (iVariableIdx + 1) + strLoopSuffix;
            }
            oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
            oSymbol.ToExportSymbolArgs = new object[]
            {
                oSymbol.Name,
                oVarsPList,
                oSubVarsPList,
                iVariableIdx,
                oOwner,
                strLoopSuffix
            };
            // Runs at export time rather than now, and uses only oValues, the job and the recode
            // map as inputs.
            oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
            {
                string strSymbolName = (string)oValues[0];
                CPredefinedList oVarsList = (CPredefinedList)oValues[1];
                CPredefinedList oSubVarsList = (CPredefinedList)oValues[2];
                int iIdx = (int)oValues[3];
                CGridQuestion oGridOwner = (CGridQuestion)oValues[4];
                string strLoopSuffixParam = (string)oValues[5];
                int iRowValue, iColValue;

                // GetRecodeValues supplies the row and column numbers used in the export name. A
                // radio variable has no sub-variable, so 0 is passed as that index.
                oGridOwner.GetRecodeValues(oRecodeMap, iIdx, 0, oVarsList, oSubVarsList, out iRowValue, out iColValue);

                if (oRecodeMap != null)
                {
                    strLoopSuffixParam = oRecodeMap.RecodeLoopSuffix(oGridOwner.Name, strLoopSuffixParam);
                }

                CExportSymbol oExportSymbol = new CExportSymbol();
                // Without a recode map no DataCallback is set on the export symbol.
                if (oRecodeMap != null)
                {
                    // The stored answer is reduced by one to index the sub-variable list, then
                    // replaced by that item's recode value. A null field yields an empty string
                    // flagged as empty.
                    oExportSymbol.DataCallback = delegate(RespondentRecord oRespRec)
                    {
                        string strValue = "";
                        bool bIsEmpty = false;
                        if (!oRespRec.IsNull(strSymbolName))
                        {
                            strValue = oRecodeMap.GetRecodeValue(oSubVarsList, oGridOwner.Name,
                                oRespRec.GetInt32(strSymbolName) - 1).RecodeValue.ToString();
                        }
                        else
                        {
                            bIsEmpty = true;
                        }
                        return new Tuple<string, bool>(strValue, bIsEmpty);
                    };
                }
                // The export name follows the upload naming, but uses the number from
                // GetRecodeValues and the recoded suffix.
                if (oGridOwner.VariableDir == EGridDirection.Enum.ROWS)
                {
                    oExportSymbol.Name = oGridOwner.Name + "_r" + iRowValue + strLoopSuffixParam;
                }
                else
                {
                    oExportSymbol.Name = oGridOwner.Name + "_c" + iColValue + strLoopSuffixParam;
                }
                oExportSymbol.ExportType = EExportType.Enum.NUMERIC;
                // Fixed width is 9 when recoding, otherwise the digit count of the sub-variable
                // list size; for example, 12 items give width 2.
                if (oJob.FixedWidths)
                {
                    oExportSymbol.Width = oRecodeMap != null ? 9 : oSubVarsList.Count.ToString().Length;
                }
                oExportSymbol.VariableLabel = oGridOwner.GetVariableLabel(oJob, oVarsList[iIdx].Label + " ");
                oExportSymbol.DataTags.Add(strSymbolName);
                return new List<CExportSymbol>() { oExportSymbol };
            };
            // Value labels come from the sub-variable list. Without recoding, item z gets value
            // z+1, so three items give 1, 2 and 3. With recoding the dictionary is keyed by recode
            // value, so items sharing a value yield a single entry. The SortedDictionary returns
            // labels in ascending key order, and a null or empty list gives null.
            oSymbol.ValueLabels = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
            {
                CPredefinedList oSubVarsList = (CPredefinedList)oValues[2];
                CGridQuestion oGridOwner = (CGridQuestion)oValues[4];

                if (oSubVarsList != null && oSubVarsList.Count > 0)
                {
                    SortedDictionary<int, CExportSymbol.SValueLabel> oRadioSpecVals = new SortedDictionary<int, CExportSymbol.SValueLabel>();
                    for (int z = 0; z < oSubVarsList.Count; z++)
                    {
                        if (oRecodeMap != null)
                        {
                            int lRecodeVal = oRecodeMap.GetRecodeValue(oSubVarsList, oGridOwner.Name, z).RecodeValue;
                            if (oRadioSpecVals.ContainsKey(lRecodeVal))
                            {
                                CExportSymbol.SValueLabel oExisting = oRadioSpecVals[lRecodeVal];
                                oExisting.Label += "; " + GlobalMethods.TrimHtml(oSubVarsList[z].Label, oJob.StripHtmlFromLabels);
                            }
                            else
                            {
                                oRadioSpecVals[lRecodeVal] = new CExportSymbol.SValueLabel()
                                {
                                    Value = lRecodeVal,
                                    Label = GlobalMethods.TrimHtml(oSubVarsList[z].Label, oJob.StripHtmlFromLabels)
                                };
                            }
                        }
                        else
                        {
                            oRadioSpecVals[z] = new CExportSymbol.SValueLabel()
                            {
                                Value = z + 1,
                                Label = GlobalMethods.TrimHtml(oSubVarsList[z].Label, oJob.StripHtmlFromLabels)
                            };
                        }
                    }

                    return oRadioSpecVals.Values.ToList();
                }
                else
                {
                    return null;
                }
            };
            // The symbol is added only after all of its delegates are set.
            oSymbolTable.Add(oSymbol);
        }

        /// <summary>
        /// Adds one int symbol per sub-variable cell, holding the chosen combo option. It also adds
        /// one text symbol per other-specify item of the combo's parent list for each cell. Cells
        /// run from 1 to lNumSubVars.
        /// </summary>
        private void LoadComboUploadSymbols(ICollection<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType,
            CGridQuestion oOwner, int iVariableIdx, CPredefinedList oVarsPList, CPredefinedList oSubVarsPList, int lNumSubVars,
            string strLoopSuffix = "")
        {
            string strFieldType = EQuestionType.EnumToString(EQuestionType.Enum.GRID) + " "
                + EQuestionType.EnumToString(EQuestionType.Enum.SELECT) + " "
                + ESelectQuestionType.EnumToString(ESelectQuestionType.Enum.COMBO);
            CListManager oManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);
            // At load time the parent list, not the named list, supplies the other-specify
            // indexes; the verifier below uses the named list.
            CPredefinedList oCboPList = oManager.GetParentListByName(ComboList);
            for (int z = 0; z < lNumSubVars; z++)
            {
                // GetGridVarName builds the cell name from the direction, the owner name and the
                // 1-based variable and sub-variable numbers.
                string strSubVarName = ScriptMethods.GetGridVarName(oOwner.VariableDir, oOwner.Name, (iVariableIdx + 1), (z + 1));
                CUploadSymbol oSymbol = new CUploadSymbol()
                {
                    SymbolUse = enumType,
                    Name = strSubVarName + strLoopSuffix,
                    UploadType = "int",
                    IsGeneratable = true,
                    Verifier = new CListVerifier(strFieldType, oManager.GetListByName(ComboList)),
                    Owner = oOwner
                };
                oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
                oSymbol.ToExportSymbolArgs = new object[]
                {
                    oSymbol.Name,
                    oVarsPList,
                    oSubVarsPList,
                    iVariableIdx,
                    z,
                    oOwner,
                    strLoopSuffix
                };
                // Export name carries both the row and column numbers from GetRecodeValues, then
                // the possibly recoded loop suffix.
                oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                {
                    string strSymbolName = (string)oValues[0];
                    CPredefinedList oVarsList = (CPredefinedList)oValues[1];
                    CPredefinedList oSubVarsList = (CPredefinedList)oValues[2];
                    int iIdx = (int)oValues[3];
                    int iSubVarIdx = (int)oValues[4];
                    CGridQuestion oGridOwner = (CGridQuestion)oValues[5];
                    string strLoopSuffixParam = (string)oValues[6];
                    int iRowValue, iColValue;

                    oGridOwner.GetRecodeValues(oRecodeMap, iIdx, iSubVarIdx, oVarsList, oSubVarsList, out iRowValue, out iColValue);

                    if (oRecodeMap != null)
                    {
                        strLoopSuffixParam = oRecodeMap.RecodeLoopSuffix(oGridOwner.Name, strLoopSuffixParam);
                    }

                    CExportSymbol oExportSymbol = new CExportSymbol()
                    {
                        Name = oGridOwner.Name + "_r" + iRowValue + "_c" + iColValue + strLoopSuffixParam,
                        ExportType = EExportType.Enum.NUMERIC
                    };
                    // ComboList and the global list manager are read when this delegate runs, not
                    // when the symbol was loaded, so a later change to ComboList changes the
                    // export.
                    CListManager oManagerParam = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);
                    CPredefinedList oComboPList = oManagerParam.GetParentListByName(ComboList);
                    // Recoding the stored option needs both a recode map and a parent list;
                    // otherwise no DataCallback is set.
                    if (oRecodeMap != null && oComboPList != null)
                    {
                        oExportSymbol.DataCallback = delegate(RespondentRecord oRespRec)
                        {
                            string strValue = "";
                            bool bIsEmpty = false;
                            if (!oRespRec.IsNull(strSymbolName))
                            {
                                strValue = oRecodeMap.GetRecodeValue(oComboPList, oGridOwner.Name,
                                    oRespRec.GetInt32(strSymbolName) - 1).RecodeValue.ToString();
                            }
                            else
                            {
                                bIsEmpty = true;
                            }
                            return new Tuple<string, bool>(strValue, bIsEmpty);
                        };
                    }
                    if (oJob.FixedWidths)
                    {
                        // The fixed width is 9 when recoding. Otherwise it is the digit count of
                        // the parent list size, 0 items when the parent list is not found.
                        oExportSymbol.Width = oRecodeMap != null ? 9 : ((oComboPList != null) ? oComboPList.Count : 0).ToString().Length;
                    }
                    oExportSymbol.VariableLabel = oGridOwner.GetVariableLabel(oJob, oVarsList[iIdx].Label
                        + " " + oSubVarsList[iSubVarIdx].Label
                        + " ");
                    oExportSymbol.DataTags.Add(strSymbolName);
                    return new List<CExportSymbol>() { oExportSymbol };
                };
                // Value labels come from the combo's parent list, looked up at export time.
                // Without recoding they are 1-based item numbers; with recoding there is one entry
                // per recode value. The result is null when the list is missing or empty.
                oSymbol.ValueLabels = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                {
                    CGridQuestion oGridOwner = (CGridQuestion)oValues[5];

                    CListManager oManagerParam = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);
                    CPredefinedList oComboParentList = oManagerParam.GetParentListByName(ComboList);
                    if (oComboParentList != null && oComboParentList.Count > 0)
                    {
                        SortedDictionary<int, CExportSymbol.SValueLabel> oComboSpecVals = new SortedDictionary<int, CExportSymbol.SValueLabel>();
                        for (int lItem = 0; lItem < oComboParentList.Count; lItem++)
                        {
                            if (oRecodeMap != null)
                            {
                                int lRecodeVal = oRecodeMap.GetRecodeValue(oComboParentList, oGridOwner.Name, lItem).RecodeValue;
                                if (oComboSpecVals.ContainsKey(lRecodeVal))
                                {
                                    CExportSymbol.SValueLabel oExisting = oComboSpecVals[lRecodeVal];
                                    oExisting.Label += "; " + GlobalMethods.TrimHtml(oComboParentList[lItem].Label, oJob.StripHtmlFromLabels);
                                }
                                else
                                {
                                    oComboSpecVals[lRecodeVal] = new CExportSymbol.SValueLabel()
                                    {
                                        Value = lRecodeVal,
                                        Label = GlobalMethods.TrimHtml(oComboParentList[lItem].Label, oJob.StripHtmlFromLabels)
                                    };
                                }
                            }
                            else
                            {
                                oComboSpecVals[lItem] = new CExportSymbol.SValueLabel()
                                {
                                    Value = lItem + 1,
                                    Label = GlobalMethods.TrimHtml(oComboParentList[lItem].Label, oJob.StripHtmlFromLabels)
                                };
                            }
                        }

                        return oComboSpecVals.Values.ToList();
                    }
                    else
                    {
                        return null;
                    }
                };
                oSymbolTable.Add(oSymbol);
                // Other-specify symbols are made only when the parent list was found at load time.
                // An other-specify index of 2 gives the cell name followed by _3_other and the
                // loop suffix.
                if (oCboPList != null)
                {
                    string strOtherFieldType = strFieldType + " Other Specify";
                    foreach (int lIndex in oCboPList.OtherSpecifyIndexes)
                    {
                        oSymbol = new CUploadSymbol()
                        {
                            SymbolUse = enumType,
                            Name = strSubVarName + "_" + (lIndex + 1) + "_other" + strLoopSuffix,
                            UploadType = "text",
                            IsGeneratable = true,
                            Verifier = new COtherSpecifyVerifier(strOtherFieldType, oCboPList[lIndex]),
                            Owner = oOwner
                        };
                        oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
                        // This argument array has its own order, different from the cell symbol's,
                        // and the delegate below reads it by these positions.
                        oSymbol.ToExportSymbolArgs = new object[]
                        {
                            oSymbol.Name,
                            oCboPList,
                            lIndex,
                            strLoopSuffix,
                            strSubVarName,
                            oOwner,
                            oVarsPList,
                            oSubVarsPList,
                            iVariableIdx,
                            z
                        };
                        oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                        {
                            string strSymbolName = (string)oValues[0];
                            CPredefinedList oCboPListParam = (CPredefinedList)oValues[1];
                            int lIndexParam = (int)oValues[2];
                            string strLoopSuffixParam = (string)oValues[3];
                            string strSubVarNameParam = (string)oValues[4];
                            CGridQuestion oGridOwner = (CGridQuestion)oValues[5];
                            CPredefinedList oVarsListParam = (CPredefinedList)oValues[6];
                            CPredefinedList oSubVarsListParam = (CPredefinedList)oValues[7];
                            int iIdx = (int)oValues[8];
                            int iSubVarIdx = (int)oValues[9];
                            CExportSymbol oExportSymbol = new CExportSymbol();
                            CListItem oItem = oCboPListParam[lIndexParam];
                            int lOption = lIndexParam + 1;

                            // Without recoding the option number is the 1-based index. With
                            // recoding it becomes the item's recode value, and the loop suffix is
                            // recoded as well.
                            if (oRecodeMap != null)
                            {
                                strLoopSuffixParam = oRecodeMap.RecodeLoopSuffix(oGridOwner.Name, strLoopSuffixParam);
                                lOption = oRecodeMap.GetRecodeValue(oCboPListParam, oGridOwner.Name, lIndexParam).RecodeValue;
                            }
                            oExportSymbol.Name = strSubVarNameParam + "_" + lOption + "_other" + strLoopSuffixParam;
                            oExportSymbol.ExportType = EExportType.Enum.STRING;
                            if (oJob.FixedWidths)
                            {
                                // Fixed width is the item's respondent-specify maximum length.
                                oExportSymbol.Width = oItem.RespondentSpecifyMaxChars;
                            }
                            oExportSymbol.VariableLabel = oGridOwner.GetVariableLabel(oJob, oVarsListParam[iIdx].Label
                                + " " + oSubVarsListParam[iSubVarIdx].Label
                                + " " + oCboPListParam[lIndexParam].Label
                                + " ");
                            oExportSymbol.DataTags.Add(strSymbolName);
                            return new List<CExportSymbol>() { oExportSymbol };
                        };
                        oSymbolTable.Add(oSymbol);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one bool symbol per sub-variable cell. The shape of each export depends on the
        /// job's multiple-response format, which is read when the delegate runs.
        /// </summary>
        private void LoadCheckUploadSymbols(ICollection<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType,
            CGridQuestion oOwner, int iVariableIdx, CPredefinedList oVarsPList, CPredefinedList oSubVarsPList, int lNumSubVars,
            string strLoopSuffix = "")
        {
            string strFieldType = EQuestionType.EnumToString(EQuestionType.Enum.GRID) + " "
                + EQuestionType.EnumToString(EQuestionType.Enum.SELECT) + " "
                + ESelectQuestionType.EnumToString(ESelectQuestionType.Enum.CHECK);
            string strMinChecks = MinChecks;
            string strMaxChecks = MaxChecks;

            // Without range verification the verifier allows any count from 0 to the sub-variable
            // list size, so a 5-item list gives "0" and "5". With RANGE the stored strings are
            // passed as they are.
            if (CheckVerType == ECheckVerificationType.Enum.NONE)
            {
                strMinChecks = "0";
                strMaxChecks = oSubVarsPList.Count.ToString();
            }
            for (int z = 0; z < lNumSubVars; z++)
            {
                CCheckBoxVerifier oVerifier = new CCheckBoxVerifier()
                {
                    FieldType = strFieldType,
                    MaxChecks = strMaxChecks,
                    MinChecks = strMinChecks
                };
                // oSubVarsPList is indexed by z up to lNumSubVars, so that count must not exceed
                // the list size. The item's other-specify and exclusive flags are appended to the
                // field type the verifier shows.
                if (oSubVarsPList[z].RespondentSpecify)
                {
                    oVerifier.FieldType += "\r\nOther Specify";
                }
                if (oSubVarsPList[z].Exclusive)
                {
                    oVerifier.FieldType += "\r\nExclusive";
                }
                CUploadSymbol oSymbol = new CUploadSymbol()
                {
                    SymbolUse = enumType,
                    Name = ScriptMethods.GetGridVarName(oOwner.VariableDir, oOwner.Name, (iVariableIdx + 1), (z + 1)) + strLoopSuffix,
                    UploadType = "bool",
                    Verifier = oVerifier,
                    IsGeneratable = true,
                    Owner = oOwner
                };
                oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
                oSymbol.ToExportSymbolArgs = new object[]
                {
                    oSymbol.Name,
                    oVarsPList,
                    oSubVarsPList,
                    iVariableIdx,
                    z,
                    oOwner,
                    strLoopSuffix
                };
                oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                {
                    string strSymbolName = (string)oValues[0];
                    CPredefinedList oVarsList = (CPredefinedList)oValues[1];
                    CPredefinedList oSubVarsList = (CPredefinedList)oValues[2];
                    int iIdx = (int)oValues[3];
                    int iSubVarIdx = (int)oValues[4];
                    CGridQuestion oGridOwner = (CGridQuestion)oValues[5];
                    string strLoopSuffixParam = (string)oValues[6];
                    CExportSymbol oExportSymbol = new CExportSymbol();
                    int iColValue, iRowValue;

                    oGridOwner.GetRecodeValues(oRecodeMap, iIdx, iSubVarIdx, oVarsList, oSubVarsList, out iRowValue, out iColValue);

                    if (oRecodeMap != null)
                    {
                        strLoopSuffixParam = oRecodeMap.RecodeLoopSuffix(oGridOwner.Name, strLoopSuffixParam);
                    }

                    string strLabel = "";
                    // CHECKED_UNCHECKED gives one numeric 0/1 column per cell, with width 1 and
                    // fixed Unchecked and Checked labels.
                    EExportMultipleResponseFormat.Enum oFormat = oJob.MultipleResponseFormat;
                    if (oFormat == EExportMultipleResponseFormat.Enum.CHECKED_UNCHECKED)
                    {
                        oExportSymbol.Name = oGridOwner.Name + "_r" + iRowValue + "_c" + iColValue + strLoopSuffixParam;
                        oExportSymbol.ExportType = EExportType.Enum.NUMERIC;
                        if (oJob.FixedWidths)
                        {
                            oExportSymbol.Width = 1;
                        }
                        // Each cell has its own column here, so the variable label holds both the
                        // variable and item labels.
                        strLabel = oVarsList[iIdx].Label + " " + oSubVarsList[iSubVarIdx].Label + " ";
                        oExportSymbol.DataTags.Add(strSymbolName);
                        oExportSymbol.ValueLabels = new List<CExportSymbol.SValueLabel>()
                        {
                            new CExportSymbol.SValueLabel() { Value = 0, Label = "Unchecked" },
                            new CExportSymbol.SValueLabel() { Value = 1, Label = "Checked" }
                        };
                    }
                    else if (oFormat == EExportMultipleResponseFormat.Enum.ITEM_NUMBERS)
                    {
                        // ITEM_NUMBERS gives one numeric column per cell, holding the cell's item
                        // number when it is checked.
                        oExportSymbol.Name = oGridOwner.Name + "_r" + iRowValue + "_c" + iColValue + strLoopSuffixParam;
                        oExportSymbol.ExportType = EExportType.Enum.NUMERIC;
                        if (oJob.FixedWidths)
                        {
                            oExportSymbol.Width = oRecodeMap != null ? 9 : oSubVarsList.Count.ToString().Length;
                        }
                        // When the export value is "1", the callback returns the column number for
                        // row-direction variables and the row number otherwise. Any other value
                        // returns "0", and a null or empty-text field returns an empty result
                        // flagged as empty.
                        oExportSymbol.DataCallback = delegate(RespondentRecord oRespRec)
                        {
                            string strValue = "";
                            bool bIsEmpty = false;
                            if (!oRespRec.IsNull(strSymbolName) && oRespRec[strSymbolName].ToString() != "")
                            {
                                if (GlobalMethods.GetExportValue(oRespRec, strSymbolName) == "1")
                                {
                                    if (oGridOwner.VariableDir == EGridDirection.Enum.ROWS)
                                    {
                                        strValue = iColValue.ToString();
                                    }
                                    else
                                    {
                                        strValue = iRowValue.ToString();
                                    }
                                }
                                else
                                {
                                    strValue = "0";
                                }
                            }
                            else
                            {
                                bIsEmpty = true;
                            }
                            return new Tuple<string, bool>(strValue, bIsEmpty);
                        };
                        // The variable label holds only the variable's own label; the item is
                        // identified through the value labels built below.
                        strLabel = oVarsList[iIdx].Label + " ";
                        oExportSymbol.DataTags.Add(strSymbolName);
                        // Value labels: without recoding, item z gets z+1; with recoding there is
                        // one entry per recode value. Unlike the radio and combo paths, these
                        // labels are not passed through TrimHtml.
                        if (oSubVarsList != null && oSubVarsList.Count > 0)
                        {
                            SortedDictionary<int, CExportSymbol.SValueLabel> oCheckSpecVals = new SortedDictionary<int, CExportSymbol.SValueLabel>();
                            for (int lItem = 0; lItem < oSubVarsList.Count; lItem++)
                            {
                                if (oRecodeMap != null)
                                {
                                    int lRecodeVal = oRecodeMap.GetRecodeValue(oSubVarsList, oGridOwner.Name, lItem).RecodeValue;
                                    if (oCheckSpecVals.ContainsKey(lRecodeVal))
                                    {
                                        CExportSymbol.SValueLabel oExisting = oCheckSpecVals[lRecodeVal];
                                        oExisting.Label += "; " + oSubVarsList[lItem].Label;
                                    }
                                    else
                                    {
                                        oCheckSpecVals[lRecodeVal] = new CExportSymbol.SValueLabel()
                                        {
                                            Value = lRecodeVal,
                                            Label = oSubVarsList[lItem].Label
                                        };
                                    }
                                }
                                else
                                {
                                    oCheckSpecVals[lItem] = new CExportSymbol.SValueLabel()
                                    {
                                        Value = lItem + 1,
                                        Label = oSubVarsList[lItem].Label
                                    };
                                }
                            }

                            oExportSymbol.ValueLabels = oCheckSpecVals.Values.ToList();
                        }
                    }
                    else if (oFormat == EExportMultipleResponseFormat.Enum.ITEM_NUMBERS_ONE_COLUMN)
                    {
                        // ITEM_NUMBERS_ONE_COLUMN: every cell symbol of the variable produces an
                        // export symbol with the same name, which carries only the row or column
                        // number, and data tags for every cell. Its value is a string listing the
                        // checked items.
                        oExportSymbol.Transform = EExportSymbolTransform.Enum.MANY_TO_ONE;
                        if (oGridOwner.VariableDir == EGridDirection.Enum.ROWS)
                        {
                            oExportSymbol.Name = oGridOwner.Name + "_r" + iRowValue + strLoopSuffixParam;
                        }
                        else
                        {
                            oExportSymbol.Name = oGridOwner.Name + "_c" + iColValue + strLoopSuffixParam;
                        }
                        oExportSymbol.ExportType = EExportType.Enum.STRING;
                        // The data tags list every cell of the variable, from 1 to the
                        // sub-variable list size, not only this symbol's cell.
                        for (int lItem = 0; lItem < oSubVarsList.Count; lItem++)
                        {
                            string strSubVarName = ScriptMethods.GetGridVarName(oGridOwner.VariableDir, oGridOwner.Name, (iIdx + 1), (lItem + 1)) + strLoopSuffix;
                            oExportSymbol.DataTags.Add(strSubVarName);
                        }
                        // Joins the numbers of checked items with commas, so items 1 and 3 checked
                        // give "1,3"; recode values are used instead when recoding. The result is
                        // flagged empty only when no cell column in the record holds a value. A
                        // record whose cells are answered but all unchecked gives an empty string
                        // that is not flagged empty.
                        oExportSymbol.DataCallback = delegate(RespondentRecord oRespRec)
                        {
                            bool bIsEmpty = true;
                            StringBuilder oBuilder = new StringBuilder();
                            for (int lItem = 0; lItem < oSubVarsList.Count; lItem++)
                            {
                                string strSubVarName = ScriptMethods.GetGridVarName(oGridOwner.VariableDir, oGridOwner.Name, (iIdx + 1), (lItem + 1)) + strLoopSuffix;
                                // A cell counts only when the record's schema has its column and
                                // the column holds a value; cells with missing columns are
                                // skipped.
                                if (oRespRec.Schema.Columns.Contains(strSubVarName) && oRespRec.NotEmpty(strSubVarName))
                                {
                                    bIsEmpty = false;
                                    if (GlobalMethods.GetExportValue(oRespRec, strSubVarName) == "1")
                                    {
                                        if (oBuilder.ToString().Length > 0)
                                        {
                                            oBuilder.Append(",");
                                        }
                                        if (oRecodeMap != null)
                                        {
                                            oBuilder.Append(oRecodeMap.GetRecodeValue(oSubVarsList, oGridOwner.Name, lItem).RecodeValue);
                                        }
                                        else
                                        {
                                            oBuilder.Append(lItem + 1);
                                        }
                                    }
                                }
                            }
                            return new Tuple<string, bool>(oBuilder.ToString(), bIsEmpty);
                        };
                        if (oJob.FixedWidths)
                        {
                            // Fixed width is 999 when recoding, otherwise
                            // GlobalMethods.GetMaxListExportWidth for the sub-variable count.
                            oExportSymbol.Width = oRecodeMap != null ? 999 : GlobalMethods.GetMaxListExportWidth(oSubVarsList.Count);
                        }
                        strLabel = oVarsList[iIdx].Label + " ";
                    }
                    oExportSymbol.VariableLabel = oGridOwner.GetVariableLabel(oJob, strLabel);
                    return new List<CExportSymbol>() { oExportSymbol };
                };
                oSymbolTable.Add(oSymbol);
            }
        }
        #endregion

        #region Query Object
        /// <summary>
        /// Builds the runtime question object: a type string for the select kind plus named items.
        /// Text that may hold script goes through ESTEP, and the check limits go through STEP.
        /// Optional items are left out rather than written empty. A select type other than the
        /// three handled returns an object with no type or items set.
        /// </summary>
        public IQstItem GetQstObject(string strQuestionName, CSymbolTables oSymbolTables)
        {
            CQstItemFactory oFactory = new CQstItemFactory();
            CQstObject oRet = new CQstObject();

            switch (SelectType)
            {
                case ESelectQuestionType.Enum.RADIO:
                    oRet.QstType = "RadioVar";
                    oRet.AddItem("name", oFactory.GetNewString(strQuestionName));
                    if (RequireResponse)
                    {
                        oRet.AddItem("required", oFactory.GetNewLong(1));
                    }
                    if (ErrorString != "")
                    {
                        oRet.AddItem("errtxt", oFactory.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));
                    }
                    break;
                case ESelectQuestionType.Enum.CHECK:
                    oRet.QstType = "CheckVar";
                    oRet.AddItem("name", oFactory.GetNewString(strQuestionName));
                    // Limits are emitted only with RANGE. CHECK never gets a required item, which
                    // matches the Required property.
                    if (CheckVerType == ECheckVerificationType.Enum.RANGE)
                    {
                        oRet.AddItem("min", oFactory.GetNewString(ScriptMethods.STEP(MinChecks, oSymbolTables)));
                        oRet.AddItem("max", oFactory.GetNewString(ScriptMethods.STEP(MaxChecks, oSymbolTables)));
                    }
                    if (ErrorString != "")
                    {
                        oRet.AddItem("errtxt", oFactory.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));
                    }
                    break;
                case ESelectQuestionType.Enum.COMBO:
                    oRet.QstType = "ComboVar";
                    oRet.AddItem("name", oFactory.GetNewString(strQuestionName));
                    if (RequireResponse)
                    {
                        oRet.AddItem("required", oFactory.GetNewLong(1));
                    }
                    oRet.AddItem("list_name", oFactory.GetNewString(ComboList));
                    if (ErrorString != "")
                    {
                        oRet.AddItem("errtxt", oFactory.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));
                    }
                    if (this.RandomizeComboOpts)
                    {
                        // Randomized options are passed on only when the named list is predefined;
                        // a combo list name that matches no list passes none.
                        CListManager oManager = (CListManager)BRASATEC.ZaldeVia.CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);
                        IList oComboList = oManager.GetListByName(ComboList);
                        if (oComboList != null && oComboList.ListType == EListType.Enum.PREDEFINED)
                        {
                            oRet.AddItem("rand_resp_opts", oFactory.GetNewLong(1));
                        }
                    }
                    if (ComboDefaultText != "")
                    {
                        oRet.AddItem("default_text", oFactory.GetNewString(ScriptMethods.ESTEP(ComboDefaultText, oSymbolTables)));
                    }
                    break;
            }

            return oRet;
        }
        #endregion

        #region CSSIFileObject Implementation

        #region Serialized file operations
        /// <summary>
        /// Reads the version line, then the fields using the reader for that version. Versions 1
        /// and 2 need the study file's consent to convert: if ShouldConvert returns false,
        /// StudyConversionCancelException is thrown before any field is read. An unknown version
        /// throws with the stream's current line in the message.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            int lFileVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> loadAction;
            bool shouldConvert = true;

            // A new version needs CurrentVersion raised, the previous current reader kept under
            // its old number, and Save and the current reader kept in the same field order.
            switch (lFileVersion)
            {
                case CurrentVersion:
                    loadAction = ReadStudyFileCurrentVersion;
                    shouldConvert = false;
                    break;

                case 2:
                    loadAction = ReadStudyFileVersion2;
                    break;

                case 1:
                    loadAction = ReadStudyFileVersion1;
                    break;

                default:
                    throw new Exception(
                        string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (shouldConvert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            // The chosen reader runs only after the conversion check has passed.
            loadAction(oStudyFile);
        }

        /// <summary>
        /// Writes the version line, then each setting in the fixed order that
        /// ReadStudyFileCurrentVersion reads. Enums are written as their integer values. MaxChecks,
        /// MinChecks and InputLabel use text blocks, and the other strings are single lines. MEV
        /// statuses and ComboListType are not saved.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(RandomizeComboOpts);
            oStudyFile.Stream.WriteLine(RequireResponse);
            oStudyFile.Stream.WriteLine((int)CellTextAlign);
            oStudyFile.Stream.WriteLine((int)CellTextVAlign);
            oStudyFile.Stream.WriteLine((int)CheckVerType);
            oStudyFile.Stream.WriteLine((int)InputLabelPos);
            oStudyFile.Stream.WriteLine((int)SelectType);
            oStudyFile.Stream.WriteTextBlock(MaxChecks);
            oStudyFile.Stream.WriteTextBlock(MinChecks);
            oStudyFile.Stream.WriteLine(ComboDefaultText);
            oStudyFile.Stream.WriteLine(ComboList);
            oStudyFile.Stream.WriteLine(ErrorString);
            oStudyFile.Stream.WriteTextBlock(InputLabel);
        }

        #region Study Versions

        /// <summary>
        /// Must mirror Save field for field; a change to one without the other misaligns every
        /// later field.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            RandomizeComboOpts = oStudyFile.Stream.ReadLineBoolean();
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            CellTextAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            CellTextVAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            CheckVerType = (ECheckVerificationType.Enum)oStudyFile.Stream.ReadLineInt32();
            InputLabelPos = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            SelectType = (ESelectQuestionType.Enum)oStudyFile.Stream.ReadLineInt32();
            this.MaxChecks = oStudyFile.Stream.ReadTextBlock();
            this.MinChecks = oStudyFile.Stream.ReadTextBlock();
            ComboDefaultText = oStudyFile.Stream.ReadLine();
            ComboList = oStudyFile.Stream.ReadLine();
            ErrorString = oStudyFile.Stream.ReadLine();
            InputLabel = oStudyFile.Stream.ReadTextBlock();
        }

        /// <summary>
        /// In the version 1 layout, the two cell alignment lines are read and discarded, so
        /// CellTextAlign and CellTextVAlign keep their constructor default DEFAULT. MaxChecks and
        /// MinChecks are single lines rather than text blocks.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            RandomizeComboOpts = oStudyFile.Stream.ReadLineBoolean();
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            // The values of the two alignment lines are discarded, but the reads must still happen
            // to advance the stream.
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            CheckVerType = (ECheckVerificationType.Enum)oStudyFile.Stream.ReadLineInt32();
            InputLabelPos = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            SelectType = (ESelectQuestionType.Enum)oStudyFile.Stream.ReadLineInt32();
            MaxChecks = oStudyFile.Stream.ReadLine();
            MinChecks = oStudyFile.Stream.ReadLine();
            ComboDefaultText = oStudyFile.Stream.ReadLine();
            ComboList = oStudyFile.Stream.ReadLine();
            ErrorString = oStudyFile.Stream.ReadLine();
            InputLabel = oStudyFile.Stream.ReadTextBlock();
        }

        /// <summary>
        /// Version 2 matches version 1 except that MaxChecks and MinChecks are text blocks, as in
        /// the current layout. The alignment lines are still discarded.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            RandomizeComboOpts = oStudyFile.Stream.ReadLineBoolean();
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            CheckVerType = (ECheckVerificationType.Enum)oStudyFile.Stream.ReadLineInt32();
            InputLabelPos = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            SelectType = (ESelectQuestionType.Enum)oStudyFile.Stream.ReadLineInt32();
            MaxChecks = oStudyFile.Stream.ReadTextBlock();
            MinChecks = oStudyFile.Stream.ReadTextBlock();
            ComboDefaultText = oStudyFile.Stream.ReadLine();
            ComboList = oStudyFile.Stream.ReadLine();
            ErrorString = oStudyFile.Stream.ReadLine();
            InputLabel = oStudyFile.Stream.ReadTextBlock();
        }

        #endregion
        #endregion

        #region Report
        /// <summary>
        /// Always prints the variable type. When the settings table holds the details key, it also
        /// prints the check or required rule, the error text, the input labels and, for combos, the
        /// default text and the response list.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            oFile.Label2("Type");
            oFile.WriteText("Select");
            switch (SelectType)
            {
                case ESelectQuestionType.Enum.RADIO:
                    oFile.WriteLine(" (Radio Button)");
                    break;
                case ESelectQuestionType.Enum.CHECK:
                    oFile.WriteLine(" (Check Box)");
                    break;
                case ESelectQuestionType.Enum.COMBO:
                    oFile.WriteLine(" (Combo Box)");
                    break;
            }
            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS))
            {
                if (SelectType == ESelectQuestionType.Enum.CHECK)
                {
                    // CheckVerType NONE places no limit on the count and is printed as ANY AMOUNT;
                    // otherwise the min and max are printed as script.
                    if (CheckVerType == ECheckVerificationType.Enum.NONE)
                    {
                        oFile.Label2("Checks Required");
                        oFile.WriteLine("ANY AMOUNT");
                    }
                    else
                    {
                        oFile.Label2("Minimum Checks Required");
                        oFile.BRASATECScript(MinChecks);
                        oFile.WriteLine();
                        oFile.Label2("Maximum Checks Required");
                        oFile.BRASATECScript(MaxChecks);
                        oFile.WriteLine();
                    }
                }
                else
                {
                    oFile.Label2("Required");
                    oFile.WriteLine(RequireResponse ? "YES" : "NO");
                }
                // Error text needs the separate error-text key as well as the details key.
                if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT)
                    && ErrorString != "")
                {
                    oFile.Label2("Error Text");
                    oFile.WriteLine(ErrorString);
                }
                if (InputLabel != "")
                {
                    oFile.Label2("Cell Input Labels");
                    oFile.WriteLine(InputLabel);
                }
                if (SelectType == ESelectQuestionType.Enum.COMBO)
                {
                    if (ComboDefaultText != "")
                    {
                        oFile.Label2("Default Text");
                        oFile.WriteLine(ComboDefaultText);
                    }

                    oFile.WriteLine("");
                    oFile.Label2("Combo Box Response Options");
                    oFile.WriteLine("");

                    CListManager oManager = (CListManager)BRASATEC.ZaldeVia.CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);
                    IList oList = oManager.GetListByName(ComboList);
                    // An unknown list name prints Undefined and returns, so nothing else is
                    // printed after it.
                    if (oList == null)
                    {
                        oFile.ErrorText("Undefined");
                        oFile.WriteLine("");
                        return;
                    }
                    else
                    {
                        // The list is printed through IPrintStudy with temporary keys: the
                        // randomized marker when options are randomized, and the question-view
                        // marker. Hashtable.Add throws if a key is already present, so the
                        // caller's table must not hold them. Both keys are removed afterwards,
                        // which leaves the table as it was passed in.
                        IPrintStudy oStudy = (IPrintStudy)oList;
                        if (RandomizeComboOpts)
                        {
                            dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_RANDOMIZED, null);
                        }
                        dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW, null);
                        oStudy.PrintToFile(oFile, dictSettings, true);
                        dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW);
                        if (RandomizeComboOpts)
                        {
                            dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_RANDOMIZED);
                        }
                    }
                }
            }
        }
        #endregion

        #region Clone
        /// <summary>
        /// Copies the stored settings into a fresh object. MEV statuses and ComboListType are not
        /// copied, so the clone has NORMAL statuses and PREDEFINED from the constructor.
        /// </summary>
        public override CGridVarSelect Clone()
        {
            CGridVarSelect oClone = new CGridVarSelect();

            oClone.CellTextAlign = this.CellTextAlign;
            oClone.CellTextVAlign = this.CellTextVAlign;
            oClone.CheckVerType = this.CheckVerType;
            oClone.ComboDefaultText = this.ComboDefaultText;
            oClone.ComboList = this.ComboList;
            oClone.ErrorString = this.ErrorString;
            oClone.InputLabel = this.InputLabel;
            oClone.InputLabelPos = this.InputLabelPos;
            oClone.MaxChecks = this.MaxChecks;
            oClone.MinChecks = this.MinChecks;
            oClone.RandomizeComboOpts = this.RandomizeComboOpts;
            oClone.RequireResponse = this.RequireResponse;
            oClone.SelectType = this.SelectType;

            return oClone;
        }
        #endregion

        #region Copy Settings
        /// <summary>
        /// Copies the settings common to all grid variables, with their MEV statuses, from any
        /// IGridVariable. The select-specific settings, their statuses and ComboListType are copied
        /// only when the source's runtime type has the same simple name as this class, which is
        /// what allows the cast.
        /// </summary>
        public void CopySettings(IGridVariable oGridVar)
        {
            this.CellTextAlign = oGridVar.CellTextAlign;
            this.CellTextAlignMEVStatus = oGridVar.CellTextAlignMEVStatus;
            this.CellTextVAlign = oGridVar.CellTextVAlign;
            this.CellTextVAlignMEVStatus = oGridVar.CellTextVAlignMEVStatus;
            this.ErrorString = oGridVar.ErrorString;
            this.ErrorStringMEVStatus = oGridVar.ErrorStringMEVStatus;
            this.InputLabel = oGridVar.InputLabel;
            this.InputLabelMEVStatus = oGridVar.InputLabelMEVStatus;
            this.InputLabelPos = oGridVar.InputLabelPos;
            this.InputLabelPosMEVStatus = oGridVar.InputLabelPosMEVStatus;
            this.VariableTypeMEVStatus = oGridVar.VariableTypeMEVStatus;
            if (oGridVar.GetType().Name == this.GetType().Name)
            {
                CGridVarSelect oGridVarSelect = (CGridVarSelect)oGridVar;
                this.CheckVerType = oGridVarSelect.CheckVerType;
                this.CheckVerTypeMEVStatus = oGridVarSelect.CheckVerTypeMEVStatus;
                this.ComboDefaultText = oGridVarSelect.ComboDefaultText;
                this.ComboDefaultTextMEVStatus = oGridVarSelect.ComboDefaultTextMEVStatus;
                this.ComboList = oGridVarSelect.ComboList;
                this.ComboListMEVStatus = oGridVarSelect.ComboListMEVStatus;
                this.ComboListType = oGridVarSelect.ComboListType;
                this.ComboListTypeMEVStatus = oGridVarSelect.ComboListTypeMEVStatus;
                this.MaxChecks = oGridVarSelect.MaxChecks;
                this.MaxChecksMEVStatus = oGridVarSelect.MaxChecksMEVStatus;
                this.MinChecks = oGridVarSelect.MinChecks;
                this.MinChecksMEVStatus = oGridVarSelect.MinChecksMEVStatus;
                this.RandomizeComboOpts = oGridVarSelect.RandomizeComboOpts;
                this.RandomizeComboOptsMEVStatus = oGridVarSelect.RandomizeComboOptsMEVStatus;
                this.RequireResponse = oGridVarSelect.RequireResponse;
                this.RequireResponseMEVStatus = oGridVarSelect.RequireResponseMEVStatus;
                this.SelectType = oGridVarSelect.SelectType;
                this.SelectTypeMEVStatus = oGridVarSelect.SelectTypeMEVStatus;
            }
        }
        #endregion
        #endregion

        #region Serialization Constructor and Methods
        /// <summary>
        /// Writes each setting, each status and ComboListType under a string key. The serialization
        /// constructor reads the same keys, so a renamed key must change in both places.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("CellTextAlignMEVStatus", CellTextAlignMEVStatus);
            info.AddValue("CellTextVAlignMEVStatus", CellTextVAlignMEVStatus);
            info.AddValue("CheckVerTypeMEVStatus", CheckVerTypeMEVStatus);
            info.AddValue("ComboDefaultTextMEVStatus", ComboDefaultTextMEVStatus);
            info.AddValue("ComboListMEVStatus", ComboListMEVStatus);
            info.AddValue("ComboListType", ComboListType);
            info.AddValue("ComboListTypeMEVStatus", ComboListTypeMEVStatus);
            info.AddValue("ErrorStringMEVStatus", ErrorStringMEVStatus);
            info.AddValue("InputLabelMEVStatus", InputLabelMEVStatus);
            info.AddValue("InputLabelPosMEVStatus", InputLabelPosMEVStatus);
            info.AddValue("MaxChecksMEVStatus", MaxChecksMEVStatus);
            info.AddValue("MinChecksMEVStatus", MinChecksMEVStatus);
            info.AddValue("RandomizeComboOptsMEVStatus", RandomizeComboOptsMEVStatus);
            info.AddValue("RequireResponseMEVStatus", RequireResponseMEVStatus);
            info.AddValue("SelectTypeMEVStatus", SelectTypeMEVStatus);
            info.AddValue("VariableTypeMEVStatus", VariableTypeMEVStatus);

            info.AddValue("RandomizeComboOpts", RandomizeComboOpts);
            info.AddValue("RequireResponse", RequireResponse);
            info.AddValue("CellTextAlign", CellTextAlign);
            info.AddValue("CellTextVAlign", CellTextVAlign);
            info.AddValue("CheckVerType", CheckVerType);
            info.AddValue("InputLabelPos", InputLabelPos);
            info.AddValue("SelectType", SelectType);
            info.AddValue("MaxChecks", MaxChecks);
            info.AddValue("MinChecks", MinChecks);
            info.AddValue("ComboDefaultText", ComboDefaultText);
            info.AddValue("ComboList", ComboList);
            info.AddValue("ErrorString", ErrorString);
            info.AddValue("InputLabel", InputLabel);
        }

        /// <summary>
        /// Defaults for a new variable: a required radio button with no range check, default cell
        /// alignment, left input labels, MaxChecks and MinChecks "0", empty strings elsewhere,
        /// every status NORMAL and ComboListType PREDEFINED.
        /// </summary>
        public CGridVarSelect()
        {
            this.CellTextAlignMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            this.CellTextVAlignMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            this.CheckVerTypeMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            this.ComboDefaultTextMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            this.ComboListMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            this.ComboListType = EListType.Enum.PREDEFINED;
            this.ComboListTypeMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            this.ErrorStringMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            this.InputLabelMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            this.InputLabelPosMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            this.MaxChecksMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            this.MinChecksMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            this.RandomizeComboOptsMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            this.RequireResponseMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            this.SelectTypeMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            this.VariableTypeMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            this.RandomizeComboOpts = false;
            this.RequireResponse = true;
            this.CellTextAlign = EAlign.Enum.DEFAULT;
            this.CellTextVAlign = EAlign.Enum.DEFAULT;
            this.CheckVerType = ECheckVerificationType.Enum.NONE;
            this.InputLabelPos = EAlign.Enum.LEFT;
            this.SelectType = ESelectQuestionType.Enum.RADIO;
            this.MaxChecks = "0";
            this.MinChecks = "0";
            this.ComboDefaultText = "";
            this.ComboList = "";
            this.ErrorString = "";
            this.InputLabel = "";
        }

        /// <summary>
        /// Restores the values written by GetObjectData, using GetValue with a type argument for
        /// the enums and GetBoolean or GetString for the rest. SerializationInfo throws on a
        /// missing key, so serialized data must contain every key read here.
        /// </summary>
        public CGridVarSelect(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            CellTextAlignMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("CellTextAlignMEVStatus", typeof(EMultiEditValueStatus.Enum));
            CellTextVAlignMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("CellTextVAlignMEVStatus", typeof(EMultiEditValueStatus.Enum));
            CheckVerTypeMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("CheckVerTypeMEVStatus", typeof(EMultiEditValueStatus.Enum));
            ComboDefaultTextMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("ComboDefaultTextMEVStatus", typeof(EMultiEditValueStatus.Enum));
            ComboListMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("ComboListMEVStatus", typeof(EMultiEditValueStatus.Enum));
            ComboListType = (EListType.Enum)info.GetValue("ComboListType", typeof(EListType.Enum));
            ComboListTypeMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("ComboListTypeMEVStatus", typeof(EMultiEditValueStatus.Enum));
            ErrorStringMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("ErrorStringMEVStatus", typeof(EMultiEditValueStatus.Enum));
            InputLabelMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("InputLabelMEVStatus", typeof(EMultiEditValueStatus.Enum));
            InputLabelPosMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("InputLabelPosMEVStatus", typeof(EMultiEditValueStatus.Enum));
            MaxChecksMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("MaxChecksMEVStatus", typeof(EMultiEditValueStatus.Enum));
            MinChecksMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("MinChecksMEVStatus", typeof(EMultiEditValueStatus.Enum));
            RandomizeComboOptsMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("RandomizeComboOptsMEVStatus", typeof(EMultiEditValueStatus.Enum));
            RequireResponseMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("RequireResponseMEVStatus", typeof(EMultiEditValueStatus.Enum));
            SelectTypeMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("SelectTypeMEVStatus", typeof(EMultiEditValueStatus.Enum));
            VariableTypeMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("VariableTypeMEVStatus", typeof(EMultiEditValueStatus.Enum));

            RandomizeComboOpts = info.GetBoolean("RandomizeComboOpts");
            RequireResponse = info.GetBoolean("RequireResponse");
            CellTextAlign = (EAlign.Enum)info.GetValue("CellTextAlign", typeof(EAlign.Enum));
            CellTextVAlign = (EAlign.Enum)info.GetValue("CellTextVAlign", typeof(EAlign.Enum));
            CheckVerType = (ECheckVerificationType.Enum)info.GetValue("CheckVerType", typeof(ECheckVerificationType.Enum));
            InputLabelPos = (EAlign.Enum)info.GetValue("InputLabelPos", typeof(EAlign.Enum));
            SelectType = (ESelectQuestionType.Enum)info.GetValue("SelectType", typeof(ESelectQuestionType.Enum));
            MaxChecks = info.GetString("MaxChecks");
            MinChecks = info.GetString("MinChecks");
            ComboDefaultText = info.GetString("ComboDefaultText");
            ComboList = info.GetString("ComboList");
            ErrorString = info.GetString("ErrorString");
            InputLabel = info.GetString("InputLabel");
        }
        #endregion
    }
}
