/*
 * ACBC HB runs on demand from the analysis dialog. Settings are verified, output folders prepared
 * and a build file written. The user confirms, then the unlocked engine estimates the utilities,
 * and the calibration copy, the .val file and the two-format report are produced from the .hbu
 * file. Every exit path, including Quit, a failed estimate or an exception, passes through the
 * finally block that hides the status and deletes the build and calibration files.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CoACBCHBEngineLib;
using FarPoint.Excel;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Runs the ACBC HB analysis: CAcbcBuild writes the build file with the HB settings (and the
    /// calibration answers), the user confirms, the licensed ACBC HB engine estimates the
    /// utilities into "&lt;exercise&gt;_hb.hbu", and the .acbccal and .val files and the report are
    /// written beside it, where the "None" threshold analysis reads them.
    /// </summary>
    public class CAcbcHb : CAnalyzer
    {
        public override void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
        {
            string strMsg = "";
            CAcbcExercise oEx = (CAcbcExercise)oExercise;
            CAcbcExerciseAna oExAna = (CAcbcExerciseAna)oExerciseAna;
            // The exercise keeps these analysis settings from here on, also when verification then
            // fails.
            oEx.Analysis = oExAna;
            if (!oExercise.VerifyForAnalysis(EAnalysisSettings.Enum.ACBC_HB, oExerciseAna, ref strMsg))
            {
                // A failed verification becomes an exception carrying the verifier's message.
                throw new Exception(strMsg);
            }

            string strBaseFile = oExercise.Name + "_hb";
            // CreatePathFolders receives the names of all files this run writes, and its result is
            // the folder they go in.
            string strOutputPath = CreatePathFolders(oExercise.Name, "_hb", oAnalysisDlg, strBaseFile + ".hbu", strBaseFile + ".acbccal",
                strBaseFile + ".val", strBaseFile + "_report.xlsx", strBaseFile + "_report.xls");
            string strBaseName = Path.Combine(strOutputPath, strBaseFile);

            CAcbcBuild oBuild = new CAcbcBuild { BaseName = strBaseName };
            try
            {
                oAnalysisDlg.ShowStatus = true;
                oBuild.Build(EAnalysisSettings.Enum.ACBC_HB, oExercise, oExerciseAna, this, oAnalysisDlg);
                using (Report2Form oReadyForm = new Report2Form())
                {
                    oReadyForm.HelpContextId = "GeneralHBEstimation";
                    oReadyForm.Text = "Ready to Estimate Utilities";
                    oReadyForm.OkCaption = "Estimate Utilities";
                    oReadyForm.CancelCaption = "Quit";
                    oReadyForm.ReadOnly = true;
                    oReadyForm.Report = oBuild.BuildReport + Environment.NewLine + "Respondents included: " + oBuild.NumRespsIncluded + ", parameters: " + oBuild.NumVariables
                        + Environment.NewLine + "The data will be written to the following file: " + strBaseName + ".hbu";
                    oReadyForm.ShowDialog(oAnalysisDlg);
                    // Choosing Quit returns before the engine is created; the finally block still
                    // runs.
                    if (oReadyForm.DialogResult == DialogResult.Cancel)
                    {
                        return;
                    }
                }

                ACBCHBEngine oEngine = new ACBCHBEngine();
                // The engine is unlocked before Estimate. A false Estimate ends the run without
                // writing the calibration, .val or report files.
                CUnlockModule.Unlock(oEngine, CUnlockModule.UnlockType.ACBC_HB, "ACBC HB Engine");
                if (!oEngine.Estimate(oBuild.BuildFile, oAnalysisDlg.Handle.ToInt32()))
                {
                    return;
                }

                if (oBuild.CalibFile != "" && File.Exists(oBuild.CalibFile))
                {
                    // The calibration file is copied, overwriting any earlier copy, before the
                    // finally block deletes the original.
                    File.Copy(oBuild.CalibFile, strBaseName + ".acbccal", true);
                }
                CAttributeManager oAttMgr = oEx.AttributeListManager.CreateAttributeManager(null, false);
                // The .val file is written from the same attribute manager that the report uses.
                CAcbcMonoReg.CreateValFile(strBaseName + ".val", oAttMgr, oExAna);

                using (dlgAnalysisResults dlgResults = new dlgAnalysisResults { Text = "ACBC/HB Report", OutputFolder = strOutputPath, HelpContextId = "GeneralHBEstimation" })
                {
                    new CHbuReportWriter
                    {
                        FitDescription = "RLH",
                        StudyName = CGlobalVariables.Singleton.Study.Name,
                        ExerciseName = oExercise.Name,
                        HbuFilename = strBaseName + ".hbu",
                        Title = "ACBC/HB Report",
                        FarPointSpread = new CFarPointSpread { Spread = dlgResults.fpGrid },
                        AttMgr = oAttMgr,
                        AttributeInfo = oExAna.CreateReportAttributeTable(oEx)
                    }.WriteResults();
                    // The report is saved as OOXML .xlsx and as classic .xls, both as viewed and
                    // without formulas, before the results dialog is shown.
                    dlgResults.fpGrid.SaveExcel(strBaseName + "_report.xlsx", ExcelSaveFlags.NoFormulas | ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.UseOOXMLFormat);
                    dlgResults.fpGrid.SaveExcel(strBaseName + "_report.xls", ExcelSaveFlags.NoFormulas | ExcelSaveFlags.SaveAsViewed);
                    dlgResults.ShowDialog(oAnalysisDlg);
                }
            }
            finally
            {
                // The build and calibration files are temporary files of this run.
                oAnalysisDlg.ShowStatus = false;
                foreach (string strFile in new[] { oBuild.BuildFile, oBuild.CalibFile })
                {
                    // Empty names are skipped, so a build that never set a calibration file
                    // deletes only the build file.
                    if (strFile != "" && File.Exists(strFile))
                    {
                        File.Delete(strFile);
                    }
                }
            }
        }

        public override void Dispose()
        {
        }
    }
}
