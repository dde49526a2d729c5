/*
 * Models a semantic differential survey question: a row list on each side, optional anchor text
 * that supplies the scale points, and a radio or slider response. It carries these settings
 * through binary serialization, clipboard XML, the line-based study file, language files and the
 * printed study report. GetQstObject and GetQstObjectForPageListSection turn the settings into
 * question-script objects, and StudyVerify appends configuration errors to a result collection.
 * LoadUploadSymbols makes one upload symbol per left-side parent list item, and each symbol
 * carries a delegate that later builds its export variable, with or without a recode map. Lists
 * are held only by name and are resolved through a list manager when needed, so list edits reach
 * the question through DoesMessageInvalidate and HandleActionMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.Xml.Linq;
using BRASATEC.Data;
using BRASATEC.Data.Legacy;
using System.Data.SQLite;
using System.IO;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Binary serialization is custom: GetObjectData writes named values and the constructor taking
	/// SerializationInfo reads them back, so a property added to one must be added to the other.
	/// </summary>
	[Serializable()]
	public class CSemanticDiffQuestion : DataClipboardModel<CSemanticDiffQuestion>, IQuestion, IClipboardXml, IDataOwner, ISerializable, ITranslatable, IPrintStudy
	{
		/// <summary>
		/// Written as the first line of the question's study file block by Save; Load throws for
		/// any other number.
		/// </summary>
		private const int CurrentVersion = 1;

		/// <summary>
		/// Value of the version attribute written by GetElement. SetElement compares it as a string
		/// and skips the XML on any mismatch.
		/// </summary>
		private const string ClipboardXmlCurrentVersion = "1";

		/// <summary>
		/// Root element name for clipboard XML. ElementName returns it and SetElement requires it.
		/// </summary>
		public const string ClipboardXmlElementName = "semanticDifferentialQuestion";

		/// <summary>
		/// Prefix for the variable names Name_1, Name_2 and so on, for translation IDs and for
		/// verification messages. It is also compared against the editing question's name so that
		/// the question's own list edits are ignored.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Written as the offset entry of the page list section object.
		/// </summary>
		public int QstOffset { get; set; }

		/// <summary>
		/// Print settings. Their Checked flag decides whether PrintToFile prints anything unless
		/// forced, and they supply and receive the tree view node.
		/// </summary>
		public CPrintSettings QuestionPS { get; set; }

		/// <summary>
		/// Pre and post skips. They are split by type for the page list section, cleared for
		/// preview and test studies, and sent every action message.
		/// </summary>
		public CSkipArray Skips { get; set; }

		public CFormattedText Header1Text { get; set; }

		public CFormattedText Header2Text { get; set; }

		public CFormattedText FooterText { get; set; }

		/// <summary>
		/// Name of the left row list, resolved through a list manager. Its parent list's item count
		/// sets how many variables and upload symbols exist. Deleting that list sets this to an
		/// empty string.
		/// </summary>
		public string LeftSideList { get; set; }

		/// <summary>
		/// Name of the right row list. Its items pair with the left items by index when variable
		/// labels are built.
		/// </summary>
		public string RightSideList { get; set; }
		
		public CFormattedText LeftSideFormat { get; set; }

		public CFormattedText RightSideFormat { get; set; }

		public bool DisplayAnchorText { get; set; }

		/// <summary>
		/// Name of the anchor list. Preview copying, GetUsedLists, rename, delete, the list-use
		/// check, the main verification and printing look at it only while DisplayAnchorText is
		/// true. Upload symbols, GetValueLabels and the custom handle range check use it whenever
		/// CustomScalePointValues is false.
		/// </summary>
		public string AnchorTextList { get; set; }

		public CFormattedText AnchorTextFormat { get; set; }

		/// <summary>
		/// When true, the two scale point value strings below give the ends of the scale. When
		/// false, the anchor list size gives the range 1..Count.
		/// </summary>
		public bool CustomScalePointValues { get; set; }

		/// <summary>
		/// Expression for the left end of the scale. It is verified as a numeric expression, passed
		/// through ScriptMethods.STEP into left_value, and saved as a text block.
		/// </summary>
		public string LeftSideScalePointValue { get; set; }

		public string RightSideScalePointValue { get; set; }

		public bool RequireResponse { get; set; }

		public bool RandomizeRowListItems { get; set; }

		public bool RandomizeColumnLists { get; set; }

		public bool RandomizeColumnListItems { get; set; }

		public string QuestWidth { get; set; }

		public string LeftRightColWidth { get; set; }

		public string CellBorder { get; set; }

		public string CellPadding { get; set; }

		public string AltColor1 { get; set; }

		public string AltColor2 { get; set; }

		public bool Slider { get; set; }

		/// <summary>
		/// DEFAULT writes no handle position to the script object. CUSTOM takes its value from
		/// CustomSliderHandleStartPosition.
		/// </summary>
		public EStartPosition.Enum SliderHandleStartPosition { get; set; }

		/// <summary>
		/// Expression for a CUSTOM handle start. It is range-checked in StudyVerify only when it is
		/// a plain integer.
		/// </summary>
		public string CustomSliderHandleStartPosition { get; set; }

		public string SliderHandleColor { get; set; }

		public string SliderBarColor { get; set; }

		public bool SliderBarRoundedCorners { get; set; }

		public string SliderHandleGraphic { get; set; }

		/// <summary>
		/// Custom error text. When it is not empty it is passed through ScriptMethods.ESTEP into
		/// errtxt, and it is exported to and imported from language files.
		/// </summary>
		public string ErrorString { get; set; }

		public string HtmlHead { get; set; }

		public bool CallJavaScript { get; set; }

		/// <summary>
		/// Printed as before or after other verification, and written lowercased as call_order when
		/// CallJavaScript is set.
		/// </summary>
		public EJavaScriptCallOrder.Enum JavaScriptCallOrder { get; set; }

		public string JavaScript { get; set; }

		/// <summary>
		/// Gives each property a non-null starting value, either an empty string or a fresh
		/// sub-object. This lets later code compare strings with "" and call into the sub-objects
		/// without null checks, and lets SetElement and Load fill the existing sub-objects in
		/// place. Anchor text, required response, the slider and rounded slider corners start on.
		/// </summary>
		public CSemanticDiffQuestion()
			: base()
		{
			Name = "";
			QstOffset = 0;
			QuestionPS = new CPrintSettings();
			Skips = new CSkipArray();
			Header1Text = new CFormattedText();
			Header2Text = new CFormattedText();
			FooterText = new CFormattedText();
			LeftSideList = "";
			RightSideList = "";
			LeftSideFormat = new CFormattedText();
			RightSideFormat = new CFormattedText();
			DisplayAnchorText = true;
			AnchorTextList = "";
			AnchorTextFormat = new CFormattedText();
			CustomScalePointValues = false;
			LeftSideScalePointValue = "";
			RightSideScalePointValue = "";
			RequireResponse = true;
			RandomizeRowListItems = false;
			RandomizeColumnLists = false;
			RandomizeColumnListItems = false;
			QuestWidth = "";
			LeftRightColWidth = "";
			CellBorder = "";
			CellPadding = "";
			AltColor1 = "";
			AltColor2 = "";
			Slider = true;
			SliderHandleStartPosition = EStartPosition.Enum.DEFAULT;
			CustomSliderHandleStartPosition = "";
			SliderHandleColor = "";
			SliderBarColor = "";
			SliderBarRoundedCorners = true;
			SliderHandleGraphic = "";
			ErrorString = "";
			HtmlHead = "";
			CallJavaScript = false;
			JavaScriptCallOrder = EJavaScriptCallOrder.Enum.AFTER;
			JavaScript = "";
		}

		/// <summary>
		/// Keys must match those written in GetObjectData. A missing key throws on deserialization.
		/// </summary>
		public CSemanticDiffQuestion(SerializationInfo info, StreamingContext context)
		{
			// SerializationInfo is keyed by name, so the order of these reads need not follow
			// GetObjectData. Each key and its stored type must match, though.
			QstOffset = info.GetInt32("QstOffset");
			QuestionPS = (CPrintSettings)info.GetValue("QuestionPS", typeof(CPrintSettings));
			Skips = (CSkipArray)info.GetValue("Skips", typeof(CSkipArray));
			Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
			Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
			FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
			LeftSideFormat = (CFormattedText)info.GetValue("LeftSideFormat", typeof(CFormattedText));
			RightSideFormat = (CFormattedText)info.GetValue("RightSideFormat", typeof(CFormattedText));
			AnchorTextFormat = (CFormattedText)info.GetValue("AnchorTextFormat", typeof(CFormattedText));
			DisplayAnchorText = info.GetBoolean("DisplayAnchorText");
			CustomScalePointValues = info.GetBoolean("CustomScalePointValues");
			RequireResponse = info.GetBoolean("RequireResponse");
			RandomizeRowListItems = info.GetBoolean("RandomizeRowListItems");
			RandomizeColumnLists = info.GetBoolean("RandomizeColumnLists");
			RandomizeColumnListItems = info.GetBoolean("RandomizeColumnListItems");
			Slider = info.GetBoolean("Slider");
			SliderBarRoundedCorners = info.GetBoolean("SliderBarRoundedCorners");
			CallJavaScript = info.GetBoolean("CallJavaScript");
			Name = info.GetString("Name");
			AnchorTextList = info.GetString("AnchorTextList");
			LeftSideList = info.GetString("LeftSideList");
			RightSideList = info.GetString("RightSideList");
			LeftSideScalePointValue = info.GetString("LeftSideScalePointValue");
			RightSideScalePointValue = info.GetString("RightSideScalePointValue");
			QuestWidth = info.GetString("QuestWidth");
			LeftRightColWidth = info.GetString("LeftRightColWidth");
			CellBorder = info.GetString("CellBorder");
			CellPadding = info.GetString("CellPadding");
			AltColor1 = info.GetString("AltColor1");
			AltColor2 = info.GetString("AltColor2");
			CustomSliderHandleStartPosition = info.GetString("CustomSliderHandleStartPosition");
			SliderHandleColor = info.GetString("SliderHandleColor");
			SliderBarColor = info.GetString("SliderBarColor");
			SliderHandleGraphic = info.GetString("SliderHandleGraphic");
			ErrorString = info.GetString("ErrorString");
			HtmlHead = info.GetString("HtmlHead");
			JavaScript = info.GetString("JavaScript");
			// Enum values come back through GetValue with their enum type, matching the boxed enum
			// values written by GetObjectData.
			JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)info.GetValue("JavaScriptCallOrder", typeof(EJavaScriptCallOrder.Enum));
			SliderHandleStartPosition = (EStartPosition.Enum)info.GetValue("SliderHandleStartPosition", typeof(EStartPosition.Enum));
		}

		#region Properties

		/// <summary>
		/// Same value as NumCiWQuests, recomputed from the current lists on each read.
		/// </summary>
		public int CiWSize
		{
			get { return NumCiWQuests; }
		}

		/// <summary>
		/// Explicit interface members forward to the public auto-properties, so both views share
		/// one value.
		/// </summary>
		int IQuestion.QstOffset
		{
			set { QstOffset = value; }
			get { return QstOffset; }
		}

		public bool IsClipboardable
		{
			get { return true; }
		}

		string IQuestion.Name
		{
			set { Name = value; }
			get { return Name; }
		}

		/// <summary>
		/// Fixed type tag. It also selects the type number and type name used in the script object,
		/// the verifiers and the printout.
		/// </summary>
		public EQuestionType.Enum QuestionType
		{
			get { return EQuestionType.Enum.SEMANTIC_DIFF; }
		}

		CSkipArray IQuestion.Skips
		{
			set { Skips = value; }
			get { return Skips; }
		}

		/// <summary>
		/// Counts the rows shown by the question. A list name that does not resolve to a parent
		/// list counts as 0 for that side, so two unresolved names give 0.
		/// </summary>
		public int NumCiWQuests
		{
			get
			{
				// The list manager is fetched from the global event manager under the listener
				// name CListManager, not taken from a CStudy.
				CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
				CPredefinedList oParentList;

				uint uiSide1Count = 0;
				oParentList = oListMgr.GetParentListByName(LeftSideList);
				if (oParentList != null)
				{
					uiSide1Count = Convert.ToUInt32(oParentList.Count);
					// Other-specify entries are added on top of the parent list's item count for
					// this side.
					uiSide1Count += Convert.ToUInt32(oParentList.OtherSpecifyIndexes.Count());
				}

				uint uiSide2Count = 0;
				oParentList = oListMgr.GetParentListByName(RightSideList);
				if (oParentList != null)
				{
					uiSide2Count = Convert.ToUInt32(oParentList.Count);
					uiSide2Count += Convert.ToUInt32(oParentList.OtherSpecifyIndexes.Count());
				}

				// The row count is the larger of the two sides, each counted as parent list items
				// plus other-specify entries. For example, 5 items and 1 other-specify on the left
				// against 4 on the right gives 6.
				return Convert.ToInt32( Math.Max(uiSide1Count, uiSide2Count) );
			}
		}

		#endregion

		/// <summary>
		/// Sub-objects are copied through their own Clone methods. Strings and enums are assigned
		/// directly, since they are immutable or value types.
		/// </summary>
		public override CSemanticDiffQuestion Clone()
		{
			return new CSemanticDiffQuestion()
			{
				Name = Name,
				QstOffset = QstOffset,
				QuestionPS = QuestionPS.Clone(),
				Skips = Skips.Clone(),
				Header1Text = Header1Text.Clone(),
				Header2Text = Header2Text.Clone(),
				FooterText = FooterText.Clone(),
				LeftSideList = LeftSideList,
				RightSideList = RightSideList,
				LeftSideFormat = LeftSideFormat.Clone(),
				RightSideFormat = RightSideFormat.Clone(),
				DisplayAnchorText = DisplayAnchorText,
				AnchorTextList = AnchorTextList,
				AnchorTextFormat = AnchorTextFormat.Clone(),
				CustomScalePointValues = CustomScalePointValues,
				LeftSideScalePointValue = LeftSideScalePointValue,
				RightSideScalePointValue = RightSideScalePointValue,
				RequireResponse = RequireResponse,
				RandomizeRowListItems = RandomizeRowListItems,
				RandomizeColumnLists = RandomizeColumnLists,
				RandomizeColumnListItems = RandomizeColumnListItems,
				QuestWidth = QuestWidth,
				LeftRightColWidth = LeftRightColWidth,
				CellBorder = CellBorder,
				CellPadding = CellPadding,
				AltColor1 = AltColor1,
				AltColor2 = AltColor2,
				Slider = Slider,
				SliderHandleStartPosition = SliderHandleStartPosition,
				CustomSliderHandleStartPosition = CustomSliderHandleStartPosition,
				SliderHandleColor = SliderHandleColor,
				SliderBarColor = SliderBarColor,
				SliderBarRoundedCorners = SliderBarRoundedCorners,
				SliderHandleGraphic = SliderHandleGraphic,
				ErrorString = ErrorString,
				HtmlHead = HtmlHead,
				CallJavaScript = CallJavaScript,
				JavaScriptCallOrder = JavaScriptCallOrder,
				JavaScript = JavaScript
			};
		}

		/// <summary>
		/// Changes this instance as well as the preview study: the JavaScript flag and all skips
		/// are lost on the question it is called on.
		/// </summary>
		public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
		{
			// Preview and test copies never run the custom JavaScript and drop all skips. Any list
			// the question refers to is copied into the preview study if it is missing there.
			CallJavaScript = false;

			// A list is copied only when the preview study lacks one of that name, so an existing
			// same-named list in the preview study is kept. If the original study has no such list
			// either, nothing is added.
			if (oPreviewStudy.ListManager.GetListByName(LeftSideList) == null)
			{
				IList oOrigList = oOrigStudy.ListManager.GetListByName(LeftSideList);
				if (oOrigList != null)
				{
					oPreviewStudy.ListManager.Add(oOrigList.Clone());
				}
			}

			if (oPreviewStudy.ListManager.GetListByName(RightSideList) == null)
			{
				IList oOrigList = oOrigStudy.ListManager.GetListByName(RightSideList);
				if (oOrigList != null)
				{
					oPreviewStudy.ListManager.Add(oOrigList.Clone());
				}
			}

			// The anchor list is copied only when anchor text is displayed, matching GetUsedLists.
			if (DisplayAnchorText == true)
			{
				if (oPreviewStudy.ListManager.GetListByName(AnchorTextList) == null)
				{
					IList oOrigList = oOrigStudy.ListManager.GetListByName(AnchorTextList);
					if (oOrigList != null)
					{
						oPreviewStudy.ListManager.Add(oOrigList.Clone());
					}
				}
			}

			// Skips are cleared after the lists are handled. The list copying does not read the
			// skips, so the order of the two does not affect the result.
			Skips.RemoveAll();
		}

		/// <summary>
		/// A test study is prepared exactly like a preview study.
		/// </summary>
		public void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
		{
			// Shares every side effect of PreparePreviewStudy, including turning off
			// CallJavaScript on this question.
			PreparePreviewStudy(oOrigStudy, oTestStudy);
		}

		public override string ElementName
		{
			get { return ClipboardXmlElementName; }
		}

		/// <summary>
		/// SetElement finds children by element name, so child order here does not matter for
		/// reading. Booleans become "true" or "false", and enums are written through their names.
		/// QuestWidth is written under the element name questionWidth.
		/// </summary>
		public override XElement GetElement()
		{
			return new XElement(
				ClipboardXmlElementName,
				new XAttribute("version", ClipboardXmlCurrentVersion),
				new XElement("name", Name),
				QuestionPS.GetElement(),
				Skips.GetElement(),
				new XElement("header1Text", Header1Text.GetElement()),
				new XElement("header2Text", Header2Text.GetElement()),
				new XElement("footerText", FooterText.GetElement()),
				new XElement("leftSideList", LeftSideList),
				new XElement("rightSideList", RightSideList),
				new XElement("leftSideFormat", LeftSideFormat.GetElement()),
				new XElement("rightSideFormat", RightSideFormat.GetElement()),
				new XElement("displayAnchorText", DisplayAnchorText),
				new XElement("anchorTextList", AnchorTextList),
				new XElement("anchorTextFormat", AnchorTextFormat.GetElement()),
				new XElement("customScalePointValues", CustomScalePointValues),
				new XElement("leftSideScalePointValue", LeftSideScalePointValue),
				new XElement("rightSideScalePointValue", RightSideScalePointValue),
				new XElement("requireResponse", RequireResponse),
				new XElement("randomizeRowListItems", RandomizeRowListItems),
				new XElement("randomizeColumnLists", RandomizeColumnLists),
				new XElement("randomizeColumnListItems", RandomizeColumnListItems),
				new XElement("questionWidth", QuestWidth),
				new XElement("leftRightColWidth", LeftRightColWidth),
				new XElement("cellBorder", CellBorder),
				new XElement("cellPadding", CellPadding),
				new XElement("altColor1", AltColor1),
				new XElement("altColor2", AltColor2),
				new XElement("slider", Slider),
				new XElement("sliderHandleStartPosition", SliderHandleStartPosition),
				new XElement("customSliderHandleStartPosition", CustomSliderHandleStartPosition),
				new XElement("sliderHandleColor", SliderHandleColor),
				new XElement("sliderBarColor", SliderBarColor),
				new XElement("sliderBarRoundedCorners", SliderBarRoundedCorners),
				new XElement("sliderHandleGraphic", SliderHandleGraphic),
				new XElement("errorString", ErrorString),
				new XElement("htmlHead", HtmlHead),
				new XElement("callJavaScript", CallJavaScript),
				new XElement("javaScriptCallOrder", JavaScriptCallOrder),
				new XElement("javaScript", JavaScript)
				);
		}

		/// <summary>
		/// Most missing children throw instead of keeping defaults. The bool casts reject a null
		/// element, and the nested Element calls on the wrapper elements dereference the outer
		/// element.
		/// </summary>
		public override void SetElement(XElement xml)
		{
			// XML with another element name or version is ignored silently and leaves the current
			// values unchanged. A missing version attribute throws.
			if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
			{
				Name = XElementHelper.Text(xml.Element("name"));
				// The print settings and skips are read from children named printSettings and
				// skips, so the GetElement methods of those objects must write those names.
				QuestionPS.SetElement(xml.Element("printSettings"));
				Skips.SetElement(xml.Element("skips"));
				// GetElement wraps each formatted text in its own named element, so the
				// formattedText child of that wrapper is what gets read.
				Header1Text.SetElement(xml.Element("header1Text").Element("formattedText"));
				Header2Text.SetElement(xml.Element("header2Text").Element("formattedText"));
				FooterText.SetElement(xml.Element("footerText").Element("formattedText"));
				LeftSideList = XElementHelper.Text(xml.Element("leftSideList"));
				RightSideList = XElementHelper.Text(xml.Element("rightSideList"));
				LeftSideFormat.SetElement(xml.Element("leftSideFormat").Element("formattedText"));
				RightSideFormat.SetElement(xml.Element("rightSideFormat").Element("formattedText"));
				// The explicit bool conversion accepts the xsd forms such as true and false, and
				// throws on other text.
				DisplayAnchorText = (bool)xml.Element("displayAnchorText");
				AnchorTextList = XElementHelper.Text(xml.Element("anchorTextList"));
				AnchorTextFormat.SetElement(xml.Element("anchorTextFormat").Element("formattedText"));
				CustomScalePointValues = (bool)xml.Element("customScalePointValues");
				LeftSideScalePointValue = XElementHelper.Text(xml.Element("leftSideScalePointValue"));
				RightSideScalePointValue = XElementHelper.Text(xml.Element("rightSideScalePointValue"));
				RequireResponse = (bool)xml.Element("requireResponse");
				RandomizeRowListItems = (bool)xml.Element("randomizeRowListItems");
				RandomizeColumnLists = (bool)xml.Element("randomizeColumnLists");
				RandomizeColumnListItems = (bool)xml.Element("randomizeColumnListItems");
				QuestWidth = XElementHelper.Text(xml.Element("questionWidth"));
				LeftRightColWidth = XElementHelper.Text(xml.Element("leftRightColWidth"));
				CellBorder = XElementHelper.Text(xml.Element("cellBorder"));
				CellPadding = XElementHelper.Text(xml.Element("cellPadding"));
				AltColor1 = XElementHelper.Text(xml.Element("altColor1"));
				AltColor2 = XElementHelper.Text(xml.Element("altColor2"));
				Slider = (bool)xml.Element("slider");
				// Enums are written by name in GetElement, so they are parsed by name here;
				// renaming an enum member breaks existing clipboard data.
				SliderHandleStartPosition = (EStartPosition.Enum)Enum.Parse(typeof(EStartPosition.Enum), (string)xml.Element("sliderHandleStartPosition").Value);
				// A string cast of an absent element yields null, which ?? turns into an empty
				// string. This is the only optional child here.
				CustomSliderHandleStartPosition = (string)xml.Element("customSliderHandleStartPosition") ?? "";
				SliderHandleColor = XElementHelper.Text(xml.Element("sliderHandleColor"));
				SliderBarColor = XElementHelper.Text(xml.Element("sliderBarColor"));
				SliderBarRoundedCorners = (bool)xml.Element("sliderBarRoundedCorners");
				SliderHandleGraphic = XElementHelper.Text(xml.Element("sliderHandleGraphic"));
				ErrorString = XElementHelper.Text(xml.Element("errorString"));
				HtmlHead = XElementHelper.Text(xml.Element("htmlHead"));
				CallJavaScript = (bool)xml.Element("callJavaScript");
				// Enum.Parse is case-sensitive and throws ArgumentException for a name that is not
				// a member of the enum.
				JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)Enum.Parse(typeof(EJavaScriptCallOrder.Enum), (string)xml.Element("javaScriptCallOrder").Value);
				JavaScript = XElementHelper.Text(xml.Element("javaScript"));
			}
		}

		// EVENTHANDLER: Variable names limits
		public void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
		{
			// The lookup is repeated inside the check with the same argument, so only one null
			// test has any effect.
			CPredefinedList oChosenList = oListMgr.GetParentListByName(LeftSideList);
			if (oChosenList != null)
			{
				oChosenList = oListMgr.GetParentListByName(LeftSideList);
				if (oChosenList != null)
				{
					for (int i = 0; i < oChosenList.Count; i++)
					{
						// Variable names are Name_1..Name_n over the left-side parent list only.
						// They must stay in step with AddVariablesToSymbolTable and the upload
						// symbol names.
						StringBuilder sbText = new StringBuilder(Name + "_" + (i + 1));
						lstNames.Add(sbText.ToString());
					}
				}
			}
		}

		// EVENTHANDLER: Add variables to symbol table
		public void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
		{
			CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
			CPredefinedList oChosenList = oListMgr.GetParentListByName(LeftSideList);
			if (oChosenList != null)
			{
				oChosenList = oListMgr.GetParentListByName(LeftSideList);
				if (oChosenList != null)
				{
					for (int i = 0; i < oChosenList.Count; i++)
					{
						StringBuilder sbText = new StringBuilder(Name + "_" + (i + 1));
						// Each variable is registered under both the number type and the numeric
						// type.
						oTableBuilder.AddVarDef(sbText.ToString(), EIlType.Enum.NUMBER_TYPE);
						oTableBuilder.AddVarDef(sbText.ToString(), EIlType.Enum.NUMERIC);
					}
				}
			}
		}

		/// <summary>
		/// Returns the strongly typed deep copy made by the public Clone.
		/// </summary>
		IQuestion IQuestion.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Decides whether a list event affects this question. For item add, delete and move
		/// events, varArgs[0] is the editing question's name and varArgs[1] is the list name.
		/// DELETE_LISTS passes a list of names, and CHANGE_PARENT_LIST passes a single list name.
		/// For example, adding items to 'Brands' from question 'Q2' while LeftSideList is 'Brands'
		/// gives true. The same event from 'q1' when Name is 'Q1' gives false.
		/// </summary>
		public bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs)
		{
			bool bFlag;

			switch (enumMsg)
			{
				case EEventMessage.Enum.ADD_LIST_ITEMS:
					// List edits made by this question itself do not invalidate it; varArgs[0] is
					// the editing question's name, compared case-insensitively.
					bFlag = (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0 && IsListUsed(Convert.ToString(varArgs[1])));
					break;

				case EEventMessage.Enum.DELETE_LIST_ITEMS:
					bFlag = (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0 && IsListUsed(Convert.ToString(varArgs[1])));
					break;

				case EEventMessage.Enum.DELETE_LISTS:
					// True when any deleted list is, or is the parent of, one of this question's
					// lists. An empty list of names gives false.
					bFlag = ((IList<string>)varArgs[0]).Any(IsListUsed);
					break;

				case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
					bFlag = (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0 && IsListUsed(Convert.ToString(varArgs[1])));
					break;

				case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
					bFlag = (String.Compare(Convert.ToString(varArgs[0]), Name, StringComparison.OrdinalIgnoreCase) != 0 && IsListUsed(Convert.ToString(varArgs[1])));
					break;

				case EEventMessage.Enum.CHANGE_PARENT_LIST:
					// A parent list change has no editing-question name, so it is checked on list
					// use alone.
					bFlag = IsListUsed(Convert.ToString(varArgs[0]));
					break;

				default:
					bFlag = false;
					break;
			}

			return bFlag;
		}

		public void GetAdditionalNames(List<string> oManagedNames, CLongArray oNameTypes)
		{
		}

		/// <summary>
		/// Returns the left and right names first and then the anchor name, so the result has two
		/// or three entries.
		/// </summary>
		public List<string> GetUsedLists()
		{
			// Unused names may be empty strings, and the anchor list is reported only while anchor
			// text is shown.
			List<string> lstList = new List<string>() { LeftSideList, RightSideList };
			if (DisplayAnchorText == true)
			{
				lstList.Add(AnchorTextList);
			}
			return lstList;
		}

		/// <summary>
		/// For RENAME_LIST, varArgs[0] is the old list name and varArgs[1] the new one. For
		/// DELETE_LISTS, varArgs[0] is a list of names.
		/// </summary>
		public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs)
		{
		    switch (enumMsg)
			{
				case EEventMessage.Enum.RENAME_LIST:
					HandleRenameList(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
					break;

				case EEventMessage.Enum.DELETE_LISTS:
					// Each deleted name clears every list reference that matches it.
					foreach(var strListName in (IList<string>)varArgs[0])
						this.HandleDeleteList(Convert.ToString(strListName));
					break;
			}

			// Skips receive every action message, including those not handled above.
			Skips.HandleActionMessage(enumMsg, varArgs);
		}

		void IQuestion.PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
		{
			this.PreparePreviewStudy(oOrigStudy, oPreviewStudy);
		}

		public void RenameAdditionalNames(Hashtable oNames)
		{
		}

		#region ISerializable Members

		/// <summary>
		/// Keys must match the ones read by the deserializing constructor. Enums are stored as
		/// boxed enum values, not as integers.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("QstOffset", QstOffset);
			info.AddValue("QuestionPS", QuestionPS);
			info.AddValue("Skips", Skips);
			info.AddValue("Header1Text", Header1Text);
			info.AddValue("Header2Text", Header2Text);
			info.AddValue("FooterText", FooterText);
			info.AddValue("LeftSideFormat", LeftSideFormat);
			info.AddValue("RightSideFormat", RightSideFormat);
			info.AddValue("AnchorTextFormat", AnchorTextFormat);
			info.AddValue("DisplayAnchorText", DisplayAnchorText);
			info.AddValue("CustomScalePointValues", CustomScalePointValues);
			info.AddValue("RequireResponse", RequireResponse);
			info.AddValue("RandomizeRowListItems", RandomizeRowListItems);
			info.AddValue("RandomizeColumnLists", RandomizeColumnLists);
			info.AddValue("RandomizeColumnListItems", RandomizeColumnListItems);
			info.AddValue("Slider", Slider);
			info.AddValue("SliderBarRoundedCorners", SliderBarRoundedCorners);
			info.AddValue("CallJavaScript", CallJavaScript);
			info.AddValue("Name", Name);
			info.AddValue("AnchorTextList", AnchorTextList);
			info.AddValue("LeftSideList", LeftSideList);
			info.AddValue("RightSideList", RightSideList);
			info.AddValue("LeftSideScalePointValue", LeftSideScalePointValue);
			info.AddValue("RightSideScalePointValue", RightSideScalePointValue);
			info.AddValue("QuestWidth", QuestWidth);
			info.AddValue("LeftRightColWidth", LeftRightColWidth);
			info.AddValue("CellBorder", CellBorder);
			info.AddValue("CellPadding", CellPadding);
			info.AddValue("AltColor1", AltColor1);
			info.AddValue("AltColor2", AltColor2);
			info.AddValue("CustomSliderHandleStartPosition", CustomSliderHandleStartPosition);
			info.AddValue("SliderHandleColor", SliderHandleColor);
			info.AddValue("SliderBarColor", SliderBarColor);
			info.AddValue("SliderHandleGraphic", SliderHandleGraphic);
			info.AddValue("ErrorString", ErrorString);
			info.AddValue("HtmlHead", HtmlHead);
			info.AddValue("JavaScript", JavaScript);
			info.AddValue("JavaScriptCallOrder", JavaScriptCallOrder);
			info.AddValue("SliderHandleStartPosition", SliderHandleStartPosition);
		}

		#endregion

		/// <summary>
		/// Tells callers that GetQstObject produces a script object for this question.
		/// </summary>
		public bool HasQstObject
		{
			get { return true; }
		}

		/// <summary>
		/// Builds the SemanticDiff script object. Optional entries are added only when a setting
		/// differs from its default, for example when a string is not empty or a flag is on.
		/// Numeric expressions go through ScriptMethods.STEP and text through ScriptMethods.ESTEP
		/// with the given symbol tables. The format objects, alternate colors, headers and footer
		/// are always added at the end.
		/// </summary>
		public IQstItem GetQstObject(CSymbolTables oSymbolTables)
		{
			CListManager oListMgr = (CListManager)(CGlobalVariables.Singleton.EventManager.GetListener("CListManager"));
			CQstItemFactory qf = new CQstItemFactory();

			CQstObject oQstObj = new CQstObject
			{
				QstType = "SemanticDiff",
			};

			// The left list drives by default; the check below swaps the roles only when the right
			// list is constructed.
			string strList = LeftSideList;
			string strMirrorList = RightSideList;
			string strDriverPos = "left";
			// The side whose list is constructed drives the rows and the other side mirrors it.
			// Verification allows at most one constructed side, so the left side drives when
			// neither is constructed. GetListByName must return a list for RightSideList here.
			if (oListMgr.GetListByName(RightSideList).ListType == EListType.Enum.CONSTRUCTED)
			{
				strList = RightSideList;
				strMirrorList = LeftSideList;
				strDriverPos = "right";
			}
			oQstObj.AddItem("list_name", qf.GetNewString(strList));
			oQstObj.AddItem("mirror_list", qf.GetNewString(strMirrorList));
			oQstObj.AddItem("driver_list_position", qf.GetNewString(strDriverPos));

			// The same Slider flag selects the type here and, further down, whether slider options
			// are built.
			string strType = "radio";
			if (Slider)
				strType = "slider";
			oQstObj.AddItem("type", qf.GetNewString(strType));

			// Without custom values no left_value or right_value entry is written.
			if (CustomScalePointValues)
			{
				oQstObj.AddItem("left_value", qf.GetNewString(ScriptMethods.STEP(LeftSideScalePointValue, oSymbolTables)));
				oQstObj.AddItem("right_value", qf.GetNewString(ScriptMethods.STEP(RightSideScalePointValue, oSymbolTables)));
			}
			// The anchor list name is passed without a check that it resolves; StudyVerify reports
			// a missing list.
			if (DisplayAnchorText)
			{
				oQstObj.AddItem("anchor_list", qf.GetNewString(AnchorTextList));
			}

			if (Slider)
			{
				CQstObject oQstSubObj = new CQstObject();
				// A DEFAULT start position writes no handle_position entry, so the script's own
				// default applies.
				if (SliderHandleStartPosition != EStartPosition.Enum.DEFAULT)
				{
					// The position is written as the lowercased name that
					// EStartPosition.EnumToString gives.
					oQstSubObj.AddItem("handle_position", qf.GetNewString(EStartPosition.EnumToString(SliderHandleStartPosition).ToLower()));
				}
				if (SliderHandleStartPosition == EStartPosition.Enum.CUSTOM)
				{
					oQstSubObj.AddItem("handle_custom_position", qf.GetNewString(ScriptMethods.STEP(CustomSliderHandleStartPosition, oSymbolTables)));
				}
				if (SliderHandleColor != "")
				{
					oQstSubObj.AddItem("handle_color", qf.GetNewString(SliderHandleColor));
				}
				if (SliderHandleGraphic != "")
				{
					oQstSubObj.AddItem("handle_graphic", qf.GetNewString(ScriptMethods.ESTEP(SliderHandleGraphic, oSymbolTables)));
				}
				if (SliderBarColor != "")
				{
					oQstSubObj.AddItem("bar_color", qf.GetNewString(SliderBarColor));
				}
				if (SliderBarRoundedCorners == false)
				{
					// The flag is inverted: 1 is written only when rounded corners are turned off.
					oQstSubObj.AddItem("remove_rounded_corners", qf.GetNewLong(1));
				}
				// The Slider sub-object is attached only when at least one slider option differs
				// from the defaults.
				if (oQstSubObj.ItemCount > 0)
				{
					oQstSubObj.QstType = "Slider";
					oQstObj.AddItem("slider_options", oQstSubObj);
				}
			}

			// The two flip flags are independent here and both may be written, while the printout
			// shows only one.
			if (RandomizeColumnLists)
			{
				oQstObj.AddItem("rand_flip_sides", qf.GetNewLong(1));
			}
			if (RandomizeColumnListItems)
			{
				oQstObj.AddItem("rand_flip_items", qf.GetNewLong(1));
			}

			// Layout values are passed as they were entered, without script processing, unlike
			// HtmlHead, ErrorString and the JavaScript code.
			if (QuestWidth != "")
			{
				oQstObj.AddItem("quest_width", qf.GetNewString(QuestWidth));
			}
			if (LeftRightColWidth != "")
			{
				oQstObj.AddItem("label_width", qf.GetNewString(LeftRightColWidth));
			}
			if (CellBorder != "")
			{
				oQstObj.AddItem("border", qf.GetNewString(CellBorder));
			}
			if (CellPadding != "")
			{
				oQstObj.AddItem("cellpadding", qf.GetNewString(CellPadding));
			}

			// The Jscript sub-object is attached whenever CallJavaScript is set, even if the code
			// text is empty.
			if (CallJavaScript)
			{
				CQstObject oQstSubObj = new CQstObject
				{
					QstType = "Jscript",
				};
				oQstSubObj.AddItem("call_order", qf.GetNewString(EJavaScriptCallOrder.EnumToString(JavaScriptCallOrder).ToLower()));
				oQstSubObj.AddItem("code", qf.GetNewString(ScriptMethods.ESTEP(JavaScript, oSymbolTables)));

				oQstObj.AddItem("js_custom", oQstSubObj);
			}

			if (HtmlHead != "")
			{
				oQstObj.AddItem("head_tag", qf.GetNewString(ScriptMethods.ESTEP(HtmlHead, oSymbolTables)));
			}

			// Flags are written as the long value 1; a flag that is off is simply absent.
			if (RequireResponse)
			{
				oQstObj.AddItem("required", qf.GetNewLong(1));
			}

			if (RandomizeRowListItems)
			{
				// Row randomization is written only when neither side is a constructed list.
				if (oListMgr.GetListByName(LeftSideList).ListType != EListType.Enum.CONSTRUCTED &&
					oListMgr.GetListByName(RightSideList).ListType != EListType.Enum.CONSTRUCTED)
				{
					oQstObj.AddItem("rand_resp_opts", qf.GetNewLong(1));
				}
			}

			if (ErrorString != "")
			{
				oQstObj.AddItem("errtxt", qf.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));
			}

			oQstObj.AddItem("anchor_labels_format", AnchorTextFormat.GetQstObjectPostFormat(oSymbolTables));
			oQstObj.AddItem("left_labels_format", LeftSideFormat.GetQstObjectPostFormat(oSymbolTables));
			oQstObj.AddItem("right_labels_format", RightSideFormat.GetQstObjectPostFormat(oSymbolTables));
			oQstObj.AddItem("alt_colors", qf.GetNewAltColors(AltColor1, AltColor2));
			oQstObj.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
			oQstObj.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
			oQstObj.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));

			return oQstObj;
		}

		/// <summary>
		/// Builds the named Quest entry that places this question in a page list. It holds its
		/// name, type number and offset, plus pre and post skips when there are any.
		/// </summary>
		public IQstItem GetQstObjectForPageListSection(CSymbolTables oSymbolTables)
		{
			CQstItemFactory qf = new CQstItemFactory();

			CQstNamedObject oQstNamedObj = new CQstNamedObject
			{
				Name = "$authlib::GlobalQuestNameLookup{\"" + Name + "\"}",
				QstType = "Quest",
			};
			oQstNamedObj.AddItem("name", qf.GetNewString(Name));
			oQstNamedObj.AddItem("type", qf.GetNewLong(EQuestionType.EnumToQstNum(EQuestionType.Enum.SEMANTIC_DIFF)));
			oQstNamedObj.AddItem("offset", qf.GetNewOffset(QstOffset));
			// GetSkips returns the skips of one type. An empty array adds no entry, so questions
			// without skips carry no pre_skip or post_skip.
			CSkipArray oSkipArray = Skips.GetSkips(ESkipType.Enum.PRE_SKIP);
			if (oSkipArray.Count > 0)
			{
				oQstNamedObj.AddItem("pre_skip", oSkipArray.GetQstObject(oSymbolTables));
			}
			oSkipArray = Skips.GetSkips(ESkipType.Enum.POST_SKIP);
			if (oSkipArray.Count > 0)
			{
				oQstNamedObj.AddItem("post_skip", oSkipArray.GetQstObject(oSymbolTables));
			}

			return oQstNamedObj;
		}

		// EVENTHANDLER: Run-Time Verify
		public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lQuestionIdx, int lPage, CVerifyResultCollection oResults)
		{
			// Appends each problem found to oResults and keeps going, so one call can report many
			// errors. Lists are resolved through the study's own list manager. Messages are
			// prefixed "Question 'Name' - " and then the area checked.
			string strHandle = "Question '" + Name + "' - ";

			Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, strHandle + "Header 1 - ");

			Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, strHandle + "Header 2 - ");

			FooterText.StudyVerify(oStudy, oSymbolTables, oResults, strHandle + "Footer - ");

			CListManager oListMgr = oStudy.ListManager;

			// Left side list

			IList oList = oListMgr.GetListByName(LeftSideList);
			if (oList != null)
			{
				// The list is checked for emptiness before the first-page rule, and both checks
				// can add errors.
				CListManager.CheckEmptyQuestionList(oList, Name, oResults);

				// First page questions may not use constructed lists except in preview mode.
				if (lPage == 1)
				{
					if (oList.ListType == EListType.Enum.CONSTRUCTED)
					{
						if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
						{
							oResults.Add(new CVerifyResult(CVerifyResult.EType.ERROR, strHandle + "Left-Side List - Questions on the first page may not use either constructed lists or randomized predefined lists."));
						}
					}
				}
			}
			else
			{
				oResults.Add(new CVerifyResult(CVerifyResult.EType.ERROR, strHandle + "Left-Side List - A list must be specified."));
			}

			// Right side list

			oList = oListMgr.GetListByName(RightSideList);
			if (oList != null)
			{
				CListManager.CheckEmptyQuestionList(oList, Name, oResults);

				// The first-page rule is skipped in preview mode, so a preview of a first-page
				// question with a constructed list verifies cleanly.
				if (lPage == 1)
				{
					if (oList.ListType == EListType.Enum.CONSTRUCTED)
					{
						if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
						{
							oResults.Add(new CVerifyResult(CVerifyResult.EType.ERROR, strHandle + "Right-Side List - Questions on the first page may not use either constructed lists or randomized predefined lists."));
						}
					}
				}
			}
			else
			{
				oResults.Add(new CVerifyResult(CVerifyResult.EType.ERROR, strHandle + "Right-Side List - A list must be specified."));
			}

			// validate response options

			IList oLSide = oListMgr.GetListByName(LeftSideList);
			// The lists are looked up again so this check works even when one side was reported
			// missing above. It runs only when both sides exist.
			IList oRSide = oListMgr.GetListByName(RightSideList);
			if (oLSide != null && oRSide != null)
			{
				if (oLSide.ListType == EListType.Enum.CONSTRUCTED && oRSide.ListType == EListType.Enum.CONSTRUCTED)
				{
					oResults.Add(new CVerifyResult(CVerifyResult.EType.ERROR, strHandle + "Response Options - Either the left-side list or the right-side list may be a constructed list, but not both."));
				}
			}

			// Counts are compared on parent lists, so a constructed list is judged by the size of
			// the list it is built from.
			CPredefinedList oSidePredL = oListMgr.GetParentListByName(LeftSideList);
			CPredefinedList oSidePredR = oListMgr.GetParentListByName(RightSideList);
			if (oSidePredL != null && oSidePredR != null)
			{
				// Only item counts of the parent lists are compared. Other-specify entries are not
				// counted here, unlike in NumCiWQuests.
				if (oSidePredL.Count != oSidePredR.Count)
				{
					oResults.Add(new CVerifyResult(CVerifyResult.EType.ERROR, strHandle + "Response Options - The number of items in the left-side list (or parent list) and right-side list (or parent list) must be equal."));
				}
			}

			// Anchor text

			if (DisplayAnchorText == true)
			{
				oList = oListMgr.GetListByName(AnchorTextList);
				if (oList != null)
				{
					if (lPage == 1)
					{
						if (oList.ListType == EListType.Enum.CONSTRUCTED)
						{
							if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
							{
								oResults.Add(new CVerifyResult(CVerifyResult.EType.ERROR, strHandle + "Anchor Text List - Questions on the first page may not use either constructed lists or randomized predefined lists."));
							}
						}
					}
				}
				else
				{
					oResults.Add(new CVerifyResult(CVerifyResult.EType.ERROR, strHandle + "Anchor Text List - A list must be specified."));
				}
			}

			// Custom scale point expressions are verified only while they are in use; otherwise
			// their text is ignored.
			if (CustomScalePointValues == true)
			{
				ScriptMethods.VerifyNumericExpression(LeftSideScalePointValue, oSymbolTables, oResults, "Left-Side Custom Scale Point Value - ");
				ScriptMethods.VerifyNumericExpression(RightSideScalePointValue, oSymbolTables, oResults, "Right-Side Custom Scale Point Value - ");
			}

			// Accepts only whole numbers, with negatives allowed and no empty text or script. For
			// example, "-3" passes while "2.5", "" or an expression fail and skip the range check.
			NumericValidator oValidator = new NumericValidator()
			{
				AllowDecimal = false,
				AllowEmpty = false,
				AllowScript = false,
				AllowNegative = true,
			};

			if (Slider == true)
			{
				if (SliderHandleStartPosition == EStartPosition.Enum.CUSTOM)
				{
					ScriptMethods.VerifyNumericExpression(CustomSliderHandleStartPosition, oSymbolTables, oResults, "Custom Handle Start Position - ");

					// The range check runs only when the start position and both custom values are
					// plain integers. Script expressions are checked only by
					// VerifyNumericExpression above.
					oValidator.Text = CustomSliderHandleStartPosition;
					if (oValidator.Verify())
					{
						// The conversion follows a successful Verify, so the text is already known
						// to be an integer.
						int iCustom = Convert.ToInt32(oValidator.Text);

						if (CustomScalePointValues)
						{
							oValidator.Text = LeftSideScalePointValue;
							if (oValidator.Verify())
							{
								int iMinRange = Convert.ToInt32(oValidator.Text);

								oValidator.Text = RightSideScalePointValue;
								if (oValidator.Verify())
								{
									int iMaxRange = Convert.ToInt32(oValidator.Text);

									// Going to swap them to make the comparison easier
									if (iMinRange > iMaxRange)
									{
										int iTemp = iMinRange;
										iMinRange = iMaxRange;
										iMaxRange = iTemp;
									}

									if (iCustom < iMinRange || iCustom > iMaxRange)
									{
										oResults.Add(new CVerifyResult(CVerifyResult.EType.ERROR, strHandle + "Custom Handle Start Position - " + String.Format("The value must be between {0} and {1} (the range of Custom Saved Values).", iMinRange, iMaxRange)));
									}
								}
							}
						}
						else
						{
							// The anchor list sets the handle range here even when
							// DisplayAnchorText is false. A missing or empty anchor list skips the
							// range check.
							CPredefinedList oPredList = oListMgr.GetParentListByName(AnchorTextList);
							if ((oPredList != null) && (oPredList.Count > 0))
							{
								// Without custom values the handle position counts anchor list
								// entries from 1. For example, 7 anchors allows 1..7.
								if (iCustom < 1 || iCustom > oPredList.Count)
								{
									oResults.Add(new CVerifyResult(CVerifyResult.EType.ERROR, strHandle + "Custom Handle Start Position - " + String.Format("The value must be between 1 and {0} (the range of Scale Anchor Text List Values).", oPredList.Count)));
								}
							}
						}
					}
				}

				// The handle graphic is checked for script errors whatever the start position, as
				// long as the slider is on.
				ScriptMethods.VerifyScriptInText(SliderHandleGraphic, oSymbolTables, oResults, strHandle + "Handle Graphic - ");
			}

			// Skips must know their source question name before they are verified.
			Skips.SetSkipsFrom(Name);
			Skips.StudyVerify(oStudy, oSymbolTables, lQuestionIdx, lPage, oResults, strHandle);

			// The head tag and error text are always checked, and the JavaScript only while
			// CallJavaScript is set.
			ScriptMethods.VerifyScriptInText(HtmlHead, oSymbolTables, oResults, strHandle + "HTML <head> Tag - ");

			if (CallJavaScript)
				ScriptMethods.VerifyScriptInText(JavaScript, oSymbolTables, oResults, strHandle + "JavaScript - ");

			ScriptMethods.VerifyScriptInText(ErrorString, oSymbolTables, oResults, strHandle + "Error Text - ");
		}

		/// <summary>
		/// Symbols are added to oSymbolTable through CreateUploadSymbol, looked up through the
		/// global list manager. strLoopSuffix is appended to every symbol name; it defaults to
		/// empty outside loops.
		/// </summary>
		public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "")
		{
			CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

			CPredefinedList oResponseList = oListMgr.GetParentListByName(LeftSideList);
			CPredefinedList oRightList = oListMgr.GetParentListByName(RightSideList);
			CPredefinedList oScalePointList = null;
			// The anchor list only supplies scale points when custom scale point values are off;
			// otherwise the range comes from the custom expressions.
			if (CustomScalePointValues == false)
			{
				oScalePointList = oListMgr.GetParentListByName(AnchorTextList);
			}
			CreateUploadSymbol(strLoopSuffix, enumType, oResponseList, oRightList, oScalePointList, oSymbolTable, oCallback);
		}

		/// <summary>
		/// Each symbol gets its own verifier and its own argument array. Only the loop index and
		/// the list references differ between iterations.
		/// </summary>
		private void CreateUploadSymbol(string strLoopSuffix, ESymbolUse.Enum enumType, 
			CPredefinedList oResponseList, CPredefinedList oRightList, CPredefinedList oScalePointList, 
			ICollection<CUploadSymbol> oSymbolTable, IReportProgress oCallback)
		{
			// One upload symbol is made per left-side parent list item, named Name_1, Name_2 and
			// so on plus the loop suffix. oResponseList must not be null here.
			for (int i = 0; i < oResponseList.Count; i++)
			{
				CFieldVerifier oVerifier;

				// Custom scale point values are script expressions, so the range check is handed
				// to a script range verifier instead of a fixed numeric range.
				if (CustomScalePointValues == true)
					oVerifier = new CScriptRangeVerifier
					{
						FieldType = ZaldeVia.EQuestionType.EnumToString(this.QuestionType),
						Min = this.LeftSideScalePointValue,
						Max = this.RightSideScalePointValue
					};
				else
				{
					// With no anchor list the valid range collapses to 1..1.
					int maxValue = 1;
					if(oScalePointList != null)
						maxValue = oScalePointList.Count;
					oVerifier = new CRangeVerifier<long> 
					{ 
						FieldType = ZaldeVia.EQuestionType.EnumToString(this.QuestionType),
						Min = 1, 
						Max = maxValue
					};
				}

				// Every symbol is uploaded as an integer, can be generated, and points back to
				// this question as its owner.
				CUploadSymbol symbol = new CUploadSymbol
				{
					SymbolUse = enumType,
					Name = Name + "_" + (i + 1) + strLoopSuffix,
					UploadType = "int",
					IsGeneratable = true,
					Verifier = oVerifier,
					Owner = this
				};
				oCallback.SendMessage("Loading upload symbol " + symbol.Name);
				// The values the export delegate needs are captured in ToExportSymbolArgs and read
				// back from oValues. The order here must match the casts inside the delegate:
				// name, index, left list, right list, scale point list, loop suffix.
				symbol.ToExportSymbolArgs = new object[] { symbol.Name, i, oResponseList, oRightList, oScalePointList, strLoopSuffix };
				// The list references and the creation-time symbol name come from oValues, but
				// Name and GetVariableLabel are read from this question when the delegate runs.
				symbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
				{
					string strSymbolName = (string)oValues[0];
					int index = (int)oValues[1];
					CPredefinedList oResponseMap = (CPredefinedList)oValues[2];
					CPredefinedList oRightMap = (CPredefinedList)oValues[3];
					CPredefinedList oSPList = (CPredefinedList)oValues[4];
					string strLoopSuffix1 = (string)oValues[5];

					CExportSymbol oCurr = new CExportSymbol
						{
							ExportType = EExportType.Enum.NUMERIC,
						};

					// Without a recode map the row keeps its position number; for example, the
					// third row gives 3.
					int iRecodeValue = index + 1;
					if (oRecodeMap != null)
					{
						// With a recode map the exported variable name uses the recoded value of
						// the row item instead of its position, so a row recoded to 10 exports as
						// Name_10 even if it is the first row.
						iRecodeValue = oRecodeMap.GetRecodeValue(oResponseMap, Name, index).RecodeValue;
						// The loop suffix is recoded as well, so the export name is built only
						// from recoded parts.
						strLoopSuffix1 = oRecodeMap.RecodeLoopSuffix(Name, strLoopSuffix1);
						oCurr.Name = Name + "_" + iRecodeValue + strLoopSuffix1;
						// Returns the exported value and whether it is null. A record with no
						// value or an empty string counts as null.
						oCurr.DataCallback = delegate(BRASATEC.ZaldeVia.Data.RespondentRecord oRespRec)
						{
							string strValue = "";
							bool bNull = false;
							if (oRespRec.IsNull(strSymbolName) == false && oRespRec[strSymbolName].ToString() != "")
							{
								strValue = GlobalMethods.GetExportValue(oRespRec, strSymbolName);

								// With custom scale points oSPList is null, and the stored value
								// is exported as it is.
								if (oSPList != null)
								{
									// Stored responses are 1-based positions in the scale point
									// list, so 1 is subtracted to get the index for the recode
									// lookup. Int32.Parse throws if the stored value is not an
									// integer.
									strValue = oRecodeMap.GetRecodeValue(oSPList, Name, Int32.Parse(strValue) - 1).RecodeValue.ToString();
								}
							}
							else
							{
								bNull = true;
							}
							return new Tuple<string, bool>(strValue, bNull);
						};
					}
					else
					{
						// Without a recode map the export name equals the upload symbol name, and
						// no DataCallback is assigned here.
						oCurr.Name = strSymbolName;
					}
					if (oJob.FixedWidths == true)
					{
						// Width is the digit count of the scale point list size only when values
						// are written unrecoded; for example 12 anchors gives width 2. Recoded
						// values may be any integer, so a width of 9 is reserved.
						oCurr.Width = (oRecodeMap == null && oSPList != null) ? Convert.ToString(oSPList.Count).Length : 9;
					}
					string strPrefix = "";
					// Labels are paired by the left item's index, giving a prefix such as
					// "(Cheap)(Expensive)". StudyVerify requires both parent lists to hold the
					// same number of items.
					if (oRightMap != null)
						strPrefix = String.Format("({0})({1})", oResponseMap[index].Label, oRightMap[index].Label);
					oCurr.VariableLabel = GetVariableLabel(oCurr.Name, oJob, strPrefix);
					// The upload symbol name is tagged so the export variable can be traced back
					// to its stored data.
					oCurr.DataTags.Add(strSymbolName);

					// No value labels are set with custom scale points or an empty anchor list.
					if (oSPList != null && oSPList.Count > 0)
					{
						var ibmLabels = new SortedDictionary<int, CExportSymbol.SValueLabel>();
						for (int iSP = 0; iSP < oSPList.Count; iSP++)
						{
							if (oRecodeMap != null)
							{
								int iVal = oRecodeMap.GetRecodeValue(oSPList, Name, iSP).RecodeValue;
								// Several scale points can recode to the same value. Their labels
								// are then joined with "; " under one value label rather than
								// overwriting each other.
								if (ibmLabels.ContainsKey(iVal))
								{
									var valueLabel = ibmLabels[iVal];
									valueLabel.Label = valueLabel.Label + "; " + oSPList[iSP].Label;
								}
								else
								{
									ibmLabels[iVal] = new CExportSymbol.SValueLabel { Value = iVal, Label = oSPList[iSP].Label };
								}
							}
							else
							{
								// Without recoding, value labels are keyed by index and valued
								// 1..Count, matching the 1-based stored responses.
								ibmLabels[iSP] = new CExportSymbol.SValueLabel { Value = iSP + 1, Label = oSPList[iSP].Label };
							}
						}
						// The SortedDictionary makes the value labels come out in ascending value
						// order whatever order the recoded values arrived in.
						oCurr.ValueLabels = ibmLabels.Values.ToList();
					}

					// A semantic differential row always yields exactly one export variable.
					return new List<CExportSymbol> { oCurr };
				};
				oSymbolTable.Add(symbol);
			}
		}

		/// <summary>
		/// Builds "prefix - " followed by the parts the export job asks for. For example, prefix
		/// Q5_2, header 1 "Rate" and the HEADER1 and ADDITIONAL flags with "(Cheap)(Expensive)"
		/// give "Q5_2 - Rate (Cheap)(Expensive)". Each header adds a trailing space, and HTML is
		/// stripped last when requested.
		/// </summary>
		private string GetVariableLabel(string strSymbolPrefix, ICreateExportSymbols oJob, string strAdditionalText = "")
		{
			string strVariableLabel = strSymbolPrefix + " - ";
			if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER1))
			{
				strVariableLabel += Header1Text.Text + " ";
			}
			if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER2))
			{
				strVariableLabel += Header2Text.Text + " ";
			}
			if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.ADDITIONAL))
			{
				strVariableLabel += strAdditionalText;
			}
			if (oJob.StripHtmlFromLabels == true)
			{
				strVariableLabel = GlobalMethods.StripHtml(strVariableLabel);
			}
			return strVariableLabel;
		}

		// Study file

		public override void Load(CStudyFile oStudyFile)
		{
			// Only the current file version is accepted; any other version throws before the
			// conversion prompt is reached.
			int iVersion = oStudyFile.Stream.ReadLineInt32();

			// The reader is chosen as a delegate by version; with only the current version
			// accepted, it is always ReadStudyFileCurrentVersion.
			Action<CStudyFile> oStudyConverter;
			bool bShowConverter = true;

			if (iVersion == CurrentVersion)
			{
				oStudyConverter = this.ReadStudyFileCurrentVersion;
				bShowConverter = false;
			}
			else
			{
				// The message reports the stream's current line, which follows the version line
				// just read.
				throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}

			if (bShowConverter && !oStudyFile.ShouldConvert())
			{
				throw new StudyConversionCancelException("The study load has been canceled.");
			}

			oStudyConverter(oStudyFile);
		}

		/// <summary>
		/// Values that may hold scripts or HTML go through WriteTextBlock, and the rest through
		/// WriteLine. ErrorString is written with WriteLine.
		/// </summary>
		public override void Save(CStudyFile oStudyFile)
		{
			// Save and ReadStudyFileCurrentVersion must keep the same field order and the same
			// line versus text block choice. Adding a field needs a new version number.
			oStudyFile.Stream.WriteLine(CurrentVersion);

			oStudyFile.Stream.WriteLine(Name);
			QuestionPS.Save(oStudyFile);
			Skips.Save(oStudyFile);
			Header1Text.Save(oStudyFile);
			Header2Text.Save(oStudyFile);
			FooterText.Save(oStudyFile);
			oStudyFile.Stream.WriteLine(LeftSideList);
			oStudyFile.Stream.WriteLine(RightSideList);
			LeftSideFormat.Save(oStudyFile);
			RightSideFormat.Save(oStudyFile);
			oStudyFile.Stream.WriteLine(DisplayAnchorText);
			oStudyFile.Stream.WriteLine(AnchorTextList);
			AnchorTextFormat.Save(oStudyFile);
			oStudyFile.Stream.WriteLine(CustomScalePointValues);
			oStudyFile.Stream.WriteTextBlock(LeftSideScalePointValue);
			oStudyFile.Stream.WriteTextBlock(RightSideScalePointValue);
			oStudyFile.Stream.WriteLine(RequireResponse);
			oStudyFile.Stream.WriteLine(RandomizeRowListItems);
			oStudyFile.Stream.WriteLine(RandomizeColumnLists);
			oStudyFile.Stream.WriteLine(RandomizeColumnListItems);
			oStudyFile.Stream.WriteLine(QuestWidth);
			oStudyFile.Stream.WriteLine(LeftRightColWidth);
			oStudyFile.Stream.WriteLine(CellBorder);
			oStudyFile.Stream.WriteLine(CellPadding);
			oStudyFile.Stream.WriteLine(AltColor1);
			oStudyFile.Stream.WriteLine(AltColor2);
			oStudyFile.Stream.WriteLine(Slider);
			// Enums are stored as integers in the study file, so reordering enum members changes
			// what existing files load as.
			oStudyFile.Stream.WriteLine((int)SliderHandleStartPosition);
			oStudyFile.Stream.WriteTextBlock(CustomSliderHandleStartPosition);
			oStudyFile.Stream.WriteLine(SliderHandleColor);
			oStudyFile.Stream.WriteLine(SliderBarColor);
			oStudyFile.Stream.WriteLine(SliderBarRoundedCorners);
			oStudyFile.Stream.WriteTextBlock(SliderHandleGraphic);
			oStudyFile.Stream.WriteLine(ErrorString);
			oStudyFile.Stream.WriteTextBlock(HtmlHead);
			oStudyFile.Stream.WriteLine(CallJavaScript);
			oStudyFile.Stream.WriteLine((int)JavaScriptCallOrder);
			oStudyFile.Stream.WriteTextBlock(JavaScript);
		}

		/// <summary>
		/// Sub-objects load into the instances that already exist, so the constructor's fresh
		/// objects must be in place. Each read must match the write in Save at the same position.
		/// </summary>
		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			Name = oStudyFile.Stream.ReadLine();
			QuestionPS.Load(oStudyFile);
			Skips.Load(oStudyFile);
			Header1Text.Load(oStudyFile);
			Header2Text.Load(oStudyFile);
			FooterText.Load(oStudyFile);
			LeftSideList = oStudyFile.Stream.ReadLine();
			RightSideList = oStudyFile.Stream.ReadLine();
			LeftSideFormat.Load(oStudyFile);
			RightSideFormat.Load(oStudyFile);
			DisplayAnchorText = oStudyFile.Stream.ReadLineBoolean();
			AnchorTextList = oStudyFile.Stream.ReadLine();
			AnchorTextFormat.Load(oStudyFile);
			CustomScalePointValues = oStudyFile.Stream.ReadLineBoolean();
			LeftSideScalePointValue = oStudyFile.Stream.ReadTextBlock();
			RightSideScalePointValue = oStudyFile.Stream.ReadTextBlock();
			RequireResponse = oStudyFile.Stream.ReadLineBoolean();
			RandomizeRowListItems = oStudyFile.Stream.ReadLineBoolean();
			RandomizeColumnLists = oStudyFile.Stream.ReadLineBoolean();
			RandomizeColumnListItems = oStudyFile.Stream.ReadLineBoolean();
			QuestWidth = oStudyFile.Stream.ReadLine();
			LeftRightColWidth = oStudyFile.Stream.ReadLine();
			CellBorder = oStudyFile.Stream.ReadLine();
			CellPadding = oStudyFile.Stream.ReadLine();
			AltColor1 = oStudyFile.Stream.ReadLine();
			AltColor2 = oStudyFile.Stream.ReadLine();
			Slider = oStudyFile.Stream.ReadLineBoolean();
			// The integer is cast without a range check, so an unknown number yields an enum value
			// with no name.
			SliderHandleStartPosition = (EStartPosition.Enum)oStudyFile.Stream.ReadLineInt32();
			CustomSliderHandleStartPosition = oStudyFile.Stream.ReadTextBlock();
			SliderHandleColor = oStudyFile.Stream.ReadLine();
			SliderBarColor = oStudyFile.Stream.ReadLine();
			SliderBarRoundedCorners = oStudyFile.Stream.ReadLineBoolean();
			SliderHandleGraphic = oStudyFile.Stream.ReadTextBlock();
			ErrorString = oStudyFile.Stream.ReadLine();
			HtmlHead = oStudyFile.Stream.ReadTextBlock();
			CallJavaScript = oStudyFile.Stream.ReadLineBoolean();
			JavaScriptCallOrder = (EJavaScriptCallOrder.Enum)oStudyFile.Stream.ReadLineInt32();
			JavaScript = oStudyFile.Stream.ReadTextBlock();
		}

		/// <summary>
		/// Fixed data category reported to the data layer for this owner.
		/// </summary>
		public EDataCategory.Enum Category
	{
			get { return EDataCategory.Enum.SEMANTIC_DIFFERENTIAL; }
	}

		/// <summary>
		/// Creates the export symbol of one of this owner's upload symbols, the same one its
		/// ToExportSymbol delegate creates.
		/// </summary>
		public CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap)
		{
			// Rebuilds all of this question's upload symbols with EXPORT use and no loop suffix.
			// It then finds the requested one by case-insensitive name and runs its delegate with
			// its stored arguments.
			var oSymbols = new List<CUploadSymbol>();
			LoadUploadSymbols(oSymbols, new CoReportProgress(), ESymbolUse.Enum.EXPORT);
			CUploadSymbol oSymbol = oSymbols.Find(s => string.Equals(s.Name, strSymbolName, StringComparison.OrdinalIgnoreCase));
			return oSymbol.ToExportSymbol(oExportType, oRecodeMap, oSymbol.ToExportSymbolArgs)[0];
		}

		public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
	{
			// Custom scale points have no fixed labels, so null is returned.
			if (CustomScalePointValues)
		{
				return null;
		}
			
			// The anchor list is resolved through the global list manager. A missing or empty list
			// returns null, the same as custom scale points.
			var oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
			CPredefinedList oScalePointList = oListMgr.GetParentListByName(AnchorTextList);
			List<CExportSymbol.SValueLabel> oValueLabels = null;
			if (oScalePointList != null && oScalePointList.Count > 0)
			{
				oValueLabels = new List<CExportSymbol.SValueLabel>(new CExportSymbol.SValueLabel[oScalePointList.Count]);
				// Each iteration writes only its own preallocated slot, so the parallel loop does
				// not resize the list.
				Parallel.For(0, oScalePointList.Count,
					delegate(int i)
				{
						// Values run 1..Count in list order; for example, 4 anchors give values 1
						// to 4.
						oValueLabels[i] = new CExportSymbol.SValueLabel { Value = i + 1, Label = oScalePointList[i].Label };
				}
					);
			}
			return oValueLabels;
		}

		/// <summary>
		/// Only the header, footer, error, head tag and JavaScript texts are translated here. The
		/// IDs must match those written by SaveToLangFile; for example, prefix "S_" and Name "Q5"
		/// give "S_Q5_Header1". Each current text is passed to ImportLanguage along with its ID,
		/// and the returned string replaces it.
		/// </summary>
		public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
		{
			// The human-readable prefix is built before strPrefix changes, and is used in the
			// progress and problem messages ImportLanguage produces.
			strHrPrefix += "Question '" + Name + "' - ";
			// Translation IDs are prefixed by the question name, so renaming the question orphans
			// existing translations.
			strPrefix += Name + "_";

			Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header1", Header1Text.Text, strHrPrefix +
				"Header 1 Text - ", oLangFile, dictUnusedTransIds, oCallback);

			Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "Header2", Header2Text.Text, strHrPrefix +
				"Header 2 Text - ", oLangFile, dictUnusedTransIds, oCallback);

			FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "Footer", FooterText.Text, strHrPrefix +
				"Footer Text - ", oLangFile, dictUnusedTransIds, oCallback);

			ErrorString = GlobalMethods.ImportLanguage(strPrefix + "Error", ErrorString, strHrPrefix +
				"Error Text - ", oLangFile, dictUnusedTransIds, oCallback);

			HtmlHead = GlobalMethods.ImportLanguage(strPrefix + "HtmlHead", HtmlHead, strHrPrefix +
				"HTML <head> Tag - ", oLangFile, dictUnusedTransIds, oCallback);

			JavaScript = GlobalMethods.ImportLanguage(strPrefix + "JavaScript", JavaScript, strHrPrefix +
				"JavaScript - ", oLangFile, dictUnusedTransIds, oCallback);
		}

		/// <summary>
		/// Writes one translation unit per text with the same IDs LoadFromLangFile reads, including
		/// empty texts.
		/// </summary>
		public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
		{
			strPrefix += Name + "_";
			oCallback.SendMessage("Exporting " + Name + " " + EQuestionType.EnumToString(EQuestionType.Enum.SEMANTIC_DIFF) + " text");

			oLangFile.AddTransUnit(strPrefix + "Header1", Header1Text.Text);
			oLangFile.AddTransUnit(strPrefix + "Header2", Header2Text.Text);
			oLangFile.AddTransUnit(strPrefix + "Footer", FooterText.Text);
			oLangFile.AddTransUnit(strPrefix + "Error", ErrorString);
			oLangFile.AddTransUnit(strPrefix + "HtmlHead", HtmlHead);
			oLangFile.AddTransUnit(strPrefix + "JavaScript", JavaScript);
		}

		/// <summary>
		/// Adds exactly one node, taken from the print settings and named after the question, which
		/// SetTreeViewNodes later consumes.
		/// </summary>
		public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			CCheckTreeViewNode oQuestNode;

			oQuestNode = QuestionPS.GetCheckTreeViewNode();
			oQuestNode.Name = Name;

			colTreeViewNodes.Add(oQuestNode);
		}

		/// <summary>
		/// Prints sections in a fixed order: pre skips, headers, the three lists, scale point
		/// values, details, footer, post skips, error text, head tag and JavaScript. Optional
		/// sections depend on keys present in dictSettings.
		/// </summary>
		public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
		{
			if (QuestionPS.Checked == false && bForce == false)
			{
				return;
			}

			oFile.Header3("Question Name: " + Name);
			oFile.Label2("Type");
			oFile.WriteLine(EQuestionType.EnumToString(EQuestionType.Enum.SEMANTIC_DIFF));
			oFile.ShortSeparator();

			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC))
			{
				Skips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.PRE_SKIP, true);
			}

			bool bHeaderLabel = dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS);

			// Each non-empty header is preceded by a label when header labels are requested, or
			// else by a blank line.
			if (Header1Text.Text != "")
			{
				if (bHeaderLabel == true)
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
				if (bHeaderLabel == true)
				{
					oFile.Label1("Header 2");
				}
				else
				{
					oFile.WriteLine("");
				}

				oFile.WriteLine(Header2Text.Text);
			}

			CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

			// Left side list

			oFile.Label1("Left-Side List");
			// Lists are resolved through the global list manager. A missing list prints
			// "Undefined" as error text.
			IList oList = oListMgr.GetListByName(LeftSideList);
			if (oList == null)
			{
				oFile.ErrorText("Undefined");
				oFile.WriteLine("");
			}
			else
			{
				IPrintStudy oListPrCtrl = (IPrintStudy)oList;
				// The flag is added before and removed after each list print. Hashtable.Add throws
				// if the key is already present.
				dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW, null);    // Print list as short version if it's the second printing of the list - a work around for duplicate list printing when two different questions use the same list.
				oListPrCtrl.PrintToFile(oFile, dictSettings, true);
				dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW);
			}

			// Right side list

			oFile.Label1("Right-Side List");
			oList = oListMgr.GetListByName(RightSideList);
			if (oList == null)
			{
				oFile.ErrorText("Undefined");
				oFile.WriteLine("");
			}
			else
			{
				IPrintStudy oListPrCtrl = (IPrintStudy)oList;
				dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW, null);    // Print list as short version if it's the second printing of the list - a work around for duplicate list printing when two different questions use the same list.
				oListPrCtrl.PrintToFile(oFile, dictSettings, true);
				dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW);
			}

			// Anchor text

			if (DisplayAnchorText == true)
			{
				oFile.Label1("Anchor Text");
				oList = oListMgr.GetListByName(AnchorTextList);
				if (oList == null)
				{
					oFile.ErrorText("Undefined");
					oFile.WriteLine("");
				}
				else
				{
					IPrintStudy oListPrCtrl = (IPrintStudy)oList;
					dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW, null);    // Print list as short version if it's the second printing of the list - a work around for duplicate list printing when two different questions use the same list.
					oListPrCtrl.PrintToFile(oFile, dictSettings, true);
					dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW);
				}
			}

			// Custom values print as scripts; otherwise one fixed line states that anchor list
			// values are used.
			oFile.Label1("Scale Point Values");
			if (CustomScalePointValues == true)
			{
				oFile.Label2("Custom Left-Side Value");
				oFile.BRASATECScript(LeftSideScalePointValue);
				oFile.WriteLine("");
				oFile.Label2("Custom Right-Side Value");
				oFile.BRASATECScript(RightSideScalePointValue);
				oFile.WriteLine("");
			}
			else
			{
				oFile.WriteLine("Use Anchor Text List Values as Scale Point Values");
			}

			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS))
			{
				oFile.Label1("Additional Settings");
				oFile.Label2("Require response to each row");
				oFile.WriteLine(RequireResponse == true ? "YES" : "NO");
				oFile.Label2("Row Randomization");
				oFile.WriteLine(RandomizeRowListItems == true ? "YES" : "NO");
				oFile.Label2("Column Randomization");
				// Flipping whole lists takes precedence over flipping items in the printout.
				if (RandomizeColumnLists == true)
				{
					oFile.WriteLine("Randomize the Left/Right Display of the Lists");
				}
				else if (RandomizeColumnListItems == true)
				{
					oFile.WriteLine("Randomize the Left/Right Display of the List Items");
				}
				else
				{
					oFile.WriteLine("None");
				}
				oFile.Label2("Response Format");
				oFile.WriteLine(Slider == true ? "Slider" : "Radio Buttons");
				if (Slider == true)
				{
					oFile.Label2("Slider Handle Start Position");
					oFile.WriteLine(EStartPosition.EnumToString(SliderHandleStartPosition));
					if (SliderHandleStartPosition == EStartPosition.Enum.CUSTOM)
					{
						oFile.Label2("Slider Handle Custom Start Position");
						oFile.BRASATECScript(CustomSliderHandleStartPosition);
					}
				}
			}

			if (FooterText.Text != "")
			{
				if (bHeaderLabel == true)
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
				Skips.PrintToFile(oFile, dictSettings, bForce, ESkipType.Enum.POST_SKIP, true);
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
				if (CallJavaScript == true && JavaScript != "")
				{
					oFile.Label1("JavaScript Verification");
					oFile.Label2("Call Order");
					// Call orders other than BEFORE and AFTER print no call order line, though the
					// blank line and code still follow.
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
		}

		/// <summary>
		/// Removes the first node from the collection and returns true only when the print settings
		/// accept it.
		/// </summary>
		public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			bool bRetVal = false;
			// Consumes the first node, so callers must pass nodes in the same order
			// GetTreeViewNodes produced them.
			CCheckTreeViewNode oQuestNode = (CCheckTreeViewNode)colTreeViewNodes[0];

			colTreeViewNodes.RemoveAt(0);
			if (QuestionPS.SetCheckTreeViewNode(oQuestNode))
			{
				bRetVal = true;
			}

			return bRetVal;
		}

		#region Quest 5.2 functions
		/// <summary>
		/// Names are matched case-insensitively and every matching field is cleared; for example,
		/// the same list used on both sides empties both.
		/// </summary>
		private void HandleDeleteList(string strListName)
		{
			if (String.Compare(strListName, LeftSideList, StringComparison.OrdinalIgnoreCase) == 0)
			{
				LeftSideList = "";
			}
			if (String.Compare(strListName, RightSideList, StringComparison.OrdinalIgnoreCase) == 0)
			{
				RightSideList = "";
			}
			// The anchor list reference is cleared or renamed only while anchor text is displayed.
			// A hidden anchor list keeps its old name.
			if (DisplayAnchorText == true)
			{
				if (String.Compare(strListName, AnchorTextList, StringComparison.OrdinalIgnoreCase) == 0)
				{
					AnchorTextList = "";
				}
			}
		}

		/// <summary>
		/// Every reference that matches the old name case-insensitively takes the new name as
		/// given.
		/// </summary>
		private void HandleRenameList(string strOldName, string strNewName)
		{
			if (String.Compare(strOldName, LeftSideList, StringComparison.OrdinalIgnoreCase) == 0)
			{
				LeftSideList = strNewName;
			}
			if (String.Compare(strOldName, RightSideList, StringComparison.OrdinalIgnoreCase) == 0)
			{
				RightSideList = strNewName;
			}
			if (DisplayAnchorText == true)
			{
				if (String.Compare(strOldName, AnchorTextList, StringComparison.OrdinalIgnoreCase) == 0)
				{
					AnchorTextList = strNewName;
				}
			}
		}

		/// <summary>
		/// Uses the global list manager. The anchor list counts only while anchor text is
		/// displayed, matching GetUsedLists.
		/// </summary>
		private bool IsListUsed(string strListName)
		{
			CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

			// A list counts as used if it is one of the question's lists or their parent list.
			if (oListMgr.IsListOrIsParentList(strListName, LeftSideList))
			{
				return true;
			}
			if (oListMgr.IsListOrIsParentList(strListName, RightSideList))
			{
				return true;
			}
			if (DisplayAnchorText == true)
			{
				if (oListMgr.IsListOrIsParentList(strListName, AnchorTextList))
				{
					return true;
				}
			}

			return false;
		}
		#endregion
	}
}
