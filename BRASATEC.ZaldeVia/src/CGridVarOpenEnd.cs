/*
 * Holds the settings of a grid variable whose cells take typed text. The code says so through
 * VariableType, which always reports OPEN_END, and through the "text" upload symbols it creates.
 * The settings cover alignment, an input label, minimum and maximum character counts, single or
 * multiple lines, a required flag, width, height and error text. The same values are persisted
 * three ways: .NET custom serialization that also carries the multi-edit statuses, versioned
 * clipboard XML, and a line-based study file with a reader for an older layout. For editing
 * several variables together, CombineForMultiEdit builds a template in which any field that
 * differs is marked UNDEFINED, and SaveFromMultiEdit later copies back only the fields marked
 * CHANGED. The class also emits upload symbols that turn into export symbols later, a CQstObject,
 * script checks for its texts and a printed summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Together with GetObjectData and the (SerializationInfo, StreamingContext) constructor, this
    /// attribute gives custom serialization, so the key names in those two members must stay
    /// identical.
    /// </summary>
    [Serializable()]
    public class CGridVarOpenEnd : DataClipboardModel<CGridVarOpenEnd>, IGridVariable, IExtenderItem, IClipboardXml
    {

        /// <summary>
        /// Writes every value and every multi-edit status under a fixed key. Unlike the clipboard
        /// XML and the study file, this path also keeps the MEV statuses, so a pending multi-edit
        /// state survives a serialization round trip.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The twelve status keys come first and the eleven value keys follow. Order does not
            // matter to SerializationInfo, but each key must match a read in the deserializing
            // constructor.
            info.AddValue("CellTextAlignMEVStatus", CellTextAlignMEVStatus);
            info.AddValue("CellTextVAlignMEVStatus", CellTextVAlignMEVStatus);
            info.AddValue("WidthMEVStatus", WidthMEVStatus);
            info.AddValue("ErrorStringMEVStatus", ErrorStringMEVStatus);
            info.AddValue("InputLabelMEVStatus", InputLabelMEVStatus);
            info.AddValue("InputLabelPosMEVStatus", InputLabelPosMEVStatus);
            info.AddValue("MaxCharsMEVStatus", MaxCharsMEVStatus);
            info.AddValue("MinCharsMEVStatus", MinCharsMEVStatus);
            info.AddValue("MultiLineMEVStatus", MultiLineMEVStatus);
            info.AddValue("RequireResponseMEVStatus", RequireResponseMEVStatus);
            info.AddValue("HeightMEVStatus", HeightMEVStatus);
            info.AddValue("VariableTypeMEVStatus", VariableTypeMEVStatus);
            info.AddValue("MultiLine", MultiLine);
            info.AddValue("RequireResponse", RequireResponse);
            info.AddValue("CellTextAlign", CellTextAlign);
            info.AddValue("CellTextVAlign", CellTextVAlign);
            info.AddValue("InputLabelPos", InputLabelPos);
            info.AddValue("MaxChars", MaxChars);
            info.AddValue("MinChars", MinChars);
            info.AddValue("Width", Width);
            info.AddValue("Height", Height);
            info.AddValue("ErrorString", ErrorString);
            info.AddValue("InputLabel", InputLabel);
        }
        
        /// <summary>
        /// Rebuilds an instance from the keys written by GetObjectData. SerializationInfo.GetValue
        /// and the typed getters throw SerializationException when a key is absent, so data lacking
        /// any of these 23 keys cannot be read.
        /// </summary>
        public CGridVarOpenEnd(SerializationInfo info, StreamingContext context)
        {
            // Enums are fetched with GetValue plus a cast because SerializationInfo has no typed
            // getter for an enum.
            CellTextAlignMEVStatus = (EMultiEditValueStatus.Enum) info.GetValue("CellTextAlignMEVStatus", typeof(EMultiEditValueStatus.Enum));
            CellTextVAlignMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("CellTextVAlignMEVStatus", typeof(EMultiEditValueStatus.Enum));
            WidthMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("WidthMEVStatus", typeof(EMultiEditValueStatus.Enum));
            ErrorStringMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("ErrorStringMEVStatus", typeof(EMultiEditValueStatus.Enum));
            InputLabelMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("InputLabelMEVStatus", typeof(EMultiEditValueStatus.Enum));
            InputLabelPosMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("InputLabelPosMEVStatus", typeof(EMultiEditValueStatus.Enum));
            MaxCharsMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("MaxCharsMEVStatus", typeof(EMultiEditValueStatus.Enum));
            MinCharsMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("MinCharsMEVStatus", typeof(EMultiEditValueStatus.Enum));
            MultiLineMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("MultiLineMEVStatus", typeof(EMultiEditValueStatus.Enum));
            RequireResponseMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("RequireResponseMEVStatus", typeof(EMultiEditValueStatus.Enum));
            HeightMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("HeightMEVStatus", typeof(EMultiEditValueStatus.Enum));
            VariableTypeMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("VariableTypeMEVStatus", typeof(EMultiEditValueStatus.Enum));
            // Booleans, ints and strings use the typed getters, which match the AddValue overloads
            // chosen by the property types.
            MultiLine = info.GetBoolean("MultiLine");
            RequireResponse = info.GetBoolean("RequireResponse");
            CellTextAlign = (EAlign.Enum)info.GetValue("CellTextAlign", typeof(EAlign.Enum));
            CellTextVAlign = (EAlign.Enum)info.GetValue("CellTextVAlign", typeof(EAlign.Enum));
            InputLabelPos = (EAlign.Enum)info.GetValue("InputLabelPos", typeof(EAlign.Enum));
            MaxChars = info.GetInt32("MaxChars");
            MinChars = info.GetInt32("MinChars");
            Width = info.GetString("Width");
            Height = info.GetString("Height");
            ErrorString = info.GetString("ErrorString");
            InputLabel = info.GetString("InputLabel");
        }

        /// <summary>
        /// These defaults are the starting state for a new variable, for Clone and for the template
        /// built in CombineForMultiEdit. Any field that a later step does not assign keeps the
        /// value set here.
        /// </summary>
        public CGridVarOpenEnd()
        {
            // NORMAL is the plain status. CombineForMultiEdit moves a status to UNDEFINED, and
            // SaveFromMultiEdit only acts on CHANGED.
            CellTextAlignMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            CellTextVAlignMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            WidthMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            ErrorStringMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            InputLabelMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            InputLabelPosMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            MaxCharsMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            MinCharsMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            MultiLineMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            RequireResponseMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            HeightMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
            VariableTypeMEVStatus = EMultiEditValueStatus.Enum.NORMAL;

            MultiLine = false;
            // A new variable is required by default. In GetQstObject this makes "min" equal
            // MinChars (1 here) and not 0.
            RequireResponse = true;
            CellTextAlign = EAlign.Enum.DEFAULT;
            CellTextVAlign = EAlign.Enum.DEFAULT;
            InputLabelPos = EAlign.Enum.LEFT;
            // With the defaults MinChars 1 and MaxChars 3000, a response must be 1 to 3000
            // characters long. The same numbers feed the upload verifier and the QST min/max.
            MaxChars = 3000;
            MinChars = 1;
            // Empty strings mean "not set". GetQstObject skips input_width, input_height and
            // errtxt when they are empty, and PrintToFile skips empty error text and input labels.
            Width = "";
            Height = "";
            ErrorString = "";
            InputLabel = "";
        }

        //************************************************
        //  ClipboardXml
        //************************************************
        private const int CurrentVersion = 2;
        /// <summary>
        /// The clipboard XML version is counted apart from the study file's CurrentVersion (2).
        /// SetElement accepts only XML whose version attribute equals this string.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "1";

        /// <summary>
        /// Root element name of the clipboard XML. SetElement compares the incoming root name with
        /// it and ignores anything else.
        /// </summary>
        public const string ClipboardXmlElementName = "gridVarOpenEnd";

        public override string ElementName
        {
            get
            {
                return ClipboardXmlElementName;
            }
        }

        /// <summary>
        /// Builds the clipboard XML from the eleven setting values. The enums go in through
        /// XElement's ToString, so they appear as member names that SetElement reads back with
        /// Enum.Parse. No MEV status is written, so a paste always yields plain values.
        /// </summary>
        public override System.Xml.Linq.XElement GetElement()
        {
            return new System.Xml.Linq.XElement(ClipboardXmlElementName,
                new System.Xml.Linq.XAttribute("version", ClipboardXmlCurrentVersion),
                new System.Xml.Linq.XElement("requireResponse", RequireResponse),
                new System.Xml.Linq.XElement("multiLine", MultiLine),
                new System.Xml.Linq.XElement("cellTextAlign", CellTextAlign),
                new System.Xml.Linq.XElement("cellTextVAlign", CellTextVAlign),
                new System.Xml.Linq.XElement("inputLabelPos", InputLabelPos),
                new System.Xml.Linq.XElement("width", Width),
                new System.Xml.Linq.XElement("minChars", MinChars),
                new System.Xml.Linq.XElement("maxChars", MaxChars),
                new System.Xml.Linq.XElement("height", Height),
                new System.Xml.Linq.XElement("errorString", ErrorString),
                new System.Xml.Linq.XElement("inputLabel", InputLabel)
            );
        }

        public override void SetElement(System.Xml.Linq.XElement xml)
        {
            // When the root name or the version does not match, the method returns and leaves
            // every property unchanged. A missing version attribute would make .Attribute(...)
            // return null, so that attribute is required.
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                // The explicit XElement casts to bool and int need the element to exist. So
                // requireResponse, multiLine, minChars and maxChars are required in the XML, while
                // the three alignment elements below are optional.
                RequireResponse = (bool)xml.Element("requireResponse");
                MultiLine = (bool)xml.Element("multiLine");

                // Each alignment element is optional: when it is absent, the current value stays.
                // When it is present, Enum.Parse needs a member name of EAlign.Enum, as GetElement
                // writes it, or it throws.
                var tmpElement = xml.Element("cellTextAlign");
                if (tmpElement != null) CellTextAlign = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), tmpElement.Value);
                tmpElement = xml.Element("cellTextVAlign");
                if (tmpElement != null) CellTextVAlign = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), tmpElement.Value);
                tmpElement = xml.Element("inputLabelPos");
                if (tmpElement != null) InputLabelPos = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), tmpElement.Value);

                // The four string settings go through XElementHelper.Text, where an element that
                // is absent or empty is handled.
                Width = XElementHelper.Text(xml.Element("width"));
                // The character limits are read between the width and height strings, matching the
                // order GetElement writes them, although XML lookup by name does not depend on
                // that order.
                MinChars = (int)xml.Element("minChars");
                MaxChars = (int)xml.Element("maxChars");
                Height = XElementHelper.Text(xml.Element("height"));
                ErrorString = XElementHelper.Text(xml.Element("errorString"));
                InputLabel = XElementHelper.Text(xml.Element("inputLabel"));
            }
        }

        //****************************************************
        //  IGridVariable Interface
        //****************************************************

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

        /// <summary>
        /// This and the other explicit IGridVariable members only forward to the public
        /// auto-properties. Code that holds the variable as IGridVariable and code that holds it as
        /// CGridVarOpenEnd therefore read and write the same storage.
        /// </summary>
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
        /// Read-only view of RequireResponse for IGridVariable callers. Changing it goes through
        /// RequireResponse itself.
        /// </summary>
        public bool Required
        {
            get
            {
                return this.RequireResponse;
            }
        }

        /// <summary>
        /// Always OPEN_END. CombineForMultiEdit and SaveFromMultiEdit test this value on the other
        /// variable to decide whether the cast to CGridVarOpenEnd applies.
        /// </summary>
        public EGridVariableType.Enum VariableType
        {
            get
            {
                return EGridVariableType.Enum.OPEN_END;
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
        /// Routes the interface Clone to the typed Clone below, so the result is always a
        /// CGridVarOpenEnd.
        /// </summary>
        IGridVariable IGridVariable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Merges this variable with another into a new template for a multi-edit dialog. A field
        /// shared by both is copied, and a field that differs keeps the template's default value
        /// with its status set to UNDEFINED. VariableTypeMEVStatus is not touched here.
        /// </summary>
        public IGridVariable CombineForMultiEdit(IGridVariable oVariable)
        {
            IGridVariable oReturn;

            // The typed fields are compared only when the other variable is also OPEN_END.
            // Otherwise the result is a CGridVar, and only the five fields common to IGridVariable
            // are merged below.
            if (oVariable.VariableType == EGridVariableType.Enum.OPEN_END)
            {
                CGridVarOpenEnd oTypedReturn;
                CGridVarOpenEnd oTypedVariable;

                // The template starts from constructor defaults, so a differing field shows that
                // default. For example, Width "100" against "" leaves the template's Width as ""
                // with WidthMEVStatus UNDEFINED.
                oTypedReturn = new CGridVarOpenEnd();
                oTypedVariable = (CGridVarOpenEnd)oVariable;
                // Width and Height are strings compared with the string == operator, so values
                // that differ only in case, such as "50PX" and "50px", count as different.
                if (this.Width == oTypedVariable.Width)
                    oTypedReturn.Width = this.Width;
                else
                    oTypedReturn.WidthMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                if (this.MaxChars == oTypedVariable.MaxChars)
                    oTypedReturn.MaxChars = this.MaxChars;
                else
                    oTypedReturn.MaxCharsMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                if (this.MinChars == oTypedVariable.MinChars)
                    oTypedReturn.MinChars = this.MinChars;
                else
                    oTypedReturn.MinCharsMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                if (this.MultiLine == oTypedVariable.MultiLine)
                    oTypedReturn.MultiLine = this.MultiLine;
                else
                    oTypedReturn.MultiLineMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                if (this.RequireResponse == oTypedVariable.RequireResponse)
                    oTypedReturn.RequireResponse = this.RequireResponse;
                else
                    oTypedReturn.RequireResponseMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
                if (this.Height == oTypedVariable.Height)
                    oTypedReturn.Height = this.Height;
                else
                    oTypedReturn.HeightMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;

                oReturn = oTypedReturn;
            }
            else
            {
                oReturn = new CGridVar();
            }

            // The shared IGridVariable fields are merged for either kind of result through the
            // interface. For example, alignments LEFT and DEFAULT leave oReturn's CellTextAlign at
            // its default and set its CellTextAlignMEVStatus to UNDEFINED.
            if (this.CellTextAlign == oVariable.CellTextAlign)
                oReturn.CellTextAlign = this.CellTextAlign;
            else
                oReturn.CellTextAlignMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            if (this.CellTextVAlign == oVariable.CellTextVAlign)
                oReturn.CellTextVAlign = this.CellTextVAlign;
            else
                oReturn.CellTextVAlignMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            if (this.ErrorString == oVariable.ErrorString)
                oReturn.ErrorString = this.ErrorString;
            else
                oReturn.ErrorStringMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            if (this.InputLabel == oVariable.InputLabel)
                oReturn.InputLabel = this.InputLabel;
            else
                oReturn.InputLabelMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
            if (this.InputLabelPos == oVariable.InputLabelPos)
                oReturn.InputLabelPos = this.InputLabelPos;
            else
                oReturn.InputLabelPosMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;

            return oReturn;
        }

        /// <summary>
        /// The interface method forwards to the public CopySettings, which also copies the MEV
        /// statuses.
        /// </summary>
        void IGridVariable.CopySettings(IGridVariable oVariable)
        {
            CopySettings(oVariable);
        }

        public void PrepareForMultiEditDlg()
        {
        }

        /// <summary>
        /// Empties ErrorString on this instance. The two study arguments play no part in that.
        /// </summary>
        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            ErrorString = "";
        }

        /// <summary>
        /// Writes back from a multi-edit template only the fields whose status on the template is
        /// CHANGED. UNDEFINED and NORMAL fields leave this variable's value as it was.
        /// </summary>
        public void SaveFromMultiEdit(IGridVariable oVariable)
        {
            if (oVariable.CellTextAlignMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                this.CellTextAlign = oVariable.CellTextAlign;
            if (oVariable.CellTextVAlignMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                this.CellTextVAlign = oVariable.CellTextVAlign;
            if (oVariable.ErrorStringMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                this.ErrorString = oVariable.ErrorString;
            if (oVariable.InputLabelMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                this.InputLabel = oVariable.InputLabel;
            if (oVariable.InputLabelPosMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                this.InputLabelPos = oVariable.InputLabelPos;
            // The typed fields come back only from an OPEN_END template. A template of another
            // type leaves Width, the character limits, MultiLine, RequireResponse and Height
            // unchanged.
            if (oVariable.VariableType == EGridVariableType.Enum.OPEN_END)
            {
                CGridVarOpenEnd oTypedVariable = (CGridVarOpenEnd)oVariable;

                if (oTypedVariable.WidthMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                    this.Width = oTypedVariable.Width;
                if (oTypedVariable.MaxCharsMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                    this.MaxChars = oTypedVariable.MaxChars;
                if (oTypedVariable.MinCharsMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                    this.MinChars = oTypedVariable.MinChars;
                if (oTypedVariable.MultiLineMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                    this.MultiLine = oTypedVariable.MultiLine;
                if (oTypedVariable.RequireResponseMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                    this.RequireResponse = oTypedVariable.RequireResponse;
                if (oTypedVariable.HeightMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
                    this.Height = oTypedVariable.Height;
            }
        }

        /// <summary>
        /// Checks the scripts embedded in the error text and in the input label against the symbol
        /// tables. Each result is labelled with the caller's prefix plus the name of the text it
        /// came from.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lPage, CVerifyResultCollection oResults, EGridDirection.Enum enumVariableDir, EListType.Enum enumSubVarListType, int lNumSubVars, string strErrorPrefix, string strQuestName)
        {
            ScriptMethods.VerifyScriptInText(ErrorString, oSymbolTables, oResults, strErrorPrefix + "Error Text - ");
            ScriptMethods.VerifyScriptInText(InputLabel, oSymbolTables, oResults, strErrorPrefix + "Cell Input Labels - ");
        }

        /// <summary>
        /// Adds one "text" upload symbol per sub-variable, so lNumSubVars of 0 or less adds
        /// nothing. Each symbol gets a delegate that later builds its export symbol from the
        /// argument array stored next to it.
        /// </summary>
        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, CGridQuestion oOwner, int iVariableIdx, CPredefinedList oVarsPList, CPredefinedList oSubVarsPList, int lNumSubVars, string strLoopSuffix = "")
        {
            CUploadSymbol oUploadSymbol;
            string strFieldType;

            // The field type is the GRID and OPEN_END names joined by one space, and every
            // verifier created below shares it.
            strFieldType = EQuestionType.EnumToString(EQuestionType.Enum.GRID) + " " +
                           EQuestionType.EnumToString(EQuestionType.Enum.OPEN_END);

            for (int i = 0; i < lNumSubVars; i++)
            {
                oUploadSymbol = new CUploadSymbol();

                oUploadSymbol.SymbolUse = enumType;
                // Indices are passed to GetGridVarName as 1-based (iVariableIdx + 1, i + 1), and
                // the loop suffix is appended after the generated name.
                oUploadSymbol.Name = ScriptMethods.GetGridVarName(oOwner.VariableDir, oOwner.Name, iVariableIdx + 1, i + 1) + strLoopSuffix;
                oUploadSymbol.UploadType = "text";
                oUploadSymbol.IsGeneratable = true;
                // The verifier captures MinChars, MaxChars and MultiLine as they are now, so later
                // edits to this variable do not reach symbols already created.
                oUploadSymbol.Verifier = new CTextVerifier() { FieldType = strFieldType, Min = this.MinChars, Max = this.MaxChars, MultiLine = this.MultiLine };
                oUploadSymbol.Owner = oOwner;

                oCallback.SendMessage("Loading upload symbol " + oUploadSymbol.Name);
                // The delegate unpacks this array by position (0 through 6), so the order of these
                // elements and the index reads inside the delegate must change together.
                oUploadSymbol.ToExportSymbolArgs = new object[] {
                                                    oUploadSymbol.Name,
                                                    oVarsPList,
                                                    oSubVarsPList,
                                                    iVariableIdx,
                                                    i,
                                                    oOwner,
                                                    strLoopSuffix
                                                };
                // Runs at export time, apart from this loop. Its inputs come from oValues and not
                // from the loop variables. It still reads this.MaxChars, so the export width
                // follows the variable's value at export time.
                oUploadSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                {
                    string strOriginalName = (string)oValues[0];
                    CPredefinedList oVarsPList2 = (CPredefinedList)oValues[1];
                    CPredefinedList oSubVarsPList2 = (CPredefinedList)oValues[2];
                    int iVIdx = (int)oValues[3];
                    int iSVIdx = (int)oValues[4];
                    CGridQuestion oOwner2 = (CGridQuestion)oValues[5];
                    string strLoopSuffix2 = (string)oValues[6];

                    CExportSymbol oNewSymbol;
                    int lNewVarIdx, lNewSubVarIdx;

                    oNewSymbol = new CExportSymbol();
                    // Gets the recoded row and column indices from the owning question, which may
                    // renumber them through the recode map.
                    oOwner2.GetRecodeValues(oRecodeMap, iVIdx, iSVIdx, oVarsPList2, oSubVarsPList2, out lNewVarIdx, out lNewSubVarIdx);

                    // With no recode map, the stored loop suffix is used as is.
                    if (oRecodeMap != null) strLoopSuffix2 = oRecodeMap.RecodeLoopSuffix(oOwner2.Name, strLoopSuffix2);
                    // Builds the export name from the recoded indices. For example, owner "Q5",
                    // recoded indices 2 and 3 and an empty suffix give "Q5_r2_c3".
                    oNewSymbol.Name = oOwner2.Name + "_r" + lNewVarIdx + "_c" + lNewSubVarIdx + strLoopSuffix2;

                    oNewSymbol.ExportType = EExportType.Enum.STRING;
                    // A width is set only for jobs with fixed widths, and then it is the maximum
                    // response length.
                    if (oJob.FixedWidths) oNewSymbol.Width = this.MaxChars;
                    // The label text is looked up with the original indices iVIdx and iSVIdx, not
                    // with the recoded ones.
                    oNewSymbol.VariableLabel = oOwner2.GetVariableLabel(oJob, oVarsPList2[iVIdx].Label + " " + oSubVarsPList2[iSVIdx].Label + " ");


                    // Tags the export symbol with the upload symbol's original name, which links
                    // the two.
                    oNewSymbol.DataTags.Add(strOriginalName);
                    return new CExportSymbol[] { oNewSymbol }.ToList();
                };
                oSymbolTable.Add(oUploadSymbol);
            }
        }

        /// <summary>
        /// Builds a CQstObject of type "OpenEndVar" from the settings. Optional entries are added
        /// only when their source value is set.
        /// </summary>
        public IQstItem GetQstObject(string strQuestionName, CSymbolTables oSymbolTables)
        {
            CQstItemFactory oFactory;
            CQstObject oResult;

            oFactory = new CQstItemFactory();
            oResult = new CQstObject();

            oResult.QstType = "OpenEndVar";
            oResult.AddItem("name", oFactory.GetNewString(strQuestionName));
            // MultiLine picks the "free" input type, and single-line picks "fixed".
            string temp = MultiLine ? "free" : "fixed";
            oResult.AddItem("type", oFactory.GetNewString(temp));
            // A variable that is not required exports a minimum of 0 whatever MinChars holds. For
            // example, RequireResponse false with MinChars 5 gives min 0, and true gives 5.
            oResult.AddItem("min", RequireResponse ? oFactory.GetNewLong(MinChars) : oFactory.GetNewLong(0));
            oResult.AddItem("max", oFactory.GetNewLong(MaxChars));
            if (Width != "") oResult.AddItem("input_width", oFactory.GetNewString(Width));
            // A height is emitted only for multi-line input, so a Height set on a single-line
            // variable is dropped here.
            if (MultiLine && Height != "") oResult.AddItem("input_height", oFactory.GetNewString(Height));
            // The error text is passed through ScriptMethods.ESTEP with the symbol tables before
            // it is stored.
            if (ErrorString != "") oResult.AddItem("errtxt", oFactory.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));

            return oResult;
        }

        //****************************************************
        //  File Loading/Saving
        //****************************************************

        public override void Load(CStudyFile oStudyFile)
        {
            // The first line of the block is the format version, which selects the reader. Version
            // 1 counts as an old format that must be converted, and version 2 is read directly.
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oRead;
            bool convert = true;
            switch (lVersion)
            {
                case 1:
                    oRead = ReadStudyFileVersion1;
                    break;
                case 2:
                    oRead = ReadStudyFileCurrentVersion;
                    convert = false;
                    break;
                default:
                    // An unknown version stops the load and reports the stream's current line.
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
            // Reading an old format needs the study file's consent through ShouldConvert. A
            // refusal throws StudyConversionCancelException before anything is read.
            if (convert && !(oStudyFile.ShouldConvert()))
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }
            oRead(oStudyFile);
        }

        /// <summary>
        /// Writes the version line followed by the eleven values. ReadStudyFileCurrentVersion reads
        /// them back in exactly this order, so a field added here must be added there in the same
        /// place and CurrentVersion raised.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);

            oStudyFile.Stream.WriteLine(RequireResponse);
            oStudyFile.Stream.WriteLine(MultiLine);
            // Enums are stored as their integer values, so renumbering EAlign.Enum would change
            // what existing files load as.
            oStudyFile.Stream.WriteLine((int)CellTextAlign);
            oStudyFile.Stream.WriteLine((int)CellTextVAlign);
            oStudyFile.Stream.WriteLine((int)InputLabelPos);
            oStudyFile.Stream.WriteLine(Width);
            oStudyFile.Stream.WriteLine(MaxChars);
            oStudyFile.Stream.WriteLine(MinChars);
            oStudyFile.Stream.WriteLine(Height);
            oStudyFile.Stream.WriteLine(ErrorString);
            // The input label is written as a text block, unlike the single-line fields above, and
            // it comes last.
            oStudyFile.Stream.WriteTextBlock(InputLabel);
        }

        /// <summary>
        /// Mirror of Save after the version line. It reads the same eleven values in the same order
        /// and casts the integers back to EAlign.Enum.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            MultiLine = oStudyFile.Stream.ReadLineBoolean();
            CellTextAlign = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();
            CellTextVAlign = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();
            InputLabelPos = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();
            Width = oStudyFile.Stream.ReadLine();
            MaxChars = oStudyFile.Stream.ReadLineInt32();
            MinChars = oStudyFile.Stream.ReadLineInt32();
            Height = oStudyFile.Stream.ReadLine();
            ErrorString = oStudyFile.Stream.ReadLine();
            InputLabel = oStudyFile.Stream.ReadTextBlock();
        }

        //****************************************************
        //  Study Data Conversion
        //****************************************************

        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // The version-1 layout is a boolean, eight integer lines, the error text line and a
            // text block. Only RequireResponse, InputLabelPos, MaxChars, MinChars, ErrorString and
            // InputLabel are taken from it, and each other line is read only to advance the
            // stream.
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            InputLabelPos = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            MaxChars = oStudyFile.Stream.ReadLineInt32();
            MinChars = oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            // MultiLine, CellTextAlign, CellTextVAlign, Width and Height are not assigned by this
            // reader, so they keep whatever values the instance held before Load.
            ErrorString = oStudyFile.Stream.ReadLine();
            InputLabel = oStudyFile.Stream.ReadTextBlock();
        }

        //****************************************************
        //   Print Settings to File
        //****************************************************

        public void PrintToFile(IPrintToFile oFile, System.Collections.Hashtable dictSettings, bool bForce)
        {
            // The type line always appears. Everything else needs the question-settings-details
            // key in dictSettings.
            oFile.Label2("Type");
            oFile.WriteText("Open-End");
            oFile.WriteLine(MultiLine == false ? " (single line)" : " (multiple lines)");

            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS))
            {
                oFile.Label2("Required");
                oFile.WriteLine(RequireResponse ? "YES" : "NO");

                // Error text needs both the error-text key and a non-empty string. Input labels
                // need only a non-empty string.
                if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT) && ErrorString != "")
                {
                    oFile.Label2("Error Text");
                    oFile.WriteLine(ErrorString);
                }

                if (InputLabel != "")
                {
                    oFile.Label2("Cell Input Labels");
                    oFile.WriteLine(InputLabel);
                }

                // The character limits print whenever details are on, even when RequireResponse is
                // NO and the QST minimum would be 0.
                oFile.Label2("Min Characters");
                oFile.WriteLine(MinChars.ToString());
                oFile.Label2("Max Characters");
                oFile.WriteLine(MaxChars.ToString());
            }
        }

        /// <summary>
        /// Copies the eleven values into a new instance. The MEV statuses are not copied, so the
        /// clone's statuses are the constructor's NORMAL.
        /// </summary>
        public override CGridVarOpenEnd Clone()
        {
            return new CGridVarOpenEnd()
            {
                CellTextAlign = this.CellTextAlign,
                CellTextVAlign = this.CellTextVAlign,
                Height = this.Height,
                ErrorString = this.ErrorString,
                InputLabel = this.InputLabel,
                InputLabelPos = this.InputLabelPos,
                MaxChars = this.MaxChars,
                MinChars = this.MinChars,
                MultiLine = this.MultiLine,
                RequireResponse = this.RequireResponse,
                Width = this.Width
            };
        }

        /// <summary>
        /// Copies the common IGridVariable values together with their MEV statuses. The typed
        /// values and statuses are copied as well when the source's simple type name equals this
        /// one's.
        /// </summary>
        public void CopySettings(IGridVariable oGridVar)
        {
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
            // Types are matched by simple name, so a subclass with another name copies only the
            // common fields above.
            if (oGridVar.GetType().Name == this.GetType().Name)
            {
                CGridVarOpenEnd cgridVar = (CGridVarOpenEnd)oGridVar;
                Width = cgridVar.Width;
                WidthMEVStatus = cgridVar.WidthMEVStatus;
                MaxChars = cgridVar.MaxChars;
                MaxCharsMEVStatus = cgridVar.MaxCharsMEVStatus;
                MinChars = cgridVar.MinChars;
                MinCharsMEVStatus = cgridVar.MinCharsMEVStatus;
                MultiLine = cgridVar.MultiLine;
                MultiLineMEVStatus = cgridVar.MultiLineMEVStatus;
                RequireResponse = cgridVar.RequireResponse;
                RequireResponseMEVStatus = cgridVar.RequireResponseMEVStatus;
                Height = cgridVar.Height;
                HeightMEVStatus = cgridVar.HeightMEVStatus;
            }
        }

        /// <summary>
        /// Each setting has its own MEV status. CombineForMultiEdit sets UNDEFINED on values that
        /// differ, SaveFromMultiEdit copies a value back only when its status is CHANGED, and only
        /// GetObjectData persists the statuses.
        /// </summary>
        public EMultiEditValueStatus.Enum CellTextAlignMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum CellTextVAlignMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum WidthMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum ErrorStringMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum InputLabelMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum InputLabelPosMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum MaxCharsMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum MinCharsMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum MultiLineMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum RequireResponseMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum HeightMEVStatus { get; set; }

        public EMultiEditValueStatus.Enum VariableTypeMEVStatus { get; set; }

        public EAlign.Enum CellTextAlign { get; set; }

        public EAlign.Enum CellTextVAlign { get; set; }

        public string ErrorString { get; set; }

        /// <summary>
        /// Height is free text, like Width. GetQstObject emits it only for multi-line variables
        /// with a non-empty value.
        /// </summary>
        public string Height { get; set; }

        public string InputLabel { get; set; }

        public EAlign.Enum InputLabelPos { get; set; }

        /// <summary>
        /// MaxChars becomes the verifier's Max, the QST "max" and the export width for jobs with
        /// fixed widths.
        /// </summary>
        public int MaxChars { get; set; }

        /// <summary>
        /// MinChars reaches the QST output only when RequireResponse is true, but the upload
        /// verifier always receives it.
        /// </summary>
        public int MinChars { get; set; }

        public bool MultiLine { get; set; }

        public bool RequireResponse { get; set; }

        public string Width { get; set; }
    }
}
