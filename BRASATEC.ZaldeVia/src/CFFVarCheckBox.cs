/*
 * Models a check-box answer variable of a free-format question that expands into NumChecks
 * numbered boxes named Name_1 through Name_N. The six settings (Name, ErrorText, NumChecks,
 * ForceChecks, MinChecks, MaxChecks) travel through binary serialization, clipboard XML, the
 * versioned line-based study file and Clone, so a new setting has to be added to each path.
 * Symbol-table registration, the question object built by GetQstObject and the upload symbols all
 * derive per-box names from NumChecks. MinChecks and MaxChecks are script expressions, and
 * GetQstObject and the upload verifiers receive them only when ForceChecks is set.
 * LoadUploadSymbols stores a deferred callback per box that later builds export columns in one of
 * three multiple-response layouts.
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
	public class CFFVarCheckBox : CFFAnswerVar<CFFVarCheckBox> {
		#region Fields

		/// <summary>
		/// Save writes this number first and Load uses it to pick ReadStudyFileCurrentVersion;
		/// version 1 files hold MinChecks and MaxChecks as single lines rather than text blocks.
		/// The clipboard XML carries its own separate version attribute.
		/// </summary>
		protected const int CurrentVersion = 2;
		public const string ClipboardXmlElementName = "ffVarCheckBox";

		#endregion Fields

		#region Properties

		protected override string QstType { get { return "CheckVar"; } }
		public override EFreeFormatVariableType.Enum VariableType { get { return EFreeFormatVariableType.Enum.CHECK_BOX; } }

		#endregion Properties

		#region Constructor

		/// <summary>
		/// Defaults give three boxes with a 0 to 3 range, but because ForceChecks is false the
		/// range is neither sent to the question nor used by the upload verifiers.
		/// </summary>
		public CFFVarCheckBox() {
			ForceChecks = false;
			MaxChecks = "3";
			MinChecks = "0";
			NumChecks = 3;
			ErrorText = "";
			Name = "";
		}

		/// <summary>
		/// Serialization constructor; each key must match one written by GetObjectData, or the read
		/// fails.
		/// </summary>
		public CFFVarCheckBox(SerializationInfo info, StreamingContext context) {
			ForceChecks = info.GetBoolean("ForceChecks");
			MaxChecks = info.GetString("MaxChecks");
			MinChecks = info.GetString("MinChecks");
			NumChecks = info.GetInt32("NumChecks");
			ErrorText = info.GetString("ErrorText");
			Name = info.GetString("Name");
		}

		private void ObjectInvariant() {
		}

		#endregion Constructor

		#region Methods

		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("ForceChecks", ForceChecks);
			info.AddValue("MaxChecks", MaxChecks);
			info.AddValue("MinChecks", MinChecks);
			info.AddValue("NumChecks", NumChecks);
			info.AddValue("ErrorText", ErrorText);
			info.AddValue("Name", Name);
		}

		#region Clipboard

		public override String ElementName {
			get { return ClipboardXmlElementName; }
		}

		/// <summary>
		/// The "version" attribute here is fixed at "1" and does not follow CurrentVersion; the
		/// integer and boolean are written as element text so SetElementHandler can cast them back.
		/// </summary>
		public override XElement GetElement() {
			return new XElement(ClipboardXmlElementName,
				new XAttribute("version", "1"),
				new XElement("name", Name),
				new XElement("errorText", ErrorText),
				new XElement("numChecks", NumChecks),
				new XElement("forceChecks", ForceChecks),
				new XElement("minChecks", MinChecks),
				new XElement("maxChecks", MaxChecks)
			);
		}

		/// <summary>
		/// The shared elements are read by the base first. The explicit XElement casts throw when
		/// numChecks or forceChecks is missing or does not parse, so clipboard XML must contain
		/// both.
		/// </summary>
		protected override void SetElementHandler(XElement xml) {
			base.SetElementHandler(xml);

			NumChecks = (int)xml.Element("numChecks");
			ForceChecks = (bool)xml.Element("forceChecks");
			MinChecks = XElementHelper.Text(xml.Element("minChecks"));
			MaxChecks = XElementHelper.Text(xml.Element("maxChecks"));
		}

		#endregion

		#region Data Management

		#region Properties

		public string MaxChecks { get; set; }
		public bool ForceChecks { get; set; }
		public string MinChecks { get; set; }
		public int NumChecks { get; set; }

		#endregion Properties

		/// <summary>
		/// Adds one name per box but not the parent name: Name "Q5" with NumChecks 3 adds Q5_1,
		/// Q5_2, Q5_3, and a NumChecks of zero or less adds nothing.
		/// </summary>
		public override void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames) {
			for (int c = 1; c <= NumChecks; c++) {
				lstNames.Add(Name + "_" + c);
			}
		}

		/// <summary>
		/// The parent name is registered as a multi-select, then each box name is registered twice,
		/// once as a number and once as a check.
		/// </summary>
		public override void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder) {
			oTableBuilder.AddVarDef(Name, EIlType.Enum.FF_MULTI_SELECT);

			for (int c = 1; c <= NumChecks; c++) {
				string strVarName = Name + "_" + c;
				oTableBuilder.AddVarDef(strVarName, EIlType.Enum.NUMBER_TYPE);
				oTableBuilder.AddVarDef(strVarName, EIlType.Enum.CHECK);
			}
		}

		/// <summary>
		/// Mutates this variable, not the studies passed in: ErrorText is cleared, and a bound that
		/// GlobalMethods.IsDouble rejects is reset, e.g. MaxChecks "abc" with NumChecks 4 becomes
		/// "4" and MinChecks becomes "0".
		/// </summary>
		public override void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy) {
			ErrorText = "";

			if (!GlobalMethods.IsDouble(MinChecks, false)) {
				MinChecks = "0";
			}

			if (!GlobalMethods.IsDouble(MaxChecks, false)) {
				MaxChecks = NumChecks.ToString();
			}
		}

		/// <summary>
		/// Test preparation is identical to preview preparation.
		/// </summary>
		public override void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy) {
			PreparePreviewStudy(oOrigStudy, oTestStudy);
		}

		/// <summary>
		/// The base builds the common question object. "min" and "max" are added only under
		/// ForceChecks, after STEP resolves them against the symbol tables, "numopts" is always
		/// added, and "errtxt" only when ErrorText is non-empty.
		/// </summary>
		public override IQstItem GetQstObject(CSymbolTables oSymbolTables) {
			CQstItemFactory oFactory = new CQstItemFactory();
			CQstObject oQuestion = (CQstObject)base.GetQstObject(oSymbolTables);

			if (ForceChecks) {
				oQuestion.AddItem("min", oFactory.GetNewString(ScriptMethods.STEP(MinChecks, oSymbolTables)));
				oQuestion.AddItem("max", oFactory.GetNewString(ScriptMethods.STEP(MaxChecks, oSymbolTables)));
			}

			oQuestion.AddItem("numopts", oFactory.GetNewLong(NumChecks));

			if (this.ErrorText != "") {
				oQuestion.AddItem("errtxt", oFactory.GetNewString(ScriptMethods.ESTEP(ErrorText, oSymbolTables)));
			}

			return oQuestion;
		}

		/// <summary>
		/// Adds one upload symbol per box, named Name + "_" + (c + 1) + suffix, e.g. Name "Q5",
		/// NumChecks 2 and suffix "" give Q5_1 and Q5_2, each a generatable bool with a check-box
		/// verifier.
		/// </summary>
		public override void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "") {
			string strDataType = EQuestionType.EnumToString(EQuestionType.Enum.FREE_FORMAT) + " " + ESelectQuestionType.EnumToString(ESelectQuestionType.Enum.CHECK);

			for (int c = 0; c < NumChecks; c++) {
				string strMinChecks = MinChecks;
				string strMaxChecks = MaxChecks;
				// Without ForceChecks the verifier gets the range 0 to 999999999 instead of the
				// stored expressions.
				if (!ForceChecks) {
					strMinChecks = "0";
					strMaxChecks = (999999999).ToString();
				}

				CUploadSymbol oTempUploadSymbol = new CUploadSymbol() {
					SymbolUse = enumType,
					Name = this.Name + "_" + (c + 1).ToString() + strLoopSuffix,
					UploadType = "bool",
					IsGeneratable = true,
					Verifier = new CCheckBoxVerifier() {
						FieldType = strDataType,
						MinChecks = strMinChecks,
						MaxChecks = strMaxChecks
					},
					Owner = this
				};

				oCallback.SendMessage("Loading upload symbol " + oTempUploadSymbol.Name);
				// The callback reads these values back by position (name, zero-based box index,
				// loop suffix, question name), so the order here and the indexes below must stay
				// in step.
				oTempUploadSymbol.ToExportSymbolArgs = new object[] { oTempUploadSymbol.Name, c, strLoopSuffix, FreeFormatQuestion.Name };
				oTempUploadSymbol.ToExportSymbol = (oJob, oRecodeMap, oValues) => {
					string strSymbolName = (string)oValues[0];
					int iIdx = (int)oValues[1];
					string strLoopingSuffix = (string)oValues[2];

					CExportSymbol oSymbol = null;
					string strNewLooping = strLoopingSuffix;
					// The owning free-format question is looked up by name in the question manager
					// at export time, not when the symbol is created.
					CQuestionManager oQuestionManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
					CFreeFormatQuestion oFFQuestion = (CFreeFormatQuestion)oQuestionManager[oQuestionManager.GetQuestionIndex((string)oValues[3])];

					// A recode map may rename the loop suffix for the export name. The one-column
					// layout still builds its data column names from the unrecoded suffix.
					if (oRecodeMap != null) {
						strNewLooping = oRecodeMap.RecodeLoopSuffix(this.Name, strLoopingSuffix);
					}
					switch (oJob.MultipleResponseFormat) {
						// One numeric column per box holding 0 or 1, with width 1 under fixed
						// widths and value labels for both states.
						case EExportMultipleResponseFormat.Enum.CHECKED_UNCHECKED:
							oSymbol = new CExportSymbol() { Name = strSymbolName + strNewLooping, ExportType = EExportType.Enum.NUMERIC };
							if (oJob.FixedWidths) {
								oSymbol.Width = 1;
							}
							oSymbol.VariableLabel = GetVariableLabel(oJob, oFFQuestion);
							oSymbol.DataTags.Add(strSymbolName);
							oSymbol.ValueLabels = new List<CExportSymbol.SValueLabel>() { new CExportSymbol.SValueLabel() { Value = 0, Label = "Unchecked" }, new CExportSymbol.SValueLabel() { Value = 1, Label = "Checked" } };
							break;
						// One numeric column per box: the box's 1-based number when checked, "0"
						// when not, blank when the record has no value. For example, a checked
						// third box (iIdx 2) exports "3". The fixed width is the digit count of
						// NumChecks, e.g. 12 boxes give 2.
						case EExportMultipleResponseFormat.Enum.ITEM_NUMBERS:
							oSymbol = new CExportSymbol() {
								Name = strSymbolName + strNewLooping,
								ExportType = EExportType.Enum.NUMERIC,
								DataCallback = (oRespRec) => {
									string strValue = "";
									bool bBlank = false;
									if (oRespRec.NotEmpty(strSymbolName)) {
										string strTemp = GlobalMethods.GetExportValue(oRespRec, strSymbolName);
										if (strTemp == "1") {
											strValue = (iIdx + 1).ToString();
										} else {
											strValue = "0";
										}
									} else {
										bBlank = true;
									}
									return Tuple.Create(strValue, bBlank);
								}
							};
							if (oJob.FixedWidths) {
								oSymbol.Width = NumChecks.ToString().Length;
							}
							oSymbol.VariableLabel = GetVariableLabel(oJob, oFFQuestion);
							oSymbol.DataTags.Add(strSymbolName);
							break;
						// One string column named after the parent variable, tagged with every
						// box's data column. This case does not use the box index, so each of the
						// NumChecks upload symbols yields an identical symbol.
						case EExportMultipleResponseFormat.Enum.ITEM_NUMBERS_ONE_COLUMN:
							oSymbol = new CExportSymbol() {
								Name = Name + strNewLooping,
								ExportType = EExportType.Enum.STRING,
								Transform = EExportSymbolTransform.Enum.MANY_TO_ONE
							};
							for (int k = 0; k < NumChecks; k += 1) {
								oSymbol.DataTags.Add(Name + "_" + ((k + 1)).ToString() + strLoopingSuffix);
							}
							// Joins the numbers of the checked boxes with commas, e.g. boxes 1 and
							// 3 checked give "1,3". Columns absent from the record schema are
							// skipped, and the value is blank only when no box column is present
							// and non-empty.
							oSymbol.DataCallback = (oRespRec) => {
								bool bBlank = true;

								System.Text.StringBuilder oString = new System.Text.StringBuilder("");
								for (int j = 0; j < NumChecks; j += 1) {
									string strColumnName = Name + "_" + (j + 1).ToString() + strLoopingSuffix;
									if (oRespRec.Schema.Columns.Contains(strColumnName) && oRespRec.NotEmpty(strColumnName)) {
										bBlank = false;
										if (GlobalMethods.GetExportValue(oRespRec, strColumnName) == "1") {
											if (oString.ToString().Length > 0) {
												oString.Append(",");
											}
											oString.Append((j+1).ToString());
										}
									}
								}
								return Tuple.Create(oString.ToString(), bBlank);

							};
							if (oJob.FixedWidths) {
								// Ten characters hold a comma list of up to five single-digit box
								// numbers, e.g. "1,2,3,4,5".
								oSymbol.Width = 10;
							}
							oSymbol.VariableLabel = GetVariableLabel(oJob, oFFQuestion);
							break;
					}

					// If MultipleResponseFormat matches none of the three cases, oSymbol is still
					// null and the returned list holds that null.
					return new CExportSymbol[] { oSymbol }.ToList();
				};

				oSymbolTable.Add(oTempUploadSymbol);
			}
		}

		#region File IO
		/// <summary>
		/// The first line is the version. The current version is read directly, version 1 is read
		/// only after ShouldConvert confirms, and a refusal throws StudyConversionCancelException.
		/// Any other version throws with the current stream line.
		/// </summary>
		public override void Load(CStudyFile oStudyFile) {
			int iStudyFileVersion = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> oReadHandler;
			bool bPromptToConvert = true;
			switch (iStudyFileVersion) {
				case CFFVarCheckBox.CurrentVersion:
					oReadHandler = ReadStudyFileCurrentVersion;
					bPromptToConvert = false;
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
		/// The write order must match ReadStudyFileCurrentVersion exactly. The bounds use text
		/// blocks, so multi-line script expressions round-trip.
		/// </summary>
		public override void Save(CStudyFile oStudyFile) {
			oStudyFile.Stream.WriteLine(CurrentVersion);
			oStudyFile.Stream.WriteLine(Name);
			oStudyFile.Stream.WriteLine(NumChecks);
			oStudyFile.Stream.WriteLine(ForceChecks);
			oStudyFile.Stream.WriteTextBlock(MinChecks);
			oStudyFile.Stream.WriteTextBlock(MaxChecks);
			oStudyFile.Stream.WriteLine(ErrorText);
		}

		protected override void ReadStudyFileCurrentVersion(CStudyFile oStudyFile) {
			Name = oStudyFile.Stream.ReadLine();
			NumChecks = oStudyFile.Stream.ReadLineInt32();
			ForceChecks = oStudyFile.Stream.ReadLineBoolean();
			MinChecks = oStudyFile.Stream.ReadTextBlock();
			MaxChecks = oStudyFile.Stream.ReadTextBlock();
			ErrorText = oStudyFile.Stream.ReadLine();
		}

		/// <summary>
		/// Version 1 layout: same field order as the current one, but the bounds are plain single
		/// lines.
		/// </summary>
		private void ReadStudyFileVersion1(CStudyFile oStudyFile) {
			Name = oStudyFile.Stream.ReadLine();
			NumChecks = oStudyFile.Stream.ReadLineInt32();
			ForceChecks = oStudyFile.Stream.ReadLineBoolean();
			MinChecks = oStudyFile.Stream.ReadLine();
			MaxChecks = oStudyFile.Stream.ReadLine();
			ErrorText = oStudyFile.Stream.ReadLine();
		}
		#endregion File IO

		#endregion Data Management

		#region Output
		/// <summary>
		/// Details print only when the settings key is present; the bounds print as script under
		/// ForceChecks, otherwise "ANY AMOUNT". Error text needs its own key as well as a non-empty
		/// value.
		/// </summary>
		public override void PrintToFile(IPrintToFile oFile, System.Collections.Hashtable dictSettings, bool bForce) {
			oFile.Label2("Name");
			oFile.WriteLine(Name);

			oFile.Label2("Type");
			oFile.WriteLine("checkbox");

			//print out settings
			if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS)) {
				if (ForceChecks) {
					oFile.Label2("Min Checks Required");
					oFile.BRASATECScript(MinChecks);
					oFile.WriteLine();

					oFile.Label2("Max Checks Required");
					oFile.BRASATECScript(MaxChecks);
					oFile.WriteLine();
				} else {
					oFile.Label2("Checks Required");
					oFile.WriteLine("ANY AMOUNT");
				}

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
		/// MinChecks and MaxChecks are verified as numeric expressions even when ForceChecks is off
		/// and they are unused.
		/// </summary>
		public override void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults) {
			string strLocation = "Free Format Variable '" + Name + "' - ";

			ScriptMethods.VerifyScriptInText(ErrorText, oSymbolTables, oResults, strLocation + "Error Text - ");

			ScriptMethods.VerifyNumericExpression(MinChecks, oSymbolTables, oResults, strLocation + "Minimum Checks - ");
			ScriptMethods.VerifyNumericExpression(MaxChecks, oSymbolTables, oResults, strLocation + "Maximum Checks - ");
		}
		#endregion Verification

		/// <summary>
		/// Copies the six settings into a fresh instance; all are strings, ints or bools.
		/// </summary>
		public override CFFVarCheckBox Clone() {
			return new CFFVarCheckBox() {
				ErrorText = this.ErrorText,
				ForceChecks = this.ForceChecks,
				MaxChecks = this.MaxChecks,
				MinChecks = this.MinChecks,
				Name = this.Name,
				NumChecks = this.NumChecks
			};
		}

		#region Export
		public override EDataCategory.Enum Category { get { return EDataCategory.Enum.FREE_FORMAT_CHECK_BOX; } }

		/// <summary>
		/// The symbol of one box's data column: 1 when checked, 0 when not.
		/// </summary>
		public override CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oJob, CRecodeMap oRecodeMap) {
			// Unlike the CHECKED_UNCHECKED path above, no value labels are set here;
			// GetValueLabels supplies the same 0/1 labels separately.
			CExportSymbol oSymbol = new CExportSymbol() {
				Name = strExportName,
				ExportType = EExportType.Enum.NUMERIC,
				VariableLabel = GetVariableLabel(oJob, FreeFormatQuestion)
			};
			if (oJob.FixedWidths) {
				oSymbol.Width = 1;
			}
			return oSymbol;
		}

		public override List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName) {
			return new List<CExportSymbol.SValueLabel>() {
				new CExportSymbol.SValueLabel(){ Value = 0, Label = "Unchecked" },
				new CExportSymbol.SValueLabel(){ Value = 1, Label = "Checked" }
			};
		}
		#endregion

		#endregion Methods
	}
}
