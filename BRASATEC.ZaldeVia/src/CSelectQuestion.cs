/*
 * Models one select-style survey question (radio buttons, check boxes or a combo box) whose
 * response options come from a named list. The question moves between three storage forms: the
 * line-based study file (Save writes version 3, and Load hands off to a reader for version 1, 2 or
 * 3), .NET binary serialization through GetObjectData and the matching constructor, and clipboard
 * XML through GetElement and SetElement. Most other members resolve ListName through the global
 * CListManager listener, or through the list's parent list. From that list they derive variable
 * names, symbol-table entries, upload and export symbols, printed documentation, runtime QST
 * objects and verification results. The skip array in m_oSkips is shared by the printing, saving,
 * verification and message paths. List rename and delete messages keep ListName in step with the
 * list manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.Serialization;
using System.Text;
using System.Linq;
using System.Xml.Linq;


namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Marked serializable so the binary formatter calls GetObjectData and the SerializationInfo
	/// constructor. The base class is parameterised on this same type, so Clone can return
	/// CSelectQuestion directly.
	/// </summary>
	[Serializable()]
	public class CSelectQuestion : DataClipboardModel<CSelectQuestion>, IListQuestion, IPrintStudy, IQuestion, IClipboardXml, ITranslatable, IDataOwner, ISerializable
	{
		/// <summary>
		/// Save writes this number as the first line of the question block. Load only accepts it
		/// through its case 3, which reads with ReadStudyFileCurrentVersion, so raising it needs a
		/// matching new case and reader.
		/// </summary>
		private const int CurrentVersion = 3;
		/// <summary>
		/// Backing store for Skips. GetElement, SetElement, Save, Load, PrintToFile and
		/// HandleActionMessage use it directly, without the SetSkipsFrom call that the Skips getter
		/// makes.
		/// </summary>
		private CSkipArray m_oSkips;
		
		/// <summary>
		/// SetElement compares the XML "version" attribute to this string and ignores the whole
		/// element on any mismatch, so changing it makes earlier clipboard XML unusable.
		/// </summary>
		private const string ClipboardXmlCurrentVersion = "1";
		public const string ClipboardXmlElementName = "selectQuestion";

        #region CONSTRUCTORS

        /// <summary>
        /// Defaults are a required radio question in one column, with no check-count rule and
        /// min/max check expressions of "0". Every text object and string starts non-null because
        /// PrintToFile, GetQstObject and StudyVerify call .Text, Trim() and compare against ""
        /// without null checks.
        /// </summary>
        public CSelectQuestion()
		{
            CallJavaScript = false;
            RandomizeRespOpts = false;
            RequireResponse = true;
            CheckVerType = ECheckVerificationType.Enum.NONE;
            JavaScriptCallOrder = EJavaScriptCallOrder.Enum.AFTER;
            SelectType = ESelectQuestionType.Enum.RADIO;
            MaxChecks = "0";
            MinChecks = "0";
            NumColumns = 1;
            QstOffset = 0;
			m_oSkips = new CSkipArray();
			FooterText = new CFormattedText();
			Header1Text = new CFormattedText();
			Header2Text = new CFormattedText();
			QuestionText = new CFormattedText();
			QuestionPS = new CPrintSettings();
			RespOptFormat = new CFormattedText();
			ComboDefaultText = "";
			ErrorString = "";
			HtmlHead = "";
			JavaScript = "";
			ListName = "";
			Name = "";
			QuestWidth = "";
		}

        /// <summary>
        /// Reads exactly the keys written by GetObjectData, so both must change together. QstOffset
        /// is not among them and stays 0. Skips goes through the property setter, which stores the
        /// array in m_oSkips.
        /// </summary>
        public CSelectQuestion(SerializationInfo info, StreamingContext context)
        {
            CallJavaScript = info.GetBoolean("CallJavaScript");
            CheckVerType = (ECheckVerificationType.Enum) info.GetValue("CheckVerType", typeof(ECheckVerificationType.Enum));
            ComboDefaultText = info.GetString("ComboDefaultText");
            ErrorString = info.GetString("ErrorString");
            FooterText = (CFormattedText) info.GetValue("FooterText", typeof(CFormattedText));
            Header1Text = (CFormattedText) info.GetValue("Header1Text", typeof(CFormattedText));
            Header2Text = (CFormattedText) info.GetValue("Header2Text", typeof(CFormattedText));
            HtmlHead = info.GetString("HtmlHead");
            JavaScript = info.GetString("JavaScript");
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum) info.GetValue("JavaScriptCallOrder", typeof(EJavaScriptCallOrder.Enum));
            ListName = info.GetString("ListName");
            MaxChecks = info.GetString("MaxChecks");
            MinChecks = info.GetString("MinChecks");
            Name = info.GetString("Name");
            NumColumns = info.GetInt32("NumColumns");
            QuestionText = (CFormattedText) info.GetValue("QuestionText", typeof(CFormattedText));
            QuestWidth = info.GetString("QuestWidth");
            RandomizeRespOpts = info.GetBoolean("RandomizeRespOpts");
            RequireResponse = info.GetBoolean("RequireResponse");
            RespOptFormat = (CFormattedText) info.GetValue("RespOptFormat", typeof(CFormattedText));
            SelectType = (ESelectQuestionType.Enum) info.GetValue("SelectType", typeof (ESelectQuestionType.Enum));
            Skips = (CSkipArray) info.GetValue("Skips", typeof (CSkipArray));
            QuestionPS = (CPrintSettings) info.GetValue("QuestionPS", typeof (CPrintSettings));
        }

        #endregion

        /// <summary>
        /// Counts one slot for the answer itself plus one per "other specify" item in the parent of
        /// the bound list. For example, a parent list with other-specify items at two positions
        /// gives 3. When no parent list is found, the result is 1.
        /// </summary>
        public int CiWSize {
            get {
                int iRetval = 1;

                CListManager oListManager = (CListManager)BRASATEC.ZaldeVia.CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
                CPredefinedList oPList = oListManager.GetParentListByName(ListName);
                if (oPList != null) {
                    iRetval += oPList.OtherSpecifyIndexes.Count();
                }

                return iRetval;
            }
        }

        /// <summary>
        /// Always true; this question type can always be copied through the clipboard XML.
        /// </summary>
        public bool IsClipboardable {
            get { return true; }
        }

        #region VARIABLES

        /// <summary>
        /// Explicit interface members forward to the public properties, so callers through
        /// IQuestion and direct callers see the same Name and skip array.
        /// </summary>
        string IQuestion.Name {
            get {
                return Name;
            }
            set {
                Name = value;
            }
        }

		/// <summary>
		/// Fixed to SELECT. CreateUploadSymbol builds its field-type text from this value.
		/// </summary>
		public EQuestionType.Enum QuestionType {
            get { return EQuestionType.Enum.SELECT; }
		}

		CSkipArray IQuestion.Skips {
			get {
				return Skips;
			}
			set {
				Skips = value;
			}
		}

        /// <summary>
        /// Emitted as the "offset" item by GetQstObjectForPageListSection. It is not written by
        /// Save, GetElement or GetObjectData.
        /// </summary>
        public int QstOffset { get; set; }
        public bool CallJavaScript { get; set; }
        public BRASATEC.ZaldeVia.ECheckVerificationType.Enum CheckVerType { get; set; }
        public string ComboDefaultText { get; set; }
        public string ErrorString { get; set; }
        public BRASATEC.ZaldeVia.CFormattedText FooterText { get; set; }
        public BRASATEC.ZaldeVia.CFormattedText Header1Text { get; set; }
        public BRASATEC.ZaldeVia.CFormattedText Header2Text { get; set; }
        public string HtmlHead { get; set; }
        public string JavaScript { get; set; }
        public BRASATEC.ZaldeVia.EJavaScriptCallOrder.Enum JavaScriptCallOrder { get; set; }
        public string ListName { get; set; }
        /// <summary>
        /// MaxChecks and MinChecks are script expression strings rather than numbers. GetQstObject
        /// passes them through ScriptMethods.STEP, StudyVerify checks them as numeric expressions,
        /// and they only apply to check-box questions whose CheckVerType is RANGE.
        /// </summary>
        public string MaxChecks { get; set; }
        public string MinChecks { get; set; }
        public string Name { get; set; }
        public int NumColumns { get; set; }
        /// <summary>
    	/// Print settings for "Question Settings" Dialog
    	/// </summary>
        public CPrintSettings QuestionPS { get; set; }
        public BRASATEC.ZaldeVia.CFormattedText QuestionText { get; set; }
        public string QuestWidth { get; set; }
        public bool RandomizeRespOpts { get; set; }
        public bool RequireResponse { get; set; }
        public BRASATEC.ZaldeVia.CFormattedText RespOptFormat { get; set; }
        public BRASATEC.ZaldeVia.ESelectQuestionType.Enum SelectType { get; set; }
        /// <summary>
        /// Every read passes the current Name to SetSkipsFrom before returning the shared array
        /// instance, so callers modify the same object that m_oSkips holds.
        /// </summary>
        public CSkipArray Skips {
            get {
                m_oSkips.SetSkipsFrom(Name);
                return m_oSkips;
            }
            set {
                m_oSkips = value;
            }
        }

        #endregion

        public override string ElementName {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Element order here does not matter to SetElement, which looks each child up by name.
        /// Enum values are written by member name through ToString and read back with Enum.Parse,
        /// so renaming an enum member breaks previously copied XML. Booleans and ints are written
        /// with XElement's standard formatting and read back with explicit casts.
        /// </summary>
        public override XElement GetElement()
        {
            return new XElement(
                ClipboardXmlElementName,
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
                new XElement("randomizeResponseOptions", RandomizeRespOpts),
                new XElement("responseOptionsFormat", RespOptFormat.GetElement()),
                new XElement("requireResponse", RequireResponse),
                new XElement("listName", ListName),
                new XElement("checkVerificationType", CheckVerType),
                new XElement("selectType", SelectType),
                new XElement("maxChecks", MaxChecks),
                new XElement("minChecks", MinChecks),
                new XElement("numColumns", NumColumns),
                new XElement("comboDefaultText", ComboDefaultText));
        }

        /// <summary>
        /// Text, skip and print-setting objects are updated in place, not replaced. Their XML must
        /// nest a "formattedText", "skips" or "printSettings" element as produced by their own
        /// GetElement methods. A missing child or version attribute makes the chained Element or
        /// Attribute call return null and the next access throw.
        /// </summary>
        public override void SetElement(XElement xml)
        {
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                Name = xml.Element("name").Text();
                Header1Text.SetElement(xml.Element("header1Text").Element("formattedText"));
                Header2Text.SetElement(xml.Element("header2Text").Element("formattedText"));
                QuestionText.SetElement(xml.Element("questionText").Element("formattedText"));
                FooterText.SetElement(xml.Element("footerText").Element("formattedText"));
                m_oSkips.SetElement(xml.Element("skips"));
                QuestionPS.SetElement(xml.Element("printSettings"));
                HtmlHead = xml.Element("htmlHead").Text();
                CallJavaScript = (bool)xml.Element("callJavaScript");
                JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)Enum.Parse(typeof (EJavaScriptCallOrder.Enum), xml.Element("javaScriptCallOrder").Value);
                JavaScript = xml.Element("javaScript").Text();
                ErrorString = xml.Element("errorString").Text();
                QuestWidth = xml.Element("questionWidth").Text();
                RandomizeRespOpts = (bool)xml.Element("randomizeResponseOptions");
                RespOptFormat.SetElement(xml.Element("responseOptionsFormat").Element("formattedText"));
                RequireResponse = (bool)xml.Element("requireResponse");
                ListName = xml.Element("listName").Text();
                CheckVerType = (ECheckVerificationType.Enum)Enum.Parse(typeof (ECheckVerificationType.Enum), xml.Element("checkVerificationType").Value);
                SelectType = (ESelectQuestionType.Enum)Enum.Parse(typeof(ESelectQuestionType.Enum), xml.Element("selectType").Value);
                MaxChecks = xml.Element("maxChecks").Text();
                MinChecks = xml.Element("minChecks").Text();
                NumColumns = (int)xml.Element("numColumns");
                ComboDefaultText = xml.Element("comboDefaultText").Text();
            }
        }

        #region IListQuestion Members

        /// <summary>
        /// The symbol argument plays no part; the bound list name is returned for any symbol.
        /// </summary>
        public string GetListName(string strSymbol) {
			return ListName;
		}

		#endregion

		#region IPrintStudy Members

		/// <summary>
		/// Adds exactly one node, taken from the question's print settings and renamed to the
		/// question name. SetTreeViewNodes later consumes exactly one node from the front of the
		/// collection, so both sides must stay one-for-one.
		/// </summary>
		public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod) {
			CCheckTreeViewNode oNode = (CCheckTreeViewNode) QuestionPS.GetCheckTreeViewNode();
			oNode.Name = Name;
			colTreeViewNodes.Add(oNode);
		}

		/// <summary>
		/// Writes a readable description of the question. The order is name and type, optional
		/// details, pre-skips, headers and question text, the response list, footer, post-skips,
		/// then optional error text, head tag and JavaScript. Each optional section depends on a
		/// key being present in dictSettings.
		/// </summary>
		public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce) {
            CListManager oListManager = (CListManager)BRASATEC.ZaldeVia.CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            IPrintStudy oPrint;

			// The question is skipped when it is unchecked in its print settings, unless bForce is
			// set. For example, the list printing below is called with bForce true so the list
			// always appears under its question.
			if(!QuestionPS.Checked && !bForce) {
				return;
			}

			oFile.Header3("Question Name: " + Name);
			oFile.Label2("Type"); 
			oFile.WriteText(EQuestionType.EnumToString(EQuestionType.Enum.SELECT));

			switch(SelectType) {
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
			
			// For check boxes with no verification type, "ANY AMOUNT" is shown instead of the
			// min/max expressions. Other select types show whether a response is required instead.
			if(dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS)) {
				if(SelectType == ESelectQuestionType.Enum.CHECK) {
					if(CheckVerType == ECheckVerificationType.Enum.NONE) {
						oFile.Label2("Checks Required");
						oFile.WriteLine("ANY AMOUNT");
					}
					else {
						oFile.Label2("Minimum Checks Required");
						oFile.BRASATECScript(MinChecks); oFile.WriteLine("");
						oFile.Label2("Maximum Checks Required");
						oFile.BRASATECScript(MaxChecks); oFile.WriteLine("");
					}					
				}
				else {
					oFile.Label2("Required");
					oFile.WriteLine(RequireResponse ? "YES" : "NO");
				}

				if (SelectType == ESelectQuestionType.Enum.COMBO && ComboDefaultText != "") {
					oFile.Label2("Default Text");
					oFile.WriteLine(ComboDefaultText);
				}
			}

			oFile.ShortSeparator();
			if(dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC)) {
				m_oSkips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.PRE_SKIP, true);
			}

			// With the labels key, each text block gets a heading. Without it, a blank line
			// separates the blocks instead.
			bool bPrintWithLabels = dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS);

			if(Header1Text.Text != "" ) {
				if(bPrintWithLabels) {
					oFile.Label1("Header 1");
				}
				else {
					oFile.WriteLine("");
				}
				oFile.WriteLine(Header1Text.Text);
			}

			if(Header2Text.Text != "") {
				if(bPrintWithLabels) {
					oFile.Label1("Header 2");
				}
				else {
					oFile.WriteLine("");
				}
				oFile.WriteLine(Header2Text.Text);
			}

			if(QuestionText.Text != "") {
				if(bPrintWithLabels) {
					oFile.Label1("Question");
				}
				else {
					oFile.WriteLine("");
				}
				oFile.WriteLine(QuestionText.Text);
			}

			oFile.Label1("Response Options");
            // Printing uses the named list itself, not its parent list; a name that resolves to
            // nothing is printed as an error marker.
            var lList = oListManager.GetListByName(ListName);

			if (lList == null) {
				oFile.ErrorText("Undefined");
				oFile.WriteLine("");
			}
			else {
				oPrint = (IPrintStudy)lList;
				// These keys are added only for the nested list print and removed right after, so
				// the next question starts from the caller's original settings. Hashtable.Add
				// throws if the key is already present, so they must be absent on entry.
				if (RandomizeRespOpts) {
					dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_RANDOMIZED, null);
				}
				dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW, null);
				oPrint.PrintToFile(oFile, dictSettings, true);
				dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW);
				if (RandomizeRespOpts) {
					dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_RANDOMIZED);
				}
			}

			if(FooterText.Text != "") {
				if(bPrintWithLabels) {
					oFile.Label1("Footer");
				}
				else {
					oFile.WriteLine("");
				}
				oFile.WriteLine(FooterText.Text);
			}

			if(dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC)) {
				m_oSkips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.POST_SKIP, true);
			}

			if(dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT) && ErrorString != "") {
				oFile.Label1("Error Text");
				oFile.WriteLine(ErrorString);
			}

			if(dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEAD_TAG) && HtmlHead != "") {
				oFile.Label1("HTML <head> Tag");
				oFile.WriteLine(HtmlHead);
			}

			// JavaScript is documented only when its print key is set, CallJavaScript is on and
			// the script text is non-empty. A call order other than AFTER or BEFORE prints no
			// order line.
			if(dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_JAVASCRIPT_VERIFICATION) && CallJavaScript && JavaScript != "") {
				oFile.Label1("JavaScript Verification");
				oFile.Label2("Call Order");
				if(JavaScriptCallOrder == EJavaScriptCallOrder.Enum.AFTER) {
					oFile.WriteLine("After other verification");
				}
				else if(JavaScriptCallOrder == EJavaScriptCallOrder.Enum.BEFORE) {
					oFile.WriteLine("Before other verification");
				}
				oFile.WriteLine("");
				oFile.WriteLine(JavaScript);
			}
		}

		/// <summary>
		/// Takes the first node off the shared collection, matching the single node added by
		/// GetTreeViewNodes. Returns true only when the print settings report a change from that
		/// node.
		/// </summary>
		public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod) {
            bool bModified = false;

			CCheckTreeViewNode oNode = (CCheckTreeViewNode) colTreeViewNodes[0];
			colTreeViewNodes.RemoveAt(0);
			if(QuestionPS.SetCheckTreeViewNode(oNode)) {
				bModified = true;
			}

			return bModified;
		}

		#endregion

		#region IStudyElement Members

		/// <summary>
		/// Collects the variable names this question defines. With Name "Q5" and a three-item
		/// parent list whose second item allows a respondent-specified answer: CHECK gives Q5,
		/// Q5_1, Q5_2, Q5_2_other and Q5_3. COMBO and RADIO give Q5 plus one name per other-specify
		/// index.
		/// </summary>
		public void AddVariableSymbolNames(BRASATEC.ZaldeVia.CListManager oListMgr, ref System.Collections.Generic.List<string> lstNames) {
            CPredefinedList oPList;
            string strOtherSpecName;

			switch(SelectType) {
				case ESelectQuestionType.Enum.CHECK:
					lstNames.Add(Name);
					oPList = oListMgr.GetParentListByName(ListName);
					if (oPList != null) {
						// The variable suffix is 1-based, while the list indexer is 0-based, hence
						// i - 1.
						for (int i = 1; i <= oPList.Count; i++) {
							strOtherSpecName = Name + "_" + i;
							lstNames.Add(strOtherSpecName);
							if (oPList[i - 1].RespondentSpecify) {
								lstNames.Add(strOtherSpecName + "_other");
							}
						}
					}
					break;
				case ESelectQuestionType.Enum.COMBO:
					lstNames.Add(Name);
					oPList = oListMgr.GetParentListByName(ListName);
					if (oPList != null) {
                        // OtherSpecifyIndexes are 0-based, so index 1 becomes the suffix "_2".
                        // Combo names carry no "_other" ending, while radio names below do.
                        foreach (int idx in oPList.OtherSpecifyIndexes)
                        {
							strOtherSpecName = Name + "_" + (idx + 1);
							lstNames.Add(strOtherSpecName);
						}
					}
					break;
				case ESelectQuestionType.Enum.RADIO:
					lstNames.Add(Name);
					oPList = oListMgr.GetParentListByName(ListName);
					if (oPList != null) {
                        foreach (int idx in oPList.OtherSpecifyIndexes)
                        {
							strOtherSpecName = Name + "_" + (idx + 1) + "_other";
							lstNames.Add(strOtherSpecName);
						}
					}
					break;
			}
		}

		/// <summary>
		/// Registers the same names as AddVariableSymbolNames with their types. Each name is
		/// defined twice, once with a value type and once with a role type. For example, Q5_2 on a
		/// check question gets NUMBER_TYPE and CHECK, and Q5_2_other gets STRING_TYPE and OPEN_END.
		/// Nothing is registered when no list manager listener is found.
		/// </summary>
		public void AddVariablesToSymbolTable(BRASATEC.ZaldeVia.CSymbolTableBuilder oTableBuilder) {
            CListManager oListManager;
			CPredefinedList oPList;
			string strOtherSpecName;

			oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
			if (oListManager == null) {
				return;
			}

			switch(SelectType) {
				case ESelectQuestionType.Enum.CHECK:
					oTableBuilder.AddVarDef(Name, EIlType.Enum.MULTI_SELECT);
					oPList = oListManager.GetParentListByName(ListName);
					if (oPList != null) {
						for (int i = 1; i <= oPList.Count; i++) {
							strOtherSpecName = Name + "_" + i;
							oTableBuilder.AddVarDef(strOtherSpecName, EIlType.Enum.NUMBER_TYPE);
							oTableBuilder.AddVarDef(strOtherSpecName, EIlType.Enum.CHECK);
							if (oPList[i - 1].RespondentSpecify) {
								oTableBuilder.AddVarDef(strOtherSpecName + "_other", EIlType.Enum.STRING_TYPE);
								oTableBuilder.AddVarDef(strOtherSpecName + "_other", EIlType.Enum.OPEN_END);
							}
						}
					}
					break;
				case ESelectQuestionType.Enum.COMBO:
					oTableBuilder.AddVarDef(Name, EIlType.Enum.NUMBER_TYPE);
					oTableBuilder.AddVarDef(Name, EIlType.Enum.SINGLE_SELECT);
					oPList = oListManager.GetParentListByName(ListName);
					if (oPList != null) {
                        foreach (int idx in oPList.OtherSpecifyIndexes)
                        {
							strOtherSpecName = Name + "_" + (idx + 1);
							oTableBuilder.AddVarDef(strOtherSpecName, EIlType.Enum.STRING_TYPE);
							oTableBuilder.AddVarDef(strOtherSpecName, EIlType.Enum.OPEN_END);
						}
					}
					break;
				case ESelectQuestionType.Enum.RADIO:
					oTableBuilder.AddVarDef(Name, EIlType.Enum.NUMBER_TYPE);
					oTableBuilder.AddVarDef(Name, EIlType.Enum.SINGLE_SELECT);
					oPList = oListManager.GetParentListByName(ListName);
					if (oPList != null) {
                        foreach (int idx in oPList.OtherSpecifyIndexes)
                        {
							strOtherSpecName = Name + "_" + (idx + 1) + "_other";
							oTableBuilder.AddVarDef(strOtherSpecName, EIlType.Enum.STRING_TYPE);
							oTableBuilder.AddVarDef(strOtherSpecName, EIlType.Enum.OPEN_END);
						}
					}
					break;
			}
		}

		IQuestion IQuestion.Clone() {
			return this.Clone();
		}

		/// <summary>
		/// For item add, delete and move messages, the first argument names the question that sent
		/// the change and the second names the list. A message from this same question (compared
		/// case-insensitively) does not count. Any other sender counts when the list is this
		/// question's list or its parent.
		/// </summary>
		public bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs) {
			bool bRetval = false;

			switch(enumMsg) {
				case EEventMessage.Enum.ADD_LIST_ITEMS:
					bRetval = (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0) 
						&& IsListUsed(Convert.ToString(varArgs[1]));
					break;
				case EEventMessage.Enum.DELETE_LIST_ITEMS:
					bRetval = (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0) 
						&& IsListUsed(Convert.ToString(varArgs[1]));
					break;
				case EEventMessage.Enum.DELETE_LISTS:
					// DELETE_LISTS carries a list of names, and any one that this question uses
					// marks it as invalidated.
					bRetval = ((System.Collections.Generic.IList<string>)varArgs[0]).Any(IsListUsed);
					break;
				case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
					bRetval = (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0) 
						&& IsListUsed(Convert.ToString(varArgs[1]));
					break;
				case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
					bRetval = (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0)
						&& IsListUsed(Convert.ToString(varArgs[1]));
					break;
				case EEventMessage.Enum.CHANGE_PARENT_LIST:
					bRetval = IsListUsed(Convert.ToString(varArgs[0]));
					break;
			}
			return bRetval;
		}

		public void GetAdditionalNames(System.Collections.Generic.List<string> oManagedNames, CLongArray oNameTypes) {
		}

		/// <summary>
		/// Always a single-element list, holding ListName even when it is empty.
		/// </summary>
		public System.Collections.Generic.List<string> GetUsedLists() {
            return new System.Collections.Generic.List<string>() { this.ListName }; 
		}

		/// <summary>
		/// Runs this question's own list and conversion handling first. The message is then passed
		/// to the skip array for every message type, including those not matched here.
		/// </summary>
		public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs) {
			switch(enumMsg) {
				case EEventMessage.Enum.DELETE_LISTS:
					HandleDeleteLists((System.Collections.Generic.IList<string>)varArgs[0]);
					break;
				case EEventMessage.Enum.RENAME_LIST:
					HandleRenameList(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
					break;
				case EEventMessage.Enum.CONVERT_CUSTOM_JAVASCRIPT_VERIFY:
					HandleConvertCustomJavaScriptVerify((CStudyFile)varArgs[0]);
					break;
			}
			m_oSkips.HandleActionMessage(enumMsg, varArgs);
		}

		void IQuestion.PreparePreviewStudy(BRASATEC.ZaldeVia.CStudy oOrigStudy, BRASATEC.ZaldeVia.CStudy oPreviewStudy) {
			PreparePreviewStudy(oOrigStudy, oPreviewStudy);
		}
		
		public void RenameAdditionalNames(Hashtable oNames) {
		}

		public bool HasQstObject {
			get {
				return true;
			}
		}

		/// <summary>
		/// Builds the runtime description of the question as named items. It maps SelectType to the
		/// strings "radio", "combo" or "check". It adds only the optional items that apply, and
		/// runs script-bearing text through ScriptMethods.STEP or ESTEP with the given symbol
		/// tables.
		/// </summary>
		public IQstItem GetQstObject(BRASATEC.ZaldeVia.CSymbolTables oSymbolTables) {
			string strType = "";
            CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            CPredefinedList oPList;

			CQstItemFactory oFactory = new CQstItemFactory();
			CQstObject oPgObjDet = new CQstObject();

			oPgObjDet.QstType = "Select";

			switch(SelectType) {
				case ESelectQuestionType.Enum.RADIO:
					strType = "radio";
					break;
				case ESelectQuestionType.Enum.COMBO:
					strType = "combo";
					break;
				case ESelectQuestionType.Enum.CHECK:
					strType = "check";
					break;
			}

			oPgObjDet.AddItem("type", oFactory.GetNewString(strType));
			oPgObjDet.AddItem("list_name", oFactory.GetNewString(ListName));
			// Combo boxes get no column count, and only radio and check questions get the
			// response-option format.
			if(SelectType != ESelectQuestionType.Enum.COMBO) {
				oPgObjDet.AddItem("cols", oFactory.GetNewLong(NumColumns));
			}
			
			if(QuestWidth != "") {
				oPgObjDet.AddItem("quest_width", oFactory.GetNewString(QuestWidth));
			}

			if(SelectType == ESelectQuestionType.Enum.RADIO || SelectType == ESelectQuestionType.Enum.CHECK) {
				oPgObjDet.AddItem("options_format", RespOptFormat.GetQstObjectPostFormat(oSymbolTables));
			}

			if(CallJavaScript) {
				CQstObject oJSObj = new CQstObject();

				oJSObj.QstType = "Jscript";
				// The call order goes out as the lower-cased enum text, wrapped in its own
				// "Jscript" object under "js_custom".
				oJSObj.AddItem("call_order", oFactory.GetNewString(EJavaScriptCallOrder.EnumToString(JavaScriptCallOrder).ToLower()));
				oJSObj.AddItem("code", oFactory.GetNewString(ScriptMethods.ESTEP(JavaScript, oSymbolTables)));
				oPgObjDet.AddItem("js_custom", oJSObj);
			}

			if(HtmlHead.Trim() != "") {
				oPgObjDet.AddItem("head_tag", oFactory.GetNewString(ScriptMethods.ESTEP(HtmlHead, oSymbolTables)));
			}

            var oList = oListManager.GetListByName(ListName);
			// Randomization is emitted only for predefined lists. For a constructed list, or a
			// list that cannot be found, the flag is dropped even when RandomizeRespOpts is on.
			if (oList != null && oList.ListType == EListType.Enum.PREDEFINED && RandomizeRespOpts) {
				oPgObjDet.AddItem("rand_resp_opts", oFactory.GetNewLong(1));
			}

			if(SelectType == ESelectQuestionType.Enum.COMBO && ComboDefaultText != "") {
				oPgObjDet.AddItem("default_text", oFactory.GetNewString(ScriptMethods.ESTEP(ComboDefaultText, oSymbolTables)));
			}

			if(RequireResponse) {
				oPgObjDet.AddItem("required", oFactory.GetNewLong(1));
			}

			// With no verification, the range becomes "0" to the parent list's item count; for a
			// five-item parent list, min is "0" and max is "5". With RANGE, the user's min/max
			// expressions are emitted after STEP evaluation.
			if(SelectType == ESelectQuestionType.Enum.CHECK) {
				switch(CheckVerType) {
					case ECheckVerificationType.Enum.NONE:
						oPgObjDet.AddItem("min", oFactory.GetNewString("0"));
						oPList = oListManager.GetParentListByName(ListName);
						oPgObjDet.AddItem("max", oFactory.GetNewString(oPList.Count.ToString()));
						break;
					case ECheckVerificationType.Enum.RANGE:
						oPgObjDet.AddItem("min", oFactory.GetNewString(ScriptMethods.STEP(MinChecks,oSymbolTables)));
						oPgObjDet.AddItem("max", oFactory.GetNewString(ScriptMethods.STEP(MaxChecks,oSymbolTables)));
						break;
				}

			}

			if(ErrorString.Trim() != "") {
				oPgObjDet.AddItem("errtxt", oFactory.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));
			}

			oPgObjDet.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
			oPgObjDet.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
			oPgObjDet.AddItem("body", QuestionText.GetQstObjectTextFormat(oSymbolTables));
			oPgObjDet.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));

			return oPgObjDet;
		}

		/// <summary>
		/// Produces the page-list entry for the question. The object name is a Perl-style lookup
		/// expression built from Name, and the entry carries the name, numeric question type and
		/// offset. Pre- and post-skip arrays are added only when each holds at least one skip.
		/// </summary>
		public IQstItem GetQstObjectForPageListSection(BRASATEC.ZaldeVia.CSymbolTables oSymbolTables) {
			CQstItemFactory oFactory = new CQstItemFactory();
			CQstNamedObject oQuestion = new CQstNamedObject();

			oQuestion.Name = "$authlib::GlobalQuestNameLookup{\"" + Name + "\"}";
			oQuestion.QstType = "Quest";

			oQuestion.AddItem("name", oFactory.GetNewString(Name));
			oQuestion.AddItem("type", oFactory.GetNewLong(EQuestionType.EnumToQstNum(EQuestionType.Enum.SELECT)));
			oQuestion.AddItem("offset", oFactory.GetNewOffset(QstOffset));
			CSkipArray oTempArray = m_oSkips.GetSkips(ESkipType.Enum.PRE_SKIP);
			if (oTempArray.Count > 0) {
				oQuestion.AddItem("pre_skip", oTempArray.GetQstObject(oSymbolTables));
			}
			oTempArray = m_oSkips.GetSkips(ESkipType.Enum.POST_SKIP);
			if (oTempArray.Count > 0) {
				oQuestion.AddItem("post_skip", oTempArray.GetQstObject(oSymbolTables));
			}

			return oQuestion;
		}

		/// <summary>
		/// The first line of the block is the format version. Versions 1 and 2 use older readers,
		/// and any other number throws with the stream's current line for diagnosis.
		/// </summary>
		public override void Load(CStudyFile oStudyFile) {
            int fileVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> studyLoad;
            bool isOldVersion = true;

            switch (fileVersion)
            {
                case 3:
                    studyLoad = ReadStudyFileCurrentVersion;
                    isOldVersion = false;
                    break;
                case 2:
                    studyLoad = ReadStudyFileVersion2;
                    break;
                case 1:
                    studyLoad = ReadStudyFileVersion1;
                    break;
                default:
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // Loading an older layout needs the study file to agree to conversion. Declining
            // throws StudyConversionCancelException before any field of this question is read.
            if (isOldVersion && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            studyLoad(oStudyFile);		
		}

		/// <summary>
		/// The write order here must match ReadStudyFileCurrentVersion field for field, since the
		/// stream has no field names. Moving or adding a value means changing the reader and the
		/// version number together.
		/// </summary>
		public override void Save(CStudyFile oStudyFile) {
			oStudyFile.Stream.WriteLine(CurrentVersion);
			oStudyFile.Stream.WriteLine(CallJavaScript);
			oStudyFile.Stream.WriteLine(RandomizeRespOpts);
			oStudyFile.Stream.WriteLine(RequireResponse);
			oStudyFile.Stream.WriteLine((int)CheckVerType);
			oStudyFile.Stream.WriteLine((int)JavaScriptCallOrder);
			oStudyFile.Stream.WriteLine((int)SelectType);
			// Check expressions, the head tag and JavaScript use text blocks, which allow
			// multi-line content. Single-line values use WriteLine.
			oStudyFile.Stream.WriteTextBlock(MaxChecks);
			oStudyFile.Stream.WriteTextBlock(MinChecks);
			oStudyFile.Stream.WriteLine(NumColumns);
			FooterText.Save(oStudyFile);
			Header1Text.Save(oStudyFile);
			Header2Text.Save(oStudyFile);
			QuestionText.Save(oStudyFile);
			m_oSkips.Save(oStudyFile);
			oStudyFile.Stream.WriteLine(ComboDefaultText);
			oStudyFile.Stream.WriteLine(ErrorString);
			oStudyFile.Stream.WriteTextBlock(HtmlHead);
			oStudyFile.Stream.WriteTextBlock(JavaScript);
			oStudyFile.Stream.WriteLine(ListName);
			oStudyFile.Stream.WriteLine(Name);
			oStudyFile.Stream.WriteLine(QuestWidth);
			QuestionPS.Save(oStudyFile);
			RespOptFormat.Save(oStudyFile);
		}

		#endregion

        #region IDataOwner Members

        /// <summary>
        /// When ListName has no parent list, the item count is 0. A check question then yields no
        /// per-item symbols, and no other-specify symbols are made.
        /// </summary>
        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "") {
            var oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            var oPList = oListMgr.GetParentListByName(ListName);
            int lNumItems = (oPList != null) ? oPList.Count : 0;
			CreateUploadSymbol(strLoopSuffix, enumType, oPList, lNumItems, oSymbolTable, oCallback);
		}

		/// <summary>
		/// Registers upload symbols for this question and attaches deferred export builders. Check
		/// questions get one boolean symbol per list item, radio and combo get one integer symbol
		/// for the answer, and every type gets one text symbol per other-specify item. The
		/// ToExportSymbol and ValueLabels delegates run later during export. They take their
		/// per-symbol data from the ToExportSymbolArgs array rather than from loop variables.
		/// </summary>
		private void CreateUploadSymbol(string strLoopSuffix, ESymbolUse.Enum enumType, CPredefinedList oPList, int lNumItems, ICollection<CUploadSymbol> oSymbolTable, IReportProgress oCallback) {
            CUploadSymbol oUd;
			// The field type starts as the question type and select type text. Later lines append
			// markers such as "Other Specify", "Exclusive" or "Required" on new lines.
			var strType = EQuestionType.EnumToString(QuestionType) + " " + ESelectQuestionType.EnumToString(SelectType);

			switch(SelectType) {
				case ESelectQuestionType.Enum.CHECK:
					for (int j = 0; j < lNumItems; j++) {
						string strMinChecks = MinChecks;
						string strMaxChecks = MaxChecks;
						// Without a range rule, the verifier allows anywhere from 0 checks up to
						// the item count, for example 0 to 4 on a four-item list. Otherwise the
						// raw min/max expressions are passed through.
						if (CheckVerType == ECheckVerificationType.Enum.NONE) {
							strMinChecks = "0";
							strMaxChecks = lNumItems.ToString();
						}
						var ocbv = new CCheckBoxVerifier() { FieldType = strType, MaxChecks = strMaxChecks, MinChecks = strMinChecks };
					    if (oPList[j].RespondentSpecify) {
					        ocbv.FieldType += "\r\nOther Specify";
						}
						if (oPList[j].Exclusive) {
							ocbv.FieldType += "\r\nExclusive";
						}
						// Symbol names are 1-based per item plus the loop suffix; the third item
						// of Q5 with suffix "_L1" becomes Q5_3_L1.
						oUd = new CUploadSymbol() { SymbolUse = enumType, Name = Name + "_" + (j + 1) + strLoopSuffix, UploadType = "bool", IsGeneratable = true, Verifier = ocbv, Owner = this };
						oCallback.SendMessage("Loading upload symbol " + oUd.Name);
						// These values reach the export delegate as oValues in this order: the
						// symbol name, the 0-based item index, the list and the loop suffix. The
						// delegate reads them back by position.
						oUd.ToExportSymbolArgs = new object[] { oUd.Name, j, oPList, strLoopSuffix };
						oUd.ToExportSymbol = (oJob, oRecodeMap, oValues) => {
							string strSymbolName = (string)oValues[0];
							var iv = (int)oValues[1];
							CPredefinedList lst = (CPredefinedList)oValues[2];
							var strLoopingSuffix = (string)oValues[3];
							var oRetval = new CExportSymbol();
							int iValue = iv + 1;
							// With a recode map, the exported item number and loop suffix come
							// from the map instead of the default index + 1 and the original
							// suffix.
							if (oRecodeMap != null) { // Recode values
								iValue = oRecodeMap.GetRecodeValue(lst, Name, iv).RecodeValue;
								strLoopingSuffix = oRecodeMap.RecodeLoopSuffix(Name, strLoopingSuffix);
							}

							// The job's multiple-response format selects between one 0/1 column
							// per item, one column per item holding the item number, or a single
							// string column listing the checked item numbers.
							switch (oJob.MultipleResponseFormat) {
								case EExportMultipleResponseFormat.Enum.CHECKED_UNCHECKED:
									oRetval.Name = Name + "_" + iValue + strLoopingSuffix;
									oRetval.ExportType = EExportType.Enum.NUMERIC;
									if (oJob.FixedWidths) {
                                        oRetval.Width = 1;
									}
									oRetval.VariableLabel = GetVariableLabel(oRetval.Name, oJob, lst[iv].Label + " ");
									oRetval.DataTags.Add(strSymbolName);
									oRetval.ValueLabels = new System.Collections.Generic.List<CExportSymbol.SValueLabel>() { new CExportSymbol.SValueLabel() { Value = 0, Label = "Unchecked" },
																															 new CExportSymbol.SValueLabel() { Value = 1, Label = "Checked" } };
									break;
								case EExportMultipleResponseFormat.Enum.ITEM_NUMBERS:
									oRetval.Name = Name + "_" + iValue + strLoopingSuffix;
									oRetval.ExportType = EExportType.Enum.NUMERIC;
									oRetval.DataCallback = delegate(BRASATEC.ZaldeVia.Data.RespondentRecord oRespRec) {
										var sValue = "";
										bool boolIsMissing = false;

										if (oRespRec.NotEmpty(strSymbolName)) {
											// A stored "1" exports as the item's number and
											// anything else as "0". For example, the third item
											// (index 2) without recodes exports "3" when checked.
											// An empty cell is reported as missing.
											sValue = GlobalMethods.GetExportValue(oRespRec, strSymbolName) == "1" ? iValue.ToString() : "0";
										}
										else {
											boolIsMissing = true;
										}

										return Tuple.Create(sValue, boolIsMissing);
									};
									if (oJob.FixedWidths) {
										// The fixed width is the number of digits in the item
										// count, for example 2 for a 12-item list. It becomes 9
										// when recodes may produce larger codes.
										oRetval.Width = (oRecodeMap != null) ? 9 : lst.Count.ToString().Length;
									}
									oRetval.VariableLabel = GetVariableLabel(oRetval.Name, oJob);
									oRetval.DataTags.Add(strSymbolName);
									if (lst != null && lst.Count > 0) {
										// The sorted dictionary orders value labels by code. With
										// recodes, several items can share a code, and their
										// labels are combined into one entry.
										var oValueLabels = new System.Collections.Generic.SortedDictionary<int, CExportSymbol.SValueLabel>();
										for (int i = 0; i < lst.Count; i++) {
											if (oRecodeMap != null) {
												var iCodedValue = oRecodeMap.GetRecodeValue(lst, Name, i).RecodeValue;
												if (oValueLabels.ContainsKey(iCodedValue)) {
													// Already used this value recode; concatenate existing label with this label.
													var oValueLabel = oValueLabels[iCodedValue];
													oValueLabel.Label += "; " + lst[i].Label;
												}
												else {
													oValueLabels[iCodedValue] = new CExportSymbol.SValueLabel() { Value = iCodedValue, Label = lst[i].Label };
												}
											}
											else {
												oValueLabels[i] = new CExportSymbol.SValueLabel() { Value = i + 1, Label = lst[i].Label };
											}
										}
										oRetval.ValueLabels = oValueLabels.Values.ToList();
									}
									break;
								case EExportMultipleResponseFormat.Enum.ITEM_NUMBERS_ONE_COLUMN:
									// One string column gathers all item columns of this question,
									// so it carries every item column name as a data tag and uses
									// the MANY_TO_ONE transform.
									oRetval.Name = Name + strLoopingSuffix;
									oRetval.ExportType = EExportType.Enum.STRING;
									for (int i = 0; i < lst.Count; i++) {
										oRetval.DataTags.Add(Name + "_" + (i + 1) + oValues[3]);
									}						
									oRetval.Transform = EExportSymbolTransform.Enum.MANY_TO_ONE;
									oRetval.DataCallback = delegate(BRASATEC.ZaldeVia.Data.RespondentRecord oRespRec) {
										var sValue = new StringBuilder();
										int iItemValue;
										bool bln = true;
										for (int i = 0; i < lst.Count; i++) {
											string strTag = Name + "_" + (i + 1) + oValues[3];
											iItemValue = (i + 1);
											if (oRecodeMap != null) {
												iItemValue = oRecodeMap.GetRecodeValue(lst, Name, i).RecodeValue;
											}
											// A respondent record without an item's column is
											// treated as not having selected that item.
											if (!oRespRec.Schema.Columns.Contains(strTag)) {
										        continue;									// column doesn't exist - so it's not selected
											}
											if (oRespRec.NotEmpty(strTag)) {
												bln = false;
												if (GlobalMethods.GetExportValue(oRespRec, strTag) == "1") {
                                                    if (sValue.ToString().Length > 0) {
                                                        sValue.Append(",");
													}
													sValue.Append(iItemValue);
												}
											}
										}
										// The result joins the checked item numbers with commas;
										// checks on items 1 and 3 give "1,3". The missing flag
										// stays true only when no item column held any value.
										return Tuple.Create(sValue.ToString(), bln);
									};
									if (oJob.FixedWidths) {
                                        // Fixed width is 999 under recoding and otherwise comes
                                        // from GlobalMethods.GetMaxListExportWidth for the item
                                        // count.
                                        oRetval.Width = (oRecodeMap != null) ? 999 : GlobalMethods.GetMaxListExportWidth(lst.Count);
									}
									oRetval.VariableLabel = GetVariableLabel(oRetval.Name, oJob);
									break;
							}

							return new CExportSymbol[] { oRetval }.ToList();
						};
						oSymbolTable.Add(oUd);
					}
					break;
				case ESelectQuestionType.Enum.RADIO:
				case ESelectQuestionType.Enum.COMBO:
					// Radio and combo answers share a single integer symbol named after the
					// question plus the loop suffix. It is checked against the named list, with
					// "Required" added to the field type when a response is required.
					var oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
					// Do question itself
					oUd = new CUploadSymbol() { SymbolUse = enumType, Name = Name + strLoopSuffix, UploadType = "int", IsGeneratable = true, Verifier = new CListVerifier(strType + (RequireResponse ? "\r\nRequired" : ""), oListManager.GetListByName(ListName)), Owner = this };
					oCallback.SendMessage("Loading upload symbol " + oUd.Name);
					oUd.ToExportSymbolArgs = new object[] { oPList, strLoopSuffix };
					oUd.ToExportSymbol = (oJob, oRecodeMap, oValues) => {
                        var oList = (CPredefinedList)oValues[0];
                        var strLoopingSuffix = (string)oValues[1];

                        var strRetvalName = Name;
                        var oRetval = new CExportSymbol()
                        {
                            ExportType = EExportType.Enum.NUMERIC
                        };

                        if (oJob.FixedWidths)
                        {
                            // Without recodes, the width is the digit count of the list size, so a
                            // list of 8 gives 1 and a missing list gives 1 from "0". With recodes,
                            // it is 9.
                            oRetval.Width = (oRecodeMap != null) ? 9 : ((oList != null) ? oList.Count : 0).ToString().Length;
                        }

						if (oRecodeMap != null) {
							strRetvalName += oRecodeMap.RecodeLoopSuffix(Name, strLoopingSuffix);
							oRetval.DataCallback = delegate(BRASATEC.ZaldeVia.Data.RespondentRecord oRespRec) {
								string strVal = "";
								bool boolIsMissing = false;
								if (!oRespRec.IsNull(Name + strLoopingSuffix)) {
									// The stored answer is the 1-based item number, so 1 is
									// subtracted to get the list index the recode map expects.
									strVal = (oRecodeMap.GetRecodeValue(oList, Name, oRespRec.GetInt32(Name + strLoopingSuffix) - 1).RecodeValue).ToString();
								}
								else {
									boolIsMissing = true;
								}
								return Tuple.Create(strVal, boolIsMissing);
							};
						}
						else {
							// Without a recode map, no DataCallback is set and the name keeps the
							// original loop suffix.
							strRetvalName += strLoopingSuffix;
						}

						oRetval.Name = strRetvalName;
						oRetval.VariableLabel = GetVariableLabel(oRetval.Name, oJob);
						oRetval.DataTags.Add(Name + strLoopingSuffix);

						return new[] { oRetval }.ToList();
					};
					// Value labels are computed per export job, with HTML trimmed according to the
					// job's setting. The delegate returns null when the list is missing or empty.
					oUd.ValueLabels = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) {
						var oList = (CPredefinedList)oValues[0];
						if (oList != null && oList.Count > 0) {
							var oValueLabels = new System.Collections.Generic.SortedDictionary<int, CExportSymbol.SValueLabel>();
							for (int i = 0; i < oList.Count; i++) {
								if (oRecodeMap != null) {
									var iCodedValue = oRecodeMap.GetRecodeValue(oList, Name, i).RecodeValue;
									if (oValueLabels.ContainsKey(iCodedValue)) {
										// Already used this value recode; concatenate existing label with this label.
										CExportSymbol.SValueLabel oValueLabel = oValueLabels[iCodedValue];
										oValueLabel.Label += "; " + GlobalMethods.TrimHtml(oList[i].Label, oJob.StripHtmlFromLabels);
									}
									else {
										oValueLabels[iCodedValue] = new CExportSymbol.SValueLabel() { Value = iCodedValue, Label = GlobalMethods.TrimHtml(oList[i].Label, oJob.StripHtmlFromLabels) };
									}
								}
								else {
									oValueLabels[i] = new CExportSymbol.SValueLabel() { Value = (i + 1), Label = GlobalMethods.TrimHtml(oList[i].Label, oJob.StripHtmlFromLabels) };
								}
							}
							return oValueLabels.Values.ToList();
						}
						else {
							return null;
						}
					};
					oSymbolTable.Add(oUd);
					break;
			}

			// "Other Specify" nested upload symbol.
			if (oPList != null) {
				strType += " Other Specify";
                foreach (int idx in oPList.OtherSpecifyIndexes)
                {					
					// Names use the 1-based item position and always end in "_other" before the
					// loop suffix. For example, index 1 gives Q5_2_other, and with suffix "_L1" it
					// becomes Q5_2_other_L1.
					oUd = new CUploadSymbol() { SymbolUse = enumType, Name = Name + "_" + (idx + 1) + "_other" + strLoopSuffix, UploadType = "text", IsGeneratable = true, Verifier = new COtherSpecifyVerifier(strType, oPList[idx]), Owner = this };
					oCallback.SendMessage("Loading upload symbol " + oUd.Name);
					oUd.ToExportSymbolArgs = new object[] { oUd.Name, oPList, idx, strLoopSuffix };
					oUd.ToExportSymbol = (oJob, oRecodeMap, oValues) => {
						var strSymbolName = (string)oValues[0];
						CPredefinedList lst = (CPredefinedList)oValues[1];
						var index = (int)oValues[2];
						var strLoopingSuffix = (string)oValues[3];
						var oRetval = new CExportSymbol();
						CListItem oItem = lst[index];
						var iValue = index + 1;
						if (oRecodeMap != null) { // Recode query
							strLoopingSuffix = oRecodeMap.RecodeLoopSuffix(Name, strLoopingSuffix);
							iValue = oRecodeMap.GetRecodeValue(lst, Name, index).RecodeValue;
						}
						oRetval.Name = Name + "_" + iValue + "_other" + strLoopingSuffix;
						oRetval.ExportType = EExportType.Enum.STRING;
						if (oJob.FixedWidths) {
							// Fixed width equals the item's maximum respondent-specify length.
							oRetval.Width = oItem.RespondentSpecifyMaxChars;
						}
						oRetval.VariableLabel = GetVariableLabel(oRetval.Name, oJob, oItem.Label + " ");
						oRetval.DataTags.Add(strSymbolName);
						return new[] { oRetval }.ToList();
					};
					oSymbolTable.Add(oUd);
				}
			}
		}

		// Helper method for symbol conversion profile export. Get the standard symbol prefix from the configuration profile.
		private string GetVariableLabel(string strSymbolPrefix, ICreateExportSymbols oJob, string strAdditionalText = "") {
			// The label starts from the export name and adds header 1, header 2, question text and
			// the extra text, each only when its flag is set. For example, with HEADER1 and
			// ADDITIONAL set, "Q5_2" gives "Q5_2 - <header1> <item label> ".
			var strRetval = strSymbolPrefix + " - ";
			// Add fields as defined by enumeration.
			if (((Enum)oJob.SPSSVariableLabelSource).HasFlag(EExportVariableLabelSource.Enum.HEADER1)) {
				strRetval += Header1Text.Text + " ";
			}
			if (((Enum)oJob.SPSSVariableLabelSource).HasFlag(EExportVariableLabelSource.Enum.HEADER2)) {
				strRetval += Header2Text.Text + " ";
			}
			if (((Enum)oJob.SPSSVariableLabelSource).HasFlag(EExportVariableLabelSource.Enum.QUESTION)) {
				strRetval += QuestionText.Text + " ";
			}
			if (((Enum)oJob.SPSSVariableLabelSource).HasFlag(EExportVariableLabelSource.Enum.ADDITIONAL)) {
				strRetval = strRetval + strAdditionalText;
			}
			// HTML is stripped after all parts are joined, so tags in any part are removed.
			if (oJob.StripHtmlFromLabels) {
				strRetval = GlobalMethods.StripHtml(strRetval);
			}
			return strRetval;
		}

		#endregion

        /// <summary>
        /// Reads the layout written by Save in the same order. Any mismatch shifts every later
        /// field onto the wrong line.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile) {
            CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            RandomizeRespOpts = oStudyFile.Stream.ReadLineBoolean();
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            CheckVerType = (ECheckVerificationType.Enum) oStudyFile.Stream.ReadLineInt32();
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum) oStudyFile.Stream.ReadLineInt32();
            SelectType = (ESelectQuestionType.Enum) oStudyFile.Stream.ReadLineInt32();
            MaxChecks = oStudyFile.Stream.ReadTextBlock();
            MinChecks = oStudyFile.Stream.ReadTextBlock();
            NumColumns = oStudyFile.Stream.ReadLineInt32();
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            QuestionText.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);
            ComboDefaultText = oStudyFile.Stream.ReadLine();
            ErrorString = oStudyFile.Stream.ReadLine();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            JavaScript = oStudyFile.Stream.ReadTextBlock();
            ListName = oStudyFile.Stream.ReadLine();
            Name = oStudyFile.Stream.ReadLine();
            QuestWidth = oStudyFile.Stream.ReadLine();
            QuestionPS.Load(oStudyFile);
            RespOptFormat.Load(oStudyFile);
        }

        /// <summary>
        /// Same as the current layout up to the print settings. QuestWidth and RespOptFormat are
        /// not read, so they keep their current values.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile) {
            CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            RandomizeRespOpts = oStudyFile.Stream.ReadLineBoolean();
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            CheckVerType = (ECheckVerificationType.Enum) oStudyFile.Stream.ReadLineInt32();
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum) oStudyFile.Stream.ReadLineInt32();
            SelectType = (ESelectQuestionType.Enum) oStudyFile.Stream.ReadLineInt32();
            MaxChecks = oStudyFile.Stream.ReadTextBlock();
            MinChecks = oStudyFile.Stream.ReadTextBlock();
            NumColumns = oStudyFile.Stream.ReadLineInt32();
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            QuestionText.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);
            ComboDefaultText = oStudyFile.Stream.ReadLine();
            ErrorString = oStudyFile.Stream.ReadLine();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            JavaScript = oStudyFile.Stream.ReadTextBlock();
            ListName = oStudyFile.Stream.ReadLine();
            Name = oStudyFile.Stream.ReadLine();
            QuestionPS.Load(oStudyFile);
        }

        /// <summary>
        /// The oldest layout stores the min/max check expressions as single lines rather than text
        /// blocks, and stops after Name. QuestWidth, QuestionPS and RespOptFormat are not read.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile) {
            CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            RandomizeRespOpts = oStudyFile.Stream.ReadLineBoolean();
            RequireResponse = oStudyFile.Stream.ReadLineBoolean();
            CheckVerType = (ECheckVerificationType.Enum) oStudyFile.Stream.ReadLineInt32();
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum) oStudyFile.Stream.ReadLineInt32();
            SelectType = (ESelectQuestionType.Enum) oStudyFile.Stream.ReadLineInt32();
            MaxChecks = oStudyFile.Stream.ReadLine();
            MinChecks = oStudyFile.Stream.ReadLine();
            NumColumns = oStudyFile.Stream.ReadLineInt32();
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            QuestionText.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);
            ComboDefaultText = oStudyFile.Stream.ReadLine();
            ErrorString = oStudyFile.Stream.ReadLine();
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            JavaScript = oStudyFile.Stream.ReadTextBlock();
            ListName = oStudyFile.Stream.ReadLine();
            Name = oStudyFile.Stream.ReadLine();
        }


		/// <summary>
		/// Adds verification results for this question. It checks the script in every text field,
		/// numeric check expressions when a range rule applies, list presence, first-page list
		/// rules, check and column counts against the parent list, and the skips. Every message is
		/// prefixed with the question name.
		/// </summary>
		public void StudyVerify(BRASATEC.ZaldeVia.CStudy oStudy, BRASATEC.ZaldeVia.CSymbolTables oSymbolTables, int lQuestionIdx, int lPage, BRASATEC.ZaldeVia.CVerifyResultCollection oResults) {
			CPredefinedList oPList = null;
			string strMessageStart = "Question '" + Name + "' - ";
			bool isListValid = true;


            Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, strMessageStart + "Header 1 - ");
			Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, strMessageStart + "Header 2 - ");
			QuestionText.StudyVerify(oStudy, oSymbolTables, oResults, strMessageStart + "Question Text - ");
			FooterText.StudyVerify(oStudy, oSymbolTables, oResults, strMessageStart + "Footer - ");
			ScriptMethods.VerifyScriptInText(ErrorString, oSymbolTables, oResults, strMessageStart + "Error Text - ");

			if(SelectType == ESelectQuestionType.Enum.COMBO)
            {
				ScriptMethods.VerifyScriptInText(ComboDefaultText, oSymbolTables, oResults, strMessageStart + "Combo Box Default Text - ");
			}

			if(SelectType == ESelectQuestionType.Enum.CHECK)
            {
				if (CheckVerType == ECheckVerificationType.Enum.RANGE)
                {
					ScriptMethods.VerifyNumericExpression(MinChecks, oSymbolTables, oResults, strMessageStart + "Minimum Checks - ");
					ScriptMethods.VerifyNumericExpression(MaxChecks, oSymbolTables, oResults, strMessageStart + "Maximum Checks - ");
				}
			}

            var oListMgr = oStudy.ListManager;
			var temp = oListMgr.GetListByName(ListName);
			if(temp != null) {
                CListManager.CheckEmptyQuestionList(temp, Name, oResults);
				// Outside preview mode, a question on page 1 may not use a constructed list or a
				// randomized predefined list; either case is reported at error level 2.
				if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW && lPage == 1) {
					if (temp.ListType == EListType.Enum.CONSTRUCTED || (temp.ListType == EListType.Enum.PREDEFINED && RandomizeRespOpts)) {
						oResults.Add(new CVerifyResult() { ErrorLevel = 2, ErrorMessage = strMessageStart + "Questions on the first page may not use either constructed lists or randomized predefined lists." });
					}
				}
                // The count checks below use the parent list. When no parent exists, they are
                // skipped without another message.
                oPList = oListMgr.GetParentListByName(temp.Name);
				if (oPList == null) {
					isListValid = false;
				}
			}
			else {
				isListValid = false;
				oResults.Add(new CVerifyResult() { ErrorLevel = 2, ErrorMessage = strMessageStart + "A list must be specified." });
			}

			if (isListValid) {
				if(SelectType == ESelectQuestionType.Enum.CHECK) {
					if (CheckVerType == ECheckVerificationType.Enum.RANGE) {
						// The maximum is compared with the item count only when it parses as a
						// plain number. An expression such as a variable reference is left to the
						// numeric-expression check above.
						if (GlobalMethods.IsDouble(MaxChecks, false) && int.Parse(MaxChecks) > oPList.Count) {
                             oResults.Add(new CVerifyResult() {ErrorLevel = 2, ErrorMessage = strMessageStart + "Check Box Settings - The maximum checks must be less than or equal to the number of items in the list (or parent list)."});
                        }
					}
				}

				if(SelectType == ESelectQuestionType.Enum.CHECK || SelectType == ESelectQuestionType.Enum.RADIO) {
					// Radio and check layouts may not use more columns than the parent list has
					// items; for example, 4 columns on a 3-item list is an error. Combo boxes are
					// not checked, since they emit no column count.
					if(NumColumns > oPList.Count) {
						oResults.Add(new CVerifyResult(){ErrorLevel = 2, ErrorMessage = strMessageStart + "Settings - The number of columns must be less than or equal to the number of items in the list (or parent list)."});
                    }
				}
			}

			ScriptMethods.VerifyScriptInText(HtmlHead, oSymbolTables, oResults, strMessageStart + "HTML <head> Tag - ");

			if(CallJavaScript) {
				ScriptMethods.VerifyScriptInText(JavaScript, oSymbolTables, oResults, strMessageStart + "JavaScript - ");
			}

			// The skip array is given the current name before it is verified, in the same way the
			// Skips getter does.
			m_oSkips.SetSkipsFrom(Name);
			m_oSkips.StudyVerify(oStudy, oSymbolTables, lQuestionIdx, lPage, oResults, strMessageStart);
		}
	
		/// <param name="oLangFile">The source language file to import the translated text from</param>
		/// <param name="dictUnusedTransIds">A reference to the dictionary of unused trans unit ids for this study</param>
        /// <param name="oCallback">A reference to a <see cref="BRASATEC.ZaldeVia.IReportProgress"/> object that encapsulates the reporting of the import process.</param>
		public void LoadFromLangFile(ILanguageFile oLangFile, System.Collections.Generic.Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix) {
			// Translation ids are the caller's prefix plus Name and a fixed field key, such as
			// "<prefix>Q5_Header1". They must match the ids written by SaveToLangFile. The
			// readable prefix is used only in progress and error text.
			strHrPrefix = strHrPrefix + "Question '" + Name + "' - ";
			strPrefix = strPrefix + Name + "_";

			Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header1", Header1Text.Text, strHrPrefix + "Header 1 Text - ", oLangFile, dictUnusedTransIds, oCallback);
			Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header2", Header2Text.Text, strHrPrefix + "Header 2 Text - ", oLangFile, dictUnusedTransIds, oCallback);
			QuestionText.Text = GlobalMethods.ImportLanguage(strPrefix + "Question", QuestionText.Text, strHrPrefix + "Question Text - ", oLangFile, dictUnusedTransIds, oCallback);
			FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "Footer", FooterText.Text, strHrPrefix + "Footer Text - ", oLangFile, dictUnusedTransIds, oCallback);
			ErrorString = GlobalMethods.ImportLanguage(strPrefix + "Error", ErrorString, strHrPrefix + "Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
			HtmlHead = GlobalMethods.ImportLanguage(strPrefix + "HtmlHead", HtmlHead, strHrPrefix + "HTML <head> Tag - ", oLangFile, dictUnusedTransIds, oCallback);
			JavaScript = GlobalMethods.ImportLanguage(strPrefix + "JavaScript", JavaScript, strHrPrefix + "JavaScript - ", oLangFile, dictUnusedTransIds, oCallback);
			// The combo default text is imported and exported only for combo questions, on both
			// sides.
			if(SelectType == ESelectQuestionType.Enum.COMBO) {
				ComboDefaultText = GlobalMethods.ImportLanguage(strPrefix + "ComboDefault", ComboDefaultText, strHrPrefix + "Combo Box Default Text - ", oLangFile, dictUnusedTransIds, oCallback);
			}
		}

		/// <param name="oLangFile">The output language file to write the question text to</param>
        /// <param name="oCallback">A reference to a <see cref="BRASATEC.ZaldeVia.IReportProgress"/> object that encapsulates the reporting of the export process.</param>
		public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix) {
			// Writes one translation unit per text field, including empty ones, using the same id
			// scheme that LoadFromLangFile reads.
			strPrefix = strPrefix + Name + "_";
			oCallback.SendMessage("Exporting " + Name + " " + EQuestionType.EnumToString(EQuestionType.Enum.SELECT) + " text");
			oLangFile.AddTransUnit(strPrefix + "Header1", Header1Text.Text);
			oLangFile.AddTransUnit(strPrefix + "Header2", Header2Text.Text);
			oLangFile.AddTransUnit(strPrefix + "Question", QuestionText.Text);
			oLangFile.AddTransUnit(strPrefix + "Footer", FooterText.Text);
			oLangFile.AddTransUnit(strPrefix + "Error", ErrorString);
			oLangFile.AddTransUnit(strPrefix + "HtmlHead", HtmlHead);
			oLangFile.AddTransUnit(strPrefix + "JavaScript", JavaScript);
			if(SelectType == ESelectQuestionType.Enum.COMBO) {
				oLangFile.AddTransUnit(strPrefix + "ComboDefault", ComboDefaultText);
			}
		}

		/// <summary>
		/// Text objects, skips and print settings are cloned so the copy can be edited
		/// independently. Strings and enum values are assigned directly, since they cannot be
		/// changed in place.
		/// </summary>
		public override CSelectQuestion Clone()
		{
		    return new CSelectQuestion()
		    {
		        CallJavaScript = this.CallJavaScript,
		        CheckVerType = this.CheckVerType,
		        ComboDefaultText = this.ComboDefaultText,
		        ErrorString = this.ErrorString,
		        FooterText = this.FooterText.Clone(),
		        Header1Text = this.Header1Text.Clone(),
		        Header2Text = this.Header2Text.Clone(),
		        HtmlHead = this.HtmlHead,
		        JavaScript = this.JavaScript,
		        JavaScriptCallOrder = this.JavaScriptCallOrder,
		        ListName = this.ListName,
		        MaxChecks = this.MaxChecks,
		        MinChecks = this.MinChecks,
		        Name = this.Name,
		        NumColumns = this.NumColumns,
		        QuestionText = this.QuestionText.Clone(),
		        QuestWidth = this.QuestWidth,
		        RandomizeRespOpts = this.RandomizeRespOpts,
		        RequireResponse = this.RequireResponse,
		        RespOptFormat = this.RespOptFormat.Clone(),
		        SelectType = this.SelectType,
		        Skips = this.m_oSkips.Clone(),
		        QuestionPS = this.QuestionPS.Clone()
		    };
		}

		/// <summary>
		/// Changes this instance for preview use. It clears the error text, turns off custom
		/// JavaScript and removes all skips. If the preview study lacks the bound list, a clone of
		/// the list is copied from the original study.
		/// </summary>
		public void PreparePreviewStudy(BRASATEC.ZaldeVia.CStudy oOrigStudy, BRASATEC.ZaldeVia.CStudy oPreviewStudy) {
			ErrorString = "";
			if (oPreviewStudy.ListManager.GetListByName(ListName) == null) {
                var oOrigList = oOrigStudy.ListManager.GetListByName(ListName);
                if (oOrigList != null) {
                    oPreviewStudy.ListManager.Add(oOrigList.Clone());
                }
            }

			CallJavaScript = false;

			// Do not evaluate skips during preview.
			Skips.RemoveAll();
		}

		/// <summary>
		/// Test studies get the same preparation as previews.
		/// </summary>
		public void PrepareTestStudy(BRASATEC.ZaldeVia.CStudy oOrigStudy, BRASATEC.ZaldeVia.CStudy oTestStudy) {
			PreparePreviewStudy(oOrigStudy, oTestStudy);
		}

        #region ISerializable Members

        /// <summary>
        /// Key names must match those read by the SerializationInfo constructor. Skips goes through
        /// the property getter, which calls SetSkipsFrom with the current Name before it is stored.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("CallJavaScript", this.CallJavaScript);
			info.AddValue("CheckVerType", this.CheckVerType);
			info.AddValue("ComboDefaultText", this.ComboDefaultText);
			info.AddValue("ErrorString", this.ErrorString);
			info.AddValue("FooterText", this.FooterText);
			info.AddValue("Header1Text", this.Header1Text);
			info.AddValue("Header2Text", this.Header2Text);
			info.AddValue("HtmlHead", this.HtmlHead);
			info.AddValue("JavaScript", this.JavaScript);
			info.AddValue("JavaScriptCallOrder", this.JavaScriptCallOrder);
			info.AddValue("ListName", this.ListName);
			info.AddValue("MaxChecks", this.MaxChecks);
			info.AddValue("MinChecks", this.MinChecks);
			info.AddValue("Name", this.Name);
			info.AddValue("NumColumns", this.NumColumns);
			info.AddValue("QuestionText", this.QuestionText);
			info.AddValue("QuestWidth", this.QuestWidth);
			info.AddValue("RandomizeRespOpts", this.RandomizeRespOpts);
			info.AddValue("RequireResponse", this.RequireResponse);
			info.AddValue("RespOptFormat", this.RespOptFormat);
			info.AddValue("SelectType", this.SelectType);
			info.AddValue("Skips", this.Skips);
			info.AddValue("QuestionPS", this.QuestionPS);
		}
		#endregion
        
		/// <summary>
		/// Adds a conversion note naming this question whenever it has any JavaScript text, whether
		/// or not CallJavaScript is on.
		/// </summary>
		private void HandleConvertCustomJavaScriptVerify(CStudyFile oStudyFile) {
			if (JavaScript != "") {
				oStudyFile.AddConversionNote(String.Format(StudyConversionStrings.STR_WARN_JAVASCRIPT_VERIFY, Name));
			}
		}
		/// <summary>
		/// Clears the binding when any deleted name matches ListName case-insensitively, and stops
		/// at the first match.
		/// </summary>
		private void HandleDeleteLists(System.Collections.Generic.IEnumerable<string> colListNames) {
			foreach (string strListName in colListNames) {
				if (String.Compare(strListName, ListName, StringComparison.OrdinalIgnoreCase) == 0) {
					ListName = "";
					return;
				}
			}
		}
		/// <summary>
		/// Only an exact case-insensitive match of the old name is replaced; a rename of the parent
		/// list leaves ListName unchanged.
		/// </summary>
		private void HandleRenameList(string strOldName, string strNewName) {
			if (String.Compare(strOldName, ListName, StringComparison.OrdinalIgnoreCase) == 0) {
				ListName = strNewName;
			}
		}

		/// <summary>
		/// A list counts as used when it is the bound list itself or that list's parent, compared
		/// case-insensitively. An empty ListName is never treated as using any list.
		/// </summary>
		private bool IsListUsed(string strListName) {
			var oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
			var boolRetval = false;
			if (ListName != "") {
				if (String.Compare(strListName, ListName, StringComparison.OrdinalIgnoreCase) == 0) {
					boolRetval = true;
				}
				else {
					var oParentList = oListManager.GetParentListByName(ListName);
					if (oParentList != null && String.Compare(oParentList.Name, strListName, StringComparison.OrdinalIgnoreCase) == 0) {
						boolRetval = true;
					}
				}
			}
			return boolRetval;
		}

        public EDataCategory.Enum Category
        {
            get { return EDataCategory.Enum.SELECT; }
        }

        /// <summary>
        /// Returns shared value labels for the question's data columns. Check items get fixed 0
        /// "Unchecked" and 1 "Checked" labels, while radio and combo get one label per parent list
        /// item numbered from 1. The result is null when no parent list is found or it has no
        /// items.
        /// </summary>
        public System.Collections.Generic.List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName) {

            // for "other" columns, the value label is in the associated symbol
            if (strExportName.EndsWith("_other"))
            {
                return null;
            }

            var oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            var oPList = oListManager.GetParentListByName(ListName);
            System.Collections.Generic.List<CExportSymbol.SValueLabel> oValueLabels = null;

            if (oPList != null && oPList.Count > 0) {

                switch (SelectType)
                {
                    case ESelectQuestionType.Enum.CHECK:
                        oValueLabels = new System.Collections.Generic.List<CExportSymbol.SValueLabel>(2) { new CExportSymbol.SValueLabel() { Value = 0, Label = "Unchecked" },
                                                                                                            new CExportSymbol.SValueLabel() { Value = 1, Label = "Checked" } };
                        break;

                    case ESelectQuestionType.Enum.RADIO:
                    case ESelectQuestionType.Enum.COMBO:
                        // The list is filled with default entries so that each parallel iteration
                        // can assign its own index. Adding to the list from several threads could
                        // not be done this way.
                        oValueLabels = new System.Collections.Generic.List<CExportSymbol.SValueLabel>(new CExportSymbol.SValueLabel[oPList.Count]);
                        System.Threading.Tasks.Parallel.For(
                            0,
                            oPList.Count,
                            i => {
                                oValueLabels[i] = new CExportSymbol.SValueLabel() { Value = (i + 1), Label = oPList[i].Label };
                            });
                        break;
                }
                
            }

            return oValueLabels;
        }

        public CExportSymbol GetExportSymbol(string strExportName, BRASATEC.ZaldeVia.ICreateExportSymbols oProfile, BRASATEC.ZaldeVia.CRecodeMap oRecodeMap) {
            throw new NotImplementedException();
        }

    }
}
