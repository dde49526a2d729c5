/*
 * CGridVar holds the display settings of one grid variable: horizontal and vertical cell-text
 * alignment, an input label and its position, and an error string. Each setting has a multi-edit
 * status beside it, and there is one more status for the variable type. For editing several
 * variables at once, CombineForMultiEdit merges them into a new object in which differing fields
 * are marked UNDEFINED. SaveFromMultiEdit then writes back only the fields whose status is
 * CHANGED. Clone copies only the values, CopySettings copies values and statuses, and
 * serialization round-trips everything through GetObjectData and the matching constructor.
 */
using System.Collections;
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Serialization goes through GetObjectData and the (SerializationInfo, StreamingContext)
    /// constructor below, which share the same eleven keys; a setting added to one must be added to
    /// the other under the same name, or deserialization fails.
    /// </summary>
    [Serializable]
    public class CGridVar : DataClipboardModel<CGridVar>, IGridVariable, IExtenderItem, IClipboardXml
    {
        #region IGridVariable

        /// <summary>
        /// These explicit interface members only forward to the public auto-properties further
        /// down, so code that holds an IGridVariable and code that holds a CGridVar always see the
        /// same stored value.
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
        /// The getter returns false and there is no setter, so this variable never reports itself
        /// as required, whatever the other settings are.
        /// </summary>
        public bool Required
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Forwarded like the others, although VariableType is fixed; the status is still stored,
        /// serialized and copied by CopySettings.
        /// </summary>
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
        /// The getter returns UNDEFINED and there is no setter; CombineForMultiEdit and
        /// SaveFromMultiEdit therefore never compare or copy the type.
        /// </summary>
        public EGridVariableType.Enum VariableType
        {
            get
            {
                return EGridVariableType.Enum.UNDEFINED;
            }
        }

        #endregion

        #region IGridVariable Members

        /// <summary>
        /// Every status is set to NORMAL by the parameterless constructor; CombineForMultiEdit sets
        /// a status to UNDEFINED, and SaveFromMultiEdit acts only on CHANGED.
        /// </summary>
        public EMultiEditValueStatus.Enum CellTextAlignMEVStatus { get; set; }
        public EMultiEditValueStatus.Enum CellTextVAlignMEVStatus { get; set; }
        public EMultiEditValueStatus.Enum ErrorStringMEVStatus { get; set; }
        public EMultiEditValueStatus.Enum InputLabelMEVStatus { get; set; }
        public EMultiEditValueStatus.Enum InputLabelPosMEVStatus { get; set; }
        public EMultiEditValueStatus.Enum VariableTypeMEVStatus { get; set; }

        /// <summary>
        /// These five values are the settings that Clone, CombineForMultiEdit and SaveFromMultiEdit
        /// work on.
        /// </summary>
        public EAlign.Enum CellTextAlign { get; set; }
        public EAlign.Enum CellTextVAlign { get; set; }
        public string ErrorString { get; set; }
        public string InputLabel { get; set; }
        public EAlign.Enum InputLabelPos { get; set; }

        /// <summary>
        /// Returns the strongly typed clone as IGridVariable, so the status fields of the copy are
        /// all NORMAL.
        /// </summary>
        IGridVariable IGridVariable.Clone()
        {
            return this.Clone();
        }
        /// <summary>
        /// Builds a new object and leaves both operands unchanged. For each of the five settings,
        /// if the two values are equal, the value is copied and its status stays NORMAL. For
        /// example, alignments LEFT and LEFT give LEFT/NORMAL. If they differ, the value keeps the
        /// constructor default and the status becomes UNDEFINED, so "A" and "B" as labels give
        /// ""/UNDEFINED. Only values are compared; the operands' own statuses are not read.
        /// </summary>
        public IGridVariable CombineForMultiEdit(IGridVariable oVariable)
        {
            CGridVar oRetGridVar = new CGridVar();

            // Enum values are compared with ==, so two variables match only when they hold the
            // same member.
            if (this.CellTextAlign == oVariable.CellTextAlign)
            {
                oRetGridVar.CellTextAlign = this.CellTextAlign;
            }
            else
            {
                // CellTextAlign stays at the constructor's DEFAULT here; the status, not the
                // value, marks the field as mixed.
                oRetGridVar.CellTextAlignMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            }

            if (this.CellTextVAlign == oVariable.CellTextVAlign)
            {
                oRetGridVar.CellTextVAlign = this.CellTextVAlign;
            }
            else
            {
                oRetGridVar.CellTextVAlignMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            }

            // The string == compares content, so null and "" count as different and lead to
            // UNDEFINED.
            if (this.ErrorString == oVariable.ErrorString)
            {
                oRetGridVar.ErrorString = this.ErrorString;
            }
            else
            {
                oRetGridVar.ErrorStringMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            }

            if (this.InputLabel == oVariable.InputLabel)
            {
                oRetGridVar.InputLabel = this.InputLabel;
            }
            else
            {
                oRetGridVar.InputLabelMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            }

            if (this.InputLabelPos == oVariable.InputLabelPos)
            {
                oRetGridVar.InputLabelPos = this.InputLabelPos;
            }
            else
            {
                // InputLabelPos keeps its constructor default LEFT in the mixed case, which is why
                // only the status can tell mixed from a real LEFT.
                oRetGridVar.InputLabelPosMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            }

            return oRetGridVar;
        }
        /// <summary>
        /// Forwards to the public CopySettings, which also copies the statuses.
        /// </summary>
        void IGridVariable.CopySettings(IGridVariable oVariable)
        {
            this.CopySettings(oVariable);
        }
        public void PrepareForMultiEditDlg()
        {
        }
        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
        }
        /// <summary>
        /// A field is copied only when the edited object marks it CHANGED; NORMAL and UNDEFINED
        /// leave this variable's value as it is, so a mixed field the user did not touch keeps each
        /// variable's own setting. This object's statuses are not updated.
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
        }
        /// <summary>
        /// Adds nothing to oResults, so verification never reports errors for this variable.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lPage, CVerifyResultCollection oResults, EGridDirection.Enum enumVariableDir, EListType.Enum enumSubVarListType, int lNumSubVars, string strErrorPrefix, string strQuestName)
        {
        }
        public void LoadUploadSymbols(System.Collections.Generic.IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, CGridQuestion oOwner, int iVariableIdx, CPredefinedList oVarsPList, CPredefinedList oSubVarsPList, int lNumSubVars, string strLoopSuffix = "")
        {
        }
        /// <summary>
        /// Returns null for every question name, so callers get no question item from this
        /// variable.
        /// </summary>
        public IQstItem GetQstObject(string strQuestionName, CSymbolTables oSymbolTables)
        {
            return null;
        }
        public override void Load(CStudyFile oStudyFile)
        {
        }
        public override void Save(CStudyFile oStudyFile)
        {
        }
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
        }

        #endregion
        #region DataClipboardModel Overrides
        /// <summary>
        /// Copies the five values only; the new object comes from the parameterless constructor, so
        /// all six statuses of the clone are NORMAL, unlike CopySettings.
        /// </summary>
        public override CGridVar Clone()
        {
            CGridVar grvarClone = new CGridVar();
            grvarClone.CellTextAlign = this.CellTextAlign;
            grvarClone.CellTextVAlign = this.CellTextVAlign;
            grvarClone.ErrorString = this.ErrorString;
            grvarClone.InputLabel = this.InputLabel;
            grvarClone.InputLabelPos = this.InputLabelPos;

            return grvarClone;
        }
        /// <summary>
        /// Overwrites all five values and all six statuses, VariableTypeMEVStatus included, from
        /// oGridVar. A null argument throws NullReferenceException at the first property read.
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
        }
        /// <summary>
        /// The key strings here must match the ones the deserializing constructor reads; enum
        /// values are stored boxed under their own type.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("CellTextAlignMEVStatus", this.CellTextAlignMEVStatus);
            info.AddValue("CellTextVAlignMEVStatus", this.CellTextVAlignMEVStatus);
            info.AddValue("ErrorStringMEVStatus", this.ErrorStringMEVStatus);
            info.AddValue("InputLabelMEVStatus", this.InputLabelMEVStatus);
            info.AddValue("InputLabelPosMEVStatus", this.InputLabelPosMEVStatus);
            info.AddValue("VariableTypeMEVStatus", this.VariableTypeMEVStatus);
            info.AddValue("CellTextAlign", this.CellTextAlign);
            info.AddValue("CellTextVAlign", this.CellTextVAlign);
            info.AddValue("InputLabelPos", this.InputLabelPos);
            info.AddValue("ErrorString", this.ErrorString);
            info.AddValue("InputLabel", this.InputLabel);
        }
        #endregion
        #region Constructors
        /// <summary>
        /// New instances start with every status NORMAL, both cell alignments DEFAULT, the label
        /// position LEFT and empty rather than null strings. CombineForMultiEdit depends on these
        /// defaults for the fields it leaves unset.
        /// </summary>
        public CGridVar()
        {
            CellTextAlignMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            CellTextVAlignMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            ErrorStringMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            InputLabelMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            InputLabelPosMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            VariableTypeMEVStatus = EMultiEditValueStatus.Enum.NORMAL;

            CellTextAlign = EAlign.Enum.DEFAULT;
            CellTextVAlign = EAlign.Enum.DEFAULT;
            InputLabelPos = EAlign.Enum.LEFT;
            ErrorString = "";
            InputLabel = "";
        }
        /// <summary>
        /// Reads back the eleven keys written by GetObjectData; SerializationInfo throws
        /// SerializationException if any key is missing, so data without one of them cannot be
        /// loaded.
        /// </summary>
        public CGridVar(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            this.CellTextAlignMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("CellTextAlignMEVStatus", typeof(EMultiEditValueStatus.Enum));
            this.CellTextVAlignMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("CellTextVAlignMEVStatus", typeof(EMultiEditValueStatus.Enum));
            this.ErrorStringMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("ErrorStringMEVStatus", typeof(EMultiEditValueStatus.Enum));
            this.InputLabelMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("InputLabelMEVStatus", typeof(EMultiEditValueStatus.Enum));
            this.InputLabelPosMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("InputLabelPosMEVStatus", typeof(EMultiEditValueStatus.Enum));
            this.VariableTypeMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("VariableTypeMEVStatus", typeof(EMultiEditValueStatus.Enum));
            this.CellTextAlign = (EAlign.Enum)info.GetValue("CellTextAlign", typeof(EAlign.Enum));
            this.CellTextVAlign = (EAlign.Enum)info.GetValue("CellTextVAlign", typeof(EAlign.Enum));
            this.InputLabelPos = (EAlign.Enum)info.GetValue("InputLabelPos", typeof(EAlign.Enum));
            this.ErrorString = info.GetString("ErrorString");
            this.InputLabel = info.GetString("InputLabel");
        }

        #endregion
    }
}
