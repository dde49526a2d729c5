/*
 * Models the single fixed "Start" question of a study: its two headers, footer, password-label
 * text, HTML head, optional custom JavaScript, skips and print settings. The same state moves
 * through several channels: the versioned line-based study file (Save, then Load with one reader
 * per version), clipboard XML (GetElement/SetElement), binary serialization (GetObjectData and the
 * SerializationInfo constructor), language files for translation, and printing. GetQstObject and
 * GetQstObjectForPageListSection turn the settings into Qst item trees, and StudyVerify checks
 * scripts, skips and loop placement. The name is fixed at "Start", and the Skips getter re-tags
 * the skip array with that name each time it is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using BRASATEC.Data;
namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Marked serializable, but serialization is driven by GetObjectData and the matching
    /// SerializationInfo constructor below, so their key names must stay identical.
    /// </summary>
    [Serializable]
	public class CStartQuestion : DataClipboardModel<CStartQuestion>, IPrintStudy, IQuestion, IClipboardXml, ITranslatable
	{
		// Private Member Varibles

		private const string m_strName = "Start";

        /// <summary>
        /// Holds both pre- and post-skips in one array. Reads through the Skips property call
        /// SetSkipsFrom first, but GetElement, PrintToFile, Save, Clone and
        /// GetQstObjectForPageListSection use this field directly and skip that call.
        /// </summary>
        private CSkipArray m_oSkips;

        // Version to use when readying from a study file.
		private const int CurrentVersion = 4;
        /// <summary>
        /// SetElement applies clipboard XML only when its version attribute equals this value; any
        /// other version is ignored without error.
        /// </summary>
        private const string m_strClipboardXmlCurrentVersion = "1";
        public const string ClipboardXmlElementName = "startQuestion";

		/// <summary>
		/// Every reference member gets an empty object or empty string here, because later methods
		/// dereference them without null checks, for example the `.Text != ""` tests in
		/// PrintToFile, `HtmlHead.Trim()` in GetQstObject and the GetElement calls on each
		/// formatted text.
		/// </summary>
		public CStartQuestion()
		{
			JavaScriptCallOrder = EJavaScriptCallOrder.Enum.AFTER;
			CallJavaScript = false;
			BodyAlignment = EAlign.Enum.DEFAULT;
			HtmlHead = "";
			JavaScript = "";
			QuestWidth = "";

			Header1Text = new CFormattedText();
			Header2Text = new CFormattedText();
			FooterText = new CFormattedText();
			PwdLabelsFormat = new CFormattedText();
			m_oSkips = new CSkipArray();
			QuestionPS = new CPrintSettings();

		}

		/// <summary>
		/// Reads the same keys GetObjectData writes. Enums come back from ints. Name is read but
		/// its setter discards it. QstOffset is not among the keys, so a deserialized instance has
		/// offset 0.
		/// </summary>
		public CStartQuestion(SerializationInfo info, StreamingContext context)
		{
			BodyAlignment = (EAlign.Enum)info.GetInt32("BodyAlignment");
			CallJavaScript = info.GetBoolean("CallJavaScript");
			FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
			Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
			Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
			HtmlHead = info.GetString("HtmlHead");
			JavaScript = info.GetString("JavaScript");
			JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)info.GetInt32("JavaScriptCallOrder");
			Name = info.GetString("Name");
			PwdLabelsFormat = (CFormattedText)info.GetValue("PwdLabelsFormat", typeof(CFormattedText));
			QuestWidth = info.GetString("QuestWidth");
			QuestionPS = (CPrintSettings)info.GetValue("QuestionPS", typeof(CPrintSettings));
			Skips = (CSkipArray)info.GetValue("Skips", typeof(CSkipArray));
		}


		/////////////////////////////////////////
		// Public Properties
		/////////////////////////////////////////

		public int CiWSize
		{
			get { return 0; }
		}

        public bool IsClipboardable
        {
            get { return false; }
        }

		// Interface IQuestion Members.

        string IQuestion.Name { get { return m_strName; } set { } }

        public EQuestionType.Enum QuestionType
        {
            get { return EQuestionType.Enum.START; }
        }

        /// <summary>
        /// Routes the interface through the public Skips property, so IQuestion callers also get
        /// SetSkipsFrom applied before the array is returned.
        /// </summary>
        CSkipArray IQuestion.Skips { get { return Skips; } set { Skips = value; } }

		/// <summary>
		/// Written out as "offset" in GetQstObjectForPageListSection, but Save, GetElement,
		/// GetObjectData and Clone do not carry it, so it must be set on each instance before that
		/// call.
		/// </summary>
		public int QstOffset { get; set; }

		public EAlign.Enum BodyAlignment { get; set; }

		public bool CallJavaScript { get; set; }

		public CFormattedText FooterText { get; set; }

		public CFormattedText Header1Text { get; set; }

		public CFormattedText Header2Text { get; set; }

		public string HtmlHead { get; set; }

		public string JavaScript { get; set; }

		public EJavaScriptCallOrder.Enum JavaScriptCallOrder { get; set; }

		/// <summary>
		/// Always returns "Start". The setter discards its value, so assignments from
		/// deserialization or from IQuestion.Name have no effect.
		/// </summary>
		public string Name
		{
			get
			{
				return m_strName;
			}
			set
			{
				// Don't let them set this.
			}
		}

		public CFormattedText PwdLabelsFormat { get; set; }

		/// <summary>
		/// The getter tags the skips with "Start" on every read before handing them out. The setter
		/// replaces the array outright, which Clone relies on to give the copy its own skips.
		/// </summary>
		public CSkipArray Skips
		{
			get
			{
				m_oSkips.SetSkipsFrom(m_strName);
				return m_oSkips;
			}
			set
			{
				m_oSkips = value;
			}
		}

		public CPrintSettings QuestionPS { get; set; }

		public string QuestWidth { get; set; }

        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Each formatted text is wrapped in a named element whose content comes from
        /// CFormattedText.GetElement. SetElement later looks inside that wrapper for a
        /// "formattedText" child and expects the skip and print-settings elements as "skips" and
        /// "printSettings". The bool is written as "true"/"false" and the enums by their names,
        /// which the (bool) cast and Enum.Parse in SetElement read back.
        /// </summary>
        public override XElement GetElement()
        {
            return new XElement(ClipboardXmlElementName,
                                new XAttribute("version", m_strClipboardXmlCurrentVersion),
                                new XElement("header1Text", Header1Text.GetElement()),
                                new XElement("header2Text", Header2Text.GetElement()),
                                new XElement("footerText", FooterText.GetElement()),
                                m_oSkips.GetElement(),
                                QuestionPS.GetElement(),
                                new XElement("htmlHead", HtmlHead),
                                new XElement("callJavaScript", CallJavaScript),
                                new XElement("javaScriptCallOrder", JavaScriptCallOrder),
                                new XElement("javaScript", JavaScript),
                                new XElement("questionWidth", QuestWidth),
                                new XElement("bodyAlign", BodyAlignment),
                                new XElement("passwordLabelsFormat", PwdLabelsFormat.GetElement())
                                );
        }

        /// <summary>
        /// A wrong element name or version makes this a silent no-op. If the version attribute or
        /// any expected child element is missing, the chained `.Value`/`.Element` calls throw a
        /// NullReferenceException partway through, leaving some fields already overwritten.
        /// </summary>
        public override void SetElement(XElement xml)
        {
            if(xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == m_strClipboardXmlCurrentVersion)
            {
                Header1Text.SetElement(xml.Element("header1Text").Element("formattedText"));
                Header2Text.SetElement(xml.Element("header2Text").Element("formattedText"));
                FooterText.SetElement(xml.Element("footerText").Element("formattedText"));

                m_oSkips.SetElement(xml.Element("skips"));
                QuestionPS.SetElement(xml.Element("printSettings"));

                HtmlHead = XElementHelper.Text(xml.Element("htmlHead"));
                CallJavaScript = (bool)xml.Element("callJavaScript");
                // Enum.Parse throws if the stored name matches no member, for example after an
                // enum member was renamed.
                JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)Enum.Parse(typeof(EJavaScriptCallOrder.Enum), xml.Element("javaScriptCallOrder").Value);
                JavaScript = XElementHelper.Text(xml.Element("javaScript"));
                QuestWidth = XElementHelper.Text(xml.Element("questionWidth"));
                BodyAlignment = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), xml.Element("bodyAlign").Value);
                PwdLabelsFormat.SetElement(xml.Element("passwordLabelsFormat").Element("formattedText"));
            }
        }

		/// <summary>
		/// Adds exactly one node, named "Start", to the shared list. SetTreeViewNodes must later
		/// consume nodes in the same order that the Get calls produced them.
		/// </summary>
		public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			CCheckTreeViewNode oTreeViewNode = QuestionPS.GetCheckTreeViewNode();
			oTreeViewNode.Name = m_strName;
			colTreeViewNodes.Add(oTreeViewNode);

		}	// End of GetTreeViewNodes() Method.

		/// <summary>
		/// Prints nothing unless the print settings are checked or bForce is set. The "Type" line
		/// comes first, then pre-skips, then each non-empty header or footer, then post-skips.
		/// Password labels, the HTML head and the JavaScript are not printed.
		/// </summary>
		public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
		{

			if(QuestionPS.Checked == false && bForce == false)
			{
				return;			// Don't want to print this one.
			}

			// Only the presence of the key in dictSettings matters; its value is never read.
			object psQuestionSettingsHeaderLabels = PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS;
			bool bShowLabels = dictSettings.Contains(psQuestionSettingsHeaderLabels);

			oFile.Header3("Question Name: Start");

			oFile.Label2("Type");
			oFile.WriteLine(EQuestionType.EnumToString(EQuestionType.Enum.START));
			oFile.ShortSeparator();

			object psQuestionSettingsSkipLogic = PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC;
			if(dictSettings.Contains(psQuestionSettingsSkipLogic))
			{
				m_oSkips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.PRE_SKIP, true);
			}

			// Empty sections are omitted entirely. With labels off, a blank line stands in for the
			// label, so each printed section is still set apart.
			if(Header1Text.Text != "")
			{
				if(bShowLabels == true)
				{
					oFile.Label1("Header 1");
				}
				else
				{
					oFile.WriteLine("");
				}
				oFile.WriteLine(Header1Text.Text);
			}

			if(Header2Text.Text != "")
			{
				if(bShowLabels == true)
				{
					oFile.Label1("Header 2");
				}
				else
				{
					oFile.WriteLine("");
				}
				oFile.WriteLine(Header2Text.Text);
			}

			if(FooterText.Text != "")
			{
				if(bShowLabels == true)
				{
					oFile.Label1("Footer");
				}
				else
				{
					oFile.WriteLine("");
				}
				oFile.WriteLine(FooterText.Text);
			}

			// The post-skip block is gated on the same settings key as the pre-skip block, so skip
			// logic prints either on both sides or on neither.
			object psQuestionSettingsSkipLogic2 = PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC;
			if(dictSettings.Contains(psQuestionSettingsSkipLogic2))
			{
				m_oSkips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.POST_SKIP, true);
			}
		}

		/// <summary>
		/// Removes and uses the node at index 0, so the shared list shrinks as each question takes
		/// its own node in turn. An empty list throws. Returns true only when the print settings
		/// report a change.
		/// </summary>
		public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			bool bChanged = false;

			CCheckTreeViewNode oNode = (CCheckTreeViewNode)colTreeViewNodes[0];
			colTreeViewNodes.RemoveAt(0);

			if(QuestionPS.SetCheckTreeViewNode(oNode) == true)
			{
				bChanged = true;
			}

			return bChanged;

		}	// End of SetTreeViewNodes() Method.

		public void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
		{
		}

		public void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
		{


		}	// End of AddVariablesToSymbolTable() Method.

		/// <summary>
		/// The interface clone returns the typed deep copy made by Clone below.
		/// </summary>
		IQuestion IQuestion.Clone()
		{
			return this.Clone();
		}

		#region IQuestion Members

		public bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs)
		{
			return false;
		}

		public void GetAdditionalNames(List<string> oManagedNames, CLongArray oNameTypes)
		{
		}

		/// <summary>
		/// Returns null rather than an empty list, so callers must allow for null.
		/// </summary>
		public List<string> GetUsedLists()
		{
			return null;
		}

		/// <summary>
		/// For the custom-JavaScript verify message, varArgs[0] must be a CStudyFile or the cast
		/// throws. Every message, including that one, is then passed on to the skips.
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

		public void RenameAdditionalNames(Hashtable oNames)
		{
		}

        public bool HasQstObject
        {
            get { return true; }
        }

		/// <summary>
		/// Builds a "Start" object with optional entries. A "Jscript" sub-object is added only when
		/// CallJavaScript is set; it holds the lowercased call-order name and the code passed
		/// through ScriptMethods.ESTEP with the symbol tables. The header1, header2, passwords and
		/// footer entries are always added, even when their text is empty.
		/// </summary>
		public IQstItem GetQstObject(CSymbolTables oSymbolTables)
		{
            CQstItemFactory oItemFactory = new CQstItemFactory();
            CQstObject qstQuest = new CQstObject() { QstType = m_strName };
            if (this.CallJavaScript)
            {
                CQstObject qstJs = new CQstObject() { QstType = "Jscript" };
                qstJs.AddItem("call_order", oItemFactory.GetNewString(EJavaScriptCallOrder.EnumToString(this.JavaScriptCallOrder).ToLower()));
                qstJs.AddItem("code", oItemFactory.GetNewString(ScriptMethods.ESTEP(this.JavaScript, oSymbolTables)));
                qstQuest.AddItem("js_custom", qstJs);
            }

            // Whitespace-only content is dropped: "  " trims to "" and produces no head_tag entry.
            if (this.HtmlHead.Trim() != "")
                qstQuest.AddItem("head_tag", oItemFactory.GetNewString(ScriptMethods.ESTEP(this.HtmlHead, oSymbolTables)));

            // Default alignment adds no entry, so the output only carries alignments the user
            // chose.
            if (this.BodyAlignment != EAlign.Enum.DEFAULT)
                qstQuest.AddItem("body_align", oItemFactory.GetNewString(EAlign.EnumToString(this.BodyAlignment).ToLower()));

            // No trim here, so a width of " " is still emitted as-is.
            if (this.QuestWidth != "")
                qstQuest.AddItem("quest_width", oItemFactory.GetNewString(this.QuestWidth));
            
            qstQuest.AddItem("header1", this.Header1Text.GetQstObjectTextFormat(oSymbolTables));
            qstQuest.AddItem("header2", this.Header2Text.GetQstObjectTextFormat(oSymbolTables));
            qstQuest.AddItem("passwords", this.PwdLabelsFormat.GetQstObjectTextFormat(oSymbolTables));
            qstQuest.AddItem("footer", this.FooterText.GetQstObjectTextFormat(oSymbolTables));

			return qstQuest;
		}

        /// <summary>
        /// Emits the page-list entry as a named "Quest" object whose name is a literal lookup
        /// expression keyed by "Start". Type and offset come from EnumToQstNum and QstOffset. Pre-
        /// and post-skip entries are added only when the matching filtered set is non-empty, so a
        /// start question without skips carries just name, type and offset.
        /// </summary>
        public IQstItem GetQstObjectForPageListSection(CSymbolTables oSymbolTables)
        {
            CQstItemFactory oItemFactory = new CQstItemFactory();
            CQstNamedObject qstQuest = new CQstNamedObject() { Name = "$authlib::GlobalQuestNameLookup{\"Start\"}", QstType = "Quest" };
            qstQuest.AddItem("name", oItemFactory.GetNewString(m_strName));
            qstQuest.AddItem("type", oItemFactory.GetNewLong(EQuestionType.EnumToQstNum(EQuestionType.Enum.START)));
            qstQuest.AddItem("offset", oItemFactory.GetNewOffset(this.QstOffset));

            CSkipArray preSkips = this.m_oSkips.GetSkips(ESkipType.Enum.PRE_SKIP);
            if (preSkips.Count > 0)
                qstQuest.AddItem("pre_skip", preSkips.GetQstObject(oSymbolTables));

            CSkipArray postSkips = this.m_oSkips.GetSkips(ESkipType.Enum.POST_SKIP);
            if (postSkips.Count > 0)
                qstQuest.AddItem("post_skip", postSkips.GetQstObject(oSymbolTables));

            return qstQuest;
        }

		public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "")
		{
		}

		#endregion

        /// <summary>
        /// Reads the version line first. Version 4 is read directly. Versions 1 to 3 need
        /// oStudyFile.ShouldConvert() to return true, or a StudyConversionCancelException is thrown
        /// before any more lines are read. Any other number throws with the current stream line.
        /// Example: a file whose first value is 3 asks ShouldConvert, then runs
        /// ReadStudyFileVersion3.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            int lFileVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oReadAction;
            var bConvert = true;

            switch (lFileVersion)
            {
                case CurrentVersion:
                    oReadAction = ReadStudyFileCurrentVersion;
                    bConvert = false;
                    break;

                case 3:
                    oReadAction = ReadStudyFileVersion3;
                    break;

                case 2:
                    oReadAction = ReadStudyFileVersion2;
                    break;

                case 1:
                    oReadAction = ReadStudyFileVersion1;
                    break;
                default:
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (bConvert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            oReadAction(oStudyFile);
        }

        /// <summary>
        /// The write order here is the format. ReadStudyFileCurrentVersion reads the same fields in
        /// the same order, and Load tells formats apart only by the version number written first.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
		{
            oStudyFile.Stream.WriteLine(CurrentVersion.ToString());
			Header1Text.Save(oStudyFile);
			Header2Text.Save(oStudyFile);
			oStudyFile.Stream.WriteLine((int)BodyAlignment);
			PwdLabelsFormat.Save(oStudyFile);
			FooterText.Save(oStudyFile);
			oStudyFile.Stream.WriteLine(QuestWidth);
			oStudyFile.Stream.WriteTextBlock(HtmlHead);
			oStudyFile.Stream.WriteLine(CallJavaScript);
			oStudyFile.Stream.WriteLine((int)JavaScriptCallOrder);
			oStudyFile.Stream.WriteTextBlock(JavaScript);
			m_oSkips.Save(oStudyFile);
			QuestionPS.Save(oStudyFile);
		}

        /// <summary>
        /// Translation ids get "Start_" appended to the caller's prefix. For example, prefix "P1_"
        /// yields "P1_Start_Header1", and the readable label becomes "Question 'Start' - Header 1 -
        /// ". JavaScript is imported only when CallJavaScript is set, matching the ids that
        /// SaveToLangFile exports. PwdLabelsFormat is not translated.
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            strPrefix += "Start_";
            strHrPrefix += "Question 'Start' - ";

            this.Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header1", this.Header1Text.Text, strHrPrefix + "Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
            this.Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header2", this.Header2Text.Text, strHrPrefix + "Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
            this.FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "Footer", this.FooterText.Text, strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds, oCallback);
            this.HtmlHead = GlobalMethods.ImportLanguage(strPrefix + "HtmlHead", this.HtmlHead, strHrPrefix + "HTML <head> Tag - ", oLangFile, dictUnusedTransIds, oCallback);

            if (this.CallJavaScript)
                this.JavaScript = GlobalMethods.ImportLanguage(strPrefix + "JavaScript", this.JavaScript, strHrPrefix + "JavaScript - ", oLangFile, dictUnusedTransIds, oCallback);
        }

        /// <summary>
        /// Exports the same ids that LoadFromLangFile imports. The two id sets must stay in step,
        /// or imported translations will not match their exported units.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            strPrefix += "Start_";
            oCallback.SendMessage("Exporting Start " + EQuestionType.EnumToString(EQuestionType.Enum.START) + " text");

            oLangFile.AddTransUnit(strPrefix + "Header1", this.Header1Text.Text);
            oLangFile.AddTransUnit(strPrefix + "Header2", this.Header2Text.Text);
            oLangFile.AddTransUnit(strPrefix + "Footer", this.FooterText.Text);
            oLangFile.AddTransUnit(strPrefix + "HtmlHead", this.HtmlHead);

            if (this.CallJavaScript)
                oLangFile.AddTransUnit(strPrefix + "JavaScript", this.JavaScript);
        }

        /// <summary>
        /// Mirrors Save field for field; any change to one must be made in the other.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            this.BodyAlignment = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            this.PwdLabelsFormat.Load(oStudyFile);
            this.FooterText.Load(oStudyFile);
            this.QuestWidth = oStudyFile.Stream.ReadLine();
            this.HtmlHead = oStudyFile.Stream.ReadTextBlock();
            this.CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            this.JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            this.JavaScript = oStudyFile.Stream.ReadTextBlock();
            m_oSkips.Load(oStudyFile);
            QuestionPS.Load(oStudyFile);
        }

        /// <summary>
        /// Version 3 has no password-label text and no width. The int after the headers is read and
        /// discarded rather than assigned to BodyAlignment, so alignment, PwdLabelsFormat and
        /// QuestWidth keep whatever values they already had.
        /// </summary>
        private void ReadStudyFileVersion3(CStudyFile oStudyFile)
        {
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            oStudyFile.Stream.ReadLineInt32();
            FooterText.Load(oStudyFile);
            this.HtmlHead = oStudyFile.Stream.ReadTextBlock();
            this.CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            this.JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            this.JavaScript = oStudyFile.Stream.ReadTextBlock();
            m_oSkips.Load(oStudyFile);
            QuestionPS.Load(oStudyFile);
        }

        /// <summary>
        /// Version 2 stores user-name and password header texts between the headers and the footer.
        /// It has no HTML head, JavaScript or width fields. The first cache item flags the
        /// password-to-start conversion, and a conversion note records it.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_PASSWORD_Q_TO_START_Q, null);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);

            // We store these items to add text to the start question. They are loaded by the password question.
            CFormattedText oUserNameHeader = new CFormattedText();
            oUserNameHeader.Load(oStudyFile);
            oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_USER_NAME_FORMATTED_TEXT, oUserNameHeader);

            CFormattedText oPwdHeader = new CFormattedText();
            oPwdHeader.Load(oStudyFile);
            oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_PASSWORD_FORMATTED_TEXT, oPwdHeader);

            FooterText.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);
            QuestionPS.Load(oStudyFile);

            oStudyFile.AddConversionNote(StudyConversionStrings.STR_PASSWORD_TO_START);
        }

        /// <summary>
        /// Same layout as version 2 except there is no print-settings block, so QuestionPS keeps
        /// its existing value.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_PASSWORD_Q_TO_START_Q, null);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);

            // We store these items to add text to the start question. They are loaded by the password question.
            CFormattedText oUserNameHeader = new CFormattedText();
            oUserNameHeader.Load(oStudyFile);
            oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_USER_NAME_FORMATTED_TEXT, oUserNameHeader);

            CFormattedText oPwdHeader = new CFormattedText();
            oPwdHeader.Load(oStudyFile);
            oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_PASSWORD_FORMATTED_TEXT, oPwdHeader);

            FooterText.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);

            oStudyFile.AddConversionNote(StudyConversionStrings.STR_PASSWORD_TO_START);
        }

		/// <summary>
		/// Each text is verified with a prefix that names its location in the messages. The
		/// JavaScript is checked only when enabled. Skips are re-tagged with "Start" before
		/// verification, and the loop check is bypassed in preview mode.
		/// </summary>
		public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lQuestionIdx, int lPage, CVerifyResultCollection oResults)
		{
			Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, "Start Question - Header 1 - ");
			Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, "Start Question - Header 2 - ");
			FooterText.StudyVerify(oStudy, oSymbolTables, oResults, "Start Question - Footer - ");
			ScriptMethods.VerifyScriptInText(HtmlHead, oSymbolTables, oResults, "Start Question - HTML <head> Tag - ");
			if (CallJavaScript == true)
			{
				ScriptMethods.VerifyScriptInText(JavaScript, oSymbolTables, oResults, "Start Question - JavaScript - ");
			}
			m_oSkips.SetSkipsFrom(m_strName);
			m_oSkips.StudyVerify(oStudy, oSymbolTables, lQuestionIdx, lPage, oResults, "Start Question - ");
			CVerifyResult oResult;
			
			// VerifyQuestionNotInLoop returns false and supplies oResult when the question is
			// inside a loop; only then is the result recorded.
			if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW && GlobalMethods.VerifyQuestionNotInLoop(oStudy, this, "The {0} question '{1}' is involved in a loop.  {0} questions may not be included in a loop.", out oResult) == false)
			{
				oResults.Add(oResult);
			}
		}

		/// <summary>
		/// Populates a SerializationInfo with the data needed to serialize the target object.
		/// </summary>
		/// <param name="info">The SerializationInfo to populate with data.</param>
		/// <param name="context">The source (see StreamingContext) for this serialization.</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Enums are stored as ints to match the casts in the deserialization constructor.
			// Skips is read through the property, so SetSkipsFrom runs before it is stored.
			info.AddValue("BodyAlignment", (int)BodyAlignment);
			info.AddValue("CallJavaScript", CallJavaScript);
			info.AddValue("FooterText", FooterText);
			info.AddValue("Header1Text", Header1Text);
			info.AddValue("Header2Text", Header2Text);
			info.AddValue("HtmlHead", HtmlHead);
			info.AddValue("JavaScript", JavaScript);
			info.AddValue("JavaScriptCallOrder", (int)JavaScriptCallOrder);
			info.AddValue("Name", Name);
			info.AddValue("PwdLabelsFormat", PwdLabelsFormat);
			info.AddValue("QuestWidth", QuestWidth);
			info.AddValue("QuestionPS", QuestionPS);
			info.AddValue("Skips", Skips);
		}



        /// <summary>
        /// Formatted texts, skips and print settings are deep-copied through their own Clone
        /// methods, so edits to the copy do not reach this instance. Name is fixed anyway, and
        /// QstOffset is not copied, so the clone starts at 0.
        /// </summary>
        public override CStartQuestion Clone()
        {
            return new CStartQuestion()
            {
                BodyAlignment = this.BodyAlignment,
                CallJavaScript = this.CallJavaScript,
                HtmlHead = this.HtmlHead,
                JavaScriptCallOrder = this.JavaScriptCallOrder,
                JavaScript = this.JavaScript,
                Header1Text = this.Header1Text.Clone(),
                Header2Text = this.Header2Text.Clone(),
                FooterText = this.FooterText.Clone(),
                PwdLabelsFormat = this.PwdLabelsFormat.Clone(),
                Skips = this.m_oSkips.Clone(),
                QuestionPS = this.QuestionPS.Clone(),
                QuestWidth = this.QuestWidth
            };
        }



        /// <summary>
        /// Clears every skip on this instance. Neither study argument is used.
        /// </summary>
        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            Skips.RemoveAll();
        }

        /// <summary>
        /// A test study gets the same preparation as a preview, so its start question also has no
        /// skips.
        /// </summary>
        public void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
        {
            PreparePreviewStudy(oOrigStudy, oTestStudy);
        }

        /// <summary>
        /// Adds the warning note whenever JavaScript text exists, even if CallJavaScript is off.
        /// </summary>
        private void HandleConvertCustomJavaScriptVerify(CStudyFile oStudyFile)
        {
            if (this.JavaScript != "")
            {
                oStudyFile.AddConversionNote(String.Format(StudyConversionStrings.STR_WARN_JAVASCRIPT_VERIFY, m_strName));
            }
        }
	}
}
