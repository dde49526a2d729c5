/*
 * Models one open-ended text-answer question in a study: its header, body and footer texts, answer
 * length limits, layout sizes, optional custom JavaScript check, skips and print settings. The
 * same fields are carried through a line-based study file, where Save writes version 3 and Load
 * reads versions 1 to 3, a clipboard XML element, binary serialization, language files for
 * translation and a printed study report. GetQstObject and GetQstObjectForPageListSection build
 * the compiled question object and its page-list entry. LoadUploadSymbols and GetExportSymbol
 * describe its text data column for upload and export, and StudyVerify checks the scripts embedded
 * in its texts. The skip list is the one shared piece with an extra rule: reading Skips first ties
 * it to the question's current Name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
	[Serializable()]
	public class COpenEndQuestion : DataClipboardModel<COpenEndQuestion>, IPrintStudy, IQuestion, IDataOwner, ITranslatable
	{
		/// <summary>
		/// Study-file format version that Save writes as its first line. Load compares the first
		/// line it reads against this value to pick a reader.
		/// </summary>
		private const int CurrentVersion = 3;
		/// <summary>
		/// Backing store for Skips. Members of this class use it directly where they need the list
		/// without the Name refresh the property getter performs.
		/// </summary>
		private CSkipArray m_oSkips;

		/// <summary>
		/// Version stamped on the clipboard element by GetElement and compared by SetElement.
		/// </summary>
		private const string ClipboardXmlCurrentVersion = "1";
		public const string ClipboardXmlElementName = "openEndQuestion";

		public int CiWSize
		{
			get
			{
				return 1;
			}
		}

		public bool IsClipboardable
		{
			get
			{
				return true;
			}
		}

		string IQuestion.Name
		{
			get
			{
				return Name;
			}
			set
			{
				Name = value;
			}
		}

		/// <summary>
		/// Position of this question, passed through GetNewOffset as the "offset" item of the
		/// page-list entry. It is stored in binary serialization but not in the study file or the
		/// clipboard XML.
		/// </summary>
		public int QstOffset
		{
			get;set;
		}

		public EQuestionType.Enum QuestionType
		{
			get
			{
				return EQuestionType.Enum.OPEN_END;
			}
		}

		CSkipArray IQuestion.Skips
		{
			get
			{
				return Skips;
			}
			set
			{
				Skips = value;
			}
		}

		public bool CallJavaScript { get; set; }
		public string ErrorString { get; set; }
		public CFormattedText FooterText { get; set; }
		public CFormattedText Header1Text { get; set; }
		public CFormattedText Header2Text { get; set; }
		public string Height { get; set; }
		public string HtmlHead { get; set; }
        public string JavaScript { get; set; }
		public EJavaScriptCallOrder.Enum JavaScriptCallOrder { get; set; }
		public int MaxChars { get; set; }	
		public int MinChars { get; set; }
		public string Name { get; set; }
		public bool MultiLine { get; set; }
		public CPrintSettings QuestionPS { get; set; }
		public CFormattedText QuestionText { get; set; }
		public string QuestWidth { get; set; }
		public bool Required { get; set; }
		/// <summary>
		/// The getter calls SetSkipsFrom(Name) on every read, so callers always get skips bound to
		/// the question's current Name, even after a rename. The setter stores the given array as
		/// is, which is how Clone installs its copied skips.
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
		public string Width { get; set; }

		public override string ElementName
		{
			get { return ClipboardXmlElementName; }
		}

		/// <summary>
		/// Writes every setting as a child element in a fixed order. The four texts are each
		/// wrapped in their own named element, while the skips and print settings write their own
		/// elements, which SetElement later finds as "skips" and "printSettings". Booleans and ints
		/// are written as their text form, and the call order is written as its enum member name so
		/// that SetElement can parse it back.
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
				new XElement("requireResponse", Required),
				new XElement("multiLine", MultiLine),
				new XElement("minChars", MinChars),
				new XElement("maxChars", MaxChars),
				new XElement("width", Width),
				new XElement("height", Height)
			);
		}

		/// <summary>
		/// Clipboard paste: an element with a different name or version attribute is ignored
		/// without any error. Inside a match, each child element is assumed present. The Text()
		/// helper comes from BRASATEC.Extensions, and the bool and int casts are the standard
		/// XElement conversions.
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
				// The stored text is the enum member name written by GetElement, so Enum.Parse
				// maps it back. An unknown name throws an exception.
				JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)Enum.Parse(typeof(EJavaScriptCallOrder.Enum), xml.Element("javaScriptCallOrder").Value);
				JavaScript = xml.Element("javaScript").Text();
				ErrorString = xml.Element("errorString").Text();
				QuestWidth = xml.Element("questionWidth").Text();
				Required = (bool)xml.Element("requireResponse");
				MultiLine = (bool)xml.Element("multiLine");
				MinChars = (int)xml.Element("minChars");
				MaxChars = (int)xml.Element("maxChars");
				Width = xml.Element("width").Text();
				Height = xml.Element("height").Text();
			}
		}

		/// <summary>
		/// Adds exactly one node for this question, taken from its print settings and renamed to
		/// the question name. SetTreeViewNodes later consumes one node per question in the same
		/// order.
		/// </summary>
		public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			CCheckTreeViewNode treeViewNode = QuestionPS.GetCheckTreeViewNode();
			treeViewNode.Name = Name;
			colTreeViewNodes.Add(treeViewNode);
		}

		/// <summary>
		/// Writes a readable description of the question to the report. The question is skipped
		/// unless its print settings are checked or bForce is set. Each optional section appears
		/// only when its key is present in dictSettings, and each text block appears only when it
		/// is non-empty.
		/// </summary>
		public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
		{
			if (!QuestionPS.Checked && !bForce)
				return;

			oFile.Header3("Question Name: " + Name);
			oFile.Label2("Type");
			oFile.WriteText(EQuestionType.EnumToString(EQuestionType.Enum.OPEN_END));
			oFile.WriteLine((MultiLine == true) ? " (multiple lines)" : " (single line)");

			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS))
			{
				oFile.Label2("Required");
				// Min Characters is printed only for required questions, because GetQstObject
				// sends a minimum of 0 when the answer is not required. Max Characters is printed
				// in both cases.
				if (Required)
				{
					oFile.WriteLine("YES");
					oFile.Label2("Min Characters");
					oFile.WriteLine(MinChars.ToString());
				}
				else
					oFile.WriteLine("NO");
				oFile.Label2("Max Characters");
				oFile.WriteLine(MaxChars.ToString());
			}

			oFile.ShortSeparator();

			// Pre-skips are printed before the question texts and post-skips after them, which
			// mirrors the order in which they take effect.
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC))
				m_oSkips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.PRE_SKIP, true);
			
			bool bPrintFormatLabels = dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS);
			// With the header-labels setting, each text gets a heading. Without it, a blank line
			// separates the text from what came before.
			if (Header1Text.Text != "")
			{
				if (bPrintFormatLabels)
					oFile.Label1("Header 1");
				else
					oFile.WriteLine("");
				oFile.WriteLine(Header1Text.Text);
			}
			if (Header2Text.Text != "")
			{
				if (bPrintFormatLabels)
					oFile.Label1("Header 2");
				else
					oFile.WriteLine("");
				oFile.WriteLine(Header2Text.Text);
			}

			if (QuestionText.Text != "")
			{
				if (bPrintFormatLabels)
					oFile.Label1("Question");
				else
					oFile.WriteLine("");
				oFile.WriteLine(QuestionText.Text);
			}

			if (FooterText.Text != "")
			{
				if (bPrintFormatLabels)
					oFile.Label1("Footer");
				else
					oFile.WriteLine("");
				oFile.WriteLine(FooterText.Text);
			}

			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC))
				m_oSkips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.POST_SKIP, true);
	
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT) && ErrorString != "")
			{
				oFile.Label1("Error Text");
				oFile.WriteLine(ErrorString);
			}
			
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEAD_TAG) && HtmlHead != "")
			{
				oFile.Label1("HTML <head> Tag");
				oFile.WriteLine(HtmlHead);
			}

			// The script is listed only when the verification setting is on, CallJavaScript is
			// true and the script is non-empty. A call order other than BEFORE or AFTER leaves the
			// Call Order label without a value.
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
		/// Takes the first node off the shared list and removes it, so the next question in
		/// sequence reads the node that follows. The list must hold at least one node, since
		/// indexing an empty ArrayList throws. Returns true only when the print settings report a
		/// change.
		/// </summary>
		public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			bool bChanged = false;
			CCheckTreeViewNode treeViewNode = (CCheckTreeViewNode)colTreeViewNodes[0];
			colTreeViewNodes.RemoveAt(0);
			if (QuestionPS.SetCheckTreeViewNode(treeViewNode))
				bChanged = true;
			return bChanged;
		}

		public void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
		{
			lstNames.Add(Name);
		}

		/// <summary>
		/// Registers the question name twice, once as a string variable and once as an open-end
		/// variable, so scripts can refer to it under both types.
		/// </summary>
		public void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
		{
			oTableBuilder.AddVarDef(Name, EIlType.Enum.STRING_TYPE);
			oTableBuilder.AddVarDef(Name, EIlType.Enum.OPEN_END);
		}

		IQuestion IQuestion.Clone()
		{
			return Clone();
		}
		
		public bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object [] varArgs)
		{
            return false;
		}

		public void GetAdditionalNames(List<string> oManagedNames, CLongArray oNameTypes)
		{
		}

		public List<string> GetUsedLists()
		{
			return null;
		}

		/// <summary>
		/// The conversion message expects a CStudyFile in varArgs[0]. Every message, including that
		/// one, is then passed on to the skips.
		/// </summary>
		public void HandleActionMessage(EEventMessage.Enum enumMsg, object [] varArgs)
		{
			if (enumMsg == EEventMessage.Enum.CONVERT_CUSTOM_JAVASCRIPT_VERIFY)
				HandleConvertCustomJavaScriptVerify((CStudyFile)varArgs[0]);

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
		/// Builds the runtime description of the question. "type" is "free" for multi-line and
		/// "fixed" for single-line input. "min" is MinChars only when Required; for example, with
		/// Required false and MinChars 5 it is 0. "max" is always MaxChars. Size items are added
		/// only when they are non-empty, and height is added only for multi-line input. JavaScript,
		/// the head tag and the error text pass through ScriptMethods.ESTEP with the symbol tables,
		/// and the four texts are added in header1, header2, body, footer order.
		/// </summary>
		public IQstItem GetQstObject(CSymbolTables oSymbolTables)
		{
			CQstItemFactory oFactoryESTEP = new CQstItemFactory();
			CQstItemFactory oFactoryExec = new CQstItemFactory();
			CQstObject oQstObject = new CQstObject();
			oQstObject.QstType = "Openend";

			oQstObject.AddItem("type", oFactoryExec.GetNewString((MultiLine == true ? "free" : "fixed")));
			oQstObject.AddItem("min", Required == true ? oFactoryExec.GetNewLong(MinChars) : oFactoryExec.GetNewLong(0));
			oQstObject.AddItem("max", oFactoryExec.GetNewLong(MaxChars));
			if (Width != "")
				oQstObject.AddItem("input_width", oFactoryExec.GetNewString(Width));
			if (MultiLine && Height != "")
				oQstObject.AddItem("input_height", oFactoryExec.GetNewString(Height));
			if (QuestWidth != "")
				oQstObject.AddItem("quest_width", oFactoryExec.GetNewString(QuestWidth));
			if (CallJavaScript)
			{
				CQstObject oJSCustom = new CQstObject();
				oJSCustom.QstType = "Jscript";
				// The call order goes out as its display string in lower case, inside a nested
				// object stored under "js_custom".
				oJSCustom.AddItem("call_order", oFactoryExec.GetNewString(EJavaScriptCallOrder.EnumToString(JavaScriptCallOrder).ToLower()));
				oJSCustom.AddItem("code", oFactoryESTEP.GetNewString(ScriptMethods.ESTEP(JavaScript, oSymbolTables)));
				oQstObject.AddItem("js_custom", oJSCustom);
			}
			// Trim makes a head tag or error text made only of whitespace count as empty, so no
			// item is emitted for it.
			if (HtmlHead.Trim() != "")
				oQstObject.AddItem("head_tag", oFactoryESTEP.GetNewString(ScriptMethods.ESTEP(HtmlHead, oSymbolTables)));
			if (ErrorString.Trim() != "")
				oQstObject.AddItem("errtxt", oFactoryExec.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));
			oQstObject.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
			oQstObject.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
			oQstObject.AddItem("body", QuestionText.GetQstObjectTextFormat(oSymbolTables));
			oQstObject.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));
			return oQstObject;
		}
		
		/// <summary>
		/// Builds the page-list entry for the question. Its object name embeds Name in quotes, its
		/// type is the numeric code of the open-end question type and its offset is QstOffset.
		/// Pre-skip and post-skip lists are added only when they contain at least one skip.
		/// </summary>
		public IQstItem GetQstObjectForPageListSection(CSymbolTables oSymbolTables)
		{
			CQstItemFactory oFactoryExec = new CQstItemFactory();
            CQstNamedObject oQuestEntry = new CQstNamedObject();
			oQuestEntry.Name = "$authlib::GlobalQuestNameLookup{\"" + Name + "\"}";
            oQuestEntry.QstType = "Quest";
			oQuestEntry.AddItem("name", oFactoryExec.GetNewString(Name));
			oQuestEntry.AddItem("type", oFactoryExec.GetNewLong(EQuestionType.EnumToQstNum(EQuestionType.Enum.OPEN_END)));
			oQuestEntry.AddItem("offset", oFactoryExec.GetNewOffset(QstOffset));
			CSkipArray oSkips;
			oSkips = m_oSkips.GetSkips(ESkipType.Enum.PRE_SKIP);
			if (oSkips.Count > 0)
				oQuestEntry.AddItem("pre_skip", oSkips.GetQstObject(oSymbolTables));
			oSkips = m_oSkips.GetSkips(ESkipType.Enum.POST_SKIP);
			if (oSkips.Count > 0)
				oQuestEntry.AddItem("post_skip", oSkips.GetQstObject(oSymbolTables));
			return oQuestEntry;
		}

		/// <summary>
		/// Adds one text upload symbol, named Name plus strLoopSuffix. For example, Name "Q5" with
		/// suffix "_2" gives "Q5_2". Its verifier carries the MinChars and MaxChars limits and the
		/// MultiLine flag, and its comment is the question type's display name, with a second line
		/// "Required" added when Required is true.
		/// </summary>
		public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix="")
		{
			string strComment = EQuestionType.EnumToString(EQuestionType.Enum.OPEN_END);
			if (Required)
				strComment += "\r\nRequired";

			string strUploadName = Name + strLoopSuffix;

			CUploadSymbol oSymbol = new CUploadSymbol
			{
				SymbolUse = enumType,
				Name = strUploadName,
				UploadType = "text",
                IsGeneratable = true,
				Verifier = new CTextVerifier
				{
					FieldType = strComment,
					Min = MinChars,
					Max = MaxChars,
					MultiLine = MultiLine
				},
				Owner = this
			};

			oCallback.SendMessage("Loading upload symbol " + strUploadName);
			// The export delegate reads its name and suffix back from these arguments through
			// oValues, in this same order: name first, then suffix.
			oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, strLoopSuffix };
			oSymbol.ToExportSymbol = (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
			{
				string strName = (string)oValues[0];
				string strSuffix = (string)oValues[1];
				CExportSymbol oExportSym = new CExportSymbol { Name = strName, ExportType = EExportType.Enum.STRING };
				// With a recode map, the loop suffix is recoded and the export name is rebuilt
				// from Name plus the new suffix. The data tag still uses the original name from
				// oValues[0].
				if (oRecodeMap != null)
				{
					strSuffix = oRecodeMap.RecodeLoopSuffix(Name, strSuffix);
					oExportSym.Name = Name + strSuffix;
				}
				if (oJob.FixedWidths)
					oExportSym.Width = MaxChars;

				// The label starts with the name and suffix and then appends each text selected by
				// the job's label-source flags, each followed by a space. For example, "Q5_2" with
				// only QUESTION set and question text "Why?" gives "Q5_2 - Why? ". HTML is
				// stripped last, after all parts are joined.
				string strLabel = Name + strSuffix + " - ";
				if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER1))
					strLabel += Header1Text.Text + " ";
				if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER2))
					strLabel += Header2Text.Text + " ";
				if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.QUESTION))
					strLabel += QuestionText.Text + " ";

				if (oJob.StripHtmlFromLabels)
					strLabel = GlobalMethods.StripHtml(strLabel);
				
				oExportSym.VariableLabel = strLabel;
				oExportSym.DataTags.Add(strName);
				return new List<CExportSymbol> { oExportSym };
			};
			oSymbolTable.Add(oSymbol);
		}

		/// <summary>
		/// The version line is consumed before dispatch, so each reader starts at the first data
		/// line. Versions 1 and 2 go through the conversion check first, and if ShouldConvert
		/// returns false the load is cancelled with StudyConversionCancelException. Any other
		/// version throws, reporting the stream's current line.
		/// </summary>
		public override void Load(CStudyFile oStudyFile)
		{
			int iVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> loadMethod;
            bool convert = true;
            switch (iVersion)
            {
                case CurrentVersion: // 3
                    loadMethod = ReadStudyFileCurrentVersion;
                    convert = false;
                    break;
                case 2:
                    loadMethod = ReadStudyFileVersion2;
                    break;
                case 1:
                    loadMethod = ReadStudyFileVersion1;
                    break;
                default:
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
            if (convert && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");
            loadMethod(oStudyFile);
		}

		/// <summary>
		/// The order of writes here must match ReadStudyFileCurrentVersion line for line.
		/// Reordering or adding a field needs a new CurrentVersion and a matching reader. HtmlHead
		/// and JavaScript use text blocks, so they can span several lines, while ErrorString and
		/// Name are single lines.
		/// </summary>
		public override void Save(CStudyFile oStudyFile)
		{
			oStudyFile.Stream.WriteLine(CurrentVersion);
			oStudyFile.Stream.WriteLine(CallJavaScript);
			oStudyFile.Stream.WriteLine((int)JavaScriptCallOrder);
			oStudyFile.Stream.WriteLine(Required);
			oStudyFile.Stream.WriteLine(MultiLine);  // Store in multiline status in openEndType
			oStudyFile.Stream.WriteLine(MaxChars);	// Max Chars
			oStudyFile.Stream.WriteLine(MinChars);	// Min Chars
			oStudyFile.Stream.WriteLine(Width);	// Width
			oStudyFile.Stream.WriteLine(Height);	// Height
			oStudyFile.Stream.WriteLine(QuestWidth); // QuestWidth
			// WriteStudy SFLines

			FooterText.Save(oStudyFile);
			Header1Text.Save(oStudyFile);
			Header2Text.Save(oStudyFile); 
			QuestionText.Save(oStudyFile);
			m_oSkips.Save(oStudyFile);
			oStudyFile.Stream.WriteLine(ErrorString); // Error text
			oStudyFile.Stream.WriteTextBlock(HtmlHead);
			oStudyFile.Stream.WriteTextBlock(JavaScript);
			oStudyFile.Stream.WriteLine(Name);
			QuestionPS.Save(oStudyFile);
		}

        /// <summary>
        /// Reads version 3 data in exactly the order Save writes it: flags, the length limits (max
        /// before min), the three size strings, the four texts (footer first), skips, error text,
        /// head and script blocks, Name and print settings.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
            JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
            Required = oStudyFile.Stream.ReadLineBoolean();
            MultiLine = oStudyFile.Stream.ReadLineBoolean();  // Store in multiline status in openEndType
            MaxChars = oStudyFile.Stream.ReadLineInt32();	// Max Chars
            MinChars = oStudyFile.Stream.ReadLineInt32();	// Min Chars
            Width = oStudyFile.Stream.ReadLine();	// Width
            Height = oStudyFile.Stream.ReadLine();	// Height
            QuestWidth = oStudyFile.Stream.ReadLine(); // QuestWidth
            // ReadStudy SFLines
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            QuestionText.Load(oStudyFile);
            m_oSkips.Load(oStudyFile);
            ErrorString = oStudyFile.Stream.ReadLine(); // Error text
            HtmlHead = oStudyFile.Stream.ReadTextBlock();
            JavaScript = oStudyFile.Stream.ReadTextBlock();
            Name = oStudyFile.Stream.ReadLine();
            QuestionPS.Load(oStudyFile);
        }

		/// <summary>
		/// Version 1 layout: single-line mode comes from an open-end type, where FIXED means
		/// single-line and any other value means multi-line. Required is derived from MinChars, so
		/// MinChars 0 gives false and 1 gives true. Width and height were ints and are read and
		/// discarded, so Width, Height and QuestWidth keep their current values. Nothing follows
		/// Name in this version.
		/// </summary>
		private void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
			JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
			EOpenEndType.Enum enumOpenEndType = (EOpenEndType.Enum) oStudyFile.Stream.ReadLineInt32();
			MultiLine = (enumOpenEndType == EOpenEndType.Enum.FIXED ? false : true);
			MaxChars = oStudyFile.Stream.ReadLineInt32();	// Max Chars
			MinChars = oStudyFile.Stream.ReadLineInt32();	// Min Chars
			Required = (MinChars != 0 ? true : false);
			oStudyFile.Stream.ReadLineInt32(); // Width
			oStudyFile.Stream.ReadLineInt32(); // Height
			// ReadStudy SFLines
			FooterText.Load(oStudyFile);
			Header1Text.Load(oStudyFile);
			Header2Text.Load(oStudyFile);
			QuestionText.Load(oStudyFile);
			m_oSkips.Load(oStudyFile);
			ErrorString = oStudyFile.Stream.ReadLine(); // Error text
			HtmlHead = oStudyFile.Stream.ReadTextBlock();
			JavaScript = oStudyFile.Stream.ReadTextBlock();
			Name = oStudyFile.Stream.ReadLine();
 		}

		/// <summary>
		/// Same layout as version 1, except that print settings follow Name and are loaded here.
		/// </summary>
		private void ReadStudyFileVersion2(CStudyFile oStudyFile)
		{
			CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
			JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
			
			EOpenEndType.Enum enumOpenEndType = (EOpenEndType.Enum)oStudyFile.Stream.ReadLineInt32();
			MultiLine = (enumOpenEndType == EOpenEndType.Enum.FIXED ? false : true);
			
			MaxChars = oStudyFile.Stream.ReadLineInt32();	// Max Chars
			MinChars = oStudyFile.Stream.ReadLineInt32();	// Min Chars
			Required = (MinChars != 0 ? true : false);
			oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32();
			// ReadStudy SFLines
			FooterText.Load(oStudyFile);
			Header1Text.Load(oStudyFile);
			Header2Text.Load(oStudyFile);
			QuestionText.Load(oStudyFile);
			m_oSkips.Load(oStudyFile);
			ErrorString = oStudyFile.Stream.ReadLine(); // Error text
			HtmlHead = oStudyFile.Stream.ReadTextBlock();
			JavaScript = oStudyFile.Stream.ReadTextBlock();
			Name = oStudyFile.Stream.ReadLine();
			QuestionPS.Load(oStudyFile);
		}

		/// <summary>
		/// Every message is prefixed with the question name. For example, Name "Q5" gives "Question
		/// 'Q5' - Header 1 - ". The JavaScript is checked only when CallJavaScript is on, matching
		/// the conditions under which it is compiled.
		/// </summary>
		public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lQuestionIdx, int lPage, CVerifyResultCollection oResults)
		{
			string prefixWithQuestion = "Question '" + Name + "' - ";

			Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, prefixWithQuestion + "Header 1 - ");
			Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, prefixWithQuestion + "Header 2 - ");
			QuestionText.StudyVerify(oStudy, oSymbolTables, oResults, prefixWithQuestion + "Body Text - ");
			FooterText.StudyVerify(oStudy, oSymbolTables, oResults, prefixWithQuestion + "Footer - ");
			ScriptMethods.VerifyScriptInText(ErrorString, oSymbolTables, oResults, prefixWithQuestion + "Error Text - ");
			ScriptMethods.VerifyScriptInText(HtmlHead, oSymbolTables, oResults, prefixWithQuestion + "HTML <head> Tag - ");
			if (CallJavaScript)
				ScriptMethods.VerifyScriptInText(JavaScript, oSymbolTables, oResults, prefixWithQuestion + "JavaScript - ");

			// The skips are rebound to the current Name before they are verified, which is the
			// same refresh the Skips getter performs.
			m_oSkips.SetSkipsFrom(Name);
			m_oSkips.StudyVerify(oStudy, oSymbolTables, lQuestionIdx, lPage, oResults, prefixWithQuestion);
		}

		/// <summary>
		/// Translation IDs are built as prefix, Name, underscore and a fixed suffix; for example,
		/// prefix "" and Name "Q5" give "Q5_Header1". The current text is passed in alongside each
		/// ID. JavaScript is imported only when CallJavaScript is on, matching SaveToLangFile, so
		/// the two sides agree on which IDs exist.
		/// </summary>
		public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
		{
			strPrefix += Name + "_";
			strHrPrefix += "Question '" + Name + "' - ";

			Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header1", Header1Text.Text, strHrPrefix + "Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
			Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header2", Header2Text.Text, strHrPrefix + "Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
			QuestionText.Text = GlobalMethods.ImportLanguage(strPrefix + "BodyText", QuestionText.Text, strHrPrefix + "Body Text - ", oLangFile, dictUnusedTransIds, oCallback);
			FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "Footer", FooterText.Text, strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds, oCallback);
			ErrorString = GlobalMethods.ImportLanguage(strPrefix + "Error", ErrorString, strHrPrefix + "Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
			HtmlHead = GlobalMethods.ImportLanguage(strPrefix + "HtmlHead", HtmlHead, strHrPrefix + "HTML <head> Tag - ", oLangFile, dictUnusedTransIds, oCallback);
			if (CallJavaScript)
				JavaScript = GlobalMethods.ImportLanguage(strPrefix + "JavaScript", JavaScript, strHrPrefix + "JavaScript - ", oLangFile, dictUnusedTransIds, oCallback);
		}

		/// <summary>
		/// Writes translation units under the same IDs that LoadFromLangFile reads back. Empty
		/// texts are still written.
		/// </summary>
		public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
		{
			strPrefix += Name + "_";
			oCallback.SendMessage("Exporting " + Name + " " + EQuestionType.EnumToString(EQuestionType.Enum.OPEN_END) + " text");
			oLangFile.AddTransUnit(strPrefix + "Header1", Header1Text.Text);
			oLangFile.AddTransUnit(strPrefix + "Header2", Header2Text.Text);
			oLangFile.AddTransUnit(strPrefix + "BodyText", QuestionText.Text);
			oLangFile.AddTransUnit(strPrefix + "Footer", FooterText.Text);
			oLangFile.AddTransUnit(strPrefix + "Error", ErrorString);
			oLangFile.AddTransUnit(strPrefix + "HtmlHead", HtmlHead);
			if (CallJavaScript)
				oLangFile.AddTransUnit(strPrefix + "JavaScript", JavaScript);

		}

		/// <summary>
		/// The formatted texts, skips and print settings are copied through their own Clone
		/// methods. Strings and value fields are assigned directly. Skips is assigned through the
		/// property setter.
		/// </summary>
		public override COpenEndQuestion Clone()
		{
			return new COpenEndQuestion
			{
				CallJavaScript = CallJavaScript,
				ErrorString = ErrorString,
				FooterText = FooterText.Clone(),
				Header1Text = Header1Text.Clone(),
				Header2Text = Header2Text.Clone(),
				HtmlHead = HtmlHead,
				JavaScript = JavaScript,
				JavaScriptCallOrder = JavaScriptCallOrder,
				MaxChars = MaxChars,
				MinChars = MinChars,
				Name = Name,
				QuestWidth = QuestWidth,
				Width = Width,
				Height = Height,
				Required = Required,
				MultiLine = MultiLine,
				QuestionText = QuestionText.Clone(),
				Skips = m_oSkips.Clone(),
				QuestionPS = QuestionPS.Clone()
			};
		}

		/// <summary>
		/// Strips what a preview or test run should not enforce: the error text, the custom
		/// JavaScript call and all skips. This changes the question it is called on, so it is meant
		/// for the copy placed in the preview or test study.
		/// </summary>
		public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
		{
			ErrorString = "";
			CallJavaScript = false;
			Skips.RemoveAll();
		}

		public void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
		{
			PreparePreviewStudy(oOrigStudy, oTestStudy);
		}

		/// <summary>
		/// Defaults: multi-line, required, 1 to 3000 characters, JavaScript off with AFTER as its
		/// call order, and every string empty rather than null, so the non-empty checks elsewhere
		/// can compare with "" safely.
		/// </summary>
		public COpenEndQuestion()
		{
			CallJavaScript = false;
			JavaScriptCallOrder = EJavaScriptCallOrder.Enum.AFTER;
			MultiLine = true;
			Required = true;
			MaxChars = 3000;
			MinChars = 1;
			Width = "";
			Height = "";
			QstOffset = 0;
			FooterText = new CFormattedText();
			Header1Text = new CFormattedText();
			Header2Text = new CFormattedText();
			QuestionPS = new CPrintSettings();
			QuestionText = new CFormattedText();
			m_oSkips = new CSkipArray();
			ErrorString = "";
			HtmlHead = "";
			JavaScript = "";
			Name = "";
			QuestWidth = "";
		}

		/// <summary>
		/// The keys written here must match those read by the serialization constructor. The skip
		/// list is stored under "m_oSkips".
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("CallJavaScript", CallJavaScript);
			info.AddValue("JavaScriptCallOrder", JavaScriptCallOrder);
			info.AddValue("MultiLine", MultiLine);
			info.AddValue("Required", Required);
			info.AddValue("MaxChars", MaxChars);
			info.AddValue("MinChars", MinChars);
			info.AddValue("Width", Width);
			info.AddValue("Height", Height);
			info.AddValue("QstOffset", QstOffset);
			info.AddValue("FooterText", FooterText);
			info.AddValue("Header1Text", Header1Text);
			info.AddValue("Header2Text", Header2Text);
			info.AddValue("QuestionPS", QuestionPS);
			info.AddValue("QuestionText", QuestionText);
			info.AddValue("m_oSkips", m_oSkips);
			info.AddValue("ErrorString", ErrorString);
			info.AddValue("HtmlHead", HtmlHead);
			info.AddValue("JavaScript", JavaScript);
			info.AddValue("Name", Name);
			info.AddValue("QuestWidth", QuestWidth);
		}

		/// <summary>
		/// Adds a conversion note naming this question whenever it has any JavaScript, whether or
		/// not CallJavaScript is set.
		/// </summary>
		private void HandleConvertCustomJavaScriptVerify(CStudyFile oStudyFile)
		{
			if (JavaScript != "")
				oStudyFile.AddConversionNote(string.Format(StudyConversionStrings.STR_WARN_JAVASCRIPT_VERIFY, Name));
		}

		/// <summary>
		/// Restores every field written by GetObjectData, under the same keys.
		/// </summary>
		public COpenEndQuestion(SerializationInfo info, StreamingContext context)
		{
			CallJavaScript = info.GetBoolean("CallJavaScript");
			JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)info.GetValue("JavaScriptCallOrder", typeof(EJavaScriptCallOrder.Enum));
			MultiLine = info.GetBoolean("MultiLine");
			Required = info.GetBoolean("Required");
			MaxChars = info.GetInt32("MaxChars");
			MinChars = info.GetInt32("MinChars");
			Width = info.GetString("Width");
			Height = info.GetString("Height");
			QstOffset = info.GetInt32("QstOffset");
			FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
			Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
			Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
			QuestionPS = (CPrintSettings)info.GetValue("QuestionPS", typeof(CPrintSettings));
			QuestionText = (CFormattedText)info.GetValue("QuestionText", typeof(CFormattedText));
			m_oSkips = (CSkipArray)info.GetValue("m_oSkips", typeof(CSkipArray));
			ErrorString = info.GetString("ErrorString");
			HtmlHead = info.GetString("HtmlHead");
			JavaScript = info.GetString("JavaScript");
			Name = info.GetString("Name");
			QuestWidth = info.GetString("QuestWidth");
		}
		public EDataCategory.Enum Category
		{
			get { return EDataCategory.Enum.OPEN_END; }
		}

		public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
		{
			return null;
		}

		/// <summary>
		/// The symbol of this question's data column (Name plus any loop suffix): text, MaxChars wide
		/// when widths are fixed, labelled as the upload symbols label it.
		/// </summary>
		public CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap)
		{
			// The name is used exactly as given. Unlike the upload delegate, no recode map is
			// applied here.
			CExportSymbol oExportSym = new CExportSymbol { Name = strExportName, ExportType = EExportType.Enum.STRING };
			if (oProfile.FixedWidths)
				oExportSym.Width = MaxChars;
			oExportSym.VariableLabel = GetExportVariableLabel(oProfile, strExportName);
			return oExportSym;
		}

		/// <summary>
		/// Builds the label as strExportName, " - ", then each text chosen by the label-source
		/// flags followed by a space. For example, "Q5" with HEADER1 and QUESTION set, header
		/// "Intro" and question "Why?" gives "Q5 - Intro Why? ". HTML is stripped after joining
		/// when the job asks for it.
		/// </summary>
		private string GetExportVariableLabel(ICreateExportSymbols oJob, string strExportName)
		{
			string strLabel = strExportName + " - ";
			if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER1))
				strLabel += Header1Text.Text + " ";
			if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER2))
				strLabel += Header2Text.Text + " ";
			if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.QUESTION))
				strLabel += QuestionText.Text + " ";
			if (oJob.StripHtmlFromLabels)
				strLabel = GlobalMethods.StripHtml(strLabel);
			return strLabel;
		}
	}
}
