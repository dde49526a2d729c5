/*
 * Runs an ordinary least squares estimate of ACA utilities for one exercise when compute is
 * clicked in the analysis dialog. When the exercise does not use default importances, it first
 * warns and asks whether to continue. It then prepares an output folder, builds the input with
 * CAcaBuild and shows the build report for confirmation. If confirmed, a CAcaOlsEngine is given
 * the build data, the output paths and a results grid. On success the grid is saved as Excel and
 * CSV files, along with a simulator label file built from the exercise's attributes, before the
 * results dialog is shown.
 */
using System.IO;
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using BRASATEC.Data.Conjoint;
using BRASATEC.Analysis;

namespace BRASATEC.ZaldeVia
{
    public class CAcaOls : CAnalyzer
    {
        public override void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
        {

            var acaEx = (CAcaExercise)oExercise;
            // The warning only appears when the exercise does not use default importances;
            // answering No ends the run before anything is built or written.
            if (!acaEx.UseDefaultImportances)
            {
                if (MessageBox.Show("Warning: This function relies on importance data provided by each individual respondent in the default ACA Importance questions.  If you have not provided alternate importance scores for each respondent using \"Set Prior Importances Based on other Questions\", the Calculate ACA Utilities using Ordinary Least Squares function is not appropriate.  You must use ACA/HB to estimate utilities.  ACA/HB is not included in the standard ACA license and requires an additional licensing fee.  If you do not have a license for ACA/HB, please contact Valletec Software for further assistance.\n\nAre you sure you want to continue?",
                    "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    return ;
            }

            // All outputs share the run name, so an exercise named Cars gives Cars_ols.aca,
            // Cars_ols.utl and Cars_ols_report.xlsx in the folder returned here.
            string strRunName = oExercise.Name + "_ols";
            string strOutputFolder = CreatePathFolders(oExercise.Name, "_ols", oAnalysisDlg, strRunName + ".aca",
                                                       strRunName + ".utl",
                                                       strRunName + "_report.xlsx",
                                                       strRunName + "_report.xls");

            string strAcFile = Path.Combine(strOutputFolder, strRunName + ".aca");
            string strAcuFile = Path.Combine(strOutputFolder, strRunName + ".utl");


            CAcaBuild build = new CAcaBuild();
            // The build supplies the report text, the calibration answers and designs, and the
            // build file the engine later estimates from.
            build.Build(EAnalysisSettings.Enum.ACA_OLS, (CAcaExercise)oExercise, oExerciseAna, oAnalysisDlg, this);

            using (var dlg = new Report2Form()
            {
                HelpContextId = "HID_WEB_CALCULATE_ACA",
                Text = "Ready to Estimate Utilities",
                OkCaption = "Estimate Utilities",
                CancelCaption = "Quit",
                ReadOnly = true,
                Report = build.BuildReport + "\r\nThe data will be written to the following file: " + strAcuFile
            })
            {
                dlg.ShowDialog(oAnalysisDlg);
                // Choosing Quit ends the run after the build; estimation is not started.
                if (dlg.DialogResult == DialogResult.Cancel)
                    return;
            }

            //
            // perform calculations
            //

            CAcaOlsEngine olsEngine = new CAcaOlsEngine();
            dlgAnalysisResults dlgResults = new dlgAnalysisResults();
            // The engine writes its results into the results dialog's grid through this wrapper,
            // whose sheet count limits the unprotect loop below.
            var fpGrid = new CFarPointSpread {Spread = dlgResults.fpGrid};
            olsEngine.FarPointSpread = fpGrid;
            olsEngine.CalibAnswers = build.CalibAnswers;
            olsEngine.CalibDesigns = build.CalibDesigns;
            olsEngine.Exercise = oExercise;
            olsEngine.ExerciseAna = oExerciseAna;
            olsEngine.AcaFile = strAcFile;
            olsEngine.UtlFile = strAcuFile;

            dlgResults.Text = "ACA Ordinary Least Squares Report";
            dlgResults.OutputFolder = strOutputFolder;
            dlgResults.HelpContextId = "HID_WEB_CALCULATE_ACA";
            // On failure nothing is saved and no results dialog is shown.
            bool bSuccess = olsEngine.Estimate(build.BuildFile);

            if (bSuccess)
            {
                for (int i = 0; i < fpGrid.SheetCount; i++)
                {
                    dlgResults.fpGrid.Sheets[i].Protect = false;
                }
                dlgResults.fpGrid.SaveExcel(Path.Combine(strOutputFolder, strRunName + "_report.xlsx"), FarPoint.Excel.ExcelSaveFlags.SaveAsViewed | FarPoint.Excel.ExcelSaveFlags.UseOOXMLFormat | FarPoint.Excel.ExcelSaveFlags.SaveCustomColumnWidth);
                dlgResults.fpGrid.SaveExcel(Path.Combine(strOutputFolder, strRunName + "_report.xls"), FarPoint.Excel.ExcelSaveFlags.SaveAsViewed | FarPoint.Excel.ExcelSaveFlags.SaveCustomColumnWidth);
                // Only the second sheet is written to CSV, with the column list {1, 2, 3} passed
                // to WriteToCsv; this needs the grid to hold at least two sheets.
                dlgResults.fpGrid.Sheets[1].WriteToCsv(Path.Combine(strOutputFolder, strRunName + "_utilities.csv"), new List<int> { 1, 2, 3});
                // make utility layout file for online sim
                var attTable = GetAttributeTable((CAcaExercise)oExercise);
                // The label file names RespID as the respondent column and takes the exercise name
                // with any extension removed.
                OnlineSimulatorLayoutFile.Create(Path.Combine(strOutputFolder, strRunName + "_utility_layout.labels"), "ACA OLS", Path.GetFileNameWithoutExtension(oExercise.Name), "RespID", null, null, attTable, false);

                dlgResults.ShowDialog(oAnalysisDlg);
                dlgResults.Dispose();
            }
        
        }

        private IAttributeInfo GetAttributeTable(CAcaExercise oEx)
        {
            // Every attribute is effects coded, and that is the only coding method the table
            // offers.
            IAttributeInfo table = new AttributeTable() { AvailableCodingMethods = new[] { AttributeCodingMethod.Effects }};
            for (var i = 0; i < oEx.AttManager.Count; i++)
            {
                var a = oEx.AttManager[i];
                BRASATEC.Data.Conjoint.Attribute att = new BRASATEC.Data.Conjoint.Attribute()
                {
                    CodingMethod = AttributeCodingMethod.Effects, 
                    Label = a.Label,
                    RankOrder = a.APrioriRanking == EAprioriRanking.Enum.BEST_TO_WORST ? AttributeRankOrder.BestToWorst : (a.APrioriRanking == EAprioriRanking.Enum.WORST_TO_BEST ? AttributeRankOrder.WorstToBest : AttributeRankOrder.None)
                };
                AttributeLevel[] levels = new AttributeLevel[a.LevelCount];
                for (var x = 0; x < a.LevelCount; x++)
                {
                    levels[x] = new AttributeLevel()
                    {
                        Value = x+1,
                        Label = a.GetLevel(x).Label
                    };
                }
                att.Levels = levels;
                table.AddAttribute(att);
            }

            return table;
        }

        public override void Dispose()
        {
        }
    }
}
