/*
 * Estimates CVA utilities by monotone regression, starting from the analysis dialog.
 * ComputeClicked has CCvaBuild write the input file and shows its report for the user to confirm.
 * It then hands the build file and the output paths to CCvaMonoRegEngine, which fills the results
 * grid. When estimation succeeds, the grid is saved as .xlsx, .xls and a utilities CSV, and a
 * simulator layout file is written from the table GetAttributeTable builds. Choosing Quit on the
 * confirmation returns before the engine is created.
 */
using BRASATEC.Data.Conjoint;

namespace BRASATEC.ZaldeVia
{
    using System.IO;
    using System.Windows.Forms;

    using BRASATEC.Analysis;

    public class CCvaMonoReg : CAnalyzer
    {
        public override void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
        {
            // This base name starts every output file name; an exercise named "Cars" gives
            // Cars_monoreg.utl, Cars_monoreg_report.xlsx, Cars_monoreg_utilities.csv and so on.
            var strOutputSpecifiedName = oExercise.Name + "_monoreg";

            // Create the output folder
            var strOutputDir = CreatePathFolders(
                oExercise.Name,
                "_monoreg",
                oAnalysisDlg,
                strOutputSpecifiedName + ".att",
                strOutputSpecifiedName + ".utl",
                strOutputSpecifiedName + "_report.xlsx",
                strOutputSpecifiedName + "_report.xls");

            // Where to put the utility and attribute files
            var strUtlFile = Path.Combine(strOutputDir, strOutputSpecifiedName + ".utl");
            var strAttFile = Path.Combine(strOutputDir, strOutputSpecifiedName + ".att");

            // The build object is used twice: its BuildReport fills the confirmation text, and its
            // BuildFile is what Estimate later reads.
            var oBuild = new CCvaBuild();

            // Write the file
            oBuild.Build(EAnalysisSettings.Enum.CVA_MONOREG, (CCvaExercise)oExercise, oExerciseAna, this, oAnalysisDlg);

            // Ask the user if they want to perform the analysis
            var oReportForm = new Report2Form
            {
                HelpContextId = "HIDD_DLG_CVA_MONO_SETTINGS",
                Text = "Ready to Estimate Utilities",
                OkCaption = "Estimate Utilities",
                CancelCaption = "Quit",
                ReadOnly = true,
                Report = oBuild.BuildReport + System.Environment.NewLine
                       + "The data will be written to the following file: " + strUtlFile
            };
            // The using block disposes the confirmation form after it closes, whichever button was
            // pressed.
            using (oReportForm)
            {
                oReportForm.ShowDialog(oAnalysisDlg);
                if (oReportForm.DialogResult == DialogResult.Cancel)
                {
                    return;
                }
            }

            // Call the engine for estimation
            var oCCVAMonoRegEngine = new CCvaMonoRegEngine();

            var dlgResults = new dlgAnalysisResults();
            var excel = new CFarPointSpread { Spread = dlgResults.fpGrid };

            // The engine writes its results into the grid through this wrapper, so the grid that
            // is saved below holds the estimation output.
            oCCVAMonoRegEngine.FarPointSpread = excel;
            oCCVAMonoRegEngine.Exercise = oExercise;
            oCCVAMonoRegEngine.ExerciseAna = oExerciseAna;
            oCCVAMonoRegEngine.UtlFile = strUtlFile;
            oCCVAMonoRegEngine.AttFile = strAttFile;

            dlgResults.Text = "CVA Monotone Regression Report";
            dlgResults.OutputFolder = strOutputDir;
            dlgResults.HelpContextId = "HID_CVA_TUTORIAL";

            // Estimate takes the dialog's window handle as an int. Only a true result leads to
            // saving files and showing the results dialog; on false the method simply ends.
            if (oCCVAMonoRegEngine.Estimate(oBuild.BuildFile, oAnalysisDlg.Handle.ToInt32()))
            {
                // Deprotect for writing
                for (int lShNum = 0; lShNum < excel.SheetCount; lShNum++)
                {
                    dlgResults.fpGrid.Sheets[lShNum].Protect = false;
                }

                // Write results
                var strFile = Path.Combine(strOutputDir, strOutputSpecifiedName + "_report.xlsx");
                dlgResults.fpGrid.SaveExcel(strFile, FarPoint.Excel.ExcelSaveFlags.DocumentCaching
                        | FarPoint.Excel.ExcelSaveFlags.UseOOXMLFormat
                        | FarPoint.Excel.ExcelSaveFlags.SaveAsViewed);

                strFile = Path.Combine(strOutputDir, strOutputSpecifiedName + "_report.xls");
                dlgResults.fpGrid.SaveExcel(strFile, FarPoint.Excel.ExcelSaveFlags.NoFlagsSet
                        | FarPoint.Excel.ExcelSaveFlags.DocumentCaching
                        | FarPoint.Excel.ExcelSaveFlags.SaveAsViewed);

                // Only the sheet at index 1, the grid's second sheet, is exported as the utilities
                // CSV.
                dlgResults.fpGrid.Sheets[1].WriteToCsv(Path.Combine(strOutputDir, strOutputSpecifiedName + "_utilities.csv"), null);

                var overallAttributeTable = GetAttributeTable((CCvaExercise)oExercise);
                // GetFileNameWithoutExtension drops a trailing dotted part of the exercise name,
                // so "Cars.v2" is passed as "Cars".
                OnlineSimulatorLayoutFile.Create(
                    Path.Combine(strOutputDir, strOutputSpecifiedName + "_utility_layout.labels"),
                    "CVA MonoReg",
                    Path.GetFileNameWithoutExtension(oExercise.Name),
                    "RespID",
                    "Tau",
                    null,
                    overallAttributeTable,
                    false);

                // The results dialog is modal and is disposed here, after the user closes it.
                dlgResults.ShowDialog(oAnalysisDlg);
                dlgResults.Dispose();
            }
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Maps each attribute in the exercise's AttManager to a manually coded Attribute.
        /// BEST_TO_WORST becomes Best2Worst, WORST_TO_BEST becomes Worst2Best, and any other
        /// a-priori ranking becomes None.
        /// </summary>
        private IAttributeInfo GetAttributeTable(CCvaExercise oEx)
        {
            var at = new AttributeTable() 
                         {
                             AvailableCodingMethods = new[] { AttributeCodingMethod.ManuallyCoded }
                         };

            for (var i = 0; i < oEx.AttManager.Count; i++)
            {
                var att = oEx.AttManager[i];

                var newAttribute = new Attribute
                {
                    CodingMethod = AttributeCodingMethod.ManuallyCoded,
                    Label = att.Label,
                    RankOrder = att.APrioriRanking == EAprioriRanking.Enum.BEST_TO_WORST
                                    ? AttributeRankOrder.Best2Worst
                                    : att.APrioriRanking == EAprioriRanking.Enum.WORST_TO_BEST
                                        ? AttributeRankOrder.Worst2Best
                                        : AttributeRankOrder.None
                };

                // Level values are numbered from 1, not from 0; an attribute with three levels
                // gets values 1, 2 and 3, each with the label of the level at j.
                var levels = new AttributeLevel[att.LevelCount];
                for (var j = 0; j < att.LevelCount; j++)
                {
                    levels[j] = new AttributeLevel { Value = j + 1, Label = att.GetLevel(j).Label };
                }

                newAttribute.Levels = levels;

                at.AddAttribute(newAttribute);
            }

            return at;
        }
    }
}
