/*
 * Holds two more free-format variables built the same way as the radio variable: a hidden variable
 * whose data type chooses its paths, and a numeric answer variable. Each writes and reads its
 * settings through .NET serialization, clipboard XML and a versioned line-based study file, where
 * Load picks a reader by the leading version line. Older layouts load only after the study file
 * approves conversion. Each variable also registers its name in the script symbol table and
 * describes an upload column. That column carries a callback that builds the export symbol later,
 * from positional arguments captured when the column is made. The numeric variable adds
 * script-valued minimum, maximum and N/A settings, which it verifies, sends to the runtime
 * question object and resets for previews.
 */
namespace BRASATEC.ZaldeVia
{
	using System;
	using System.Runtime.Serialization;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;

	[Serializable]
	public class CFFVarHidden : CFFVar<CFFVarHidden>
	{
		/// <summary>
		/// Save writes this number first, and Load reads the current layout directly.
		/// </summary>
		protected const int CurrentVersion = 3;
		public const string ClipboardXmlElementName = @"ffVarHidden";

		public EDataType.Enum DataType { get; set; }

		/// <summary>
		/// A new hidden variable stores text and has an empty name.
		/// </summary>
		public CFFVarHidden()
		{
			Name = @"";
			DataType = EDataType.Enum.TEXT;
		}

		/// <summary>
		/// Reads the same two keys that GetObjectData writes.
		/// </summary>
		public CFFVarHidden(SerializationInfo info, StreamingContext context)
		{
			Name = info.GetString(@"Name");
			DataType = (EDataType.Enum) info.GetValue(@"DataType", typeof (EDataType.Enum));
		}

		protected override string QstType
		{
			get { return @"HiddenVar"; }
		}

		public override EFreeFormatVariableType.Enum VariableType
		{
			get { return EFreeFormatVariableType.Enum.HIDDEN; }
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(@"Name", Name);
			info.AddValue(@"DataType", DataType);
		}

		public override string ElementName
		{
			get { return ClipboardXmlElementName; }
		}

		/// <summary>
		/// The version attribute is fixed at "1", and DataType is written as its integer value.
		/// </summary>
		public override XElement GetElement()
		{
			return new XElement(
				ClipboardXmlElementName,
				new XAttribute(@"version", @"1"),
				new XElement(@"name", Name),
				new XElement(@"datatype", (int) DataType)
			);
		}

		protected override void SetElementHandler(XElement xml)
		{
			// Only "datatype" is read here. The explicit int conversion throws when the element is
			// missing.
			DataType = (EDataType.Enum) (int) xml.Element(@"datatype");
		}

		public override void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
		{
			// INTEGER or NUMERIC registers the name as a number, and every other data type
			// registers it as a string.
			if (DataType == EDataType.Enum.INTEGER || DataType == EDataType.Enum.NUMERIC)
			{
				oTableBuilder.AddVarDef(Name, EIlType.Enum.NUMBER_TYPE);
				oTableBuilder.AddVarDef(Name, EIlType.Enum.FF_HIDDEN_NUMBER);
			}
			else
			{
				oTableBuilder.AddVarDef(Name, EIlType.Enum.STRING_TYPE);
				oTableBuilder.AddVarDef(Name, EIlType.Enum.FF_HIDDEN_STRING);
			}
		}

		public override void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix="")
		{
			// A two-line field label: the free-format name and "Hidden" on the first line, and the
			// data type's description on the second.
			var strFieldType =
				EQuestionType.EnumToString(EQuestionType.Enum.FREE_FORMAT) + " Hidden" + "\r\n" +
				DataType.ToDescription();

			var strUploadType = @"";
			// Same mapping as the other variables: UNDEFINED and TEXT give "text", NUMERIC gives
			// "double" and INTEGER gives "int". Other values leave the upload type empty.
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
				Verifier = new CEmptyVerifier { FieldType = strFieldType },
				IsGeneratable = true,
				Owner = this
			};
			oCallback.SendMessage("Loading upload symbol " + symbol.Name);

