/*
 * Models one free-format survey question. It holds a name, header, footer and HTML text, optional
 * custom JavaScript verification, skip logic, print settings and an ordered list of variables, and
 * each variable gets a back-reference to the question when it is added. The same state moves
 * through several separate formats: the versioned line-based study file (Load/Save), .NET binary
 * serialization, clipboard XML, language files for translation, and the Qst object tree built for
 * output. A field added here therefore has to be carried through each of them. Renaming the
 * question rewrites the prefix of each variable's name, and most per-variable work (printing,
 * symbols, verification, export) is passed to the variables in list order.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;



namespace BRASATEC.ZaldeVia
{
    //
    // Got to preserve binary file backward compatibility here, messy.
    //
    [Serializable()]
	public class CFreeFormatQuestion : DataClipboardModel<CFreeFormatQuestion>, IPrintStudy, BRASATEC.ZaldeVia.IQuestion, IClipboardXml, ITranslatable, IDataOwner, System.Runtime.Serialization.ISerializable, IEnumerable<IFreeFormatVariable>, IEnumerable
	{
        /// <summary>
        /// Study-file format version. Save writes it as the first line, and Load uses it to choose
        /// a reader; only 1 and this value are accepted.
        /// </summary>
        private const int CurrentVersion = 2;
        
        private string m_strName = "";
		/// <summary>
		/// Ordered variable list. Load, AddVariable and the serialization constructor set each
		/// entry's FreeFormatQuestion back to this question.
		/// </summary>
		private CFreeFormatVariableList m_oVariables;
        /// <summary>
        /// Pre- and post-skips share this one array. Callers read it through the Skips getter,
        /// which stamps it with the current question name first.
        /// </summary>
        private CSkipArray m_oSkips;

        /// <summary>
        /// Same value as VariableCount: one CiW slot per variable.
        /// </summary>
        int BRASATEC.ZaldeVia.IQuestion.CiWSize
        {
            get { return CiwSize; }
        }
        
        public bool IsClipboardable
        {
            get { return true; }
        }

        string BRASATEC.ZaldeVia.IQuestion.Name
        {
            get
            {
                return m_strName;
            }
            set
            {
                // Assigning the name through the interface renames the variables, just as the
                // public Name setter does.
                m_strName = value;
                RenameVariables();
            }
        }

        public BRASATEC.ZaldeVia.EQuestionType.Enum QuestionType
        {
            get { return EQuestionType.Enum.FREE_FORMAT; }
        }

        BRASATEC.ZaldeVia.CSkipArray BRASATEC.ZaldeVia.IQuestion.Skips
        {
            get { return Skips; }
            set { Skips = value; }
        }

        public int QstOffset { get; set; }
        public bool CallJavaScript { get; set; }
        /// <summary>
        /// Counts variables only; headers, footer and HTML add nothing.
        /// </summary>
        public int CiwSize { get { return m_oVariables.Count; } }
        public BRASATEC.ZaldeVia.CFormattedText FooterText { get; set; }
        public BRASATEC.ZaldeVia.CFormattedText Header1Text { get; set; }
        public BRASATEC.ZaldeVia.CFormattedText Header2Text { get; set; }
        public string HtmlHead { get; set; }
        public string JavaScript { get; set; }
        public BRASATEC.ZaldeVia.EJavaScriptCallOrder.Enum JavaScriptCallOrder { get; set; }
        public string Name
        {
            get
            {
                return m_strName;
            }
            set
            {
                // Renaming the question also re-prefixes every variable name. For example, setting
                // "Q5" turns variable "Q1_age" into "Q5_age".
                m_strName = value;
                RenameVariables();
            }
        }
        public CPrintSettings QuestionPS { get; set; }
        public BRASATEC.ZaldeVia.CSkipArray Skips
        {
            get
            {
                // Every read stamps the skips with the current name, so callers see skips tied to
                // this question even after a rename. The setter does not stamp.
                m_oSkips.SetSkipsFrom(m_strName);
                return m_oSkips;
            }
            set
            {
                m_oSkips = value;
            }
        }
        public string UserHTML { get; set; }
        public int VariableCount { get { return m_oVariables.Count; } }

        /// <summary>
        /// Every text object and string starts non-null and empty. PrintToFile, GetQstObject and
        /// the language methods read .Text and compare with "" without null checks, and they rely
        /// on this.
        /// </summary>
        public CFreeFormatQuestion()
		{
			QstOffset = 0;

			m_oVariables = new CFreeFormatVariableList();
			CallJavaScript = false;
			// New questions run custom JavaScript after the built-in verification by default. This
			// only matters once CallJavaScript is set.
			JavaScriptCallOrder = BRASATEC.ZaldeVia.EJavaScriptCallOrder.Enum.AFTER;
			FooterText = new CFormattedText();
			Header1Text = new CFormattedText();
			Header2Text = new CFormattedText();
			QuestionPS = new CPrintSettings();
            m_oSkips = new CSkipArray();
            HtmlHead = "";
			JavaScript = "";
			m_strName = "";
			UserHTML = "";
		}

        public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            // Adds exactly one node per question. SetTreeViewNodes later takes nodes back in this
            // same order.
            CCheckTreeViewNode oTreeViewNode = QuestionPS.GetCheckTreeViewNode();
            oTreeViewNode.Name = m_strName;
            colTreeViewNodes.Add(oTreeViewNode);
        }

		public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
		{
			// Nothing is printed unless this question is ticked in its print settings or the
			// caller forces output.
			if (!(QuestionPS.Checked || bForce))
				return;

			oFile.Header3("Question Name: " + m_strName);

			oFile.Label2("Type");
			oFile.WriteLine(BRASATEC.ZaldeVia.EQuestionType.EnumToString(BRASATEC.ZaldeVia.EQuestionType.Enum.FREE_FORMAT));
			oFile.ShortSeparator();

			// Skip Logic
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC)) {
				// Pre-skips are printed before any content and post-skips after the footer, so the
				// printout follows the order a respondent meets them.
				m_oSkips.PrintToFile(oFile, dictSettings, bForce, BRASATEC.ZaldeVia.ESkipType.Enum.PRE_SKIP, true);
			}

			// Headers and Question HTML
			bool bHeaderLabels = dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS);
			if (Header1Text.Text != "") {

				// With header labels on, each section gets a label; without them, a blank line
				// alone separates it. Empty headers are left out entirely.
				if (bHeaderLabels)
					oFile.Label1("Header 1");
				else
					oFile.WriteLine();

				oFile.WriteLine(Header1Text.Text);
			}

			if (Header2Text.Text != "") {

				if (bHeaderLabels)
					oFile.Label1("Header 2");
				else
					oFile.WriteLine();

				oFile.WriteLine(Header2Text.Text);
			}

			// Variables
			for (int x = 0; x < m_oVariables.Count; x++) {
				// Variables are numbered from 1 in list order, so the first variable prints as
				// "Variable 1".
				oFile.Label1("Variable " + (x + 1));
				m_oVariables[x].PrintToFile(oFile, dictSettings, bForce);
			}

			// Question HTML
			oFile.Label1("HTML");
			// The question HTML is always printed, even when empty, unlike the headers and footer.
			oFile.WriteLine(UserHTML);

			// Footer
			if (FooterText.Text != "") {

				if (bHeaderLabels)
					oFile.Label1("Footer");
				else
					oFile.WriteLine();

				oFile.WriteLine(FooterText.Text);
			}

			// Skip Logic
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC)) {
				m_oSkips.PrintToFile(oFile, dictSettings, bForce, BRASATEC.ZaldeVia.ESkipType.Enum.POST_SKIP, true);
			}

			// HTML head tag
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEAD_TAG) && HtmlHead != "") {
				oFile.Label1("HTML <head> Tag");
				oFile.WriteLine(HtmlHead);
			}

			// JavaScript
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_JAVASCRIPT_VERIFICATION) && CallJavaScript && JavaScript != "") {
				oFile.Label1("JavaScript Verification");
				oFile.Label2("Call Order");
				switch (JavaScriptCallOrder) {
					case BRASATEC.ZaldeVia.EJavaScriptCallOrder.Enum.BEFORE:
						oFile.WriteLine("Before other verification");
						break;
					case BRASATEC.ZaldeVia.EJavaScriptCallOrder.Enum.AFTER:
						oFile.WriteLine("After other verification");
						break;
				}
				// A blank line separates the call-order text from the code.
				oFile.WriteLine("");
				oFile.WriteLine(JavaScript);
			}
		}

        public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            bool bRtn = false;
            // Consumes the first node and removes it, so a list filled by GetTreeViewNodes for
            // many questions is read back one question at a time in the same order. The list must
            // not be empty.
            CCheckTreeViewNode oTreeViewNode = (CCheckTreeViewNode)colTreeViewNodes[0];
            colTreeViewNodes.RemoveAt(0);
            // Returns whatever the print settings report for this node; nothing else about the
            // question changes.
            if (QuestionPS.SetCheckTreeViewNode(oTreeViewNode))
                bRtn = true;
            return bRtn;
        }

		public void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
		{
			foreach (IFreeFormatVariable oVariable in m_oVariables) {
				oVariable.AddVariableSymbolNames(oListMgr, ref lstNames);
			}
		}

		public void AddVariablesToSymbolTable(BRASATEC.ZaldeVia.CSymbolTableBuilder oTableBuilder)
		{
			// The question itself goes into the symbol table under its own name before any of its
			// variables.
			oTableBuilder.AddVarDef(Name, EIlType.Enum.FREEFORMAT_QUESTION);
			foreach (IFreeFormatVariable oVariable in m_oVariables) {
				oVariable.AddVariablesToSymbolTable(oTableBuilder);
			}
		}

		#region IClone Members

        BRASATEC.ZaldeVia.IQuestion BRASATEC.ZaldeVia.IQuestion.Clone()
		{
            // Returns the strongly typed deep copy from Clone below through the interface.
            return this.Clone();
		}

        #endregion

		#region ISerializable Members

        /// <summary>
        /// Writes the fields the binary format carries; the serialization constructor reads them
        /// back. These key names are part of stored binary data and must not change.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("QstOffset", QstOffset);
			info.AddValue("m_oVariables", m_oVariables);
			info.AddValue("CallJavaScript", CallJavaScript);
			info.AddValue("JavaScriptCallOrder", JavaScriptCallOrder);
			info.AddValue("FooterText", FooterText);
			info.AddValue("Header1Text", Header1Text);
			info.AddValue("Header2Text", Header2Text);
			info.AddValue("QuestionPS", QuestionPS);
			info.AddValue("m_oSkips", m_oSkips);
			info.AddValue("HtmlHead", HtmlHead);
			info.AddValue("JavaScript", JavaScript);
			info.AddValue("m_strName", m_strName);
			info.AddValue("UserHTML", UserHTML);
		}
		#endregion

		/// <summary>
		/// No event message makes this question invalid.
		/// </summary>
		public bool DoesMessageInvalidate(BRASATEC.ZaldeVia.EEventMessage.Enum enumMsg, params object[] varArgs) {
			return false;
		}

		public void GetAdditionalNames(List<string> oManagedNames, CLongArray oNameTypes)
		{
			// Nothing to return
		}

		public List<string> GetUsedLists()
		{
			// Returns null rather than an empty list when there are no lists.
			return null;
		}

		public void HandleActionMessage(BRASATEC.ZaldeVia.EEventMessage.Enum enumMsg, params object[] varArgs)
		{
			// Convert script code to support the ELOOP method.
			if (enumMsg == BRASATEC.ZaldeVia.EEventMessage.Enum.CONVERT_CUSTOM_JAVASCRIPT_VERIFY)
				HandleConvertCustomJavaScriptVerify((BRASATEC.ZaldeVia.CStudyFile)varArgs[0]);

			m_oSkips.HandleActionMessage(enumMsg, varArgs);
		}

		public void RenameAdditionalNames(Hashtable oNames)
		{

		}

        /// <summary>
        /// Clipboard XML version "1" is versioned on its own, apart from the study-file
        /// CurrentVersion.
        /// </summary>
        public override string ElementName { get { return ClipboardXmlElementName; } }
        private const string ClipboardXmlCurrentVersion = "1";
        public const string ClipboardXmlElementName = "freeFormatQuestion";

        public override XElement GetElement()
        {
            // Element order is fixed here, but SetElement finds children by name. Skips, print
            // settings and variables supply their own child element names.
            return new XElement(ClipboardXmlElementName,
                        new XAttribute("version", ClipboardXmlCurrentVersion),
                        new XElement("name", Name),
                        new XElement("header1Text", Header1Text.GetElement()),
                        new XElement("header2Text", Header2Text.GetElement()),
                        new XElement("footerText", FooterText.GetElement()),
                        m_oSkips.GetElement(),
                        QuestionPS.GetElement(),
                        new XElement("htmlHead", HtmlHead),
                        new XElement("callJavaScript", CallJavaScript),
                        new XElement("javaScriptCallOrder", JavaScriptCallOrder),
                        new XElement("javaScript", JavaScript),
                        new XElement("userHtml", UserHTML),
                        m_oVariables.GetElement()
                    );
        }

        public override void SetElement(XElement xml)
        {
            // Input with a different element name or version is ignored without an error, and the
            // question keeps its current state.
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                // Assigns the field directly so RenameVariables does not run; the variables are
                // replaced from the XML further down with their stored names.
                m_strName = XElementHelper.Text(xml.Element("name"));

                XElement text = xml.Element("header1Text");
                // Header and footer elements are optional; when one is missing, that text keeps
                // its current value.
                if (text != null)
                    Header1Text.SetElement(text.Element("formattedText"));

                text = xml.Element("header2Text");
                if (text != null)
                    Header2Text.SetElement(text.Element("formattedText"));

                text = xml.Element("footerText");
                if (text != null)
                    FooterText.SetElement(text.Element("formattedText"));

                m_oSkips.SetElement(xml.Element("skips"));
                QuestionPS.SetElement(xml.Element("printSettings"));
                HtmlHead = XElementHelper.Text(xml.Element("htmlHead"));
                // The bool is parsed from the text written by GetElement, "true" or "false".
                CallJavaScript = (bool)xml.Element("callJavaScript");

                XElement callOrder = xml.Element("javaScriptCallOrder");
                if (callOrder != null)
                    JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)Enum.Parse(typeof(EJavaScriptCallOrder.Enum), callOrder.Value);

                JavaScript = XElementHelper.Text(xml.Element("javaScript"));
                UserHTML = XElementHelper.Text(xml.Element("userHtml"));
                // Variables are loaded last, from the child element whose name the variable list
                // itself reports.
                m_oVariables.SetElement(xml.Element(m_oVariables.ElementName));
            }
        }

        public bool HasQstObject { get { return true; } }

        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            // Two item factories are used. Call order and HTML strings come from
            // globalItemFactory, while script code and the head tag come from itemFactory.
            CQstItemFactory itemFactory = new CQstItemFactory();
            CQstItemFactory globalItemFactory = new CQstItemFactory();

            CQstObject oQuestObj = new CQstObject();
            oQuestObj.QstType = "FreeFormat";
            // The js_custom child is emitted only when custom verification is on. The call order
            // is sent in lowercase, and the code first goes through ScriptMethods.ESTEP with the
            // symbol tables.
            if (CallJavaScript)
            {
                CQstObject oJsObj = new CQstObject();
                oJsObj.QstType = "Jscript";
                oJsObj.AddItem("call_order", globalItemFactory.GetNewString(EJavaScriptCallOrder.EnumToString(JavaScriptCallOrder).ToLower()));
                oJsObj.AddItem("code", itemFactory.GetNewString(ScriptMethods.ESTEP(JavaScript, oSymbolTables)));
                oQuestObj.AddItem("js_custom", oJsObj);
            }
            // A head tag holding only whitespace is treated as absent and not emitted.
            if (HtmlHead.Trim() != "")
            {
                oQuestObj.AddItem("head_tag", itemFactory.GetNewString(ScriptMethods.ESTEP(HtmlHead, oSymbolTables)));
            }
            // Headers and footer are always emitted, even when empty, each in its own text format.
            oQuestObj.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
            oQuestObj.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
            oQuestObj.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));
            CQstItemList variablesList = new CQstItemList();
            // The variables list keeps list order, so reordering with MoveUp or MoveDown changes
            // the output order.
            foreach (IFreeFormatVariable oVariable in m_oVariables)
            {
                variablesList.AddItem(oVariable.GetQstObject(oSymbolTables));
            }
            oQuestObj.AddItem("variables", variablesList);
            oQuestObj.AddItem("html", globalItemFactory.GetNewString(ScriptMethods.ESTEP(UserHTML, oSymbolTables)));

            return oQuestObj;
        }

        public IQstItem GetQstObjectForPageListSection(CSymbolTables oSymbolTables)
        {
            CQstItemFactory itemFactory = new CQstItemFactory();

            // Auth 4.0
            CQstNamedObject oQuestObj = new CQstNamedObject();
            // The object is named by a lookup expression built around the question name. For a
            // question "Q1" it becomes $authlib::GlobalQuestNameLookup{"Q1"}.
            oQuestObj.Name = "$authlib::GlobalQuestNameLookup{\"" + Name + "\"}";
            oQuestObj.QstType = "Quest";
            oQuestObj.AddItem("name", itemFactory.GetNewString(Name));
            // The type number comes from the FREE_FORMAT enum value mapped to its Qst number.
            oQuestObj.AddItem("type", itemFactory.GetNewLong(EQuestionType.EnumToQstNum(EQuestionType.Enum.FREE_FORMAT)));
            oQuestObj.AddItem("offset", itemFactory.GetNewOffset(QstOffset));

            CSkipArray preSkips = m_oSkips.GetSkips(BRASATEC.ZaldeVia.ESkipType.Enum.PRE_SKIP);
            // The pre_skip and post_skip entries are added only when that kind of skip exists.
            if (preSkips.Count > 0)
            {
                oQuestObj.AddItem("pre_skip", preSkips.GetQstObject(oSymbolTables));
            }

            CSkipArray postSkips = m_oSkips.GetSkips(BRASATEC.ZaldeVia.ESkipType.Enum.POST_SKIP);
            if (postSkips.Count > 0)
            {
                oQuestObj.AddItem("post_skip", postSkips.GetQstObject(oSymbolTables));
            }

            return oQuestObj;
        }

        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "")
        {
            foreach (IFreeFormatVariable oVariable in m_oVariables)
            {
                oVariable.LoadUploadSymbols(oSymbolTable, oCallback, enumType, strLoopSuffix);
            }
        }

		#region IStudyFile Members

        public override void Load(CStudyFile oStudyFile)
        {
            // The first line of each question record is its format version. Version 1 is read only
            // after the study file agrees to convert; if it declines, loading stops with
            // StudyConversionCancelException.
            switch (oStudyFile.Stream.ReadLineInt32())
            {
                case 1:
                    if (!oStudyFile.ShouldConvert())
                        throw new StudyConversionCancelException("The study load has been canceled.");
                    ReadStudyFileVersion1(oStudyFile);
                    break;
                case CurrentVersion: ReadStudyFileCurrentVersion(oStudyFile); break;
                default:
                    // Any other version number aborts loading, and the error names the line where
                    // it was read.
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
        }

        public override void Save(CStudyFile oStudyFile)
		{
            // The write order must match ReadStudyFileCurrentVersion exactly, because the stream
            // carries no field names. QstOffset is not part of the study file.
            oStudyFile.Stream.WriteLine(CurrentVersion);
			
			oStudyFile.Stream.WriteLine(CallJavaScript);
			oStudyFile.Stream.WriteLine((int)JavaScriptCallOrder);
			Header1Text.Save(oStudyFile);
			Header2Text.Save(oStudyFile);
			FooterText.Save(oStudyFile);
            m_oSkips.Save(oStudyFile);

			oStudyFile.Stream.WriteTextBlock(HtmlHead);
			oStudyFile.Stream.WriteTextBlock(JavaScript);
			oStudyFile.Stream.WriteLine(m_strName);
			oStudyFile.Stream.WriteTextBlock(UserHTML);
			// Each variable is written as its count first, then its type number, then its own
			// data. The reader needs the type to build the right variable class before it loads
			// that variable.
			oStudyFile.Stream.WriteLine(m_oVariables.Count);
			foreach (IFreeFormatVariable oVariable in m_oVariables) {
				oStudyFile.Stream.WriteLine((int)oVariable.VariableType);
				oVariable.Save(oStudyFile);
			}
			QuestionPS.Save(oStudyFile);
		}

        #endregion

		#region ITranslatable Members

		public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
		{
			// Translation IDs are the caller's prefix plus question name plus a suffix. For prefix
			// "S_" and question "Q1" the header ID becomes "S_Q1_Header1", and it must match the
			// ID written by SaveToLangFile.
			strPrefix = strPrefix + this.m_strName + "_";
			strHrPrefix = strHrPrefix + "Question '" + this.m_strName + "' - ";

			// ImportLanguage receives the current text alongside the ID and a readable label, and
			// its result replaces that text.
			Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header1", Header1Text.Text, strHrPrefix + "Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
			Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header2", Header2Text.Text, strHrPrefix + "Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
			UserHTML = GlobalMethods.ImportLanguage(strPrefix + "QuestionTextHtml", UserHTML, strHrPrefix + "Question HTML - ", oLangFile, dictUnusedTransIds, oCallback);
			FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "Footer", FooterText.Text, strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds, oCallback);
			HtmlHead = GlobalMethods.ImportLanguage(strPrefix + "HtmlHead", HtmlHead, strHrPrefix + "HTML <head> Tag - ", oLangFile, dictUnusedTransIds, oCallback);
			// JavaScript is translated only when it is switched on, matching SaveToLangFile, which
			// exports it under the same condition.
			if (CallJavaScript)
				JavaScript = GlobalMethods.ImportLanguage(strPrefix + "JavaScript", JavaScript, strHrPrefix + "JavaScript - ", oLangFile, dictUnusedTransIds, oCallback);
			if (m_oVariables.Count > 0) {
				foreach (IFreeFormatVariable oVariable in m_oVariables)
					((ITranslatable)oVariable).LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
			}
		}

		public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
		{
			strPrefix = strPrefix + this.m_strName + "_";
            // Sends a progress message naming this question and its type before any units are
            // added.
            oCallback.SendMessage("Exporting " + this.m_strName + " " + BRASATEC.ZaldeVia.EQuestionType.EnumToString(BRASATEC.ZaldeVia.EQuestionType.Enum.FREE_FORMAT) + " text");
			oLangFile.AddTransUnit(strPrefix + "Header1", Header1Text.Text);
			oLangFile.AddTransUnit(strPrefix + "Header2", Header2Text.Text);
			oLangFile.AddTransUnit(strPrefix + "QuestionTextHtml", UserHTML);
			oLangFile.AddTransUnit(strPrefix + "Footer", FooterText.Text);
			// Units are always added for both headers, the HTML, the footer and the head tag, even
			// when empty.
			oLangFile.AddTransUnit(strPrefix + "HtmlHead", HtmlHead);
			if (CallJavaScript)
				oLangFile.AddTransUnit(strPrefix + "JavaScript", JavaScript);
			if (m_oVariables.Count > 0) {
				foreach (IFreeFormatVariable oVariable in m_oVariables)
					((ITranslatable)oVariable).SaveToLangFile(oLangFile, oCallback, strPrefix);
			}
		}

		#endregion

		#region Load
		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // Reads fields in exactly the order Save writes them.
            CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);

            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            JavaScript = oStudyFile.Stream.ReadTextBlock();
            m_strName = oStudyFile.Stream.ReadLine();
            UserHTML = oStudyFile.Stream.ReadTextBlock();
            // A fresh list replaces the old one, so loading into an existing question drops its
            // previous variables.
            m_oVariables = new CFreeFormatVariableList();
            int lCount = oStudyFile.Stream.ReadLineInt32();
            for (int x = 0; x < lCount; x++) {
                BRASATEC.ZaldeVia.EFreeFormatVariableType.Enum enumType = (BRASATEC.ZaldeVia.EFreeFormatVariableType.Enum)oStudyFile.Stream.ReadLineInt32();
                // The factory builds a variable of the stored type; AddVariable links it to this
                // question before it loads its own data from the stream.
                AddVariable(BRASATEC.ZaldeVia.CFreeFormatVariableFactory.EnumToVariable(enumType), x);
                m_oVariables[x].Load(oStudyFile);
            }
            // Print settings come last, after all variables, just as Save writes them.
            QuestionPS.Load(oStudyFile);
        }

        /// <summary>
        /// Version 1 records have no header, header 2, footer or print settings, so those keep
        /// their constructor defaults.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            JavaScriptCallOrder = (BRASATEC.ZaldeVia.EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            m_oSkips.Load(oStudyFile);
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            JavaScript = oStudyFile.Stream.ReadTextBlock();
            m_strName = oStudyFile.Stream.ReadLine();
            UserHTML = oStudyFile.Stream.ReadTextBlock();
            m_oVariables = new BRASATEC.ZaldeVia.CFreeFormatVariableList();
            int lCount = oStudyFile.Stream.ReadLineInt32();
            for (int x = 0; x < lCount; x++)
            {
                BRASATEC.ZaldeVia.EFreeFormatVariableType.Enum enumType = (BRASATEC.ZaldeVia.EFreeFormatVariableType.Enum)oStudyFile.Stream.ReadLineInt32();
                AddVariable(BRASATEC.ZaldeVia.CFreeFormatVariableFactory.EnumToVariable(enumType), x);
                m_oVariables[x].Load(oStudyFile);
            }
        }
		#endregion

		#region Verify

		public void StudyVerify(BRASATEC.ZaldeVia.CStudy oStudy, BRASATEC.ZaldeVia.CSymbolTables oSymbolTables, int lQuestionIdx, int lPage, BRASATEC.ZaldeVia.CVerifyResultCollection oResults)
		{
			// Each verification message is prefixed with the question name and the part it
			// concerns, e.g. "Question 'Q1' - Header 1 - ".
			string strHrPrefix = "Question '" + m_strName + "' - ";

			Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, strHrPrefix + "Header 1 - ");
			Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, strHrPrefix + "Header 2 - ");
			ScriptMethods.VerifyScriptInText(UserHTML, oSymbolTables, oResults, strHrPrefix + "Question HTML - ");
			FooterText.StudyVerify(oStudy, oSymbolTables, oResults, strHrPrefix + "Footer - ");
			ScriptMethods.VerifyScriptInText(HtmlHead, oSymbolTables, oResults, strHrPrefix + "HTML <head> Tag - ");

			// JavaScript that is switched off is not checked, even if code is stored.
			if (CallJavaScript)
				ScriptMethods.VerifyScriptInText(JavaScript, oSymbolTables, oResults, strHrPrefix + "JavaScript - ");

			foreach (IFreeFormatVariable oVariable in m_oVariables) {
				oVariable.StudyVerify(oStudy, oSymbolTables, oResults);
			}

			// The skips are stamped with the current name before they are checked, because they
			// may still carry an old one.
			m_oSkips.SetSkipsFrom(m_strName);
			m_oSkips.StudyVerify(oStudy, oSymbolTables, lQuestionIdx, lPage, oResults, strHrPrefix);
		}

		#endregion

        public override CFreeFormatQuestion Clone()
		{
			// Builds a new question and deep-copies each text, skip and print-settings object.
			// QstOffset is not copied, so the clone starts at 0.
			CFreeFormatQuestion oClone = new CFreeFormatQuestion();

			oClone.CallJavaScript = CallJavaScript;
			oClone.FooterText = FooterText.Clone();
			oClone.Header1Text = Header1Text.Clone();
			oClone.Header2Text = Header2Text.Clone();
			oClone.HtmlHead = HtmlHead;
			oClone.JavaScript = JavaScript;
			oClone.JavaScriptCallOrder = JavaScriptCallOrder;
			// Assigning Name runs RenameVariables while the clone has no variables, so it does
			// nothing; the copied variables already carry this question's prefix.
			oClone.Name = m_strName;
			oClone.UserHTML = UserHTML;
			oClone.Skips = m_oSkips.Clone();
			oClone.QuestionPS = QuestionPS.Clone();

			for (int x = 0; x < m_oVariables.Count; x++) {
				// Each variable is cloned and added through AddVariable, so the copy points at the
				// clone rather than at this question.
				oClone.AddVariable(m_oVariables[x].Clone(), x);
			}
			return oClone;
		}

		public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
		{
			// Turns off custom JavaScript, lets each variable prepare itself, then removes every
			// skip. This changes this instance in place.
			CallJavaScript = false;
			foreach (IFreeFormatVariable oVariable in m_oVariables) {
				oVariable.PreparePreviewStudy(oOrigStudy, oPreviewStudy);
			}
			Skips.RemoveAll();
		}

		public void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
		{
			// Same steps as PreparePreviewStudy, but each variable receives the test study.
			CallJavaScript = false;
			foreach (IFreeFormatVariable oVariable in m_oVariables) {
				oVariable.PrepareTestStudy(oOrigStudy, oTestStudy);
			}
			Skips.RemoveAll();
		}

		public IFreeFormatVariable GetVariable(int lIndex)
		{
			// Indexes the list directly; an index outside 0..Count-1 throws.
			return m_oVariables[lIndex];
		}

		public IFreeFormatVariable GetVariableByName(string strVarName)
		{
			// Returns the first variable whose name matches exactly and case-sensitively, or null
			// when none does.
			return this.m_oVariables.Find(delegate(IFreeFormatVariable x)
			{
				return x.Name.Equals(strVarName);
			});
		}

		public void AddVariable(IFreeFormatVariable oVariable, int lIndex)
		{
			// The back-reference is set before insertion. lIndex may range from 0 to Count, and
			// Count appends.
			oVariable.FreeFormatQuestion = this;
			m_oVariables.Insert(lIndex, oVariable);
		}

		public void SetVariable(IFreeFormatVariable oVariable, int lIndex)
		{
			// Replaces the entry at lIndex; the new variable is linked to this question first.
			oVariable.FreeFormatQuestion = this;
			m_oVariables[lIndex] = oVariable;
		}

		public void DeleteVariable(int lIndex)
		{
			m_oVariables.RemoveAt(lIndex);
		}

		public void MoveUpVariable(int lIndex)
		{
			// Moving within the list changes print order, Qst output order and study-file order.
			m_oVariables.MoveUp(lIndex);
		}

		public void MoveDownVariable(int lIndex)
		{
			m_oVariables.MoveDown(lIndex);
		}

		private void HandleConvertCustomJavaScriptVerify(BRASATEC.ZaldeVia.CStudyFile oStudyFile)
		{
			// A note is recorded only when JavaScript text exists, whether or not CallJavaScript
			// is on.
			if (JavaScript != "")
				oStudyFile.AddConversionNote(string.Format(BRASATEC.ZaldeVia.StudyConversionStrings.STR_WARN_JAVASCRIPT_VERIFY, m_strName));
		}

		private void RenameVariables()
		{
			foreach (IFreeFormatVariable oVariable in m_oVariables) {
				string strNewName = oVariable.Name;
				// Keeps everything from the first '_' onward and puts the new question name in
				// front, so "Q1_age" under "Q5" becomes "Q5_age". Every variable name must contain
				// '_'; otherwise IndexOf returns -1 and Substring throws. A name such as "Q_1_age"
				// splits at its first '_' and becomes "Q5_1_age".
				strNewName = strNewName.Substring(strNewName.IndexOf('_'));
				strNewName = m_strName + strNewName;
				oVariable.Name = strNewName;
			}
		}

		#region Editor Specific
		/// <summary>
		/// Reads back exactly the keys GetObjectData writes.
		/// </summary>
		public CFreeFormatQuestion(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			QstOffset = (int)info.GetInt32("QstOffset");
			m_oVariables = (CFreeFormatVariableList)info.GetValue("m_oVariables", typeof(CFreeFormatVariableList));
            // Deserialized variables do not pass through AddVariable, so their back-references are
            // restored here.
            m_oVariables.ForEach(f => f.FreeFormatQuestion = this);
			CallJavaScript = (bool)info.GetBoolean("CallJavaScript");
			JavaScriptCallOrder = (BRASATEC.ZaldeVia.EJavaScriptCallOrder.Enum)info.GetValue("JavaScriptCallOrder", typeof(BRASATEC.ZaldeVia.EJavaScriptCallOrder.Enum));
			FooterText = (BRASATEC.ZaldeVia.CFormattedText)info.GetValue("FooterText", typeof(BRASATEC.ZaldeVia.CFormattedText));
			Header1Text = (BRASATEC.ZaldeVia.CFormattedText)info.GetValue("Header1Text", typeof(BRASATEC.ZaldeVia.CFormattedText));
			Header2Text = (BRASATEC.ZaldeVia.CFormattedText)info.GetValue("Header2Text", typeof(BRASATEC.ZaldeVia.CFormattedText));
			QuestionPS = (CPrintSettings)info.GetValue("QuestionPS", typeof(CPrintSettings));
			m_oSkips = (BRASATEC.ZaldeVia.CSkipArray)info.GetValue("m_oSkips", typeof(BRASATEC.ZaldeVia.CSkipArray));
			HtmlHead = (string)info.GetString("HtmlHead");
			JavaScript = (string)info.GetString("JavaScript");
			// The name is set directly, so no renaming runs; the variables already hold their
			// stored names.
			m_strName = (string)info.GetString("m_strName");
			UserHTML = (string)info.GetString("UserHTML");
		}
		#endregion

        #region IDataOwner Members

        public EDataCategory.Enum Category => EDataCategory.Enum.FREE_FORMAT;

        public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
        {
            // Finds the first variable whose name equals the export name and returns its value
            // labels. Returns null when no variable matches.
            return m_oVariables.Where(t => strExportName.Equals(t.Name)).Select(t => ((IDataOwner)t).GetValueLabels(strExportName)).FirstOrDefault();
        }
        public CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap)
        {
            // Same lookup as GetValueLabels; the export symbol comes from the matching variable,
            // or null when none matches.
            return m_oVariables.Where(t => strExportName.Equals(t.Name)).Select(t => ((IDataOwner)t).GetExportSymbol(strExportName, oProfile, oRecodeMap)).FirstOrDefault();
        }

        #endregion

        #region IEnumerable<IFreeFormatVariable> Members

        public System.Collections.Generic.IEnumerator<IFreeFormatVariable> GetEnumerator()
        {
            // Iterating the question yields its variables in list order.
            return ((IEnumerable<IFreeFormatVariable>)m_oVariables).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator passes through to the generic one, so both yield the same
            // sequence.
            return this.GetEnumerator();
        }

        #endregion
    }
}
