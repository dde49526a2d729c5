/*
 * Holds one numeric question of a study and turns its settings into each form the wider program
 * asks for: a versioned line-based study file, clipboard XML, .NET serialization, a tree of Qst
 * items for the generated questionnaire, upload and export symbols, translation units, print
 * output and verification results. Load picks a reader by the version number at the head of the
 * record, and the current reader must stay in step, field for field, with Save. The skip array in
 * m_oSkips is shared by printing, output, verification, messages and cloning, and is told the
 * current Name before verification and on each read through Skips. PreparePreviewStudy rewrites
 * this instance in place rather than producing a copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CNumericQuestion : DataClipboardModel<CNumericQuestion>, IPrintStudy, IQuestion, IClipboardXml, ITranslatable, IDataOwner, ISerializable
    {
        /// <summary>
        /// Version number that Save writes first; Load reads it with ReadStudyFileCurrentVersion
        /// only when it equals 4, so raising it needs a new case there and a reader for the older
        /// layout.
        /// </summary>
        private const int m_lCurrentVersion = 4;
        /// <summary>
        /// Backing store for Skips; every other member uses it directly and so bypasses the
        /// SetSkipsFrom call in the getter.
        /// </summary>
        private CSkipArray m_oSkips;
        /// <summary>
        /// SetElement accepts XML only when its version attribute equals this exact string, so a
        /// change here makes older clipboard data be ignored.
        /// </summary>
        private const String ClipboardXmlCurrentVersion = "1";
        public const String ClipboardXmlElementName = "numericQuestion";

        /// <summary>
        /// Every string starts non-null so that the != "" and Trim checks elsewhere can run on a
        /// fresh question; the bounds 0 and 100 are the same values PreparePreviewStudy falls back
        /// to.
        /// </summary>
        public CNumericQuestion()
        {
            QstOffset = 0;
            AllowDecimal = false;
            CallJavaScript = false;
            RequireResponse = true;
            JavaScriptCallOrder = EJavaScriptCallOrder.Enum.AFTER;
            QuestionPosition = EAlign.Enum.LEFT;
            FooterText = new CFormattedText();
            Header1Text = new CFormattedText();
            Header2Text = new CFormattedText();
            QuestionPS = new CPrintSettings();
            QuestionText = new CFormattedText();
            m_oSkips = new CSkipArray();
            ErrorString = "";
            HtmlHead = "";
            InputBoxWidth = "";
            JavaScript = "";
            MaxValue = "100";
            MinValue = "0";
            NAValue = "";
            Name = "";
            QuestWidth = "";
        }

        /// <summary>
        /// Reads back exactly the keys GetObjectData writes, with the same names and types; a key
        /// added on one side must be added on the other or GetValue/GetString will fail for that
        /// key.
        /// </summary>
        public CNumericQuestion(SerializationInfo info, StreamingContext context)
        {
            QstOffset = info.GetInt32("QstOffset");
            AllowDecimal = info.GetBoolean("AllowDecimal");
            CallJavaScript = info.GetBoolean("CallJavaScript");
            RequireResponse = info.GetBoolean("RequireResponse");
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)info.GetValue("JavaScriptCallOrder", typeof(EJavaScriptCallOrder.Enum));
            QuestionPosition = (EAlign.Enum)info.GetValue("QuestionPosition", typeof(EAlign.Enum));
            FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
            Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
            Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
            QuestionPS = (CPrintSettings)info.GetValue("QuestionPS", typeof(CPrintSettings));
            QuestionText = (CFormattedText)info.GetValue("QuestionText", typeof(CFormattedText));
            m_oSkips = (CSkipArray)info.GetValue("m_oSkips", typeof(CSkipArray));
            ErrorString = info.GetString("ErrorString");
            HtmlHead = info.GetString("HtmlHead");
            InputBoxWidth = info.GetString("InputBoxWidth");
            JavaScript = info.GetString("JavaScript");
            MaxValue = info.GetString("MaxValue");
            MinValue = info.GetString("MinValue");
            NAValue = info.GetString("NAValue");
            Name = info.GetString("Name");
            QuestWidth = info.GetString("QuestWidth");
        }

        public int CiWSize { get { return 1; } }

        public bool IsClipboardable { get { return true; } }

        #region IQuestion Members

        public int QstOffset { get; set; }

        public bool AllowDecimal { get; set; }

        public bool CallJavaScript { get; set; }

        public string ErrorString { get; set; }

        public CFormattedText FooterText { get; set; }

        public CFormattedText Header1Text { get; set; }

        public CFormattedText Header2Text { get; set; }

        public string HtmlHead { get; set; }

        public string InputBoxWidth { get; set; }

        public string JavaScript { get; set; }

        public EJavaScriptCallOrder.Enum JavaScriptCallOrder { get; set; }

        public string MaxValue { get; set; }

        public string MinValue { get; set; }

        public string NAValue { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Explicit interface member that forwards to the public Name, so both views read and write
        /// one value.
        /// </summary>
        string IQuestion.Name
        {
            get { return Name; }
            set { Name = value; }
        }

        public string QuestWidth { get; set; }

        public EAlign.Enum QuestionPosition { get; set; }

        public CPrintSettings QuestionPS { get; set; }

        public CFormattedText QuestionText { get; set; }

        public bool RequireResponse { get; set; }

        /// <summary>
        /// Fixed at NUMERIC whatever the settings, and not stored in any of the saved forms.
        /// </summary>
        public EQuestionType.Enum QuestionType
        {
            get
            {
                return EQuestionType.Enum.NUMERIC;
            }
        }

        /// <summary>
        /// The getter passes the current Name to the array before handing it out, so a rename is
        /// seen by any caller that goes through this property.
        /// </summary>
        public CSkipArray Skips
        {
            get
            {
                m_oSkips.SetSkipsFrom(Name);
                return m_oSkips;
            }
            set
            {
                m_oSkips = value;
            }
        }

        CSkipArray IQuestion.Skips
        {
            get
            {
                return this.Skips;
            }
            set
            {
                this.Skips = value;
            }
        }

        /// <summary>
        /// Adds one node per question, named after the question; SetTreeViewNodes later takes nodes
        /// back in the same order.
        /// </summary>
        public void GetTreeViewNodes(System.Collections.ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            CCheckTreeViewNode oTreeViewNode = QuestionPS.GetCheckTreeViewNode();
            oTreeViewNode.Name = Name;
            colTreeViewNodes.Add(oTreeViewNode);
        }

        /// <summary>
        /// Prints nothing when the print settings are unchecked unless bForce is set; otherwise
        /// writes the name and type, then sections gated one by one on keys in dictSettings.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, System.Collections.Hashtable dictSettings, bool bForce)
        {
            if (QuestionPS.Checked == false && bForce == false)
            {
                return;
            }
            oFile.Header3("Question Name: " + Name);
            oFile.Label2("Type");
            oFile.WriteLine(EQuestionType.EnumToString(EQuestionType.Enum.NUMERIC));

            // Detail lines for the bounds and N/A value are printed only when non-empty and are
            // passed through BRASATECScript, since they may hold script rather than a plain
            // number.
            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS))
            {
                oFile.Label2("Required");
                oFile.WriteLine((RequireResponse) ? "YES" : "NO");
                if (MinValue != "")
                {
                    oFile.Label2("Min Value");
                    oFile.BRASATECScript(MinValue);
                    oFile.WriteLine("");
                }
                if (MaxValue != "")
                {
                    oFile.Label2("Max Value");
                    oFile.BRASATECScript(MaxValue);
                    oFile.WriteLine("");
                }
                if (NAValue != "")
                {
                    oFile.Label2("N/A Value");
                    oFile.BRASATECScript(NAValue);
                    oFile.WriteLine("");
                }
            }
            // Pre-skips print before the question texts and post-skips after them, so the printed
            // order follows the order the respondent meets them.
            oFile.ShortSeparator();
            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC))
            {
                m_oSkips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.PRE_SKIP, true);
            }

            // Question Text Section
            bool bShowHeaders = dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS);
            // Each non-empty text gets either a label or, when header labels are off, a blank
            // line, so consecutive texts stay separated in both layouts.
            if (Header1Text.Text != "")
            {
                if (bShowHeaders)
                {
                    oFile.Label1("Header 1");
                }
                else
                {
                    oFile.WriteLine("");
                }
                oFile.WriteLine(Header1Text.Text);
            }
            if (Header2Text.Text != "")
            {
                if (bShowHeaders)
                {
                    oFile.Label1("Header 2");
                }
                else
                {
                    oFile.WriteLine("");
                }
                oFile.WriteLine(Header2Text.Text);
            }
            if (QuestionText.Text != "")
            {
                if (bShowHeaders)
                {
                    oFile.Label1("Question");
                }
                else
                {
                    oFile.WriteLine("");
                }
                oFile.WriteLine(QuestionText.Text);
            }
            if (FooterText.Text != "")
            {
                if (bShowHeaders)
                {
                    oFile.Label1("Footer");
                }
                else
                {
                    oFile.WriteLine("");
                }
                oFile.WriteLine(FooterText.Text);
            }


            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC))
            {
                m_oSkips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.POST_SKIP, true);
            }
            // Error Text Section
            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT) && ErrorString != "")
            {
                oFile.Label1("Error Text");
                oFile.WriteLine(ErrorString);
            }

            // HTML Head Tag Section
            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEAD_TAG) && HtmlHead != "")
            {
                oFile.Label1("HTML <head> Tag");
                oFile.WriteLine(HtmlHead);
            }

            // JavaScript Verification Section
            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_JAVASCRIPT_VERIFICATION) && CallJavaScript && JavaScript != "")
            {
                oFile.Label1("JavaScript Verification");
                oFile.Label2("Call Order");
                switch (JavaScriptCallOrder)
                {
                    case EJavaScriptCallOrder.Enum.BEFORE:
                        oFile.WriteLine("Before other verification");
                        break;
                    case EJavaScriptCallOrder.Enum.AFTER:
                        oFile.WriteLine("After other verification");
                        break;
                }
                oFile.WriteLine("");
                oFile.WriteLine(JavaScript);
            }
        }

        /// <summary>
        /// Takes the first node off the shared list and removes it, so each question consumes
        /// exactly one node in the order GetTreeViewNodes added them; an empty list makes the
        /// ArrayList indexer throw.
        /// </summary>
        public bool SetTreeViewNodes(System.Collections.ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            bool bFail = false;
            CCheckTreeViewNode oTreeViewNode = (CCheckTreeViewNode)colTreeViewNodes[0];
            colTreeViewNodes.RemoveAt(0);
            // The result passes on what SetCheckTreeViewNode returns: true from it yields true
            // here.
            if (QuestionPS.SetCheckTreeViewNode(oTreeViewNode) == true)
            {
                bFail = true;
            }
            return bFail;
        }

        /// <summary>
        /// Contributes a single symbol name, the question's Name; oListMgr is not used.
        /// </summary>
        public void AddVariableSymbolNames(CListManager oListMgr, ref List<String> lstNames)
        {
            lstNames.Add(Name);
        }

        /// <summary>
        /// Registers the same Name twice, once with NUMBER_TYPE and once with NUMERIC, so scripts
        /// can resolve it under both types.
        /// </summary>
        public void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
        {
            oTableBuilder.AddVarDef(Name, EIlType.Enum.NUMBER_TYPE);
            oTableBuilder.AddVarDef(Name, EIlType.Enum.NUMERIC);
        }

        /// <summary>
        /// Explicit interface member that returns the typed Clone below.
        /// </summary>
        IQuestion IQuestion.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// No message invalidates a numeric question; the result is false for every input.
        /// </summary>
        public bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs)
        {
            return false;
        }

        public void GetAdditionalNames(List<string> oManagedNames, CLongArray oNameTypes)
        {
            // does not have any names
        }

        /// <summary>
        /// Returns null rather than an empty list, so callers must check for null before iterating.
        /// </summary>
        public List<string> GetUsedLists()
        {
            return null;
        }

        /// <summary>
        /// Only CONVERT_CUSTOM_JAVASCRIPT_VERIFY is handled here and expects a CStudyFile in
        /// varArgs[0]; the skip array is then given every message, handled or not.
        /// </summary>
        public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs)
        {
            switch (enumMsg)
            {
                case EEventMessage.Enum.CONVERT_CUSTOM_JAVASCRIPT_VERIFY:
                    HandleConvertCustomJavaScriptVerify((CStudyFile)varArgs[0]);
                    break;
            }
            // these are always necessary
            m_oSkips.HandleActionMessage(enumMsg, varArgs);
        }

        void IQuestion.PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            PreparePreviewStudy(oOrigStudy, oPreviewStudy);
        }

        public void RenameAdditionalNames(System.Collections.Hashtable oNames)
        {

        }


        #endregion

        #region IClipboardXml Members

        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Enum values are written by their names and bools as XML text, which SetElement reads
        /// back with Enum.Parse and the bool cast; QstOffset is not included.
        /// </summary>
        public override XElement GetElement()
        {
            return new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("name", Name),
                new XElement("header1Text", Header1Text.GetElement()),
                new XElement("header2Text", Header2Text.GetElement()),
                new XElement("questionText", QuestionText.GetElement()),
                new XElement("footerText", FooterText.GetElement()),
                m_oSkips.GetElement(),
                QuestionPS.GetElement(),
                new XElement("htmlHead", HtmlHead),
                new XElement("callJavaScript", CallJavaScript),
                new XElement("javaScriptCallOrder", JavaScriptCallOrder),
                new XElement("javaScript", JavaScript),
                new XElement("errorString", ErrorString),
                new XElement("questionWidth", QuestWidth),
                new XElement("questionPosition", QuestionPosition),
                new XElement("requireResponse", RequireResponse),
                new XElement("allowDecimal", AllowDecimal),
                new XElement("inputBoxWidth", InputBoxWidth),
                new XElement("minValue", MinValue),
                new XElement("maxValue", MaxValue),
                new XElement("naValue", NAValue));
        }

        /// <summary>
        /// A different element name or version leaves the question unchanged without error; a
        /// missing version attribute or missing child element makes the Value access or cast throw.
        /// </summary>
        public override void SetElement(XElement xml)
        {
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                Name = XElementHelper.Text(xml.Element("name"));
                // The formatted texts are nested one level down, inside the wrapper elements that
                // GetElement created around each text's own element.
                Header1Text.SetElement(xml.Element("header1Text").Element("formattedText"));
                Header2Text.SetElement(xml.Element("header2Text").Element("formattedText"));
                QuestionText.SetElement(xml.Element("questionText").Element("formattedText"));
                FooterText.SetElement(xml.Element("footerText").Element("formattedText"));
                m_oSkips.SetElement(xml.Element("skips"));
                QuestionPS.SetElement(xml.Element("printSettings"));
                HtmlHead = XElementHelper.Text(xml.Element("htmlHead"));
                CallJavaScript = (bool)xml.Element("callJavaScript");
                JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)Enum.Parse(typeof(EJavaScriptCallOrder.Enum), xml.Element("javaScriptCallOrder").Value);
                JavaScript = XElementHelper.Text(xml.Element("javaScript"));
                ErrorString = XElementHelper.Text(xml.Element("errorString"));
                QuestWidth = XElementHelper.Text(xml.Element("questionWidth"));
                QuestionPosition = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), xml.Element("questionPosition").Value);
                RequireResponse = (bool)xml.Element("requireResponse");
                AllowDecimal = (bool)xml.Element("allowDecimal");
                InputBoxWidth = XElementHelper.Text(xml.Element("inputBoxWidth"));
                MinValue = XElementHelper.Text(xml.Element("minValue"));
                MaxValue = XElementHelper.Text(xml.Element("maxValue"));
                NAValue = XElementHelper.Text(xml.Element("naValue"));
            }
        }

        #endregion

        #region IQstProducer Members

        public bool HasQstObject
        {
            get { return true; }
        }

        /// <summary>
        /// Builds the Numeric item in a fixed order of keys; script-bearing text (JavaScript code,
        /// head tag, error text) is converted with ESTEP through oQd, while plain values are
        /// converted with STEP or added as-is through oNoQd.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            CQstItemFactory oQd = new CQstItemFactory();
            CQstItemFactory oNoQd = new CQstItemFactory();

            string oInputWidth;

            CQstObject oNumericQuestion = new CQstObject() { QstType = "Numeric" };
            // The required flag is added only when set, as the number 1; a question that does not
            // require a response has no required key at all.
            if (RequireResponse == true)
            {
                oNumericQuestion.AddItem("required", oNoQd.GetNewLong(1));
            }
            // Min and max are always added, even when empty, unlike na, quest_width and errtxt,
            // which are added only when non-empty.
            oNumericQuestion.AddItem("min", oNoQd.GetNewString(ScriptMethods.STEP(MinValue, oSymbolTables)));
            oNumericQuestion.AddItem("max", oNoQd.GetNewString(ScriptMethods.STEP(MaxValue, oSymbolTables)));

            if (NAValue != "")
            {
                oNumericQuestion.AddItem("na", oNoQd.GetNewString(ScriptMethods.STEP(NAValue, oSymbolTables)));
            }
            
            // A blank width falls back to ComputeNumericInputBoxWidth; for example bounds 0 and
            // 100 with N/A value -1 and no decimals give lengths 1, 3 and 2, so the width is "3".
            if (InputBoxWidth.Trim() == "")
            {
                oInputWidth = CNumericQuestion.ComputeNumericInputBoxWidth(MinValue, MaxValue, NAValue, AllowDecimal).ToString();
            }
            else
            {
                oInputWidth = InputBoxWidth;
            }
            oNumericQuestion.AddItem("input_width", oNoQd.GetNewString(ScriptMethods.STEP(oInputWidth, oSymbolTables)));

            if (QuestWidth != "")
            {
                oNumericQuestion.AddItem("quest_width", oNoQd.GetNewString(QuestWidth));
            }

            // The JavaScript item is nested as its own Jscript object, with the call order written
            // as the lowercased enum string.
            if (CallJavaScript == true)
            {
                CQstObject oJsObj = new CQstObject() { QstType = "Jscript" };
                oJsObj.AddItem("call_order", oNoQd.GetNewString(EJavaScriptCallOrder.EnumToString(JavaScriptCallOrder).ToLower()));
                oJsObj.AddItem("code", oQd.GetNewString(ScriptMethods.ESTEP(JavaScript, oSymbolTables)));
                oNumericQuestion.AddItem("js_custom", oJsObj);
            }
            if (HtmlHead.Trim() != "")
            {
                oNumericQuestion.AddItem("head_tag", oQd.GetNewString(ScriptMethods.ESTEP(HtmlHead, oSymbolTables)));
            }
            if (AllowDecimal == true)
            {
                oNumericQuestion.AddItem("decimal", oNoQd.GetNewLong(1));
            }
            oNumericQuestion.AddItem("label_position", oNoQd.GetNewString(EAlign.EnumToString(QuestionPosition).ToLower()));
            if (ErrorString.Trim() != "")
            {
                oNumericQuestion.AddItem("errtxt", oNoQd.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));
            }
            // All four texts are always added, even when empty, each converted by its own
            // formatted-text object.
            oNumericQuestion.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
            oNumericQuestion.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
            oNumericQuestion.AddItem("body", QuestionText.GetQstObjectTextFormat(oSymbolTables));
            oNumericQuestion.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));

            return oNumericQuestion;
        }

        /// <summary>
        /// Builds the page-list entry: a Quest object whose name is a lookup expression with Name
        /// embedded in quotes, plus name, type number and offset.
        /// </summary>
        public IQstItem GetQstObjectForPageListSection(CSymbolTables oSymbolTables)
        {
            CQstItemFactory oNoQd = new CQstItemFactory();

            CQstNamedObject oQuestion = new CQstNamedObject()
            {
                Name = "$authlib::GlobalQuestNameLookup{\"" + Name + "\"}",
                QstType = "Quest"
            };

            oQuestion.AddItem("name", oNoQd.GetNewString(Name));
            oQuestion.AddItem("type", oNoQd.GetNewLong(EQuestionType.EnumToQstNum(EQuestionType.Enum.NUMERIC)));
            oQuestion.AddItem("offset", oNoQd.GetNewOffset(this.QstOffset));
            
            //First Skips
            CSkipArray oTmpSkipArray = m_oSkips.GetSkips(ESkipType.Enum.PRE_SKIP);
            if (oTmpSkipArray.Count > 0)
            {
                oQuestion.AddItem("pre_skip", oTmpSkipArray.GetQstObject(oSymbolTables));
            }
            
            //Post Skips
            oTmpSkipArray = m_oSkips.GetSkips(ESkipType.Enum.POST_SKIP);
            if (oTmpSkipArray.Count > 0)
            {
                oQuestion.AddItem("post_skip", oTmpSkipArray.GetQstObject(oSymbolTables));
            }
            return oQuestion;
        }
        #endregion
        #region IUploadSymbolProducer Members

        /// <summary>
        /// Adds one upload symbol named Name plus the loop suffix, typed double when decimals are
        /// allowed and int otherwise, with a verifier carrying the same bounds and N/A value.
        /// </summary>
        public void LoadUploadSymbols(
            IList<CUploadSymbol> oSymbolTable,
            IReportProgress oCallback,
            ESymbolUse.Enum enumType,
            string strLoopSuffix = "")
        {
            var fieldName = Name + strLoopSuffix;
            var oSymbol = new CUploadSymbol
            {
                SymbolUse = enumType,
                Name = fieldName,
                UploadType = AllowDecimal ? "double" : "int",
                IsGeneratable = true,
                Verifier = new CNumericVerifier
                {
                    Decimal = AllowDecimal,
                    NaValue = NAValue,
                    Min = MinValue,
                    Max = MaxValue,
                    FieldType = EQuestionType.EnumToString(EQuestionType.Enum.NUMERIC) + (RequireResponse ? "\r\nRequired" : ""),
                },
                Owner = this
            };
            oCallback.SendMessage("Loading upload symbol " + fieldName);

            // build the export field

            oSymbol.ToExportSymbolArgs = new object[]
                    {
                        strLoopSuffix,
                    };
            oSymbol.ToExportSymbol = ((ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
            {
                var loopSuffix = (string)oValues[0];
                var oExField = new CExportSymbol
                {
                    Name = Name + loopSuffix,
                    ExportType = EExportType.Enum.NUMERIC
                };
                // With a recode map the suffix is replaced by the recoded one; the data tag below
                // keeps the original Name plus suffix.
                if (oRecodeMap != null)
                {
                    oExField.Name = Name + oRecodeMap.RecodeLoopSuffix(Name, loopSuffix);
                }
                if (AllowDecimal)
                {
                    oExField.NumDecimalPlaces = 15;
                }
                // Fixed widths are 25 columns for decimal values and 9 for integers; without
                // FixedWidths no width is set.
                if (oJob.FixedWidths)
                {
                    if (AllowDecimal)
                    {
                        oExField.Width = 25;
                    }
                    else
                    {
                        oExField.Width = 9;
                    }
                }
                // The label keeps a trailing space after each part; for example Name "Q1", suffix
                // "_2" and only HEADER1 set with header "Age" give "Q1_2 - Age ".
                string strVarLabel = Name + loopSuffix + " - ";
                if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER1))
                {
                    strVarLabel += Header1Text.Text + " ";
                }
                if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER2))
                {
                    strVarLabel += Header2Text.Text + " ";
                }
                if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.QUESTION))
                {
                    strVarLabel += QuestionText.Text + " ";
                }
                if (oJob.StripHtmlFromLabels)
                {
                    strVarLabel = GlobalMethods.StripHtml(strVarLabel);
                }
                oExField.VariableLabel = strVarLabel;

                oExField.DataTags.Add(Name + loopSuffix);
                return (new CExportSymbol[] { oExField }).ToList();
            });
            oSymbolTable.Add(oSymbol);
        }

        #endregion

        #region IBinaryLoadSave Members

        /// <summary>
        /// Reads the version line first; any version other than 4 also needs ShouldConvert to
        /// agree, and refusal throws StudyConversionCancelException before any field is read.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oLoadFunc;
            bool bConvert = true;
            switch (lVersion)
            {
                case 4:
                    oLoadFunc = ReadStudyFileCurrentVersion;
                    bConvert = false;
                    break;
                case 3:
                    oLoadFunc = ReadStudyFileVersion3;
                    break;
                case 2:
                    oLoadFunc = ReadStudyFileVersion2;
                    break;
                case 1:
                    oLoadFunc = ReadStudyFileVersion1;
                    break;
                // Versions outside 1 to 4 throw with the stream's current line in the message.
                default:
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
            if (bConvert && oStudyFile.ShouldConvert() == false)
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }
            oLoadFunc(oStudyFile);
        }

        /// <summary>
        /// Field order here is the file layout; ReadStudyFileCurrentVersion must read the same
        /// fields in the same order with matching ReadLine or ReadTextBlock calls.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(m_lCurrentVersion);
            oStudyFile.Stream.WriteLine(AllowDecimal);
            oStudyFile.Stream.WriteLine(CallJavaScript);
            // Enums are stored as their integer values, so reordering the enum members would
            // change what older files load as.
            oStudyFile.Stream.WriteLine((int)QuestionPosition);
            oStudyFile.Stream.WriteLine(RequireResponse);
            oStudyFile.Stream.WriteLine((int)JavaScriptCallOrder);
            oStudyFile.Stream.WriteTextBlock(InputBoxWidth);

            FooterText.Save(oStudyFile);
            Header1Text.Save(oStudyFile);
            Header2Text.Save(oStudyFile);
            QuestionText.Save(oStudyFile);
            m_oSkips.Save(oStudyFile);

            oStudyFile.Stream.WriteLine(ErrorString);
            oStudyFile.Stream.WriteTextBlock(HtmlHead);
            oStudyFile.Stream.WriteTextBlock(JavaScript);
            oStudyFile.Stream.WriteTextBlock(MaxValue);
            oStudyFile.Stream.WriteTextBlock(MinValue);
            oStudyFile.Stream.WriteTextBlock(NAValue);
            oStudyFile.Stream.WriteLine(Name);
            QuestionPS.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(QuestWidth);
        }

        /// <summary>
        /// Mirrors Save field by field after the version line that Load has already consumed.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            AllowDecimal = oStudyFile.Stream.ReadLineBoolean();
            CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            QuestionPosition = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            InputBoxWidth = oStudyFile.Stream.ReadTextBlock();

            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            QuestionText.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);

            ErrorString = oStudyFile.Stream.ReadLine();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            JavaScript = oStudyFile.Stream.ReadTextBlock();
            MaxValue = oStudyFile.Stream.ReadTextBlock();
            MinValue = oStudyFile.Stream.ReadTextBlock();
            NAValue = oStudyFile.Stream.ReadTextBlock();
            Name = oStudyFile.Stream.ReadLine();
            QuestionPS.Load(oStudyFile);
            QuestWidth = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// Oldest layout: alignment is a bool, two integers sit where the input width now is,
        /// bounds are single lines read max first, and there is no N/A value, print settings or
        /// question width.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            AllowDecimal = oStudyFile.Stream.ReadLineBoolean();
            CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            bool bRight = oStudyFile.Stream.ReadLineBoolean();
            QuestionPosition = bRight ? EAlign.Enum.RIGHT : EAlign.Enum.LEFT;
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            int minPages = oStudyFile.Stream.ReadLineInt32();
            int spacing = oStudyFile.Stream.ReadLineInt32();

            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            QuestionText.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);

            ErrorString = oStudyFile.Stream.ReadLine();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            JavaScript = oStudyFile.Stream.ReadTextBlock();
            MaxValue = oStudyFile.Stream.ReadLine();
            MinValue = oStudyFile.Stream.ReadLine();
            Name = oStudyFile.Stream.ReadLine();

            // When either bound is not a plain number, the width is rebuilt from the two old
            // integers; for example 5 and 2 with decimals give "8", and 5 without decimals gives
            // "5".
            if (!MinValue.IsDouble(false) || !MaxValue.IsDouble(false))
            {
                if (AllowDecimal)
                {
                    InputBoxWidth = (minPages + spacing + 1).ToString();
                }
                else
                {
                    InputBoxWidth = minPages.ToString();
                }
            }
            else
            {
                // Both bounds numeric leaves the width blank, so GetQstObject will compute it from
                // the values.
                InputBoxWidth = "";
            }
            // Non-numeric bounds are passed through TagScript, putting the old raw text into the
            // form the current reader stores.
            if (!MaxValue.IsDouble(false))
            {
                MaxValue = ScriptMethods.TagScript(MaxValue);
            }
            if (!MinValue.IsDouble(false))
            {
                MinValue = ScriptMethods.TagScript(MinValue);
            }
        }

        /// <summary>
        /// Like the current layout except that alignment is a bool mapped to RIGHT or LEFT and
        /// there is no N/A value or question width; both keep whatever the instance already held.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            AllowDecimal = oStudyFile.Stream.ReadLineBoolean();
            CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            bool bRight = oStudyFile.Stream.ReadLineBoolean();
            QuestionPosition = bRight ? EAlign.Enum.RIGHT : EAlign.Enum.LEFT;
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            InputBoxWidth = oStudyFile.Stream.ReadTextBlock();

            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            QuestionText.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);

            ErrorString = oStudyFile.Stream.ReadLine();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            JavaScript = oStudyFile.Stream.ReadTextBlock();
            MaxValue = oStudyFile.Stream.ReadTextBlock();
            MinValue = oStudyFile.Stream.ReadTextBlock();
            Name = oStudyFile.Stream.ReadLine();
            QuestionPS.Load(oStudyFile);
        }

        /// <summary>
        /// Same as the current layout except that N/A value is absent, so NAValue keeps whatever
        /// the instance already held.
        /// </summary>
        private void ReadStudyFileVersion3(CStudyFile oStudyFile)
        {
            AllowDecimal = oStudyFile.Stream.ReadLineBoolean();
            CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            QuestionPosition = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            InputBoxWidth = oStudyFile.Stream.ReadTextBlock();

            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            QuestionText.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);

            ErrorString = oStudyFile.Stream.ReadLine();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            JavaScript = oStudyFile.Stream.ReadTextBlock();
            MaxValue = oStudyFile.Stream.ReadTextBlock();
            MinValue = oStudyFile.Stream.ReadTextBlock();
            Name = oStudyFile.Stream.ReadLine();
            QuestionPS.Load(oStudyFile);
            QuestWidth = oStudyFile.Stream.ReadLine();
        }
        #endregion

        #region IStudyVerify Members

        /// <summary>
        /// Every message is prefixed with the question name and the part checked, so results can be
        /// traced back to a field.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lQuestionIdx, int lPage, CVerifyResultCollection oResults)
        {
            string strName = "Question '" + Name + "' - ";

            Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, strName + "Header 1 - ");
            Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, strName + "Header 2 - ");
            QuestionText.StudyVerify(oStudy, oSymbolTables, oResults, strName + "Body Text - ");
            FooterText.StudyVerify(oStudy, oSymbolTables, oResults, strName + "Footer - ");
            ScriptMethods.VerifyScriptInText(ErrorString, oSymbolTables, oResults, strName + "Error Text - ");

            // Both bounds are always checked as numeric expressions; the N/A value and input width
            // are checked only when non-empty, matching when GetQstObject uses them.
            ScriptMethods.VerifyNumericExpression(MinValue, oSymbolTables, oResults, strName + "Minimum Value - ");
            ScriptMethods.VerifyNumericExpression(MaxValue, oSymbolTables, oResults, strName + "Maximum Value - ");
            if (NAValue != "")
            {
                ScriptMethods.VerifyNumericExpression(NAValue, oSymbolTables, oResults, strName + "N/A Value - ");
            }
            if (InputBoxWidth.Trim() != "")
            {
                ScriptMethods.VerifyNumericExpression(InputBoxWidth, oSymbolTables, oResults, strName + "Input Box Width - ");
            }
            ScriptMethods.VerifyScriptInText(HtmlHead, oSymbolTables, oResults, strName + "HTML <head> Tag - ");
            if (CallJavaScript == true)
            {
                ScriptMethods.VerifyScriptInText(JavaScript, oSymbolTables, oResults, strName + "JavaScript - ");
            }
            // The array is given the current Name before its own check, so skip verification
            // reports against the present name.
            m_oSkips.SetSkipsFrom(Name);
            m_oSkips.StudyVerify(oStudy, oSymbolTables, lQuestionIdx, lPage, oResults, strName);
        }

        #endregion

        #region ITranslateStudy Members

        /// <summary>
        /// Translation ids are the prefix, Name, an underscore and a field key, and must match the
        /// ids SaveToLangFile writes; the readable prefix is used only in messages.
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            strPrefix = strPrefix + Name + "_";
            strHrPrefix = strHrPrefix + "Question '" + Name + "' - ";

            Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header1", Header1Text.Text, strHrPrefix + "Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
            Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header2", Header2Text.Text, strHrPrefix + "Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
            QuestionText.Text = GlobalMethods.ImportLanguage(strPrefix + "BodyText", QuestionText.Text, strHrPrefix + "Body Text - ", oLangFile, dictUnusedTransIds, oCallback);
            FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "Footer", FooterText.Text, strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds, oCallback);
            ErrorString = GlobalMethods.ImportLanguage(strPrefix + "Error", ErrorString, strHrPrefix + "Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
            HtmlHead = GlobalMethods.ImportLanguage(strPrefix + "HtmlHead", HtmlHead, strHrPrefix + "HTML <head> Tag - ", oLangFile, dictUnusedTransIds, oCallback);
            // JavaScript is imported only when enabled, matching SaveToLangFile, which exports it
            // under the same condition.
            if (CallJavaScript == true)
            {
                JavaScript = GlobalMethods.ImportLanguage(strPrefix + "JavaScript", JavaScript, strHrPrefix + "JavaScript - ", oLangFile, dictUnusedTransIds, oCallback);
            }
        }

        /// <summary>
        /// Adds the six text fields unconditionally, empty or not, and the JavaScript only when
        /// CallJavaScript is set.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            strPrefix = strPrefix + Name + "_";

            oCallback.SendMessage("Exporting " + Name + " " + EQuestionType.EnumToString(EQuestionType.Enum.NUMERIC) + " text");


            oLangFile.AddTransUnit(strPrefix + "Header1", Header1Text.Text);
            oLangFile.AddTransUnit(strPrefix + "Header2", Header2Text.Text);
            oLangFile.AddTransUnit(strPrefix + "BodyText", QuestionText.Text);
            oLangFile.AddTransUnit(strPrefix + "Footer", FooterText.Text);
            oLangFile.AddTransUnit(strPrefix + "Error", ErrorString);
            oLangFile.AddTransUnit(strPrefix + "HtmlHead", HtmlHead);
            if (CallJavaScript == true)
            {
                oLangFile.AddTransUnit(strPrefix + "JavaScript", JavaScript);
            }
        }

        #endregion

        #region IClipboard Members

        /// <summary>
        /// Formatted texts, print settings and skips are cloned rather than shared, so editing the
        /// copy leaves the original intact; QstOffset is not set, so the copy keeps its default of
        /// 0.
        /// </summary>
        public override CNumericQuestion Clone()
        {
            return new CNumericQuestion()
                {
                    AllowDecimal = this.AllowDecimal,
                    CallJavaScript = this.CallJavaScript,
                    ErrorString = this.ErrorString,
                    FooterText = this.FooterText.Clone(),
                    Header1Text = this.Header1Text.Clone(),
                    Header2Text = this.Header2Text.Clone(),
                    HtmlHead = this.HtmlHead,
                    InputBoxWidth = this.InputBoxWidth,
                    JavaScript = this.JavaScript,
                    JavaScriptCallOrder = this.JavaScriptCallOrder,
                    MaxValue = this.MaxValue,
                    MinValue = this.MinValue,
                    NAValue = this.NAValue,
                    Name = this.Name,
                    QuestWidth = this.QuestWidth,
                    QuestionPosition = this.QuestionPosition,
                    QuestionText = this.QuestionText.Clone(),
                    RequireResponse = this.RequireResponse,
                    Skips = this.m_oSkips.Clone(),
                    QuestionPS = this.QuestionPS.Clone(),
                };
        }


        /// <summary>
        /// Key names here must match those read by the serialization constructor; m_oSkips is
        /// stored under its field name rather than Skips.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("QstOffset", this.QstOffset);
            info.AddValue("AllowDecimal", this.AllowDecimal);
            info.AddValue("CallJavaScript", this.CallJavaScript);
            info.AddValue("RequireResponse", this.RequireResponse);
            info.AddValue("JavaScriptCallOrder", this.JavaScriptCallOrder);
            info.AddValue("QuestionPosition", this.QuestionPosition);
            info.AddValue("FooterText", this.FooterText);
            info.AddValue("Header1Text", this.Header1Text);
            info.AddValue("Header2Text", this.Header2Text);
            info.AddValue("QuestionPS", this.QuestionPS);
            info.AddValue("QuestionText", this.QuestionText);
            info.AddValue("m_oSkips", this.m_oSkips);
            info.AddValue("ErrorString", this.ErrorString);
            info.AddValue("HtmlHead", this.HtmlHead);
            info.AddValue("InputBoxWidth", this.InputBoxWidth);
            info.AddValue("JavaScript", this.JavaScript);
            info.AddValue("MaxValue", this.MaxValue);
            info.AddValue("MinValue", this.MinValue);
            info.AddValue("NAValue", this.NAValue);
            info.AddValue("Name", this.Name);
            info.AddValue("QuestWidth", this.QuestWidth);
        }

        #endregion

        /// <summary>
        /// Rewrites this instance: non-numeric bounds become 0 and 100, a non-numeric N/A value is
        /// cleared, and error text, JavaScript and all skips are removed.
        /// </summary>
        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            ErrorString = "";
            if (!MinValue.IsDouble(false))
            {
                MinValue = "0";
            }
            if (!MaxValue.IsDouble(false))
            {
                MaxValue = "100";
            }
            if (!NAValue.IsDouble(false))
            {
                NAValue = "";
            }
            CallJavaScript = false;
            m_oSkips.RemoveAll();
        }

        /// <summary>
        /// Test studies get exactly the same changes as preview studies.
        /// </summary>
        public void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
        {
            PreparePreviewStudy(oOrigStudy, oTestStudy);
        }

        /// <summary>
        /// Adds a conversion note to the study file
        /// when this question holds custom JavaScript.
        /// </summary>
        private void HandleConvertCustomJavaScriptVerify(CStudyFile oStudyFile)
        {
            // Tests only that JavaScript is non-empty; CallJavaScript is not checked, so disabled
            // code still produces a note.
            if (JavaScript != "")
            {
                oStudyFile.AddConversionNote(
                    String.Format(
                        StudyConversionStrings.STR_WARN_JAVASCRIPT_VERIFY,
                        Name));
            }
        }
        #region IDataConversion Members

        public EDataCategory.Enum Category
        {
            get { return EDataCategory.Enum.NUMERIC; }
        }

        /// <summary>
        /// Numeric data has no value labels; the result is null, not an empty list.
        /// </summary>
        public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
        {
            return null;
        }

        /// <summary>
        /// The symbol of this question's data column (Name plus any loop suffix): a number with 15
        /// decimal places when decimals are allowed; fixed widths are 25 for decimals and 9 for
        /// integers, as for the upload symbols.
        /// </summary>
        public CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap)
        {
            var oExField = new CExportSymbol
            {
                Name = strExportName,
                ExportType = EExportType.Enum.NUMERIC
            };
            if (AllowDecimal)
            {
                oExField.NumDecimalPlaces = 15;
            }
            if (oProfile.FixedWidths)
            {
                oExField.Width = AllowDecimal ? 25 : 9;
            }
            // The label starts with strExportName, while the upload lambda starts with Name plus
            // suffix; no data tags are added here.
            string strVarLabel = strExportName + " - ";
            if (oProfile.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER1))
            {
                strVarLabel += Header1Text.Text + " ";
            }
            if (oProfile.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER2))
            {
                strVarLabel += Header2Text.Text + " ";
            }
            if (oProfile.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.QUESTION))
            {
                strVarLabel += QuestionText.Text + " ";
            }
            if (oProfile.StripHtmlFromLabels)
            {
                strVarLabel = GlobalMethods.StripHtml(strVarLabel);
            }
            oExField.VariableLabel = strVarLabel;
            return oExField;
        }

        #endregion

        /// <summary>
        /// Computes the recommended width of a
        /// numeric question input box, based on these
        /// parameters.
        /// </summary>
        /// <param name="strMinValue">the minimum value (in scripting language)</param>
        /// <param name="strMaxValue">the maximum value (in scripting language)</param>
        /// <param name="strNaValue">the N/A value (in scripting language)</param>
        /// <param name="bAllowDecimal">whether or not the respondent can enter fractional/decimal values</param>
        /// <returns>The width computed from these parameters. If all three values
        /// are fixed, then the largest is computed. Otherwise, it returns 6 or 3
        /// when decimals are allowed or not allowed, respectively.</returns>
        public static int ComputeNumericInputBoxWidth(
            string strMinValue,
            string strMaxValue,
            string strNaValue,
            bool bAllowDecimal)
        {
            // Stays 0 only until one of the two branches below assigns it, so the method never
            // returns 0 from this start value.
            int iRecWidth = 0;
            // The length rule applies only when all three strings pass IsDouble(false); if any one
            // fails, the fixed fallback of 6 or 3 is used.
            if (strMinValue.IsDouble(false) && strMaxValue.IsDouble(false) && strNaValue.IsDouble(false))
            {
                // if they are all fixed, then compute the recommended
                // width based on the maximum string length
                // of the valid responses (parse value only)
                int iValLenMin, iValLenMax, iNAValLen;
                // With decimals, each value's width is the length before any point plus 3; for
                // example min "0.5" gives 1+3=4, max "100" gives 3+3=6, N/A "-1" gives 2+3=5, so
                // the result is 6.
                if (bAllowDecimal)
                {
                    int iDecPt = strMinValue.IndexOf('.') + 1;
                    if (iDecPt > 0)
                    {
                        iValLenMin = iDecPt - 1 + 3;
                    }
                    else
                    {
                        iValLenMin = strMinValue.Length + 3;
                    }
                    iDecPt = strMaxValue.IndexOf('.') + 1;
                    if (iDecPt > 0)
                    {
                        iValLenMax = iDecPt - 1 + 3;
                    }
                    else
                    {
                        iValLenMax = strMaxValue.Length + 3;
                    }
                    iDecPt = strNaValue.IndexOf('.') + 1;
                    if (iDecPt > 0)
                    {
                        iNAValLen = iDecPt - 1 + 3;
                    }
                    else
                    {
                        iNAValLen = strNaValue.Length + 3;
                    }
                }
                else
                {
                    // Without decimals the raw string lengths are compared, so a sign or leading
                    // zeros count toward the width.
                    iValLenMin = strMinValue.Length;
                    iValLenMax = strMaxValue.Length;
                    iNAValLen = strNaValue.Length;
                }
                // The widest of the three values wins, so the box fits whichever value is longest.
                iRecWidth = Math.Max(Math.Max(iValLenMin, iValLenMax), iNAValLen);
            }
            else
            {
                // one or more are not fixed
                if (bAllowDecimal)
                {
                    iRecWidth = 6;
                }
                else
                {
                    iRecWidth = 3;
                }
            }

            return iRecWidth;
        }
    }

}
