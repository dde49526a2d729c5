/*
 * Runs an ACA/HB estimation when compute is clicked. It prepares an output folder, rejects invalid
 * combinations of settings, builds the data with CAcaBuild and shows a read-only report that the
 * user must confirm before CAcaHbEngine runs. If estimation succeeds, the results grid is
 * unprotected and saved as xlsx, xls and a utilities CSV, a labels layout file is written from the
 * exercise's attributes, and the results dialog is shown. Every output file shares the exercise
 * name plus "_hb" as its prefix inside the folder returned by CreatePathFolders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using BRASATEC.Data.Conjoint;


using BRASATEC.Analysis;

namespace BRASATEC.ZaldeVia
{
    public class CAcaHb : CAnalyzer
    {
        public override void ComputeClicked(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
        {
            string name = oExercise.Name + "_hb";

            // Receives the names of three of the files written later; for an exercise named Cars
            // these are Cars_hb.hbu, Cars_hb_report.xlsx and Cars_hb_report.xls. The utilities CSV
            // and the labels file are not passed.
            string folderName = CAnalyzer.CreatePathFolders(
                                        oExercise.Name, "_hb", oAnalysisDlg, 
                                        name + ".hbu", 
                                        name + "_report.xlsx", 
                                        name + "_report.xls"
                                        );
            string strHbuFile = Path.Combine(folderName, name + ".hbu");

            // These casts throw if the caller passes anything other than the ACA exercise types.
            CAcaExerciseAna oAcaExerciseAna = (CAcaExerciseAna)oExerciseAna;
            CAcaExercise oAcaExercise = (CAcaExercise)oExercise;


            //Check valid setting combinations
            //No calibration concepts, so shouldn't be set to calibrate utilities
            if (
                oAcaExerciseAna.CalibrateUtilities == true
                && oAcaExercise.GetNumACAQuestions(EQuestionType.Enum.ACA_CALIBRATION, null) == 0
                )
            {
                // Calibrating utilities needs at least one ACA_CALIBRATION question in the
                // exercise; with zero, the run stops here before anything is built.
                throw new Exception("The ACA/HB advanced settings indicate utilities should be calibrated.  However, calibration concepts were not "
                    + "asked.\n\nThis combination of settings is not valid.  Please change the ACA/HB settings in order to continue.");
            }

            // Both of the next checks apply only when importances are not the defaults and come
            // from EQUAL or GROUP_MEANS. In that case PAIRS combined with importances as
            // constraints is rejected, and PAIRS_AND_PRIORS is rejected whatever the constraint
            // flag is.
            if (
                oAcaExercise.UseDefaultImportances == false
                && (oAcaExercise.ImportancesSource == EAcaImportancesSource.Enum.EQUAL
                || oAcaExercise.ImportancesSource == EAcaImportancesSource.Enum.GROUP_MEANS))
            {
                if (oAcaExerciseAna.AcaHbSettings.FitModel == EAcaHbFitModel.Enum.PAIRS
                    && oAcaExerciseAna.UseImpsAsConstraints == true)
                {
                    throw new Exception("The ACA/HB advanced settings indicate importances should be used as constraints.  However, the "
                        + "importances source is \"Equal\" or \"Group Means.\"\n\nThis combination of settings "
                        + "is not valid.  Please change the ACA/HB settings in order to continue.");
                }
            }

            if (
                oAcaExercise.UseDefaultImportances == false
                && (oAcaExercise.ImportancesSource == EAcaImportancesSource.Enum.EQUAL
                || oAcaExercise.ImportancesSource == EAcaImportancesSource.Enum.GROUP_MEANS))
            {
                if (oAcaExerciseAna.AcaHbSettings.FitModel == EAcaHbFitModel.Enum.PAIRS_AND_PRIORS)
                {
                    throw new Exception("The ACA/HB advanced settings indicate a fit model of \"Pairs and Priors.\"  However, the "
                        + "importances source is \"Equal\" or \"Group Means.\"\n\nThis combination of settings "
                        + "is not valid.  Please change the ACA/HB settings in order to continue.");
                }
            }

            // The build has to run before the report, because it provides BuildReport, BuildFile
            // and the calibration answers and designs that the engine uses.
            CAcaBuild oBuild = new CAcaBuild();
            oBuild.Build(EAnalysisSettings.Enum.ACA_HB, (CAcaExercise)oExercise, oExerciseAna,
                oAnalysisDlg, this);

            using (Report2Form frmRep2 = new Report2Form())
            {
                frmRep2.HelpContextId = "HID_WEB_DIFFERACA";
                frmRep2.Text = "Ready to Estimate Utilities";
                frmRep2.OkCaption = "Estimate Utilities";
                frmRep2.CancelCaption = "Quit";
                frmRep2.ReadOnly = true;

                string strRep2 = oBuild.BuildReport;
                strRep2 = strRep2 + "\r\nThe data will be written to the following file: " + strHbuFile;
                frmRep2.Report = strRep2;
                frmRep2.ShowDialog(oAnalysisDlg);
                // Choosing Quit returns without estimating; the report form is disposed by the
                // using block, and the folder made earlier is left in place.
                if (frmRep2.DialogResult == DialogResult.Cancel)
                    return;
            }

            CAcaHbEngine oAcaEngine = new CAcaHbEngine();
            dlgAnalysisResults oAnalysisResultsDlg = new dlgAnalysisResults();
            // The engine writes its results into the results dialog's grid through this wrapper,
            // which is why the dialog is created before Estimate runs.
            CFarPointSpread oSpread = new CFarPointSpread() { Spread = oAnalysisResultsDlg.fpGrid };
            oAcaEngine.FarPointSpread = oSpread;
            oAcaEngine.CalibAnswers = oBuild.CalibAnswers;
            oAcaEngine.CalibDesigns = oBuild.CalibDesigns;
            oAcaEngine.Exercise = oExercise;
            oAcaEngine.ExerciseAna = oExerciseAna;
            oAcaEngine.HbuFile = strHbuFile;

            oAnalysisResultsDlg.Text = "ACA/HB Report";
            oAnalysisResultsDlg.OutputFolder = folderName;
            oAnalysisResultsDlg.HelpContextId = "HID_WEB_DIFFERACA";
            // Estimate receives the build file and the analysis dialog's window handle as an int;
            // if it returns false, no reports are saved and no results dialog is shown.
            if (oAcaEngine.Estimate(oBuild.BuildFile, oAnalysisDlg.Handle.ToInt32()))
            {
                // Protection is removed from every sheet the grid holds before export.
                for (int s = 0; s < oSpread.SheetCount; ++s)
                    oAnalysisResultsDlg.fpGrid.Sheets[s].Protect = false;
                oAnalysisResultsDlg.fpGrid.SaveExcel(Path.Combine(folderName, name + "_report.xlsx"), FarPoint.Excel.ExcelSaveFlags.UseOOXMLFormat | FarPoint.Excel.ExcelSaveFlags.SaveBothCustomRowAndColumnVisibility | FarPoint.Excel.ExcelSaveFlags.NoCellEscape);
                oAnalysisResultsDlg.fpGrid.SaveExcel(Path.Combine(folderName, name + "_report.xls"), FarPoint.Excel.ExcelSaveFlags.SaveBothCustomRowAndColumnVisibility | FarPoint.Excel.ExcelSaveFlags.NoCellEscape);
                // Takes the CSV from the second sheet, so the grid must contain at least two
                // sheets at this point.
                oAnalysisResultsDlg.fpGrid.Sheets[1].WriteToCsv(Path.Combine(folderName, name + "_utilities.csv"), new List<int> { 1, 2, 3, 4 });

                BRASATEC.Data.Conjoint.IAttributeInfo oAttributeTable = GetAttributeTable((CAcaExercise)oExercise);

                // The layout file names the respondent column "RespID" and uses the exercise name
                // without its extension.
                OnlineSimulatorLayoutFile.Create(Path.Combine(folderName, name + "_utility_layout.labels"),
                    "ACA HB", Path.GetFileNameWithoutExtension(oExercise.Name), "RespID", null, null, oAttributeTable, false);        // @note create labels file

                oAnalysisResultsDlg.ShowDialog(oAnalysisDlg);
                oAnalysisResultsDlg.Dispose();
            }
        }
        /// <summary>
        /// There is nothing for this analyzer to release.
        /// </summary>
        public override void Dispose()
        {
        }

        /// <summary>
        /// Builds one Attribute for each exercise attribute, always with manual indicator coding.
        /// The a priori ranking maps BEST_TO_WORST to Ascending, WORST_TO_BEST to Descending and
        /// anything else to None. Level values start at 1, so an attribute with three levels gets
        /// the values 1, 2 and 3 with their labels. AvailableCodingMethods is a one-element array
        /// holding the enum's default value.
        /// </summary>
        static BRASATEC.Data.Conjoint.IAttributeInfo GetAttributeTable(CAcaExercise oEx)
        {
            // attribute table and main data
            BRASATEC.Data.Conjoint.IAttributeInfo oAttributeTable = new BRASATEC.Data.Conjoint.AttributeTable { AvailableCodingMethods = new BRASATEC.Data.Conjoint.AttributeCodingMethod[1] };

            for (int a = 0; a < oEx.AttManager.Count; ++a)
            {
                CAttribute attrib = oEx.AttManager[a];

                BRASATEC.Data.Conjoint.Attribute attr = new BRASATEC.Data.Conjoint.Attribute
                { CodingMethod = BRASATEC.Data.Conjoint.AttributeCodingMethod.ManualIndicator, 
                    Label = attrib.Label, 
                    RankOrder = (attrib.APrioriRanking == EAprioriRanking.Enum.BEST_TO_WORST) ?
                        BRASATEC.Data.Conjoint.AttributeRankOrder.Ascending
                        : (attrib.APrioriRanking == EAprioriRanking.Enum.WORST_TO_BEST) ?
                        BRASATEC.Data.Conjoint.AttributeRankOrder.Descending
                        : BRASATEC.Data.Conjoint.AttributeRankOrder.None,
                };

                BRASATEC.Data.Conjoint.AttributeLevel[] aLevels = new BRASATEC.Data.Conjoint.AttributeLevel[attrib.LevelCount];

                for (int l = 0; l < attrib.LevelCount; ++l)
                {
                    aLevels[l] = new BRASATEC.Data.Conjoint.AttributeLevel
                    {
                        Value = l + 1,
                        Label = attrib.GetLevel(l).Label
                    };
                }

                attr.Levels = aLevels;
                oAttributeTable.AddAttribute(attr);
            }
            return oAttributeTable;
        }
    }
}
