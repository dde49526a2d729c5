/*
 * Runs the whole CVA HB estimation in one call: it prepares the output folder, builds the input
 * file through CCvaBuild, asks for confirmation, unlocks and runs the engine, then writes, saves
 * and shows the report. The steps must keep this order, because Estimate reads the file that Build
 * wrote and the report reads the .hbu file that Estimate writes. Cancelling the dialog, or a false
 * result from Estimate, ends the method without a report. An exception from Build ends it before
 * the dialog appears.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CoCVAHBEngineLib;
using FarPoint.Excel;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Runs the CVA HB analysis: builds the ratings as CVA OLS does, asks the user to confirm, has
    /// the licensed CVA HB engine estimate the utilities with the HB settings into the .hbu file,
    /// then shows and saves the report of that file.
    /// </summary>
    public class CCvaHb : CAnalyzer
    {
        public override void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
        {
            string strName = oExercise.Name + "_hb";
            // The same three file names are used below, so the returned folder is where the .hbu
            // file and both report workbooks are written.
            string strPath = CAnalyzer.CreatePathFolders(oExercise.Name, "_hb", oAnalysisDlg, strName + ".hbu", strName + "_report.xlsx", strName + "_report.xls");
            string strHbuFile = Path.Combine(strPath, strName + ".hbu");
            // One settings object feeds both the dialog text and the Estimate call, so the values
            // shown to the user are exactly the values passed to the engine.
            CCvaHbSettings oSettings = new CCvaHbSettings();

            CCvaBuild oBuildTool = new CCvaBuild();
            // Throws when no respondent has complete data, which ends ComputeClicked before any
            // dialog is shown.
            oBuildTool.Build(EAnalysisSettings.Enum.CVA_HB, (CCvaExercise)oExercise, oExerciseAna, this, oAnalysisDlg);

            using (Report2Form reportForm = new Report2Form())
            {
                reportForm.HelpContextId = "ID_CVAESTIMATE";
                reportForm.Text = "Ready to Estimate Utilities";
                reportForm.OkCaption = "Estimate Utilities";
                reportForm.CancelCaption = "Quit";
                reportForm.ReadOnly = true;
                reportForm.Report = oBuildTool.BuildReport + Environment.NewLine
                    + string.Format("HB settings: {0} burn-in iterations, {1} draws, prior degrees of freedom {2}, prior variance {3}, random seed {4}",
                        oSettings.NumBurnInIters, oSettings.NumDraws, oSettings.PriorDegreesOfFreedom, oSettings.PriorVariance, oSettings.RandomStartingSeed)
                    + Environment.NewLine + "The data will be written to the following file: " + strHbuFile;
                reportForm.ShowDialog(oAnalysisDlg);
                // Cancel leaves the temp build file in place and writes nothing to the output
                // folder.
                if (reportForm.DialogResult == DialogResult.Cancel)
                {
                    return;
                }
            }

            CVAHBEngine oEngine = new CVAHBEngine();
            // The engine is unlocked before Estimate, which is the first call that needs it.
            CUnlockModule.Unlock(oEngine, CUnlockModule.UnlockType.CVA_HB, "CVA HB Engine");
            // The analysis dialog's window handle is passed as an int. A false result returns
            // silently, without a report.
            if (!oEngine.Estimate(oBuildTool.BuildFile, strHbuFile, oSettings.NumBurnInIters, oSettings.NumDraws,
                oSettings.PriorDegreesOfFreedom, oSettings.PriorVariance, oSettings.RandomStartingSeed, oAnalysisDlg.Handle.ToInt32()))
            {
                return;
            }

            using (dlgAnalysisResults oResultsDlg = new dlgAnalysisResults { Text = "CVA/HB Report", OutputFolder = strPath, HelpContextId = "ID_CVAESTIMATE" })
            {
                CFarPointSpread oSpread = new CFarPointSpread { Spread = oResultsDlg.fpGrid };
                new CHbuReportWriter
                {
                    FarPointSpread = oSpread,
                    FitDescription = "Fit",
                    StudyName = CGlobalVariables.Singleton.Study.Name,
                    ExerciseName = oExercise.Name,
                    HbuFilename = strHbuFile,
                    Title = "CVA/HB Report",
                    AttMgr = ((CCvaExercise)oExercise).AttManager,
                    AttributeInfo = CCvaOls.GetAttributeTable((CCvaExercise)oExercise)
                }.WriteResults();
                // Both workbooks are saved before the results dialog opens, so they exist however
                // the user closes it. SaveAsViewed together with NoFormulas stores the values as
                // displayed.
                oResultsDlg.fpGrid.SaveExcel(Path.Combine(strPath, strName + "_report.xlsx"), ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.NoFormulas | ExcelSaveFlags.UseOOXMLFormat);
                oResultsDlg.fpGrid.SaveExcel(Path.Combine(strPath, strName + "_report.xls"), ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.NoFormulas);
                oResultsDlg.ShowDialog(oAnalysisDlg);
            }
        }

        /// <summary>
        /// The class holds no resources of its own, so there is nothing to release.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
