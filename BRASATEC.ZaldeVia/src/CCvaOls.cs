/*
 * Handles the CVA OLS "Compute utilities" action: it creates the output folder, builds the
 * estimation input, and asks the user to confirm in a read-only report window. If confirmed, it
 * runs CCvaOlsEngine into a results grid and on success saves the grid to .xlsx and .xls, writes
 * sheet 1 to a CSV file and writes an online simulator layout file before showing the results.
 * GetAttributeTable converts the exercise's attributes into an effects-coded attribute table with
 * 1-based level values for that layout file.
 */
using System;
using System.IO;
using BRASATEC.Analysis;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.ZaldeVia
{
    public class CCvaOls : CAnalyzer
    {
        /// <summary>
        /// Presentation logic: The user clicked the "Compute utilities" button.
        /// </summary>
        public override void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
        {
            string name                 = oExercise.Name + "_ols";
            // Output files share the name exerciseName_ols; the four file names are passed along
            // with the exercise name and suffix when the folder is created.
            string path                 = CAnalyzer.CreatePathFolders(oExercise.Name, "_ols", oAnalysisDlg
                                            , name + ".att"
                                            , name + ".utl"
                                            , name + "_report.xlsx"
                                            , name + "_report.xls");
            string uePath               = Path.Combine(path, name + ".utl");
            string attPath              = Path.Combine(path, name + ".att");
            
            // create the build file
            CCvaBuild oBuildTool        = new CCvaBuild();
            // The build step runs before confirmation; its BuildReport is shown to the user and
            // its BuildFile is what the engine estimates from.
            oBuildTool.Build(EAnalysisSettings.Enum.CVA_OLS, (CCvaExercise)oExercise, oExerciseAna, this, oAnalysisDlg);

            using (Report2Form reportForm       = new Report2Form())
            {
                reportForm.HelpContextId        = "HIDD_DLG_CVA_OLS_SETTINGS";
                reportForm.Text                 = "Ready to Estimate Utilities";
                reportForm.OkCaption            = "Estimate Utilities";
                reportForm.CancelCaption        = "Quit";
                reportForm.ReadOnly             = true;
                string report                   = oBuildTool.BuildReport;

                report                         += Environment.NewLine + "The data will be written to the following file: " + uePath;
                reportForm.Report               = report;

                reportForm.ShowDialog(oAnalysisDlg);
                // Choosing Quit returns without running the engine or writing any output.
                if (System.Windows.Forms.DialogResult.Cancel == reportForm.DialogResult)
                {
                    return;
                }
            }
            // release report2form

            // new CVA-OLS Engine
            CCvaOlsEngine oEngine                   = new CCvaOlsEngine();

            dlgAnalysisResults oAnalysisResultsDlg  = new dlgAnalysisResults();
            // The engine paints directly into the dialog's grid through this wrapper, so the saved
            // files reflect what it painted.
            CFarPointSpread spread                  = new CFarPointSpread() { Spread = oAnalysisResultsDlg.fpGrid };
            oEngine.FarPointSpread                  = spread;
            oEngine.Exercise                        = oExercise;
            oEngine.ExerciseAna                     = oExerciseAna;
            oEngine.UtlFile                         = uePath;
            oEngine.AttFile                         = attPath; 

            oAnalysisResultsDlg.Text                = "CVA Ordinary Least Squares Report";
            oAnalysisResultsDlg.OutputFolder        = path;
            oAnalysisResultsDlg.HelpContextId       = "HID_CVA_TUTORIAL";

            // Files are written only when Estimate returns true; a cancelled or failed run shows
            // nothing.
            if (oEngine.Estimate(oBuildTool.BuildFile, oAnalysisDlg.Handle.ToInt32()))
            {
                //--- we have a successful run, now display the report
                for (int i = 0; i < spread.SheetCount; i++)
                {
                    oAnalysisResultsDlg.fpGrid.Sheets[i].Protect = false;
                }
                oAnalysisResultsDlg.fpGrid.SaveExcel(Path.Combine(path, name + "_report.xlsx"),
                    FarPoint.Excel.ExcelSaveFlags.SaveAsViewed |
                    FarPoint.Excel.ExcelSaveFlags.NoFormulas |
                    FarPoint.Excel.ExcelSaveFlags.UseOOXMLFormat);

                oAnalysisResultsDlg.fpGrid.SaveExcel(Path.Combine(path, name + "_report.xls"),
                    FarPoint.Excel.ExcelSaveFlags.SaveAsViewed);

                //--- save the results to a csv file
                oAnalysisResultsDlg.fpGrid.Sheets[1].WriteToCsv(Path.Combine(path, name + "_utilities.csv"), null);
                
                //--- write the utility table for the online simulator
                var att                 = GetAttributeTable((CCvaExercise)oExercise);
                // The layout file names the respondent column "RespID" and the fit column "R-Sq".
                OnlineSimulatorLayoutFile.Create(Path.Combine(path, name + "_utility_layout.labels"),
                    "CVA OLS", Path.GetFileNameWithoutExtension(oExercise.Name),
                    "RespID", "R-Sq", null, att, false);

                oAnalysisResultsDlg.ShowDialog(oAnalysisDlg);
                oAnalysisResultsDlg.Dispose();
            }
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Levels get values j + 1, so an attribute with three levels gets 1, 2 and 3; any a-priori
        /// ranking other than the two orders maps to NONE.
        /// </summary>
        internal static IAttributeInfo GetAttributeTable(CCvaExercise oEx)
        {
            //--- create the attribute table
            IAttributeInfo att              = new AttributeTable() { AvailableCodingMethods = new AttributeCodingMethod[] { AttributeCodingMethod.EFFECTS } };
            
            for (int i = 0; i < oEx.AttManager.Count; i++)
            {
                CAttribute eAttrib          = oEx.AttManager[i];
                BRASATEC.Data.Conjoint.Attribute a = new BRASATEC.Data.Conjoint.Attribute()
                {
                    CodingMethod            = AttributeCodingMethod.EFFECTS,
                    Label                   = eAttrib.Label,
                    RankOrder               = (eAttrib.APrioriRanking == EAprioriRanking.Enum.BEST_TO_WORST
                                            ? AttributeRankOrder.BEST_TO_WORST
                                            : (eAttrib.APrioriRanking == EAprioriRanking.Enum.WORST_TO_BEST
                                                ? AttributeRankOrder.WORST_TO_BEST
                                                : AttributeRankOrder.NONE)),
                };
                AttributeLevel[] levels     = new AttributeLevel[eAttrib.LevelCount];
                for (int j = 0; j < eAttrib.LevelCount; j++)
                {
                    levels[j]               = new AttributeLevel()
                    {
                        Value               = (double)j + 1.0d,
                        Label               = eAttrib.GetLevel(j).Label,
                    };
                }
                a.Levels                    = levels;

                att.AddAttribute(a);
            }

            return att;
        }
    }
}
