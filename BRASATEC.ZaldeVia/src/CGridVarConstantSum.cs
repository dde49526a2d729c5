/*
 * Keeps the settings of one grid-question variable of constant-sum type: a Total expression, below
 * and above tolerances, decimal and required flags, and cell layout. It moves these settings
 * between clipboard XML, binary serialization and a versioned line-based study file. It also turns
 * them into a runtime question object, upload symbols with export callbacks, script verification
 * and printed study reports. For the multi-edit dialog, CombineForMultiEdit merges two variables
 * and marks each setting on which they disagree as UNDEFINED, and SaveFromMultiEdit writes back
 * only the settings marked CHANGED. Each persistence pair (GetElement/SetElement, Save/Load,
 * GetObjectData/serialization constructor) must agree on the same fields, keys and order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Constant sum variable of a grid question.
	/// </summary>
	[Serializable]
	public class CGridVarConstantSum : DataClipboardModel<CGridVarConstantSum>, IGridVariable
	{
		/// <summary>
		/// Study file format version written by Save. Load reads version 3 with
		/// ReadStudyFileCurrentVersion, so raising this value needs a matching case and reader
		/// there.
		/// </summary>
		private const int m_lCurrentVersion = 3;
		/// <summary>
		/// Version of the clipboard XML layout, kept separate from the study file version.
		/// SetElement ignores any element whose version attribute differs from this value.
		/// </summary>
		private const string ClipboardXmlCurrentVersion = "1";
		public const string ClipboardXmlElementName = "gridVarConstSum";

		/// <summary>
		/// Returns the same element name that GetElement writes and SetElement checks.
		/// </summary>
		public override string ElementName
		{
			get { return CGridVarConstantSum.ClipboardXmlElementName; }
		}

		/// <summary>
		/// Builds the clipboard element. Enum settings are written through their names, which is
		/// what Enum.Parse in SetElement expects back. MEV statuses are not included.
		/// </summary>
		public override XElement GetElement()
		{
			return new XElement(
				ClipboardXmlElementName,
				new XAttribute("version", ClipboardXmlCurrentVersion),
				new XElement("allowDecimals", this.AllowDecimals),
				new XElement("requireResponse", this.RequireResponse),
				new XElement("requireSubResponse", this.RequireSubResponse),
				new XElement("errorOver", this.ErrorOver),
				new XElement("errorUnder", this.ErrorUnder),
				new XElement("cellTextAlign", this.CellTextAlign),
				new XElement("cellTextVAlign", this.CellTextVAlign),
				new XElement("inputLabelPos", this.InputLabelPos),
				new XElement("inputBoxWidth", this.InputBoxWidth),
				new XElement("errorString", this.ErrorString),
				new XElement("inputLabel", this.InputLabel),
				new XElement("total", this.Total));
		}

		public override void SetElement(XElement xml)
		{
			// An element with another name or another clipboard version is skipped entirely and
			// leaves all current settings as they were. The version attribute must be present for
			// this test to run.
			if (xml.Name == CGridVarConstantSum.ClipboardXmlElementName &&
				xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
			{
				// The explicit bool conversions need these child elements to exist. The string
				// fields go through XElementHelper.Text instead.
				this.AllowDecimals			= (bool) xml.Element("allowDecimals");
				this.RequireResponse		= (bool) xml.Element("requireResponse");
				this.RequireSubResponse		= (bool) xml.Element("requireSubResponse");
				this.ErrorOver				= XElementHelper.Text(xml.Element("errorOver"));
				this.ErrorUnder				= XElementHelper.Text(xml.Element("errorUnder"));
				// Parses the enum names written by GetElement. An unknown name makes Enum.Parse
				// throw an ArgumentException.
				this.CellTextAlign			= (EAlign.Enum) Enum.Parse(typeof(EAlign.Enum), xml.Element("cellTextAlign").Value);
				this.CellTextVAlign			= (EAlign.Enum) Enum.Parse(typeof(EAlign.Enum), xml.Element("cellTextVAlign").Value);
				this.InputLabelPos			= (EAlign.Enum) Enum.Parse(typeof(EAlign.Enum), xml.Element("inputLabelPos").Value);
				this.InputBoxWidth			= XElementHelper.Text(xml.Element("inputBoxWidth"));
				this.ErrorString			= XElementHelper.Text(xml.Element("errorString"));
				this.InputLabel				= XElementHelper.Text(xml.Element("inputLabel"));
				this.Total					= XElementHelper.Text(xml.Element("total"));
			}
		}
		#region IGridVariable Members

		/// <summary>
		/// The explicit IGridVariable members below forward to the public auto-properties, so a
		/// caller holding the interface and one holding the class see the same values.
		/// </summary>
		EAlign.Enum IGridVariable.CellTextAlign 
		{ 
			get { return(this.CellTextAlign); } 
			set { this.CellTextAlign = value; }
		}

		EMultiEditValueStatus.Enum IGridVariable.CellTextAlignMEVStatus 
		{ 
			get { return(this.CellTextAlignMEVStatus); } 
			set { this.CellTextAlignMEVStatus = value; }
		}
 
		EAlign.Enum IGridVariable.CellTextVAlign 
		{ 
			get { return(this.CellTextVAlign); } 
			set { this.CellTextVAlign = value; }
		}

		EMultiEditValueStatus.Enum IGridVariable.CellTextVAlignMEVStatus 
		{ 
			get { return(this.CellTextVAlignMEVStatus); } 
			set { this.CellTextVAlignMEVStatus = value; }
		}


		string IGridVariable.ErrorString
		{
			get { return (this.ErrorString); }
			set { this.ErrorString = value; }
		}

		EMultiEditValueStatus.Enum IGridVariable.ErrorStringMEVStatus 
		{ 
			get { return(this.ErrorStringMEVStatus); } 
			set { this.ErrorStringMEVStatus = value; }
		}
		
		string IGridVariable.InputLabel
		{
			get { return (this.InputLabel); }
			set { this.InputLabel = value; }
		}

		EMultiEditValueStatus.Enum IGridVariable.InputLabelMEVStatus 
		{ 
			get { return(this.InputLabelMEVStatus); } 
			set { this.InputLabelMEVStatus = value; }
		}

		EAlign.Enum IGridVariable.InputLabelPos 
		{ 
			get { return(this.InputLabelPos); } 
			set { this.InputLabelPos = value; }
		}

		EMultiEditValueStatus.Enum IGridVariable.InputLabelPosMEVStatus 
		{ 
			get { return(this.InputLabelPosMEVStatus); } 
			set { this.InputLabelPosMEVStatus = value; }
		}

		/// <summary>
		/// Reflects RequireResponse only. RequireSubResponse does not affect this flag.
		/// </summary>
		public bool Required {get {return(this.RequireResponse);}}

		/// <summary>
		/// Fixed for this class. CombineForMultiEdit and SaveFromMultiEdit test this value before
		/// they cast another variable to CGridVarConstantSum.
		/// </summary>
		public EGridVariableType.Enum VariableType {get {return(EGridVariableType.Enum.CONSTANT_SUM);}}

		EMultiEditValueStatus.Enum IGridVariable.VariableTypeMEVStatus 
		{ 
			get { return(this.VariableTypeMEVStatus); } 
			set { this.VariableTypeMEVStatus = value; }
		}
		#endregion

		#region IGridVariable Variables Members
		// MULTIEDITDLG
		public EMultiEditValueStatus.Enum   AllowDecimalsMEVStatus {get;set;}
		/// <summary>
		/// Each setting has a multi-edit status. The constructor sets it to NORMAL,
		/// CombineForMultiEdit sets it to UNDEFINED where two variables disagree, and
		/// SaveFromMultiEdit copies a setting only when its status is CHANGED.
		/// </summary>
		public EMultiEditValueStatus.Enum   CellTextAlignMEVStatus {get;set;}
		public EMultiEditValueStatus.Enum   CellTextVAlignMEVStatus {get;set;}
		public EMultiEditValueStatus.Enum   ErrorOverMEVStatus {get;set;}
		public EMultiEditValueStatus.Enum   ErrorUnderMEVStatus {get;set;}
		public EMultiEditValueStatus.Enum   ErrorStringMEVStatus {get;set;}
		public EMultiEditValueStatus.Enum   InputBoxWidthMEVStatus {get;set;}
		public EMultiEditValueStatus.Enum   InputLabelMEVStatus {get;set;}
		public EMultiEditValueStatus.Enum   InputLabelPosMEVStatus {get;set;}
		public EMultiEditValueStatus.Enum   RequireResponseMEVStatus {get;set;}
		public EMultiEditValueStatus.Enum   RequireSubResponseMEVStatus {get;set;}
		public EMultiEditValueStatus.Enum   TotalMEVStatus {get;set;}
		public EMultiEditValueStatus.Enum   VariableTypeMEVStatus {get;set;}		// Variable Name and Variable Type are set internally

		/// <summary>
		/// ErrorOver, ErrorUnder, Total and InputBoxWidth are strings because they may hold script
		/// as well as plain numbers. GetQstObject resolves them through ScriptMethods.STEP, and
		/// StudyVerify checks them as numeric expressions.
		/// </summary>
		public bool						AllowDecimals {get;set;}
		public EAlign.Enum				CellTextAlign {get;set;} 
		public EAlign.Enum				CellTextVAlign {get;set;} 
		public string					ErrorOver {get;set;}
		public string					ErrorUnder {get;set;}
		public string					ErrorString {get;set;}
		public string					InputBoxWidth {get;set;}
		public string					InputLabel {get;set;}
		public EAlign.Enum				InputLabelPos {get;set;} 
		public bool						RequireResponse {get;set;}
		public bool						RequireSubResponse {get;set;}
		public string					Total {get;set;}

		//**********************************************************************
		// GetObjectData
		//
		//**********************************************************************
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The keys written here must match those read by the serialization constructor. MEV
			// statuses are not stored.
			info.AddValue("AllowDecimals", AllowDecimals);
			info.AddValue("RequireResponse", RequireResponse);
			info.AddValue("RequireSubResponse", RequireSubResponse);
			info.AddValue("ErrorOver", ErrorOver);
			info.AddValue("ErrorUnder", ErrorUnder);
			info.AddValue("CellTextAlign", CellTextAlign);
			info.AddValue("CellTextVAlign", CellTextVAlign);
			info.AddValue("InputLabelPos", InputLabelPos);
			info.AddValue("InputBoxWidth", InputBoxWidth);
			info.AddValue("ErrorString", ErrorString);
			info.AddValue("InputLabel", InputLabel);
			info.AddValue("Total", Total);
		}
		#endregion

		#region IGridVariable Methods

		/// <summary>
		/// Clone a copy of the variable
		/// </summary>
		IGridVariable IGridVariable.Clone()
		{
			// Returns the typed Clone below, which copies setting values but not MEV statuses. The
			// clone's statuses come from the constructor as NORMAL.
			return( Clone() );
		}

		public IGridVariable CombineForMultiEdit(IGridVariable oVariable)
		{
			// Becomes either a new CGridVarConstantSum or, when the types differ, a plain CGridVar
			// that carries only the shared settings.
			IGridVariable  oCombinedVariable;

			// If variable types are the same, then check the unique features of this variable, else everything's different
			if( oVariable.VariableType == EGridVariableType.Enum.CONSTANT_SUM )
			{
				// Any variable that reports CONSTANT_SUM is taken to be a CGridVarConstantSum. The
				// cast throws if it is not.
				CGridVarConstantSum oAnother = (CGridVarConstantSum) oVariable;
				// A setting that differs keeps the new object's constructor default as its value,
				// and only its status marks it UNDEFINED. Example: AllowDecimals true against
				// false leaves oCombined.AllowDecimals false with status UNDEFINED.
				CGridVarConstantSum oCombined = new CGridVarConstantSum();
				
				if( AllowDecimals == oAnother.AllowDecimals )	oCombined.AllowDecimals = AllowDecimals;
				else 											oCombined.AllowDecimalsMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
				
				// Strings are compared with ==, which is ordinal, so "100" and "100.0" count as
				// different.
				if( ErrorOver == oAnother.ErrorOver )			oCombined.ErrorOver = ErrorOver;
				else											oCombined.ErrorOverMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
				
				if( ErrorUnder == oAnother.ErrorUnder )			oCombined.ErrorUnder = ErrorUnder;
				else											oCombined.ErrorUnderMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
				
				if( RequireResponse == oAnother.RequireResponse )	oCombined.RequireResponse = RequireResponse;
				else											oCombined.RequireResponseMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
				
				if( RequireSubResponse == oAnother.RequireSubResponse ) oCombined.RequireSubResponse = RequireSubResponse;
				else											oCombined.RequireSubResponseMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
				
				if( Total == oAnother.Total )					oCombined.Total = Total;
				else											oCombined.TotalMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;

				if( InputBoxWidth == oAnother.InputBoxWidth )	oCombined.InputBoxWidth = InputBoxWidth;
				else											oCombined.InputBoxWidthMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;

				oCombinedVariable = oCombined;
			}
			else
			{
				// When the types are mixed, no constant-sum setting can be shown as common, so
				// only the shared settings below are merged.
				oCombinedVariable = new CGridVar();
			}

			// Combine on the base variable settings	
			if( this.CellTextAlign == oVariable.CellTextAlign )	oCombinedVariable.CellTextAlign = CellTextAlign;
			else 												oCombinedVariable.CellTextAlignMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
			
			if( CellTextVAlign == oVariable.CellTextVAlign )	oCombinedVariable.CellTextVAlign = CellTextVAlign;
			else												oCombinedVariable.CellTextVAlignMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;

			if( ErrorString == oVariable.ErrorString )			oCombinedVariable.ErrorString = ErrorString;
			else												oCombinedVariable.ErrorStringMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;
			
			if( InputLabel == oVariable.InputLabel )			oCombinedVariable.InputLabel = InputLabel;
			else												oCombinedVariable.InputLabelMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;

			if( InputLabelPos == oVariable.InputLabelPos )		oCombinedVariable.InputLabelPos = InputLabelPos;
			else												oCombinedVariable.InputLabelPosMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED;

			return( oCombinedVariable );
		}

		/// <summary>
		/// Copy this variable's settings to another variable object
		/// (Don't copy the variable's name or type)
		/// </summary>
		void IGridVariable.CopySettings(IGridVariable oVariable)
		{
			// Forwards to the public CopySettings, which copies each value together with its MEV
			// status.
			this.CopySettings(oVariable);
		}

		public void PrepareForMultiEditDlg()
		{
		}

		/// <summary>
		/// Prepare the variable for a preview study
		/// </summary>
		public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
		{
			// Clear out any messages that may have happened in browser...we don't need them
			this.ErrorString = "";
			// A Total that is not a plain number, such as script, is replaced by 100 for the
			// preview.
			if (!GlobalMethods.IsDouble(this.Total, false)) { this.Total = "100"; }
		}

		/// <summary>
		/// Only settings whose status in oVariable is CHANGED overwrite this object. Settings left
		/// NORMAL or UNDEFINED keep this variable's own value, so one edit can be applied across
		/// several variables without flattening their other differences.
		/// </summary>
		public void SaveFromMultiEdit(IGridVariable oVariable)
		{
			// Save items common across variables
			if( oVariable.CellTextAlignMEVStatus == EMultiEditValueStatus.Enum.CHANGED )	this.CellTextAlign = oVariable.CellTextAlign;
			if( oVariable.CellTextVAlignMEVStatus == EMultiEditValueStatus.Enum.CHANGED )	this.CellTextVAlign = oVariable.CellTextVAlign;
			if( oVariable.ErrorStringMEVStatus == EMultiEditValueStatus.Enum.CHANGED )		this.ErrorString = oVariable.ErrorString;
			if( oVariable.InputLabelMEVStatus == EMultiEditValueStatus.Enum.CHANGED )		this.InputLabel = oVariable.InputLabel;
			if( oVariable.InputLabelPosMEVStatus == EMultiEditValueStatus.Enum.CHANGED )	this.InputLabelPos = oVariable.InputLabelPos;
			
			// Save Constant Sum Settings
			if( oVariable.VariableType == EGridVariableType.Enum.CONSTANT_SUM )
			{
				// Same precondition as in CombineForMultiEdit: a variable that reports
				// CONSTANT_SUM must be a CGridVarConstantSum for this cast.
				CGridVarConstantSum 	oCSum = (CGridVarConstantSum) oVariable;

				if( oCSum.AllowDecimalsMEVStatus == EMultiEditValueStatus.Enum.CHANGED ) this.AllowDecimals = oCSum.AllowDecimals;
				if( oCSum.ErrorOverMEVStatus == EMultiEditValueStatus.Enum.CHANGED ) 	this.ErrorOver = oCSum.ErrorOver;
				if( oCSum.ErrorUnderMEVStatus == EMultiEditValueStatus.Enum.CHANGED ) 	this.ErrorUnder = oCSum.ErrorUnder;
				if( oCSum.RequireResponseMEVStatus == EMultiEditValueStatus.Enum.CHANGED )this.RequireResponse = oCSum.RequireResponse;
				if( oCSum.RequireSubResponseMEVStatus == EMultiEditValueStatus.Enum.CHANGED )
																						 this.RequireSubResponse = oCSum.RequireSubResponse;
				if( oCSum.TotalMEVStatus == EMultiEditValueStatus.Enum.CHANGED )		 this.Total = oCSum.Total;
				if( oCSum.InputBoxWidthMEVStatus == EMultiEditValueStatus.Enum.CHANGED ) this.InputBoxWidth = oCSum.InputBoxWidth;
			}
		}

		/// <summary>
		/// Verify the variable settings...(i.e. that script is still valid, etc...)
		/// </summary>
		public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lPage, CVerifyResultCollection oResults,
							     EGridDirection.Enum enumVariableDir, EListType.Enum enumSubVarListType, int lNumSubVars,
								 string strErrorPrefix, string strQuestName)
		{
		
			// Each check adds any problems to oResults, with a prefix that names the setting so a
			// message can be traced back to its field.
			ScriptMethods.VerifyScriptInText(this.ErrorString, oSymbolTables, oResults, strErrorPrefix + "Error Text - ");
			ScriptMethods.VerifyScriptInText(this.InputLabel, oSymbolTables, oResults, strErrorPrefix + "Cell Input Labels - ");
			// Total and both tolerances must be numeric expressions. The error text and input
			// label only need their embedded script to be valid.
			ScriptMethods.VerifyNumericExpression(Total, oSymbolTables, oResults, strErrorPrefix + "Total - ");
			ScriptMethods.VerifyNumericExpression(ErrorOver, oSymbolTables, oResults, strErrorPrefix + "Amount over the Total value allowable - ");
			ScriptMethods.VerifyNumericExpression(ErrorUnder, oSymbolTables, oResults, strErrorPrefix + "Amount below the Total value allowable - ");
			// A blank width is allowed and skipped, because GetQstObject then derives the width
			// from Total.
			if (InputBoxWidth.Trim() != "") { ScriptMethods.VerifyNumericExpression(this.InputBoxWidth, oSymbolTables, oResults, strErrorPrefix + "Input Box Width - "); }
		}


		/// <summary>
		/// Adds one upload symbol for each sub-variable of this grid variable, and all of them
		/// share one verifier built from the current settings. Each symbol also gets an export
		/// callback that later builds its numeric export column after recoding.
		/// </summary>
		public void LoadUploadSymbols(System.Collections.Generic.IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, CGridQuestion oOwner, int iVariableIdx, CPredefinedList oVarsPList, CPredefinedList oSubVarsPList, int lNumSubVars, string strLoopSuffix = "")
		{
			string	strCounterpart = EQuestionType.EnumToString(EQuestionType.Enum.GRID) + " " + EQuestionType.EnumToString(EQuestionType.Enum.CONSTANT_SUM); // Constant Sum

			// The each-item requirement takes precedence: with both flags true, only "Each Item
			// Required" is appended.
			if (RequireSubResponse) { strCounterpart += "\r\nEach Item Required"; }
			else if (RequireResponse) { strCounterpart += "\r\nRequired"; }

			// This one verifier instance is shared by every symbol created in the loop.
			CConstSumVerifier	oVerifier = new CConstSumVerifier { FieldType = strCounterpart, Decimal = AllowDecimals, Total = Total };
			for( int iSubVarIdx = 0; iSubVarIdx < lNumSubVars; iSubVarIdx++ )
			{
				// Names use 1-based indices, and the loop suffix is appended to the result. For
				// example, iVariableIdx 0 and iSubVarIdx 2 pass 1 and 3 to GetGridVarName.
				CUploadSymbol	oSymbol = new CUploadSymbol { SymbolUse = enumType, 
												Name = ScriptMethods.GetGridVarName(oOwner.VariableDir, oOwner.Name, iVariableIdx + 1, iSubVarIdx + 1) + strLoopSuffix, 
												UploadType = (AllowDecimals ? "double" : "int"), // decimal
												Verifier = oVerifier, 
												IsGeneratable = true,
												Owner = oOwner };
				oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
				// The values the export callback needs are stored here and read back by position.
				// This order must match the indices used inside the callback.
				oSymbol.ToExportSymbolArgs = new object[]
				{
					oSymbol.Name,
					oVarsPList,
					oSubVarsPList,
					iVariableIdx,
					iSubVarIdx,
					oOwner,
					strLoopSuffix
				};
				// The callback gets its own values through oValues. AllowDecimals, however, is
				// read from this object when the callback runs, not captured when the symbol is
				// created.
				oSymbol.ToExportSymbol =
					(oJob, oRecodeMap, oValues) =>
					{
						// Can we create constant sum
						string	strOldName = (string) oValues[0];
						CPredefinedList oVarsPList2 = (CPredefinedList) oValues[1];
						CPredefinedList oSubVarsPList2 = (CPredefinedList) oValues[2];
						int iVariableIdx2 = (int) oValues[3];
						int iSubVarIdx2 = (int) oValues[4];
						CGridQuestion oOwner2 = (CGridQuestion) oValues[5];
						string strLoopSuffix2 = (string) oValues[6];
						CExportSymbol oExport = new CExportSymbol();

						int iRecodedVarIdx, iRecodedSubVarIdx;
						// Maps the original row and column indices through the recode map to the
						// indices used in the export name.
						oOwner2.GetRecodeValues(oRecodeMap, iVariableIdx2, iSubVarIdx2, oVarsPList2, oSubVarsPList2, out iRecodedVarIdx, out iRecodedSubVarIdx);

						// The loop suffix is recoded only when a recode map is given. Otherwise
						// the stored suffix is used as it is.
						if (oRecodeMap != null) { strLoopSuffix2 = oRecodeMap.RecodeLoopSuffix(oOwner2.Name, strLoopSuffix2); }
						// Example: owner "Q5" with recoded indices 2 and 3 and no suffix gives
						// "Q5_r2_c3".
						oExport.Name = oOwner2.Name + "_r" + iRecodedVarIdx + "_c" + iRecodedSubVarIdx + strLoopSuffix2;
						oExport.ExportType = EExportType.Enum.NUMERIC;
						// Decimal variables get 15 decimal places. Integer ones keep the export
						// default.
						if (AllowDecimals) { oExport.NumDecimalPlaces = 15; }
						// Fixed-width jobs always get a width: 25 with decimals and 9 without.
						// Other jobs get a width of 16, and only for decimal values.
						if (oJob.FixedWidths)
						{
							if (AllowDecimals) { oExport.Width = 25; }
							else { oExport.Width = 9; }
						}
						else if (AllowDecimals) { oExport.Width = 16; }
						// The label is built from the list labels at the original indices, not the
						// recoded ones.
						oExport.VariableLabel = oOwner2.GetVariableLabel(oJob, oVarsPList2[iVariableIdx2].Label + " " + oSubVarsPList2[iSubVarIdx2].Label + " ");
						// Ties the export column back to the name of the upload symbol it came
						// from.
						oExport.DataTags.Add(strOldName);

						return( new List<CExportSymbol> { oExport } );

					};
				// Symbols are appended in sub-variable order.
				oSymbolTable.Add(oSymbol);
			}
		}

		/// <summary>
		/// Builds the runtime question object. The numeric settings go through ScriptMethods.STEP
		/// and the error text through ESTEP before they are stored as items.
		/// </summary>
		public IQstItem GetQstObject(string strQuestionName, CSymbolTables oSymbolTables)
		{
			string strWidth = "";
			CQstItemFactory oQstItemFactory = new CQstItemFactory();
			CQstObject oQstObject = new BRASATEC.ZaldeVia.CQstObject();

			oQstObject.QstType = "ConsumVar";
			oQstObject.AddItem("name", oQstItemFactory.GetNewString(strQuestionName));
			// The required flags are added, as the value 1, only when they are set.
			if (this.RequireResponse) { oQstObject.AddItem("required", oQstItemFactory.GetNewLong(1)); }
			// ErrorUnder becomes the "min" item and ErrorOver the "max" item, with Total as
			// "consum".
			oQstObject.AddItem("min", oQstItemFactory.GetNewString(ScriptMethods.STEP(this.ErrorUnder, oSymbolTables)));
			oQstObject.AddItem("max", oQstItemFactory.GetNewString(ScriptMethods.STEP(this.ErrorOver, oSymbolTables)));
			oQstObject.AddItem("consum", oQstItemFactory.GetNewString(ScriptMethods.STEP(this.Total, oSymbolTables)));
			if (this.RequireSubResponse) { oQstObject.AddItem("wholereq", oQstItemFactory.GetNewLong(1)); }

			// A blank InputBoxWidth gives a width computed from the text of Total. For example,
			// Total "100" gives 3 without decimals and 6 with them (no point, so length 3 + 3).
			// Total "12.5" with decimals gives 5 (point at index 2, so 2 + 3). A non-numeric Total
			// falls back to 6 with decimals or 3 without.
			if (this.InputBoxWidth.Trim() == "")
			{
				if (GlobalMethods.IsDouble(Total, false))
				{
					if (AllowDecimals)
					{
						// IndexOf returns -1 when there is no point, so iDecLoc is 0 in that case
						// and one more than the point's index otherwise.
						int iDecLoc = Total.IndexOf('.') + 1;
						if (iDecLoc > 0) { strWidth = (iDecLoc - 1 + 3).ToString(); }
						else { strWidth = (Total.Length + 3).ToString(); }
					}
					else { strWidth = Total.Length.ToString(); }
				}
				else if (AllowDecimals) { strWidth = "6"; }
				else { strWidth = "3"; }
			}
			else { strWidth = this.InputBoxWidth; }
			// A typed InputBoxWidth is used as given, and goes through STEP like the computed one.
			oQstObject.AddItem("width", oQstItemFactory.GetNewString(ScriptMethods.STEP(strWidth, oSymbolTables)));
			if (AllowDecimals) { oQstObject.AddItem("decimal", oQstItemFactory.GetNewLong(1)); }
			// The error text is emitted only when it is not empty.
			if (this.ErrorString != "") { oQstObject.AddItem("errtxt", oQstItemFactory.GetNewString(ScriptMethods.ESTEP(this.ErrorString, oSymbolTables))); }

			return (oQstObject);
		}
		#endregion

		#region Study Save/Load
		/// <summary>
		/// Reads the version number first, then the fields with the reader for that version.
		/// Versions 1 and 2 are read only if ShouldConvert agrees; otherwise loading is cancelled
		/// with StudyConversionCancelException before any field is read. An unknown version throws,
		/// quoting the stream's current line.
		/// </summary>
		public override void Load(CStudyFile oStudyFile)
		{
			Int32  					l;
			bool					bConvertNextTime = true;
			Action<CStudyFile> 		oVersionReader;
			
			l = oStudyFile.Stream.ReadLineInt32();
			switch( l )
			{
				case 3:
					oVersionReader = ReadStudyFileCurrentVersion;
					bConvertNextTime = false;
					break;
				case 2:
					oVersionReader = ReadStudyFileVersion2;
					break;
				case 1:
					oVersionReader = ReadStudyFileVersion1;
					break;
				default:
					throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}

			if (bConvertNextTime && !oStudyFile.ShouldConvert())
			{
				throw new StudyConversionCancelException("The study load has been canceled.");
			}
			// Runs right after the version line, because each reader expects the stream to be
			// positioned at the first field.
			oVersionReader(oStudyFile);
			return;
		   }
	
		/// <summary>
		/// Writes the version and then every field in a fixed order that
		/// ReadStudyFileCurrentVersion reads back one for one. ErrorString is a single line while
		/// the other strings are text blocks, so changing either side alone breaks loading.
		/// </summary>
		public override void Save(CStudyFile oStudyFile)
		{
			oStudyFile.Stream.WriteLine(m_lCurrentVersion);			// m_lVersion
			oStudyFile.Stream.WriteLine(AllowDecimals);				// m_bAllowDecimals
			oStudyFile.Stream.WriteLine(RequireResponse);			// m_bRequireResponse
			oStudyFile.Stream.WriteLine(RequireSubResponse);		// m_bRequireSubResponse
			oStudyFile.Stream.WriteTextBlock(ErrorOver);			// m_strErrorOver
			oStudyFile.Stream.WriteTextBlock(ErrorUnder);			// m_strErrorUnder
			oStudyFile.Stream.WriteLine((int) CellTextAlign);		// m_enumCellTextAlign
			oStudyFile.Stream.WriteLine((int) CellTextVAlign);		// m_enumCellTextVAlign
			oStudyFile.Stream.WriteLine((int) InputLabelPos);		// m_enumInputLabelPos
			oStudyFile.Stream.WriteTextBlock(InputBoxWidth);		// m_strInputBoxWidth
			oStudyFile.Stream.WriteLine(ErrorString);				// m_strErrorString
			oStudyFile.Stream.WriteTextBlock(InputLabel);			// m_strInputLabel
			oStudyFile.Stream.WriteTextBlock(Total);				// m_strTotal
		}

		/// <summary>
		/// Mirrors Save for version 3, with the same order and the same line or block form for each
		/// field.
		/// </summary>
		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			AllowDecimals = oStudyFile.Stream.ReadLineBoolean();			// m_bAllowDecimals;
			RequireResponse = oStudyFile.Stream.ReadLineBoolean();			// m_bRequireResponse;
			RequireSubResponse = oStudyFile.Stream.ReadLineBoolean();		// m_bRequireSubResponse
			ErrorOver = oStudyFile.Stream.ReadTextBlock();					// m_strErrorOver;
			ErrorUnder = oStudyFile.Stream.ReadTextBlock();					// m_strErrorUnder;
			CellTextAlign = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();// m_enumCellTextAlign;
			CellTextVAlign = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();// m_enumCellTextVAlign;
			InputLabelPos = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();// m_enumInputLabelPos;
			InputBoxWidth = oStudyFile.Stream.ReadTextBlock();				// m_strInputBoxWidth
			ErrorString = oStudyFile.Stream.ReadLine();						// m_strErrorString;
			InputLabel = oStudyFile.Stream.ReadTextBlock();					// m_strInputLabel
			Total = oStudyFile.Stream.ReadTextBlock();						// m_strTotal;
		}

		/// <summary>
		/// Oldest layout. The tolerances and Total are single lines, and both cell alignments are
		/// read and discarded, so they keep the values this object already holds. Two character
		/// counts stand where later versions store the input box width.
		/// </summary>
		private void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			AllowDecimals = oStudyFile.Stream.ReadLineBoolean();			// m_bAllowDecimals;
			RequireResponse = oStudyFile.Stream.ReadLineBoolean();			// m_bRequireResponse;
			RequireSubResponse = oStudyFile.Stream.ReadLineBoolean();		// m_bRequireSubResponse
			ErrorOver = oStudyFile.Stream.ReadLine();						// m_strErrorOver;
			ErrorUnder = oStudyFile.Stream.ReadLine();						// m_strErrorUnder;
			oStudyFile.Stream.ReadLineInt32();								// m_enumCellTextAlign;
			oStudyFile.Stream.ReadLineInt32();								// m_enumCellTextVAlign;
			InputLabelPos = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();// m_enumInputLabelPos;
			int  l1 = oStudyFile.Stream.ReadLineInt32();					// m_lInputAfterDecChars
			int  l2 = oStudyFile.Stream.ReadLineInt32();					// m_lInputBeforeDecChars
			ErrorString = oStudyFile.Stream.ReadLine();						// m_strErrorString;
			InputLabel = oStudyFile.Stream.ReadTextBlock();					// m_strInputLabel
			Total = oStudyFile.Stream.ReadLine();							// m_strTotal;
			// A numeric Total leaves the width blank so that GetQstObject derives it. Otherwise
			// the width is rebuilt from the counts: l2 = 5 and l1 = 2 give "8" with decimals (5 +
			// 2 + 1) and "5" without.
			if (GlobalMethods.IsDouble(Total, false)) { InputBoxWidth = ""; }
			else {
				if (AllowDecimals) { InputBoxWidth = (l2 + l1 + 1).ToString(); }
				else { InputBoxWidth = l2.ToString(); }
			}
			// A non-numeric Total is passed through ScriptMethods.TagScript. Numeric totals stay
			// as they were read.
			if (!GlobalMethods.IsDouble(Total, false)) { Total = ScriptMethods.TagScript(Total); }
		}

		/// <summary>
		/// Same as version 3, except that both cell alignments are read and discarded, so they keep
		/// the values this object already holds.
		/// </summary>
		private void ReadStudyFileVersion2(CStudyFile oStudyFile)
		{
			AllowDecimals = oStudyFile.Stream.ReadLineBoolean();			// m_bAllowDecimals;
			RequireResponse = oStudyFile.Stream.ReadLineBoolean();			// m_bRequireResponse;
			RequireSubResponse = oStudyFile.Stream.ReadLineBoolean();		// m_bRequireSubResponse
			ErrorOver = oStudyFile.Stream.ReadTextBlock();					// m_strErrorOver;
			ErrorUnder = oStudyFile.Stream.ReadTextBlock();					// m_strErrorUnder;
			oStudyFile.Stream.ReadLineInt32();								// m_enumCellTextAlign;
			oStudyFile.Stream.ReadLineInt32();								// m_enumCellTextVAlign;
			InputLabelPos = (EAlign.Enum) oStudyFile.Stream.ReadLineInt32();// m_enumInputLabelPos;
			InputBoxWidth = oStudyFile.Stream.ReadTextBlock();				// m_strInputBoxWidth
			ErrorString = oStudyFile.Stream.ReadLine();						// m_strErrorString;
			InputLabel = oStudyFile.Stream.ReadTextBlock();					// m_strInputLabel
			Total = oStudyFile.Stream.ReadTextBlock();						// m_strTotal;
		}
		#endregion

		#region Printing
		/// <summary>
		/// Always prints the type. The other settings print only when the details key is present in
		/// dictSettings.
		/// </summary>
		public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
		{
			oFile.Label2("Type");
			oFile.WriteLine("Constant Sum");
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS))
			{
				oFile.Label2("Required");
				oFile.WriteLine(RequireResponse ? "YES" : "NO");
				oFile.Label2("Require Response to All");
				oFile.WriteLine(RequireSubResponse ? "YES" : "NO");
                       // The error text needs its own key in addition to the details key, and is
                       // skipped when it is empty.
                       if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT) && this.ErrorString != "")
				{
					oFile.Label2("Error Text");
                              oFile.WriteLine(this.ErrorString);
				}
				if (this.InputLabel != "")
				{
					oFile.Label2("Cell Input Labels");
					oFile.WriteLine(this.InputLabel);
				}
				// Empty settings are skipped. Total and the two tolerances are written with
				// BRASATECScript and then closed with WriteLine.
				if (this.Total != "")
				{
					oFile.Label2("Total");
					oFile.BRASATECScript(Total);
                              oFile.WriteLine();
				}
				if (this.ErrorUnder != "")
				{
					oFile.Label2("Allowed Below");
					oFile.BRASATECScript(this.ErrorUnder);
					oFile.WriteLine();
				}
				if (this.ErrorOver != "")
				{
					oFile.Label2("Allowed Above");
					oFile.BRASATECScript(this.ErrorOver);
					oFile.WriteLine();
				}
			}
		}

		#endregion

		/// <summary>
		/// Copies the setting values only. The MEV statuses stay NORMAL from the constructor.
		/// </summary>
		public override CGridVarConstantSum Clone()
		{
			return new CGridVarConstantSum
			{
				AllowDecimals = AllowDecimals,
				CellTextAlign = CellTextAlign,
				CellTextVAlign = CellTextVAlign,
				ErrorOver = ErrorOver,
				ErrorString = ErrorString,
				ErrorUnder = ErrorUnder,
				InputBoxWidth = InputBoxWidth,
				InputLabel = InputLabel,
				InputLabelPos = InputLabelPos,
				RequireResponse = RequireResponse,
				RequireSubResponse = RequireSubResponse,
				Total = Total
			};
		}

		/// <summary>
		/// Copies values together with their MEV statuses, so the target keeps the multi-edit state
		/// of its source. Shared settings are always copied; the constant-sum ones only when the
		/// source's type name matches this class's name.
		/// </summary>
		public void CopySettings(IGridVariable oGridVar)
		{
			// Copy Values common to all grid variables

			this.CellTextAlign						= oGridVar.CellTextAlign;
			this.CellTextAlignMEVStatus				= oGridVar.CellTextAlignMEVStatus;
			this.CellTextVAlign						= oGridVar.CellTextVAlign;
			this.CellTextVAlignMEVStatus			= oGridVar.CellTextVAlignMEVStatus;
			this.ErrorString						= oGridVar.ErrorString;
			this.ErrorStringMEVStatus				= oGridVar.ErrorStringMEVStatus;
			this.InputLabel							= oGridVar.InputLabel;
			this.InputLabelMEVStatus				= oGridVar.InputLabelMEVStatus;
			this.InputLabelPos						= oGridVar.InputLabelPos;
			this.InputLabelPosMEVStatus				= oGridVar.InputLabelPosMEVStatus;
			this.VariableTypeMEVStatus				= oGridVar.VariableTypeMEVStatus;

			// Copy values for different variables data
			if( oGridVar.GetType().Name == this.GetType().Name )
			{
				// Runs only when the type names matched above, so the source is a class with this
				// name.
				CGridVarConstantSum	oConstantSumVar 	= (CGridVarConstantSum) oGridVar;

				this.AllowDecimals 						= oConstantSumVar.AllowDecimals;
				this.AllowDecimalsMEVStatus				= oConstantSumVar.AllowDecimalsMEVStatus;		
				this.ErrorOver	 						= oConstantSumVar.ErrorOver;
				this.ErrorOverMEVStatus					= oConstantSumVar.ErrorOverMEVStatus;
				this.ErrorUnder 						= oConstantSumVar.ErrorUnder;
				this.ErrorUnderMEVStatus				= oConstantSumVar.ErrorUnderMEVStatus;
				this.RequireResponse					= oConstantSumVar.RequireResponse;
				this.RequireResponseMEVStatus			= oConstantSumVar.RequireResponseMEVStatus;		
				this.RequireSubResponse 				= oConstantSumVar.RequireSubResponse;
				this.RequireSubResponseMEVStatus		= oConstantSumVar.RequireSubResponseMEVStatus;
				this.Total 								= oConstantSumVar.Total;
				this.TotalMEVStatus						= oConstantSumVar.TotalMEVStatus;
				this.InputBoxWidth 						= oConstantSumVar.InputBoxWidth;
				this.InputBoxWidthMEVStatus				= oConstantSumVar.InputBoxWidthMEVStatus;		
			}
		}
		
		/// <summary>
		/// Defaults: a total of 100 with zero tolerance on either side, a response required, whole
		/// numbers only, labels on the left and a blank input box width, which GetQstObject turns
		/// into a computed width.
		/// </summary>
		public CGridVarConstantSum()
		{
			// MultiEditDlg
			AllowDecimalsMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			CellTextAlignMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			CellTextVAlignMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			ErrorOverMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			ErrorStringMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			ErrorUnderMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			InputBoxWidthMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			InputLabelMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			InputLabelPosMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			RequireResponseMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			RequireSubResponseMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			VariableTypeMEVStatus = EMultiEditValueStatus.Enum.NORMAL;
			TotalMEVStatus = EMultiEditValueStatus.Enum.NORMAL;

			AllowDecimals = false;
			RequireResponse = true;
			RequireSubResponse = false;
			CellTextAlign = EAlign.Enum.DEFAULT;
			CellTextVAlign = EAlign.Enum.DEFAULT;
			InputLabelPos = EAlign.Enum.LEFT;
			ErrorOver = "0";
			ErrorString = "";
			ErrorUnder = "0";
			InputBoxWidth = "";
			InputLabel = "";
			Total = "100";
		}

		#region Serialization Constructor
		//**********************************************************************
		// CGridVarConstantSum
		// Serialization Constructor
		//**********************************************************************
		public CGridVarConstantSum(SerializationInfo info, StreamingContext context)
		{
			// Reads the keys written by GetObjectData. A missing key makes SerializationInfo
			// throw. The MEV statuses are not stored, so they keep their default value.
			AllowDecimals			= (bool)info.GetBoolean("AllowDecimals");
			RequireResponse			= (bool)info.GetBoolean("RequireResponse");
			RequireSubResponse		= (bool)info.GetBoolean("RequireSubResponse");
			ErrorOver				= (string)info.GetString("ErrorOver");
			ErrorUnder				= (string)info.GetString("ErrorUnder");
			CellTextAlign			= (EAlign.Enum)info.GetValue("CellTextAlign", typeof(EAlign.Enum));
			CellTextVAlign			= (EAlign.Enum)info.GetValue("CellTextVAlign", typeof(EAlign.Enum));
			InputLabelPos			= (EAlign.Enum)info.GetValue("InputLabelPos", typeof(EAlign.Enum));
			InputBoxWidth			= (string)info.GetString("InputBoxWidth");
			ErrorString				= (string)info.GetString("ErrorString");
			InputLabel				= (string)info.GetString("InputLabel");
			Total					= (string)info.GetString("Total");
		}
		#endregion
	}
}
