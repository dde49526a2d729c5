/*
 * Models a combo-box (single-select) answer variable of a free-format question whose value type
 * comes from DataType. DataType decides the symbol-table types, the upload type and the export
 * data settings, while Required and ErrorText shape the question object from GetQstObject. The
 * four settings pass through binary serialization, clipboard XML, the line-based study file and
 * Clone. Load reads version 4 directly and converts three older layouts once the user confirms.
 */
namespace BRASATEC.ZaldeVia {
	using System;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Xml.Linq;
	using System.ComponentModel;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[Serializable]
	public class CFFVarComboBox : CFFAnswerVar<CFFVarComboBox> {
		#region Fields

		/// <summary>
		/// Version 4 stores DataType as its integer value; version 3 stored a code mapped to TEXT
		/// or INTEGER, and versions 1 and 2 had no data type.
		/// </summary>
		protected const int CurrentVersion = 4;
		public const string ClipboardXmlElementName = "ffVarComboBox";

		#endregion Fields

		#region Properties

		protected override string QstType { get { return "ComboVar"; } }
		public override EFreeFormatVariableType.Enum VariableType { get { return EFreeFormatVariableType.Enum.COMBO; } }
		public bool Required { get; set; }

		public EDataType.Enum DataType { get; set; }

		#endregion Properties

		#region Constructor

		/// <summary>
		/// New combo boxes are required and integer-typed by default.
		/// </summary>
		public CFFVarComboBox() {
			Required = true;
			ErrorText = "";
			Name = "";
			DataType = EDataType.Enum.INTEGER;
		}

		/// <summary>
		/// Serialization constructor; DataType is read back as the enum type, and every key must
		/// match one written by GetObjectData.
		/// </summary>
		public CFFVarComboBox(SerializationInfo info, StreamingContext context) {
			this.Required = info.GetBoolean("Required");
			this.ErrorText = info.GetString("ErrorText");
			this.Name = info.GetString("Name");
			this.DataType = (EDataType.Enum)info.GetValue("DataType", (typeof(EDataType.Enum)));
		}

		private void ObjectInvariant() {
		}

		#endregion Constructor

		#region Methods

		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("Required", Required);
			info.AddValue("ErrorText", ErrorText);
			info.AddValue("Name", Name);
			info.AddValue("DataType", DataType);
		}

		#region Clipboard

		public override String ElementName {
			get { return ClipboardXmlElementName; }
		}

		/// <summary>
		/// DataType is written as its integer value so SetElementHandler can cast it back; the
		/// "version" attribute stays "1" regardless of CurrentVersion.
		/// </summary>
		public override XElement GetElement() {
			return new XElement(ClipboardXmlElementName,
				new XAttribute("version", "1"),
				new XElement("name", Name),
				new XElement("required", Required),
				new XElement("errorText", ErrorText),
				new XElement("datatype", (int)DataType)
			);
		}

		/// <summary>
		/// The base reads the shared elements. The casts throw when required or datatype is missing
		/// or unparseable, and the integer is cast to the enum without a range check.
		/// </summary>
		protected override void SetElementHandler(XElement xml) {
			base.SetElementHandler(xml);

			Required = (bool)xml.Element("required");
			DataType = (EDataType.Enum)(int)xml.Element("datatype");
		}

		#endregion

		#region Data Management

