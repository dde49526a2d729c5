/*
 * Describes a free-format text-box answer variable: a required flag, error text, a name, and
 * minimum and maximum lengths kept as strings so that they may hold expressions. The same five
 * values travel through binary serialization, a clipboard XML element and a line-based study file,
 * and each of these paths must read them in the order it writes them. At runtime the variable is
 * registered in the symbol table and becomes a question object with min, max and optional error
 * text. It also becomes an upload symbol and an export column, whose width comes from the maximum
 * length when that is a plain integer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    [Serializable()]
    public class CFFVarText : CFFAnswerVar<CFFVarText>
    {
        /// <summary>
        /// Save writes this first, but Load accepts only the literal 1, so changing this value also
        /// needs a new case in Load.
        /// </summary>
        protected const int CurrentVersion = 1;
        public const string ClipboardXmlElementName = "ffVarText";

        /// <summary>
        /// New variables start required, with a 1 to 20 character range, empty error text and an
        /// empty name.
        /// </summary>
        public CFFVarText()
        {
            Required = true;
            MaxChars = "20";
            MinChars = "1";
            ErrorText = "";
            Name = "";
        }

        // Deserialization constructor.
        public CFFVarText(SerializationInfo info, StreamingContext context)
        {
            // Reads the same five keys that GetObjectData adds; if a key is missing from the
            // stream, SerializationInfo throws.
            Required = info.GetBoolean("Required");
            MaxChars = info.GetString("MaxChars");
            MinChars = info.GetString("MinChars");
            ErrorText = info.GetString("ErrorText");
            Name = info.GetString("Name");
        }


        private void ObjectInvariant()
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Required", this.Required);
            info.AddValue("MaxChars", this.MaxChars);
            info.AddValue("MinChars", this.MinChars);
            info.AddValue("ErrorText", this.ErrorText);
            info.AddValue("Name", this.Name );
        }

        public override string ElementName => CFFVarText.ClipboardXmlElementName;

        /// <summary>
        /// Element layout: a version attribute, then the child elements name, required, errorText,
        /// minChars and maxChars, with the boolean written as text.
        /// </summary>
        public override XElement GetElement() => new XElement(
            CFFVarText.ClipboardXmlElementName,
            new XAttribute("version", CFFVarText.CurrentVersion),
            new XElement("name", this.Name),
            new XElement("required", this.Required),
            new XElement("errorText", this.ErrorText),
            new XElement("minChars", this.MinChars),
            new XElement("maxChars", this.MaxChars));

        protected override void SetElementHandler(XElement xml)
        {
            base.SetElementHandler(xml);

            // The explicit bool conversion parses the element's text, so a missing or non-boolean
            // required element throws. Only these four children are read here, after the base
            // handler has run.
            this.Required = (bool)xml.Element("required");
            this.ErrorText = xml.Element("errorText").Text();
            this.MinChars = xml.Element("minChars").Text();
            this.MaxChars = xml.Element("maxChars").Text();
        }

        /// <summary>
        /// Kept as a string because StudyVerify checks it as a numeric expression; only a plain
        /// integer such as "20" ever becomes an export width.
        /// </summary>
        public string MaxChars
        {
            get;
            set;
        }
        public string MinChars
        {
            get;
            set;
        }
        public bool Required
        {
            get;
            set;
        }

        protected override string QstType => "OpenEndVar";

        public override EFreeFormatVariableType.Enum VariableType => EFreeFormatVariableType.Enum.TEXT;

        public override void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
        {
            // The same Name is registered twice, once with the string type and once as an open-end
            // entry.
            oTableBuilder.AddVarDef(Name, EIlType.Enum.STRING_TYPE);
            oTableBuilder.AddVarDef(Name, EIlType.Enum.OPEN_END);
        }

        public override void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            // Clears the error text on this instance itself, so a later GetQstObject adds no
            // errtxt item.
            this.ErrorText = "";
        }

        public override void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
        {
            this.PreparePreviewStudy(oOrigStudy, oTestStudy);
        }

        public override IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            CQstItemFactory qstFactory = new CQstItemFactory();
            CQstObject obj = (CQstObject)base.GetQstObject(oSymbolTables);

            // Required variables pass MinChars through as a string; optional ones always get the
            // number 0, and MinChars is ignored.
            if (this.Required)
            {
                obj.AddItem("min", qstFactory.GetNewString(this.MinChars));
            }
            else
            {
                obj.AddItem("min", qstFactory.GetNewLong(0));
            }
            obj.AddItem("max", qstFactory.GetNewString(this.MaxChars));
            // errtxt is added only for non-empty error text, after ESTEP has run that text against
            // the symbol tables.
            if (this.ErrorText != "")
            {
                obj.AddItem("errtxt", qstFactory.GetNewString(ScriptMethods.ESTEP(this.ErrorText, oSymbolTables)));
            }

            return obj;
        }

        public override void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "")
        {
            // Type text for the verifier: the enum strings for free format and text, joined by one
            // space.
            string strFullType = EQuestionType.EnumToString(EQuestionType.Enum.FREE_FORMAT) + " " + EQuestionType.EnumToString(EQuestionType.Enum.TEXT);

            CUploadSymbol symbol = new CUploadSymbol();
            symbol.SymbolUse = enumType;
            symbol.Name = Name + strLoopSuffix;
            symbol.UploadType = "text";
            symbol.IsGeneratable = true;
            symbol.Verifier = new CScriptTextVerifier { FieldType = strFullType, Min = this.MinChars, Max = this.MaxChars };
            symbol.Owner = this;
            oCallback.SendMessage("Loading upload symbol " + symbol.Name);

            // The delegate below reads these back by position: 0 is the upload tag, 1 the maximum
            // length, 2 the loop suffix and 3 the question name. Reordering this array breaks it.
            symbol.ToExportSymbolArgs = new object[] { symbol.Name, this.MaxChars, strLoopSuffix, FreeFormatQuestion.Name };
            symbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
                {
                    string strUploadTag = (string)oValues[0];
                    string strTestLoopSuffix = (string)oValues[2];
                    CQuestionManager oQuestionMgr = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
                    // The question is looked up by name through the question manager when the
                    // delegate runs, not when the symbol is loaded.
                    CFreeFormatQuestion question = (CFreeFormatQuestion)oQuestionMgr[oQuestionMgr.GetQuestionIndex((string)oValues[3])];
                    if (oRecodeMap != null)
                    {
                        // A recode map may rename the loop suffix. The export name is then built
                        // from the current Name plus that suffix, while the data tag stays the
                        // original upload name.
                        strTestLoopSuffix = oRecodeMap.RecodeLoopSuffix(Name, strTestLoopSuffix);
                    }
                    int iWidth = 0;
                    CExportSymbol oExportSymbol = new CExportSymbol();
                    oExportSymbol.Name = Name + strTestLoopSuffix;
                    oExportSymbol.ExportType = EExportType.Enum.STRING;
                    // Width is set only for fixed-width jobs with an integer maximum: "20" gives
                    // width 20, while an expression leaves the width unset.
                    if (oJob.FixedWidths && int.TryParse((string)oValues[1], out iWidth))
                    {
                        oExportSymbol.Width = iWidth;
                    }
                    oExportSymbol.VariableLabel = this.GetVariableLabel(oJob, question);
                    oExportSymbol.DataTags.Add(strUploadTag);
                    return new CExportSymbol[] { oExportSymbol }.ToList();
                };
            oSymbolTable.Add(symbol);
        }

        public override void Load(CStudyFile oStudyFile)
        {
            // Version 1 is current, so ShouldConvert is never asked; any other number throws,
            // naming the stream's line.
            int iVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> loadAction;
            bool currentVersion = false;
            switch (iVersion)
            {
                case 1:
                    loadAction = ReadStudyFileCurrentVersion;
                    currentVersion = true;
                    break;
                default:
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
            if (currentVersion || oStudyFile.ShouldConvert())
            {
                loadAction(oStudyFile);
            }
            else
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }
        }
        
        public override void Save(CStudyFile oStudyFile)
        {
            // The line order (version, required, max, min, error text, name) must match
            // ReadStudyFileCurrentVersion, which reads every line after the version.
            oStudyFile.Stream.WriteLine(CFFVarText.CurrentVersion);
            oStudyFile.Stream.WriteLine(this.Required);
            oStudyFile.Stream.WriteLine(this.MaxChars);
            oStudyFile.Stream.WriteLine(this.MinChars);
            oStudyFile.Stream.WriteLine(this.ErrorText);
            oStudyFile.Stream.WriteLine(this.Name);
        }

        protected override void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            this.Required = oStudyFile.Stream.ReadLineBoolean();
            this.MaxChars = oStudyFile.Stream.ReadLine();
            this.MinChars = oStudyFile.Stream.ReadLine();
            this.ErrorText = oStudyFile.Stream.ReadLine();
            this.Name = oStudyFile.Stream.ReadLine();
        }

        public override void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            oFile.Label2("Name");
            oFile.WriteLine(this.Name);
            oFile.Label2("Type");
            oFile.WriteLine("text (Text Box)");
            // Required and the lengths are printed only with the details setting; the error text
            // also needs the error-text setting and a non-empty value.
            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS))
            {
                oFile.Label2("Required");
                oFile.WriteLine(this.Required ? "YES" : "NO");
                if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT) && this.ErrorText != "")
                {
                    oFile.Label2("Error Text");
                    oFile.WriteLine(this.ErrorText);
                }
                oFile.Label2("Min Length");
                oFile.WriteLine(this.MinChars);
                oFile.Label2("Max Length");
                oFile.WriteLine(this.MaxChars);
            }
        }

        public override void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
        {
            string _strErrorLocation = "Free Format Variable '" + Name + "' - ";

            ScriptMethods.VerifyScriptInText(this.ErrorText, oSymbolTables, oResults, _strErrorLocation + "Error Text - ");
            // MinChars and MaxChars are checked as numeric expressions, with errors labelled as
            // minimum and maximum value.
            ScriptMethods.VerifyNumericExpression(this.MinChars, oSymbolTables, oResults, _strErrorLocation + "Minimum Value - ");
            ScriptMethods.VerifyNumericExpression(this.MaxChars, oSymbolTables, oResults, _strErrorLocation + "Maximum Value - ");
        }

        public override CFFVarText Clone()
        {
            // Copies only the five values this class keeps; CFFVarTextArea overrides this so that
            // its copy keeps the subclass type.
            CFFVarText _copy = new CFFVarText();
            _copy.ErrorText = this.ErrorText;
            _copy.MaxChars = this.MaxChars;
            _copy.MinChars = this.MinChars;
            _copy.Name = this.Name;
            _copy.Required = this.Required;
            return _copy;
        }

        public override EDataCategory.Enum Category => EDataCategory.Enum.FREE_FORMAT_TEXT;

        /// <summary>
        /// The symbol of this variable's data column: text, as wide as MaxChars when widths are fixed
        /// and MaxChars is a plain number.
        /// </summary>
        public override CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap)
        {
            CExportSymbol oSymbol = new CExportSymbol { Name = strExportName, ExportType = EExportType.Enum.STRING };
            int iWidth;
            if (oProfile.FixedWidths && int.TryParse(MaxChars, out iWidth))
            {
                oSymbol.Width = iWidth;
            }
            oSymbol.VariableLabel = GetVariableLabel(oProfile, FreeFormatQuestion);
            return oSymbol;
        }
    }
}
