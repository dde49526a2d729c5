/*
 * Models one radio-button variable of a free-format question and carries it through each form the
 * program needs. It writes itself to, and reads itself from, .NET serialization, clipboard XML and
 * a line-based study file whose first line is a version number. It also registers its name in the
 * script symbol table, builds the runtime question object, describes its upload column and prints
 * its settings. DataType is the setting that steers most of this: INTEGER and NUMERIC take the
 * number paths, and every other value takes the string or text paths.
 */
namespace BRASATEC.ZaldeVia
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Runtime.Serialization;
	using System.Xml.Linq;

	[Serializable]
	public class CFFVarRadio : CFFAnswerVar<CFFVarRadio>
	{
		/// <summary>
		/// Save writes this number first, and Load reads the current layout without asking to
		/// convert. Raising it means the old layout still needs a reader in Load.
		/// </summary>
		protected const int CurrentVersion = 4;
		public const string ClipboardXmlElementName = @"ffVarRadio";

		protected override string QstType
		{
			get { return @"RadioVar"; }
		}

		public bool Required { get; set; }

		public EDataType.Enum DataType { get; set; }

		public override EFreeFormatVariableType.Enum VariableType { get { return EFreeFormatVariableType.Enum.RADIO; } }

		/// <summary>
		/// A new radio variable is required, has no error text and stores integer data.
		/// </summary>
		public CFFVarRadio()
		{
			Required = true;
			ErrorText = "";
			Name = "";
			DataType = EDataType.Enum.INTEGER;
		}

		/// <summary>
		/// Reads back exactly the four keys that GetObjectData writes, so a key renamed in one
		/// place must be renamed in the other.
		/// </summary>
		public CFFVarRadio(SerializationInfo info, StreamingContext context)
		{
			Required = info.GetBoolean(@"Required");
			ErrorText = info.GetString(@"ErrorText");
			Name = info.GetString(@"Name");
			DataType = (EDataType.Enum) info.GetValue(@"DataType", typeof (EDataType.Enum));
		}

		private void ObjectInvariant()
		{
		}

		public override string ElementName { get { return ClipboardXmlElementName; } }

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(@"Required", Required);
			info.AddValue(@"ErrorText", ErrorText);
			info.AddValue(@"Name", Name);
			info.AddValue(@"DataType", DataType);
		}

		/// <summary>
		/// The version attribute is always "1", whatever CurrentVersion is. DataType is written as
		/// its integer value so that SetElementHandler can cast it back.
		/// </summary>
		public override XElement GetElement()
		{
			return new XElement(
				ClipboardXmlElementName,
				new XAttribute(@"version", @"1"),
				new XElement(@"name", Name),
				new XElement(@"required", Required),
				new XElement(@"errorText", ErrorText),
				new XElement(@"datatype", (int) DataType)
			);
		}

		protected override void SetElementHandler(XElement xml)
		{
			// The base class handles its part of the element first. This override then reads only
			// "required" and "datatype".
			base.SetElementHandler(xml);

			// XElement's explicit bool and int conversions throw when the element is missing, so
			// clipboard XML without these elements fails here.
			Required = (bool) xml.Element(@"required");
			DataType = (EDataType.Enum) (int) xml.Element(@"datatype");
		}

		public override void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
		{
			// The name is registered under three types of one group. INTEGER or NUMERIC selects
			// the number group, and TEXT, UNDEFINED or any other value falls to the string group.
			if (DataType == EDataType.Enum.INTEGER || DataType == EDataType.Enum.NUMERIC)
			{
				oTableBuilder.AddVarDef(Name, EIlType.Enum.NUMBER_TYPE);
				oTableBuilder.AddVarDef(Name, EIlType.Enum.FF_RADIO_NUMBER);
				oTableBuilder.AddVarDef(Name, EIlType.Enum.FF_SINGLE_SELECT_NUMBER);
			}
			else
			{
				oTableBuilder.AddVarDef(Name, EIlType.Enum.STRING_TYPE);
				oTableBuilder.AddVarDef(Name, EIlType.Enum.FF_RADIO_STRING);
				oTableBuilder.AddVarDef(Name, EIlType.Enum.FF_SINGLE_SELECT_STRING);
			}
		}

		public override void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
		{
			// Only this instance's error text is cleared. The two study arguments are not used,
			// and test preparation shares this behaviour.
			ErrorText = "";
		}

		public override void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
		{
			PreparePreviewStudy(oOrigStudy, oTestStudy);
		}

		public override IQstItem GetQstObject(CSymbolTables oSymbolTables)
		{
			var iqstFactory = new CQstItemFactory();
			// The base object gets "required" as the long 1 only when Required is set. It gets
			// "errtxt" only for non-empty error text, expanded by ESTEP against the symbol tables.
			var oQstObject = (CQstObject)base.GetQstObject(oSymbolTables);

			if (Required) {
				oQstObject.AddItem("required", iqstFactory.GetNewLong(1));
			}

			if (ErrorText != "")
			{
				oQstObject.AddItem("errtxt", iqstFactory.GetNewString(ScriptMethods.ESTEP(ErrorText, oSymbolTables)));
			}

			return oQstObject;
		}

		public override void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix="")
		{
			// A two-line field label: the free-format and radio names on the first line, and the
			// data type's description on the second.
			var strFieldType =
				EQuestionType.EnumToString(EQuestionType.Enum.FREE_FORMAT) + " " +
				ESelectQuestionType.EnumToString(ESelectQuestionType.Enum.RADIO) + "\r\n" +
				DataType.ToDescription();

			var strUploadType = @"";
			// UNDEFINED and TEXT upload as "text", NUMERIC as "double" and INTEGER as "int". Any
			// other DataType leaves the upload type empty.
			switch (DataType)
			{
				case EDataType.Enum.UNDEFINED:
				case EDataType.Enum.TEXT:
					strUploadType = @"text";
					break;
				case EDataType.Enum.NUMERIC:
					strUploadType = @"double";
					break;
				case EDataType.Enum.INTEGER:
					strUploadType = @"int";
					break;
			}

			var symbol = new CUploadSymbol
			{
				SymbolUse = enumType,
				Name = Name + strLoopSuffix,
				UploadType = strUploadType,
				IsGeneratable = true,
				Verifier = new CEmptyVerifier { FieldType = strFieldType },
				Owner = this
			};
			oCallback.SendMessage("Loading upload symbol " + symbol.Name);

			// The export callback reads these values by position: [0] is the data tag (the upload
			// name), [1] is the loop suffix and [2] is the owning question's name.
			symbol.ToExportSymbolArgs = new object[] { symbol.Name, strLoopSuffix, FreeFormatQuestion.Name };

			// Runs at export time. It looks the question up by its stored name through the
			// question manager, so the label comes from the question as it is then.
			symbol.ToExportSymbol = (oJob , oRecodeMap , oValues) =>
			{
				var strTag = (string)oValues[0];
				var strLoopValues = (string)oValues[1];
				var oQuestionManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener(@"CQuestionManager");
				var oFreeFormatQuestion = (CFreeFormatQuestion)oQuestionManager[oQuestionManager.GetQuestionIndex((string)oValues[2])];

				// With a recode map, the loop suffix is rewritten before it is appended. For
				// example, Name "colour" with suffix "_3" gives tag "colour_3", and the export
				// name becomes "colour" plus the recoded suffix.
				if (oRecodeMap != null)
				{
					strLoopValues = oRecodeMap.RecodeLoopSuffix(Name, strLoopValues);
				}

				var oSymbol = new CExportSymbol
				{
					Name = Name + strLoopValues,
					VariableLabel = GetVariableLabel(oJob, oFreeFormatQuestion)
				};
				
				// Export type and width are left to SetExportSymbolDataSettings, driven by
				// DataType and the job's fixed-width flag.
				SetExportSymbolDataSettings(oSymbol, oJob.FixedWidths, DataType);

				oSymbol.DataTags.Add(strTag);
				return new[] { oSymbol }.ToList();
			};

			oSymbolTable.Add(symbol);
		}

		public override void Load(CStudyFile oStudyFile)
		{
			// The first line is the layout version. An unknown version throws with the stream's
			// current line in the message.
			var iVersion = oStudyFile.Stream.ReadLineInt32();

			bool bShouldConvert = true;
			Action<CStudyFile> oAction;
			switch (iVersion)
			{
				default:
					throw new Exception(string.Format(@"Invalid study file version on line {0}.", oStudyFile.Stream.Line));
				case CurrentVersion:
					oAction = ReadStudyFileCurrentVersion;
					bShouldConvert = false;
					break;
				case 3:
					oAction = ReadStudyFileVersion3;
					bShouldConvert = true;
					break;
				case 2:
					oAction = ReadStudyFileVersion2;
					bShouldConvert = true;
					break;
				case 1:
					oAction = ReadStudyFileVersion1;
					bShouldConvert = true;
					break;
			}

			// Older layouts load only after the study file's ShouldConvert approves. Otherwise the
			// load stops with a cancel exception before any field is read.
			if (bShouldConvert && !oStudyFile.ShouldConvert())
			{
				throw new StudyConversionCancelException("The study load has been canceled.");
			}

			oAction(oStudyFile);
		}

		public override void Save(CStudyFile oStudyFile)
		{
			// Line order here must match ReadStudyFileCurrentVersion exactly: version, Required,
			// ErrorText, Name, then DataType as an integer.
			oStudyFile.Stream.WriteLine(CurrentVersion.ToString());
			oStudyFile.Stream.WriteLine(Required);
			oStudyFile.Stream.WriteLine(ErrorText);
			oStudyFile.Stream.WriteLine(Name);
			oStudyFile.Stream.WriteLine((int)DataType);
		}

		protected override void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			Required = oStudyFile.Stream.ReadLineBoolean();
			ErrorText = oStudyFile.Stream.ReadLine();
			Name = oStudyFile.Stream.ReadLine();
			DataType = (EDataType.Enum)oStudyFile.Stream.ReadLineInt32();
		}

		/// <summary>
		/// Version 3 stored its own data-type codes. Code 1 becomes TEXT and 2 becomes INTEGER, and
		/// any other code also ends as TEXT.
		/// </summary>
		void ReadStudyFileVersion3(CStudyFile oStudyFile)
		{
			Required = oStudyFile.Stream.ReadLineBoolean();
			ErrorText = oStudyFile.Stream.ReadLine();
			Name = oStudyFile.Stream.ReadLine();
			long iDataType = oStudyFile.Stream.ReadLineInt32();
			EDataType.Enum enumDataType = EDataType.Enum.TEXT;
			switch (iDataType)
			{
				case 1: enumDataType = EDataType.Enum.TEXT; break;
				case 2: enumDataType = EDataType.Enum.INTEGER; break;
			}
			DataType = enumDataType;
		}

		/// <summary>
		/// Version 2 has no data-type line, so DataType keeps whatever value the object already
		/// held.
		/// </summary>
		void ReadStudyFileVersion2(CStudyFile oStudyFile)
		{
			Required = oStudyFile.Stream.ReadLineBoolean();
			ErrorText = oStudyFile.Stream.ReadLine();
			Name = oStudyFile.Stream.ReadLine();
		}

		void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			Required = oStudyFile.Stream.ReadLineBoolean();
			// Version 1 has an extra integer line between Required and ErrorText. It is read and
			// discarded to keep later lines aligned.
			oStudyFile.Stream.ReadLineInt32();
			ErrorText = oStudyFile.Stream.ReadLine();
			Name = oStudyFile.Stream.ReadLine();
		}

		public override void PrintToFile(IPrintToFile oFile, System.Collections.Hashtable dictSettings, bool bForce)
		{
			oFile.Label2("Name");
			oFile.WriteLine(Name);

			oFile.Label2("Type");
			oFile.WriteLine("radio");

			// The detail setting gates the Required line. The error text is printed only when the
			// error-text setting is also present and the text is non-empty.
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS))
			{
				oFile.Label2("Required");
				oFile.WriteLine(Required ? "YES" : "NO");

				if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT))
				{
					if (ErrorText != "")
					{
						oFile.Label2("Error Text");
						oFile.WriteLine(ErrorText);
					}
				}
			}
		}

		public override void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
		{
			var strPreText = "Free Format Variable '" + Name + "' - ";
			// Only the error text is checked, as script text. Results are prefixed with the
			// variable's name so they can be traced.
			ScriptMethods.VerifyScriptInText(ErrorText, oSymbolTables, oResults, strPreText + "Error Text - ");
		}

		public override CFFVarRadio Clone()
		{
			// The copy carries over the four settings this class defines.
			return new CFFVarRadio
			{
				ErrorText = ErrorText,
				Name = Name,
				Required = Required,
				DataType = DataType
			};
		}

		public override EDataCategory.Enum Category { get { return EDataCategory.Enum.FREE_FORMAT_RADIO; } }

		/// <summary>
		/// The symbol of this variable's data column; its type and width follow DataType.
		/// </summary>
		public override CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap) {
			// STRING is only the starting type. SetExportSymbolDataSettings then receives DataType
			// and the profile's fixed-width flag.
			CExportSymbol oSymbol = new CExportSymbol() {
				Name = strExportName,
				ExportType = EExportType.Enum.STRING,
				VariableLabel = GetVariableLabel(oProfile, FreeFormatQuestion)
			};
			SetExportSymbolDataSettings(oSymbol, oProfile.FixedWidths, DataType);
			return oSymbol;
		}
	}
}