		/// <summary>
		/// INTEGER and NUMERIC register number types; every other DataType, including TEXT and
		/// UNDEFINED, registers string types.
		/// </summary>
		public override void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder) {
			//we can get away with this because the ffvars also have a type
			//	and this type is what we are really wanting
			
			if (DataType == EDataType.Enum.INTEGER || DataType == EDataType.Enum.NUMERIC) {
				oTableBuilder.AddVarDef(Name, EIlType.Enum.NUMBER_TYPE);
				oTableBuilder.AddVarDef(Name, EIlType.Enum.FF_SINGLE_SELECT_NUMBER);
			} else {
				oTableBuilder.AddVarDef(Name, EIlType.Enum.STRING_TYPE);
				oTableBuilder.AddVarDef(Name, EIlType.Enum.FF_SINGLE_SELECT_STRING);
			}
		}

		/// <summary>
		/// Unlike the check box, there are no bounds to repair, so preview preparation only clears
		/// the error text.
		/// </summary>
		public override void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy) {
			ErrorText = "";
		}

		public override void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy) {
			PreparePreviewStudy(oOrigStudy, oTestStudy);
		}

		/// <summary>
		/// "required" is added as 1 only when Required is set; when it is not, nothing is added.
		/// "errtxt" is added only for non-empty error text.
		/// </summary>
		public override IQstItem GetQstObject(CSymbolTables oSymbolTables) {
			CQstItemFactory oFactory = new CQstItemFactory();
			CQstObject oQuestion = (CQstObject)base.GetQstObject(oSymbolTables);

			if (Required) {
				oQuestion.AddItem("required", oFactory.GetNewLong(1));
			}

			if (this.ErrorText != "") {
				oQuestion.AddItem("errtxt", oFactory.GetNewString(ScriptMethods.ESTEP(ErrorText, oSymbolTables)));
			}

			return oQuestion;
		}

		/// <summary>
		/// Builds a single upload symbol whose verifier label puts the DataType description on a
		/// second line. A DataType outside the four listed cases leaves the upload type empty.
		/// </summary>
		public override void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "") {
			string strDataType = EQuestionType.EnumToString(EQuestionType.Enum.FREE_FORMAT) + " " + ESelectQuestionType.EnumToString(ESelectQuestionType.Enum.COMBO);
			strDataType += "\r\n" + DataType.ToDescription();

			string strUploadType = "";
			switch (DataType) {
				case EDataType.Enum.TEXT:
				case EDataType.Enum.UNDEFINED:
					strUploadType = "text";
					break;
				case EDataType.Enum.NUMERIC:
					strUploadType = "double";
					break;
				case EDataType.Enum.INTEGER:
					strUploadType = "int";
					break;
			}

			CUploadSymbol oSymbol = new CUploadSymbol() {
				SymbolUse = enumType,
				Name = this.Name + strLoopSuffix,
				UploadType = strUploadType,
				IsGeneratable = true,
				Verifier = new CEmptyVerifier() { FieldType = strDataType },
				Owner = this
			};

			oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
			oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, strLoopSuffix };
			// At export time the loop suffix may be recoded; the export column is named Name plus
			// that suffix and tagged with the original upload symbol name.
			oSymbol.ToExportSymbol = (oJob, oRecodeMap, oValues) => {
				string strSymbolName = (string)oValues[0];
				string strLoopingSuffix = (string)oValues[1];
				if (oRecodeMap != null) {
					strLoopingSuffix = oRecodeMap.RecodeLoopSuffix(this.Name, strLoopingSuffix);
				}
				CExportSymbol oSymbol1 = GetExportSymbol(Name + strLoopingSuffix, oJob, oRecodeMap);
				oSymbol1.DataTags.Add(strSymbolName);

				return new CExportSymbol[] { oSymbol1 }.ToList();
			};

			oSymbolTable.Add(oSymbol);

		}

		#region File IO
		/// <summary>
		/// Versions 1 to 3 need ShouldConvert to agree before they are read; refusing throws
		/// StudyConversionCancelException, and an unknown version throws with the stream line.
		/// </summary>
		public override void Load(CStudyFile oStudyFile) {
			int iStudyFileVersion = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> oReadHandler;
			bool bPromptToConvert = true;
			switch (iStudyFileVersion) {
				case 4:
					oReadHandler = ReadStudyFileCurrentVersion;
					bPromptToConvert = false;
					break;
				case 3:
					oReadHandler = ReadStudyFileVersion3;
					break;
				case 2:
					oReadHandler = ReadyStudyFileVersion2;
					break;
				case 1:
					oReadHandler = ReadStudyFileVersion1;
					break;
				default:
					throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}

			//older versions need confirmation before they are converted.
			if (bPromptToConvert && !oStudyFile.ShouldConvert()) {
				throw new StudyConversionCancelException("The study load has been canceled.");
			}

			oReadHandler(oStudyFile);
		}

		/// <summary>
		/// The write order must match ReadStudyFileCurrentVersion.
		/// </summary>
		public override void Save(CStudyFile oStudyFile) {
			oStudyFile.Stream.WriteLine(CurrentVersion.ToString());

			oStudyFile.Stream.WriteLine(Required);
			oStudyFile.Stream.WriteLine(ErrorText);
			oStudyFile.Stream.WriteLine(Name);
			oStudyFile.Stream.WriteLine((int)DataType);
		}

		protected override void ReadStudyFileCurrentVersion(CStudyFile oStudyFile) {
			Required = oStudyFile.Stream.ReadLineBoolean();
			ErrorText = oStudyFile.Stream.ReadLine();
			Name = oStudyFile.Stream.ReadLine();
			DataType = (EDataType.Enum)oStudyFile.Stream.ReadLineInt32();
		}

		/// <summary>
		/// Version 3 code 2 becomes INTEGER; code 1 and any other value become TEXT.
		/// </summary>
		private void ReadStudyFileVersion3(CStudyFile oStudyFile) {
			Required = oStudyFile.Stream.ReadLineBoolean();
			ErrorText = oStudyFile.Stream.ReadLine();
			Name = oStudyFile.Stream.ReadLine();
			switch (oStudyFile.Stream.ReadLineInt32()) {
				case 1:
					DataType = EDataType.Enum.TEXT;
					break;
				case 2:
					DataType = EDataType.Enum.INTEGER;
					break;
				default:
					DataType = EDataType.Enum.TEXT;
					break;
			}
		}

		/// <summary>
		/// Version 2 stored no data type, so DataType keeps whatever value the object already has
		/// (INTEGER after the default constructor).
		/// </summary>
		private void ReadyStudyFileVersion2(CStudyFile oStudyFile) {
			Required = oStudyFile.Stream.ReadLineBoolean();
			ErrorText = oStudyFile.Stream.ReadLine();
			Name = oStudyFile.Stream.ReadLine();
		}

		/// <summary>
		/// Version 1 has an integer line after Required that is read and discarded to keep the
		/// stream aligned.
		/// </summary>
		private void ReadStudyFileVersion1(CStudyFile oStudyFile) {
			Required = oStudyFile.Stream.ReadLineBoolean();
			oStudyFile.Stream.ReadLineInt32();
			ErrorText = oStudyFile.Stream.ReadLine();
			Name = oStudyFile.Stream.ReadLine();
		}
		#endregion File IO

		#endregion Data Management

		#region Output
		/// <summary>
		/// Details print only when the settings key is present; error text also needs its own key
		/// and a non-empty value.
		/// </summary>
		public override void PrintToFile(IPrintToFile oFile, System.Collections.Hashtable dictSettings, bool bForce) {
			oFile.Label2("Name");
			oFile.WriteLine(Name);

			oFile.Label2("Type");
			oFile.WriteLine("select (Combo Box)");

			//print out settings
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS)) {
				oFile.Label2("Required");
				oFile.WriteLine(Required ? "YES" : "NO");

				//print out error text
				if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT) &&
					this.ErrorText != "") {
					oFile.Label2("Error Text");
					oFile.WriteLine(ErrorText);
				}
			}
		}
		#endregion Output

		#region Verification
		/// <summary>
		/// Only the error text is verified, because a combo box has no numeric settings.
		/// </summary>
		public override void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults) {
			string strLocation = "Free Format Variable '" + Name + "' - ";

			ScriptMethods.VerifyScriptInText(ErrorText, oSymbolTables, oResults, strLocation + "Error Text - ");
		}
		#endregion Verification

		public override CFFVarComboBox Clone() {
			return new CFFVarComboBox() {
				ErrorText = this.ErrorText,
				Name = this.Name,
				Required = this.Required,
				DataType = this.DataType,
			};
		}

		#region Export
		public override EDataCategory.Enum Category { get { return EDataCategory.Enum.FREE_FORMAT_COMBO_BOX; } }

		/// <summary>
		/// Instead of setting the export type here, FixedWidths and DataType are passed to
		/// SetExportSymbolDataSettings; LoadUploadSymbols also builds its export column through
		/// this method.
		/// </summary>
		public override CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oJob, CRecodeMap oRecodeMap) {
			CExportSymbol oSym = new CExportSymbol() {
				Name = strExportName,
			};
			SetExportSymbolDataSettings(oSym, oJob.FixedWidths, DataType);
			oSym.VariableLabel = GetVariableLabel(oJob, this.FreeFormatQuestion);
			return oSym;
		}
		#endregion

		#endregion Methods
	}
}
