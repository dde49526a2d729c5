/*
 * Holds the settings of one ranking-type variable inside a grid question, where each cell is
 * ranked either by a typed number or by picking from a combo-box list. The settings are persisted
 * four ways: .NET binary serialization, a versioned clipboard XML element, a versioned line-based
 * study file, and a questionnaire object built for output. Multi-edit works in two steps.
 * CombineForMultiEdit merges several variables into one and marks any setting that differs with an
 * UNDEFINED status. SaveFromMultiEdit later copies back only the settings whose status is CHANGED.
 * Verification, upload/export symbol creation and printing read the same properties, and combo
 * lists are looked up by the ComboList name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Every setting has a matching MEV status property. The status is not part of the setting's
	/// value; it records the setting's role in a multi-edit session. Binary serialization goes
	/// through the special constructor and GetObjectData, which must use the same key names.
	/// </summary>
	[Serializable()]
	public class CGridVarRanking : DataClipboardModel<CGridVarRanking>, IGridVariable, IExtenderItem, IClipboardXml
	{
		#region Fields
		/// <summary>
		/// Save writes this number first. Load switches on its own local constant of the same
		/// value, so both must change together when the study-file layout changes.
		/// </summary>
		private const int CurrentVersion = 4;
		#endregion

		#region Constructors

		/// <summary>
		/// Starts every multi-edit status at NORMAL, so a fresh instance marks no setting as
		/// undefined or changed. ComboListType starts as PREDEFINED until PrepareForMultiEditDlg
		/// resolves the real list.
		/// </summary>
		public CGridVarRanking()
		{
			CellTextAlignMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			CellTextVAlignMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			ErrorStringMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			InputLabelMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			InputLabelPosMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			MinRankNumItemsMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			MaxRankNumItemsMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			RandRespOptsMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			RankAllItemsMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			ComboDefaultTextMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			ComboListMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			ComboListType = EListType.Enum.PREDEFINED;
			ComboListTypeMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			RankTypeMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			RequireResponseMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			VariableTypeMEVStatus = EMultiEditValueStatus.Enum.NORMAL;

			// RankAllItems defaults to true, so MinRankNumItems and MaxRankNumItems are ignored by
			// verification, the questionnaire object and printing until it is turned off. The
			// counts are strings because they are checked as numeric expressions, not just as
			// literal numbers.
			RandRespOpts = false;
			RankAllItems = true;
			RequireResponse = true;
			CellTextAlign = EAlign.Enum.DEFAULT;
			CellTextVAlign = EAlign.Enum.DEFAULT;
			InputLabelPos = EAlign.Enum.LEFT;
			RankType = ERankingType.Enum.NUMERIC;
			MinRankNumItems = "1";
			MaxRankNumItems = "5";
			ErrorString = "";
			InputLabel = "";
			ComboDefaultText = "";
			ComboList = "";
		}

		/// <summary>
		/// Reads back exactly the keys written by GetObjectData. SerializationInfo throws when a
		/// requested key is absent, so adding a property means adding its key in both places.
		/// </summary>
		public CGridVarRanking(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			CellTextAlignMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("CellTextAlignMEVStatus", typeof(EMultiEditValueStatus.Enum));
			CellTextVAlignMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("CellTextVAlignMEVStatus", typeof(EMultiEditValueStatus.Enum));
			ErrorStringMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("ErrorStringMEVStatus", typeof(EMultiEditValueStatus.Enum));
			InputLabelMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("InputLabelMEVStatus", typeof(EMultiEditValueStatus.Enum));
			InputLabelPosMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("InputLabelPosMEVStatus", typeof(EMultiEditValueStatus.Enum));
			MinRankNumItemsMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("MinRankNumItemsMEVStatus", typeof(EMultiEditValueStatus.Enum));
			MaxRankNumItemsMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("MaxRankNumItemsMEVStatus", typeof(EMultiEditValueStatus.Enum));
			RandRespOptsMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("RandRespOptsMEVStatus", typeof(EMultiEditValueStatus.Enum));
			RankAllItemsMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("RankAllItemsMEVStatus", typeof(EMultiEditValueStatus.Enum));
			ComboDefaultTextMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("ComboDefaultTextMEVStatus", typeof(EMultiEditValueStatus.Enum));
			ComboListMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("ComboListMEVStatus", typeof(EMultiEditValueStatus.Enum));
			ComboListType = (EListType.Enum)info.GetValue("ComboListType", typeof(EListType.Enum));
			ComboListTypeMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("ComboListTypeMEVStatus", typeof(EMultiEditValueStatus.Enum));
			RankTypeMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("RankTypeMEVStatus", typeof(EMultiEditValueStatus.Enum));
			RequireResponseMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("RequireResponseMEVStatus", typeof(EMultiEditValueStatus.Enum));
			VariableTypeMEVStatus = (EMultiEditValueStatus.Enum)info.GetValue("VariableTypeMEVStatus", typeof(EMultiEditValueStatus.Enum));

			RandRespOpts = info.GetBoolean("RandRespOpts");
			RankAllItems = info.GetBoolean("RankAllItems");
			RequireResponse = info.GetBoolean("RequireResponse");
			CellTextAlign = (EAlign.Enum)info.GetValue("CellTextAlign", typeof(EAlign.Enum));
			CellTextVAlign = (EAlign.Enum)info.GetValue("CellTextVAlign", typeof(EAlign.Enum));
			InputLabelPos = (EAlign.Enum)info.GetValue("InputLabelPos", typeof(EAlign.Enum));
			RankType = (ERankingType.Enum)info.GetValue("RankType", typeof(ERankingType.Enum));
			MinRankNumItems = info.GetString("MinRankNumItems");
			MaxRankNumItems = info.GetString("MaxRankNumItems");
			ErrorString = info.GetString("ErrorString");
			InputLabel = info.GetString("InputLabel");
			ComboDefaultText = info.GetString("ComboDefaultText");
			ComboList = info.GetString("ComboList");
		}
		#endregion

		#region Clipboard XML Serializable Model

		/// <summary>
		/// SetElement accepts only an element with this name and this version attribute. It
		/// silently ignores anything else, so changing either string makes older clipboard data
		/// unreadable.
		/// </summary>
		public const string ClipboardXmlElementName = "gridVarRanking";
		const string ClipboardXmlCurrentVersion = "1";
		public override string ElementName { get { return ClipboardXmlElementName; } }

		/// <summary>
		/// Enum properties are written as their member names through the element content's string
		/// form, which SetElement turns back with Enum.Parse. The MEV statuses and ComboListType
		/// are not part of the clipboard XML.
		/// </summary>
		public override XElement GetElement()
		{
			return new XElement(
				ClipboardXmlElementName,
				new XAttribute("version", ClipboardXmlCurrentVersion),
				new XElement("randomizeResponseOptions", RandRespOpts),
				new XElement("rankAllItems", RankAllItems),
				new XElement("requireResponse", RequireResponse),
				new XElement("cellTextAlign", CellTextAlign),
				new XElement("cellTextVAlign", CellTextVAlign),
				new XElement("inputLabelPos", InputLabelPos),
				new XElement("rankType", RankType),
				new XElement("minRankNumItems", MinRankNumItems),
				new XElement("maxRankNumItems", MaxRankNumItems),
				new XElement("errorString", ErrorString),
				new XElement("inputLabel", InputLabel),
				new XElement("comboDefaultText", ComboDefaultText),
				new XElement("comboList", ComboList)
			);
		}

		public override void SetElement(XElement xml)
		{
			// A mismatched name or version leaves every property unchanged. A missing version
			// attribute throws here, because Attribute returns null.
			if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
			{
				// The three boolean elements are required: the explicit bool conversion of a
				// missing XElement throws ArgumentNullException.
				RandRespOpts = (bool)xml.Element("randomizeResponseOptions");
				RankAllItems = (bool)xml.Element("rankAllItems");
				RequireResponse = (bool)xml.Element("requireResponse");
				// The four enum elements are optional. When one is absent, the property keeps its
				// current value instead of falling back to a default.
				XElement e;
				e = xml.Element("cellTextAlign");
				if (e != null) CellTextAlign = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), e.Value);
				e = xml.Element("cellTextVAlign");
				if (e != null) CellTextVAlign = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), e.Value);
				e = xml.Element("inputLabelPos");
				if (e != null) InputLabelPos = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), e.Value);
				e = xml.Element("rankType");
				if (e != null) RankType = (ERankingType.Enum)Enum.Parse(typeof(ERankingType.Enum), e.Value);
				// These six text elements are read through the Text extension. Each is expected to
				// be present in the element.
				MinRankNumItems = xml.Element("minRankNumItems").Text();
				MaxRankNumItems = xml.Element("maxRankNumItems").Text();
				ErrorString = xml.Element("errorString").Text();
				InputLabel = xml.Element("inputLabel").Text();
				ComboDefaultText = xml.Element("comboDefaultText").Text();
				ComboList = xml.Element("comboList").Text();
			}
		}
		#endregion

		#region IGridVariable Members
		/// <summary>
		/// Explicit IGridVariable members forward to the public auto-properties. Code that holds
		/// the variable as an interface therefore reads and writes the same state as code that
		/// holds the class.
		/// </summary>
		EAlign.Enum IGridVariable.CellTextAlign { get { return CellTextAlign; } set { CellTextAlign = value; } }
		EMultiEditValueStatus.Enum IGridVariable.CellTextAlignMEVStatus { get { return CellTextAlignMEVStatus; } set { CellTextAlignMEVStatus = value; } }
		EAlign.Enum IGridVariable.CellTextVAlign { get { return CellTextVAlign; } set { CellTextVAlign = value; } }
		EMultiEditValueStatus.Enum IGridVariable.CellTextVAlignMEVStatus { get { return CellTextVAlignMEVStatus; } set { CellTextVAlignMEVStatus = value; } }
		string IGridVariable.ErrorString { get { return ErrorString; } set { ErrorString = value; } }
		EMultiEditValueStatus.Enum IGridVariable.ErrorStringMEVStatus { get { return ErrorStringMEVStatus; } set { ErrorStringMEVStatus = value; } }
		string IGridVariable.InputLabel { get { return InputLabel; } set { InputLabel = value; } }
		EMultiEditValueStatus.Enum IGridVariable.InputLabelMEVStatus { get { return InputLabelMEVStatus; } set { InputLabelMEVStatus = value; } }
		EAlign.Enum IGridVariable.InputLabelPos { get { return InputLabelPos; } set { InputLabelPos = value; } }
		EMultiEditValueStatus.Enum IGridVariable.InputLabelPosMEVStatus { get { return InputLabelPosMEVStatus; } set { InputLabelPosMEVStatus = value; } }
		/// <summary>
		/// Required is read-only through this property. It reports RequireResponse, which is what
		/// LoadUploadSymbols tests when it appends "Required" to the field type.
		/// </summary>
		public bool Required { get { return RequireResponse; } }
		/// <summary>
		/// This value never changes. CombineForMultiEdit and SaveFromMultiEdit rely on it to decide
		/// whether another IGridVariable can be cast to CGridVarRanking.
		/// </summary>
		public EGridVariableType.Enum VariableType { get { return EGridVariableType.Enum.RANKING; } }
		EMultiEditValueStatus.Enum IGridVariable.VariableTypeMEVStatus { get { return VariableTypeMEVStatus; } set { VariableTypeMEVStatus = value; } }

		/// <summary>
		/// One status per editable setting. CombineForMultiEdit sets UNDEFINED where merged
		/// variables disagree, and SaveFromMultiEdit copies a value only when its status is
		/// CHANGED.
		/// </summary>
		public EMultiEditValueStatus.Enum CellTextAlignMEVStatus { get;set; }
		public EMultiEditValueStatus.Enum CellTextVAlignMEVStatus { get;set; }
		public EMultiEditValueStatus.Enum ErrorStringMEVStatus { get;set; }
		public EMultiEditValueStatus.Enum MinRankNumItemsMEVStatus { get;set; }
		public EMultiEditValueStatus.Enum MaxRankNumItemsMEVStatus { get;set; }
		public EMultiEditValueStatus.Enum InputLabelMEVStatus { get;set; }
		public EMultiEditValueStatus.Enum InputLabelPosMEVStatus { get;set; }
		public EMultiEditValueStatus.Enum RandRespOptsMEVStatus { get;set; }
		public EMultiEditValueStatus.Enum RankAllItemsMEVStatus { get;set; }
		public EMultiEditValueStatus.Enum ComboDefaultTextMEVStatus { get;set; }
		public EMultiEditValueStatus.Enum ComboListMEVStatus { get;set; }
		/// <summary>
		/// Cached type of the list named by ComboList, filled in by PrepareForMultiEditDlg. It
		/// travels only through binary serialization and CopySettings; it is not written to the
		/// study file or the clipboard XML.
		/// </summary>
		public EListType.Enum ComboListType { get;set; }
		public EMultiEditValueStatus.Enum ComboListTypeMEVStatus { get;set; }
		public EMultiEditValueStatus.Enum RequireResponseMEVStatus { get;set; }
		public EMultiEditValueStatus.Enum RankTypeMEVStatus { get;set; }
		public EMultiEditValueStatus.Enum VariableTypeMEVStatus { get;set; }
		public EAlign.Enum CellTextAlign { get;set; }
		public EAlign.Enum CellTextVAlign { get;set; }
		public string ErrorString { get;set; }
		public string InputLabel { get;set; }
		public EAlign.Enum InputLabelPos { get;set; }
		/// <summary>
		/// The rank counts are expression text, not integers. StudyVerify parses them only when
		/// GlobalMethods.IsDouble accepts them, and GetQstObject passes them through
		/// ScriptMethods.STEP.
		/// </summary>
		public string MinRankNumItems { get;set; }
		public string MaxRankNumItems { get;set; }
		public bool RandRespOpts { get;set; }
		public bool RankAllItems { get;set; }
		public string ComboDefaultText { get;set; }
		public string ComboList { get;set; }
		public bool RequireResponse { get;set; }
		public ERankingType.Enum RankType { get;set; }

		IGridVariable IGridVariable.Clone()
		{
			return Clone();
		}
		/// <summary>
		/// Builds a new variable holding the settings shared by this one and oVariable. Each
		/// setting that differs is left at the constructor default and marked UNDEFINED. When
		/// oVariable is also a ranking variable, the result is a CGridVarRanking and the
		/// ranking-specific settings are merged as well. Otherwise the result is a plain CGridVar
		/// and only the settings common to IGridVariable are merged. Neither input is modified.
		/// </summary>
		public IGridVariable CombineForMultiEdit(IGridVariable oVariable)
		{
			IGridVariable oReturnVariable;
			if(oVariable.VariableType == EGridVariableType.Enum.RANKING)
			{
				CGridVarRanking oReturnRanking=new CGridVarRanking();
				CGridVarRanking oJoinRanking=(CGridVarRanking)oVariable;
				// Example: MinRankNumItems "1" and "2" leave the result's MinRankNumItems at "1"
				// with status UNDEFINED. "3" and "3" copy "3" and keep status NORMAL.
				if(MinRankNumItems == oJoinRanking.MinRankNumItems)
					oReturnRanking.MinRankNumItems = MinRankNumItems;
				else
					oReturnRanking.MinRankNumItemsMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
				if(MaxRankNumItems == oJoinRanking.MaxRankNumItems)
					oReturnRanking.MaxRankNumItems = MaxRankNumItems;
				else
					oReturnRanking.MaxRankNumItemsMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;

				if(RandRespOpts == oJoinRanking.RandRespOpts)
					oReturnRanking.RandRespOpts = RandRespOpts;
				else
					oReturnRanking.RandRespOptsMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
				if(RankAllItems == oJoinRanking.RankAllItems)
					oReturnRanking.RankAllItems = RankAllItems;
				else
					oReturnRanking.RankAllItemsMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
				if(ComboDefaultText == oJoinRanking.ComboDefaultText)
					oReturnRanking.ComboDefaultText = ComboDefaultText;
				else
					oReturnRanking.ComboDefaultTextMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
				if(ComboList == oJoinRanking.ComboList)
					oReturnRanking.ComboList = ComboList;
				else
					oReturnRanking.ComboListMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
				// ComboListType only gives a meaningful comparison after PrepareForMultiEditDlg
				// has run on both variables.
				if(ComboListType == oJoinRanking.ComboListType)
					oReturnRanking.ComboListType = oJoinRanking.ComboListType;
				else
					oReturnRanking.ComboListTypeMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
				if(RankType == oJoinRanking.RankType)
					oReturnRanking.RankType = RankType;
				else
					oReturnRanking.RankTypeMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
				if(RequireResponse == oJoinRanking.RequireResponse)
					oReturnRanking.RequireResponse = RequireResponse;
				else
					oReturnRanking.RequireResponseMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;

				oReturnVariable=oReturnRanking;
			}
			else
			{
				// A ranking variable combined with another variable type cannot show ranking
				// settings, so only the common fields below are compared.
				oReturnVariable=(IGridVariable)new CGridVar();
			}

			// These comparisons go through the IGridVariable interface, so they apply to whichever
			// concrete type oReturnVariable has.
			if(CellTextAlign == oVariable.CellTextAlign)
				oReturnVariable.CellTextAlign = CellTextAlign;
			else
				oReturnVariable.CellTextAlignMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
			if(CellTextVAlign == oVariable.CellTextVAlign)
				oReturnVariable.CellTextVAlign = CellTextVAlign;
			else
				oReturnVariable.CellTextVAlignMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
			if(ErrorString == oVariable.ErrorString)
				oReturnVariable.ErrorString = ErrorString;
			else
				oReturnVariable.ErrorStringMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
			if(InputLabel == oVariable.InputLabel)
				oReturnVariable.InputLabel = InputLabel;
			else
				oReturnVariable.InputLabelMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
			if(InputLabelPos == oVariable.InputLabelPos)
				oReturnVariable.InputLabelPos = InputLabelPos;
			else
				oReturnVariable.InputLabelPosMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;

			return oReturnVariable;
		}

		void IGridVariable.CopySettings(IGridVariable oVariable)
		{
			CopySettings(oVariable);
		}

		/// <summary>
		/// For combo rankings, resolves ComboListType from the global list manager before the
		/// multi-edit dialog opens. A name that matches no list falls back to PREDEFINED. Numeric
		/// rankings leave ComboListType untouched.
		/// </summary>
		public void PrepareForMultiEditDlg()
		{
			if(RankType==ERankingType.Enum.COMBO)
			{
				// The list manager is fetched from the global event manager by its registered
				// listener name "CListManager". This is the same lookup used by GetQstObject,
				// PrintToFile and the export callbacks.
				CListManager oListManager=(CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
				IList oList = oListManager.GetListByName(ComboList);
				ComboListType = (oList == null) ? EListType.Enum.PREDEFINED : oList.ListType;
			}
		}

		/// <summary>
		/// Makes this variable usable inside a preview copy of the study. It clears the error text
		/// on this instance. For combo rankings, it copies the named list from the original study
		/// into the preview study when the preview lacks it.
		/// </summary>
		public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
		{
			ErrorString = "";

			if(RankType==ERankingType.Enum.COMBO)
			{
				// The list is cloned only when the preview study has no list of that name. This
				// keeps a list already present from being added twice when several variables share
				// one ComboList. A name missing from both studies is skipped.
				if(oPreviewStudy.ListManager.GetListByName(ComboList)==null)
				{
					IList oList = oOrigStudy.ListManager.GetListByName(ComboList);
					if(oList!=null)
						oPreviewStudy.ListManager.Add((IList)oList.Clone());
				}
			}
		}

		/// <summary>
		/// Applies the results of a multi-edit dialog. Only settings whose status in oVariable is
		/// CHANGED are copied, so settings left NORMAL or UNDEFINED keep each variable's own value.
		/// </summary>
		public void SaveFromMultiEdit(IGridVariable oVariable)
		{
			if(oVariable.CellTextAlignMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
				CellTextAlign = oVariable.CellTextAlign;
			if(oVariable.CellTextVAlignMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
				CellTextVAlign = oVariable.CellTextVAlign;
			if(oVariable.ErrorStringMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
				ErrorString = oVariable.ErrorString;
			if(oVariable.InputLabelMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
				InputLabel = oVariable.InputLabel;
			if(oVariable.InputLabelPosMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
				InputLabelPos = oVariable.InputLabelPos;

			// The cast relies on any variable reporting RANKING being a CGridVarRanking.
			// Ranking-specific settings are skipped when the edited variable is of another type.
			if(oVariable.VariableType == EGridVariableType.Enum.RANKING)
			{
				CGridVarRanking oRankingVar=(CGridVarRanking)oVariable;
				if(oRankingVar.MinRankNumItemsMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
					MinRankNumItems = oRankingVar.MinRankNumItems;
				if(oRankingVar.MaxRankNumItemsMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
					MaxRankNumItems = oRankingVar.MaxRankNumItems;

				if(oRankingVar.RandRespOptsMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
					RandRespOpts = oRankingVar.RandRespOpts;
				if(oRankingVar.RankAllItemsMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
					RankAllItems = oRankingVar.RankAllItems;
				if(oRankingVar.ComboDefaultTextMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
					ComboDefaultText = oRankingVar.ComboDefaultText;
				if(oRankingVar.ComboListMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
					ComboList = oRankingVar.ComboList;
				if(oRankingVar.RankTypeMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
					RankType = oRankingVar.RankType;
				if(oRankingVar.RequireResponseMEVStatus == EMultiEditValueStatus.Enum.CHANGED)
					RequireResponse = oRankingVar.RequireResponse;
			}
		}
		#endregion

		#region Expression Verification Functions
		/// <summary>
		/// Adds error results to oResults; it returns nothing. Checks cover: script text in the
		/// error string and input label, the rank counts against lNumSubVars (the number of items
		/// being ranked), the count expressions themselves, and, for combo rankings, the list's
		/// existence, a first-page rule, and the combo list size. Every result it adds has
		/// ErrorLevel 2.
		/// </summary>
		public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lPage, CVerifyResultCollection oResults, EGridDirection.Enum enumVariableDir, EListType.Enum enumSubVarListType, int lNumSubVars, string strErrorPrefix, string strQuestName)
		{
			int lNumItems=0;
			string strNumItemsName="";

			ScriptMethods.VerifyScriptInText(ErrorString, oSymbolTables, oResults, strErrorPrefix + "Error Text - ");
			ScriptMethods.VerifyScriptInText(InputLabel, oSymbolTables, oResults, strErrorPrefix + "Cell Input Labels - ");

			// The rank-count bounds are checked only when not every item is ranked and the item
			// count is known. Each count is parsed as an int only if IsDouble accepts it, so
			// expression text skips the comparison and is checked further down instead.
			if(RankAllItems==false&&lNumSubVars>0)
			{
				if(GlobalMethods.IsDouble(MaxRankNumItems, false))
				{
					// Example: MaxRankNumItems "6" with lNumSubVars 5 adds an error. "5" or "4"
					// adds none.
					if(int.Parse(MaxRankNumItems)>lNumSubVars)
					{
						CVerifyResult oResult=new CVerifyResult();
						oResult.ErrorLevel = 2;
						// When the variable runs in the ROWS direction, the message names the
						// Column list as the one that must hold enough items; otherwise it names
						// the Row list.
						if(enumVariableDir==EGridDirection.Enum.ROWS)
							oResult.ErrorMessage = strErrorPrefix + string.Format("The maximum number of items ranked must be less than or equal to the number of items in the {0} list (or parent list).", "Column");
						else
							oResult.ErrorMessage = strErrorPrefix + string.Format("The maximum number of items ranked must be less than or equal to the number of items in the {0} list (or parent list).", "Row");
						oResults.Add(oResult);
					}
				}
				if(GlobalMethods.IsDouble(MinRankNumItems, false))
				{
					if(int.Parse(MinRankNumItems)>lNumSubVars)
					{
						CVerifyResult oResult=new CVerifyResult();
						oResult.ErrorLevel = 2;
						if(enumVariableDir==EGridDirection.Enum.ROWS)
							oResult.ErrorMessage = strErrorPrefix + string.Format("The minimum number of items ranked must be less than or equal to the number of items in the {0} list (or parent list).", "Column");
						else
							oResult.ErrorMessage = strErrorPrefix + string.Format("The minimum number of items ranked must be less than or equal to the number of items in the {0} list (or parent list).", "Row");
						oResults.Add(oResult);
					}
				}
			}

			// This check runs whenever RankAllItems is false, even when lNumSubVars is 0 and the
			// bounds check above was skipped.
			if(RankAllItems==false)
			{
				ScriptMethods.VerifyNumericExpression(MinRankNumItems, oSymbolTables, oResults, strErrorPrefix + "Minimum Number of Items to Rank - ");
				ScriptMethods.VerifyNumericExpression(MaxRankNumItems, oSymbolTables, oResults, strErrorPrefix + "Maximum Number of Items to Rank - ");
			}

			// Combo checks look the list up in the study's own list manager rather than the global
			// one.
			if(RankType==ERankingType.Enum.COMBO)
			{
				CListManager oListManager=oStudy.ListManager;
				IList oList = oListManager.GetListByName(ComboList);
				if(oList!=null)
				{
					EListType.Enum enumListType=oList.ListType;
					// In preview mode, the first-page rule and the list-size checks are skipped;
					// only the missing-list and default-text checks apply.
					if(oStudy.StudyMode!=EStudyMode.Enum.PREVIEW)
					{
						// On page 1 a combo may not use a constructed list, or a predefined list
						// with RandRespOpts on.
						if(lPage==1 && (oList.ListType == EListType.Enum.CONSTRUCTED || (oList.ListType == EListType.Enum.PREDEFINED && RandRespOpts == true)))
							oResults.Add(new CVerifyResult() { ErrorLevel = 2, ErrorMessage = strErrorPrefix + "Combo Box Response Options - Questions on the first page may not use either constructed lists or randomized predefined lists." });
						// The size checks use the parent predefined list's Count, while
						// enumListType is the type of the named list itself.
						CPredefinedList oParentList=oListManager.GetParentListByName(oList.Name);
						if(oParentList!=null)
						{
							bool bCanVerify=false;
							// When every item is ranked, the combo must cover lNumSubVars items.
							// Otherwise the target is a numeric MaxRankNumItems. When that is an
							// expression, bCanVerify stays false and no size check runs.
							if(RankAllItems==true)
							{
								lNumItems=lNumSubVars;
								bCanVerify=true;
								if(enumVariableDir==EGridDirection.Enum.ROWS)
									strNumItemsName = string.Format("the number of items in the {0} list (or parent list).", "Column");
								else
									strNumItemsName = string.Format("the number of items in the {0} list (or parent list).", "Row");
							}
							else
							{
								if(GlobalMethods.IsDouble(MaxRankNumItems, false))
								{
									lNumItems=int.Parse(MaxRankNumItems);
									bCanVerify=true;
									strNumItemsName = "the maximum number of items to be ranked.";
								}
							}
							// Three pairings are checked, and any other pairing, such as both
							// lists constructed, adds nothing. Both predefined: sizes must be
							// equal. Combo predefined, items constructed: combo no larger. Combo
							// constructed, items predefined: combo no smaller. Example: 5 items
							// ranked in full with a 4-entry predefined parent list gives the "must
							// be equal" error.
							if(bCanVerify==true && enumListType==EListType.Enum.PREDEFINED && enumSubVarListType==EListType.Enum.PREDEFINED && oParentList.Count!=lNumItems)
								oResults.Add(new CVerifyResult() { ErrorLevel = 2, ErrorMessage = strErrorPrefix + "The number of combo box items must be equal to " + strNumItemsName });
							if(bCanVerify==true && enumListType==EListType.Enum.PREDEFINED && enumSubVarListType==EListType.Enum.CONSTRUCTED && oParentList.Count>lNumItems)
								oResults.Add(new CVerifyResult() { ErrorLevel = 2, ErrorMessage = strErrorPrefix + "The number of combo box items must be less than or equal to " + strNumItemsName });
							if(bCanVerify==true && enumListType==EListType.Enum.CONSTRUCTED && enumSubVarListType==EListType.Enum.PREDEFINED && oParentList.Count<lNumItems)
								oResults.Add(new CVerifyResult() { ErrorLevel = 2, ErrorMessage = strErrorPrefix + "The number of combo box items must be greater than or equal to " + strNumItemsName });
						}
					}

				}
				else
				{
					// An empty or unknown ComboList name adds this error in every study mode.
					oResults.Add(new CVerifyResult() { ErrorLevel = 2, ErrorMessage = strErrorPrefix + "Combo Box Response Options - A list must be specified." });
				}

				// The default text is script-checked for every combo ranking, whether or not its
				// list was found.
				ScriptMethods.VerifyScriptInText(ComboDefaultText, oSymbolTables, oResults, strErrorPrefix + "Combo Box Default Text - ");
			}

		}

		#endregion

		#region Upload/Export Functions
		/// <summary>
		/// Adds one upload symbol per item, for items 0 to lNumSubVars - 1. Each symbol is named
		/// from the grid's direction, name, the 1-based variable index and the 1-based item index.
		/// Each symbol is an integer with a rank verifier. It also carries two callbacks: one that
		/// builds its export symbol, and, for combo rankings, one that builds value labels.
		/// oSubVarsPList must hold at least lNumSubVars entries, since it is indexed by item.
		/// </summary>
		public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, CGridQuestion oOwner, int iVariableIdx, CPredefinedList oVarsPList, CPredefinedList oSubVarsPList, int lNumSubVars, string strLoopSuffix = "")
		{
			// Field type text such as the grid and ranking type names, followed by "\r\nRequired"
			// when a response is required. This text travels with the verifier.
			string strFieldType = EQuestionType.EnumToString(EQuestionType.Enum.GRID) +
				" " + EQuestionType.EnumToString(EQuestionType.Enum.RANKING);
			if ( this.Required )
				strFieldType += "\r\nRequired";

			// One verifier is shared by every item without an other-specify option. Min and Max
			// give the allowed rank values, 1 through the number of entries in oSubVarsPList.
			CRankVerifier oRankVerifier = new CRankVerifier();
			oRankVerifier.MinRank = this.MinRankNumItems;
			oRankVerifier.MaxRank = this.MaxRankNumItems;
			oRankVerifier.RankAll = this.RankAllItems;
			oRankVerifier.Min = 1;
			oRankVerifier.Max = oSubVarsPList.Count;
			oRankVerifier.FieldType = strFieldType;
			for (int i = 0; i < lNumSubVars; ++i)
			{
				bool bSpecify = oSubVarsPList[i].RespondentSpecify;
				// If there's an other specify, append the field type info
				CRankVerifier oSpecRankVerifier = null;
				// Items with an other-specify option get their own clone before the field type is
				// extended. Appending to the shared verifier would add "Other Specify" to every
				// later symbol as well.
				if (bSpecify)
				{
					oSpecRankVerifier = (CRankVerifier) oRankVerifier.Clone();
					oSpecRankVerifier.FieldType += "\r\nOther Specify";
				}

				CGridQuestion oGridOwner = oOwner;
				CUploadSymbol oSymbol = new CUploadSymbol()
				{
					SymbolUse = enumType,
					Name = ScriptMethods.GetGridVarName(oGridOwner.VariableDir, oGridOwner.Name, iVariableIdx + 1, i + 1) + strLoopSuffix,	// +1 is required to draw out 1-based index for name
					UploadType = "int",
					IsGeneratable = true,
					Verifier = oSpecRankVerifier ?? oRankVerifier,
					Owner = oGridOwner
				};

				oCallback.SendMessage("Loading upload symbol " + (oSymbol.Name));

				// The values the export callback needs are stored on the symbol in this fixed
				// order. The lambda reads them back by position (0 name, 1 variable list, 2 item
				// list, 3 variable index, 4 item index, 5 question, 6 loop suffix), so the two
				// must change together.
				oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, oVarsPList, oSubVarsPList, iVariableIdx, i, oGridOwner, strLoopSuffix };
				oSymbol.ToExportSymbol = (oJob, oRecodeMap, oValues) =>
				{
					string strSymbolName = (string)oValues[0];
					CPredefinedList oVarList = (CPredefinedList)oValues[1];
					CPredefinedList oSubVarList = (CPredefinedList)oValues[2];
					int iVarIdx = (int)oValues[3];
					int iSubVarIdx = (int)oValues[4];
					CGridQuestion oQuestion = (CGridQuestion)oValues[5];
					string strSuffix = (string)oValues[6];
					CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
					CExportSymbol oExportSymbol = new CExportSymbol();
					int iRowValue, iColValue;
					// The row and column numbers in the export name come from the question's
					// recode values rather than from the raw indexes.
					oQuestion.GetRecodeValues(oRecodeMap, iVarIdx, iSubVarIdx, oVarList, oSubVarList, out iRowValue, out iColValue);
					if (oRecodeMap != null)
						strSuffix = oRecodeMap.RecodeLoopSuffix(oQuestion.Name, strSuffix);
					// Example: question "Q5", row value 2, column value 3 and an empty suffix give
					// the export name "Q5_r2_c3".
					oExportSymbol.Name = oQuestion.Name + "_r" + iRowValue + "_c" + iColValue + strSuffix;
					CPredefinedList oComboPList = oListManager.GetParentListByName(ComboList);
					// The data callback that translates answers through the recode map is
					// installed only for combo rankings with a recode map and an existing parent
					// list for ComboList. In every other case the export symbol has no
					// DataCallback.
					if (RankType == ERankingType.Enum.COMBO && oRecodeMap != null && oComboPList != null)
					{
						oExportSymbol.DataCallback = oRespRec =>
						{
							string strValue = "";
							bool bMissing = false;
							// The stored answer is treated as 1-based and turned into a 0-based
							// position in the combo's parent list. For example, a stored 3 looks
							// up the recode value of entry index 2. A null answer exports an empty
							// string flagged as missing.
							if (!oRespRec.IsNull(strSymbolName))
								strValue = oRecodeMap.GetRecodeValue(oComboPList, oQuestion.Name, oRespRec.GetInt32(strSymbolName) - 1).RecodeValue.ToString();
							else
								bMissing = true;
							return Tuple.Create(strValue, bMissing);
						};
					}
					oExportSymbol.ExportType = EExportType.Enum.NUMERIC;
					// Fixed widths are 9 with a recode map. Without one, the width is the digit
					// count of the item total: 12 items give a width of 2.
					if (oJob.FixedWidths)
						oExportSymbol.Width = oRecodeMap != null ? 9 : oSubVarList.Count.ToString().Length;
					// The variable label combines the row and column labels, each followed by a
					// space, and is passed through GetVariableLabel for the job.
					oExportSymbol.VariableLabel = oQuestion.GetVariableLabel(oJob, oVarList[iVarIdx].Label + " " + oSubVarList[iSubVarIdx].Label + " ");
					oExportSymbol.DataTags.Add(strSymbolName);
					return new List<CExportSymbol> { oExportSymbol };
				};

				// Add combo box value-label symbols
				if (RankType == ERankingType.Enum.COMBO)
				{
					// The value-label callback reads the combo list name from the grid question's
					// own variable at the index in oArgs[3]. It does not use this instance's
					// ComboList. Labels are HTML-trimmed according to the job's
					// StripHtmlFromLabels setting.
					oSymbol.ValueLabels = (oJob, oRecodeMap, oArgs) =>
					{
						// check for loop...use the predefined list subvar that is in a parent list - might not be what should be exported but should not be null since parent exists
						CListManager oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
						// Positions 3 and 5 match the variable index and owning question in the
						// ToExportSymbolArgs layout above.
						int oValue = (int)oArgs[3];
						var ownQuestion = (CGridQuestion)oArgs[5];
						// this symbol does not span multiple variables, but span one specific predefined subvar list
						var question = ownQuestion.Variables[oValue] as CGridVarRanking;
						var list = oListManager.GetParentListByName(question.ComboList);
						// A missing or empty parent list yields null instead of an empty label
						// list.
						if (list != null && list.Count > 0)
						{
							// The sorted dictionary orders the returned labels by key: recode
							// value when a map is given, list position otherwise.
							var pListSet = new SortedDictionary<int, CExportSymbol.SValueLabel>();
							for (int k = 0; k < list.Count; k++)
							{
								if (oRecodeMap != null)
								{
									int recodeValue = oRecodeMap.GetRecodeValue(list, oOwner.Name, k).RecodeValue;
									if (pListSet.ContainsKey(recodeValue))
									{
										CExportSymbol.SValueLabel value = pListSet[recodeValue];
										value.Label = value.Label + "; " + GlobalMethods.TrimHtml(list[k].Label, oJob.StripHtmlFromLabels);
									}
									else
									{
										pListSet[recodeValue] = new CExportSymbol.SValueLabel()
										{
											Value = recodeValue,
											Label = GlobalMethods.TrimHtml(list[k].Label, oJob.StripHtmlFromLabels)
										};
									}
								}
								else
								{
									// Without a recode map each entry is keyed by its 0-based
									// position, with a 1-based value, so the third entry gets
									// Value 3.
									pListSet[k] = new CExportSymbol.SValueLabel()
									{
										Value = k + 1,
										Label = GlobalMethods.TrimHtml(list[k].Label, oJob.StripHtmlFromLabels)
									};
								}
							}
							return pListSet.Values.ToList();
						}
						return null;
					};
				}

				oSymbolTable.Add(oSymbol);
			}
		}


		/// <summary>
		/// Builds the "RankVar" questionnaire object. The name and the type ("combo" or "numeric")
		/// are always added. Every other item is added only when its setting calls for it: required
		/// flag, the min and max expressions when not all items are ranked, error text when
		/// non-empty, and the combo items for combo rankings.
		/// </summary>
		public IQstItem GetQstObject(string strQuestionName, CSymbolTables oSymbolTables)
		{
			CQstItemFactory itemFactory = new CQstItemFactory();
			CQstObject oQstObject = new CQstObject();

			oQstObject.QstType = "RankVar";

			oQstObject.AddItem("name", itemFactory.GetNewString(strQuestionName));
			oQstObject.AddItem("type", itemFactory.GetNewString(RankType == ERankingType.Enum.COMBO ? "combo" : "numeric"));

			if (RequireResponse)
				oQstObject.AddItem("required", itemFactory.GetNewLong(1));

			if (!RankAllItems)
			{
				// The count strings go through ScriptMethods.STEP, and the error and default texts
				// through ScriptMethods.ESTEP, before being stored as strings.
				oQstObject.AddItem("min", itemFactory.GetNewString(ScriptMethods.STEP(MinRankNumItems, oSymbolTables)));
				oQstObject.AddItem("max", itemFactory.GetNewString(ScriptMethods.STEP(MaxRankNumItems, oSymbolTables)));
			}

			if (this.ErrorString != "")
				oQstObject.AddItem("errtxt", itemFactory.GetNewString(ScriptMethods.ESTEP(this.ErrorString, oSymbolTables)));

			// Per file format specification, combo box response options are only included for combos
			if (RankType == ERankingType.Enum.COMBO)
			{
				CListManager oListManager=(CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
				// Randomize is only possible on predefined lists
				IList oComboList = oListManager.GetListByName(ComboList);
				// rand_resp_opts is written only when the named list exists and is predefined.
				// RandRespOpts set on a constructed or unknown list produces no flag.
				if (RandRespOpts && oComboList != null && oComboList.ListType == EListType.Enum.PREDEFINED)
					oQstObject.AddItem("rand_resp_opts", itemFactory.GetNewLong(1));

				// list_name is written even when ComboList names no known list.
				oQstObject.AddItem("list_name", itemFactory.GetNewString(ComboList));

				if (ComboDefaultText != "")
					oQstObject.AddItem("default_text", itemFactory.GetNewString(ScriptMethods.ESTEP(ComboDefaultText, oSymbolTables)));
			}

			return oQstObject;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Copies the setting values only. The copy's MEV statuses stay NORMAL and its
		/// ComboListType stays PREDEFINED from the constructor, unlike CopySettings, which also
		/// copies the statuses.
		/// </summary>
		public override CGridVarRanking Clone()
		{
			CGridVarRanking oGridVar = new CGridVarRanking();
			oGridVar.CellTextAlign = this.CellTextAlign;
			oGridVar.CellTextVAlign = this.CellTextVAlign;
			oGridVar.ErrorString = this.ErrorString;
			oGridVar.InputLabel = this.InputLabel;
			oGridVar.InputLabelPos = this.InputLabelPos;
			oGridVar.MinRankNumItems = this.MinRankNumItems;
			oGridVar.MaxRankNumItems = this.MaxRankNumItems;
			oGridVar.RandRespOpts = this.RandRespOpts;
			oGridVar.RankAllItems = this.RankAllItems;
			oGridVar.ComboDefaultText = this.ComboDefaultText;
			oGridVar.ComboList = this.ComboList;
			oGridVar.RankType = this.RankType;
			oGridVar.RequireResponse = this.RequireResponse;

			return oGridVar;
		}
		#endregion

		#region IGridVariable Members
		/// <summary>
		/// Copies every common setting together with its MEV status from oGridVar. When oGridVar is
		/// of the same class, it also copies the ranking settings, their statuses and
		/// ComboListType. This is what makes it differ from Clone.
		/// </summary>
		public void CopySettings(IGridVariable oGridVar)
		{
			this.CellTextAlign = oGridVar.CellTextAlign;
			this.CellTextAlignMEVStatus = oGridVar.CellTextAlignMEVStatus;
			this.CellTextVAlign = oGridVar.CellTextVAlign;
			this.CellTextVAlignMEVStatus = oGridVar.CellTextVAlignMEVStatus;
			this.ErrorString = oGridVar.ErrorString;
			this.ErrorStringMEVStatus = oGridVar.ErrorStringMEVStatus;
			this.InputLabel = oGridVar.InputLabel;
			this.InputLabelMEVStatus = oGridVar.InputLabelMEVStatus;
			this.InputLabelPos = oGridVar.InputLabelPos;
			this.InputLabelPosMEVStatus = oGridVar.InputLabelPosMEVStatus;
			this.VariableTypeMEVStatus = oGridVar.VariableTypeMEVStatus;

			// The check compares type names only, so the cast relies on a matching name meaning a
			// CGridVarRanking.
			if(oGridVar.GetType().Name == this.GetType().Name)
			{
				CGridVarRanking oGridVarRanking = (CGridVarRanking)oGridVar;
				this.MinRankNumItems = oGridVarRanking.MinRankNumItems;
				this.MinRankNumItemsMEVStatus = oGridVarRanking.MinRankNumItemsMEVStatus;
				this.MaxRankNumItems = oGridVarRanking.MaxRankNumItems;
				this.MaxRankNumItemsMEVStatus = oGridVarRanking.MaxRankNumItemsMEVStatus;
				this.RandRespOpts = oGridVarRanking.RandRespOpts;
				this.RandRespOptsMEVStatus = oGridVarRanking.RandRespOptsMEVStatus;
				this.RankAllItems = oGridVarRanking.RankAllItems;
				this.RankAllItemsMEVStatus = oGridVarRanking.RankAllItemsMEVStatus;
				this.ComboDefaultText = oGridVarRanking.ComboDefaultText;
				this.ComboDefaultTextMEVStatus = oGridVarRanking.ComboDefaultTextMEVStatus;
				this.ComboList = oGridVarRanking.ComboList;
				this.ComboListMEVStatus = oGridVarRanking.ComboListMEVStatus;
				this.ComboListType = oGridVarRanking.ComboListType;
				this.ComboListTypeMEVStatus = oGridVarRanking.ComboListTypeMEVStatus;
				this.RankType = oGridVarRanking.RankType;
				this.RankTypeMEVStatus = oGridVarRanking.RankTypeMEVStatus;
				this.RequireResponse = oGridVarRanking.RequireResponse;
				this.RequireResponseMEVStatus = oGridVarRanking.RequireResponseMEVStatus;
				this.VariableTypeMEVStatus = oGridVarRanking.VariableTypeMEVStatus;
			}
		}
		#endregion

		#region ISerializable Members

		/// <summary>
		/// The key names written here must match those read by the serialization constructor. Enums
		/// are stored as their enum types; the counts and texts are stored as strings.
		/// </summary>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("CellTextAlignMEVStatus", CellTextAlignMEVStatus);
			info.AddValue("CellTextVAlignMEVStatus", CellTextVAlignMEVStatus);
			info.AddValue("ErrorStringMEVStatus", ErrorStringMEVStatus);
			info.AddValue("InputLabelMEVStatus", InputLabelMEVStatus);
			info.AddValue("InputLabelPosMEVStatus", InputLabelPosMEVStatus);
			info.AddValue("MinRankNumItemsMEVStatus", MinRankNumItemsMEVStatus);
			info.AddValue("MaxRankNumItemsMEVStatus", MaxRankNumItemsMEVStatus);
			info.AddValue("RandRespOptsMEVStatus", RandRespOptsMEVStatus);
			info.AddValue("RankAllItemsMEVStatus", RankAllItemsMEVStatus);
			info.AddValue("ComboDefaultTextMEVStatus", ComboDefaultTextMEVStatus);
			info.AddValue("ComboListMEVStatus", ComboListMEVStatus);
			info.AddValue("ComboListType", ComboListType);
			info.AddValue("ComboListTypeMEVStatus", ComboListTypeMEVStatus);
			info.AddValue("RankTypeMEVStatus", RankTypeMEVStatus);
			info.AddValue("RequireResponseMEVStatus", RequireResponseMEVStatus);
			info.AddValue("VariableTypeMEVStatus", VariableTypeMEVStatus);

			info.AddValue("RandRespOpts", RandRespOpts);
			info.AddValue("RankAllItems", RankAllItems);
			info.AddValue("RequireResponse", RequireResponse);
			info.AddValue("CellTextAlign", CellTextAlign);
			info.AddValue("CellTextVAlign", CellTextVAlign);
			info.AddValue("InputLabelPos", InputLabelPos);
			info.AddValue("RankType", RankType);
			info.AddValue("MinRankNumItems", MinRankNumItems);
			info.AddValue("MaxRankNumItems", MaxRankNumItems);
			info.AddValue("ErrorString", ErrorString);
			info.AddValue("InputLabel", InputLabel);
			info.AddValue("ComboDefaultText", ComboDefaultText);
			info.AddValue("ComboList", ComboList);
		}

		#endregion

		#region ISFStudyIO Members
		/// <summary>
		/// Reads the version line, then the rest with the reader for that version. Versions 1 to 3
		/// need the study file's ShouldConvert to agree first; a refusal throws
		/// StudyConversionCancelException before any field is read. An unknown version throws with
		/// the current line number.
		/// </summary>
		public override void Load(CStudyFile oStudyFile)
		{
			const int iCurrentVersion = 4;
			int iVersion;
			iVersion = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> oLoadFunc;
			bool bCheckCancel = true;
			switch (iVersion)
			{
				case iCurrentVersion:
					oLoadFunc = ReadStudyFileCurrentVersion;
					bCheckCancel = false;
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
				default:
					throw new Exception(String.Format("Invalid study file version on line {0}.",
						oStudyFile.Stream.Line));
			}
			if (bCheckCancel && !oStudyFile.ShouldConvert())
			{
				throw new StudyConversionCancelException("The study load has been canceled.");
			}
			oLoadFunc(oStudyFile);
		}

		/// <summary>
		/// The field order, and the choice between ReadLine and ReadTextBlock for each field, must
		/// mirror Save exactly. A mismatch shifts every later field in the file.
		/// </summary>
		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			RandRespOpts = oStudyFile.Stream.ReadLineBoolean();
			RankAllItems = oStudyFile.Stream.ReadLineBoolean();
			RequireResponse = oStudyFile.Stream.ReadLineBoolean();
			CellTextAlign = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();
			CellTextVAlign = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();
			InputLabelPos = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();
			RankType = (ERankingType.Enum) oStudyFile.Stream.ReadLineInt32();
			MinRankNumItems = oStudyFile.Stream.ReadTextBlock();
			MaxRankNumItems = oStudyFile.Stream.ReadTextBlock();
			ErrorString = oStudyFile.Stream.ReadLine();
			InputLabel = oStudyFile.Stream.ReadTextBlock();
			ComboDefaultText = oStudyFile.Stream.ReadLine();
			ComboList = oStudyFile.Stream.ReadLine();
		}

		/// <summary>
		/// Version 3 stores a single item count, so both bounds are set from it. Example: a stored
		/// "3" gives MinRankNumItems "3" and MaxRankNumItems "3".
		/// </summary>
		private void ReadStudyFileVersion3(CStudyFile oStudyFile)
		{
			RandRespOpts = oStudyFile.Stream.ReadLineBoolean();
			RankAllItems = oStudyFile.Stream.ReadLineBoolean();
			RequireResponse = oStudyFile.Stream.ReadLineBoolean();
			CellTextAlign = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();
			CellTextVAlign = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();
			InputLabelPos = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();
			RankType = (ERankingType.Enum) oStudyFile.Stream.ReadLineInt32();
			MinRankNumItems = oStudyFile.Stream.ReadTextBlock();
			MaxRankNumItems = MinRankNumItems;
			ErrorString = oStudyFile.Stream.ReadLine();
			InputLabel = oStudyFile.Stream.ReadTextBlock();
			ComboDefaultText = oStudyFile.Stream.ReadLine();
			ComboList = oStudyFile.Stream.ReadLine();
		}

		/// <summary>
		/// Version 2 stores two unused integers where later versions store the alignments.
		/// CellTextAlign and CellTextVAlign are left untouched.
		/// </summary>
		private void ReadStudyFileVersion2(CStudyFile oStudyFile)
		{
			RandRespOpts = oStudyFile.Stream.ReadLineBoolean();
			RankAllItems = oStudyFile.Stream.ReadLineBoolean();
			RequireResponse = oStudyFile.Stream.ReadLineBoolean();
			oStudyFile.Stream.ReadLineInt32(); // unused CellWidth
			oStudyFile.Stream.ReadLineInt32(); // unused CellHeight
			InputLabelPos = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();
			RankType = (ERankingType.Enum) oStudyFile.Stream.ReadLineInt32();
			MinRankNumItems = oStudyFile.Stream.ReadTextBlock();
			MaxRankNumItems = MinRankNumItems;
			ErrorString = oStudyFile.Stream.ReadLine();
			InputLabel = oStudyFile.Stream.ReadTextBlock();
			ComboDefaultText = oStudyFile.Stream.ReadLine();
			ComboList = oStudyFile.Stream.ReadLine();
		}

		/// <summary>
		/// Same layout as version 2, except that the item count is stored on a single line rather
		/// than as a text block.
		/// </summary>
		private void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			RandRespOpts = oStudyFile.Stream.ReadLineBoolean();
			RankAllItems = oStudyFile.Stream.ReadLineBoolean();
			RequireResponse = oStudyFile.Stream.ReadLineBoolean();
			oStudyFile.Stream.ReadLineInt32(); // unused CellWidth
			oStudyFile.Stream.ReadLineInt32(); // unused CellHeight
			InputLabelPos = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();
			RankType = (ERankingType.Enum) oStudyFile.Stream.ReadLineInt32();
			MinRankNumItems = oStudyFile.Stream.ReadLine();
			MaxRankNumItems = MinRankNumItems;
			ErrorString = oStudyFile.Stream.ReadLine();
			InputLabel = oStudyFile.Stream.ReadTextBlock();
			ComboDefaultText = oStudyFile.Stream.ReadLine();
			ComboList = oStudyFile.Stream.ReadLine();
		}

		/// <summary>
		/// Writes the current-version layout that ReadStudyFileCurrentVersion reads back. Enums are
		/// written as integers, and the count expressions and input label are written as text
		/// blocks so they can span lines.
		/// </summary>
		public override void Save(CStudyFile oStudyFile)
		{
			oStudyFile.Stream.WriteLine(CurrentVersion);
			oStudyFile.Stream.WriteLine(RandRespOpts);
			oStudyFile.Stream.WriteLine(RankAllItems);
			oStudyFile.Stream.WriteLine(RequireResponse);
			oStudyFile.Stream.WriteLine((int)CellTextAlign);
			oStudyFile.Stream.WriteLine((int)CellTextVAlign);
			oStudyFile.Stream.WriteLine((int)InputLabelPos);
			oStudyFile.Stream.WriteLine((int)RankType);
			oStudyFile.Stream.WriteTextBlock(MinRankNumItems);
			oStudyFile.Stream.WriteTextBlock(MaxRankNumItems);
			oStudyFile.Stream.WriteLine(ErrorString);
			oStudyFile.Stream.WriteTextBlock(InputLabel);
			oStudyFile.Stream.WriteLine(ComboDefaultText);
			oStudyFile.Stream.WriteLine(ComboList);
		}
		#endregion

		#region ISFPrintStudyIO
		/// <summary>
		/// Prints the ranking type. With the details setting present, it also prints the required
		/// flag, optional error text, input labels, the rank range, and for combo rankings the
		/// default text and the combo list.
		/// </summary>
		public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
		{
			oFile.Label2("Type");
			oFile.WriteText("Ranking");
			switch (RankType)
			{
				case ERankingType.Enum.NUMERIC:
					oFile.WriteLine(" (Numeric)");
					break;
				case ERankingType.Enum.COMBO:
					oFile.WriteLine(" (Combo Box)");
					break;
			}

			if(dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS))
			{
				oFile.Label2("Required");
				oFile.WriteLine(RequireResponse?"YES":"NO");

				// Error text needs its own print setting and must be non-empty, whereas the input
				// labels print whenever they are non-empty.
				if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT) && ErrorString != "")
				{
					oFile.Label2("Error Text");
					oFile.WriteLine(ErrorString);
				}
				if(InputLabel!="")
				{
					oFile.Label2("Cell Input Labels");
					oFile.WriteLine(InputLabel);
				}
				oFile.Label2("Number of Items to Rank");
				if(RankAllItems==true)
				{
					oFile.WriteLine("ALL");
				}
				else
				{
					// The range is printed as script text in the form "min - max", for example "1
					// - 5", and only when not every item is ranked.
					oFile.BRASATECScript(MinRankNumItems + " - " + MaxRankNumItems);
					oFile.WriteLine("");
				}

				if(RankType==ERankingType.Enum.COMBO)
				{
					if(ComboDefaultText!="")
					{
						oFile.Label2("Default Text");
						oFile.WriteLine(ComboDefaultText);
					}
					oFile.WriteLine("");
					oFile.Label2("Combo Box Response Options");
					oFile.WriteLine("");
					// A ComboList name with no matching list prints "Undefined" in place of the
					// options.
					CListManager oListManager=(CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
					IList oList = oListManager.GetListByName(ComboList);
					if(oList == null)
					{
						oFile.ErrorText("Undefined");
						oFile.WriteLine("");
					}
					else
					{
						IPrintStudy oPrintStudy=(IPrintStudy)oList;
						// The list view and randomized keys are added only for the nested list
						// print and removed right after, so the caller's settings come back
						// unchanged. Hashtable.Add throws if either key is already present when
						// this runs.
						if(RandRespOpts==true)
							dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_RANDOMIZED, null);
						dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW, null);
						oPrintStudy.PrintToFile(oFile, dictSettings, true);
						dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW);
						if(RandRespOpts==true)
							dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_RANDOMIZED);
					}
				}
			}
		}
		#endregion
	}
}