			// The callback reads these values by position: [0] is the data tag, [1] is the loop
			// suffix and [2] is the owning question's name, used to find the question at export
			// time.
			symbol.ToExportSymbolArgs = new object[] { symbol.Name, strLoopSuffix, FreeFormatQuestion.Name };

			symbol.ToExportSymbol = (oJob , oRecodeMap , oValues) =>
			{
				var strTag = (string)oValues[0];
				var strLoopValues = (string)oValues[1];
				var oQuestionManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener(@"CQuestionManager");
				var oFreeFormatQuestion = (CFreeFormatQuestion)oQuestionManager[oQuestionManager.GetQuestionIndex((string)oValues[2])];

				// A recode map may rewrite the loop suffix, and the export name is Name plus the
				// result.
				if (oRecodeMap != null)
				{
					strLoopValues = oRecodeMap.RecodeLoopSuffix(Name, strLoopValues);
				}

				var oSymbol = new CExportSymbol
				{
					Name = Name + strLoopValues,
					ExportType = EExportType.Enum.STRING,
					VariableLabel = GetVariableLabel(oJob, oFreeFormatQuestion)
				};
				SetExportSymbolDataSettings(oSymbol, oJob.FixedWidths, DataType);
				// These assignments run after SetExportSymbolDataSettings, so they decide the
				// final type and width. Under fixed widths, INTEGER gets width 9 and NUMERIC gets
				// width 25 with 15 decimal places. Text and other types become STRING with width
				// 999. Without fixed widths no width is set here, but NUMERIC still gets 15
				// decimal places.
				if (DataType == EDataType.Enum.INTEGER || DataType == EDataType.Enum.NUMERIC)
				{
					oSymbol.ExportType = EExportType.Enum.NUMERIC;
					if (oJob.FixedWidths)
					{
						if (DataType == EDataType.Enum.INTEGER)
						{
							oSymbol.Width = 9;
						}
						else
						{
							oSymbol.Width = 25;
						}
					}
					
					if (DataType == EDataType.Enum.NUMERIC)
					{
						oSymbol.NumDecimalPlaces = 15;
					}
				}
				else
				{
					oSymbol.ExportType = EExportType.Enum.STRING;
					if (oJob.FixedWidths)
					{
						oSymbol.Width = 999;
					}
				}
				oSymbol.DataTags.Add(strTag);
				return new[] { oSymbol }.ToList();
			};
			
