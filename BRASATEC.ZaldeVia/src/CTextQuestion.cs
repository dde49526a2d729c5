/*
 * Represents a text-only survey question: a name, four formatted text blocks (two headers, body
 * and footer), optional HTML head content and JavaScript verification, print settings, width and
 * skip logic. The same state is persisted through several paths that must stay in step: the
 * versioned line-based study file (Save and Load), binary serialization (GetObjectData and the
 * serialization constructor), clipboard XML (GetElement and SetElement) and translation files
 * (SaveToLangFile and LoadFromLangFile). GetQstObject and GetQstObjectForPageListSection turn the
 * question into output items, passing script-bearing text through ScriptMethods.ESTEP. Skip logic
 * lives in m_oSkips, and reading it through the Skips property first calls SetSkipsFrom with the
 * current Name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Provides classes to manage respondent text statements.
	/// </summary>
	/// <version>	7.8.10 </version>
	[Serializable()]
	public class CTextQuestion : DataClipboardModel<CTextQuestion>, IPrintStudy, IQuestion, IClipboardXml, ITranslatable
	{
        /// <summary>
        /// Version number that Save writes first. Load accepts 3, 2 and 1, so raising it needs a
        /// new reader and a new case in Load to keep older files readable.
        /// </summary>
        private const int CurrentVersion = 3;

        /// <summary>
        /// Holds both pre- and post-question skips. Methods that use this field directly bypass the
        /// SetSkipsFrom call that the Skips getter makes.
        /// </summary>
        private CSkipArray m_oSkips = null;

		/// <summary>
		/// Every reference property gets a fresh object or an empty string, so PrintToFile, Save,
		/// GetQstObject and the rest can dereference them and compare strings without null checks.
		/// Clone also runs this constructor and then overwrites the fresh objects.
		/// </summary>
		public CTextQuestion()
		{
            this.QstOffset = 0;
			CallJavaScript = false;
            JavaScriptCallOrder = EJavaScriptCallOrder.Enum.AFTER;
            QuestionText = new CFormattedText();
            FooterText = new CFormattedText();
            Header1Text = new CFormattedText();
            Header2Text = new CFormattedText();
            QuestionPS = new CPrintSettings();
            m_oSkips = new CSkipArray();
            HtmlHead = "";
			JavaScript = "";
			Name = "";
            QuestWidth = "";
		}
        /// <summary>
        /// Binary deserialization constructor. The keys read here must match those GetObjectData
        /// writes. QstOffset is not stored, so it keeps the int default of zero.
        /// </summary>
        public CTextQuestion(SerializationInfo info, StreamingContext context)
        {
            CallJavaScript = info.GetBoolean("CallJavaScript");
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)info.GetInt32("JavaScriptCallOrder");
            QuestionText = (CFormattedText)info.GetValue("QuestionText", typeof(CFormattedText));
            FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
            Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
            Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
            // Assigns through the Skips setter, which only stores the value.
            Skips = (CSkipArray)info.GetValue("Skips", typeof(CSkipArray));
            HtmlHead = info.GetString("HtmlHead");
            JavaScript = info.GetString("JavaScript");
            Name = info.GetString("Name");
            QuestionPS = (CPrintSettings)info.GetValue("QuestionPS", typeof(CPrintSettings));
            QuestWidth = info.GetString("QuestWidth");
        }

        //------------------------------------
        //--------------- Property -----------
        //------------------------------------

        public int QstOffset { get; set; }

        public CFormattedText QuestionText { get; set; }

        public bool CallJavaScript { get; set; }

        public CFormattedText FooterText { get; set; }

        public CFormattedText Header1Text { get; set; }

        public CFormattedText Header2Text { get; set; }

        public string HtmlHead { get; set; }

        public string JavaScript { get; set; }

		public EJavaScriptCallOrder.Enum JavaScriptCallOrder 
		{ 
			get; set;
		}

		public string Name 
		{ 
			get; set; 
		}

        public CPrintSettings QuestionPS { get; set; }

        public string QuestWidth { get; set; }

        /// <summary>
        /// The getter calls SetSkipsFrom with the current Name on every read, so a renamed question
        /// has its skips updated on the next access. The setter stores the array without that call.
        /// </summary>
        public CSkipArray Skips 
		{ 
			get 
			{
		        m_oSkips.SetSkipsFrom(this.Name);
				return this.m_oSkips;
            }  
            set 
            { 
                this.m_oSkips = value;
            }
		}

		/// <summary>
		/// Adds exactly one node for this question. SetTreeViewNodes later consumes one node from
		/// the front of the list, so both must walk the questions in the same order.
		/// </summary>
		public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			CCheckTreeViewNode oParent = this.QuestionPS.GetCheckTreeViewNode(); 
			oParent.Name = this.Name;
			colTreeViewNodes.Add(oParent);
		}

		/// <summary>
		/// Writes nothing unless the print settings are checked or bForce is set. Output order is
		/// name and type, pre-skips, the four text blocks, post-skips, then the optional HTML head
		/// and JavaScript sections.
		/// </summary>
		public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce )
		{
			if (!this.QuestionPS.Checked && !bForce)
			{
				return;
			}
            oFile.Header3("Question Name: " + Name);

			oFile.Label2("Type");
			oFile.WriteLine(EQuestionType.EnumToString(EQuestionType.Enum.TEXT));
			oFile.ShortSeparator();
			// Pre-skips print before the question text and post-skips after it, each only when the
			// skip-logic key is present in dictSettings.
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC)) 
			{
				m_oSkips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.PRE_SKIP, true);
			}

			// With labels on, each non-empty block gets a heading; with labels off, a blank line
			// separates it instead. Empty blocks are skipped entirely.
			bool bLabels = dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS);
            if (Header1Text.Text != "")
            {
                if (bLabels)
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
                if (bLabels)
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
                if (bLabels)
                {
                    oFile.Label1("Body");
                }
                else
                {
                    oFile.WriteLine("");
                }
                oFile.WriteLine(QuestionText.Text);
            }
            if (FooterText.Text != "")
            {
                if (bLabels)
                {
                    oFile.Label1("Footer");
                }
                else
                {
                    oFile.WriteLine("");
                }
                oFile.WriteLine(FooterText.Text);
            }

            if(dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC))
			{
                m_oSkips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.POST_SKIP, true);
			}

            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEAD_TAG) && HtmlHead != "")
            {
                oFile.Label1("HTML <head> Tag");
                oFile.WriteLine(HtmlHead);
            }

			// This section needs the setting key, CallJavaScript set and non-empty code. A call
			// order other than BEFORE or AFTER prints no order text.
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_JAVASCRIPT_VERIFICATION) && this.CallJavaScript && (this.JavaScript != ""))
			{
				oFile.Label1("JavaScript Verification");
				oFile.Label2("Call Order");
				switch (this.JavaScriptCallOrder)
				{
					case EJavaScriptCallOrder.Enum.BEFORE:
						oFile.WriteLine("Before other verification");
						break;
					case  EJavaScriptCallOrder.Enum.AFTER:
						oFile.WriteLine("After other verification");
						break;
				}
				oFile.WriteLine("");
				oFile.WriteLine(this.JavaScript);
			}
		}
		/// <summary>
		/// Takes and removes the first node of the shared list, so the list shrinks by one per
		/// question and the next question reads the next node. The result is whatever
		/// SetCheckTreeViewNode returns for that node.
		/// </summary>
		public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			bool bRetVal = false;

			CCheckTreeViewNode oNode = (CCheckTreeViewNode)colTreeViewNodes[0];
			colTreeViewNodes.RemoveAt(0);

			if (this.QuestionPS.SetCheckTreeViewNode(oNode)) 
			{
				bRetVal = true;
			}
			return bRetVal;
		}

        public bool IsClipboardable
        {
            get { return true; }
        }

        #region IQuestion Members

        string IQuestion.Name
        {
            get { return this.Name; }
            set { this.Name = value; }
        }

        /// <summary>
        /// Fixed to TEXT, the same constant that PrintToFile, GetQstObjectForPageListSection and
        /// SaveToLangFile use.
        /// </summary>
        public EQuestionType.Enum QuestionType
        {
            get { return EQuestionType.Enum.TEXT; }
        }

        CSkipArray IQuestion.Skips
        {
            get { return Skips; }
            set { Skips = value; }
        }

        #endregion

        #region IQuestion Members


        /// <summary>
        /// A text question adds no variable symbol names, so lstNames is left unchanged.
        /// </summary>
        public void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
        {
        }

        /// <summary>
        /// Registers only the question name, typed as a text question, in the symbol table.
        /// </summary>
        public void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
        {
            oTableBuilder.AddVarDef(this.Name, EIlType.Enum.TEXT_QUESTION);
        }

        IQuestion IQuestion.Clone()
        {
            return Clone();
        }

        public bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs)
        {
            return false;
        }

        public void GetAdditionalNames(List<string> oManagedNames, CLongArray oNameTypes)
        {
        }

        /// <summary>
        /// Returns null rather than an empty list, so callers must handle null.
        /// </summary>
        public List<string> GetUsedLists()
        {
            return null;
        }

        /// <summary>
        /// The JavaScript-conversion message adds a note when code is present. Every message, that
        /// one included, is then forwarded to the skips.
        /// </summary>
        public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs)
        {
            if (enumMsg == EEventMessage.Enum.CONVERT_CUSTOM_JAVASCRIPT_VERIFY)
            {
               HandleConvertCustomJavaScriptVerify((CStudyFile)varArgs[0]);
            }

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

        /// <summary>
        /// Size of custom question in memory (in Bytes).
        /// </summary>
        public int CiWSize
        {
            // Always zero for this question type.
            get { return 0; }
        }

        public const string ClipboardXmlElementName = "textQuestion";

        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Clipboard XML format version. SetElement reads only elements whose version attribute
        /// equals this exact string.
        /// </summary>
        private const string m_strClipboardXmlCurrentVersion = "1";

        /// <summary>
        /// Each formatted text sits inside its own named wrapper element, and SetElement reads the
        /// formattedText child of each wrapper. The call order is written by enum name and parsed
        /// back with Enum.Parse.
        /// </summary>
        public override XElement GetElement()
        {
            return new XElement(
                ClipboardXmlElementName,
                new XAttribute("version", m_strClipboardXmlCurrentVersion),
                new XElement("name", Name),
                new XElement("header1Text", Header1Text.GetElement()),
                new XElement("header2Text", Header2Text.GetElement()),
                new XElement("bodyText", QuestionText.GetElement()),
                new XElement("footerText", FooterText.GetElement()),
                m_oSkips.GetElement(),
                QuestionPS.GetElement(),
                new XElement("htmlHead", HtmlHead),
                new XElement("callJavaScript", CallJavaScript),
                new XElement("javaScriptCallOrder", JavaScriptCallOrder),
                new XElement("javaScript", JavaScript),
                new XElement("questionWidth", QuestWidth)
            );
        }

        /// <summary>
        /// Input with another element name or version is ignored silently, leaving the question
        /// unchanged. Text blocks, skips and print settings are updated in place on the existing
        /// objects rather than replaced.
        /// </summary>
        public override void SetElement(XElement xml)
        {
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == m_strClipboardXmlCurrentVersion)
            {
                Name = XElementHelper.Text(xml.Element("name"));
                Header1Text.SetElement(xml.Element("header1Text").Element("formattedText"));
                Header2Text.SetElement(xml.Element("header2Text").Element("formattedText"));
                QuestionText.SetElement(xml.Element("bodyText").Element("formattedText"));
                FooterText.SetElement(xml.Element("footerText").Element("formattedText"));
                m_oSkips.SetElement(xml.Element("skips"));
                QuestionPS.SetElement(xml.Element("printSettings"));
                HtmlHead = XElementHelper.Text(xml.Element("htmlHead"));
                // The explicit XElement conversion parses the text that was written from a bool
                // value.
                CallJavaScript = (Boolean)xml.Element("callJavaScript");
                JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)Enum.Parse(typeof(EJavaScriptCallOrder.Enum), xml.Element("javaScriptCallOrder").Value);
                JavaScript = XElementHelper.Text(xml.Element("javaScript"));
                QuestWidth = XElementHelper.Text(xml.Element("questionWidth"));
            }
        }

        public bool HasQstObject
        {
            get { return true; }
        }

        /// <summary>
        /// Builds a Filler object. The js_custom item appears only when CallJavaScript is set,
        /// head_tag only when HtmlHead has non-whitespace content, and quest_width only when the
        /// width is non-empty. The four text blocks are always added, even when empty.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            CQstItemFactory oFactory = new CQstItemFactory();

            CQstObject oQstObj = new CQstObject { QstType = "Filler" };
            
            if(this.CallJavaScript)
            {
				CQstObject oJsCustom = new CQstObject { QstType = "Jscript"};
				// The call order is sent as its lower-cased string name, and the code passes
				// through ESTEP with the symbol tables.
				oJsCustom.AddItem("call_order", oFactory.GetNewString(EJavaScriptCallOrder.EnumToString(this.JavaScriptCallOrder).ToLower()));
                oJsCustom.AddItem("code", oFactory.GetNewString(ScriptMethods.ESTEP(this.JavaScript, oSymbolTables)));
                oQstObj.AddItem("js_custom", oJsCustom);
            }

            if(this.HtmlHead.Trim() != "")
            {
                oQstObj.AddItem("head_tag", oFactory.GetNewString(ScriptMethods.ESTEP(this.HtmlHead, oSymbolTables)));
            }

            if(this.QuestWidth != "")
            {
                oQstObj.AddItem("quest_width", oFactory.GetNewString(this.QuestWidth));
            }
			
			oQstObj.AddItem("header1", this.Header1Text.GetQstObjectTextFormat(oSymbolTables));
			oQstObj.AddItem("header2", this.Header2Text.GetQstObjectTextFormat(oSymbolTables));
			oQstObj.AddItem("body", this.QuestionText.GetQstObjectTextFormat(oSymbolTables));
			oQstObj.AddItem("footer", this.FooterText.GetQstObjectTextFormat(oSymbolTables));

            return oQstObj;
        }

        /// <summary>
        /// Builds the named Quest entry for the page list. Its name is an expression that embeds
        /// the question name in quotes: a question named Q5 yields
        /// $authlib::GlobalQuestNameLookup{"Q5"}. A skip item is added only for a skip type that
        /// has at least one entry.
        /// </summary>
        public IQstItem GetQstObjectForPageListSection(CSymbolTables oSymbolTables)
        {
            CQstItemFactory oFactory = new CQstItemFactory();

            CQstNamedObject oQuestObj = new CQstNamedObject { Name = "$authlib::GlobalQuestNameLookup{\"" + this.Name + "\"}", QstType = "Quest" };
            oQuestObj.AddItem("name", oFactory.GetNewString(this.Name));
            oQuestObj.AddItem("type", oFactory.GetNewLong(EQuestionType.EnumToQstNum(EQuestionType.Enum.TEXT)));
			oQuestObj.AddItem("offset", oFactory.GetNewOffset(this.QstOffset));
            // Reads m_oSkips directly, so SetSkipsFrom is not called here.
            CSkipArray oSkips = this.m_oSkips.GetSkips(ESkipType.Enum.PRE_SKIP);
            if(oSkips.Count > 0)
            {
                oQuestObj.AddItem("pre_skip", oSkips.GetQstObject(oSymbolTables));
            }
            oSkips = this.m_oSkips.GetSkips(ESkipType.Enum.POST_SKIP);
            if (oSkips.Count > 0)
            {
                oQuestObj.AddItem("post_skip", oSkips.GetQstObject(oSymbolTables));
            }
            return oQuestObj;
        }

        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "")
        {
        }

		/// <summary>
		/// Reads the version line first and picks the matching reader. An older version loads only
		/// if ShouldConvert returns true; otherwise the load is cancelled with
		/// StudyConversionCancelException. An unknown version throws, naming the stream's current
		/// line. Older readers leave the fields they lack at their constructor values.
		/// </summary>
		public override void Load(CStudyFile oStudyFile)
		{			
            int fileVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> load;
            bool isCurrentVersion = false;
            switch (fileVersion)
            {
                case CurrentVersion:
                    load = this.ReadStudyFileCurrentVersion;
                    isCurrentVersion = true;
                    break;
                case 2:
                    load = this.ReadStudyFileVersion2;
                    break;
                case 1:
                    load = this.ReadStudyFileVersion1;
                    break;
                default:
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
            if (!isCurrentVersion && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }
            load(oStudyFile);
		}

        /// <summary>
        /// Writes fields in exactly the order ReadStudyFileCurrentVersion reads them. Changing one
        /// side without the other, or without raising CurrentVersion, misreads every later field in
        /// the study file.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(CallJavaScript);
            oStudyFile.Stream.WriteLine((int) JavaScriptCallOrder);
            QuestionText.Save(oStudyFile);
            FooterText.Save(oStudyFile);
            Header1Text.Save(oStudyFile);
            Header2Text.Save(oStudyFile);
            m_oSkips.Save(oStudyFile);
            oStudyFile.Stream.WriteTextBlock(HtmlHead);
            oStudyFile.Stream.WriteTextBlock(JavaScript);
            oStudyFile.Stream.WriteLine(Name);
            QuestionPS.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(QuestWidth);
        }

        /// <summary>
        /// Translation IDs are built from prefix, question name, underscore and part: prefix S1_
        /// with name Q5 gives S1_Q5_Header1, the same ID SaveToLangFile writes. The current text
        /// goes to ImportLanguage along with each ID. JavaScript is imported only when
        /// CallJavaScript is set, matching the export.
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            strPrefix += this.Name + "_";
            strHrPrefix += "Question '" + Name + "' - ";

            this.Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header1", Header1Text.Text, strHrPrefix + "Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
            this.Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header2", Header2Text.Text, strHrPrefix + "Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
            this.QuestionText.Text = GlobalMethods.ImportLanguage(strPrefix + "Body", QuestionText.Text, strHrPrefix + "Body Text - ", oLangFile, dictUnusedTransIds, oCallback);
            this.FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "Footer", FooterText.Text, strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds, oCallback);
            this.HtmlHead = GlobalMethods.ImportLanguage(strPrefix + "HtmlHead", HtmlHead, strHrPrefix + "HTML <head> Tag - ", oLangFile, dictUnusedTransIds, oCallback);

            if (this.CallJavaScript)
            {
                this.JavaScript = GlobalMethods.ImportLanguage(strPrefix + "JavaScript", JavaScript, strHrPrefix + "JavaScript - ", oLangFile, dictUnusedTransIds, oCallback);
            }
        }

        /// <summary>
        /// Always exports the four text blocks and HtmlHead, and exports JavaScript only when
        /// CallJavaScript is set.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            strPrefix += this.Name + "_";
            oCallback.SendMessage("Exporting " + Name + " " + EQuestionType.EnumToString(EQuestionType.Enum.TEXT) + " text");
            oLangFile.AddTransUnit(strPrefix + "Header1", Header1Text.Text);
            oLangFile.AddTransUnit(strPrefix + "Header2", Header2Text.Text);
            oLangFile.AddTransUnit(strPrefix + "Body", QuestionText.Text);
            oLangFile.AddTransUnit(strPrefix + "Footer", FooterText.Text);

            oLangFile.AddTransUnit(strPrefix + "HtmlHead", this.HtmlHead);
            if (this.CallJavaScript)
            {
                oLangFile.AddTransUnit(strPrefix + "JavaScript", this.JavaScript);
            }
        }

        /// <summary>
        /// Version 3 layout: the version 2 layout plus a trailing QuestWidth line.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum) oStudyFile.Stream.ReadLineInt32();
            QuestionText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            JavaScript = oStudyFile.Stream.ReadTextBlock();
            Name = oStudyFile.Stream.ReadLine();
            QuestionPS.Load(oStudyFile);
            QuestWidth = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// Version 2 layout: the version 1 layout plus print settings. QuestWidth stays at its
        /// constructor value of an empty string.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            QuestionText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            JavaScript = oStudyFile.Stream.ReadTextBlock();
            Name = oStudyFile.Stream.ReadLine();
            QuestionPS.Load(oStudyFile);
        }

        /// <summary>
        /// Version 1 layout: no print settings and no width, so QuestionPS keeps the fresh object
        /// from the constructor.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            QuestionText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
			JavaScript = oStudyFile.Stream.ReadTextBlock();
			Name = oStudyFile.Stream.ReadLine();
		}
        /// <summary>
        /// Verifies each text block under a heading that names the question and the part. HtmlHead
        /// is always checked, but JavaScript only when CallJavaScript is set. SetSkipsFrom runs
        /// before the skips verify themselves, as it would through the Skips getter.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lQuestionIdx, int lPage, CVerifyResultCollection oResults)
        {
            string strHeader = "Question '" + this.Name + "' - ";

            Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, strHeader + "Header 1 - ");
            Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, strHeader + "Header 2 - ");
            QuestionText.StudyVerify(oStudy, oSymbolTables, oResults, strHeader + "Body Text - ");
            FooterText.StudyVerify(oStudy, oSymbolTables, oResults, strHeader + "Footer - ");
            ScriptMethods.VerifyScriptInText(HtmlHead, oSymbolTables, oResults, strHeader + "HTML <head> Tag - ");
            if (CallJavaScript)
            {
                ScriptMethods.VerifyScriptInText(JavaScript, oSymbolTables, oResults, strHeader + "JavaScript - ");
            }
            this.m_oSkips.SetSkipsFrom(this.Name);
            m_oSkips.StudyVerify(oStudy, oSymbolTables, lQuestionIdx, lPage, oResults, strHeader);
        }
        /// <summary>
        /// The object initializer runs the default constructor first, then replaces its fresh
        /// objects with clones of the formatted texts, skips and print settings. Strings and value
        /// fields are copied directly, and Skips goes through the setter.
        /// </summary>
        public override CTextQuestion Clone()
        {
            CTextQuestion oClone = new CTextQuestion
            {
                QuestionText = this.QuestionText.Clone(),
                CallJavaScript = this.CallJavaScript,
                FooterText = this.FooterText.Clone(),
                Header1Text = this.Header1Text.Clone(),
                Header2Text = this.Header2Text.Clone(),
                HtmlHead = this.HtmlHead,
                JavaScript = this.JavaScript,
                JavaScriptCallOrder = this.JavaScriptCallOrder,
                Name = this.Name,
                Skips = this.m_oSkips.Clone(),
                QuestionPS = this.QuestionPS.Clone(),
                QuestWidth = this.QuestWidth
            };
            return oClone;
        }

        /// <summary>
        /// Changes this instance itself: it disables JavaScript verification and removes all skips.
        /// Skips is read through the property, so SetSkipsFrom runs before RemoveAll.
        /// </summary>
        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            this.CallJavaScript = false;
            this.Skips.RemoveAll();
        }

        /// <summary>
        /// Test studies get exactly the same changes as preview studies.
        /// </summary>
        public void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
        {
            this.PreparePreviewStudy(oOrigStudy, oTestStudy);
        }

        #region ISerializable Members

        /// <summary>
        /// Keys and types here must match the deserialization constructor. JavaScriptCallOrder is
        /// stored as its integer value.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("CallJavaScript", CallJavaScript);
            info.AddValue("JavaScriptCallOrder", (int)JavaScriptCallOrder);
            info.AddValue("QuestionText", QuestionText);
            info.AddValue("FooterText", FooterText);
            info.AddValue("Header1Text", Header1Text);
            info.AddValue("Header2Text", Header2Text);
            info.AddValue("Skips", m_oSkips);
            info.AddValue("HtmlHead", HtmlHead);
            info.AddValue("JavaScript", JavaScript);
            info.AddValue("Name", Name);
            info.AddValue("QuestionPS", QuestionPS);
            info.AddValue("QuestWidth", QuestWidth);
        }
        #endregion

        #region Conversion Methodds

        /// <summary>
        /// Adds a conversion note naming the question whenever it has JavaScript code, whether or
        /// not CallJavaScript is set.
        /// </summary>
        private void HandleConvertCustomJavaScriptVerify(CStudyFile oStudyFile)
        {
            if (this.JavaScript != "")
            {
                oStudyFile.AddConversionNote(String.Format(StudyConversionStrings.STR_WARN_JAVASCRIPT_VERIFY, this.Name));
            }
        }
        #endregion
    }
}
