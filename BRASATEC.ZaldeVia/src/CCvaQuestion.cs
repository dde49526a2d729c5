/*
 * Defines a rating question that has one numeric upload column tied to a CVA exercise.
 * LoadUploadSymbols finds the exercise by this question's name through the listener registered as
 * "CCVAManager", and range-checks ratings against the exercise scale. Its export delegate defers
 * to GetExportSymbol, which rereads the exercise each time it is called. PrintToFile shares its
 * Hashtable with other questions in the same print run, so each exercise's template is printed
 * only once. The category is fixed as CVA, and there are no value labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;

using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using System.Linq;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{

    [Serializable]
    class CCvaQuestion : CQuestion
    {
        public CCvaQuestion()
            : base()
        {
        }

        /// <summary>
        /// Reads back only Name, QuestionType and QuestionPS, so the keys must match the ones
        /// written when the object was serialized.
        /// </summary>
        public CCvaQuestion(SerializationInfo info, StreamingContext context)
        {
            Name = info.GetString("Name");
            QuestionType = (EQuestionType.Enum)info.GetValue("QuestionType", typeof(EQuestionType.Enum));
            QuestionPS = (CPrintSettings)info.GetValue("QuestionPS", typeof(CPrintSettings));
        }

        public override void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType, string strLoopSuffix = "")
        {
            // Any non-empty loop suffix is rejected.
            if (strLoopSuffix != "") throw new Exception(this.Name + " is not allowed in a loop.");

            // The cast throws InvalidCastException if the listener registered under "CCVAManager"
            // is of another type.
            CCVAManager oCVAManager = (CCVAManager)CGlobalVariables.Singleton.EventManager.GetListener("CCVAManager");
            CCvaExercise oExercise = oCVAManager.ExerciseByQName(Name);
            double i, j;
            // i and j receive the scale minimum and maximum, which bound every uploaded rating.
            oExercise.GetScaleMinMax(out i, out j);
            CUploadSymbol oSymbol = new CUploadSymbol();
            oSymbol.SymbolUse = enumType;
            oSymbol.Name = Name;
            oSymbol.UploadType = "double";
            oSymbol.IsGeneratable = true;
            // A double range verifier lets fractional ratings through as long as they fall within
            // the scale. For example, a 1..10 scale gives Min 1 and Max 10, so 7.5 is checked
            // against those bounds.
            oSymbol.Verifier = new CRangeVerifier<double>() { FieldType = EQuestionType.EnumToString(QuestionType), Min = i, Max = j };
            oSymbol.Owner = this;
            oCallback.SendMessage("Loading upload symbol " + oSymbol.Name);
            // Only the name is captured. The exercise is looked up again inside GetExportSymbol
            // when the export runs.
            oSymbol.ToExportSymbolArgs = new object[] { oSymbol.Name };
            // The delegate captures this question, adds the column name as a data tag to the
            // symbol from GetExportSymbol, and returns a one-element list.
            oSymbol.ToExportSymbol = (
                (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues) =>
                {
                    string name = (string)oValues[0];
                    CExportSymbol oExport = GetExportSymbol(name, oJob, oRecodeMap);
                    oExport.DataTags.Add(name);
                    return new CExportSymbol[] { oExport }.ToList();
                }
            );
            oSymbolTable.Add(oSymbol);
        }

        public override bool IsClipboardable
        {
            get { return false; }
        }

        /// <summary>
        /// Adds only the bare name, with no suffix, to match the single upload symbol built in
        /// LoadUploadSymbols.
        /// </summary>
        public override void AddVariableSymbolNames(CListManager oListMgr, ref List<string> lstNames)
        {
            lstNames.Add(Name);
        }

        /// <summary>
        /// Registers only the number and numeric types, with no task type.
        /// </summary>
        public override void AddVariablesToSymbolTable(CSymbolTableBuilder oTableBuilder)
        {
            oTableBuilder.AddVarDef(Name, EIlType.Enum.NUMBER_TYPE);
            oTableBuilder.AddVarDef(Name, EIlType.Enum.NUMERIC);
        }

        public override CQuestion Clone()
        {
            // Print settings are cloned so the copy can be edited without changing the original.
            return new CCvaQuestion() { Name = Name, QuestionType = QuestionType, QuestionPS = (CPrintSettings)QuestionPS.Clone() };
        }

        public override void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            // Output is skipped unless this question is checked for printing or bForce is true.
            if (!QuestionPS.Checked && !bForce) return;
            oFile.Header3("Question Name: " + Name);
            oFile.Label2("Type");
            oFile.WriteLine(EQuestionType.EnumToString(QuestionType));
            // Header labels depend only on whether the key is present in dictSettings, not on its
            // value.
            bool bHeader = dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS);
            CCvaExercise oCVAExercise = (((CCVAManager)CGlobalVariables.Singleton.EventManager.GetListener("CCVAManager")).ExerciseByQName(Name));
            // Key is 21 plus the exercise id, e.g. "21_3", which keeps it apart from the CBC keys
            // built with 20.
            string CCTemplateKey = 21 + "_" + oCVAExercise.ExerciseId;
            oFile.Label2("Additional Settings");
            oFile.WriteLine("See CVA Section");
            oFile.ShortSeparator();
            // The first question of an exercise prints the template and records its name, and
            // later ones refer back to that question.
            if (dictSettings.Contains(CCTemplateKey))
            {
                oFile.WriteLine("");
                oFile.WriteLine("[See " + Convert.ToString(dictSettings[CCTemplateKey]) + " for template]");
            }
            else
            {
                // The name is stored before the template is printed, so later questions of the
                // same exercise in this run print a pointer back to this one.
                dictSettings.Add(CCTemplateKey, Name);
                if (oCVAExercise.TaskTemplate.Header1.Text != "")
                {
                    // With header labels enabled, the section gets a Label1 heading. Otherwise it
                    // is preceded by a blank line.
                    if (bHeader) oFile.Label1("Header 1"); else oFile.WriteLine("");
                    oFile.WriteLine(oCVAExercise.TaskTemplate.Header1.Text);
                }
                if (oCVAExercise.TaskTemplate.Header2.Text != "")
                {
                    if (bHeader) oFile.Label1("Header 2"); else oFile.WriteLine("");
                    oFile.WriteLine(oCVAExercise.TaskTemplate.Header2.Text);
                }
                if (oCVAExercise.TaskTemplate.Footer.Text != "")
                {
                    if (bHeader) oFile.Label1("Footer"); else oFile.WriteLine("");
                    oFile.WriteLine(oCVAExercise.TaskTemplate.Footer.Text);
                }
            }
        }

        public override EDataCategory.Enum Category
        {
            // Returns CVA whatever the QuestionType is.
            get { return EDataCategory.Enum.CVA; }
        }

        /// <summary>
        /// Rating questions never have value labels.
        /// </summary>
        public override List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
        {
            return null;
        }

        public override CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oJob, CRecodeMap oRecodeMap)
        {
            // The exercise is looked up again on every call, so labels reflect the current
            // template at export time.
            CCvaExercise oExercise = ((CCVAManager)CGlobalVariables.Singleton.EventManager.GetListener("CCVAManager")).ExerciseByQName(this.Name);
            CExportSymbol oExport = new CExportSymbol();
            oExport.Name = strExportName;
            oExport.ExportType = EExportType.Enum.NUMERIC;
            // Exports carry 2 decimal places, with width 3 normally or 12 in fixed-width jobs.
            oExport.NumDecimalPlaces = 2;
            oExport.Width = 3;
            if (oJob.FixedWidths) oExport.Width = 12;
            // Label is "Name - " plus the selected headers. Unlike CBC, the ADDITIONAL flag is
            // ignored here.
            string variableLabel = this.Name + " - ";
            // Each selected header adds its text and a space, even when the text is empty. For
            // example, a question named Q1 with Header1 "Rate" and both flags set, but an empty
            // Header2, gives "Q1 - Rate  " before HTML is stripped.
            if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER1))
            {
                variableLabel = variableLabel + oExercise.TaskTemplate.Header1.Text + " ";
            }
            if (oJob.SPSSVariableLabelSource.HasFlag(EExportVariableLabelSource.Enum.HEADER2))
            {
                variableLabel = variableLabel + oExercise.TaskTemplate.Header2.Text + " ";
            }
            if (oJob.StripHtmlFromLabels)
            {
                variableLabel = GlobalMethods.StripHtml(variableLabel);
            }
            oExport.VariableLabel = variableLabel;
            return oExport;
        }
    }
}