			oSymbolTable.Add(symbol);
		}

		public override void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
		{
			PreparePreviewStudy(oOrigStudy, oTestStudy);
		}

		public override void Load(CStudyFile oStudyFile)
		{
			// The leading version line selects the reader, and an unknown version throws with the
			// current line number.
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
				case 2:
					oAction = ReadStudyFileVersion2;
					bShouldConvert = true;
					break;
				case 1:
					oAction = ReadStudyFileVersion1;
					bShouldConvert = true;
					break;
			}

			// Versions 1 and 2 need the study file's ShouldConvert to approve. Otherwise loading
			// stops with a cancel exception.
			if (bShouldConvert && !oStudyFile.ShouldConvert())
			{
				throw new StudyConversionCancelException("The study load has been canceled.");
			}

			oAction(oStudyFile);
		}

		public override void Save(CStudyFile oStudyFile)
		{
			// Line order must match ReadStudyFileCurrentVersion: version, Name, then DataType as
			// an integer.
			oStudyFile.Stream.WriteLine(CurrentVersion.ToString());

			oStudyFile.Stream.WriteLine(Name);
			oStudyFile.Stream.WriteLine((int)DataType);
		}

		protected override void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			Name = oStudyFile.Stream.ReadLine();
			DataType = (EDataType.Enum)oStudyFile.Stream.ReadLineInt32();
		}

		void ReadStudyFileVersion2(CStudyFile oStudyFile)
		{
			Name = oStudyFile.Stream.ReadLine();
			// Version 2 stored its own codes. Code 1 becomes TEXT and 2 becomes INTEGER, and any
			// other code also ends as TEXT.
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
		/// Version 1 stored only the name, so DataType keeps its current value.
		/// </summary>
		void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			Name = oStudyFile.Stream.ReadLine();
		}

		/// <summary>
		/// Prints only the name and type. The settings table and the force flag are not consulted.
		/// </summary>
		public override void PrintToFile(IPrintToFile oFile, System.Collections.Hashtable dictSettings, bool bForce)
		{
			oFile.Label2("Name");
			oFile.WriteLine(Name);

			oFile.Label2("Type");
			oFile.WriteLine("hidden");
		}

		public override CFFVarHidden Clone()
		{
			// The copy holds the name and the data type.
			return new CFFVarHidden
			{
				Name = Name,
				DataType = DataType
			};
		}

		public override EDataCategory.Enum Category { get { return EDataCategory.Enum.FREE_FORMAT_HIDDEN; } }

		/// <summary>
		/// The symbol of this variable's data column; its type and width follow DataType.
		/// </summary>
		public override CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap) {
			// STRING is the starting type. SetExportSymbolDataSettings receives DataType and the
			// profile's fixed-width flag.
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

namespace BRASATEC.ZaldeVia
{
	using System;
	using System.Runtime.Serialization;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;

	[Serializable]
	public class CFFVarNumeric : CFFAnswerVar<CFFVarNumeric>
	{
		/// <summary>
		/// Save writes this number first, and Load reads the current seven-field layout directly.
		/// </summary>
		protected const int CurrentVersion = 3;
		public const string ClipboardXmlElementName = @"ffVarNumeric";

		protected override string QstType
		{
			get { return @"NumericVar"; }
		}

		public override EFreeFormatVariableType.Enum VariableType { get { return EFreeFormatVariableType.Enum.NUMERIC; } }

		public bool Required { get; set; }

		/// <summary>
		/// The seven keys here must match those read by the serialization constructor below.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(@"AllowDecimals", AllowDecimals);
			info.AddValue(@"Required", Required);
			info.AddValue(@"MaxValue", MaxValue);
			info.AddValue(@"MinValue", MinValue);
			info.AddValue(@"NAValue", NAValue);
			info.AddValue(@"ErrorText", ErrorText);
			info.AddValue(@"Name", Name);
		}

		public override string ElementName { get { return ClipboardXmlElementName; } }

		/// <summary>
		/// MinValue, MaxValue and NAValue are written as element text, so they may hold script
		/// expressions as well as plain numbers.
		/// </summary>
		public override XElement GetElement()
		{
			return new XElement(
				ClipboardXmlElementName,
				new XAttribute(@"version", @"1"),
				new XElement(@"name", Name),
				new XElement(@"required", Required),
				new XElement(@"errorText", ErrorText),
				new XElement(@"minValue", MinValue),
				new XElement(@"maxValue", MaxValue),
				new XElement(@"naValue", NAValue),
				new XElement(@"allowDecimals", AllowDecimals)
			);
		}

		protected override void SetElementHandler(XElement xml)
		{
			// The base class reads its part first. The two bool casts throw when their elements
			// are missing.
			base.SetElementHandler(xml);

			Required = (bool)xml.Element(@"required");
			// Text() is used on the three value elements, whose contents are strings.
			MinValue = xml.Element(@"minValue").Text();
			MaxValue = xml.Element(@"maxValue").Text();
			NAValue = xml.Element(@"naValue").Text();
			AllowDecimals = (bool)xml.Element(@"allowDecimals");
		}

		/// <summary>
		/// MaxValue, MinValue and NAValue hold script text, not parsed numbers. The runtime object,
		/// the verifier and the study check all take them as strings.
		/// </summary>
		public bool AllowDecimals { get; set; }
		public string MaxValue { get; set; }
		public string MinValue { get; set; }
		public string NAValue { get; set; }

		public override void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
		{
			// A numeric variable always registers as a number, whatever AllowDecimals says.
			oTableBuilder.AddVarDef(Name, EIlType.Enum.NUMBER_TYPE);
			oTableBuilder.AddVarDef(Name, EIlType.Enum.NUMERIC);
		}

		/// <summary>
		/// Each value that GlobalMethods.IsDouble rejects falls back to a default: MinValue to "0",
		/// MaxValue to "100" and NAValue to empty. For example, MinValue "[Q1]+1" becomes "0" when
		/// IsDouble rejects it. The error text is cleared as well.
		/// </summary>
		public override void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
		{
			ErrorText = "";
			if (!GlobalMethods.IsDouble(MinValue, false)) MinValue = "0";
			if (!GlobalMethods.IsDouble(MaxValue, false)) MaxValue = "100";
			if (!GlobalMethods.IsDouble(NAValue, false)) NAValue = "";
		}

		public override void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
		{
			PreparePreviewStudy(oOrigStudy, oTestStudy);
		}

		public override IQstItem GetQstObject(CSymbolTables oSymbolTables)
		{
			var iqstFactory = new CQstItemFactory();
			var oQstObject = (CQstObject)base.GetQstObject(oSymbolTables);

			if (Required){
				oQstObject.AddItem("required", iqstFactory.GetNewLong(1));
			}

			// Min and max are always sent, expanded by STEP against the symbol tables. N/A is sent
			// only when non-empty, and "decimal" as the long 1 only when decimals are allowed.
			oQstObject.AddItem("min", iqstFactory.GetNewString(ScriptMethods.STEP(MinValue, oSymbolTables)));
			oQstObject.AddItem("max", iqstFactory.GetNewString(ScriptMethods.STEP(MaxValue, oSymbolTables)));

			if (NAValue != "")
			{
				oQstObject.AddItem("na", iqstFactory.GetNewString(ScriptMethods.STEP(NAValue, oSymbolTables)));
			}

			if (AllowDecimals)
			{
				oQstObject.AddItem("decimal", iqstFactory.GetNewLong(1));
			}

			if (ErrorText != "")
			{
				oQstObject.AddItem("errtxt", iqstFactory.GetNewString(ScriptMethods.ESTEP(ErrorText, oSymbolTables)));
			}

			return oQstObject;
		}

		public override void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix="")
		{
			// The verifier gets the raw min, max and N/A strings plus the decimal flag. The upload
			// type follows AllowDecimals: "double" when decimals are allowed and "int" when not.
			var verifier = new CNumericVerifier
			{
				FieldType = EQuestionType.EnumToString(EQuestionType.Enum.FREE_FORMAT) + " " + EQuestionType.EnumToString(EQuestionType.Enum.NUMERIC),
				Decimal = AllowDecimals,
				Min = MinValue,
				Max = MaxValue,
				NaValue = NAValue
			};

			var symbol = new CUploadSymbol
			{
				SymbolUse = enumType,
				Name = Name + strLoopSuffix,
				UploadType = AllowDecimals ? "double" : "int",
				Verifier = verifier,
				IsGeneratable = true,
				Owner = this
			};
			oCallback.SendMessage("Loading upload symbol " + symbol.Name);

			// The callback reads these values by position: [0] is the data tag, [1] is the loop
			// suffix and [2] is the question name.
			symbol.ToExportSymbolArgs = new object[] { symbol.Name, strLoopSuffix, FreeFormatQuestion.Name };

			symbol.ToExportSymbol = (oJob , oRecodeMap , oValues) =>
			{
				var strTag = (string)oValues[0];
				var strLoopValues = (string)oValues[1];
				var oQuestionManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener(@"CQuestionManager");
				var oFreeFormatQuestion = (CFreeFormatQuestion)oQuestionManager[oQuestionManager.GetQuestionIndex((string)oValues[2])];

				if (oRecodeMap != null)
				{
					strLoopValues = oRecodeMap.RecodeLoopSuffix(Name, strLoopValues);
				}

				// The export symbol is always NUMERIC. Allowed decimals give 15 decimal places
				// and, under fixed widths, width 25. Without decimals, a fixed-width export gets
				// width 9.
				var oSymbol = new CExportSymbol()
				{
					Name = Name + strLoopValues,
					ExportType = EExportType.Enum.NUMERIC
				};
				if (AllowDecimals)
				{
					oSymbol.NumDecimalPlaces = 15;
				}

				if (oJob.FixedWidths)
				{
					if (AllowDecimals)
					{
						oSymbol.Width = 25;
					}
					else
					{
						oSymbol.Width = 9;
					}
				}

				oSymbol.VariableLabel = GetVariableLabel(oJob, oFreeFormatQuestion);
				oSymbol.DataTags.Add(strTag);
				return new[] { oSymbol }.ToList();
			};
			
			oSymbolTable.Add(symbol);
		}

		public override void Load(CStudyFile oStudyFile)
		{
			// The version line selects the reader, and an unknown version throws with the current
			// line number.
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
				case 2:
					oAction = ReadStudyFileVersion2;
					bShouldConvert = true;
					break;
				case 1:
					oAction = ReadStudyFileVersion1;
					bShouldConvert = true;
					break;
			}

			// Versions 1 and 2 load only after ShouldConvert approves. Otherwise a cancel
			// exception stops the load.
			if (bShouldConvert && !oStudyFile.ShouldConvert())
			{
				throw new StudyConversionCancelException("The study load has been canceled.");
			}

			oAction(oStudyFile);
		}

		public override void Save(CStudyFile oStudyFile)
		{
			// MaxValue is written before MinValue, and the three values go out as text blocks.
			// ReadStudyFileCurrentVersion must read them in this same order.
			oStudyFile.Stream.WriteLine(CurrentVersion.ToString());
			oStudyFile.Stream.WriteLine(AllowDecimals);
			oStudyFile.Stream.WriteLine(Required);
			oStudyFile.Stream.WriteLine(ErrorText);
			oStudyFile.Stream.WriteTextBlock(MaxValue);
			oStudyFile.Stream.WriteTextBlock(MinValue);
			oStudyFile.Stream.WriteTextBlock(NAValue);
			oStudyFile.Stream.WriteLine(Name);
		}

		protected override void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			AllowDecimals = oStudyFile.Stream.ReadLineBoolean();
			Required = oStudyFile.Stream.ReadLineBoolean();
			ErrorText = oStudyFile.Stream.ReadLine();
			MaxValue = oStudyFile.Stream.ReadTextBlock();
			MinValue = oStudyFile.Stream.ReadTextBlock();
			NAValue = oStudyFile.Stream.ReadTextBlock();
			Name = oStudyFile.Stream.ReadLine();
		}

		/// <summary>
		/// Version 2 has no N/A block, so NAValue keeps its current value.
		/// </summary>
		protected void ReadStudyFileVersion2(CStudyFile oStudyFile)
		{
			AllowDecimals = oStudyFile.Stream.ReadLineBoolean();
			Required = oStudyFile.Stream.ReadLineBoolean();
			ErrorText = oStudyFile.Stream.ReadLine();
			MaxValue = oStudyFile.Stream.ReadTextBlock();
			MinValue = oStudyFile.Stream.ReadTextBlock();
			Name = oStudyFile.Stream.ReadLine();
		}

		void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			AllowDecimals = oStudyFile.Stream.ReadLineBoolean();
			Required = oStudyFile.Stream.ReadLineBoolean();
			// Version 1 has an extra integer line after Required, which is read and discarded. Max
			// and min were single lines there, not text blocks.
			oStudyFile.Stream.ReadLineInt32();
			ErrorText = oStudyFile.Stream.ReadLine();
			MaxValue = oStudyFile.Stream.ReadLine();
			MinValue = oStudyFile.Stream.ReadLine();
			Name = oStudyFile.Stream.ReadLine();
		}

		public override void PrintToFile(IPrintToFile oFile, System.Collections.Hashtable dictSettings, bool bForce)
		{
			oFile.Label2("Name");
			oFile.WriteLine(Name);

			oFile.Label2("Type");
			oFile.WriteLine("text (Numeric)");

			// The detail setting gates all further output. Error text also needs its own setting
			// and non-empty text, while min, max and N/A are always printed as script under
			// details.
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

				oFile.Label2("Min Value");
				oFile.BRASATECScript(MinValue);
				oFile.WriteLine();

				oFile.Label2("Max Value");
				oFile.BRASATECScript(MaxValue);
				oFile.WriteLine();

				oFile.Label2("N/A Value");
				oFile.BRASATECScript(NAValue);
				oFile.WriteLine();
			}
		}

		public override void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
		{
			var strPreText = "Free Format Variable '" + Name + "' - ";
			ScriptMethods.VerifyScriptInText(ErrorText, oSymbolTables, oResults, strPreText + "Error Text - ");

			// Min and max are always verified as numeric expressions. N/A is verified only when
			// non-empty, matching how GetQstObject sends it.
			ScriptMethods.VerifyNumericExpression(MinValue, oSymbolTables, oResults, strPreText + "Minimum Value - ");
			ScriptMethods.VerifyNumericExpression(MaxValue, oSymbolTables, oResults, strPreText + "Maximum Value - ");
			if (NAValue != "")
			{
				ScriptMethods.VerifyNumericExpression(NAValue, oSymbolTables, oResults, strPreText + "N/A Value - ");
			}
		}

		public override CFFVarNumeric Clone()
		{
			// The copy carries all seven settings, and the strings are shared because strings are
			// immutable.
			return new CFFVarNumeric
			{
				AllowDecimals = AllowDecimals,
				ErrorText = ErrorText,
				MaxValue = MaxValue,
				MinValue = MinValue,
				NAValue = NAValue,
				Name = Name,
				Required = Required
			};
		}

		/// <summary>
		/// Defaults: required, whole numbers only, range "0" to "100", no N/A value and no error
		/// text.
		/// </summary>
		public CFFVarNumeric()
		{
			AllowDecimals = false;
			Required = true;
			MaxValue = "100";
			MinValue = "0";
			NAValue = "";
			ErrorText = "";

			Name = "";
		}

		/// <summary>
		/// Reads the same seven keys that GetObjectData writes.
		/// </summary>
		public CFFVarNumeric(SerializationInfo info, StreamingContext context)
		{
			AllowDecimals = info.GetBoolean(@"AllowDecimals");
			Required = info.GetBoolean(@"Required");
			MaxValue = info.GetString(@"MaxValue");
			MinValue = info.GetString(@"MinValue");
			NAValue = info.GetString(@"NAValue");
			ErrorText = info.GetString(@"ErrorText");
			Name = info.GetString(@"Name");
		}

		private void ObjectInvariant()
		{
		}

		public override EDataCategory.Enum Category { get { return EDataCategory.Enum.FREE_FORMAT_NUMERIC; } }

		/// <summary>
		/// The symbol of this variable's data column: a number, with decimals when AllowDecimals.
		/// </summary>
		public override CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap) {
			// AllowDecimals is turned into a data type here: true gives NUMERIC and false gives
			// INTEGER. That type is handed to SetExportSymbolDataSettings with the profile's
			// fixed-width flag.
			CExportSymbol oSymbol = new CExportSymbol() {
				Name = strExportName,
				VariableLabel = GetVariableLabel(oProfile, FreeFormatQuestion)
			};
			SetExportSymbolDataSettings(oSymbol, oProfile.FixedWidths, AllowDecimals ? EDataType.Enum.NUMERIC : EDataType.Enum.INTEGER);
			return oSymbol;
		}
	}
}
