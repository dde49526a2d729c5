/*
 * Checks, launches and shows or hides the analysis and field menu commands of the main study form,
 * based on what the open study contains. Each analysis kind is mapped to its exercise manager, its
 * caption and its help topic. HandleAnalysisClick runs the checks, opens the settings dialog
 * modally and then saves the study back to its file, and it turns any failure into a message box.
 * UpdateMenuStatus reads exercise counts and license flags from the global singleton to decide
 * which menu items are available. It then passes the refresh on to the study verify form when one
 * is open.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FarPoint.Win.Spread;
using CoCBCHBEngineLib;
using BRASATEC.Data;
using BRASATEC.Forms;
using BRASATEC.Analysis.ACBC;
using WinFormsHelp = System.Windows.Forms.Help;
using Newtonsoft.Json;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Summary description for frmStudy.
	/// </summary>
	public partial class frmStudy : Form, IEventListener, IRecentlyUsedMenu
	{
        #region Methods
        /// <summary>
        /// Throws when the study has no exercise of the family that the chosen analysis needs,
        /// which stops an analysis from opening on an empty study. The message joins the caption
        /// from GetAnalysisCaption with the family label, e.g. CBC_HB on a study without CBC
        /// exercises gives "Calculate Utilities - CBC/HB will not work unless your study contains a
        /// CBC Exercise."
        /// </summary>
        private static void CheckForExercise(EAnalysisSettings.Enum enumSettingsUI)
        {
            IExerciseManager oExerciseManager = null;
            var sLabel = "";

            // Several analysis kinds share one exercise manager, so cases fall through in groups
            // by family (CVA, ACA, CBC, MaxDiff, ACBC).
            switch (enumSettingsUI)
            {
                case EAnalysisSettings.Enum.CVA_HB:
                case EAnalysisSettings.Enum.CVA_OLS:
                case EAnalysisSettings.Enum.CVA_MONOREG:
                    oExerciseManager = CGlobalVariables.Singleton.Study.CVAManager;
                    sLabel = "CVA";
                    break;
                case EAnalysisSettings.Enum.ACA_HB:
                case EAnalysisSettings.Enum.ACA_OLS:
                    oExerciseManager = CGlobalVariables.Singleton.Study.ACAManager;
                    sLabel = "ACA";
                    break;
                case EAnalysisSettings.Enum.CBC_COUNTS:
                case EAnalysisSettings.Enum.CBC_LOGIT:
                case EAnalysisSettings.Enum.CBC_LATENTCLASS:
                case EAnalysisSettings.Enum.CBC_HB:
                case EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH:
                    oExerciseManager = CGlobalVariables.Singleton.Study.CBCManager;
                    sLabel = "CBC";
                    break;
                case EAnalysisSettings.Enum.MAXDIFF_HB:
                case EAnalysisSettings.Enum.MAXDIFF_COUNTS:
                case EAnalysisSettings.Enum.MAXDIFF_LOGIT:
                case EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS:
                    oExerciseManager = CGlobalVariables.Singleton.Study.MaxDiffManager;
                    sLabel = "MaxDiff";
                    break;
                case EAnalysisSettings.Enum.ACBC_HB:
                case EAnalysisSettings.Enum.ACBC_MONOREG:
                case EAnalysisSettings.Enum.ACBC_NONE_THRESHOLD:
                case EAnalysisSettings.Enum.ACBC_COUNTS_REPORT:
                case EAnalysisSettings.Enum.ACBC_INTERACTION_SEARCH:
                    oExerciseManager = CGlobalVariables.Singleton.Study.AcbcManager;
                    sLabel = "ACBC";
                    break;
            }

            // Count is read from the manager picked above, so the check only looks at exercises of
            // the same family as the analysis.
            if (oExerciseManager.Count == 0)
            {
                throw new Exception($"{GetAnalysisCaption(enumSettingsUI)} will not work " +
                    $"unless your study contains a {sLabel} Exercise.");
            }
        }

        /// <summary>
        /// Reports through bIsSample whether the open study has the name of a bundled sample study,
        /// and throws if a study with that name fails the family's sample check. For CBC, a study
        /// named "cbc" that fails IsSampleCBCStudy gives the message "This study does not appear to
        /// be the CBC Sample study. ... a study named 'cbc' if it is the same CBC Sample study
        /// ...".
        /// </summary>
        private static void CheckForSample(EAnalysisSettings.Enum enumSettingsUI, out bool bIsSample)
        {
            var sStudyName = "";
            Func<bool> oSampleCheckDelegate = null;
            // {0} takes the upper-cased study name and {1} takes the name as it is.
            var sSampleMismatchMessage = "This study does not appear to be the {0} Sample study.  This demo of BRASATEC Web can only analyze " + 
                "a study named '{1}' if it is the same {0} Sample study that comes with BRASATEC Web.";

            switch (enumSettingsUI)
            {
                case EAnalysisSettings.Enum.CVA_HB:
                case EAnalysisSettings.Enum.CVA_OLS:
                case EAnalysisSettings.Enum.CVA_MONOREG:
                    sStudyName = "cva";
                    oSampleCheckDelegate = () => GlobalMethods.IsSampleCVAStudy(false);
                    break;
                case EAnalysisSettings.Enum.ACA_HB:
                case EAnalysisSettings.Enum.ACA_OLS:
                    sStudyName = "aca";
                    // ACA has no content check, so any study named "aca" passes as the sample.
                    oSampleCheckDelegate = () => true;
                    break;
                case EAnalysisSettings.Enum.CBC_COUNTS:
                case EAnalysisSettings.Enum.CBC_LOGIT:
                case EAnalysisSettings.Enum.CBC_LATENTCLASS:
                case EAnalysisSettings.Enum.CBC_HB:
                case EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH:
                    sStudyName = "cbc";
                    oSampleCheckDelegate = () => GlobalMethods.IsSampleCBCStudy(false);
                    break;
                case EAnalysisSettings.Enum.MAXDIFF_HB:
                case EAnalysisSettings.Enum.MAXDIFF_COUNTS:
                case EAnalysisSettings.Enum.MAXDIFF_LOGIT:
                case EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS:
                    sStudyName = "mxd";
                    oSampleCheckDelegate = () => GlobalMethods.IsSampleMaxDiffStudy(false);
                    // MaxDiff swaps in its own text because upper-casing its short name would show
                    // "MXD" where the family name belongs.
                    sSampleMismatchMessage = "This study does not appear to be the MaxDiff Sample study.  This demo of BRASATEC Web can only analyze " +
                        "a study named '{1}' if it is the same MaxDiff Sample study that comes with BRASATEC Web.";
                    break;
                case EAnalysisSettings.Enum.ACBC_HB:
                case EAnalysisSettings.Enum.ACBC_MONOREG:
                case EAnalysisSettings.Enum.ACBC_NONE_THRESHOLD:
                case EAnalysisSettings.Enum.ACBC_COUNTS_REPORT:
                case EAnalysisSettings.Enum.ACBC_INTERACTION_SEARCH:
                    sStudyName = "acbc";
                    oSampleCheckDelegate = () => GlobalMethods.IsSampleAcbcStudy(false);
                    break;
            }

            // The name must match exactly, case included. Only then does the delegate run, so
            // non-sample studies skip the content check and report false.
            if (CGlobalVariables.Singleton.Study.Name == sStudyName)
            {
                bIsSample = true;
                if (!oSampleCheckDelegate())
                    throw new Exception(string.Format(sSampleMismatchMessage, sStudyName.ToUpper(), sStudyName));
            }
            else
                bIsSample = false;
        }

        /// <summary>
        /// Gives the user-facing title of an analysis, used in the CheckForExercise message. Both
        /// interaction search kinds share one title. A value with no case returns an empty string.
        /// </summary>
        private static string GetAnalysisCaption(EAnalysisSettings.Enum enumSettingsUI)
        {
            switch (enumSettingsUI)
            {
                case EAnalysisSettings.Enum.CVA_OLS:
                    return "Calculate Utilities - CVA/OLS";
                case EAnalysisSettings.Enum.CVA_MONOREG:
                    return "Calculate Utilities - CVA Monotone Regression";
                case EAnalysisSettings.Enum.CVA_HB:
                    return "Calculate Utilities - CVA/HB";
                case EAnalysisSettings.Enum.ACA_OLS:
                    return "Calculate Utilities - ACA/OLS";
                case EAnalysisSettings.Enum.ACA_HB:
                    return "Calculate Utilities - ACA/HB";
                case EAnalysisSettings.Enum.CBC_COUNTS:
                    return "CBC Counts Report";
                case EAnalysisSettings.Enum.CBC_LOGIT:
                    return "Calculate Utilities - CBC Logit";
                case EAnalysisSettings.Enum.CBC_LATENTCLASS:
                    return "Calculate Utilities - CBC Latent Class";
                case EAnalysisSettings.Enum.CBC_HB:
                    return "Calculate Utilities - CBC/HB";
                case EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH:
                    return "Interaction Search Tool";
                case EAnalysisSettings.Enum.MAXDIFF_COUNTS:
                    return "MaxDiff Counts Report";
                case EAnalysisSettings.Enum.MAXDIFF_LOGIT:
                    return "Calculate Scores - MaxDiff Logit";
                case EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS:
                    return "Calculate Scores - MaxDiff Latent Class";
                case EAnalysisSettings.Enum.MAXDIFF_HB:
                    return "Calculate Scores - MaxDiff/HB";
                case EAnalysisSettings.Enum.ACBC_COUNTS_REPORT:
                    return "ACBC Counts Report";
                case EAnalysisSettings.Enum.ACBC_NONE_THRESHOLD:
                    return "Estimate ACBC \"None\" Threshold";
                case EAnalysisSettings.Enum.ACBC_MONOREG:
                    return "Calculate Utilities - ACBC Monotone Regression";
                case EAnalysisSettings.Enum.ACBC_HB:
                    return "Calculate Utilities - ACBC/HB";
                case EAnalysisSettings.Enum.ACBC_INTERACTION_SEARCH:
                    return "Interaction Search Tool";
            }

            return "";
        }

        /// <summary>
        /// Maps an analysis kind to the help context ID set on the settings dialog. Families that
        /// share one help topic fall through to the same string. ACBC HB, monotone regression and
        /// None threshold all use the general HB topic. A value with no case returns an empty
        /// string.
        /// </summary>
        private static string GetAnalysisHelpId(EAnalysisSettings.Enum enumSettingsUI)
        {
            switch (enumSettingsUI)
            {
                case EAnalysisSettings.Enum.CVA_HB:
                case EAnalysisSettings.Enum.CVA_OLS:
                case EAnalysisSettings.Enum.CVA_MONOREG:
                    return "ID_CVAESTIMATE";
                case EAnalysisSettings.Enum.ACA_HB:
                case EAnalysisSettings.Enum.ACA_OLS:
                    return "HID_WEB_CALCULATE_ACA";
                case EAnalysisSettings.Enum.CBC_COUNTS:
                    return "HID_counting_analysis";
                case EAnalysisSettings.Enum.CBC_LOGIT:
                    return "estimating_utilities_with_logi";
                case EAnalysisSettings.Enum.CBC_LATENTCLASS:
                    return "estimating_utilities_with_late";
                case EAnalysisSettings.Enum.CBC_HB:
                    return "estimating_utilities_with_hb";
                case EAnalysisSettings.Enum.MAXDIFF_HB:
                case EAnalysisSettings.Enum.MAXDIFF_COUNTS:
                case EAnalysisSettings.Enum.MAXDIFF_LOGIT:
                case EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS:
                    return "HID_WEB_MaxDiff_Analyzing";
                case EAnalysisSettings.Enum.ACBC_COUNTS_REPORT:
                    return "HID_ACBC_COUNTS";
                case EAnalysisSettings.Enum.ACBC_HB:
                case EAnalysisSettings.Enum.ACBC_MONOREG:
                case EAnalysisSettings.Enum.ACBC_NONE_THRESHOLD:
                    return "GeneralHBEstimation";
                case EAnalysisSettings.Enum.ACBC_INTERACTION_SEARCH:
                case EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH:
                    return "Interaction_Search_Tool";
            }

            return "";
        }

        /// <summary>
        /// Shared handler for the analysis menu commands. The caller passes the analyzer, the
        /// captions and the managers, and they are handed on unchanged to the settings dialog.
        /// </summary>
        private void HandleAnalysisClick(IAnalyzer oAnalysis, string strDialogCaption, string strComputeCaption,
            EAnalysisSettings.Enum enumSettingsUI, IExerciseManager oExMgr, IAnaManager oAnaMgr)
        {
            dlgAnalysis dlgSettings = null;
            // The checks come before the dialog is built, so a failed check reaches the catch with
            // dlgSettings still null and no dialog is shown.
            try
            {
                CheckForExercise(enumSettingsUI);
                CheckDataAndLimits(enumSettingsUI);

                dlgSettings = new dlgAnalysis
                {
                    HelpContextId = GetAnalysisHelpId(enumSettingsUI),
                    Analyzer = oAnalysis,
                    DialogCaption = strDialogCaption,
                    ComputeCaption = strComputeCaption,
                    SettingsUI = enumSettingsUI,
                    ExerciseMgr = oExMgr,
                    ExerciseAnaMgr = oAnaMgr
                };

                // Runs modally with the application's main form as owner, so the save below waits
                // until the user closes the dialog.
                dlgSettings.ShowDialog(CGlobalVariables.Singleton.FrmApp);

                // The study is written back to its own filename after every dialog close, whatever
                // button ended it, so changes made inside the dialog are kept.
                var oStudyFile = new CStudyFile();
                oStudyFile.Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "BRASATEC Web", MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
            }
            finally
            {
                // Only a dialog that was actually created is disposed, whether or not an exception
                // occurred.
                if (dlgSettings != null)
                    dlgSettings.Dispose();
            }
        }

        /// <summary>
        /// Recomputes which menu items are visible from the current study and license. Chained
        /// assignments give each group of items the same Boolean. Available, unlike Visible, also
        /// hides the item from the menu layout, so separators vanish together with their group.
        /// </summary>
        private void UpdateMenuStatus()
        {
            // The academic restriction help entry and its separator are shown for lab, academic or
            // research licenses.
            var bLegit = CGlobalVariables.Singleton.LicenseManager.IsLab
                || CGlobalVariables.Singleton.LicenseManager.IsAcademic
                || CGlobalVariables.Singleton.LicenseManager.IsResearch;
            mnuHelpDash1.Available
                = mnuHelpAcademicRestriction.Available
                = bLegit;

            mnuFieldManualUpload.Available
                = !CGlobalVariables.Singleton.LicenseManager.IsAcademic;

            // The paper-and-pencil field tools appear only when the study has at least one CBC,
            // CVA or MaxDiff exercise.
            var bData
                = CGlobalVariables.Singleton.Study.CBCManager.Count > 0
                || CGlobalVariables.Singleton.Study.CVAManager.Count > 0
                || CGlobalVariables.Singleton.Study.MaxDiffManager.Count > 0;

            mnuFieldAccumulatePnpData.Available
                = mnuFieldSeparator01.Available
                = mnuFieldCreatePnpInterviews.Available
                = mnuFieldCreateAccumulatedDataTemplateFile.Available
                = bData;

            bData = CGlobalVariables.Singleton.Study.ACAManager.Count > 0;
            mnuAnalysisSeparatorAca.Available
                = mnuAnalysisACAOtherMethods.Available
                = mnuAnalysisAcaOls.Available
                = bData;
            // ACA/HB additionally needs the ACA/HB license, with no sample exception, unlike the
            // CBC and CVA HB items.
            mnuAnalysisAcaHb.Available
                = bData
                && CGlobalVariables.Singleton.LicenseManager.IsAcaHbLicensed;

            bData = CGlobalVariables.Singleton.Study.CBCManager.Count > 0;
            // Latent class and HB items for CBC stay open without their licenses when the study
            // passes the sample CBC check. The other CBC items depend only on the study having CBC
            // exercises.
            var bIsSample = GlobalMethods.IsSampleCBCStudy(true);
            mnuAnalysisSeparatorCbc.Available
                = mnuAnalysisCBCOtherMethods.Available
                = mnuAnalysisCbcCountsReport.Available
                = mnuAnalysisCBCInteractionSearchTool.Available
                = mnuAnalysisCbcLogit.Available
                = bData;

            mnuAnalysisCbcLatentClass.Available
                = bData && (CGlobalVariables.Singleton.LicenseManager.IsCbcLcLicensed || bIsSample);
            mnuAnalysisCbcHb.Available
                = bData && (CGlobalVariables.Singleton.LicenseManager.IsCbcHbLicensed || bIsSample);

            bData = CGlobalVariables.Singleton.Study.CVAManager.Count > 0;
            // bIsSample is reused for CVA, so the HB item below uses the CVA sample result and not
            // the CBC one.
            bIsSample = GlobalMethods.IsSampleCVAStudy(true);
            mnuAnalysisSeparatorCva.Available
                = mnuAnalysisCVAOtherMethods.Available
                = mnuAnalysisCvaOls.Available
                = mnuAnalysisCvaMonoReg.Available
                = bData;

            mnuAnalysisCvaHb.Available = bData && (CGlobalVariables.Singleton.LicenseManager.IsCvaHbLicensed || bIsSample);

            // ACBC and MaxDiff items depend only on having exercises of that family, with no
            // license check here.
            bData = CGlobalVariables.Singleton.Study.AcbcManager.Count > 0;
            mnuAnalysisSeparatorAcbc.Available = mnuAnalysisAcbcCountsReport.Available
                = mnuAnalysisAcbcHb.Available = mnuAnalysisACBCOtherMethods.Available
                = mnuAnalysisAcbcMonoReg.Available = mnuAnalysisAcbcNoneThreshold.Available
                = mnuAnalysisACBCInteractionSearchTool.Available = bData;

            bData = CGlobalVariables.Singleton.Study.MaxDiffManager.Count > 0;
            mnuAnalysisSeparatorMaxDiff.Available = mnuAnalysisMaxDiffOtherMethods.Available
                = mnuAnalysisMaxDiffCounts.Available = mnuAnalysisMaxDiffAnalyzer.Available
                = mnuAnalysisMaxDiffScoresHB.Available = mnuAnalysisMaxDiffScoresLogit.Available
                = mnuAnalysisMaxDiffScoresLatentClass.Available = bData;

            // Keeps the MaxDiff result before bData is reused, because the separator below needs
            // both values.
            var bMaxDiffData = bData;

            bData = CGlobalVariables.Singleton.Study.AcbcManager.Count > 0
                || CGlobalVariables.Singleton.Study.ACAManager.Count > 0
                || CGlobalVariables.Singleton.Study.CBCManager.Count > 0
                || CGlobalVariables.Singleton.Study.CVAManager.Count > 0;

            // The online simulator is offered for ACBC, ACA, CBC or CVA exercises but not for
            // MaxDiff alone. Its separator still shows when only MaxDiff exists, e.g. a
            // MaxDiff-only study hides the simulator but keeps the separator.
            mnuAnalysisOnlineSimulator.Available = bData;
            separatorOnline.Available = bMaxDiffData || bData;

            // The verify form is refreshed only while it is open, so both forms reflect the same
            // study state.
            if (CGlobalVariables.Singleton.Study.StudyVerifyForm != null)
            {
                CGlobalVariables.Singleton.Study.StudyVerifyForm.UpdateMenuStatus();
            }

        }

        #endregion Methods
    }
}
