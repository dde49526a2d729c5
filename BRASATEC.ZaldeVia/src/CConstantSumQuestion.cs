/*
 * Models a constant-sum survey question whose response options come from a named list, and carries
 * its settings through several storage and output paths. Settings are written and read as a
 * line-based study file (three readable versions, the current one written), as an XML clipboard
 * element, through .NET binary serialization, and as a language file holding the translatable
 * texts. The list named by RespOptsListName is found through a CListManager taken from the global
 * event manager. That list's parent list sets the item count behind the per-item variable names,
 * symbol-table entries, upload symbols and verification. GetQstObject and
 * GetQstObjectForPageListSection turn the settings into output objects, passing script-bearing
 * strings through ScriptMethods against the caller's symbol tables. List events reach
 * DoesMessageInvalidate and HandleActionMessage, which keep the list name in step with renames and
 * deletions.
 */
namespace BRASATEC.ZaldeVia
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;


	/// <summary>
	/// Serializable both by the attribute and through ISerializable. The constructor taking
	/// SerializationInfo and GetObjectData must therefore agree on every key name and type; a key
	/// written by one and not read by the other breaks round-tripping.
	/// </summary>
	[Serializable]
	public class CConstantSumQuestion : DataClipboardModel<CConstantSumQuestion>, IListQuestion, IPrintStudy, IQuestion, IClipboardXml, ITranslatable, IDataOwner, System.Runtime.Serialization.ISerializable
	{
		public bool AllowDecimalValues { get; set; }
		public bool CallJavaScript { get; set; }
		/// <summary>
		/// Both tolerances are strings that may hold script. PrintToFile shows ErrorOver as allowed
		/// above and ErrorUnder as allowed below, and GetQstObject sends them as max and min.
		/// </summary>
		public string ErrorOver { get; set; }
		public string ErrorString { get; set; }
		public string ErrorUnder { get; set; }
		public CFormattedText FooterText { get; set; }
		public CFormattedText Header1Text { get; set; }
		public CFormattedText Header2Text { get; set; }
		public string HtmlHead { get; set; }
		public bool IncludeTotal { get; set; }
		public string InputBoxWidth { get; set; }
		public string JavaScript { get; set; }
		public EJavaScriptCallOrder.Enum JavaScriptCallOrder { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// StudyVerify reports an error when this exceeds the parent list's item count.
		/// </summary>
		public int NumColumns { get; set; }
		/// <summary>
		/// Emitted as the offset entry of the page-list object and kept by binary serialization.
		/// </summary>
		public int QstOffset { get; set; }
		public CFormattedText QuestionText { get; set; }
		public CPrintSettings QuestionPS { get; set; }
		public string QuestWidth { get; set; }
		public bool RandomizeRespOpts { get; set; }
		public bool RequireResponse { get; set; }
		public bool RequireSubResponse { get; set; }
		public CFormattedText RespOptFormat { get; set; }
		/// <summary>
		/// Name of the list that supplies the response options. It is cleared when that list is
		/// deleted, and its parent list decides how many per-item variables exist.
		/// </summary>
		public string RespOptsListName { get; set; }
		/// <summary>
		/// Backing store for Skips. Code inside the class uses the field directly, which bypasses
		/// the SetSkipsFrom call made by the property getter.
		/// </summary>
		private CSkipArray m_oSkips;
		public CSkipArray Skips
		{
			get
			{
				// Every read stamps the current Name onto the skips before returning them, so
				// skips read after a rename carry the new name.
				m_oSkips.SetSkipsFrom(Name);
				return m_oSkips;
			}
			set { m_oSkips = value; }
		}
		/// <summary>
		/// Target sum as text. It may be a plain number or script; when it is numeric, it also
		/// drives the default input box width in GetQstObject.
		/// </summary>
		public string Total { get; set; }
		public string TotalLabel { get; set; }

		/// <summary>
		/// Written as the first line by Save. Load maps 3 to ReadStudyFileCurrentVersion, so
		/// raising this value needs a matching reader case.
		/// </summary>
		const int CurrentVersion = 3;
		/// <summary>
		/// Counts the parent list's items plus its other-specify entries. For example, a parent of
		/// 4 items with one other-specify entry gives 5. The result is 0 when RespOptsListName has
		/// no parent list.
		/// </summary>
		public int CiWSize
		{
			get
			{
				var oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
				var pl = oListMgr.GetParentListByName(RespOptsListName);
				int size = 0;
				if (null != pl)
				{
					size = pl.Count;
					size += pl.OtherSpecifyIndexes.Count();
				}
				return size;
			}
		}
		#region constructors and such
		/// <summary>
		/// Defaults give a required question whose values must sum to 100, with zero allowed above
		/// and below, one column and a total labelled Total. Every text and reference member starts
		/// non-null, so later methods call into them without checks.
		/// </summary>
		public CConstantSumQuestion()
		{
			AllowDecimalValues = false;
			CallJavaScript = false;
			IncludeTotal = true;
			RandomizeRespOpts = false;
			RequireResponse = true;
			RequireSubResponse = false;

			JavaScriptCallOrder = EJavaScriptCallOrder.Enum.AFTER;
			NumColumns = 1;
			QstOffset = 0;

			FooterText = new CFormattedText();
			Header1Text = new CFormattedText();
			Header2Text = new CFormattedText();
			QuestionText = new CFormattedText();
			m_oSkips = new CSkipArray();
			QuestionPS = new CPrintSettings();
			RespOptFormat = new CFormattedText();

			ErrorOver = "0";
			ErrorString = "";
			ErrorUnder = "0";
			HtmlHead = "";
			InputBoxWidth = "";
			JavaScript = "";
			Name = "";
			QuestWidth = "";
			RespOptsListName = "";
			Total = "100";
			TotalLabel = "Total";
		}

		/// <summary>
		/// Reads exactly the keys GetObjectData writes. SerializationInfo throws when a requested
		/// key is absent, so a key renamed on one side breaks loading.
		/// </summary>
		public CConstantSumQuestion(System.Runtime.Serialization.SerializationInfo info,
									System.Runtime.Serialization.StreamingContext context)
		{
			AllowDecimalValues = info.GetBoolean("AllowDecimalValues");
			CallJavaScript = info.GetBoolean("CallJavaScript");
			IncludeTotal = info.GetBoolean("IncludeTotal");
			RandomizeRespOpts = info.GetBoolean("RandomizeRespOpts");
			RequireResponse = info.GetBoolean("RequireResponse");
			RequireSubResponse = info.GetBoolean("RequireSubResponse");

			JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)info.GetValue("JavaScriptCallOrder",
																		typeof(EJavaScriptCallOrder.Enum));
			NumColumns = info.GetInt32("NumColumns");
			QstOffset = info.GetInt32("QstOffset");

			FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
			Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
			Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
			QuestionText = (CFormattedText)info.GetValue("QuestionText", typeof(CFormattedText));
			m_oSkips = (CSkipArray)info.GetValue("m_oSkips", typeof(CSkipArray));
			QuestionPS = (CPrintSettings)info.GetValue("QuestionPS", typeof(CPrintSettings));
			RespOptFormat = (CFormattedText)info.GetValue("RespOptFormat", typeof(CFormattedText));

			ErrorOver = info.GetString("ErrorOver");
			ErrorString = info.GetString("ErrorString");
			ErrorUnder = info.GetString("ErrorUnder");
			HtmlHead = info.GetString("HtmlHead");
			InputBoxWidth = info.GetString("InputBoxWidth");
			JavaScript = info.GetString("JavaScript");
			Name = info.GetString("Name");
			QuestWidth = info.GetString("QuestWidth");
			RespOptsListName = info.GetString("RespOptsListName");
			Total = info.GetString("Total");
			TotalLabel = info.GetString("TotalLabel");
		}

		#endregion
		#region IClipboard Members

		public EQuestionType.Enum QuestionType
		{
			get { return EQuestionType.Enum.CONSTANT_SUM; }
		}

		public bool IsClipboardable
		{
			get { return true; }
		}

		/// <summary>
		/// Clipboard format version. SetElement ignores any element whose version attribute differs
		/// from this value.
		/// </summary>
		const string ClipboardXmlCurrentVersion = "1";
		public const string ClipboardXmlElementName = "constantSumQuestion";
		public override string ElementName
		{
			get { return ClipboardXmlElementName; }
		}

		/// <summary>
		/// SetElement looks children up by name, so their order here carries no meaning. Each
		/// formatted text is wrapped in a named element so that SetElement can step into its inner
		/// formattedText element. Booleans, the enum and NumColumns are written in string form,
		/// which the casts and Enum.Parse in SetElement read back.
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
								new XElement("randomizeResponseOptions", RandomizeRespOpts),
								new XElement("responseOptionsFormat", RespOptFormat.GetElement()),
								new XElement("requireResponse", RequireResponse),
								new XElement("requireSubResponse", RequireSubResponse),
								new XElement("allowDecimalValues", AllowDecimalValues),
								new XElement("includeTotal", IncludeTotal),
								new XElement("errorOver", ErrorOver),
								new XElement("errorUnder", ErrorUnder),
								new XElement("numColumns", NumColumns),
								new XElement("inputBoxWidth", InputBoxWidth),
								new XElement("responseOptionsListName", RespOptsListName),
								new XElement("total", Total),
								new XElement("totalLabel", TotalLabel));
		}

		/// <summary>
		/// An element with another name or version is silently ignored, and the object keeps its
		/// current values. A missing version attribute or a missing child element throws instead of
		/// being skipped.
		/// </summary>
		public override void SetElement(XElement xml)
		{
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
				// Parses the enum member name that GetElement wrote; an unknown name throws.
				JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)Enum.Parse(typeof(EJavaScriptCallOrder.Enum),
																			xml.Element("javaScriptCallOrder").Value);
				JavaScript = XElementHelper.Text(xml.Element("javaScript"));
				ErrorString = XElementHelper.Text(xml.Element("errorString"));
				QuestWidth = XElementHelper.Text(xml.Element("questionWidth"));
				RandomizeRespOpts = (bool)xml.Element("randomizeResponseOptions");
				RespOptFormat.SetElement(xml.Element("responseOptionsFormat").Element("formattedText"));
				RequireResponse = (bool)xml.Element("requireResponse");
				RequireSubResponse = (bool)xml.Element("requireSubResponse");
				AllowDecimalValues = (bool)xml.Element("allowDecimalValues");
				IncludeTotal = (bool)xml.Element("includeTotal");
				ErrorOver = XElementHelper.Text(xml.Element("errorOver"));
				ErrorUnder = XElementHelper.Text(xml.Element("errorUnder"));
				NumColumns = (int)xml.Element("numColumns");
				InputBoxWidth = XElementHelper.Text(xml.Element("inputBoxWidth"));
				RespOptsListName = XElementHelper.Text(xml.Element("responseOptionsListName"));
				Total = XElementHelper.Text(xml.Element("total"));
				TotalLabel = XElementHelper.Text(xml.Element("totalLabel"));
			}
		}
		#endregion
		#region IListQuestion Members

		/// <summary>
		/// Returns the response-option list name whatever symbol is passed in.
		/// </summary>
		public string GetListName(string strSymbol)
		{
			return RespOptsListName;
		}

		#endregion
		#region IPrintStudy Members

		/// <summary>
		/// Adds exactly one node for this question; SetTreeViewNodes later consumes nodes from a
		/// list in the same order.
		/// </summary>
		public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			CCheckTreeViewNode oNode = QuestionPS.GetCheckTreeViewNode();
			oNode.Name = Name;
			colTreeViewNodes.Add(oNode);
		}

		/// <summary>
		/// Prints nothing when the question is unchecked in its print settings, unless bForce is
		/// set. Which sections appear depends on which keys are present in dictSettings; only their
		/// presence is tested, never their values.
		/// </summary>
		public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
		{
			if (!QuestionPS.Checked && !bForce) return;

			oFile.Header3("Question Name: " + Name);
			oFile.Label2("Type");
			oFile.WriteLine(EQuestionType.EnumToString(EQuestionType.Enum.CONSTANT_SUM));

			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS))
			{
				oFile.Label2("Required");
				oFile.WriteLine(RequireResponse ? "YES" : "NO");
				oFile.Label2("Require Response to All");
				oFile.WriteLine(RequireSubResponse ? "YES" : "NO");
				// Total, ErrorUnder and ErrorOver may contain script, so they are written through
				// BRASATECScript rather than WriteLine, and a separate WriteLine then ends the
				// row.
				if (Total != "")
				{
					oFile.Label2("Total");
					oFile.BRASATECScript(Total);
					oFile.WriteLine();
				}
				if (ErrorUnder != "")
				{
					oFile.Label2("Allowed Below");
					oFile.BRASATECScript(ErrorUnder);
					oFile.WriteLine();
				}
				if (ErrorOver != "")
				{
					oFile.Label2("Allowed Above");
					oFile.BRASATECScript(ErrorOver);
					oFile.WriteLine();
				}
			}

			if (TotalLabel != "")
			{
				oFile.Label2("Total Label");
				oFile.WriteLine(TotalLabel);
			}
			oFile.ShortSeparator();

			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC))
			{
				// Pre-skips print here, before the texts; post-skips are printed after the footer.
				m_oSkips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.PRE_SKIP, true);
			}

			bool bIncludeLabels =
				dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS);
			// Each text block prints only when non-empty. With header labels enabled a label comes
			// before it; otherwise a blank line separates it from the previous output.
			if (Header1Text.Text != "")
			{
				if (bIncludeLabels)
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
				if (bIncludeLabels)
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
				if (bIncludeLabels)
				{
					oFile.Label1("Question");
				}
				else
				{
					oFile.WriteLine("");
				}
				oFile.WriteLine(QuestionText.Text);
			}

			oFile.Label1("Response Options");

			// An unknown list name prints Undefined as error text. Otherwise the list prints
			// itself through its IPrintStudy implementation, with bForce passed as true.
			var oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
			var oList = oListMgr.GetListByName(RespOptsListName);
			if (oList == null)
			{
				oFile.ErrorText("Undefined");
				oFile.WriteLine("");
			}
			else
			{
				var oPrintList = (IPrintStudy)oList;
				if (RandomizeRespOpts)
				{
					// The randomized and question-view keys exist only for the nested list print
					// and are removed right after it, so the caller's dictSettings comes back
					// unchanged. Hashtable.Add throws on a duplicate key, so neither key may
					// already be present on entry.
					dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_RANDOMIZED, null);
				}
				dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW, null);
				oPrintList.PrintToFile(oFile, dictSettings, true);
				dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW);
				if (RandomizeRespOpts)
				{
					dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_RANDOMIZED);
				}
			}

			if (FooterText.Text != "")
			{
				if (bIncludeLabels)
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

			// Error text, head tag and JavaScript each print only when their settings key is
			// present and the text is non-empty. JavaScript also needs CallJavaScript.
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT)
				&& ErrorString != "")
			{
				oFile.Label1("Error Text");
				oFile.WriteLine(ErrorString);
			}
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEAD_TAG)
				&& HtmlHead != "")
			{
				oFile.Label1("HTML <head> Tag");
				oFile.WriteLine(HtmlHead);
			}
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_JAVASCRIPT_VERIFICATION)
				&& CallJavaScript
				&& JavaScript != "")
			{
				oFile.Label1("JavaScript Verification");
				oFile.Label2("Call Order");
				// A call order other than BEFORE or AFTER prints nothing after the Call Order
				// label. A blank line and the script follow in every case.
				switch (JavaScriptCallOrder)
				{
					case EJavaScriptCallOrder.Enum.BEFORE:
						{
							oFile.WriteLine("Before other verification");
							break;
						}

					case EJavaScriptCallOrder.Enum.AFTER:
						{
							oFile.WriteLine("After other verification");
							break;
						}
				}
				oFile.WriteLine("");
				oFile.WriteLine(JavaScript);
			}
		}

		/// <summary>
		/// Takes the first node from the shared list and removes it, so the next object in the same
		/// pass reads its own node; the list must be non-empty. Returns true only when the print
		/// settings changed.
		/// </summary>
		public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			bool bChanged = false;

			var oNode = (CCheckTreeViewNode)colTreeViewNodes[0];
			colTreeViewNodes.RemoveAt(0);
			if (QuestionPS.SetCheckTreeViewNode(oNode))
			{
				bChanged = true;
			}
			return bChanged;
		}

		#endregion
		#region CVariableNames Members

		/// <summary>
		/// Adds nothing when RespOptsListName has no parent list. Otherwise it adds Name, then for
		/// each parent item Name_n with n counting from 1, plus Name_n_other for respondent-specify
		/// items. For example, Name Q5 over three items, the second being respondent-specify, gives
		/// Q5, Q5_1, Q5_2, Q5_2_other, Q5_3.
		/// </summary>
		public void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
		{
			System.Text.StringBuilder oStr = new System.Text.StringBuilder();
			CPredefinedList oParent = oListMgr.GetParentListByName(RespOptsListName);

			if (oParent != null)
			{
				lstNames.Add(Name);

				int iCount = oParent.Count;
				for (int ii = 0; ii <= iCount - 1; ii++)
				{
					// Resetting Length reuses the builder. "_other" is appended to the already
					// built Name_n, so both names share that prefix.
					oStr.Length = 0;
					oStr.Append(Name);
					oStr.Append("_");
					oStr.Append((ii + 1).ToString());
					lstNames.Add(oStr.ToString());
					if (oParent[ii].RespondentSpecify)
					{
						oStr.Append("_other");
						lstNames.Add(oStr.ToString());
					}
				}
			}
		}

		#endregion
		#region CVariableSymbol Members

		/// <summary>
		/// Name is registered as multi-numeric even when no parent list is found. Per-item names
		/// follow the same Name_n and Name_n_other pattern as AddVariableSymbolNames, and each is
		/// registered under two types.
		/// </summary>
		public void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
		{
			oTableBuilder.AddVarDef(Name, EIlType.Enum.MULTI_NUMERIC);

			var oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
			var oParent = oListMgr.GetParentListByName(RespOptsListName);
			if (oParent != null)
			{
				for (int ii = 0; ii < oParent.Count; ii++)
				{
					string strName = Name + "_" + (ii + 1).ToString();

					oTableBuilder.AddVarDef(strName, EIlType.Enum.NUMBER_TYPE);
					oTableBuilder.AddVarDef(strName, EIlType.Enum.NUMERIC);

					if (oParent[ii].RespondentSpecify)
					{
						strName += "_other";

						oTableBuilder.AddVarDef(strName, EIlType.Enum.STRING_TYPE);
						oTableBuilder.AddVarDef(strName, EIlType.Enum.OPEN_END);
					}
				}
			}
		}

		#endregion
		#region ICModifyEvent Members

		/// <summary>
		/// Explicit interface member that returns the typed Clone below.
		/// </summary>
		IQuestion IQuestion.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Returns true when a list event touches the list this question uses, either directly or
		/// as its parent. For item add, delete and move messages, the first argument is compared
		/// with Name ignoring case, and a match never invalidates; the second argument names the
		/// list. DELETE_LISTS carries a list of names, and any one in use invalidates. Every other
		/// message returns false.
		/// </summary>
		public bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs)
		{
			bool bInvalidate = false;

			switch (enumMsg)
			{
				case EEventMessage.Enum.ADD_LIST_ITEMS:
					{
						bInvalidate = String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase)
									  != 0
									  && IsListUsed(Convert.ToString(varArgs[1]));
						break;
					}

				case EEventMessage.Enum.DELETE_LIST_ITEMS:
					{
						bInvalidate = String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase)
									  != 0
									  && IsListUsed(Convert.ToString(varArgs[1]));
						break;
					}

				case EEventMessage.Enum.DELETE_LISTS:
					{
						bInvalidate = ((IList<string>)varArgs[0]).Any(IsListUsed);
						break;
					}

				case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
					{
						bInvalidate = String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase)
									  != 0
									  && IsListUsed(Convert.ToString(varArgs[1]));
						break;
					}

				case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
					{
						bInvalidate = String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase)
									  != 0
									  && IsListUsed(Convert.ToString(varArgs[1]));
						break;
					}

				case EEventMessage.Enum.CHANGE_PARENT_LIST:
					{
						bInvalidate = IsListUsed(Convert.ToString(varArgs[0]));
						break;
					}
			}

			return bInvalidate;
		}

		public void GetAdditionalNames(List<string> oManagedNames, CLongArray oNameTypes)
		{
		}

		/// <summary>
		/// Returns a one-element list even when RespOptsListName is empty.
		/// </summary>
		public System.Collections.Generic.List<string> GetUsedLists()
		{
			return new List<string>() { this.RespOptsListName };
		}

		/// <summary>
		/// Deleting clears the list name and renaming replaces it, both matched ignoring case.
		/// Every message, handled here or not, is then passed on to the skips.
		/// </summary>
		public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs)
		{
			switch (enumMsg)
			{
				case EEventMessage.Enum.DELETE_LISTS:
					IList<string> oLists = (IList<string>)varArgs[0];
					for (int ii = 0; ii < oLists.Count; ii++)
					{
						HandleDeleteList(oLists[ii]);
					}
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

		#endregion
		#region IPrepareTestStudy Members

		void IQuestion.PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
		{
			PreparePreviewStudy(oOrigStudy, oPreviewStudy);
		}

		public void RenameAdditionalNames(Hashtable oNames)
		{
		}

		#endregion
		#region IQstObject Members

		public bool HasQstObject { get { return true; } }
		/// <summary>
		/// Builds the ConstantSum output object. The list name, columns, min, max and consum are
		/// always added, with the last three passed through STEP so they may hold script. Optional
		/// entries follow only when their setting is on or their text is non-empty. The option
		/// format and the four formatted texts are always added last.
		/// </summary>
		public IQstItem GetQstObject(CSymbolTables oSymbolTables)
		{
			var strSize = "";

			var qstFactory = new CQstItemFactory();

			CQstObject oQuestObj = new CQstObject { QstType = "ConstantSum" };
			oQuestObj.AddItem("list_name", qstFactory.GetNewString(RespOptsListName));
			oQuestObj.AddItem("cols", qstFactory.GetNewLong(NumColumns));
			oQuestObj.AddItem("min", qstFactory.GetNewString(ScriptMethods.STEP(ErrorUnder, oSymbolTables)));
			oQuestObj.AddItem("max", qstFactory.GetNewString(ScriptMethods.STEP(ErrorOver, oSymbolTables)));
			oQuestObj.AddItem("consum", qstFactory.GetNewString(ScriptMethods.STEP(Total, oSymbolTables)));

			// Without an explicit width, the width is derived from Total. A numeric Total without
			// decimals gives its length, so "100" gives 3. With decimals it gives the digits
			// before the point plus 3: "12.5" has the point at index 2, so iPos is 3 and the size
			// is 2+3=5, while "100", having no point, gives 3+3=6. A non-numeric (script) Total
			// gives 6 with decimals and 3 without.
			if (InputBoxWidth.Trim() == "")
			{
				if (GlobalMethods.IsDouble(Total, false))
				{
					if (AllowDecimalValues)
					{
						int iPos = Total.IndexOf('.') + 1;
						if (iPos > 0)
						{
							strSize = ((iPos - 1) + 3).ToString();
						}
						else
						{
							strSize = (Total.Length + 3).ToString();
						}
					}
					else
					{
						strSize = Total.Length.ToString();
					}
				}
				else
				{
					if (AllowDecimalValues)
					{
						strSize = 6.ToString();
					}
					else
					{
						strSize = 3.ToString();
					}
				}
			}
			else
			{
				strSize = InputBoxWidth;
			}
			// The width goes through STEP whether derived or entered, so InputBoxWidth may also
			// hold script.
			oQuestObj.AddItem("input_width", qstFactory.GetNewString(ScriptMethods.STEP(strSize, oSymbolTables)));

			if (QuestWidth != "")
			{
				oQuestObj.AddItem("quest_width", qstFactory.GetNewString(QuestWidth));
			}
			if (CallJavaScript)
			{
				CQstObject oJScript = new CQstObject { QstType = "Jscript" };
				// The call order is sent as the lower-cased string form of the enum value.
				oJScript.AddItem("call_order", qstFactory.GetNewString(EJavaScriptCallOrder.EnumToString(JavaScriptCallOrder).ToLower()));
				oJScript.AddItem("code", qstFactory.GetNewString(ScriptMethods.ESTEP(JavaScript, oSymbolTables)));
				oQuestObj.AddItem("js_custom", oJScript);
			}
			if (HtmlHead.Trim() != "")
			{
				oQuestObj.AddItem("head_tag", qstFactory.GetNewString(ScriptMethods.ESTEP(HtmlHead, oSymbolTables)));
			}
			// Randomization is emitted only for NORMAL lists; for other list types
			// RandomizeRespOpts has no effect here.
			if (RandomizeRespOpts)
			{
				var listMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
				var list = listMgr.GetListByName(RespOptsListName);
				if ((list.ListType == EListType.Enum.NORMAL))
				{
					oQuestObj.AddItem("rand_resp_opts", qstFactory.GetNewLong(1));
				}
			}
			if (RequireResponse)
			{
				oQuestObj.AddItem("required", qstFactory.GetNewLong(1));
			}
			if (RequireSubResponse)
			{
				oQuestObj.AddItem("wholereq", qstFactory.GetNewLong(1));
			}
			if (AllowDecimalValues)
			{
				oQuestObj.AddItem("decimal", qstFactory.GetNewLong(1));
			}
			if (ErrorString.Trim() != "")
			{
				oQuestObj.AddItem("errtxt", qstFactory.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));
			}
			if (IncludeTotal)
			{
				oQuestObj.AddItem("totals_label", qstFactory.GetNewString(ScriptMethods.ESTEP(TotalLabel, oSymbolTables)));
			}
			oQuestObj.AddItem("options_format", RespOptFormat.GetQstObjectPostFormat(oSymbolTables));
			oQuestObj.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
			oQuestObj.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
			oQuestObj.AddItem("body", QuestionText.GetQstObjectTextFormat(oSymbolTables));
			oQuestObj.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));

			return oQuestObj;
		}

		/// <summary>
		/// Builds this question's page-list entry. Its object name embeds Name in a quoted lookup
		/// expression, and the pre-skip and post-skip objects are added only when skips of that
		/// type exist.
		/// </summary>
		public IQstItem GetQstObjectForPageListSection(CSymbolTables oSymbolTables)
		{
			var factory = new CQstItemFactory();

			CQstNamedObject oObj = new CQstNamedObject
			{
				Name = "$authlib::GlobalQuestNameLookup{\"" + Name + "\"}",
				QstType = "Quest"
			};

			oObj.AddItem("name", factory.GetNewString(Name));
			oObj.AddItem("type", factory.GetNewLong(EQuestionType.EnumToQstNum(EQuestionType.Enum.CONSTANT_SUM)));
			oObj.AddItem("offset", factory.GetNewOffset(QstOffset));

			CSkipArray oSkipArray = m_oSkips.GetSkips(ESkipType.Enum.PRE_SKIP);
			if (oSkipArray.Count > 0)
			{
				oObj.AddItem("pre_skip", oSkipArray.GetQstObject(oSymbolTables));
			}

			oSkipArray = m_oSkips.GetSkips(ESkipType.Enum.POST_SKIP);
			if (oSkipArray.Count > 0)
			{
				oObj.AddItem("post_skip", oSkipArray.GetQstObject(oSymbolTables));
			}

			return oObj;
		}
		#endregion

		#region CVariableNames Members
		/// <summary>
		/// Creates no symbols when RespOptsListName has no parent list. strLoopSuffix is appended
		/// to every symbol name created.
		/// </summary>
		public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "")
		{
			var listMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
			var oPList = listMgr.GetParentListByName(RespOptsListName);
			if (oPList != null)
			{
				this.CreateUploadSymbols(strLoopSuffix, enumType, oPList, oSymbolTable, oCallback);
			}
		}

		/// <summary>
		/// Creates one numeric upload symbol per parent item, plus a text symbol for each
		/// respondent-specify item. Each symbol defers building its export symbol to a lambda,
		/// which reads the item index, the list and the suffix from ToExportSymbolArgs.
		/// </summary>
		private void CreateUploadSymbols(string strLoopSuffix, ESymbolUse.Enum enumType, CPredefinedList oPList, IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback)
		{
			var description = EQuestionType.EnumToString(this.QuestionType);
			// RequireSubResponse is tested first, so when both flags are set only "Each Item
			// Required" is added to the description.
			if (this.RequireSubResponse)
			{
				description += "\r\nEach Item Required";
			}
			else if (this.RequireResponse)
			{
				description += "\r\nRequired";
			}

			// Shared by every item without other-specify. Items that have it get a clone, so
			// appending "Other Specify" leaves the shared verifier unchanged.
			var cverify = new CConstSumVerifier
			{
				FieldType = description,
				Decimal = this.AllowDecimalValues,
				Total = this.Total
			};

			for (int ii = 0; ii < oPList.Count; ii++)
			{
				CConstSumVerifier otherVerifier = null;
				if (oPList[ii].RespondentSpecify)
				{
					otherVerifier = (CConstSumVerifier)cverify.Clone();
					otherVerifier.FieldType += "\r\nOther Specify";
				}

				// Numeric value symbol named Name_n plus the suffix, e.g. Q5_1 for the first item
				// with no loop suffix. Its upload type is double or int according to
				// AllowDecimalValues.
				var symbol1 = new CUploadSymbol // decimal
				{
					SymbolUse = enumType,
					Name = this.Name + "_" + (ii + 1) + strLoopSuffix,
					UploadType = this.AllowDecimalValues ? "double" : "int",
					Verifier = otherVerifier ?? cverify,
					IsGeneratable = true,
					Owner = this
				};

				oCallback.SendMessage("Loading upload symbol " + symbol1.Name);

				symbol1.ToExportSymbolArgs = new object[] { symbol1.Name, ii, oPList, strLoopSuffix };
				symbol1.ToExportSymbol = (oJob, oRecodeMap, oValues) =>
				{
					string symbolName = (string)oValues[0];
					int itemNum = (int)oValues[1];
					CPredefinedList predefinedList = (CPredefinedList)oValues[2];
					string resolvedLoopSuffix = (string)oValues[3];

					var es = new CExportSymbol();

					// Without a recode map the export name uses the 1-based item number. With a
					// map, both the number and the loop suffix are recoded; a recode value of 7,
					// for instance, turns Q5_1 into Q5_7.
					int iQstnNum = itemNum + 1;
					if (oRecodeMap != null)
					{
						iQstnNum = oRecodeMap.GetRecodeValue(predefinedList, this.Name, itemNum).RecodeValue;
						resolvedLoopSuffix = oRecodeMap.RecodeLoopSuffix(this.Name, resolvedLoopSuffix);
					}

					es.Name = this.Name + "_" + iQstnNum + resolvedLoopSuffix;

					es.ExportType = (EExportType.Enum.NUMERIC);
					if (this.AllowDecimalValues)
					{
						es.NumDecimalPlaces = 15;
					}

					// Fixed-width exports use a width of 25 for decimals and 9 for integers.
					// Otherwise only decimals set a width, of 16, and integers keep the
					// CExportSymbol default.
					if (oJob.FixedWidths)
					{
						if (this.AllowDecimalValues)
						{
							es.Width = 25;
						}
						else
						{
							es.Width = 9;
						}
					}
					else
					{
						if (this.AllowDecimalValues)
						{
							es.Width = 16;
						}
					}

					es.VariableLabel = this.GetVariableLabel(oJob, predefinedList[itemNum], es.Name);

					// The tag is the unrecoded upload symbol name, so the upload name stays
					// attached even when the export name was recoded.
					es.DataTags.Add(symbolName);


					return (new CExportSymbol[] { es }).ToList();
				};

				oSymbolTable.Add(symbol1);

				if (oPList[ii].RespondentSpecify)
				{
					// Other-specify text symbol named Name_n_other plus the suffix, e.g.
					// Q5_2_other. Its verifier is built from the list item itself.
					var symbol2 = new CUploadSymbol // other specify text
					{
						SymbolUse = enumType,
						Name = this.Name + "_" + (ii + 1) + "_other" + strLoopSuffix,
						UploadType = "text",
						Verifier = new COtherSpecifyVerifier(description + "\r\nOther Specify", oPList[ii]),
						IsGeneratable = true,
						Owner = this
					};

					symbol2.ToExportSymbolArgs = new object[] { symbol2.Name, ii, oPList, strLoopSuffix };
					symbol2.ToExportSymbol = (oJob, oRecodeMap, oValues) =>
					{
						string symbolName = (string)oValues[0];
						int itemNum = (int)oValues[1];
						CPredefinedList predefinedList = (CPredefinedList)oValues[2];
						string resolvedLoopSuffix = (string)oValues[3];

						var es = new CExportSymbol();

						int iQstnNum = itemNum + 1;
						if (oRecodeMap != null)
						{
							iQstnNum = oRecodeMap.GetRecodeValue(predefinedList, this.Name, itemNum).RecodeValue;
							resolvedLoopSuffix = oRecodeMap.RecodeLoopSuffix(this.Name, resolvedLoopSuffix);
						}

						es.Name = this.Name + "_" + iQstnNum + "_other" + resolvedLoopSuffix;
						es.ExportType = (EExportType.Enum.STRING);
						// Only fixed-width exports set a width, taken from the item's
						// RespondentSpecifyMaxChars.
						if (oJob.FixedWidths)
						{
							es.Width = predefinedList[itemNum].RespondentSpecifyMaxChars;
						}
						es.VariableLabel = this.GetVariableLabel(oJob, predefinedList[itemNum], es.Name);
						es.DataTags.Add(symbolName);

						return (new CExportSymbol[] { es }).ToList();
					};

					oSymbolTable.Add(symbol2);
				}

			}
		}

		/// <summary>
		/// Starts with the export name and a dash, then appends each text whose flag is set in
		/// SPSSVariableLabelSource, each followed by a space. For example, HEADER1 and QUESTION
		/// give "Q5_1 - header text question text ". The item label is added only when an item is
		/// given, and HTML is stripped from the whole label when the job asks for it.
		/// </summary>
		private string GetVariableLabel(ICreateExportSymbols oJob, CListItem oPListItem, string strExportName)
		{
			string strLabel = strExportName + " - ";
			if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER1))
			{
				strLabel += this.Header1Text.Text + " ";
			}
			if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER2))
			{
				strLabel += this.Header2Text.Text + " ";
			}
			if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.QUESTION))
			{
				strLabel += this.QuestionText.Text + " ";
			}
			if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.ADDITIONAL) && oPListItem != null)
			{
				strLabel += oPListItem.Label + " ";
			}

			if (oJob.StripHtmlFromLabels)
			{
				strLabel = GlobalMethods.StripHtml(strLabel);
			}

			return strLabel;
		}

		#endregion

		#region CTextFile Members

		/// <summary>
		/// The first line holds the format version. Version 3 is read directly. Versions 2 and 1
		/// need oStudyFile.ShouldConvert to agree first, or a StudyConversionCancelException stops
		/// the load. Any other version throws, citing the current stream line.
		/// </summary>
		public override void Load(CStudyFile oStudyFile)
		{
			int iVersion = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> oLoadHandler;
			bool bVerify = true;
			switch (iVersion)
			{
				case 3:
					{
						oLoadHandler = ReadStudyFileCurrentVersion;
						bVerify = false;
						break;
					}

				case 2:
					{
						oLoadHandler = ReadStudyFileVersion2;
						break;
					}

				case 1:
					{
						oLoadHandler = ReadStudyFileVersion1;
						break;
					}
				default:
					{
						throw (new Exception(String.Format("Invalid study file version on line {0}.",
															oStudyFile.Stream.Line)));
					}
			}

			if (bVerify
				&& !oStudyFile.ShouldConvert())
			{
				throw (new StudyConversionCancelException("The study load has been canceled."));
			}
			oLoadHandler(oStudyFile);
		}

		/// <summary>
		/// Writes the fields in exactly the order ReadStudyFileCurrentVersion reads them, and each
		/// WriteLine or WriteTextBlock must match the reader's ReadLine or ReadTextBlock. Changing
		/// the layout means changing both methods and raising CurrentVersion.
		/// </summary>
		public override void Save(CStudyFile oStudyFile)
		{
			oStudyFile.Stream.WriteLine((CurrentVersion).ToString());
			oStudyFile.Stream.WriteLine(AllowDecimalValues);
			oStudyFile.Stream.WriteLine(CallJavaScript);
			oStudyFile.Stream.WriteLine(IncludeTotal);
			oStudyFile.Stream.WriteLine(RandomizeRespOpts);
			oStudyFile.Stream.WriteLine(RequireResponse);
			oStudyFile.Stream.WriteLine(RequireSubResponse);
			oStudyFile.Stream.WriteTextBlock(ErrorOver);
			oStudyFile.Stream.WriteTextBlock(ErrorUnder);
			oStudyFile.Stream.WriteLine(((int)JavaScriptCallOrder).ToString());
			oStudyFile.Stream.WriteLine(NumColumns.ToString());
			oStudyFile.Stream.WriteTextBlock(InputBoxWidth);
			FooterText.Save(oStudyFile);
			Header1Text.Save(oStudyFile);
			Header2Text.Save(oStudyFile);
			QuestionText.Save(oStudyFile);
			m_oSkips.Save(oStudyFile);
			oStudyFile.Stream.WriteLine(ErrorString);
			oStudyFile.Stream.WriteTextBlock(HtmlHead);
			oStudyFile.Stream.WriteTextBlock(JavaScript);
			oStudyFile.Stream.WriteLine(Name);
			oStudyFile.Stream.WriteLine(RespOptsListName);
			oStudyFile.Stream.WriteTextBlock(Total);
			oStudyFile.Stream.WriteTextBlock(TotalLabel);
			QuestionPS.Save(oStudyFile);
			oStudyFile.Stream.WriteLine(QuestWidth);
			RespOptFormat.Save(oStudyFile);
		}

		////////////////////////////////////////////////////////////////////////////////
		// File Format Versions
		// 3
		//     1         allow_decimal_values
		//     2         call_javascript
		//     3         include_total_column
		//     4         randomize_resp_opts
		//     5         require_response
		//     6         require_subresponse
		//     7         max_error_text
		//     8         max_total_value_allowable
		//     9         javascript_call_order
		//    10         num_columns
		//    11         input_box_width
		//    12         footer_text
		//    13         header1_text
		//    14         header2_text
		//    15         question_text
		//    16         skip_logic
		//    17         error_text
		//    18         html_head
		//    19         javascript
		//    20         uniquename
		//    21         resp_opt_list
		//    22         total_amount
		//    23         total_text
		//    24         print_settings
		//    25         question_width
		//    26         resp_opt_format

		////////////////////////////////////////////////////////////////////////////////
		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			AllowDecimalValues = oStudyFile.Stream.ReadLineBoolean();
			CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
			IncludeTotal = oStudyFile.Stream.ReadLineBoolean();
			RandomizeRespOpts = oStudyFile.Stream.ReadLineBoolean();
			RequireResponse = oStudyFile.Stream.ReadLineBoolean();
			RequireSubResponse = oStudyFile.Stream.ReadLineBoolean();
			ErrorOver = oStudyFile.Stream.ReadTextBlock();
			ErrorUnder = oStudyFile.Stream.ReadTextBlock();
			// The call order is stored as the enum's integer value, so renumbering the enum
			// members changes the meaning of saved files.
			JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
			NumColumns = oStudyFile.Stream.ReadLineInt32();
			InputBoxWidth = oStudyFile.Stream.ReadTextBlock();
			FooterText.Load(oStudyFile);
			Header1Text.Load(oStudyFile);
			Header2Text.Load(oStudyFile);
			QuestionText.Load(oStudyFile);
			m_oSkips.Load(oStudyFile);
			ErrorString = oStudyFile.Stream.ReadLine();
			HtmlHead = oStudyFile.Stream.ReadTextBlock();
			JavaScript = oStudyFile.Stream.ReadTextBlock();
			Name = oStudyFile.Stream.ReadLine();
			RespOptsListName = oStudyFile.Stream.ReadLine();
			Total = oStudyFile.Stream.ReadTextBlock();
			TotalLabel = oStudyFile.Stream.ReadTextBlock();
			QuestionPS.Load(oStudyFile);
			QuestWidth = oStudyFile.Stream.ReadLine();
			RespOptFormat.Load(oStudyFile);
		}

		////////////////////////////////////////////////////////////////////////////////
		// Old Perl File Format Version 1
		//     1         allow_decimal_values
		//         -   Whether decimal values are allowed
		//     2         call_javascript
		//         -   Whether to call custom JavaScript
		//     3         include_total_column
		//         -   Whether to include the total column
		//     4         randomize_resp_opts
		//         -   Whether to randomize the response options
		//     5         require_response
		//         -   Whether the question is required
		//     6         require_subresponse
		//         -   Whether all items are required
		//     7         max_error_text
		//         -   The amount over the Total value allowable
		//     8         max_total_value_allowable
		//         -   The minimum amount below the Total value allowable
		//     9         javascript_call_order
		//    10         num_columns
		//    11         unknown
		//    12         unknown
		//    13         footer_text
		//    14         header1_text
		//    15         header2_text
		//    16         question_text
		//    17         skip_logic
		//    18         error_text
		//    19         html_head
		//    20         javascript
		//    21         uniquename
		//    22         resp_opt_list
		//    23         total_amount
		//    24         total_text
		//         -   The label for the total column
		private void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			// Version 1 has no print settings, question width or option format, so those members
			// keep whatever values they already had.
			AllowDecimalValues = oStudyFile.Stream.ReadLineBoolean();
			CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
			IncludeTotal = oStudyFile.Stream.ReadLineBoolean();
			RandomizeRespOpts = oStudyFile.Stream.ReadLineBoolean();
			RequireResponse = oStudyFile.Stream.ReadLineBoolean();
			RequireSubResponse = oStudyFile.Stream.ReadLineBoolean();
			ErrorOver = oStudyFile.Stream.ReadLine();
			ErrorUnder = oStudyFile.Stream.ReadLine();
			JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
			NumColumns = oStudyFile.Stream.ReadLineInt32();
			// Two integer width lines come before the texts; they are only used further down to
			// derive InputBoxWidth.
			int iOldWidth = oStudyFile.Stream.ReadLineInt32();
			int iWidth = oStudyFile.Stream.ReadLineInt32();
			FooterText.Load(oStudyFile);
			Header1Text.Load(oStudyFile);
			Header2Text.Load(oStudyFile);
			QuestionText.Load(oStudyFile);
			m_oSkips.Load(oStudyFile);
			ErrorString = oStudyFile.Stream.ReadLine();
			HtmlHead = oStudyFile.Stream.ReadTextBlock();
			JavaScript = oStudyFile.Stream.ReadTextBlock();
			Name = oStudyFile.Stream.ReadLine();
			RespOptsListName = oStudyFile.Stream.ReadLine();
			Total = oStudyFile.Stream.ReadLine();
			TotalLabel = oStudyFile.Stream.ReadTextBlock();

			// Get the total input width
			if (!GlobalMethods.IsDouble(Total, false))
			{
				// With a numeric Total the width is left empty, so GetQstObject derives it from
				// Total. Otherwise it is built from the two stored widths: iWidth 5 and iOldWidth
				// 2 give 8 with decimals and 5 without.
				if (AllowDecimalValues)
				{
					InputBoxWidth = (iWidth + iOldWidth + 1).ToString();
				}
				else
				{
					InputBoxWidth = iWidth.ToString();
				}
			}
			else
			{
				InputBoxWidth = "";
			}

			if (!GlobalMethods.IsDouble(Total, false))
			{
				// Numeric totals are kept as read; only non-numeric ones are rewritten by
				// TagScript.
				Total = ScriptMethods.TagScript(Total);
			}

		}

		////////////////////////////////////////////////////////////////////////////////
		// File Format Versions
		// 2
		//     1         allow_decimal_values
		//     2         call_javascript
		//     3         include_total_column
		//     4         randomize_resp_opts
		//     5         require_response
		//     6         require_subresponse
		//     7         max_error_text
		//     8         max_total_value_allowable
		//     9         javascript_call_order
		//    10         num_columns
		//    11         input_box_width
		//    12         footer_text
		//    13         header1_text
		//    14         header2_text
		//    15         question_text
		//    16         skip_logic
		//    17         error_text
		//    18         html_head
		//    19         javascript
		//    20         uniquename
		//    21         resp_opt_list
		//    22         total_amount
		//    23         total_text
		//    24         print_settings
		private void ReadStudyFileVersion2(CStudyFile oStudyFile)
		{
			// Version 2 ends after the print settings, so QuestWidth and RespOptFormat keep
			// whatever values they already had.
			AllowDecimalValues = oStudyFile.Stream.ReadLineBoolean();
			CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
			IncludeTotal = oStudyFile.Stream.ReadLineBoolean();
			RandomizeRespOpts = oStudyFile.Stream.ReadLineBoolean();
			RequireResponse = oStudyFile.Stream.ReadLineBoolean();
			RequireSubResponse = oStudyFile.Stream.ReadLineBoolean();
			ErrorOver = oStudyFile.Stream.ReadTextBlock();
			ErrorUnder = oStudyFile.Stream.ReadTextBlock();
			JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
			NumColumns = oStudyFile.Stream.ReadLineInt32();
			InputBoxWidth = oStudyFile.Stream.ReadTextBlock();
			FooterText.Load(oStudyFile);
			Header1Text.Load(oStudyFile);
			Header2Text.Load(oStudyFile);
			QuestionText.Load(oStudyFile);
			m_oSkips.Load(oStudyFile);
			ErrorString = oStudyFile.Stream.ReadLine();
			HtmlHead = oStudyFile.Stream.ReadTextBlock();
			JavaScript = oStudyFile.Stream.ReadTextBlock();
			Name = oStudyFile.Stream.ReadLine();
			RespOptsListName = oStudyFile.Stream.ReadLine();
			Total = oStudyFile.Stream.ReadTextBlock();
			TotalLabel = oStudyFile.Stream.ReadTextBlock();
			QuestionPS.Load(oStudyFile);
		}

		#endregion

		#region CVerifyStudy Members
		/// <summary>
		/// Reports problems by adding results to oResults, each message prefixed with the question
		/// name. Texts are checked for valid script and numeric fields for numeric expressions; the
		/// skips are verified last, after their name is set.
		/// </summary>
		public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lQuestionIdx, int lPage, CVerifyResultCollection oResults)
		{
			String strVerify = "Question '" + Name + "' - ";
			bool bListValid = true;

			Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, strVerify + "Header 1 - ");
			Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, strVerify + "Header 2 - ");
			QuestionText.StudyVerify(oStudy, oSymbolTables, oResults, strVerify + "Question - ");
			FooterText.StudyVerify(oStudy, oSymbolTables, oResults, strVerify + "Footer - ");
			ScriptMethods.VerifyScriptInText(ErrorString, oSymbolTables, oResults, strVerify + "Error Text - ");

			if (IncludeTotal)
			{
				ScriptMethods.VerifyScriptInText(TotalLabel, oSymbolTables, oResults, strVerify + "Total Label - ");
			}

			CPredefinedList oParent = null;
			CListManager oListMgr = oStudy.ListManager;
			var oList = oListMgr.GetListByName(RespOptsListName);
			if (oList != null)
			{
				// Outside preview mode, a question on page 1 may not use a constructed list or a
				// randomized NORMAL list.
				if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
				{
					if (lPage == 1
						&& (oList.ListType == EListType.Enum.CONSTRUCTED
							|| ((oList.ListType == EListType.Enum.NORMAL)
								&& RandomizeRespOpts)))
					{
						CVerifyResult oVerResult = new CVerifyResult();
						oVerResult.ErrorLevel = 2;
						oVerResult.ErrorMessage = (strVerify +
													"Questions on the first page may not use either " +
													"constructed lists or randomized predefined lists.");
						oResults.Add(oVerResult);
					}
				}
				// A list without a parent marks the list invalid without adding a result of its
				// own. bListValid guards the column check below, which needs oParent.
				oParent = oListMgr.GetParentListByName(oList.Name);
				if (oParent == null)
				{
					bListValid = false;
				}
			}
			else
			{
				bListValid = false;
				CVerifyResult oVerResult = new CVerifyResult();
				oVerResult.ErrorLevel = 2;
				oVerResult.ErrorMessage = (strVerify +
											"A list must be specified.");
				oResults.Add(oVerResult);
			}
			// For example, NumColumns 4 over a parent of 3 items is an error, while 3 is allowed.
			if (bListValid &&
				(NumColumns > oParent.Count))
			{
				CVerifyResult oVerResult = new CVerifyResult();
				oVerResult.ErrorLevel = 2;
				oVerResult.ErrorMessage = (strVerify +
											"Settings - The number of columns must be less " +
											"than or equal to the number of items in the list (or parent list).");
				oResults.Add(oVerResult);
			}

			ScriptMethods.VerifyNumericExpression(Total, oSymbolTables, oResults, strVerify + "Total - ");
			ScriptMethods.VerifyNumericExpression(ErrorOver, oSymbolTables, oResults, strVerify + "Amount over the Total value allowable - ");
			ScriptMethods.VerifyNumericExpression(ErrorUnder, oSymbolTables, oResults, strVerify + "Amount below the Total value allowable - ");
			// An empty width is allowed because GetQstObject derives one from Total.
			if (InputBoxWidth.Trim() != "")
			{
				ScriptMethods.VerifyNumericExpression(InputBoxWidth, oSymbolTables, oResults, strVerify + "Input Box Width - ");
			}
			ScriptMethods.VerifyScriptInText(HtmlHead, oSymbolTables, oResults, strVerify + "HTML <head> Tag - ");
			if (CallJavaScript)
			{
				ScriptMethods.VerifyScriptInText(JavaScript, oSymbolTables, oResults, strVerify + "JavaScript - ");
			}

			// Sets the skip name through the field, as the Skips getter would, before the skips
			// are verified.
			m_oSkips.SetSkipsFrom(Name);
			m_oSkips.StudyVerify(oStudy, oSymbolTables, lQuestionIdx, lPage, oResults, strVerify);
		}
		#endregion

		#region CLanguage Members
		/// <summary>
		/// Keys are strPrefix + Name + "_" + a fixed suffix, the same keys SaveToLangFile writes.
		/// Each text is replaced by the value ImportLanguage returns for its key. JavaScript is
		/// handled only when CallJavaScript is on, matching the export.
		/// </summary>
		public void LoadFromLangFile(ILanguageFile oLangFile,
									Dictionary<string, string> dictUnusedTransIds,
									IReportProgress oCallback,
									string strPrefix,
									string strHrPrefix)
		{
			strPrefix += Name + "_";
			strHrPrefix += "Question '" + Name + "' - ";
			Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header1", Header1Text.Text, strHrPrefix + "Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
			Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header2", Header2Text.Text, strHrPrefix + "Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
			QuestionText.Text = GlobalMethods.ImportLanguage(strPrefix + "Question", QuestionText.Text, strHrPrefix + "Question - ", oLangFile, dictUnusedTransIds, oCallback);
			FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "Footer", FooterText.Text, strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds, oCallback);
			ErrorString = GlobalMethods.ImportLanguage(strPrefix + "Error", ErrorString, strHrPrefix + "Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
			TotalLabel = GlobalMethods.ImportLanguage(strPrefix + "TotalLabel", TotalLabel, strHrPrefix + "Total Label - ", oLangFile, dictUnusedTransIds, oCallback);
			HtmlHead = GlobalMethods.ImportLanguage(strPrefix + "HtmlHead", HtmlHead, strHrPrefix + "HTML <head> Tag - ", oLangFile, dictUnusedTransIds, oCallback);
			if (CallJavaScript)
			{
				JavaScript = GlobalMethods.ImportLanguage(strPrefix + "JavaScript", JavaScript, strHrPrefix + "JavaScript - ", oLangFile, dictUnusedTransIds, oCallback);
			}
		}

		/// <summary>
		/// Exports the seven texts, plus JavaScript when CallJavaScript is on, under the keys
		/// LoadFromLangFile reads back.
		/// </summary>
		public void SaveToLangFile(ILanguageFile oLangFile,
									IReportProgress oCallback,
									string strPrefix)
		{
			strPrefix += Name + "_";
			oCallback.SendMessage("Exporting " + Name + " " + EQuestionType.EnumToString(EQuestionType.Enum.CONSTANT_SUM) + " text");
			oLangFile.AddTransUnit(strPrefix + "Header1", Header1Text.Text);
			oLangFile.AddTransUnit(strPrefix + "Header2", Header2Text.Text);
			oLangFile.AddTransUnit(strPrefix + "Question", QuestionText.Text);
			oLangFile.AddTransUnit(strPrefix + "Footer", FooterText.Text);
			oLangFile.AddTransUnit(strPrefix + "Error", ErrorString);
			oLangFile.AddTransUnit(strPrefix + "TotalLabel", TotalLabel);
			oLangFile.AddTransUnit(strPrefix + "HtmlHead", HtmlHead);
			if (CallJavaScript)
			{
				oLangFile.AddTransUnit(strPrefix + "JavaScript", JavaScript);
			}
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Formatted texts, skips and print settings are cloned, so the copy can be edited without
		/// touching this question. Strings and value members are assigned directly.
		/// </summary>
		public override CConstantSumQuestion Clone()
		{
			CConstantSumQuestion oQuestion = new CConstantSumQuestion();
			oQuestion.AllowDecimalValues = AllowDecimalValues;
			oQuestion.CallJavaScript = CallJavaScript;
			oQuestion.ErrorOver = ErrorOver;
			oQuestion.ErrorString = ErrorString;
			oQuestion.ErrorUnder = ErrorUnder;
			oQuestion.FooterText = (CFormattedText)FooterText.Clone();
			oQuestion.Header1Text = (CFormattedText)Header1Text.Clone();
			oQuestion.Header2Text = (CFormattedText)Header2Text.Clone();
			oQuestion.HtmlHead = HtmlHead;
			oQuestion.IncludeTotal = IncludeTotal;
			oQuestion.InputBoxWidth = InputBoxWidth;
			oQuestion.JavaScript = JavaScript;
			oQuestion.JavaScriptCallOrder = JavaScriptCallOrder;
			oQuestion.Name = Name;
			oQuestion.NumColumns = NumColumns;
			oQuestion.QuestionText = (CFormattedText)QuestionText.Clone();
			oQuestion.RandomizeRespOpts = RandomizeRespOpts;
			oQuestion.RequireResponse = RequireResponse;
			oQuestion.RequireSubResponse = RequireSubResponse;
			oQuestion.RespOptsListName = RespOptsListName;
			// Assigned through the Skips setter, replacing the empty array that the constructor
			// created.
			oQuestion.Skips = (CSkipArray)m_oSkips.Clone();
			oQuestion.Total = Total;
			oQuestion.TotalLabel = TotalLabel;
			oQuestion.QuestionPS = (CPrintSettings)QuestionPS.Clone();
			oQuestion.QuestWidth = QuestWidth;
			oQuestion.RespOptFormat = (CFormattedText)RespOptFormat.Clone();
			return oQuestion;
		}
		#endregion

		#region CStudyPrepare Members
		/// <summary>
		/// Readies this question for a preview study. It clears the error text, replaces a
		/// non-numeric Total with 100, turns off JavaScript and removes all skips. When the preview
		/// study lacks the list, a clone is copied in from the original study.
		/// </summary>
		public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
		{
			ErrorString = "";
			if (!GlobalMethods.IsDouble(Total, false))
			{
				Total = "100";
			}

			// If added a list, add it to list manager
			if (oPreviewStudy.ListManager.GetListByName(RespOptsListName) == null)
			{
				IList oList = oOrigStudy.ListManager.GetListByName(RespOptsListName);
				if (oList != null)
				{
					oPreviewStudy.ListManager.Add((IList)oList.Clone());
				}
			}

			CallJavaScript = false;
			Skips.RemoveAll();
		}

		/// <summary>
		/// Works like PreparePreviewStudy, except a missing list is added as a test list built from
		/// its level-1 list. That is the parent list for a constructed list and the list itself
		/// otherwise.
		/// </summary>
		public void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
		{
			ErrorString = "";
			if (!GlobalMethods.IsDouble(Total, false))
			{
				Total = "100";
			}

			// If added a list, add it to list manager
			if (oTestStudy.ListManager.GetListByName(RespOptsListName) == null)
			{
				IList oList = oOrigStudy.ListManager.GetListByName(RespOptsListName);
				if (oList != null)
				{
					CPredefinedList oLevel1List;
					if (oList.ListType == EListType.Enum.CONSTRUCTED)
					{
						oLevel1List = oOrigStudy.ListManager.GetParentListByName(((CConstructedList)oList).Parent);
					}
					else
					{
						oLevel1List = (CPredefinedList)oOrigStudy.ListManager.GetListByName(RespOptsListName);
					}
					oTestStudy.ListManager.Add(CListManager.CreateTestList(oLevel1List));
				}
			}

			CallJavaScript = false;
			Skips.RemoveAll();
		}
		#endregion

		/// <summary>
		/// Adds a conversion note naming this question whenever JavaScript is non-empty, whether or
		/// not CallJavaScript is on.
		/// </summary>
		private void HandleConvertCustomJavaScriptVerify(CStudyFile oStudyFile)
		{
			if (JavaScript != "")
			{
				oStudyFile.AddConversionNote(String.Format(StudyConversionStrings.STR_WARN_JAVASCRIPT_VERIFY, Name));
			}
		}

		private void HandleDeleteList(string strListName)
		{
			if (String.Compare(strListName, RespOptsListName, StringComparison.OrdinalIgnoreCase) == 0)
			{
				RespOptsListName = "";
			}
		}

		private void HandleRenameList(string strOldName, string strNewName)
		{
			if (String.Compare(strOldName, RespOptsListName, StringComparison.OrdinalIgnoreCase) == 0)
			{
				RespOptsListName = strNewName;
			}
		}

		/// <summary>
		/// True when strListName is the list itself, compared ignoring case, or the name of that
		/// list's parent. Always false when RespOptsListName is empty.
		/// </summary>
		private bool IsListUsed(string strListName)
		{
			var oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

			bool bUsed = false;
			if (RespOptsListName != "")
			{
				if (String.Compare(RespOptsListName, strListName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					bUsed = true;
				}
				else
				{
					CPredefinedList oParentList = oListMgr.GetParentListByName(RespOptsListName);
					if (oParentList != null &&
						oParentList.Name == strListName)
					{
						bUsed = true;
					}
				}
			}

			return bUsed;
		}

		#region ICData Members
		public EDataCategory.Enum Category { get { return EDataCategory.Enum.CONSTANT_SUM; } }

		/// <summary>
		/// Returns null; no value labels are provided for this question.
		/// </summary>
		public System.Collections.Generic.List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
		{
			return null;
		}

		/// <summary>
		/// This path always throws; CreateUploadSymbols attaches an export-symbol builder to each
		/// upload symbol instead.
		/// </summary>
		public CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap)
		{
			throw new NotSupportedException();
		}
		#endregion

		/// <summary>
		/// Writes every key the deserialization constructor reads, under the same names.
		/// </summary>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("AllowDecimalValues", AllowDecimalValues);
			info.AddValue("CallJavaScript", CallJavaScript);
			info.AddValue("IncludeTotal", IncludeTotal);
			info.AddValue("RandomizeRespOpts", RandomizeRespOpts);
			info.AddValue("RequireResponse", RequireResponse);
			info.AddValue("RequireSubResponse", RequireSubResponse);

			info.AddValue("JavaScriptCallOrder", JavaScriptCallOrder);
			info.AddValue("NumColumns", NumColumns);
			info.AddValue("QstOffset", QstOffset);

			info.AddValue("FooterText", FooterText);
			info.AddValue("Header1Text", Header1Text);
			info.AddValue("Header2Text", Header2Text);
			info.AddValue("QuestionText", QuestionText);
			info.AddValue("m_oSkips", m_oSkips);
			info.AddValue("QuestionPS", QuestionPS);
			info.AddValue("RespOptFormat", RespOptFormat);

			info.AddValue("ErrorOver", ErrorOver);
			info.AddValue("ErrorString", ErrorString);
			info.AddValue("ErrorUnder", ErrorUnder);
			info.AddValue("HtmlHead", HtmlHead);
			info.AddValue("InputBoxWidth", InputBoxWidth);
			info.AddValue("JavaScript", JavaScript);
			info.AddValue("Name", Name);
			info.AddValue("QuestWidth", QuestWidth);
			info.AddValue("RespOptsListName", RespOptsListName);
			info.AddValue("Total", Total);
			info.AddValue("TotalLabel", TotalLabel);
		}


	}
}
