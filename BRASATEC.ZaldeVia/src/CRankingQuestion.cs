/*
 * Models one ranking question in a survey study: its texts, response-option list name, rank
 * limits, optional custom JavaScript, and pre- and post-skips. One object serves several outputs:
 * a versioned line-based study file (Save/Load), a clipboard XML element (GetElement/SetElement),
 * binary serialization, a printed study report, the Qst object tree, symbol-table variables,
 * upload/export symbols, and translation files. Several members look up the response list through
 * the list manager registered with the global event manager, and then work on its parent
 * predefined list. List deletions and renames reach the question through the event messages
 * handled near the end, and these keep RespOptsListName in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
	[Serializable]
	public class CRankingQuestion : DataClipboardModel<CRankingQuestion>, IListQuestion, IPrintStudy, IQuestion, IClipboardXml, ITranslatable, IDataOwner, System.Runtime.Serialization.ISerializable
	{
		#region " CONSTANTS "

		// Current version
		private const int CurrentVersion = 4;

		/// <summary>
		/// Version tag written on the clipboard root element; SetElement ignores any element whose
		/// version attribute differs from this value.
		/// </summary>
		private const string ClipboardXmlCurrentVersion = "1";
		/// <summary>
		/// Name of the clipboard root element; SetElement also checks it before reading anything.
		/// </summary>
		public const string ClipboardXmlElementName = "rankingQuestion";

		#endregion

		#region " MEMBERS "

		/// <summary>
		/// Backing skip array. The constructor and the serialization constructor both create or
		/// restore it, so the members that use it directly expect it to be non-null.
		/// </summary>
		private CSkipArray m_oSkips;

		#endregion

		#region " PROPERTIES "

        /// <summary>
        /// Number of columns the question occupies in data output. When items are not all ranked
        /// and MaxRankNumItems is a plain number, that number is used; for example "3" gives 3.
        /// Otherwise the parent predefined list is counted, plus one extra column for each
        /// other-specify index. For example, 5 items with 2 other-specify entries give 7. An
        /// unknown list gives 0.
        /// </summary>
        public int CiWSize
        {
            get
            {
                int lNumItems;
                // If the ranking question is set to ALL & numeric type is set, just set the CiW width as the 
                // MaxRankNumItems variable. Otherwise calculate the number of list items.
                if (!RankAllItems && GlobalMethods.IsDouble(MaxRankNumItems, false))
                {
                    // IsDouble has already accepted the text, and int.Parse then turns it into a
                    // whole number of columns.
                    lNumItems = int.Parse(MaxRankNumItems);
                }
                else
                {
                    // The list is looked up through the global list manager, not through a study
                    // object, so the result depends on which study that manager currently holds.
                    CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(
                        CListManager.MessageListenerName);
                    CPredefinedList oList = oListManager.GetParentListByName(RespOptsListName);
                    lNumItems = 0;
                    if (oList != null)
                    {
                        lNumItems = oList.Count;
                        // Other-specify entries each add a text column on top of the rank column
                        // their item already has.
                        lNumItems += oList.OtherSpecifyIndexes.Count();
                    }
                }

                return lNumItems;
            }
        }

		/// <summary>
		/// Offset emitted as "offset" in the page/list Qst section. It is carried through binary
		/// serialization and set to 0 by the constructor.
		/// </summary>
		public int QstOffset { get; set; }

		public bool IsClipboardable
		{
			get { return true; }
		}

		public bool CallJavaScript { get; set; }

		public string ComboDefaultText { get; set; }

		public string ErrorString { get; set; }

		public CFormattedText FooterText { get; set; }

		public CFormattedText Header1Text { get; set; }

		public CFormattedText Header2Text { get; set; }

		public string HtmlHead { get; set; }

		public string JavaScript { get; set; }

		public EJavaScriptCallOrder.Enum JavaScriptCallOrder { get; set; }

		public string Name { get; set; }

		public int NumColumns { get; set; }

		public string MinRankNumItems { get; set; }

		public string MaxRankNumItems { get; set; }

		public CPrintSettings QuestionPS { get; set; }

		public CFormattedText QuestionText { get; set; }

		public string QuestWidth { get; set; }

		public bool RandomizeRespOpts { get; set; }

		/// <summary>
		/// When true, every list item must be ranked. MinRankNumItems and MaxRankNumItems are then
		/// ignored by CiWSize, the Qst output, the printout and the verification.
		/// </summary>
		public bool RankAllItems { get; set; }

		public ERankingType.Enum RankType { get; set; }

		public bool RequireResponse { get; set; }

		public CFormattedText RespOptFormat { get; set; }

		public string RespOptsListName { get; set; }

		/// <summary>
		/// Each read passes the current Name to the array through SetSkipsFrom, so callers always
		/// get the array after that call. Members that use m_oSkips directly (GetElement, Save,
		/// PrintToFile, GetQstObjectForPageListSection) do not make this call. StudyVerify makes it
		/// itself before verifying.
		/// </summary>
		public CSkipArray Skips
		{
			get
			{
				m_oSkips.SetSkipsFrom(Name);
				return m_oSkips;
			}
			set { m_oSkips = value; }
		}

		#region IQuestion Members

		/// <summary>
		/// Gets or sets the name of the question
		/// </summary>
		string IQuestion.Name
		{
			get { return Name; }
			set { Name = value; }
		}

		/// <summary>
		/// Gets the type of the question.
		/// </summary>
		public EQuestionType.Enum QuestionType
		{
			[System.Diagnostics.DebuggerHidden]
			get { return EQuestionType.Enum.RANKING; }
		}

		CSkipArray IQuestion.Skips
		{
			get { return Skips; }
			set { Skips = value; }
		}

		#endregion

		#endregion

        #region Clipboard XML

        /// <summary>
        /// Root element name that the clipboard base class uses for this type.
        /// </summary>
        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Builds the clipboard XML. Scalar values are written as element text, and enums are
        /// written by their names, which SetElement reads back with Enum.Parse. Formatted texts are
        /// nested inside named wrapper elements. The skip array and the print settings add their
        /// own elements, which SetElement expects to find as "skips" and "printSettings". QstOffset
        /// is not included.
        /// </summary>
        public override XElement GetElement()
        {
            // <rankingQuestion version="1">
            return new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                // <name>}</name>
                new XElement("name", Name),
                // <header1Text>{0}</header1Text>
                new XElement("header1Text", Header1Text.GetElement()),
                // <header2Text>{0}</header2Text>
                new XElement("header2Text", Header2Text.GetElement()),
                // <questionText>{0}</questionText>
                new XElement("questionText", QuestionText.GetElement()),
                // <footerText>{0}</footerText>
                new XElement("footerText", FooterText.GetElement()),
                // <skips>{0}</skips>
                m_oSkips.GetElement(),
                // <printSettings>{0}</printSettings>
                QuestionPS.GetElement(),
                // <htmlHead>{0}</htmlHead>
                new XElement("htmlHead", HtmlHead),
                // <callJavaScript>{0}</callJavaScript>
                new XElement("callJavaScript", CallJavaScript),
                // <javaScriptCallOrder>{0}</javaScriptCallOrder>
                new XElement("javaScriptCallOrder", JavaScriptCallOrder),
                // <javaScript>{0}</javaScript>
                new XElement("javaScript", JavaScript),
                // <errorString>{0}</errorString>
                new XElement("errorString", ErrorString),
                // <questionWidth>{0}</questionWidth>
                new XElement("questionWidth", QuestWidth),
                // <randomizeResponseOptions>{0}</randomizeResponseOptions>
                new XElement("randomizeResponseOptions", RandomizeRespOpts),
                // <responseOptionsFormat>{0}</responseOptionsFormat>
                new XElement("responseOptionsFormat", RespOptFormat.GetElement()),
                // <requireResponse>{0}</requireResponse>
                new XElement("requireResponse", RequireResponse),
                // <listName>{0}</listName>
                new XElement("listName", RespOptsListName),
                // <rankType>{0}</rankType>
                new XElement("rankType", RankType),
                // <rankAllItems>{0}</rankAllItems>
                new XElement("rankAllItems", RankAllItems),
                // <numColumns>{0}</numColumns>
                new XElement("numColumns", NumColumns),
                // <minRankNumItems>{0}</minRankNumItems>
                new XElement("minRankNumItems", MinRankNumItems),
                // <maxRankNumItems>{0}</maxRankNumItems>
                new XElement("maxRankNumItems", MaxRankNumItems),
                // <comboDefaultText>{0}</comboDefaultText>
                new XElement("comboDefaultText", ComboDefaultText)
                // </rankingQuestion>
            );
        }

        /// <summary>
        /// Reads the element written by GetElement. Each child is found by name, so the order of
        /// the children does not matter. The formatted texts are read from the "formattedText"
        /// child inside each wrapper.
        /// </summary>
        public override void SetElement(XElement xml)
        {
            // If the root name or version does not match, the method returns without changing
            // anything. A matching element with a missing child makes the explicit bool or int
            // casts throw.
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                Name = XElementHelper.Text(xml.Element("name"));
                Header1Text.SetElement(xml.Element("header1Text").Element("formattedText"));
                Header2Text.SetElement(xml.Element("header2Text").Element("formattedText"));
                QuestionText.SetElement(xml.Element("questionText").Element("formattedText"));
                FooterText.SetElement(xml.Element("footerText").Element("formattedText"));
                m_oSkips.SetElement(xml.Element("skips"));
                QuestionPS.SetElement(xml.Element("printSettings"));
                HtmlHead = XElementHelper.Text(xml.Element("htmlHead"));
                CallJavaScript = (bool)xml.Element("callJavaScript");
                // The call order and the rank type are stored as enum names, so renaming an enum
                // member would make older clipboard data fail to parse.
                JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)Enum.Parse(typeof(EJavaScriptCallOrder.Enum), xml.Element("javaScriptCallOrder").Value);
                JavaScript = XElementHelper.Text(xml.Element("javaScript"));
                ErrorString = XElementHelper.Text(xml.Element("errorString"));
                QuestWidth = XElementHelper.Text(xml.Element("questionWidth"));
                RandomizeRespOpts = (bool)xml.Element("randomizeResponseOptions");
                RespOptFormat.SetElement(xml.Element("responseOptionsFormat").Element("formattedText"));
                RequireResponse = (bool)xml.Element("requireResponse");
                RespOptsListName = XElementHelper.Text(xml.Element("listName"));
                RankType = (ERankingType.Enum)Enum.Parse(typeof(ERankingType.Enum), xml.Element("rankType").Value);
                RankAllItems = (bool)xml.Element("rankAllItems");
                NumColumns = (int)xml.Element("numColumns");
                MinRankNumItems = XElementHelper.Text(xml.Element("minRankNumItems"));
                MaxRankNumItems = XElementHelper.Text(xml.Element("maxRankNumItems"));
                ComboDefaultText = XElementHelper.Text(xml.Element("comboDefaultText"));
            }
        }

        #endregion

        #region " METHODS "

        /// <summary>
        /// Returns a list name if this question uses it.
        /// </summary>
        /// <param name="strSymbol"></param>
        /// <returns></returns>
        public string GetListName(string strSymbol)
		{
			// The symbol argument is not used. The question only ever names its one
			// response-option list.
			return RespOptsListName;
		}

		/// <summary>
		/// Get all of the print settings to display in the print settings tree.
		/// </summary>
		public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			// Adds exactly one node per question to the print tree. SetTreeViewNodes later takes
			// nodes back in the same order.
			CCheckTreeViewNode oNode = QuestionPS.GetCheckTreeViewNode();
			oNode.Name = Name;
			colTreeViewNodes.Add(oNode);
		}

		/// <summary>
		/// Writes the question to a report
		/// </summary>
		public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
		{
			//If it's not flagged to print, get out
			if (!QuestionPS.Checked && !bForce)
			{
				// A question not checked for printing produces no output unless bForce is set. The
				// caller passes the same bForce on to the skip printouts.
				return;
			}

			// Question name, for study files
			oFile.Header3("Question Name: " + Name);

			//Write the type in bold
			oFile.Label2("Type");
			oFile.WriteText(EQuestionType.EnumToString(EQuestionType.Enum.RANKING));

			// Only the numeric and combo types write a suffix and end the line. Any other rank
			// type writes neither.
			switch (RankType)
			{
				case (ERankingType.Enum.NUMERIC):
					oFile.WriteLine(" (Numeric)");
					break;
				case (ERankingType.Enum.COMBO):
					oFile.WriteLine(" (Combo Box)");
					break;
			}

			// Details are printed only when the caller's settings table contains the details key.
			// The value stored under each key is not read, only whether the key is present.
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS))
			{
				oFile.Label2("Required");
				oFile.WriteLine(RequireResponse ? "YES" : "NO");
				oFile.Label2("Number of Items to Rank");
				// With a limited rank count, the minimum and maximum are printed as script,
				// because each may be an expression rather than a number. They are printed as "min
				// - max".
				if (RankAllItems)
				{
					oFile.WriteLine("ALL");
				}
				else
				{
					oFile.BRASATECScript(MinRankNumItems);
					oFile.WriteText(" - ");
					oFile.BRASATECScript(MaxRankNumItems);
					oFile.WriteLine("");
				}
				if (RankType == ERankingType.Enum.COMBO)
				{
					if (ComboDefaultText != "")
					{
						oFile.Label2("Default Text");
						oFile.WriteLine(ComboDefaultText);
					}
				}
			}

			oFile.ShortSeparator();

			//Print skips
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC))
			{
				m_oSkips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.PRE_SKIP, true);
			}

			// The header label flag is read once and reused for every text section below. Without
			// labels, a blank line takes the place of each label so the sections stay apart.
			bool bPrintLabels = dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS);
			if (Header1Text.Text != "") //Always print blank lines between sections
			{
				if (bPrintLabels)
				{
					oFile.Label1("Header 1");
				}
				else
				{
					oFile.WriteLine("");
				}
				oFile.WriteLine(Header1Text.Text);
			}

			if (Header2Text.Text != "") //Always print blank lines between sections
			{
				if (bPrintLabels)
				{
					oFile.Label1("Header 2");
				}
				else
				{
					oFile.WriteLine("");
				}
				oFile.WriteLine(Header2Text.Text);
			}

			if (QuestionText.Text != "") //Always print blank lines between sections
			{
				if (bPrintLabels)
				{
					oFile.Label1("Question");
				}
				else
				{
					oFile.WriteLine("");
				}
				oFile.WriteLine(QuestionText.Text);
			}

			// The "Response Options" label is always printed, even when the list cannot be found.
			oFile.Label1("Response Options");
			CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(
				CListManager.MessageListenerName);
			// Looks up the list by the exact stored name, unlike CiWSize, which uses the parent
			// list. An unknown name prints "Undefined" as error text.
			IList oList = oListMgr.GetListByName(RespOptsListName);
			if (oList == null)
			{
				oFile.ErrorText("Undefined");
				oFile.WriteLine("");
			}
			else
			{
				IPrintStudy oPrintStudy = (IPrintStudy)oList;
				// Two flags are added to the shared settings table only while the list prints
				// itself, and removed right after. This way the list knows it is shown inside a
				// question and whether it is randomized, and later questions do not inherit the
				// flags. Hashtable.Add throws if the key is already present.
				if (RandomizeRespOpts)
				{
					dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_RANDOMIZED, null);
				}
				// The list is always printed with force set to true, so its own print check is
				// bypassed here.
				dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW, null);
				oPrintStudy.PrintToFile(oFile, dictSettings, true);
				dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW);
				if (RandomizeRespOpts)
				{
					dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_RANDOMIZED);
				}
			}

			if (FooterText.Text != "") //Always print blank lines between sections
			{
				if (bPrintLabels)
				{
					oFile.Label1("Footer");
				}
				else
				{
					oFile.WriteLine("");
				}
				oFile.WriteLine(FooterText.Text);
			}

			//Print skips
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC))
			{
				m_oSkips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.POST_SKIP, true);
			}

			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT))
			{
				if (ErrorString != "")
				{
					oFile.Label1("Error Text");
					oFile.WriteLine(ErrorString);
				}
			}


			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEAD_TAG))
			{
				if (HtmlHead != "")
				{
					oFile.Label1("HTML <head> Tag");
					oFile.WriteLine(HtmlHead);
				}
			}

			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_JAVASCRIPT_VERIFICATION))
			{
				if (CallJavaScript && JavaScript != "")
				{
					oFile.Label1("JavaScript Verification");
					oFile.Label2("Call Order");
					switch (JavaScriptCallOrder)
					{
						case (EJavaScriptCallOrder.Enum.BEFORE):
							oFile.WriteLine("Before other verification");
							break;
						case (EJavaScriptCallOrder.Enum.AFTER):
							oFile.WriteLine("After other verification");
							break;
					}
					oFile.WriteLine("");
					oFile.WriteLine(JavaScript);
				}
			}

		}

		/// <summary>
		/// Sets the tree view nodes from the passed in array.
		/// </summary>
		public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			bool bSet = false;
			// Takes the first node from the shared list and removes it, so each question consumes
			// exactly the node GetTreeViewNodes added for it. The list must not be empty. The
			// return value reports whether the print settings accepted the node.
			CCheckTreeViewNode oNode = (CCheckTreeViewNode)colTreeViewNodes[0];
			colTreeViewNodes.RemoveAt(0);
			if (QuestionPS.SetCheckTreeViewNode(oNode))
			{
				bSet = true;
			}


			return bSet;
		}

		/// <summary>
		/// Adds the variable names that this question creates, based on the parent list. For
		/// example, Name "Q5" with three parent items where item 2 allows respondent specify adds
		/// Q5, Q5_1, Q5_2, Q5_2_other and Q5_3. If the list is unknown, nothing is added, not even
		/// Name.
		/// </summary>
		public void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
		{
			CPredefinedList oList = oListMgr.GetParentListByName(RespOptsListName);
			if (oList != null)
			{
                lstNames.Add(Name);
				int lNumberOfListItems = oList.Count;
				for (int lIdx = 0; lIdx < lNumberOfListItems; lIdx++)
				{
					string strItemName = Name + "_" + (lIdx + 1);
					lstNames.Add(strItemName);
					if (oList[lIdx].RespondentSpecify)
					{
						lstNames.Add(strItemName + "_other");
					}
				}
			}
		}

		/// <summary>
		/// Registers the question name as multi-numeric. Then, for each parent-list item, it
		/// registers Name_n twice, once with NUMBER_TYPE and once with NUMERIC. Items that allow
		/// respondent specify also get Name_n_other registered as STRING_TYPE and as OPEN_END. Item
		/// numbers start at 1, so they match AddVariableSymbolNames and the upload symbols.
		/// </summary>
		public void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
		{
			oTableBuilder.AddVarDef(Name, EIlType.Enum.MULTI_NUMERIC);
			CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(
				CListManager.MessageListenerName);
			CPredefinedList oList = oListMgr.GetParentListByName(RespOptsListName);
			if (oList != null)
			{
				int lNumberOfListItems = oList.Count;
				for (int lIdx = 0; lIdx < lNumberOfListItems; lIdx++)
				{
					string strItemName = Name + "_" + (lIdx + 1);
					oTableBuilder.AddVarDef(strItemName, EIlType.Enum.NUMBER_TYPE);
					oTableBuilder.AddVarDef(strItemName, EIlType.Enum.NUMERIC);
					if (oList[lIdx].RespondentSpecify)
					{
						oTableBuilder.AddVarDef(strItemName + "_other", EIlType.Enum.STRING_TYPE);
						oTableBuilder.AddVarDef(strItemName + "_other", EIlType.Enum.OPEN_END);
					}
				}
			}
		}

		IQuestion IQuestion.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Checks to see if a message should mark this object as invalid.
		/// </summary>
		/// <param name="enumMsg">Message</param>
		/// <param name="varArgs">Arguments to verify against</param>
		/// <returns>True if invalidated</returns>
		public bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs)
		{
			// Decides whether a list message affects this question. For the item-level messages,
			// varArgs[0] is compared with Name, ignoring case. When they are equal the result is
			// false; otherwise the result is true when varArgs[1] names this question's list or
			// its parent.
			switch (enumMsg)
			{
				case (EEventMessage.Enum.ADD_LIST_ITEMS):
					return (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0 && IsListUsed(Convert.ToString(varArgs[1])));
				case (EEventMessage.Enum.DELETE_LIST_ITEMS):
					return (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0 && IsListUsed(Convert.ToString(varArgs[1])));
				case (EEventMessage.Enum.DELETE_LISTS):
					// varArgs[0] must be an IList<string> of deleted list names. One match is
					// enough to invalidate.
					return ((IList<string>)varArgs[0]).Any(IsListUsed);
				case (EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN):
					return (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0 && IsListUsed(Convert.ToString(varArgs[1])));
				case (EEventMessage.Enum.MOVE_LIST_ITEMS_UP):
					return (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0 && IsListUsed(Convert.ToString(varArgs[1])));
				case (EEventMessage.Enum.CHANGE_PARENT_LIST):
					// For a parent change, the single argument is the list name, and no question
					// name is compared.
					return IsListUsed(Convert.ToString(varArgs[0]));
				default:
					return false;
			}
		}

		public void GetAdditionalNames(List<string> oManagedNames, CLongArray oNameTypes)
		{
		}

		/// <summary>
		/// Always returns a one-element list, even when RespOptsListName is empty.
		/// </summary>
		public List<string> GetUsedLists()
		{
			return new List<string> { RespOptsListName };
		}


		/// <summary>
		/// Applies the list changes to this question, and then passes every message, whether or not
		/// it was handled here, on to the skip array. The skip array is updated after the question.
		/// </summary>
		public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs)
		{
			switch (enumMsg)
			{
				case (EEventMessage.Enum.DELETE_LISTS):
					foreach (string strListName in (IList<string>)varArgs[0])
					{
						HandleDeleteList(strListName);
					}
					break;
				case (EEventMessage.Enum.RENAME_LIST):
					HandleRenameList(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
					break;
				case (EEventMessage.Enum.CONVERT_CUSTOM_JAVASCRIPT_VERIFY):
					HandleConvertCustomJavaScriptVerify((CStudyFile)varArgs[0]);
					break;
			}

			// Reached for every message type, including the ones the switch above does not handle.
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
		/// Builds the "Rank" Qst object. Any rank type other than COMBO is written as "numeric".
		/// Optional items such as js_custom, head_tag, min/max, required, quest_width, errtxt,
		/// rand_resp_opts and default_text are added only when their setting applies or their text
		/// is not blank. The four text sections and options_format are always added.
		/// </summary>
		public IQstItem GetQstObject(CSymbolTables oSymbolTables)
		{
			CQstItemFactory oFactory = new CQstItemFactory();

			CQstObject oQst = new CQstObject();
			oQst.QstType = "Rank";
			//cols && list_name
			oQst.AddItem("list_name", oFactory.GetNewString(RespOptsListName));
			oQst.AddItem("cols", oFactory.GetNewLong(NumColumns));
			switch (RankType)
			{
				//Type
				case ERankingType.Enum.COMBO:
                    oQst.AddItem("type", oFactory.GetNewString("combo"));
					break;
                default:
                    oQst.AddItem("type", oFactory.GetNewString("numeric"));
                    break;
            }
			// The custom JavaScript is nested as its own "Jscript" object. The call order enum's
			// text is lower-cased, and the code is passed through ESTEP with the symbol tables.
			if (CallJavaScript)
			{
				//js_custom
				CQstObject oJsCustom = new CQstObject();
				oJsCustom.QstType = "Jscript";
				//jsp_call
				oJsCustom.AddItem("call_order", oFactory.GetNewString(
					EJavaScriptCallOrder.EnumToString(JavaScriptCallOrder).ToLower()));
				//code
				oJsCustom.AddItem("code", oFactory.GetNewString(ScriptMethods.ESTEP(JavaScript, oSymbolTables)));
				//finalize
				oQst.AddItem("js_custom", oJsCustom);
			}

			// The head tag and the error text count as blank after trimming. QuestWidth below is
			// compared without trimming, so whitespace alone still emits quest_width.
			if (HtmlHead.Trim() != "")
			{
				//head_tag
				oQst.AddItem("head_tag", oFactory.GetNewString(ScriptMethods.ESTEP(HtmlHead, oSymbolTables)));
			}
			// Limits are emitted only for partial ranking. They go through STEP, unlike the ESTEP
			// used for free text.
			if (!RankAllItems)
			{
				//min & max
				oQst.AddItem("min", oFactory.GetNewString(ScriptMethods.STEP(MinRankNumItems, oSymbolTables)));
				oQst.AddItem("max", oFactory.GetNewString(ScriptMethods.STEP(MaxRankNumItems, oSymbolTables)));
			}
			//required
			if (RequireResponse)
			{
				oQst.AddItem("required", oFactory.GetNewLong(1));
			}
			//quest_width
			if (QuestWidth != "")
			{
				// The width is emitted as given, with no script expansion.
				oQst.AddItem("quest_width", oFactory.GetNewString(QuestWidth));
			}
			if (ErrorString.Trim() != "")
			{
				//errtxt
				oQst.AddItem("errtxt", oFactory.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));
			}
			// Randomisation is emitted only for predefined lists. GetListByName returns null for
			// an unknown list name, and then no randomisation is emitted.
			if (RandomizeRespOpts)
			{
				IList oRandList = (CGlobalVariables.Singleton.EventManager.GetListener(
					CListManager.MessageListenerName) as CListManager).GetListByName(
						RespOptsListName);
				if (oRandList != null && oRandList.ListType == EListType.Enum.PREDEFINED)
				{
					//rand_resp_opts
					oQst.AddItem("rand_resp_opts", oFactory.GetNewLong(1));
				}
			}

			//default_text
			if (RankType == ERankingType.Enum.COMBO && ComboDefaultText.Trim() != "")
			{
				// Default text is emitted only for combo ranking and only when it is non-blank
				// after trimming, so it is left out for numeric ranking even when it is set.
				oQst.AddItem("default_text", oFactory.GetNewString(ScriptMethods.ESTEP(ComboDefaultText, oSymbolTables)));
			}
			//format
			oQst.AddItem("options_format", RespOptFormat.GetQstObjectPostFormat(oSymbolTables));
			//header1
			oQst.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
			//header2
			oQst.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
			//body
			oQst.AddItem("body", QuestionText.GetQstObjectTextFormat(oSymbolTables));
			//footer
			oQst.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));

			//finalize
			return oQst;
		}

		/// <summary>
		/// Gets the Qst that is part of the "Page \ List" area of the Qst file
		/// </summary>
		/// <param name="oSymbolTables">Symbol tables to use to convert fields from 
		/// $parseString to final</param>
		/// <returns>Qst formatted into an object hierarchy</returns>
		public IQstItem GetQstObjectForPageListSection(CSymbolTables oSymbolTables)
		{
			// Builds the named "Quest" entry for the page/list section. Its key embeds the
			// question name in a lookup expression; for example, Q5 gives
			// $authlib::GlobalQuestNameLookup{"Q5"}.
			CQstItemFactory oFactory = new CQstItemFactory();

			//Create named object
			CQstNamedObject oQst = new CQstNamedObject();
			oQst.Name = "$authlib::GlobalQuestNameLookup{\"" + Name + "\"}";
			oQst.QstType = "Quest";
			oQst.AddItem("name", oFactory.GetNewString(Name));
			oQst.AddItem("type", oFactory.GetNewLong(EQuestionType.EnumToQstNum(EQuestionType.Enum.RANKING)));

			// Carries QstOffset, which nothing in this class sets apart from the constructor and
			// the serialization constructor.
			oQst.AddItem("offset", oFactory.GetNewOffset(QstOffset));

			//pre_skip
			CSkipArray oSkipArray = m_oSkips.GetSkips(ESkipType.Enum.PRE_SKIP);
			// Skip sections are written only when they contain at least one skip, so a question
			// without skips has neither the pre_skip nor the post_skip key.
			if (oSkipArray.Count > 0)
			{
				oQst.AddItem("pre_skip", oSkipArray.GetQstObject(oSymbolTables));
			}
			//post_skip
			oSkipArray = m_oSkips.GetSkips(ESkipType.Enum.POST_SKIP);
			if (oSkipArray.Count > 0)
			{
				oQst.AddItem("post_skip", oSkipArray.GetQstObject(oSymbolTables));
			}

			return oQst;
		}

		/// <summary>
		/// Gets the upload symbols for this question
		/// </summary>
		/// <param name="oSymbolTable">The symbol table to add the symbols to</param>
		/// <param name="oCallback">Callback for messages</param>
		/// <param name="enumType">The type of symbol to add</param>
		/// <param name="strLoopSuffix">The loop to add to a symbol name</param>
		public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback,
			ESymbolUse.Enum enumType, string strLoopSuffix = "")
		{
			//Load all the column & other columns
			CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(
				CListManager.MessageListenerName);
			//Get the parent list		
			CPredefinedList oPList = oListMgr.GetParentListByName(RespOptsListName);
			// Upload symbols come from the parent predefined list. If the list is unknown, no
			// symbols are created and nothing is reported.
			int lNumItems = oPList != null ? oPList.Count : 0;
			if (oPList != null)
			{
				CreateUploadSymbols(strLoopSuffix, oPList, lNumItems,
					oSymbolTable, oCallback, enumType);
			}
		}

		/// <summary>
		/// Appends one integer rank symbol per parent item, followed by one text symbol per
		/// other-specify index. All rank symbols come before any other-specify symbol. For example,
		/// Name Q5, suffix "_L1" and 3 items with item 2 specifiable give Q5_1_L1, Q5_2_L1, Q5_3_L1
		/// and then Q5_2_other_L1.
		/// </summary>
		private void CreateUploadSymbols(string strLoopSuffix, CPredefinedList oPList, int lNumItems,
			IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
		{
			//Load in the rank columns
			CUploadSymbol oUploadSymbol;


			//Setup the common part of the verifier
			//Do type
			string strQType = EQuestionType.EnumToString(QuestionType);
			// The field type text becomes "Ranking" plus "\r\nRequired" when a response is
			// required. The other-specify verifiers below add their own suffix to it.
			if (RequireResponse)
			{
				strQType += "\r\nRequired";
			}

			//Setup default verifier			
			CRankVerifier oStdVerifier = new CRankVerifier();
			// A single verifier is shared by every rank symbol whose item is not specifiable. Min
			// and Max bound each rank value to 1 through the parent count.
			oStdVerifier.MinRank = MinRankNumItems;
			oStdVerifier.MaxRank = MaxRankNumItems;
			oStdVerifier.RankAll = RankAllItems;
			oStdVerifier.Min = 1;
			oStdVerifier.Max = oPList.Count;
			oStdVerifier.FieldType = strQType;

			//We need to do this serparately because unfortunately the specifcy symbols also need to be listed below them
			for (int lListLoop = 1; lListLoop <= lNumItems; lListLoop++)
			{
				//Setup the verifier and any additional text
				CRankVerifier oVerifier = null;
				// Specifiable items get a clone, so appending "Other Specify" to the field type
				// changes only their verifier and leaves the shared one alone.
				if (oPList[lListLoop - 1].RespondentSpecify)
				{
					//Need to clone
					oVerifier = (CRankVerifier)oStdVerifier.Clone();
					oVerifier.FieldType += "\r\nOther Specify";
				}
				//Now we can add
				oUploadSymbol = new CUploadSymbol
				{
					SymbolUse = enumType,
					Name = Name + "_" + lListLoop + strLoopSuffix,
					UploadType = "int",
					IsGeneratable = true,
					Verifier = oVerifier == null ? oStdVerifier : oVerifier,
					Owner = this
				};

				// Reports progress once per symbol as it is created.
				oCallback.SendMessage("Loading upload symbol " + oUploadSymbol.Name);

				// The name, the list, the 0-based item index and the loop suffix are stored on the
				// symbol. The delegate reads them from its oValues argument instead of capturing
				// the loop variable.
				oUploadSymbol.ToExportSymbolArgs = new object[]
				{
					oUploadSymbol.Name, oPList, lListLoop - 1, strLoopSuffix
				};

				// Converts the upload symbol into a single numeric export symbol. The delegate
				// captures this question, so Name and the texts in the export name and label are
				// read at export time.
				oUploadSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) 
				{
					string strDataTag = (string)oValues[0];
					CPredefinedList oList = (CPredefinedList)oValues[1];
					int lItem = (int)oValues[2];
					string strInnerSuffix = (string)oValues[3];

					//Create an export symbol
					CExportSymbol oCurItem = new CExportSymbol();
					// Without a recode map, the export name uses the 1-based item number. With
					// one, both the number and the loop suffix are replaced by their recoded
					// values.
					int lNameItem = lItem + 1;
					if (oRecodeMap != null)
					{
						lNameItem = oRecodeMap.GetRecodeValue(oList, Name, lItem).RecodeValue;
						strInnerSuffix = oRecodeMap.RecodeLoopSuffix(Name, strInnerSuffix);
					}
					oCurItem.Name = Name + "_" + lNameItem + strInnerSuffix;
					oCurItem.ExportType = EExportType.Enum.NUMERIC;
					if (oJob.FixedWidths)
					{
						// A fixed width is the digit count of the list size (12 items give 2).
						// When a recode map is in use, the width is always 9.
						oCurItem.Width = oRecodeMap == null ? oList.Count.ToString().Length : 9;
					}
					// The label passed in is the item label followed by a space. GetVariableLabel
					// decides whether it is included.
					oCurItem.VariableLabel = GetVariableLabel(oJob, oList[lItem].Label + " ");
					oCurItem.DataTags.Add(strDataTag);
					List<CExportSymbol> oReturn = new CExportSymbol[] { oCurItem }.ToList();
					return oReturn;
				};

				oSymbolTable.Add(oUploadSymbol);
			}

			foreach (int lListLoop in oPList.OtherSpecifyIndexes)
			{
				//Add an other specify entry
				oUploadSymbol = new CUploadSymbol
				{
					SymbolUse = enumType,
					Name = Name + "_" + (lListLoop + 1) + "_other" + strLoopSuffix,
					UploadType = "text",
					IsGeneratable = true,
					Verifier = new COtherSpecifyVerifier(strQType + " Other Specify", oPList[lListLoop]),
					Owner = this
				};

				// The other-specify indexes are 0-based, so the names and the export numbers add 1
				// to them.
				oCallback.SendMessage("Loading upload symbol " + oUploadSymbol.Name);

				// Same argument layout as for the rank symbols. The delegate below differs only in
				// the "_other" name part, the string type and the width.
				oUploadSymbol.ToExportSymbolArgs = new object[]
				{
					oUploadSymbol.Name, oPList, lListLoop, strLoopSuffix
				};

				// Creates the text export symbol for an other-specify entry, with the same
				// recoding of the item number and the loop suffix.
				oUploadSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap,
					object[] oValues)
				{
					string strDataTag = (string)oValues[0];
					CPredefinedList oList = (CPredefinedList)oValues[1];
					int lItem = (int)oValues[2];
					string strInnerSuffix = (string)oValues[3];

					//Create an export symbol
					CExportSymbol oCurItem = new CExportSymbol();
					int lNameItem = lItem + 1;
					if (oRecodeMap != null)
					{
						lNameItem = oRecodeMap.GetRecodeValue(oList, Name, lItem).RecodeValue;
						strInnerSuffix = oRecodeMap.RecodeLoopSuffix(Name, strInnerSuffix);
					}
					oCurItem.Name = Name + "_" + lNameItem + "_other" + strInnerSuffix;
					oCurItem.ExportType = EExportType.Enum.STRING;
					if (oJob.FixedWidths)
					{
						// A fixed width uses the maximum character count of the list item.
						oCurItem.Width = oList[lItem].RespondentSpecifyMaxChars;
					}
					oCurItem.VariableLabel = GetVariableLabel(oJob, oList[lItem].Label + " ");
					oCurItem.DataTags.Add(strDataTag);
					List<CExportSymbol> oReturn = new CExportSymbol[] { oCurItem }.ToList();
					return oReturn;
				};

				oSymbolTable.Add(oUploadSymbol);
			}
		}

        /// <summary>
        /// Builds an export variable label from "Name - " followed by each source flagged in the
        /// job, in a fixed order: header 1, header 2, question text, then the extra text. For
        /// example, Q5 with HEADER1 and ADDITIONAL, header "Rate these" and extra "Price " gives
        /// "Q5 - Rate these Price ".
        /// </summary>
        private string GetVariableLabel(ICreateExportSymbols oJob, string strAdditionalText)
        {
            // Each included text is followed by one space, and the extra text already ends in one,
            // so the label usually ends with a trailing space.
            string strLabel = Name + " - ";
            if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER1))
            {
                strLabel += Header1Text.Text + " ";
            }
            if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER2))
            {
                strLabel += Header2Text.Text + " ";
            }
            if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.QUESTION))
            {
                strLabel += QuestionText.Text + " ";
            }
            if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.ADDITIONAL))
            {
                strLabel += strAdditionalText;
            }
            // HTML is stripped from the complete label, after all the parts have been joined.
            if (oJob.StripHtmlFromLabels)
            {
                strLabel = GlobalMethods.StripHtml(strLabel);
            }
            return strLabel;
        }

		#region " STUDY FILE METHODS "

		/// <summary>
		/// Loads a study file into this object.
		/// </summary>
		public override void Load(CStudyFile oStudyFile)
		{
			//Get the version
			int lVersion = oStudyFile.Stream.ReadLineInt32();

			// A reader is chosen by the version number on the first line. Only the current version
			// skips the conversion prompt.
			Action<CStudyFile> fncReadLegacyFile;
			bool bIsConverting = true;
			switch (lVersion)
			{
				case (CurrentVersion):
					fncReadLegacyFile = ReadStudyFileCurrentVersion;
					bIsConverting = false;
					break;
				case (3):
					fncReadLegacyFile = ReadStudyFileVersion3;
					break;
				case (2):
					fncReadLegacyFile = ReadStudyFileVersion2;
					break;
				case (1):
					fncReadLegacyFile = ReadStudyFileVersion1;
					break;
				// Unknown versions abort the load, and the error reports the stream's current
				// line.
				default:
					throw new Exception(
						string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}

			// Older files are read only after ShouldConvert agrees; otherwise the load is
			// cancelled with a dedicated exception.
			if (bIsConverting && !oStudyFile.ShouldConvert())
			{
				throw new StudyConversionCancelException("The study load has been canceled.");
			}

			// The reader runs only after the version check and any conversion prompt have
			// succeeded.
			fncReadLegacyFile(oStudyFile);
		}

		/// <summary>
		/// Saves this object to a study file.
		/// </summary>
		public override void Save(CStudyFile oStudyFile)
		{
			//Write out the version
			oStudyFile.Stream.WriteLine(CurrentVersion);

			//Write the question to file
			oStudyFile.Stream.WriteLine(CallJavaScript);
			// The field order here must match ReadStudyFileCurrentVersion exactly, because the
			// format has no field names. A field can only be added together with a new version
			// number and a new reader.
			oStudyFile.Stream.WriteLine(RandomizeRespOpts);
			oStudyFile.Stream.WriteLine(RankAllItems);
			oStudyFile.Stream.WriteLine(RequireResponse);
			oStudyFile.Stream.WriteLine((int)JavaScriptCallOrder);
			oStudyFile.Stream.WriteLine((int)RankType);
			oStudyFile.Stream.WriteLine(NumColumns);
			// The rank limits use text blocks, which allows multi-line expressions. Version 1
			// files stored the minimum as a single line.
			oStudyFile.Stream.WriteTextBlock(MinRankNumItems);
			oStudyFile.Stream.WriteTextBlock(MaxRankNumItems);
			FooterText.Save(oStudyFile);
			Header1Text.Save(oStudyFile);
			Header2Text.Save(oStudyFile);
			QuestionText.Save(oStudyFile);
			// Nested objects write their own parts in sequence, so their formats are part of this
			// file's format too.
			m_oSkips.Save(oStudyFile);
			oStudyFile.Stream.WriteLine(ComboDefaultText);
			oStudyFile.Stream.WriteLine(ErrorString);
			oStudyFile.Stream.WriteTextBlock(HtmlHead);
			oStudyFile.Stream.WriteTextBlock(JavaScript);
			oStudyFile.Stream.WriteLine(Name);
			oStudyFile.Stream.WriteLine(RespOptsListName);
			QuestionPS.Save(oStudyFile);
			oStudyFile.Stream.WriteLine(QuestWidth);
			RespOptFormat.Save(oStudyFile);
		}

		/// <summary>
		/// Reads this object from a study file.
		/// </summary>
		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			// Mirrors Save field for field, in the same order.
			CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
			RandomizeRespOpts = oStudyFile.Stream.ReadLineBoolean();
			RankAllItems = oStudyFile.Stream.ReadLineBoolean();
			RequireResponse = oStudyFile.Stream.ReadLineBoolean();
			JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
			RankType = (ERankingType.Enum)oStudyFile.Stream.ReadLineInt32();
			NumColumns = oStudyFile.Stream.ReadLineInt32();
			MinRankNumItems = oStudyFile.Stream.ReadTextBlock();
			MaxRankNumItems = oStudyFile.Stream.ReadTextBlock();
			FooterText.Load(oStudyFile);
			Header1Text.Load(oStudyFile);
			Header2Text.Load(oStudyFile);
			QuestionText.Load(oStudyFile);
			m_oSkips.Load(oStudyFile);
			ComboDefaultText = oStudyFile.Stream.ReadLine();
			ErrorString = oStudyFile.Stream.ReadLine();
			HtmlHead = oStudyFile.Stream.ReadTextBlock();
			JavaScript = oStudyFile.Stream.ReadTextBlock();
			Name = oStudyFile.Stream.ReadLine();
			RespOptsListName = oStudyFile.Stream.ReadLine();
			QuestionPS.Load(oStudyFile);
			QuestWidth = oStudyFile.Stream.ReadLine();
			RespOptFormat.Load(oStudyFile);
		}

		/// <summary>
		/// Reads this object from a study file version 3.
		/// </summary>
		private void ReadStudyFileVersion3(CStudyFile oStudyFile)
		{
			// The version 3 layout matches the current one except that it holds a single rank
			// count.
			CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
			RandomizeRespOpts = oStudyFile.Stream.ReadLineBoolean();
			RankAllItems = oStudyFile.Stream.ReadLineBoolean();
			RequireResponse = oStudyFile.Stream.ReadLineBoolean();
			JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
			RankType = (ERankingType.Enum)oStudyFile.Stream.ReadLineInt32();
			NumColumns = oStudyFile.Stream.ReadLineInt32();
			MinRankNumItems = oStudyFile.Stream.ReadTextBlock();
			// Version 3 has only one rank count, so the maximum is set equal to the minimum. For
			// example, a stored "3" becomes min 3 and max 3.
			MaxRankNumItems = MinRankNumItems;
			FooterText.Load(oStudyFile);
			Header1Text.Load(oStudyFile);
			Header2Text.Load(oStudyFile);
			QuestionText.Load(oStudyFile);
			m_oSkips.Load(oStudyFile);
			ComboDefaultText = oStudyFile.Stream.ReadLine();
			ErrorString = oStudyFile.Stream.ReadLine();
			HtmlHead = oStudyFile.Stream.ReadTextBlock();
			JavaScript = oStudyFile.Stream.ReadTextBlock();
			Name = oStudyFile.Stream.ReadLine();
			RespOptsListName = oStudyFile.Stream.ReadLine();
			QuestionPS.Load(oStudyFile);
			QuestWidth = oStudyFile.Stream.ReadLine();
			RespOptFormat.Load(oStudyFile);
		}

		/// <summary>
		/// Read in study file version 2.
		/// </summary>
		private void ReadStudyFileVersion2(CStudyFile oStudyFile)
		{
			// Version 2 reads the same fields as version 3 up to the print settings.
			CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
			RandomizeRespOpts = oStudyFile.Stream.ReadLineBoolean();
			RankAllItems = oStudyFile.Stream.ReadLineBoolean();
			RequireResponse = oStudyFile.Stream.ReadLineBoolean();
			JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
			RankType = (ERankingType.Enum)oStudyFile.Stream.ReadLineInt32();
			NumColumns = oStudyFile.Stream.ReadLineInt32();
			MinRankNumItems = oStudyFile.Stream.ReadTextBlock();
			// As in version 3, the single stored count becomes both the minimum and the maximum.
			MaxRankNumItems = MinRankNumItems;
			FooterText.Load(oStudyFile);
			Header1Text.Load(oStudyFile);
			Header2Text.Load(oStudyFile);
			QuestionText.Load(oStudyFile);
			m_oSkips.Load(oStudyFile);
			ComboDefaultText = oStudyFile.Stream.ReadLine();
			ErrorString = oStudyFile.Stream.ReadLine();
			HtmlHead = oStudyFile.Stream.ReadTextBlock();
			JavaScript = oStudyFile.Stream.ReadTextBlock();
			Name = oStudyFile.Stream.ReadLine();
			RespOptsListName = oStudyFile.Stream.ReadLine();
			// Version 2 ends here with no question width or response format, so those keep the
			// values the object already held.
			QuestionPS.Load(oStudyFile);
		}

		/// <summary>
		/// Read in study file version 1.
		/// </summary>
		private void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			// Version 1 has the oldest layout.
			CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
			RandomizeRespOpts = oStudyFile.Stream.ReadLineBoolean();
			RankAllItems = oStudyFile.Stream.ReadLineBoolean();
			RequireResponse = oStudyFile.Stream.ReadLineBoolean();
			JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
			RankType = (ERankingType.Enum)oStudyFile.Stream.ReadLineInt32();
			NumColumns = oStudyFile.Stream.ReadLineInt32();
			// Version 1 stored the count as a single line, not a text block.
			MinRankNumItems = oStudyFile.Stream.ReadLine();
			MaxRankNumItems = MinRankNumItems;
			FooterText.Load(oStudyFile);
			Header1Text.Load(oStudyFile);
			Header2Text.Load(oStudyFile);
			QuestionText.Load(oStudyFile);
			m_oSkips.Load(oStudyFile);
			ComboDefaultText = oStudyFile.Stream.ReadLine();
			ErrorString = oStudyFile.Stream.ReadLine();
			HtmlHead = oStudyFile.Stream.ReadTextBlock();
			JavaScript = oStudyFile.Stream.ReadTextBlock();
			Name = oStudyFile.Stream.ReadLine();
			// Version 1 has no print settings, width or response format, so those keep their
			// existing values.
			RespOptsListName = oStudyFile.Stream.ReadLine();
		}

		/// <summary>
		/// Adds problems found in this question to oResults, using "Question 'Name' - " as the
		/// prefix for each message. Texts and scripts are always checked. The list checks run only
		/// when the list exists, and the numeric bound checks need both the list and its parent
		/// list.
		/// </summary>
		public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables,
			int lQuestionIdx, int lPage, CVerifyResultCollection oResults)
		{
			//header
			string strFullQuestName = "Question '" + Name + "' - ";
			// This flag stays true only when both the list and its parent exist. The count checks
			// below depend on the parent list.
			bool bIsOk = true;

			Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, strFullQuestName + "Header 1 - ");
			Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, strFullQuestName + "Header 2 - ");
			QuestionText.StudyVerify(oStudy, oSymbolTables, oResults, strFullQuestName + "Question - ");
			FooterText.StudyVerify(oStudy, oSymbolTables, oResults, strFullQuestName + "Footer - ");

			// The error text is always checked for script, and the combo default text only for
			// combo ranking.
			ScriptMethods.VerifyScriptInText(ErrorString, oSymbolTables, oResults, strFullQuestName + "Error Text - ");
			if (RankType == ERankingType.Enum.COMBO)
			{
				ScriptMethods.VerifyScriptInText(ComboDefaultText, oSymbolTables, oResults,
					strFullQuestName + "Combo Box Default Text - ");
			}

			CPredefinedList oParentList = null;
			CListManager oListMgr = oStudy.ListManager;
			// Here the list is looked up through the verified study's own list manager, not
			// through the global one.
			IList oList = oListMgr.GetListByName(RespOptsListName);
			if (oList != null)
			{
				// CListManager.CheckEmptyQuestionList checks the list for emptiness and reports to
				// oResults under this question's name.
				CListManager.CheckEmptyQuestionList(oList, Name, oResults);
				// The first-page rule is skipped in preview mode. Outside preview, page 1 rejects
				// constructed lists and randomized predefined lists.
				if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW && lPage == 1)
				{
					if (oList.ListType == EListType.Enum.CONSTRUCTED
						|| (oList.ListType == EListType.Enum.PREDEFINED && RandomizeRespOpts))
					{
						oResults.Add(new CVerifyResult
						{
							ErrorLevel = 2,
							ErrorMessage = strFullQuestName
								+ "Questions on the first page may not use either constructed lists or randomized predefined lists."
						});
					}
				}
				// The parent list gives the item count for the checks below. If it is missing,
				// those checks are skipped and nothing is added to the results here.
				oParentList = (CPredefinedList)oListMgr.GetParentListByName(oList.Name);
				if (oParentList == null)
				{
					bIsOk = false;
				}
			}
			else
			{
				// An empty or deleted list name ends up here, for example after HandleDeleteList
				// has cleared RespOptsListName.
				bIsOk = false;
				oResults.Add(new CVerifyResult
				{
					ErrorLevel = 2,
					ErrorMessage = strFullQuestName + "A list must be specified."
				});
			}

			// The count checks run only when both lists were found.
			if (bIsOk)
			{
				// Bounds are compared with the parent count only when they are literal numbers.
				// For example, a maximum of "6" with 5 parent items is an error. Expressions are
				// verified below instead.
				if (!RankAllItems)
				{
					if (GlobalMethods.IsDouble(MaxRankNumItems, false) &&
						int.Parse(MaxRankNumItems) > oParentList.Count)
					{
						oResults.Add(new CVerifyResult
						{
							ErrorLevel = 2,
							ErrorMessage = strFullQuestName +
								"The maximum number of items ranked must be less than or equal to the number of items in the list (or parent list)."
						});
					}
					if (GlobalMethods.IsDouble(MinRankNumItems, false) &&
						int.Parse(MinRankNumItems) > oParentList.Count)
					{
						oResults.Add(new CVerifyResult
						{
							ErrorLevel = 2,
							ErrorMessage = strFullQuestName +
								"The minimum number of items ranked must be less than or equal to the number of items in the list (or parent list)."
						});
					}
				}
				// The column count is checked whether or not all items are ranked.
				if (NumColumns > oParentList.Count)
				{
					oResults.Add(new CVerifyResult
					{
						ErrorLevel = 2,
						ErrorMessage = strFullQuestName +
							"Settings - The number of columns must be less than or equal to the number of items in the list (or parent list)."
					});
				}

			}

			// Partial ranking requires both bounds to be valid numeric expressions, whether they
			// are literals or scripts.
			if (!RankAllItems)
			{
				ScriptMethods.VerifyNumericExpression(MinRankNumItems, oSymbolTables, oResults,
					strFullQuestName + "Minimum Number of Items to Rank - ");
				ScriptMethods.VerifyNumericExpression(MaxRankNumItems, oSymbolTables, oResults,
					strFullQuestName + "Maximum Number of Items to Rank - ");
			}

			ScriptMethods.VerifyScriptInText(HtmlHead, oSymbolTables, oResults,
				strFullQuestName + "HTML <head> Tag - ");
			if (CallJavaScript)
			{
				ScriptMethods.VerifyScriptInText(JavaScript, oSymbolTables, oResults, strFullQuestName +
					"JavaScript - ");
			}

			//Skips
			m_oSkips.SetSkipsFrom(Name);
			// SetSkipsFrom(Name) is called just before, the same step the Skips getter takes, so
			// the skips are verified after that call.
			m_oSkips.StudyVerify(oStudy, oSymbolTables, lQuestionIdx, lPage, oResults, strFullQuestName);
		}

		/// <summary>
		/// Replaces each translatable text with its imported translation. The keys are formed from
		/// the prefix and the question name; for example, prefix "S_" and Q5 give "S_Q5_Header1".
		/// The names must match SaveToLangFile.
		/// </summary>
		public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds,
			IReportProgress oCallback, string strPrefix, string strHrPrefix)
		{
			// The parameters are extended locally. The caller's strings are not changed.
			strPrefix = strPrefix + Name + "_";
			strHrPrefix = strHrPrefix + "Question '" + Name + "' - ";
			//Info
			Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header1", Header1Text.Text,
				strHrPrefix + "Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
			Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header2", Header2Text.Text,
				strHrPrefix + "Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
			QuestionText.Text = GlobalMethods.ImportLanguage(strPrefix + "Question", QuestionText.Text,
				strHrPrefix + "Question - ", oLangFile, dictUnusedTransIds, oCallback);
			FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "Footer", FooterText.Text,
				strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds, oCallback);
			ErrorString = GlobalMethods.ImportLanguage(strPrefix + "Error", ErrorString,
				strHrPrefix + "Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
			ComboDefaultText = GlobalMethods.ImportLanguage(strPrefix + "ComboDefaultText", ComboDefaultText,
				strHrPrefix + "Combo Box Default Text - ", oLangFile, dictUnusedTransIds, oCallback);
			HtmlHead = GlobalMethods.ImportLanguage(strPrefix + "HtmlHead", HtmlHead,
				strHrPrefix + "HTML <head> Tag - ", oLangFile, dictUnusedTransIds, oCallback);
			// JavaScript is translated only when it is enabled, just as SaveToLangFile exports it
			// only then.
			if (CallJavaScript)
			{
				JavaScript = GlobalMethods.ImportLanguage(strPrefix + "JavaScript", JavaScript,
					strHrPrefix + "JavaScript - ", oLangFile, dictUnusedTransIds, oCallback);
			}
		}

		/// <summary>
		/// Writes one translation unit per translatable text, using the same keys that
		/// LoadFromLangFile reads. Empty texts are written too.
		/// </summary>
		public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
		{
			strPrefix = strPrefix + Name + "_";
			oCallback.SendMessage("Exporting " + Name + " " +
				EQuestionType.EnumToString(EQuestionType.Enum.RANKING) + " text");

			oLangFile.AddTransUnit(strPrefix + "Header1", Header1Text.Text);
			oLangFile.AddTransUnit(strPrefix + "Header2", Header2Text.Text);
			oLangFile.AddTransUnit(strPrefix + "Question", QuestionText.Text);
			oLangFile.AddTransUnit(strPrefix + "Footer", FooterText.Text);
			oLangFile.AddTransUnit(strPrefix + "Error", ErrorString);
			oLangFile.AddTransUnit(strPrefix + "ComboDefaultText", ComboDefaultText);
			oLangFile.AddTransUnit(strPrefix + "HtmlHead", HtmlHead);
			// JavaScript is exported only when enabled, so a question whose script is disabled has
			// no JavaScript unit.
			if (CallJavaScript)
			{
				oLangFile.AddTransUnit(strPrefix + "JavaScript", JavaScript);
			}
		}

		#endregion

		#region " Clone "

		/// <summary>
		/// Makes a copy whose formatted texts, skips, print settings and response format are each
		/// cloned through their own Clone methods. The skips are assigned through the Skips setter.
		/// </summary>
		public override CRankingQuestion Clone()
		{
			return new CRankingQuestion()
			{
				CallJavaScript = CallJavaScript,
				ComboDefaultText = ComboDefaultText,
				ErrorString = ErrorString,
				FooterText = FooterText.Clone(),
				Header1Text = Header1Text.Clone(),
				Header2Text = Header2Text.Clone(),
				HtmlHead = HtmlHead,
				JavaScript = JavaScript,
				JavaScriptCallOrder = JavaScriptCallOrder,
				Name = Name,
				NumColumns = NumColumns,
				MinRankNumItems = MinRankNumItems,
				MaxRankNumItems = MaxRankNumItems,
				QuestionText = QuestionText.Clone(),
				RandomizeRespOpts = RandomizeRespOpts,
				RankAllItems = RankAllItems,
				RankType = RankType,
				RequireResponse = RequireResponse,
				RespOptsListName = RespOptsListName,
				Skips = m_oSkips.Clone(),
				QuestionPS = QuestionPS.Clone(),
				QuestWidth = QuestWidth,
				RespOptFormat = RespOptFormat.Clone()
			};
		}

		/// <summary>
		/// Changes this question for a preview or test run. It clears the error text, turns off
		/// custom JavaScript and removes all skips. If the preview study does not yet have the
		/// response list, a clone is copied in from the original study.
		/// </summary>
		public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
		{
			ErrorString = "";

			//Copy the respopts list
			if (oPreviewStudy.ListManager.GetListByName(RespOptsListName) == null)
			{
				// Only the list with the stored name is copied; the check above prevents a second
				// copy when several questions share the list.
				IList oOrigList = oOrigStudy.ListManager.GetListByName(RespOptsListName);
				if (oOrigList != null)
				{
					oPreviewStudy.ListManager.Add(oOrigList.Clone());
				}
			}
			CallJavaScript = false;
			// The removal goes through the Skips getter, so SetSkipsFrom(Name) runs before
			// RemoveAll.
			Skips.RemoveAll();
		}

		/// <summary>
		/// Test studies are prepared exactly like preview studies.
		/// </summary>
		public void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
		{
			PreparePreviewStudy(oOrigStudy, oTestStudy);
		}

		#endregion

		#region Serializable Overrides

		/// <summary>
		/// Writes every persisted field under a fixed key, including QstOffset. The serialization
		/// constructor reads the same keys, so the two must change together.
		/// </summary>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("CallJavaScript", CallJavaScript);
			info.AddValue("RandomizeRespOpts", RandomizeRespOpts);
			info.AddValue("RankAllItems", RankAllItems);
			info.AddValue("RequireResponse", RequireResponse);
			info.AddValue("JavaScriptCallOrder", JavaScriptCallOrder);
			info.AddValue("RankType", RankType);
			info.AddValue("NumColumns", NumColumns);
			info.AddValue("MinRankNumItems", MinRankNumItems);
			info.AddValue("MaxRankNumItems", MaxRankNumItems);
			info.AddValue("QstOffset", QstOffset);
			info.AddValue("FooterText", FooterText);
			info.AddValue("Header1Text", Header1Text);
			info.AddValue("Header2Text", Header2Text);
			info.AddValue("QuestionText", QuestionText);
			info.AddValue("m_oSkips", m_oSkips);
			info.AddValue("QuestionPS", QuestionPS);
			info.AddValue("RespOptFormat", RespOptFormat);
			info.AddValue("ComboDefaultText", ComboDefaultText);
			info.AddValue("ErrorString", ErrorString);
			info.AddValue("HtmlHead", HtmlHead);
			info.AddValue("JavaScript", JavaScript);
			info.AddValue("Name", Name);
			info.AddValue("QuestWidth", QuestWidth);
			info.AddValue("RespOptsListName", RespOptsListName);
		}

		#endregion

		#region " MESSAGE HANDLERS "

		/// <summary>
		/// Adds a conversion note whenever JavaScript text is present, even if calling it is turned
		/// off.
		/// </summary>
		private void HandleConvertCustomJavaScriptVerify(CStudyFile oStudyFile)
		{
			// The note is formatted with this question's name.
			if (JavaScript != "")
			{
				oStudyFile.AddConversionNote(string.Format(StudyConversionStrings.STR_WARN_JAVASCRIPT_VERIFY,
					this.Name));
			}
		}

		/// <summary>
		/// Returns true when the given name matches this question's list, or that list's parent,
		/// ignoring case. For example, a question on a list whose parent is "Fruits" counts as
		/// using "Fruits". An empty list name never matches.
		/// </summary>
		private bool IsListUsed(string strListName)
		{
			CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(
				CListManager.MessageListenerName);
			bool bIsUsed = false;
			//For each list
			if (RespOptsListName != "")
			{
				// A direct match is tested first, so the parent lookup runs only when the names
				// differ.
				if (String.Compare(RespOptsListName, strListName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					bIsUsed = true;
				}
				else
				{
					//See if it's a parent
					CPredefinedList oParentList = oListMgr.GetParentListByName(RespOptsListName);
					// The parent is looked up through the global list manager, so the parent match
					// depends on the lists currently held there.
					if (oParentList != null && String.Compare(oParentList.Name, strListName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						bIsUsed = true;
					}
				}
			}

			return bIsUsed;
		}

		/// <summary>
		/// Handles an individual list becoming deleted.
		/// </summary>
		/// <param name="strListName">The list that's being deleted.</param>
		private void HandleDeleteList(string strListName)
		{
			// The list name is cleared only for an exact, case-insensitive match. Deleting a
			// parent list leaves the name unchanged.
			if (String.Compare(strListName, RespOptsListName, StringComparison.OrdinalIgnoreCase) == 0)
			{
				RespOptsListName = "";
			}
		}

		/// <summary>
		/// Handles a list being renamed.
		/// </summary>
		/// <param name="strOldName">The old name of the list.</param>
		/// <param name="strNewName">The new name of the list.</param>
		private void HandleRenameList(string strOldName, string strNewName)
		{
			// Only a rename of the list itself, not of its parent, changes the stored name.
			if (String.Compare(strOldName, RespOptsListName, StringComparison.OrdinalIgnoreCase) == 0)
			{
				RespOptsListName = strNewName;
			}
		}

		#endregion

		#region " constructors "

		/// <summary>
		/// Defaults: all items ranked, response required, numeric type, one column, limits "1" to
		/// "5", and JavaScript off with the AFTER call order. All strings start empty and all
		/// nested objects are created, because the rest of the class dereferences them without null
		/// checks.
		/// </summary>
		public CRankingQuestion()
		{
			CallJavaScript = false;
			RandomizeRespOpts = false;
			// The limits below are used only if RankAllItems is later cleared.
			RankAllItems = true;
			RequireResponse = true;
			JavaScriptCallOrder = EJavaScriptCallOrder.Enum.AFTER;
			RankType = ERankingType.Enum.NUMERIC;
			NumColumns = 1;
			MinRankNumItems = "1";
			MaxRankNumItems = "5";
			QstOffset = 0;
			FooterText = new CFormattedText();
			Header1Text = new CFormattedText();
			Header2Text = new CFormattedText();
			QuestionText = new CFormattedText();
			// The skip array must exist before the Skips getter runs, because the getter calls
			// SetSkipsFrom on it.
			m_oSkips = new CSkipArray();
			QuestionPS = new CPrintSettings();
			RespOptFormat = new CFormattedText();
			ComboDefaultText = "";
			ErrorString = "";
			HtmlHead = "";
			JavaScript = "";
			Name = "";
			QuestWidth = "";
			RespOptsListName = "";
		}

		#endregion

		/// <summary>
		/// Rebuilds the question from the keys written by GetObjectData. A missing key throws, so
		/// the key names must stay in step with that method.
		/// </summary>
		public CRankingQuestion(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
		{
			CallJavaScript = info.GetBoolean("CallJavaScript");
			RandomizeRespOpts = info.GetBoolean("RandomizeRespOpts");
			RankAllItems = info.GetBoolean("RankAllItems");
			RequireResponse = info.GetBoolean("RequireResponse");
			JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)info.GetValue("JavaScriptCallOrder",
				typeof(EJavaScriptCallOrder.Enum));
			RankType = (ERankingType.Enum)info.GetValue("RankType", typeof(ERankingType.Enum));
			NumColumns = info.GetInt32("NumColumns");
			MinRankNumItems = info.GetString("MinRankNumItems");
			MaxRankNumItems = info.GetString("MaxRankNumItems");
			QstOffset = info.GetInt32("QstOffset");
			FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
			Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
			Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
			QuestionText = (CFormattedText)info.GetValue("QuestionText", typeof(CFormattedText));
			m_oSkips = (CSkipArray)info.GetValue("m_oSkips", typeof(CSkipArray));
			QuestionPS = (CPrintSettings)info.GetValue("QuestionPS", typeof(CPrintSettings));
			RespOptFormat = (CFormattedText)info.GetValue("RespOptFormat", typeof(CFormattedText));
			ComboDefaultText = info.GetString("ComboDefaultText");
			ErrorString = info.GetString("ErrorString");
			HtmlHead = info.GetString("HtmlHead");
			JavaScript = info.GetString("JavaScript");
			Name = info.GetString("Name");
			QuestWidth = info.GetString("QuestWidth");
			RespOptsListName = info.GetString("RespOptsListName");
		}

		#endregion

		#region " IExportData Members "

		/// <summary>
		/// Category reported for this question's data.
		/// </summary>
		public EDataCategory.Enum Category
		{
			get { return EDataCategory.Enum.RANKING; }
		}

		/// <summary>
		/// Returns the proper value label for an export symbol given its name.
		/// </summary>
		/// <param name="strExportName">The export symbol name.</param>
		/// <returns>The value labels.</returns>
		/// <summary>
		/// Creates the export symbol of one of this owner's upload symbols, the same one its
		/// ToExportSymbol delegate creates.
		/// </summary>
		public CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap)
		{
			// Builds this question's upload symbols from scratch on every call, for export use
			// with an empty loop suffix and a throwaway progress reporter.
			var oSymbols = new List<CUploadSymbol>();
			LoadUploadSymbols(oSymbols, new CoReportProgress(), ESymbolUse.Enum.EXPORT);
			// The symbol is matched by name, ignoring case.
			CUploadSymbol oSymbol = oSymbols.Find(s => string.Equals(s.Name, strSymbolName, StringComparison.OrdinalIgnoreCase));
			// The symbol's stored arguments are passed to its delegate, which produces one symbol,
			// and that symbol is returned.
			return oSymbol.ToExportSymbol(oExportType, oRecodeMap, oSymbol.ToExportSymbolArgs)[0];
		}

		/// <summary>
		/// Returns null for every export name.
		/// </summary>
		public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
		{
			return null;
		}

		#endregion
	}
}
