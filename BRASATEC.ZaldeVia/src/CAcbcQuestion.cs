/*
 * Builds everything the program needs for one adaptive choice-exercise question, whose variant is
 * picked by QuestionType: upload symbols with range checks and export layouts, symbol-table
 * variable definitions, a printed description of its screen template, and value labels for
 * exported columns. Every entry point first finds the owning exercise through the "CAcbcManager"
 * listener by this question's Name, and then works from that exercise's design parameters,
 * attribute lists and templates. The upload symbols hold export delegates that run later and read
 * their name and exercise back from the argument arrays stored next to them. A separate rounding
 * helper moves summed-price bounds onto the study's price rounding grid.
 */
namespace BRASATEC.ZaldeVia
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Text;

	/// <summary>
	/// Holds only Name, QuestionType and print settings; the rest comes from the shared exercise
	/// looked up by Name on each call. Changing Name therefore changes which exercise every method
	/// below reads from.
	/// </summary>
	[Serializable]
	internal class CAcbcQuestion : CQuestion
	{
		public CAcbcQuestion()
			: base()
		{
		}

		/// <summary>
		/// Reads back three entries by key. SerializationInfo throws if a key is absent, so these
		/// keys must match those written when the object is serialized. Other members keep their
		/// defaults.
		/// </summary>
		public CAcbcQuestion(SerializationInfo info, StreamingContext context)
		{
			Name = info.GetString("Name");
			QuestionType = (EQuestionType.Enum)info.GetValue("QuestionType", typeof(EQuestionType.Enum));
			QuestionPS = (CPrintSettings)info.GetValue("QuestionPS", typeof(CPrintSettings));
		}

		/// <summary>
		/// Adds one or more CUploadSymbol entries to oSymbolTable, depending on QuestionType. Each
		/// symbol gets a verifier for uploaded values where one is defined, plus a ToExportSymbol
		/// delegate and the args it will be given. The delegates run later, so they read the symbol
		/// name and exercise from oValues rather than from locals. A QuestionType outside the six
		/// handled cases adds nothing.
		/// </summary>
		public override void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "")
		{
			// Any non-empty loop suffix is refused at once, before any symbol is built, so a
			// looped use of this question fails instead of producing suffixed names.
			if (strLoopSuffix != "")
				throw new Exception(Name + " is not allowed in a loop.");

			// The exercise is found by question name. Everything below (attribute lists, design
			// parameters, templates) reads from it, so a missing exercise would stop the method at
			// the first member access.
			CAcbcExercise exercise = (CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager") as CAcbcManager).ExerciseByQName(Name);
			// The helper produces the BYO symbol names for each attribute index, keyed by this
			// exercise's name.
			CAcbcRespRecHelper acbcHelper = new CAcbcRespRecHelper()
			{
				ExerciseName = exercise.Name
			};
			CListManager listManager = CGlobalVariables.Singleton.EventManager.GetListener("CListManager") as CListManager;
			// The parent list of the exercise's attribute list drives the BYO loop. When it is
			// null, the BYO case adds no symbols at all.
			CPredefinedList levelList = listManager.GetParentListByName(exercise.AttributeListManager.AttributeListName);
			// Each case below decides how many symbols are made, their upload type and verifier,
			// and the export width and label template used later.
			switch (QuestionType)
			{
				case EQuestionType.Enum.ACBC_BYO:
					{
						if (levelList != null)
						{
							// The loop count comes from the attribute parent list, while the type
							// is read from Attributes[i] at the same index, so the two collections
							// are walked in step from index 0.
							for (int i = 0; i < levelList.Count; i++)
							{
								// Only ACBC and SUMMED_PRICE attributes produce a symbol. An
								// attribute of any other type is skipped and leaves no BYO
								// variable for that index.
								switch (exercise.AttributeListManager.Attributes[i].AttributeType)
								{
									case EAttributeType.Enum.ACBC:
										{
											// The chosen level is uploaded as a 1-based integer.
											// Max is the length of that attribute's own level
											// list, so an attribute with 4 levels accepts 1
											// through 4.
											CUploadSymbol oSymbol = new CUploadSymbol()
											{
												SymbolUse = enumType,
												Name = acbcHelper.GetByoKey(i),
												UploadType = "int",
												IsGeneratable = true,
												Verifier = new CRangeVerifier<int>()
												{
													FieldType = EQuestionType.EnumToString(this.QuestionType),
													Min = 1,
													Max = listManager.GetParentListByName(exercise.AttributeListManager.Attributes[i].LevelListName).Count
												},
												Owner = this
											};
											oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
											// Order matters: the delegate reads index 0 as the
											// name and index 1 as the exercise, so any new
											// argument belongs after these.
											oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, exercise, levelList };
											// Builds a single numeric export column named after
											// the symbol, labelled from the BYO template.
											oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
											{
												string strName = (string)oValues[0];
												CAcbcExercise oExercise = (CAcbcExercise)oValues[1];

												List<CExportSymbol> oExportSymbols = new List<CExportSymbol>();
												CExportSymbol es = new CExportSymbol()
												{
													Name = strName,
													ExportType = EExportType.Enum.NUMERIC
												};
												// A width of three characters fits level numbers up
												// to 999 in fixed-width output. Otherwise the width
												// is left at its default.
												if (oJob.FixedWidths) es.Width = 3;
												es.VariableLabel = this.GetVariableLabel(oExercise.ByoTemplate, oJob);
												es.DataTags.Add(strName);
												oExportSymbols.Add(es);
												return oExportSymbols;
											};
											oSymbolTable.Add(oSymbol);
											break;
										}
									// A summed-price attribute uploads a double total price rather
									// than a level index. It gets a range verifier only when the
									// pricing settings can be read as numbers.
									case EAttributeType.Enum.SUMMED_PRICE:
										{
											CUploadSymbol oSymbol = new CUploadSymbol()
											{
												SymbolUse = enumType,
												Name = acbcHelper.GetByoKey(i),
												UploadType = "double",
												Owner = this
											};

											//set the restrictions of the valid range of summed pricing:

											CAttributeListManager alMgr = exercise.AttributeListManager;
											// The range is the base price scaled by the below and
											// above factors. For example, base 20000 with factors
											// 0.7 and 1.3 gives 14000 to 26000.
											double DoubleBase, DoubleBelow, DoubleAbove;

											// All three settings must pass IsDouble. If any one
											// fails, no verifier is attached and the symbol is
											// uploaded without a range check.
											if (GlobalMethods.IsDouble(alMgr.SummedPricing.BasePrice, out DoubleBase, false) &&
												GlobalMethods.IsDouble(alMgr.SummedPricing.PriceVariationBelow, out DoubleBelow, false) &&
												GlobalMethods.IsDouble(alMgr.SummedPricing.PriceVariationAbove, out DoubleAbove, false))
											{
												//add checks for rounding
												CRangeVerifier<double> verifier = new CRangeVerifier<double>()
												{
													FieldType = "ACBC Summed Price",
													Min = (DoubleBase * DoubleBelow),
													Max = (DoubleBase * DoubleAbove),
												};
												// Rounding steps apply in a fixed order only when
												// decimals are shown: grid rounding, then decimal
												// rounding, then the added offset. Each step is
												// skipped if its setting does not parse as an int.
												if (alMgr.SummedPricing.ShowDecimals)
												{
													int roundingValue;
													// Moves both ends onto the PriceRounding grid. A
													// value of 0 or less leaves them as they are,
													// because RoundToNumber returns its input unchanged
													// then.
													if (int.TryParse(alMgr.SummedPricing.PriceRounding, out roundingValue))
													{
														verifier.Min = RoundToNumber(verifier.Min, roundingValue);
														verifier.Max = RoundToNumber(verifier.Max, roundingValue);
													}
													int decValue;
													// Math.Round(double, int) throws
													// ArgumentOutOfRangeException when decValue is below
													// 0 or above 15, so NumDecimals must stay in that
													// range.
													if (int.TryParse(alMgr.SummedPricing.NumDecimals, out decValue))
													{
														verifier.Min = Math.Round(verifier.Min, decValue);
														verifier.Max = Math.Round(verifier.Max, decValue);
													}
													int addValue;
													// The offset shifts both bounds by the same amount.
													// For example, bounds 14000 and 26000 with an offset
													// of -1 become 13999 and 25999.
													if (int.TryParse(alMgr.SummedPricing.AddToRounded, out addValue))
													{
														verifier.Max += addValue;
														verifier.Min += addValue;
													}
												}
												else
												{
													// With no decimals shown, only whole-number rounding
													// is applied. Math.Round without a mode rounds
													// midpoints to the even neighbour, so 14000.5 gives
													// 14000.
													verifier.Min = Math.Round(verifier.Min);
													verifier.Max = Math.Round(verifier.Max);
												}
												oSymbol.Verifier = verifier;

											}

											oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
											oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, exercise };
											oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
											{
												string strName = (string)oValues[0];
												CAcbcExercise oExercise = (CAcbcExercise)oValues[1];

												List<CExportSymbol> oExportSymbols = new List<CExportSymbol>();
												CExportSymbol es = new CExportSymbol()
												{
													Name = strName,
													ExportType = EExportType.Enum.NUMERIC
												};
												// Decimal prices export with 15 decimal places and a
												// width of 25 (fixed-width) or 16 (otherwise). Whole
												// prices set a width only for fixed-width output, at
												// 9.
												if (oExercise.AttributeListManager.SummedPricing.ShowDecimals)
												{
													es.NumDecimalPlaces = 15;
													if (oJob.FixedWidths) es.Width = 25;
													else es.Width = 16;
												}
												else if (oJob.FixedWidths) es.Width = 9;
												es.VariableLabel = this.GetVariableLabel(oExercise.ByoTemplate, oJob);
												es.DataTags.Add(strName);
												oExportSymbols.Add(es);
												return oExportSymbols;
											};
											oSymbolTable.Add(oSymbol);
											break;
										}
								}
							}
						}

						break;
					}
				case EQuestionType.Enum.ACBC_CALIBRATION:
					{
						// Calibration uploads one rating. Its range is 1 up to the number of scale
						// texts, so a five-point scale accepts 1 to 5.
						CUploadSymbol oSymbol = new CUploadSymbol()
						{
							SymbolUse = enumType,
							Name = Name,
							UploadType = "int",
							IsGeneratable = true,
							Verifier = new CRangeVerifier<long>()
							{
								FieldType = EQuestionType.EnumToString(QuestionType),
								Min = 1,
								Max = exercise.CalibrationTemplate.ScaleText.Count
							},
							Owner = this
						};

						oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
						oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, exercise };
						oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecordMap, object[] oValues)
						{
							string strName = (string)oValues[0];
							CAcbcExercise oExercise = (CAcbcExercise)oValues[1];

							List<CExportSymbol> oExportSymbols = new List<CExportSymbol>();
							CExportSymbol es = new CExportSymbol()
							{
								Name = strName,
								ExportType = EExportType.Enum.NUMERIC
							};
							if (oJob.FixedWidths) es.Width = 3;
							es.VariableLabel = this.GetVariableLabel(oExercise.CalibrationTemplate, oJob);
							es.DataTags.Add(strName);
							oExportSymbols.Add(es);
							return oExportSymbols;
						};
						oSymbolTable.Add(oSymbol);

						// The companion "_shown" symbol is uploaded as an int with no verifier,
						// and its export column is STRING-typed with width 3.
						oSymbol = new CUploadSymbol()
						{
							SymbolUse = enumType,
							Name = this.Name + "_shown",
							UploadType = "int",
							Owner = this
						};

						oCallback.SendMessage("Loading upload symbol" + oSymbol.Name);
						oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, exercise };
						oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
						{
							string strName = (string)oValues[0];
							CAcbcExercise oExercise = (CAcbcExercise)oValues[1];
							List<CExportSymbol> oExportSymbols = new List<CExportSymbol>();
							CExportSymbol es = new CExportSymbol()
							{
								Name = strName,
								ExportType = EExportType.Enum.STRING
							};
							if (oJob.FixedWidths) es.Width = 3;
							es.VariableLabel = this.GetVariableLabel(oExercise.CalibrationTemplate, oJob);
							es.DataTags.Add(strName);
							oExportSymbols.Add(es);
							return oExportSymbols;
						};
						oSymbolTable.Add(oSymbol);
						break;
					}
				case EQuestionType.Enum.ACBC_CHOICE_TASK:
					{
						// The choice-task answer is a concept position from 1 to
						// NumConceptsPerChoiceTask. With 3 concepts per task, 1 to 3 is accepted.
						CUploadSymbol oSymbol = new CUploadSymbol()
						{
							SymbolUse = enumType,
							Name = Name,
							UploadType = "int",
							IsGeneratable = true,
							Verifier = new CRangeVerifier<long>()
							{
								FieldType = EQuestionType.EnumToString(QuestionType),
								Min = 1,
								Max = exercise.DesignParams.NumConceptsPerChoiceTask
							},
							Owner = this
						};
						oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
						oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, exercise };
						oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
						{
							string strName = (string)oValues[0];
							CAcbcExercise oExercise = (CAcbcExercise)oValues[1];

							List<CExportSymbol> oExportSymbols = new List<CExportSymbol>();
							CExportSymbol es = new CExportSymbol()
							{
								Name = strName,
								ExportType = EExportType.Enum.NUMERIC
							};
							if (oJob.FixedWidths) es.Width = 3;
							es.VariableLabel = this.GetVariableLabel(oExercise.TournamentTemplate, oJob);
							es.DataTags.Add(strName);
							oExportSymbols.Add(es);
							return oExportSymbols;
						};
						oSymbolTable.Add(oSymbol);

						// "_shown" holds text for the concepts shown in the task. It has no
						// verifier and is not marked generatable, unlike the answer symbol above.
						oSymbol = new CUploadSymbol()
						{
							SymbolUse = enumType,
							Name = this.Name + "_shown",
							UploadType = "text",
							Owner = this
						};
						oCallback.SendMessage("Loading upload symbol" + oSymbol.Name);
						oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, exercise };
						oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
						{
							string strName = (string)oValues[0];
							CAcbcExercise oExercise = (CAcbcExercise)oValues[1];

							List<CExportSymbol> oExportSymbols = new List<CExportSymbol>();
							CExportSymbol es = new CExportSymbol()
							{
								Name = strName,
								ExportType = EExportType.Enum.STRING
							};
							// Four characters are reserved per concept in fixed-width output, so 3
							// concepts per task give a width of 12.
							if (oJob.FixedWidths) es.Width = (oExercise.DesignParams.NumConceptsPerChoiceTask * 4);
							es.VariableLabel = this.GetVariableLabel(oExercise.TournamentTemplate, oJob);
							es.DataTags.Add(strName);
							oExportSymbols.Add(es);

							return oExportSymbols;
						};
						oSymbolTable.Add(oSymbol);
						break;
					}
				case EQuestionType.Enum.ACBC_MUST_HAVE:
					{
						// Must-have answers accept any integer of 0 or more. No upper bound is
						// set, because no count of rules is fixed here.
						CLowerBoundVerifier<long> verifier = new CLowerBoundVerifier<long>()
						{
							FieldType = EQuestionType.EnumToString(QuestionType),
							Min = 0
						};
						CUploadSymbol oSymbol = new CUploadSymbol()
						{
							SymbolUse = enumType,
							Name = Name,
							UploadType = "int",
							Verifier = verifier,
							IsGeneratable = true,
							Owner = this
						};
						oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
						oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, exercise };
						oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
						{
							string strName = (string)oValues[0];
							CAcbcExercise oExercise = (CAcbcExercise)oValues[1];
							List<CExportSymbol> oExportSymbols = new List<CExportSymbol>();
							CExportSymbol es = new CExportSymbol()
							{
								Name = strName,
								ExportType = EExportType.Enum.STRING
							};
							if (oJob.FixedWidths) es.Width = 3;
							es.VariableLabel = this.GetVariableLabel(oExercise.MustHaveTemplate, oJob);
							es.DataTags.Add(strName);
							oExportSymbols.Add(es);
							return oExportSymbols;
						};
						oSymbolTable.Add(oSymbol);

						// The "_shown" text uses the same must-have template for its label as the
						// answer symbol.
						oSymbol = new CUploadSymbol()
						{
							SymbolUse = enumType,
							Name = this.Name + "_shown",
							UploadType = "text",
							Owner = this
						};
						oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
						oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, exercise };
						oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
						{
							string strName = (string)oValues[0];
							CAcbcExercise oExercise = (CAcbcExercise)oValues[1];
							List<CExportSymbol> oExportSymbols = new List<CExportSymbol>();
							CExportSymbol es = new CExportSymbol()
							{
								Name = strName,
								ExportType = EExportType.Enum.STRING
							};
						    //at this point we can't assume a length.  They could have an Unlimited ranking task. 
						    //So, if doing fixedWidths process pretend that it's Unlimited and set a HUGE width.
							if (oJob.FixedWidths) es.Width = 999;
							es.VariableLabel = this.GetVariableLabel(oExercise.MustHaveTemplate, oJob);
							es.DataTags.Add(strName);
							oExportSymbols.Add(es);

							return oExportSymbols;
						};
						oSymbolTable.Add(oSymbol);
						break;
					}
				case EQuestionType.Enum.ACBC_UNACCEPTABLE:
					{
						// Built the same way as the must-have case, with a lower bound of 0 and a
						// text "_shown" companion, but labelled from the unacceptable template.
						CLowerBoundVerifier<long> verifier = new CLowerBoundVerifier<long>()
						{
							FieldType = EQuestionType.EnumToString(QuestionType),
							Min = 0
						};
						CUploadSymbol oSymbol = new CUploadSymbol()
						{
							SymbolUse = enumType,
							Name = Name,
							UploadType = "int",
							Verifier = verifier,
							IsGeneratable = true,
							Owner = this
						};
						oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
						oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, exercise };
						oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
						{
							string strName = (string)oValues[0];
							CAcbcExercise oExercise = (CAcbcExercise)oValues[1];

							List<CExportSymbol> oExportSymbols = new List<CExportSymbol>();
							CExportSymbol es = new CExportSymbol()
							{
								Name = strName,
								ExportType = EExportType.Enum.STRING
							};
						    if (oJob.FixedWidths) es.Width = 3;
							es.VariableLabel = this.GetVariableLabel(oExercise.UnacceptableTemplate, oJob);
							es.DataTags.Add(strName);
							oExportSymbols.Add(es);

							return oExportSymbols;
						};
						oSymbolTable.Add(oSymbol);

						oSymbol = new CUploadSymbol()
						{
							SymbolUse = enumType,
							Name = Name + "_shown",
							UploadType = "text",
							Owner = this
						};
						oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
						oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, exercise };
						oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
						{
							string strName = (string)oValues[0];
							CAcbcExercise oExercise = (CAcbcExercise)oValues[1];

							List<CExportSymbol> oExportSymbols = new List<CExportSymbol>();
							CExportSymbol es = new CExportSymbol()
							{
								Name = strName,
								ExportType = EExportType.Enum.STRING
							};
                            //at this point we can't assume a length.  They could have an Unlimited ranking task. 
                            //So, if doing fixedWidths process pretend that it's Unlimited and set a huge width.
                            if (oJob.FixedWidths) es.Width = 999;
							es.VariableLabel = this.GetVariableLabel(oExercise.UnacceptableTemplate, oJob);
							es.DataTags.Add(strName);
							oExportSymbols.Add(es);

							return oExportSymbols;
						};



						oSymbolTable.Add(oSymbol);
						break;
					}
				case EQuestionType.Enum.ACBC_SCREENING:
					{
						// Screener questions may be referenced away from the page where the question lives,
						// so look up the exercise by the question name.
						CAcbcExercise oExercise = (CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager") as CAcbcManager).ExerciseByQName(Name);

						// The number of per-concept symbols comes from the design parameters. For
						// example, 4 concepts give Name_1 to Name_4 plus Name_shown.
						int numConceptsPerScreeningTask = oExercise.DesignParams.NumConceptsPerScreeningTask;
						string acceptanceLabel, rejectionLabel;
						// HTML is stripped from both labels for the category verifier. If
						// stripping leaves an empty string, the raw label is kept, so a label made
						// only of markup still maps to its value.
						using (var oStripHtml = new Perltools())
						{
							acceptanceLabel = oStripHtml.StripHtml(oExercise.ScreenerTemplate.AcceptanceLabel);
							if (acceptanceLabel.Length == 0)
								acceptanceLabel = oExercise.ScreenerTemplate.AcceptanceLabel;
							rejectionLabel = oStripHtml.StripHtml(oExercise.ScreenerTemplate.RejectionLabel);
							if (rejectionLabel.Length == 0)
								rejectionLabel = oExercise.ScreenerTemplate.RejectionLabel;
						}
						// Acceptance maps to 1 and rejection to 0. The single verifier instance is
						// shared by every concept symbol in the loop below.
						CCategoryVerifier verifier = new CCategoryVerifier(EQuestionType.EnumToString(QuestionType),
							new KeyValuePair<string, int>(acceptanceLabel, 1),
							new KeyValuePair<string, int>(rejectionLabel, 0));

						// Concept numbering starts at 1 and includes the count itself. If the
						// count is 0, only the "_shown" symbol is added.
						for (int i = 1; i <= numConceptsPerScreeningTask; ++i)
						{
							CUploadSymbol oSymbol = new CUploadSymbol()
							{
								SymbolUse = enumType,
								Name = Name + "_" + i,
								UploadType = "bool",
								Verifier = verifier,
								IsGeneratable = true,
								Owner = this
							};
							oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
							oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, oExercise };
							oSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
							{
								string strName = (string)oValues[0];
								CAcbcExercise oExercise2 = (CAcbcExercise)oValues[1];

								List<CExportSymbol> oExportSymbols = new List<CExportSymbol>();
								CExportSymbol es = new CExportSymbol()
								{
									Name = strName,
									ExportType = EExportType.Enum.STRING
								};
								// Each screening answer exports as a one-character string column
								// in fixed-width output.
								if (oJob.FixedWidths) es.Width = 1;
								es.VariableLabel = this.GetVariableLabel(oExercise2.ScreenerTemplate, oJob);
								es.DataTags.Add(strName);
								oExportSymbols.Add(es);

								return oExportSymbols;
							};
							oSymbolTable.Add(oSymbol);
						}

						// A separate variable name is used so it does not clash with the loop's
						// symbols. The column is sized at 4 characters per screening concept, as
						// in the choice-task case.
						CUploadSymbol oShownSymbol = new CUploadSymbol()
						{
							SymbolUse = enumType,
							Name = Name + "_shown",
							UploadType = "text",
							Owner = this
						};
						oCallback.SendMessage("Loading upload symbol " + oShownSymbol.Name);
						oShownSymbol.ToExportSymbolArgs = new object[] { oShownSymbol.Name, oExercise };
						oShownSymbol.ToExportSymbol = delegate(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
						{
							string strName = (string)oValues[0];
							CAcbcExercise oExercise2 = (CAcbcExercise)oValues[1];
							List<CExportSymbol> oExportSymbols = new List<CExportSymbol>();
							CExportSymbol es = new CExportSymbol()
							{
								Name = strName,
								ExportType = EExportType.Enum.STRING
							};
							// The width is read from the exercise passed in oValues at export
							// time, so it follows the concept count as it is then.
							if (oJob.FixedWidths) es.Width = oExercise2.DesignParams.NumConceptsPerScreeningTask * 4;
							es.VariableLabel = this.GetVariableLabel(oExercise2.ScreenerTemplate, oJob);
							es.DataTags.Add(strName);
							oExportSymbols.Add(es);

							return oExportSymbols;
						};
						oSymbolTable.Add(oShownSymbol);
						break;
					}
			}
		}
		/// <summary>
		/// Starts from "Name - " and appends header 1 and/or header 2 text, each followed by a
		/// space, as the job's label-source flags select. For example, Q1 with only HEADER1 set and
		/// header text "Pick one" yields "Q1 - Pick one ".
		/// </summary>
		private string GetVariableLabel(IAcbcQuestionTemplate oTemplate, ICreateExportSymbols oJob)
		{
			string str = Name + " - ";
			if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER1)) str += oTemplate.Header1Text.Text + " ";
			if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER2)) str += oTemplate.Header2Text.Text + " ";
			// Stripping runs after assembly, so markup in either header and in the name prefix is
			// removed together.
			if (oJob.StripHtmlFromLabels) str = GlobalMethods.StripHtml(str);
			return str;
		}

		// The idea is that 'number' is extended to match format of 'roundTo': Len('BeforeDecimalPoint' + '.' + 'AfterDecimalPoint')
		//		'number' format should be transformed from: x.xxxxxx --> xx.xxxx or xxx.xx etc. (where 'x' is a digit)
		// And in that case: x % y calculation will be less prawned to output inaccuracy. 
		private static double RoundToNumber(double number, double roundTo)
		{
			// A grid step of zero or less returns the number unchanged. This also guards the
			// modulo below against division by zero.
			if (roundTo <= 0) return number;
			int AfterDecimalPointDigits;
			int numDigitsAfterDecimalPointNumber = 0;
			int numDigitsAfterDecimalPointRoundTo = 0;
			// The work is done on the absolute value and the sign is restored at the end, so -1255
			// rounds to -1260 just as 1255 rounds to 1260.
			bool isNEgative = number < 0;
			if (isNEgative) number *= -1;
			var roundedNumber = 0d;
			// Digits after the decimal point are counted from a 15-digit string form. If no point
			// is found, the characters after an exponent marker are counted instead.
			var stringNumber = number.ToFloatingPointString(15);
			var stringNumberpIndex = stringNumber.IndexOf('.');
			var scientificNumberIndex = stringNumber.IndexOf("e", StringComparison.OrdinalIgnoreCase);
			if (stringNumberpIndex != -1)
				numDigitsAfterDecimalPointNumber = stringNumber.Length - stringNumberpIndex - 1;
			else if (scientificNumberIndex != -1)
				numDigitsAfterDecimalPointNumber = stringNumber.Length - scientificNumberIndex - 1;

			var stringRoundTo = roundTo.ToFloatingPointString(15);
			var stringRoundToIndex = stringRoundTo.IndexOf('.');
			var scientificRoundToIndex = stringRoundTo.IndexOf("e", StringComparison.OrdinalIgnoreCase);
			if (stringRoundToIndex != -1)
				numDigitsAfterDecimalPointRoundTo = stringRoundTo.Length - stringRoundToIndex - 1;
			else if (scientificRoundToIndex != -1)
				numDigitsAfterDecimalPointRoundTo = stringRoundTo.Length - scientificRoundToIndex - 1;

			//use the larger of the two numbers to append to roundTo and number to avoid the 0 remainder issue:
			if (numDigitsAfterDecimalPointRoundTo > numDigitsAfterDecimalPointNumber)
				AfterDecimalPointDigits = numDigitsAfterDecimalPointRoundTo;
			else
				AfterDecimalPointDigits = numDigitsAfterDecimalPointNumber;

			// The larger of the two digit counts is used to scale both values, so the modulo runs
			// on whole numbers. Trace: number 1234.5 with grid 10 gives one digit, so the values
			// become 12345 and 100.
			if (AfterDecimalPointDigits > 0)
			{
				roundTo *= Math.Pow(10, AfterDecimalPointDigits);
				// Both scaled values are rendered with no decimals and parsed back, which drops
				// leftover binary fractions such as 12344.999999 before the modulo.
				roundTo = GlobalMethods.StringToDouble(roundTo.ToString("F0", CultureInfo.InvariantCulture), false);

				number *= Math.Pow(10, AfterDecimalPointDigits);
				number = GlobalMethods.StringToDouble(number.ToString("F0", CultureInfo.InvariantCulture), false);
			}

			// Continuing the trace: 12345 % 100 is 45 and half the grid is 50.
			double remainder = number % roundTo;
			double oneHalf = roundTo / (double)2;

			// Halves round up in magnitude. 45 is below 50, so the result is 12345 - 45 = 12300.
			// For 1255, the scaled 12550 leaves 50, so the result is (125 + 1) * 100 = 12600.
			if (remainder >= oneHalf)
				roundedNumber = (((int)Math.Floor(number / roundTo)) + 1) * roundTo;
			else
				roundedNumber = number - remainder;

			// The result is scaled back down and fixed to the same number of decimals, so 12300
			// becomes 1230.0 and 12600 becomes 1260.0.
			if (AfterDecimalPointDigits > 0)
			{
				roundedNumber /= Math.Pow(10, AfterDecimalPointDigits);
				roundedNumber = GlobalMethods.StringToDouble(roundedNumber.ToString("F" + AfterDecimalPointDigits, CultureInfo.InvariantCulture), false);
			}

			roundedNumber = isNEgative ? -roundedNumber : roundedNumber;
			return roundedNumber;
		}
		#region CQuestion Overrides
		/// <summary>
		/// These questions cannot be copied through the clipboard.
		/// </summary>
		public override bool IsClipboardable { get { return false; } }

		/// <summary>
		/// Appends the variable names this question owns to lstNames. BYO and screening add one
		/// name per item, Name_1 to Name_n. The other four types add only Name. Any other type adds
		/// nothing.
		/// </summary>
		public override void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
		{
			CAcbcExercise ex;

			switch (QuestionType)
			{
				case EQuestionType.Enum.ACBC_BYO:
					ex = (CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager") as CAcbcManager).ExerciseByQName(Name);
					// For BYO, the count comes from an attribute manager built with the caller's
					// list manager, so the names run 1 to am.Count.
					CAttributeManager am = ex.AttributeListManager.CreateAttributeManager(oListMgr, false);
					for (int i = 1; i <= am.Count; ++i)
					{
						lstNames.Add(Name + "_" + i);
					}

					break;
				// For screening, one name is added per concept, using the same count as the upload
				// symbols.
				case EQuestionType.Enum.ACBC_SCREENING:
					ex = (CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager") as CAcbcManager).ExerciseByQName(Name);
					for (int i = 1; i <= ex.DesignParams.NumConceptsPerScreeningTask; ++i)
					{
						lstNames.Add(Name + "_" + i);
					}
					break;
				// These four types share one entry. Their "_shown" companions are not added to
				// lstNames.
				case EQuestionType.Enum.ACBC_MUST_HAVE:
				case EQuestionType.Enum.ACBC_UNACCEPTABLE:
				case EQuestionType.Enum.ACBC_CHOICE_TASK:
				case EQuestionType.Enum.ACBC_CALIBRATION:
					lstNames.Add(Name);
					break;
			}
		}

		/// <summary>
		/// Registers each variable with several type tags by calling AddVarDef repeatedly for the
		/// same name. The set of tags tells later stages which uses of the name are valid.
		/// </summary>
		public override void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
		{
			CAcbcExercise ex;
			string strTemp;

			switch (QuestionType)
			{
				case EQuestionType.Enum.ACBC_BYO:
					ex = (CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager") as CAcbcManager).ExerciseByQName(Name);
					// This call passes null where AddVariableSymbolNames passes a list manager.
					// Either way, BYO variables get the ACBC_BYO, number and single-select tags
					// for Name_1 to Name_n.
					CAttributeManager am = ex.AttributeListManager.CreateAttributeManager(null, false);
					for (int i = 1; i <= am.Count; ++i)
					{
						strTemp = Name + "_" + i;
						oTableBuilder.AddVarDef(strTemp, EIlType.Enum.ACBC_BYO);
						oTableBuilder.AddVarDef(strTemp, EIlType.Enum.NUMBER_TYPE);
						oTableBuilder.AddVarDef(strTemp, EIlType.Enum.SINGLE_SELECT);
					}
					break;
				case EQuestionType.Enum.ACBC_SCREENING:
					ex = (CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager") as CAcbcManager).ExerciseByQName(Name);
					for (int i = 1; i <= ex.DesignParams.NumConceptsPerScreeningTask; ++i)
					{
						strTemp = Name + "_" + i;
						oTableBuilder.AddVarDef(strTemp, EIlType.Enum.BOOLEAN_TYPE);
						// Each screening concept is a boolean, and also gets a "_shown" companion
						// through AddACBCSymbols.
						AddACBCSymbols(oTableBuilder, strTemp, EIlType.Enum.ACBC_SCREENER);
					}
					break;
				// Calibration registers "_shown" as a number, not a string. This matches the int
				// upload type given to its "_shown" symbol above.
				case EQuestionType.Enum.ACBC_CALIBRATION:
					strTemp = Name;
					oTableBuilder.AddVarDef(strTemp, EIlType.Enum.ACBC_CALIBRATION);
					oTableBuilder.AddVarDef(strTemp, EIlType.Enum.NUMBER_TYPE);

					strTemp += "_shown";
					oTableBuilder.AddVarDef(strTemp, EIlType.Enum.ACBC_CALIBRATION);
					oTableBuilder.AddVarDef(strTemp, EIlType.Enum.NUMBER_TYPE);
					break;
				// Choice task, must-have and unacceptable share the helper, and differ only in the
				// type tag.
				case EQuestionType.Enum.ACBC_CHOICE_TASK:
					AddACBCSymbols(oTableBuilder, Name, EIlType.Enum.ACBC_CHOICETASK);
					break;
				case EQuestionType.Enum.ACBC_MUST_HAVE:
					AddACBCSymbols(oTableBuilder, Name, EIlType.Enum.ACBC_MUSTHAVE);
					break;
				case EQuestionType.Enum.ACBC_UNACCEPTABLE:
					AddACBCSymbols(oTableBuilder, Name, EIlType.Enum.ACBC_UNACCEPTABLE);
					break;
			}
		}

		/// <summary>
		/// Gives strName the supplied tag plus NUMBER_TYPE, and strName_shown the same tag plus
		/// STRING_TYPE and OPEN_END. For example, Q5 gets Q5 as a number and Q5_shown as an
		/// open-end string.
		/// </summary>
		private static void AddACBCSymbols(CSymbolTableBuilder oTableBuilder, string strName, EIlType.Enum enumIlType)
		{
			oTableBuilder.AddVarDef(strName, enumIlType);
			oTableBuilder.AddVarDef(strName, EIlType.Enum.NUMBER_TYPE);

			strName += "_shown";
			oTableBuilder.AddVarDef(strName, enumIlType);
			oTableBuilder.AddVarDef(strName, EIlType.Enum.STRING_TYPE);
			oTableBuilder.AddVarDef(strName, EIlType.Enum.OPEN_END);
		}
		/// <summary>
		/// Copies the two plain fields and a clone of the print settings, so the new question
		/// shares the exercise only through its Name.
		/// </summary>
		public override CQuestion Clone()
		{
			return new CAcbcQuestion()
			{
				Name = this.Name,
				QuestionType = this.QuestionType,
				QuestionPS = this.QuestionPS.Clone()
			};
		}

		/// <summary>
		/// Writes nothing unless the question is checked for printing or bForce is set. Otherwise
		/// it prints the name and type, then the type's template details.
		/// </summary>
		public override void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
		{
			if (!(this.QuestionPS.Checked || bForce)) return;
			// Only whether the key is present in dictSettings matters here. Its value is not read.
			bool bLabels = dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS);
			oFile.Header3("Question Name: " + this.Name);
			oFile.Label2("Type");
			oFile.WriteLine(EQuestionType.EnumToString(this.QuestionType));
			switch (this.QuestionType)
			{
				case EQuestionType.Enum.ACBC_BYO:
					PrintStudyAcbcBYO(oFile, bLabels);
					break;
				case EQuestionType.Enum.ACBC_CALIBRATION:
					PrintStudyAcbcCalibration(oFile, dictSettings, bLabels);
					break;
				case EQuestionType.Enum.ACBC_CHOICE_TASK:
					PrintStudyAcbcChoiceTask(oFile, dictSettings, bLabels);
					break;
				case EQuestionType.Enum.ACBC_MUST_HAVE:
					PrintStudyAcbcMustHave(oFile, dictSettings, bLabels);
					break;
				case EQuestionType.Enum.ACBC_SCREENING:
					PrintStudyAcbcScreener(oFile, dictSettings, bLabels);
					break;
				case EQuestionType.Enum.ACBC_UNACCEPTABLE:
					PrintStudyAcbcUnacceptable(oFile, dictSettings, bLabels);
					break;
			}
		}
		/// <summary>
		/// The BYO template is printed every time, without the per-exercise dedupe used for the
		/// other types, and it takes no settings table.
		/// </summary>
		private void PrintStudyAcbcBYO(IPrintToFile oFile, bool bLabels)
		{
			CAcbcExercise ex = (CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager") as CAcbcManager).ExerciseByQName(Name);
			oFile.Label2("Additional Settings");
			oFile.WriteLine("See ACBC Section");
			oFile.ShortSeparator();

			// Each block prints only non-empty text. With labels on, a caption comes before the
			// text; with labels off, a blank line keeps the entries apart.
			if (ex.ByoTemplate.Header1Text.Text != "")
			{
				if (bLabels) oFile.Label1("Header 1"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ByoTemplate.Header1Text.Text);
			}
			if (ex.ByoTemplate.Header2Text.Text != "")
			{
				if (bLabels) oFile.Label1("Header 2"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ByoTemplate.Header2Text.Text);
			}
			if (ex.ByoTemplate.TopPanel.Text != "")
			{
				if (bLabels) oFile.Label1("Top Panel"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ByoTemplate.TopPanel.Text);
			}
			if (ex.ByoTemplate.BottomPanel.Text != "")
			{
				if (bLabels) oFile.Label1("Bottom Panel"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ByoTemplate.BottomPanel.Text);
			}
			if (ex.ByoTemplate.LeftPanel.Text != "")
			{
				if (bLabels) oFile.Label1("Left Panel"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ByoTemplate.LeftPanel.Text);
			}
			if (ex.ByoTemplate.RightPanel.Text != "")
			{
				if (bLabels) oFile.Label1("Right Panel"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ByoTemplate.RightPanel.Text);
			}
			if (ex.ByoTemplate.AttColLabel != "")
			{
				if (bLabels) oFile.Label1("Attribute Header Label"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ByoTemplate.AttColLabel);
			}
			if (ex.ByoTemplate.LevColLabel != "")
			{
				if (bLabels) oFile.Label1("Level Header Label"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ByoTemplate.LevColLabel);
			}
			// Default level text applies only to the combo layout, so it is printed only when the
			// layout is COMBO and the text is not empty.
			if (ex.ByoTemplate.Layout == EInputType.Enum.COMBO && ex.ByoTemplate.LevDefaultText != "")
			{
				if (bLabels) oFile.Label1("Level Option Default Text"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ByoTemplate.LevDefaultText);
			}
			if (ex.ByoTemplate.PriceColLabel != "")
			{
				if (bLabels) oFile.Label1("Price Header Label"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ByoTemplate.PriceColLabel);
			}
			if (ex.ByoTemplate.PositivePrice != "")
			{
				if (bLabels) oFile.Label1("Positive Price Label"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ByoTemplate.PositivePrice);
			}
			if (ex.ByoTemplate.NegativePrice != "")
			{
				if (bLabels) oFile.Label1("Negative Price Label"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ByoTemplate.NegativePrice);
			}
			if (ex.ByoTemplate.NeutralPrice != "")
			{
				if (bLabels) oFile.Label1("\"No Price Change\" Label"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ByoTemplate.NeutralPrice);
			}
			if (ex.ByoTemplate.TotalLabel != "")
			{
				if (bLabels) oFile.Label1("Total Label"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ByoTemplate.TotalLabel);
			}
			if (ex.ByoTemplate.FooterText.Text != "")
			{
				if (bLabels) oFile.Label1("Footer"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ByoTemplate.FooterText.Text);
			}
		}
		/// <summary>
		/// Prints the screener template once per exercise. Later screening questions of the same
		/// exercise print a pointer to the first one instead.
		/// </summary>
		private void PrintStudyAcbcScreener(IPrintToFile oFile, Hashtable dictSettings, bool bLabels)
		{
			CAcbcExercise ex = (CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager") as CAcbcManager).ExerciseByQName(Name);
			// The key joins the print counter's int value and the exercise id, for example "N_7"
			// for exercise 7. Different template kinds of one exercise therefore get separate
			// keys.
			string strTemplateKey = (int)CPrintStudy.EProgressCounters.PC_ACBC_SCREENING_TEMPLATE + "_" + ex.ExerciseId;
			oFile.Label2("Additional Settings");
			oFile.WriteLine("See ACBC Section");
			oFile.ShortSeparator();

			// dictSettings is shared across questions during one print run. The first question
			// stores its Name under the key, and later questions read that Name back to build the
			// pointer line.
			if (dictSettings.Contains(strTemplateKey))
			{
				oFile.WriteLine("");
				oFile.WriteLine("[See " + dictSettings[strTemplateKey] + " for template]");
				return;
			}
			else
				dictSettings.Add(strTemplateKey, Name);

			if (ex.ScreenerTemplate.Header1Text.Text != "")
			{
				if (bLabels) oFile.Label1("Header 1"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ScreenerTemplate.Header1Text.Text);
			}
			if (ex.ScreenerTemplate.Header2Text.Text != "")
			{
				if (bLabels) oFile.Label1("Header 2"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ScreenerTemplate.Header2Text.Text);
			}
			if (ex.ScreenerTemplate.AcceptanceLabel != "")
			{
				if (bLabels) oFile.Label1("Concept Acceptance Label"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ScreenerTemplate.AcceptanceLabel);
			}
			if (ex.ScreenerTemplate.RejectionLabel != "")
			{
				if (bLabels) oFile.Label1("Concept Rejection Label"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ScreenerTemplate.RejectionLabel);
			}
			if (ex.ScreenerTemplate.FooterText.Text != "")
			{
				if (bLabels) oFile.Label1("Footer"); else oFile.WriteLine("");
				oFile.WriteLine(ex.ScreenerTemplate.FooterText.Text);
			}
		}

		/// <summary>
		/// Follows the same print-once-per-exercise pattern as the screener, with more fields and a
		/// per-attribute or shared mode for the at-least and at-most labels.
		/// </summary>
		private void PrintStudyAcbcMustHave(IPrintToFile oFile, Hashtable dictSettings, bool bLabels)
		{
			CAcbcExercise ex = (CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager") as CAcbcManager).ExerciseByQName(this.Name);
			string strTemplateKey = (int)CPrintStudy.EProgressCounters.PC_ACBC_MUST_HAVE_TEMPLATE + "_" + ex.ExerciseId;
			oFile.Label2("Additional Settings");
			oFile.WriteLine("See ACBC Section");
			oFile.ShortSeparator();

			if (dictSettings.Contains(strTemplateKey))
			{
				oFile.WriteLine("");
				oFile.WriteLine("[See " + dictSettings[strTemplateKey] + " for template]");
				return;
			}
			else
				dictSettings.Add(strTemplateKey, Name);

			if (ex.MustHaveTemplate.Header1Text.Text != "")
			{
				if (bLabels) oFile.Label1("Header 1"); else oFile.WriteLine("");
				oFile.WriteLine(ex.MustHaveTemplate.Header1Text.Text);
			}
			if (ex.MustHaveTemplate.Header2Text.Text != "")
			{
				if (bLabels) oFile.Label1("Header 2"); else oFile.WriteLine("");
				oFile.WriteLine(ex.MustHaveTemplate.Header2Text.Text);
			}
			if (ex.MustHaveTemplate.SidePanel != "")
			{
				if (bLabels) oFile.Label1("Side Panel Text"); else oFile.WriteLine("");
				oFile.WriteLine(ex.MustHaveTemplate.SidePanel);
			}
			if (ex.MustHaveTemplate.BodyText.Text != "")
			{
				if (bLabels) oFile.Label1("Body Text"); else oFile.WriteLine("");
				oFile.WriteLine(ex.MustHaveTemplate.BodyText.Text);
			}
			if (ex.MustHaveTemplate.NoRulesExistLabel != "")
			{
				if (bLabels) oFile.Label1("No Rules Exist Label"); else oFile.WriteLine("");
				oFile.WriteLine(ex.MustHaveTemplate.NoRulesExistLabel);
			}
			if (ex.MustHaveTemplate.RulesExistLabel != "")
			{
				if (bLabels) oFile.Label1("Rules Exist Label"); else oFile.WriteLine("");
				oFile.WriteLine(ex.MustHaveTemplate.RulesExistLabel);
			}

			// Attribute labels are taken by index from this parent list. The label loops below
			// expect it to have at least as many entries as each label list.
			CPredefinedList levList = CGlobalVariables.Singleton.Study.ListManager.GetParentListByName(
				ex.AttributeListManager.AttributeListName);

			// In per-attribute mode, each label group is printed only if at least one entry is
			// non-empty, and then every entry is printed, blanks included.
			if (ex.MustHaveTemplate.LeastMostLabelPerAttributeMode)
			{
				//print 'At least' labels per attribute:
				if (ex.MustHaveTemplate.AtLeastLabels.Any(v => v != ""))
				{
					if (bLabels) oFile.Label1("At Least Label"); else oFile.WriteLine("");

					for (int i = 0; i < ex.MustHaveTemplate.AtLeastLabels.Count; ++i)
					{
						oFile.WriteLine(string.Format("Attribute {0} ({1}): {2}", i + 1, levList[i].Label, 
							ex.MustHaveTemplate.AtLeastLabels[i]));
					}
				}

				if (ex.MustHaveTemplate.AtMostLabels.Any(v => v != ""))
				{
					if (bLabels) oFile.Label1("At Most Label"); else oFile.WriteLine("");

					for (int i = 0; i < ex.MustHaveTemplate.AtMostLabels.Count; ++i)
					{
						oFile.WriteLine(string.Format("Attribute {0} ({1}): {2}", i + 1, levList[i].Label,
							ex.MustHaveTemplate.AtMostLabels[i]));
					}
				}

				// Locations are printed only when some attribute is not LEFT, so LEFT acts as the
				// default that needs no printout.
				if (ex.MustHaveTemplate.LeastMostLabelLocations.Any(v => v != EAlign.Enum.LEFT))
				{
					if (bLabels) oFile.Label1("At Least / At Most Label Location"); else oFile.WriteLine("");

					for (int i = 0; i < ex.MustHaveTemplate.LeastMostLabelLocations.Count; ++i)
					{
						oFile.WriteLine(string.Format("Attribute {0} ({1}): {2}", i + 1, levList[i].Label,
							EAlign.EnumToString(ex.MustHaveTemplate.LeastMostLabelLocations[i])));
					}
				}
			}
			else
			{
				//print shared 'At least' instances:
				if (ex.MustHaveTemplate.AtLeastLabelsAllAtts != "")
				{
					//print single 'At least' label:
					if (bLabels) oFile.Label1("At Least Label"); else oFile.WriteLine("");
					oFile.WriteLine(ex.MustHaveTemplate.AtLeastLabelsAllAtts);
				}

				if (ex.MustHaveTemplate.AtMostLabelsAllAtts != "")
				{
					//print single 'At most' label:
					if (bLabels) oFile.Label1("At Most Label"); else oFile.WriteLine("");
					oFile.WriteLine(ex.MustHaveTemplate.AtMostLabelsAllAtts);
				}

				//print single 'At least/at most' label location:
				if ((int)ex.MustHaveTemplate.LeastMostLabelLocationAllAtts != (int)EAlign.Enum.LEFT)
				{
					if (bLabels) oFile.Label1("At Least / At Most Label Location"); else oFile.WriteLine("");
					oFile.WriteLine(EAlign.EnumToString(ex.MustHaveTemplate.LeastMostLabelLocationAllAtts));
				}
			}

			// Fields after the mode branch print in both modes.
			if (ex.MustHaveTemplate.LabelSeparator != "")
			{
				if (bLabels) oFile.Label1("Label Separator"); else oFile.WriteLine("");
				oFile.WriteLine(ex.MustHaveTemplate.LabelSeparator);
			}
			if (ex.MustHaveTemplate.NoneOfTheAbove != "")
			{
				if (bLabels) oFile.Label1("None of the Above Label"); else oFile.WriteLine("");
				oFile.WriteLine(ex.MustHaveTemplate.NoneOfTheAbove);
			}
			if (ex.MustHaveTemplate.FooterText.Text != "")
			{
				if (bLabels) oFile.Label1("Footer"); else oFile.WriteLine("");
				oFile.WriteLine(ex.MustHaveTemplate.FooterText.Text);
			}
		}
		/// <summary>
		/// Uses the same print-once-per-exercise pattern as must-have, but without the at-least and
		/// at-most sections.
		/// </summary>
		private void PrintStudyAcbcUnacceptable(IPrintToFile oFile, Hashtable dictSettings, bool bLabels)
		{
			CAcbcExercise ex = (CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager") as CAcbcManager).ExerciseByQName(Name);
			string strTemplateKey = (int)CPrintStudy.EProgressCounters.PC_ACBC_UNACCEPTABLE_TEMPLATE + "_" + ex.ExerciseId;
			oFile.Label2("Additional Settings");
			oFile.WriteLine("See ACBC Section");
			oFile.ShortSeparator();

			if (dictSettings.Contains(strTemplateKey))
			{
				oFile.WriteLine("");
				oFile.WriteLine("[See " + dictSettings[strTemplateKey] + " for template]");
				return;
			}
			else
				dictSettings.Add(strTemplateKey, Name);

			if (ex.UnacceptableTemplate.Header1Text.Text != "")
			{
				if (bLabels) oFile.Label1("Header 1"); else oFile.WriteLine("");
				oFile.WriteLine(ex.UnacceptableTemplate.Header1Text.Text);
			}
			if (ex.UnacceptableTemplate.Header2Text.Text != "")
			{
				if (bLabels) oFile.Label1("Header 2"); else oFile.WriteLine("");
				oFile.WriteLine(ex.UnacceptableTemplate.Header2Text.Text);
			}
			if (ex.UnacceptableTemplate.SidePanel != "")
			{
				if (bLabels) oFile.Label1("Side Panel Text"); else oFile.WriteLine("");
				oFile.WriteLine(ex.UnacceptableTemplate.SidePanel);
			}
			if (ex.UnacceptableTemplate.BodyText.Text != "")
			{
				if (bLabels) oFile.Label1("Body Text"); else oFile.WriteLine("");
				oFile.WriteLine(ex.UnacceptableTemplate.BodyText.Text);
			}
			if (ex.UnacceptableTemplate.NoRulesExistLabel != "")
			{
				if (bLabels) oFile.Label1("No Rules Exist Label"); else oFile.WriteLine("");
				oFile.WriteLine(ex.UnacceptableTemplate.NoRulesExistLabel);
			}
			if (ex.UnacceptableTemplate.RulesExistLabel != "")
			{
				if (bLabels) oFile.Label1("Rules Exist Label"); else oFile.WriteLine("");
				oFile.WriteLine(ex.UnacceptableTemplate.RulesExistLabel);
			}
			if (ex.UnacceptableTemplate.LabelSeparator != "")
			{
				if (bLabels) oFile.Label1("Label Separator"); else oFile.WriteLine("");
				oFile.WriteLine(ex.UnacceptableTemplate.LabelSeparator);
			}
			if (ex.UnacceptableTemplate.NoneOfTheAbove != "")
			{
				if (bLabels) oFile.Label1("None of the Above Label"); else oFile.WriteLine("");
				oFile.WriteLine(ex.UnacceptableTemplate.NoneOfTheAbove);
			}
			if (ex.UnacceptableTemplate.FooterText.Text != "")
			{
				if (bLabels) oFile.Label1("Footer"); else oFile.WriteLine("");
				oFile.WriteLine(ex.UnacceptableTemplate.FooterText.Text);
			}
		}
		/// <summary>
		/// Prints the tournament template once per exercise, then only headers and footer.
		/// </summary>
		private void PrintStudyAcbcChoiceTask(IPrintToFile oFile, Hashtable dictSettings, bool bLabels)
		{
			CAcbcExercise ex = (CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager") as CAcbcManager).ExerciseByQName(Name);
			string strTemplateKey = (int)CPrintStudy.EProgressCounters.PC_ACBC_CHOICE_TASK_TEMPLATE + "_" + ex.ExerciseId;
			oFile.Label2("Additional Settings");
			oFile.WriteLine("See ACBC Section");
			oFile.ShortSeparator();

			if (dictSettings.Contains(strTemplateKey))
			{
				oFile.WriteLine("");
				oFile.WriteLine("[See " + dictSettings[strTemplateKey] + " for template]");
				return;
			}
			else
				dictSettings.Add(strTemplateKey, Name);

			if (ex.TournamentTemplate.Header1Text.Text != "")
			{
				if (bLabels) oFile.Label1("Header 1"); else oFile.WriteLine("");
				oFile.WriteLine(ex.TournamentTemplate.Header1Text.Text);
			}
			if (ex.TournamentTemplate.Header2Text.Text != "")
			{
				if (bLabels) oFile.Label1("Header 2"); else oFile.WriteLine("");
				oFile.WriteLine(ex.TournamentTemplate.Header2Text.Text);
			}
			if (ex.TournamentTemplate.FooterText.Text != "")
			{
				if (bLabels) oFile.Label1("Footer"); else oFile.WriteLine("");
				oFile.WriteLine(ex.TournamentTemplate.FooterText.Text);
			}
		}
		/// <summary>
		/// Prints the calibration template once per exercise. The scale part depends on the input
		/// type.
		/// </summary>
		private void PrintStudyAcbcCalibration(IPrintToFile oFile, Hashtable dictSettings, bool bLabels)
		{
			CAcbcExercise ex = (CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager") as CAcbcManager).ExerciseByQName(Name);
			string strTemplateKey = (int)CPrintStudy.EProgressCounters.PC_ACBC_CALIBRATION_TEMPLATE + "_" + ex.ExerciseId;
			oFile.Label2("Additional Settings");
			oFile.WriteLine("See ACBC Section");
			oFile.ShortSeparator();

			if (dictSettings.Contains(strTemplateKey))
			{
				oFile.WriteLine("");
				oFile.WriteLine("[See " + dictSettings[strTemplateKey] + " for template]");
				return;
			}
			else
				dictSettings.Add(strTemplateKey, Name);

			if (ex.CalibrationTemplate.Header1Text.Text != "")
			{
				if (bLabels) oFile.Label1("Header 1"); else oFile.WriteLine("");
				oFile.WriteLine(ex.CalibrationTemplate.Header1Text.Text);
			}
			if (ex.CalibrationTemplate.Header2Text.Text != "")
			{
				if (bLabels) oFile.Label1("Header 2"); else oFile.WriteLine("");
				oFile.WriteLine(ex.CalibrationTemplate.Header2Text.Text);
			}
			if (ex.CalibrationTemplate.ByoConceptText != "")
			{
				if (bLabels) oFile.Label1("BYO Concept Text"); else oFile.WriteLine("");
				oFile.WriteLine(ex.CalibrationTemplate.ByoConceptText);
			}
			if (ex.CalibrationTemplate.BestConceptText != "")
			{
				if (bLabels) oFile.Label1("Best Concept Text"); else oFile.WriteLine("");
				oFile.WriteLine(ex.CalibrationTemplate.BestConceptText);
			}

			// Radio scales list every scale text, empty ones included. Combo scales print only the
			// default text. Other input types print no scale section.
			switch (ex.CalibrationTemplate.ScaleType)
			{
				case EInputType.Enum.RADIO:
					{
						if (bLabels) oFile.Label1("Scale Text"); else oFile.WriteLine("");
						int num = ex.CalibrationTemplate.ScaleText.Count;
						for (int i = 0; i < num; ++i)
						{
							oFile.WriteLine(ex.CalibrationTemplate.ScaleText[i]);
						}
					}
					break;
				case EInputType.Enum.COMBO:
					{
						if (ex.CalibrationTemplate.ComboDefaultText != "")
						{
							if (bLabels) oFile.Label1("Default Text (Combo Box Input Only)"); else oFile.WriteLine("");
							oFile.WriteLine(ex.CalibrationTemplate.ComboDefaultText);
						}
					}
					break;
			}

			if (ex.CalibrationTemplate.FooterText.Text != "")
			{
				if (bLabels) oFile.Label1("Footer"); else oFile.WriteLine("");
				oFile.WriteLine(ex.CalibrationTemplate.FooterText.Text);
			}
		}
		/// <summary>
		/// Maps each question type to the matching data category. Any other value falls back to
		/// ACBC_SYSTEM.
		/// </summary>
		public override EDataCategory.Enum Category
		{
			get
			{
				switch (QuestionType)
				{
					case EQuestionType.Enum.ACBC_BYO:
						return EDataCategory.Enum.ACBC_BYO;
					case EQuestionType.Enum.ACBC_CALIBRATION:
						return EDataCategory.Enum.ACBC_CALIBRATION;
					case EQuestionType.Enum.ACBC_CHOICE_TASK:
						return EDataCategory.Enum.ACBC_CHOICE_TASK;
					case EQuestionType.Enum.ACBC_MUST_HAVE:
						return EDataCategory.Enum.ACBC_MUST_HAVE;
					case EQuestionType.Enum.ACBC_SCREENING:
						return EDataCategory.Enum.ACBC_SCREENING;
					case EQuestionType.Enum.ACBC_UNACCEPTABLE:
						return EDataCategory.Enum.ACBC_UNACCEPTABLE;
					default:
						return EDataCategory.Enum.ACBC_SYSTEM;
				}
			}
		}

		/// <summary>
		/// Only BYO exports get value labels. Every other type, and any BYO summed-price attribute,
		/// returns an empty list.
		/// </summary>
		public override List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
		{
			List<CExportSymbol.SValueLabel> oValues = new List<CExportSymbol.SValueLabel>();
			switch (QuestionType)
			{
				case EQuestionType.Enum.ACBC_BYO:
					CAcbcExercise ex = (CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager") as CAcbcManager).ExerciseByQName(Name);
					CListManager listMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");

					// The attribute index is parsed from the suffix after Name and the underscore.
					// For Q1_3, "3" gives iNum 2. A suffix that is not an integer makes int.Parse
					// throw.
					int iNum = int.Parse(strExportName.Substring(Name.Length + 1)) - 1;

					switch (ex.AttributeListManager.Attributes[iNum].AttributeType)
					{
						case EAttributeType.Enum.ACBC:
							CPredefinedList levels = listMgr.GetParentListByName(ex.AttributeListManager.Attributes[iNum].LevelListName);
							// Labels are numbered by list position from 1, matching the 1-based
							// level range that the BYO upload verifier accepts.
							oValues = levels.Select((t, i) => new CExportSymbol.SValueLabel { Label = t.Label, Value = i + 1 }).ToList();
							break;
					}
					break;
			}

			return oValues;
		}
		#endregion
	}
}
