/*
 * Builds, for one conjoint choice-task question, the upload symbols, variable names, symbol-table
 * entries, printed description and data category that the rest of the study works with. Each
 * method that needs task settings finds the CCbcExercise by this question's Name through the
 * "CCBCManager" listener on the global event manager, so Name must match an exercise question name
 * before any of them run. The exercise's ResponseType picks the variable layout: one choice
 * variable, one variable per answer for constant sum, or a best and a worst variable, plus an
 * optional Name_none variable for the dual-response none option. LoadUploadSymbols,
 * AddVariableSymbolNames and AddVariablesToSymbolTable each build these names on their own, so a
 * change to the layout has to be made in each of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Runtime.Serialization;
using System.Windows.Forms;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Serializable question whose own state is only Name, QuestionType and QuestionPS; concepts,
    /// labels, none options and response type are all read from the matching exercise.
    /// </summary>
    [Serializable]
    public class CCBCQuestion : CQuestion
    {
        public CCBCQuestion()
            : base()
        {
        }

        /// <summary>
        /// Deserialization constructor that restores the same three values Clone copies, reading
        /// them under the keys "Name", "QuestionType" and "QuestionPS". It does not chain to a
        /// serialization constructor on the base, so any other base state is left as the
        /// parameterless base constructor sets it.
        /// </summary>
        public CCBCQuestion(SerializationInfo info, StreamingContext context)
        {
            Name = info.GetString("Name");
            QuestionType = (EQuestionType.Enum)info.GetValue("QuestionType", typeof(EQuestionType.Enum));
            QuestionPS = (CPrintSettings)info.GetValue("QuestionPS", typeof(CPrintSettings));
        }

        /// <summary>
        /// Adds this question's upload symbols to oSymbolTable, each with a verifier for incoming
        /// values and delegates that later build export columns. enumType is stamped on every
        /// symbol added, and oCallback gets one "Loading upload symbol" message per symbol, sent
        /// before the symbol is added.
        /// </summary>
        public override void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "")
        {
            // Any non-empty loop suffix is rejected, because every symbol name below is built from
            // Name alone and would repeat for each loop pass.
            if (strLoopSuffix != "") throw new Exception(this.Name + " is not allowed in a loop.");

            CUploadSymbol oSymbol;
            CCbcExercise oExercise = (((CCBCManager)CGlobalVariables.Singleton.EventManager.GetListener("CCBCManager")).ExerciseByQName(Name));
            // Count of allowed answers: one per concept, plus one when the traditional none
            // alternative is shown; for example 3 concepts with NoneOptTrad gives 4, so answers
            // run from 1 to 4.
            int iNumResponses = oExercise.ConceptsPerTask;
            if (oExercise.NoneOptTrad) ++iNumResponses;
            string strDualYes;
            string strDualNo;
            // The Perltools instance lives only in this using block and is disposed once both
            // none-option texts have been stripped.
            using (Perltools oTools = new Perltools())
            {
                strDualYes = oTools.StripHtml(oExercise.NoneOptDualYesText);
                // If stripping leaves nothing, for example text made only of markup, the raw text
                // is kept so the verifier's category labels are not empty whenever the raw text
                // had content.
                if (strDualYes.Length == 0) strDualYes = oExercise.NoneOptDualYesText;
                strDualNo = oTools.StripHtml(oExercise.NoneOptDualNoText);
                if (strDualNo.Length == 0) strDualNo = oExercise.NoneOptDualNoText;
            }
            // One verifier shared by the Name_none symbols of both the discrete-choice and
            // best-worst branches: the yes text maps to code 1 and the no text to code 2, the same
            // codes the value labels below use.
            CCategoryVerifier oDualVerifier = new CCategoryVerifier(EQuestionType.EnumToString(QuestionType) + " Dual Response None", new KeyValuePair<string, int>(strDualYes, 1), new KeyValuePair<string, int>(strDualNo, 2));

            // Only these three response types add symbols; any other ResponseType leaves
            // oSymbolTable unchanged, as there is no default case.
            switch (oExercise.ResponseType)
            {
                case ECbcResponseType.Enum.DISCRETE_CHOICE:
                    {
                        // Discrete choice: one integer symbol named exactly Name, accepted only in
                        // 1..iNumResponses.
                        oSymbol = new CUploadSymbol();
                        oSymbol.SymbolUse = enumType;
                        oSymbol.Name = Name;
                        oSymbol.UploadType = "int";
                        oSymbol.IsGeneratable = true;
                        oSymbol.Verifier = new CRangeVerifier<long>() { FieldType = EQuestionType.EnumToString(QuestionType), Min = 1, Max = iNumResponses };
                        oSymbol.Owner = this;
                        oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
                        // Name and exercise reach the delegate as oValues[0] and oValues[1]; the
                        // delegate still captures this question, so the data tag and variable
                        // label use this.Name and GetVariableLabel.
                        oSymbol.ToExportSymbolArgs = new object[] { Name, oExercise };
                        oSymbol.ToExportSymbol = (
                            (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
                            {
                                CCbcExercise oLocalExercise = (CCbcExercise)oValues[1];
                                CExportSymbol oLocalExport = new CExportSymbol();
                                oLocalExport.Name = (string)oValues[0];
                                oLocalExport.ExportType = EExportType.Enum.NUMERIC;
                                if (oJob.FixedWidths)
                                {
                                    // Fixed width is the digit count of ConceptsPerTask: 4
                                    // concepts give width 1, 12 concepts give width 2.
                                    oLocalExport.Width = oLocalExercise.ConceptsPerTask.ToString().Length;
                                }
                                oLocalExport.VariableLabel = GetVariableLabel(oJob, oLocalExercise);
                                oLocalExport.DataTags.Add(Name);
                                return new CExportSymbol[] { oLocalExport }.ToList();
                            }
                        );
                        oSymbolTable.Add(oSymbol);
                        // Dual-response none adds a second symbol, Name_none, owned by the
                        // exercise rather than this question and coded 1 or 2 through
                        // oDualVerifier.
                        if (oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
                        {
                            oSymbol = new CUploadSymbol();
                            oSymbol.SymbolUse = enumType;
                            oSymbol.Name = Name + "_none";
                            oSymbol.UploadType = "int";
                            oSymbol.IsGeneratable = true;
                            oSymbol.Verifier = oDualVerifier;
                            oSymbol.Owner = oExercise;
                            oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
                            oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, oExercise };
                            oSymbol.ToExportSymbol = (
                                (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
                                {
                                    CExportSymbol oLocalExport = new CExportSymbol();
                                    oLocalExport.Name = (string)oValues[0];
                                    oLocalExport.ExportType = EExportType.Enum.NUMERIC;
                                    // The label joins the question name with the exercise's
                                    // dual-response prompt directly, without GetVariableLabel, so
                                    // the job's label-source flags and HTML stripping do not touch
                                    // it.
                                    oLocalExport.VariableLabel = this.Name + "_none - " + ((CCbcExercise)oValues[1]).NoneOptDualText.Text;
                                    oLocalExport.DataTags.Add((string)oValues[0]);
                                    return new CExportSymbol[] { oLocalExport }.ToList();
                                }
                            );
                            // Value labels use the same codes as oDualVerifier, 1 for yes and 2
                            // for no, with HTML trimmed according to the job's
                            // StripHtmlFromLabels; GetValueLabels returns the untrimmed texts
                            // instead.
                            oSymbol.ValueLabels = (
                                (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
                                {
                                    CCbcExercise oLocalExercise = (CCbcExercise)oValues[1];
                                    return new List<CExportSymbol.SValueLabel>(){
                                        new CExportSymbol.SValueLabel() { Value = 1, Label = GlobalMethods.TrimHtml(oLocalExercise.NoneOptDualYesText, oJob.StripHtmlFromLabels) },
                                        new CExportSymbol.SValueLabel() { Value = 2, Label = GlobalMethods.TrimHtml(oLocalExercise.NoneOptDualNoText, oJob.StripHtmlFromLabels) }
                                    };
                                }
                            );
                            oSymbolTable.Add(oSymbol);
                        }
                        break;
                    }
                // Constant sum: one symbol per answer, and every one of them gets this single
                // verifier object, configured from the exercise's total, allowed under/over error
                // and decimal setting.
                case ECbcResponseType.Enum.CONSTANT_SUM:
                    CCbcConstSumVerifier oVerifier = new CCbcConstSumVerifier()
                    {
                        Decimal = oExercise.ConstSumAllowDecimals,
                        FieldType = EQuestionType.EnumToString(QuestionType),
                        Total = oExercise.ConstSumTotal,
                        Under = oExercise.ConstSumErrorUnder,
                        Over = oExercise.ConstSumErrorOver
                    };
                    // When each item needs a response, that rule is added to the verifier's
                    // FieldType text on a new line; only that text changes here.
                    if (oExercise.ConstSumRequireSubResponse) oVerifier.FieldType += "\r\nEach Item Required";
                    // The loop counter starts at 0 but names start at 1: with 4 answers the
                    // symbols are Name_1 to Name_4, the same names AddVariablesToSymbolTable
                    // registers with its 1..n loop.
                    for (int i = 0; i < iNumResponses; ++i)
                    {
                        oSymbol = new CUploadSymbol();
                        oSymbol.SymbolUse = enumType;
                        oSymbol.Name = Name + "_" + (i + 1);
                        // Decimal answers upload as double and whole-number answers as int,
                        // following ConstSumAllowDecimals.
                        oSymbol.UploadType = oExercise.ConstSumAllowDecimals ? "double" : "int";
                        oSymbol.Verifier = oVerifier;
                        oSymbol.IsGeneratable = true;
                        oSymbol.Owner = this;
                        oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
                        oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, oExercise };
                        oSymbol.ToExportSymbol = (
                            (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
                            {
                                string name = (string)oValues[0];
                                CCbcExercise oLocalExercise = (CCbcExercise)oValues[1];
                                CExportSymbol oLocalExport = new CExportSymbol();
                                oLocalExport.Name = name;
                                oLocalExport.ExportType = EExportType.Enum.NUMERIC;
                                // Width rules: decimal answers get 15 decimal places; with fixed
                                // widths decimals take 25 characters and integers 9; without fixed
                                // widths only decimals get an explicit width of 16, and integers
                                // keep whatever CExportSymbol sets by default.
                                if (oLocalExercise.ConstSumAllowDecimals) oLocalExport.NumDecimalPlaces = 15;
                                if (oJob.FixedWidths)
                                {
                                    if (oLocalExercise.ConstSumAllowDecimals) oLocalExport.Width = 25;
                                    else oLocalExport.Width = 9;
                                }
                                else if (oLocalExercise.ConstSumAllowDecimals) oLocalExport.Width = 16;
                                oLocalExport.VariableLabel = GetVariableLabel(oJob, oLocalExercise);
                                oLocalExport.DataTags.Add(name);
                                return new CExportSymbol[] { oLocalExport }.ToList();
                            }
                        );
                        oSymbolTable.Add(oSymbol);
                    }
                    break;

                // Best-worst: two integer symbols, Name_b for the best pick and Name_w for the
                // worst, each given the same 1..iNumResponses bounds; the "Best != Worst" rule is
                // carried as text in each verifier's FieldType.
                case ECbcResponseType.Enum.BEST_WORST:
                    oSymbol = new CUploadSymbol();
                    oSymbol.SymbolUse = enumType;
                    oSymbol.Name = Name + "_b";
                    oSymbol.UploadType = "int";
                    oSymbol.IsGeneratable = true;
                    oSymbol.Verifier = new CRangeVerifier<long>() { FieldType = EQuestionType.EnumToString(QuestionType) + "\r\nBest != Worst", Min = 1, Max = iNumResponses };
                    oSymbol.Owner = this;
                    oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
                    oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, oExercise };
                    oSymbol.ToExportSymbol = (
                        (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
                        {
                            CCbcExercise oLocalExercise = (CCbcExercise)oValues[1];
                            CExportSymbol oLocalExport = new CExportSymbol();
                            oLocalExport.Name = (string)oValues[0];
                            oLocalExport.ExportType = EExportType.Enum.NUMERIC;
                            if (oJob.FixedWidths)
                            {
                                oLocalExport.Width = oLocalExercise.ConceptsPerTask.ToString().Length;
                            }
                            oLocalExport.VariableLabel = GetVariableLabel(oJob, oLocalExercise);
                            oLocalExport.DataTags.Add((string)oValues[0]);
                            return new CExportSymbol[] { oLocalExport }.ToList();
                        }
                    );
                    oSymbolTable.Add(oSymbol);

                    // Built the same way as Name_b apart from the "_w" suffix, so a change to one
                    // of the two usually belongs in both.
                    oSymbol = new CUploadSymbol();
                    oSymbol.SymbolUse = enumType;
                    oSymbol.Name = Name + "_w";
                    oSymbol.UploadType = "int";
                    oSymbol.IsGeneratable = true;
                    oSymbol.Verifier = new CRangeVerifier<long>() { FieldType = EQuestionType.EnumToString(QuestionType) + "\r\nBest != Worst", Min = 1, Max = iNumResponses };
                    oSymbol.Owner = this;
                    oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
                    oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, oExercise };
                    oSymbol.ToExportSymbol = (
                        (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
                        {
                            CCbcExercise oLocalExercise = (CCbcExercise)oValues[1];
                            CExportSymbol oLocalExport = new CExportSymbol();
                            oLocalExport.Name = (string)oValues[0];
                            oLocalExport.ExportType = EExportType.Enum.NUMERIC;
                            if (oJob.FixedWidths)
                            {
                                oLocalExport.Width = oLocalExercise.ConceptsPerTask.ToString().Length;
                            }
                            oLocalExport.VariableLabel = GetVariableLabel(oJob, oLocalExercise);
                            oLocalExport.DataTags.Add((string)oValues[0]);
                            return new CExportSymbol[] { oLocalExport }.ToList();
                        }
                    );
                    oSymbolTable.Add(oSymbol);

                    // Same dual-response block as in the discrete-choice branch; the constant-sum
                    // branch adds no Name_none symbol.
                    if (oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
                    {
                        oSymbol = new CUploadSymbol();
                        oSymbol.SymbolUse = enumType;
                        oSymbol.Name = Name + "_none";
                        oSymbol.UploadType = "int";
                        oSymbol.IsGeneratable = true;
                        oSymbol.Verifier = oDualVerifier;
                        oSymbol.Owner = oExercise;
                        oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
                        oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name, oExercise };
                        oSymbol.ToExportSymbol = (
                            (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
                            {
                                CExportSymbol oLocalExport = new CExportSymbol();
                                oLocalExport.Name = (string)oValues[0];
                                oLocalExport.ExportType = EExportType.Enum.NUMERIC;
                                oLocalExport.VariableLabel = this.Name + "_none - " + ((CCbcExercise)oValues[1]).NoneOptDualText.Text;
                                oLocalExport.DataTags.Add((string)oValues[0]);
                                return new CExportSymbol[] { oLocalExport }.ToList();
                            }
                        );
                        oSymbol.ValueLabels = (
                            (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
                            {
                                CCbcExercise oLocalExercise = (CCbcExercise)oValues[1];
                                return new List<CExportSymbol.SValueLabel>(){
                                    new CExportSymbol.SValueLabel() { Value = 1, Label = GlobalMethods.TrimHtml(oLocalExercise.NoneOptDualYesText, oJob.StripHtmlFromLabels) },
                                    new CExportSymbol.SValueLabel() { Value = 2, Label = GlobalMethods.TrimHtml(oLocalExercise.NoneOptDualNoText, oJob.StripHtmlFromLabels) }
                                };
                            }
                        );
                        oSymbolTable.Add(oSymbol);
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds the export variable label: it starts as "Name - " and appends template parts for
        /// each flag set in SPSSVariableLabelSource, always in the order header 1, header 2, best
        /// and worst labels. Each part ends with a space, so the result keeps a trailing space:
        /// Name "Q5" with only HEADER1 set and header "Which would you pick?" gives "Q5 - Which
        /// would you pick? ". HTML is stripped only after all parts are joined, when the job asks
        /// for it.
        /// </summary>
        private string GetVariableLabel(ICreateExportSymbols oJob, CCbcExercise oCbcExercise)
        {
             string variableLabel = this.Name + " - ";
             if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER1))
             {
                 variableLabel = variableLabel + oCbcExercise.CBCTaskTemplate.Header1.Text + " ";
             }
             if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER2))
             {
                 variableLabel = variableLabel + oCbcExercise.CBCTaskTemplate.Header2.Text + " ";
             }
             if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.ADDITIONAL))
             {
                 // The ADDITIONAL flag adds both the best and the worst label text from the
                 // template, whatever the response type.
                 variableLabel = variableLabel + oCbcExercise.CBCTaskTemplate.BestLabel.Text + " " + oCbcExercise.CBCTaskTemplate.WorstLabel.Text + " ";
             }
             if (oJob.StripHtmlFromLabels)
             {
                 variableLabel = GlobalMethods.StripHtml(variableLabel);
             }
             return variableLabel;
        }

        /// <summary>
        /// Always false for this question type.
        /// </summary>
        public override bool IsClipboardable
        {
            get { return false; }
        }

        /// <summary>
        /// Appends the variable names for this question to lstNames: Name_b and Name_w for
        /// best-worst, otherwise Name alone (also for constant sum, whose upload symbols are
        /// Name_1..Name_n), then Name_none whenever the dual-response none option is set, whatever
        /// the response type.
        /// </summary>
        public override void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
        {
            CCbcExercise oExercise = (((CCBCManager)CGlobalVariables.Singleton.EventManager.GetListener("CCBCManager")).ExerciseByQName(Name));
            if (oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST) {
                lstNames.Add(Name + "_b");
                lstNames.Add(Name + "_w");
            }
            else lstNames.Add(Name);
            if (oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE) lstNames.Add(Name + "_none");
        }

        /// <summary>
        /// Registers variable definitions per response type. Answer variables get NUMBER_TYPE,
        /// NUMERIC and CBC_TASK entries; for constant sum and best-worst the bare Name gets only
        /// CBC_TASK; Name_none gets NUMBER_TYPE and NUMERIC but no CBC_TASK. Other response types
        /// register nothing.
        /// </summary>
        public override void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
        {
            CCbcExercise oExercise = (((CCBCManager)CGlobalVariables.Singleton.EventManager.GetListener("CCBCManager")).ExerciseByQName(Name));
            switch (oExercise.ResponseType)
            {
                case ECbcResponseType.Enum.DISCRETE_CHOICE:
                    oTableBuilder.AddVarDef(Name, EIlType.Enum.NUMBER_TYPE);
                    oTableBuilder.AddVarDef(Name, EIlType.Enum.NUMERIC);
                    oTableBuilder.AddVarDef(Name, EIlType.Enum.CBC_TASK);
                    if (oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
                    {
                        oTableBuilder.AddVarDef(Name+"_none", EIlType.Enum.NUMBER_TYPE);
                        oTableBuilder.AddVarDef(Name+"_none", EIlType.Enum.NUMERIC);
                    }
                    break;
                case ECbcResponseType.Enum.CONSTANT_SUM:
                    oTableBuilder.AddVarDef(Name, EIlType.Enum.CBC_TASK);
                    // Same answer count as LoadUploadSymbols, so the registered Name_1..Name_n
                    // match the upload symbols one for one.
                    int iNumResponses = oExercise.ConceptsPerTask;
                    if (oExercise.NoneOptTrad) ++iNumResponses;
                    for (int i = 1; i <= iNumResponses; ++i)
                    {
                        oTableBuilder.AddVarDef(Name+"_"+i, EIlType.Enum.NUMBER_TYPE);
                        oTableBuilder.AddVarDef(Name+"_"+i, EIlType.Enum.NUMERIC);
                        oTableBuilder.AddVarDef(Name+"_"+i, EIlType.Enum.CBC_TASK);
                    }
                    break;
                case ECbcResponseType.Enum.BEST_WORST:
                    oTableBuilder.AddVarDef(Name, EIlType.Enum.CBC_TASK);
                    foreach (string strColLetter in new string[] {"_b", "_w"})
                    {
                        oTableBuilder.AddVarDef(Name+strColLetter, EIlType.Enum.NUMBER_TYPE);
                        oTableBuilder.AddVarDef(Name+strColLetter, EIlType.Enum.NUMERIC);
                        oTableBuilder.AddVarDef(Name+strColLetter, EIlType.Enum.CBC_TASK);
                    }
                    if (oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
                    {
                        oTableBuilder.AddVarDef(Name+"_none", EIlType.Enum.NUMBER_TYPE);
                        oTableBuilder.AddVarDef(Name+"_none", EIlType.Enum.NUMERIC);
                    }
                    break;
            }
        }

        /// <summary>
        /// The copy gets Name and QuestionType directly and its print settings from
        /// QuestionPS.Clone().
        /// </summary>
        public override CQuestion Clone()
        {
            return new CCBCQuestion() { Name = Name, QuestionType = QuestionType, QuestionPS = (CPrintSettings)QuestionPS.Clone() };
        }

        /// <summary>
        /// Writes this question's description, returning at once unless its print settings are
        /// checked or bForce is set. dictSettings supplies the header-label option and also carries
        /// state between calls, so the task template is written at most once per exercise key.
        /// </summary>
        public override void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            if (!QuestionPS.Checked && !bForce) return;

            oFile.Header3("Question Name: " + Name);
            oFile.Label2("Type");
            oFile.WriteLine(EQuestionType.EnumToString(QuestionType));
            bool bHeader = dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS);
            CCbcExercise oCBCExercise = (((CCBCManager)CGlobalVariables.Singleton.EventManager.GetListener("CCBCManager")).ExerciseByQName(Name));
            // The key joins the fixed number 20 with the exercise id, so every question of one
            // exercise shares it. The first question printed for an exercise stores its Name under
            // the key and writes the template; later ones only write "[See <that name> for
            // template]", so print order decides which question carries the template.
            string CBCTemplateKey = 20 + "_" + oCBCExercise.ExerciseId;
            oFile.Label2("Additional Settings");
            oFile.WriteLine("See CBC Section");
            if (oCBCExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
            {
                oFile.Label2("Best Label");
                oFile.WriteLine(oCBCExercise.CBCTaskTemplate.BestLabel.Text);
                oFile.Label2("Worst Label");
                oFile.WriteLine(oCBCExercise.CBCTaskTemplate.WorstLabel.Text);
            }
            oFile.ShortSeparator();
            if (dictSettings.Contains(CBCTemplateKey))
            {
                oFile.WriteLine("");
                oFile.WriteLine("[See " + Convert.ToString(dictSettings[CBCTemplateKey]) + " for template]");
            }
            else
            {
                dictSettings.Add(CBCTemplateKey, Name);
                // Empty header and footer texts are skipped; bHeader decides whether each part
                // gets a labelled heading or just a blank line before it.
                if (oCBCExercise.CBCTaskTemplate.Header1.Text != "")
                {
                    if (bHeader) oFile.Label1("Header 1"); else oFile.WriteLine("");
                    oFile.WriteLine(oCBCExercise.CBCTaskTemplate.Header1.Text);
                }
                if (oCBCExercise.CBCTaskTemplate.Header2.Text != "")
                {
                    if (bHeader) oFile.Label1("Header 2"); else oFile.WriteLine("");
                    oFile.WriteLine(oCBCExercise.CBCTaskTemplate.Header2.Text);
                }
                if (oCBCExercise.CBCTaskTemplate.Footer.Text != "")
                {
                    if (bHeader) oFile.Label1("Footer"); else oFile.WriteLine("");
                    oFile.WriteLine(oCBCExercise.CBCTaskTemplate.Footer.Text);
                }
            }

            // Fixed tasks also print their design. The task number is the text of Name after the
            // exercise's fixed-task prefix and is 1-based: with a 6-character prefix and Name
            // ending in "3" after it, design entry 2 is printed. int.Parse throws if that
            // remainder is not a whole number.
            if (this.QuestionType == EQuestionType.Enum.CBC_FIXED_TASK)
            {
                int iTaskNum = int.Parse(Name.Substring(oCBCExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_FIXED_TASK).Length));
                CConjointTask oTask = oCBCExercise.FixedTaskDesignManager[iTaskNum - 1];
                CAttributeManager oAttMgr = oCBCExercise.AttManager;
                for (int i = 0, iEnd = oTask.Count; i < iEnd; ++i)
                {
                    CConjointConcept oConcept = oTask[i];
                    oFile.Label1("Fixed Concept " + (i+1));
                    // att walks the concept's attribute slots, and the same index picks the
                    // attribute in AttManager; each line gives the attribute label, then
                    // "Undefined" for an unset slot, "N/A" for a hidden one, or else the label of
                    // the chosen level.
                    for (int j = oConcept.Count, att = 0; att < j; ++att)
                    {
                        oFile.WriteLine(oAttMgr[att].Label);
                        if (oConcept.IsUninitializedAttribute(att)) oFile.TabbedErrorText("Undefined");
                        else oFile.TabbedText(oConcept.IsHiddenAttribute(att) ? "N/A" : oAttMgr[att].GetLevel(oConcept[att]).Label);
                        oFile.WriteLine("");
                    }
                }
            }
        }

        /// <summary>
        /// Fixed and random task types map to their own categories; any other question type is
        /// reported as CBC_SYSTEM.
        /// </summary>
        public override EDataCategory.Enum Category
        {
            get {
                switch (QuestionType)
                {
                    case EQuestionType.Enum.CBC_FIXED_TASK: return EDataCategory.Enum.CBC_FIXED_TASK;
                    case EQuestionType.Enum.CBC_RANDOM_TASK: return EDataCategory.Enum.CBC_RANDOM_TASK;
                    default: return EDataCategory.Enum.CBC_SYSTEM;
                }
            }
        }

        /// <summary>
        /// Only Name_none has value labels, code 1 for the yes text and 2 for the no text, taken
        /// unstripped from the exercise; any other export name returns null, not an empty list.
        /// </summary>
        public override List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
        {
            List<CExportSymbol.SValueLabel> oValueLabels = null;
            if (strExportName.Equals(this.Name + "_none"))
            {
                oValueLabels = new List<CExportSymbol.SValueLabel>();
                CCbcExercise oExercise = (((CCBCManager)CGlobalVariables.Singleton.EventManager.GetListener("CCBCManager")).ExerciseByQName(Name));
                oValueLabels.Add(new CExportSymbol.SValueLabel() { Value = 1, Label = oExercise.NoneOptDualYesText });
                oValueLabels.Add(new CExportSymbol.SValueLabel() { Value = 2, Label = oExercise.NoneOptDualNoText });
            }
            return oValueLabels;
        }

        /// <summary>
        /// Always throws; this question's export columns come from the ToExportSymbol delegates
        /// attached in LoadUploadSymbols.
        /// </summary>
        public override CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap)
        {
            throw new NotSupportedException();
        }
    }
}
