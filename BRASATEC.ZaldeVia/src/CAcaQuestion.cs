/*
 * Defines a serializable question whose behaviour depends on its QuestionType, one of four ACA_
 * kinds. Each method looks up the question's CAcaExercise through the CACAManager listener by
 * question name, then reads limits and texts from that exercise's templates and attributes.
 * LoadUploadSymbols registers upload symbols with range verifiers. Each symbol carries a deferred
 * factory that later builds its export symbol, with a label from GetVariableLabel.
 * AddVariableSymbolNames and AddVariablesToSymbolTable must produce the same names: Name itself,
 * or Name_1..Name_n for ACA_RATING with one entry per attribute level. PrintToFile writes each
 * exercise template once, using the shared settings table to remember which question printed it.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;


    /// <summary>
    /// Only Name, QuestionType and QuestionPS are restored by the serialization constructor below,
    /// so any other state a question holds starts from its defaults after deserialization.
    /// </summary>
    [Serializable()]
    public class CAcaQuestion : CQuestion
    {
        /// <summary>
        /// Used by Clone, which fills the three properties through an object initializer right
        /// after construction.
        /// </summary>
        public CAcaQuestion()
        {
        }

        /// <summary>
        /// Reads exactly three named entries. SerializationInfo throws a SerializationException if
        /// any of these keys is absent, so the stream must contain all three.
        /// </summary>
        public CAcaQuestion(SerializationInfo info, StreamingContext context)
        {
            this.Name = info.GetString("Name");
            // GetValue returns object, so the boxed value is cast back to the enum type; a stored
            // value of another type fails here with an InvalidCastException.
            this.QuestionType = (EQuestionType.Enum)info.GetValue("QuestionType", typeof(EQuestionType.Enum));
            this.QuestionPS = (CPrintSettings)info.GetValue("QuestionPS", typeof(CPrintSettings));

        }

        /// <summary>
        /// Appends symbols to oSymbolTable and never removes any. ACA_IMPORTANCE, ACA_PAIR and
        /// ACA_CALIBRATION add one symbol each. ACA_RATING adds one per level of its attribute.
        /// QuestionType values outside the switch add nothing.
        /// </summary>
        public override void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback,
            ESymbolUse.Enum enumType, string strLoopSuffix = "")
        {
            // Any suffix other than the empty string is rejected, and null counts too, since null
            // != "" is true. So these questions can only be loaded outside a loop.
            if (strLoopSuffix != "")
            {
                throw new Exception(Name + " is not allowed in a loop.");
            }

            // The manager is fetched by its type name and cast, so a listener of another type
            // throws InvalidCastException. The exercise returned is not checked for null, and
            // every case below dereferences it.
            CAcaExercise oAcaExercise = ((CACAManager)CGlobalVariables.Singleton.EventManager.GetListener(nameof(CACAManager)))
                .ExerciseByQName(Name);
            CUploadSymbol oUploadSymbol;

            // Each case builds CUploadSymbol objects whose Verifier bounds are read from the
            // exercise now, at load time, as plain numbers; later template edits do not change an
            // already loaded verifier.
            switch (QuestionType)
            {
                case EQuestionType.Enum.ACA_IMPORTANCE:
                    {
                        oCallback.SendMessage($"Loading upload symbol {Name}");

                        // GetQuestionNum is treated as 1-based and turned into a zero-based
                        // attribute index; a question number of 3 becomes index 2. The array
                        // order, name then exercise then index, must match the casts in
                        // CreateAcaImportanceSymbol.
                        oUploadSymbol = CreateAcaImportanceSymbol(Name, oAcaExercise, enumType, this, 
                            new object[] { Name, oAcaExercise, oAcaExercise.GetQuestionNum(Name, QuestionType) - 1 });
                       
                        oSymbolTable.Add(oUploadSymbol);
                    }

                    break;

                case EQuestionType.Enum.ACA_PAIR:
                    {
                        // Valid answers run from 1 to the number of ACAParTemplate anchors; with 9
                        // anchors, a value of 0 or 10 is outside the range.
                        oUploadSymbol = new CUploadSymbol
                        {
                            SymbolUse = enumType,
                            Name = Name,
                            UploadType = "text",
                            IsGeneratable = true,
                            Verifier = new CRangeVerifier<long>
                            {
                                FieldType = EQuestionType.EnumToString(QuestionType),
                                Max = oAcaExercise.ACAParTemplate.Anchors.Count,
                                Min = 1
                            },
                            Owner = this,
                        };
                        oCallback.SendMessage($"Loading upload symbol {oUploadSymbol.Name}");

                        // The delegate reads its inputs from this array by position, so index 0
                        // must stay the symbol name and index 1 the exercise.
                        oUploadSymbol.ToExportSymbolArgs = new object[] { oUploadSymbol.Name, oAcaExercise };
                        // Invoked later, once per export job, and always returns a list holding
                        // exactly one NUMERIC export symbol.
                        oUploadSymbol.ToExportSymbol = (oJob, oRecodeMap, oValues) =>
                        {
                            string strSymbolName = (string)oValues[0];
                            CAcaExercise oThisAcaExercise = (CAcaExercise)oValues[1];

                            CExportSymbol oExportSymbol = new CExportSymbol
                            {
                                Name = strSymbolName,
                                ExportType = EExportType.Enum.NUMERIC,
                                DataCallback = r => GetSymbolData(r, oJob, strSymbolName),
                            };
                            // Fixed-width jobs get a width of 3; otherwise Width keeps whatever
                            // CExportSymbol starts with.
                            if (oJob.FixedWidths)
                            {
                                oExportSymbol.Width = 3;
                            }

                            // The label starts from this question's Name and passes an empty
                            // additional text. With the ADDITIONAL flag set, that part contributes
                            // only a trailing space.
                            oExportSymbol.VariableLabel = GetVariableLabel(Name, oJob,
                                oThisAcaExercise.ACAParTemplate.Header1Text.Text,
                                oThisAcaExercise.ACAParTemplate.Header2Text.Text, "");

                            // The symbol's own name is its single data tag.
                            oExportSymbol.DataTags.Add(strSymbolName);

                            return new[] { oExportSymbol }.ToList();
                        };

                        oSymbolTable.Add(oUploadSymbol);
                    }

                    break;

                case EQuestionType.Enum.ACA_CALIBRATION:
                    {
                        // Unlike ACA_PAIR, the range here is not 1..anchor count but
                        // CalAnchorMin..CalAnchorMax from ACACalTemplate, so 0 or negative
                        // minimums pass if the template allows them.
                        oUploadSymbol = new CUploadSymbol
                        {
                            SymbolUse = enumType,
                            Name = Name,
                            UploadType = "text",
                            IsGeneratable = true,
                            Verifier = new CRangeVerifier<long>
                            {
                                FieldType = EQuestionType.EnumToString(QuestionType),
                                Max = oAcaExercise.ACACalTemplate.CalAnchorMax,
                                Min = oAcaExercise.ACACalTemplate.CalAnchorMin
                            },
                            Owner = this,
                        };
                        oCallback.SendMessage($"Loading upload symbol {oUploadSymbol.Name}");

                        // Same two-slot layout as the ACA_PAIR case: name at index 0, exercise at
                        // index 1.
                        oUploadSymbol.ToExportSymbolArgs = new object[] { oUploadSymbol.Name, oAcaExercise };
                        // Mirrors the ACA_PAIR factory but takes header texts from ACACalTemplate.
                        oUploadSymbol.ToExportSymbol = (oJob, oRecodeMap, oValues) =>
                        {
                            string strSymbolName = (string)oValues[0];
                            CAcaExercise oThisAcaExercise = (CAcaExercise)oValues[1];

                            CExportSymbol oExportSymbol = new CExportSymbol
                            {
                                Name = strSymbolName,
                                ExportType = EExportType.Enum.NUMERIC,
                                DataCallback = r => GetSymbolData(r, oJob, strSymbolName),
                            };
                            // Same width rule as ACA_PAIR: 3 only for fixed-width jobs.
                            if (oJob.FixedWidths)
                            {
                                oExportSymbol.Width = 3;
                            }                            
                            
                            // Header texts are read when the export symbol is built, not when the
                            // upload symbol was loaded, so they reflect the template at export
                            // time.
                            oExportSymbol.VariableLabel = GetVariableLabel(Name, oJob,
                                oThisAcaExercise.ACACalTemplate.Header1Text.Text,
                                oThisAcaExercise.ACACalTemplate.Header2Text.Text, "");

                            oExportSymbol.DataTags.Add(strSymbolName);

                            return new[] { oExportSymbol }.ToList();
                        };

                        oSymbolTable.Add(oUploadSymbol);
                    }

                    break;

                case EQuestionType.Enum.ACA_RATING:
                    {
                        // Same 1-based to zero-based conversion as ACA_IMPORTANCE; the result
                        // indexes AttManager and is also stored for the export factory.
                        int iAttributeNum = oAcaExercise.GetQuestionNum(Name, QuestionType) - 1;
                        CAttribute oReferencedAttribute = oAcaExercise.AttManager[iAttributeNum];
                        // The level count decides how many symbols follow; an attribute with zero
                        // levels produces no symbols at all.
                        int iLevelCount = oReferencedAttribute.LevelCount;

                        // x runs from 1 to LevelCount inclusive, giving names Name_1..Name_n. For
                        // Name "R5" and 3 levels this adds R5_1, R5_2 and R5_3 in that order.
                        for(int x = 1; x <= iLevelCount; ++x)
                        {
                            // Rating symbols use UploadType "int" where the other cases use
                            // "text", with answers limited to 1..ACARatTemplate.Anchors.Count.
                            oUploadSymbol = new CUploadSymbol
                            {
                                SymbolUse = enumType,
                                Name = $"{Name}_{x}",
                                UploadType = "int",
                                IsGeneratable = true,
                                Verifier = new CRangeVerifier<long>
                                {
                                    FieldType = EQuestionType.EnumToString(QuestionType),
                                    Max = oAcaExercise.ACARatTemplate.Anchors.Count,
                                    Min = 1
                                },
                                Owner = this,
                            };
                            oCallback.SendMessage($"Loading upload symbol {oUploadSymbol.Name}");

                            // Four slots: name, exercise, attribute index and zero-based level
                            // index (x - 1). The two ints are boxed here and must be unboxed as
                            // int at indexes 2 and 3.
                            oUploadSymbol.ToExportSymbolArgs = new object[] { oUploadSymbol.Name, oAcaExercise, iAttributeNum, x - 1 };
                            // Each level gets its own delegate instance, but all of them read
                            // their data only from oValues, so level-specific values come from the
                            // array, not from the loop variable.
                            oUploadSymbol.ToExportSymbol = (oJob, oRecodeMap, oValues) =>
                            {
                                string strSymbolName = (string)oValues[0];
                                CAcaExercise oThisAcaExercise = (CAcaExercise)oValues[1];
                                int iAttribute = (int)oValues[2];
                                int iLevel = (int)oValues[3];
                                // The attribute is looked up again by index at export time, so its
                                // current label and levels are used, and the index must still be
                                // in range then.
                                CAttribute oThisReferencedAttribute = oThisAcaExercise.AttManager[iAttribute];
                                string strAttributeText = oThisReferencedAttribute.Label;

                                CExportSymbol oExportSymbol = new CExportSymbol
                                {
                                    Name = strSymbolName,
                                    ExportType = EExportType.Enum.NUMERIC
                                };                                                                
                                if (oJob.FixedWidths)
                                {
                                    oExportSymbol.Width = 3;
                                }

                                // The additional text is the attribute label, a space, then the
                                // level label; attribute "Color" with level "Red" gives "Color
                                // Red".
                                oExportSymbol.VariableLabel = GetVariableLabel(Name, oJob,
                                    oThisAcaExercise.ACARatTemplate.Header1Text.Text,
                                    oThisAcaExercise.ACARatTemplate.Header2Text.Text,
                                    strAttributeText + " " + oThisReferencedAttribute.GetLevel(iLevel).Label);

                                oExportSymbol.DataTags.Add(strSymbolName);

                                return new[] { oExportSymbol }.ToList();
                            };

                            // Added inside the loop, so symbols enter the table in level order.
                            oSymbolTable.Add(oUploadSymbol);
                        }
                    }
                    break;

                case EQuestionType.Enum.ACA_UNACCEPTABLE:
                    {
                        throw new NotImplementedException();
                    }
            }
        }

        /// <summary>
        /// Builds the ACA_IMPORTANCE upload symbol from its arguments alone, taking the owner as a
        /// parameter instead of this. oClosureValues must hold a string name, the CAcaExercise and
        /// an int attribute index, in that order.
        /// </summary>
        public static CUploadSymbol CreateAcaImportanceSymbol(string strName, CAcaExercise oAcaExercise, ESymbolUse.Enum enumType, 
            IDataOwner owner, object[] oClosureValues)
        {
            // Answers are limited to 1..ACAImpTemplate.Anchors.Count, with the count read when
            // this object is created.
            return new CUploadSymbol
            {
                SymbolUse = enumType,
                Name = strName,
                Owner = owner,
                UploadType = "text",
                IsGeneratable = true,
                Verifier = new CRangeVerifier<long>
                {
                    FieldType = EQuestionType.EnumToString(EQuestionType.Enum.ACA_IMPORTANCE),
                    Max = oAcaExercise.ACAImpTemplate.Anchors.Count,
                    Min = 1
                },

                ToExportSymbolArgs = oClosureValues,
                ToExportSymbol = (oJob, oRecodeMap, oValues) =>
                {
                    // Each cast throws InvalidCastException if the array passed in was built with
                    // another layout.
                    string strSymbolName = (string)oValues[0];
                    CAcaExercise oThisAcaExercise = (CAcaExercise)oValues[1];
                    int iAttributeIndex = (int)oValues[2];

                    // Unlike the other factories, this one uses the symbol name, not the question
                    // name, in the label and adds the attribute label as additional text. It sets
                    // Width to 1 when widths are not fixed instead of leaving the default.
                    CExportSymbol oExportSymbol = new CExportSymbol
                    {
                        Name = strSymbolName,
                        ExportType = EExportType.Enum.NUMERIC,
                        VariableLabel = GetVariableLabel(strSymbolName, oJob, 
                            oThisAcaExercise.ACAImpTemplate.Header1Text.Text,
                            oThisAcaExercise.ACAImpTemplate.Header2Text.Text, 
                            oThisAcaExercise.AttManager[iAttributeIndex].Label),

                        DataCallback = r => GetSymbolData(r, oJob, strSymbolName),
                        DataTags = new List<string> { strSymbolName },
                        Width = oJob.FixedWidths ? 3 : 1
                    };

                    // A single-element list, as in the other cases.
                    return new[] { oExportSymbol }.ToList();
                },
            };
        }

        /// <summary>
        /// Starts with "name - ", then appends the header 1, header 2 and additional parts in that
        /// fixed order, each followed by a space, for every flag present. With name "Q1", flags
        /// HEADER1|ADDITIONAL, header 1 "Rate" and additional "Color Red", the result is "Q1 - Rate
        /// Color Red ". With no flags it is "Q1 - ".
        /// </summary>
        public static string GetVariableLabel(string strName, ICreateExportSymbols oJob,
            string strHeader1Text, string strHeader2Text, string strAdditionalText)
        {
            string strTemp = strName + " - ";

            // HasFlag tests each bit on its own, so any combination of the three sources can be
            // selected together.
            if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER1))
            {
                strTemp += strHeader1Text + " ";
            }
            if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER2))
            {
                strTemp += strHeader2Text + " ";
            }
            if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.ADDITIONAL))
            {
                strTemp += strAdditionalText + " ";
            }

            // Stripping runs on the whole assembled string, so it also applies to the name and
            // separator, not just the template texts.
            if (oJob.StripHtmlFromLabels)
            {
                strTemp = GlobalMethods.StripHtml(strTemp);
            }

            return strTemp;
        }

        /// <summary>
        /// These questions report themselves as not eligible for the clipboard.
        /// </summary>
        public override bool IsClipboardable
        {
            get { return false; }
        }

        /// <summary>
        /// Adds variables that should be removed when this question is removed to the given list.
        /// </summary>
        /// <param name="lstNames">A list containing all the variables that will be removed</param>
        public override void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
        {
            // The names added here must match those created by LoadUploadSymbols and
            // AddVariablesToSymbolTable: Name alone for three kinds, Name_1..Name_n for
            // ACA_RATING.
            switch (QuestionType)
            {
                case EQuestionType.Enum.ACA_IMPORTANCE:
                case EQuestionType.Enum.ACA_PAIR:
                case EQuestionType.Enum.ACA_CALIBRATION:
                    {
                        lstNames.Add(this.Name);
                    }
                    break;

                case EQuestionType.Enum.ACA_RATING:
                    {
                        // The level count is read from the attribute as it is now, so the list
                        // follows the current number of levels.
                        CAcaExercise oExercise = ((CACAManager)CGlobalVariables.Singleton.EventManager.GetListener(nameof(CACAManager)))
                            .ExerciseByQName(Name);
                        int iAttributeNum = oExercise.GetQuestionNum(Name, QuestionType);
                        CAttribute oReferencedAttribute = oExercise.AttManager[iAttributeNum - 1];
                        int iLevelCount = oReferencedAttribute.LevelCount;

                        for (int x = 1; x <= iLevelCount; ++x)
                        {
                            // String plus char plus int concatenates to the same form as
                            // $"{Name}_{x}" above; "R5" with x = 2 gives "R5_2".
                            lstNames.Add(Name + '_' + x);
                        }
                    }
                    break;

                case EQuestionType.Enum.ACA_UNACCEPTABLE:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Registers two definitions per variable, a type and a kind. The three single-variable
        /// kinds are STRING_TYPE with OPEN_END under Name. ACA_RATING gives NUMBER_TYPE with
        /// NUMERIC for each level variable.
        /// </summary>
        public override void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
        {
            switch (QuestionType)
            {
                case EQuestionType.Enum.ACA_CALIBRATION:
                    oTableBuilder.AddVarDef(Name, EIlType.Enum.STRING_TYPE);
                    oTableBuilder.AddVarDef(Name, EIlType.Enum.OPEN_END);
                    break;
                case EQuestionType.Enum.ACA_IMPORTANCE:
                    oTableBuilder.AddVarDef(Name, EIlType.Enum.STRING_TYPE);
                    oTableBuilder.AddVarDef(Name, EIlType.Enum.OPEN_END);
                    break;
                case EQuestionType.Enum.ACA_PAIR:
                    oTableBuilder.AddVarDef(Name, EIlType.Enum.STRING_TYPE);
                    oTableBuilder.AddVarDef(Name, EIlType.Enum.OPEN_END);
                    break;
                case EQuestionType.Enum.ACA_RATING:
                    CAcaExercise oExercise = ((CACAManager)CGlobalVariables.Singleton.EventManager.GetListener(nameof(CACAManager)))
                        .ExerciseByQName(Name);
                    // Same lookup and 1-based question number as AddVariableSymbolNames, so both
                    // produce the same level count for the same exercise state.
                    int iAttributeNum = oExercise.GetQuestionNum(Name, QuestionType);
                    CAttribute oReferencedAttribute = oExercise.AttManager[iAttributeNum - 1];
                    int iLevelCount = oReferencedAttribute.LevelCount;

                    for (int x = 1; x <= iLevelCount; ++x)
                    {
                        // Must produce the same Name_x strings the upload symbols use, or the
                        // definitions and the uploaded data would not line up.
                        string strSymbolName = Name + '_' + x;
                        oTableBuilder.AddVarDef(strSymbolName, EIlType.Enum.NUMBER_TYPE);
                        oTableBuilder.AddVarDef(strSymbolName, EIlType.Enum.NUMERIC);
                    }
                    break;
                case EQuestionType.Enum.ACA_UNACCEPTABLE:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Copies the three serialized properties. QuestionPS goes through its own Clone instead of
        /// being shared by reference, and a null QuestionPS throws NullReferenceException here.
        /// </summary>
        public override CQuestion Clone()
        {
            CQuestion oQuestion = new CAcaQuestion
            {
                Name = this.Name,
                QuestionType = this.QuestionType,
                QuestionPS = this.QuestionPS.Clone()
            };

            return oQuestion;
        }

        /// <summary>
        /// Does nothing unless QuestionPS.Checked is set or bForce is true. Otherwise it writes the
        /// name and type, then hands off to the type-specific printer.
        /// </summary>
        public override void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            bool bWithLabels = false;

            if (!QuestionPS.Checked && !bForce)
                return;

            oFile.Header3("Question Name: " + this.Name);
            oFile.Label2("Type");
            oFile.WriteLine(EQuestionType.EnumToString(this.QuestionType));
            // Only the presence of the key matters; its stored value is ignored.
            bWithLabels = dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS);

            switch (this.QuestionType)
            {
                case EQuestionType.Enum.ACA_RATING:
                    PrintStudyAcaRating(oFile, dictSettings, bWithLabels);
                    break;
                case EQuestionType.Enum.ACA_IMPORTANCE:
                    PrintStudyAcaImportance(oFile, dictSettings, bWithLabels);
                    break;
                case EQuestionType.Enum.ACA_PAIR:
                    PrintStudyAcaPair(oFile, dictSettings, bWithLabels);
                    break;
                case EQuestionType.Enum.ACA_CALIBRATION:
                    PrintStudyAcaCalibration(oFile, dictSettings, bWithLabels);
                    break;
                case EQuestionType.Enum.ACA_UNACCEPTABLE:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// dictSettings also serves as a memo shared across questions. The first rating question of
        /// an exercise to be printed writes the full template and stores its Name under the key.
        /// Later ones print a pointer to that name, so the order of PrintToFile calls decides which
        /// question carries the template.
        /// </summary>
        private void PrintStudyAcaRating(IPrintToFile oFile, Hashtable dictSettings, bool bLabels)
        {
            CAcaExercise oExercise = ((CACAManager)CGlobalVariables.Singleton.EventManager.GetListener(nameof(CACAManager))).ExerciseByQName(Name);
            // The key is the enum member name, an underscore and the exercise id; exercise id 2
            // gives "PS_ACA_TEMPLATE_2", so each exercise gets its own entry.
            string strACAKey = PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ACA_TEMPLATE.ToString() + "_" + oExercise.ExerciseId;

            oFile.Label2("Additional Settings");
            oFile.WriteLine("See ACA Section");
            oFile.ShortSeparator();

            if (dictSettings.Contains(strACAKey))
            {
                oFile.WriteLine("");
                oFile.WriteLine("[See " + Convert.ToString(dictSettings[strACAKey]) + " for template]");
            }
            else
            {
                // Recorded before printing; Hashtable.Add would throw on a duplicate key, which
                // the Contains check above rules out.
                dictSettings.Add(strACAKey, Name);

                // Each part is printed only when non-empty; bLabels chooses between a labelled
                // heading and a blank separator line.
                if (oExercise.ACARatTemplate.Header1Text.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Header 1");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACARatTemplate.Header1Text.Text);
                }

                if (oExercise.ACARatTemplate.Header2Text.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Header 2");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACARatTemplate.Header2Text.Text);
                }

                if (oExercise.ACARatTemplate.ScaleHeaderText.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Scale Header");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACARatTemplate.ScaleHeaderText.Text);
                }
                // Labels use the 1-based position, and empty anchors are skipped without
                // renumbering; if only the third anchor has text, it is labelled "Anchor Text 3".
                for (int i = 0; i < oExercise.ACARatTemplate.Anchors.Count; i++)
                {
                    if (oExercise.ACARatTemplate.Anchors[i].Text != "")
                    {
                        if (bLabels)
                            oFile.Label1("Anchor Text " + (i + 1));
                        else
                            oFile.WriteLine("");
                        oFile.WriteLine(oExercise.ACARatTemplate.Anchors[i].Text);
                    }
                }
                if (oExercise.ACARatTemplate.FooterText.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Footer");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACARatTemplate.FooterText.Text);
                }
            }
        }

        /// <summary>
        /// Uses its own key, so an exercise's importance template is printed once no matter how
        /// many rating templates were printed. Adds Level Text before the footer.
        /// </summary>
        private void PrintStudyAcaImportance(IPrintToFile oFile, Hashtable dictSettings, bool bLabels)
        {
            CAcaExercise oExercise = ((CACAManager)CGlobalVariables.Singleton.EventManager.GetListener(nameof(CACAManager))).ExerciseByQName(Name);
            string strACAKey = PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ACA_IMPORTANCE_TEMPLATE.ToString() + "_" + oExercise.ExerciseId;

            oFile.Label2("Additional Settings");
            oFile.WriteLine("See ACA Section");
            oFile.ShortSeparator();

            if (dictSettings.Contains(strACAKey))
            {
                oFile.WriteLine("");
                oFile.WriteLine("[See " + Convert.ToString(dictSettings[strACAKey]) + " for template]");
            }
            else
            {
                dictSettings.Add(strACAKey, Name);

                if (oExercise.ACAImpTemplate.Header1Text.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Header 1");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACAImpTemplate.Header1Text.Text);
                }

                if (oExercise.ACAImpTemplate.Header2Text.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Header 2");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACAImpTemplate.Header2Text.Text);
                }

                if (oExercise.ACAImpTemplate.ScaleHeaderText.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Scale Header");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACAImpTemplate.ScaleHeaderText.Text);
                }
                for (int i = 0; i < oExercise.ACAImpTemplate.Anchors.Count; i++)
                {
                    if (oExercise.ACAImpTemplate.Anchors[i].Text != "")
                    {
                        if (bLabels)
                            oFile.Label1("Anchor Text " + (i + 1));
                        else
                            oFile.WriteLine("");
                        oFile.WriteLine(oExercise.ACAImpTemplate.Anchors[i].Text);
                    }
                }
                if (oExercise.ACAImpTemplate.LevelText.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Level Text");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACAImpTemplate.LevelText.Text);
                }
                if (oExercise.ACAImpTemplate.FooterText.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Footer");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACAImpTemplate.FooterText.Text);
                }
            }
        }

        private void PrintStudyAcaPair(IPrintToFile oFile, Hashtable dictSettings, bool bLabels)
        {
            CAcaExercise oExercise = ((CACAManager)CGlobalVariables.Singleton.EventManager.GetListener(nameof(CACAManager))).ExerciseByQName(Name);
            // The explicit ToString gives the same text as the implicit conversion used by the
            // other printers, so the key format matches theirs.
            string strACAKey = PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ACA_PAIR_TEMPLATE.ToString() + "_" + oExercise.ExerciseId.ToString();

            oFile.Label2("Additional Settings");
            oFile.WriteLine("See ACA Section");
            oFile.ShortSeparator();

            if (dictSettings.Contains(strACAKey))
            {
                oFile.WriteLine("");
                oFile.WriteLine("[See " + Convert.ToString(dictSettings[strACAKey]) + " for template]");
            }
            else
            {
                dictSettings.Add(strACAKey, Name);

                // This template has no scale header; the anchors are followed by Or Text and then
                // the footer.
                if (oExercise.ACAParTemplate.Header1Text.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Header 1");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACAParTemplate.Header1Text.Text);
                }

                if (oExercise.ACAParTemplate.Header2Text.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Header 2");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACAParTemplate.Header2Text.Text);
                }

                for (int i = 0; i < oExercise.ACAParTemplate.Anchors.Count; i++)
                {
                    if (oExercise.ACAParTemplate.Anchors[i].Text != "")
                    {
                        if (bLabels)
                            oFile.Label1("Anchor Text " + (i + 1));
                        else
                            oFile.WriteLine("");
                        oFile.WriteLine(oExercise.ACAParTemplate.Anchors[i].Text);
                    }
                }
                if (oExercise.ACAParTemplate.OrText.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Or Text");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACAParTemplate.OrText.Text);
                }
                if (oExercise.ACAParTemplate.FooterText.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Footer");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACAParTemplate.FooterText.Text);
                }
            }
        }

        /// <summary>
        /// Prints only the two headers and the footer; calibration anchors are not listed here.
        /// </summary>
        private void PrintStudyAcaCalibration(IPrintToFile oFile, Hashtable dictSettings, bool bLabels)
        {
            CAcaExercise oExercise = ((CACAManager)CGlobalVariables.Singleton.EventManager.GetListener(nameof(CACAManager))).ExerciseByQName(Name);
            string strACAKey = PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ACA_CALIBRATION_TEMPLATE.ToString() + "_" + oExercise.ExerciseId;

            oFile.Label2("Additional Settings");
            oFile.WriteLine("See ACA Section");
            oFile.ShortSeparator();

            if (dictSettings.Contains(strACAKey))
            {
                oFile.WriteLine("");
                oFile.WriteLine("[See " + Convert.ToString(dictSettings[strACAKey]) + " for template]");
            }
            else
            {
                dictSettings.Add(strACAKey, Name);

                if (oExercise.ACACalTemplate.Header1Text.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Header 1");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACACalTemplate.Header1Text.Text);
                }

                if (oExercise.ACACalTemplate.Header2Text.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Header 2");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACACalTemplate.Header2Text.Text);
                }
                if (oExercise.ACACalTemplate.FooterText.Text != "")
                {
                    if (bLabels)
                        oFile.Label1("Footer");
                    else
                        oFile.WriteLine("");
                    oFile.WriteLine(oExercise.ACACalTemplate.FooterText.Text);
                }
            }
        }

        public override EDataCategory.Enum Category
        {
            get
            {
                // Each of the four question kinds maps to the data category of the same name;
                // ACA_UNACCEPTABLE maps to its own category, and any other value falls back to
                // ACA_SYSTEM.
                switch (QuestionType)
                {
                    case EQuestionType.Enum.ACA_CALIBRATION:
                        return EDataCategory.Enum.ACA_CALIBRATION;
                    case EQuestionType.Enum.ACA_IMPORTANCE:
                        return EDataCategory.Enum.ACA_IMPORTANCE;
                    case EQuestionType.Enum.ACA_PAIR:
                        return EDataCategory.Enum.ACA_PAIR;
                    case EQuestionType.Enum.ACA_RATING:
                        return EDataCategory.Enum.ACA_RATING;
                    case EQuestionType.Enum.ACA_UNACCEPTABLE:
                        return EDataCategory.Enum.ACA_UNACCEPTABLE;
                    default:
                        return EDataCategory.Enum.ACA_SYSTEM;
                }
            }
        }

        public override List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
        {
            // Returns null rather than an empty list, so callers must handle null for these
            // questions.
            return null;
        }
    }
}
