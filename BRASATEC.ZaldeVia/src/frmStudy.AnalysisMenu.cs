/*
 * Handles the study window's life cycle and its Analysis and Compose menu commands. Loading
 * registers the form for study events and recent-file menu updates, then builds the study tree.
 * Closing undoes both registrations and closes the study, with a guard against re-entry. Each
 * analysis command creates a fresh analyzer and passes it to RunAnalysis together with a settings
 * kind, a compute caption and the exercise and analysis managers. RunAnalysis hands it to
 * HandleAnalysisClick and disposes it afterwards. The Compose commands open the lists and QA
 * settings dialogs and save the study afterwards, or preview the whole questionnaire from a
 * verified copy.
 */
using System;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The study window's handlers that the designer code (frmStudy.Designer.cs) wires and the MenuClick_
    /// methods call: loading and closing the window, and the Analysis menu.
    /// </summary>
    public partial class frmStudy
    {
        /// <summary>
        /// Tabs of the data management dialog opened by the Analysis settings commands.
        /// </summary>
        private const int DataManagementFiltersTab = 2;
        private const int DataManagementSegmentsTab = 3;

        #region Form Events

        /// <summary>
        /// The form is shown from its constructor, before CStudy keeps it as StudyForm, so the tree
        /// is filled here from the study itself. The form registers as event listener before CStudy
        /// sends NEW_STUDY, which sets the caption and the menus, and it registers its recent-file
        /// menu items with the manager that fills them.
        /// </summary>
        private void frmStudy_Load(object sender, EventArgs e)
        {
            Register();
            // The manager writes the registration id into the field through ref; FormClosed passes
            // the same field back to Unregister, so the two calls must stay paired.
            CGlobalVariables.Singleton.RecentlyUsedMenuManager.Register(this, ref m_lRecentlyUsedMenuID);

            CStudy oStudy = CGlobalVariables.Singleton.Study;
            this.Text = oStudy.Name;
            // The root node is added under the key m_strStudyKey before UpdateTreeView runs, which
            // is given the question manager's GetCiwSize().
            tvStudy.Nodes.Add(m_strStudyKey, "Study");
            UpdateTreeView(oStudy.QuestionManager.GetCiwSize());
            tvStudy.ExpandAll();
            // Menu states are set last, after the caption and tree reflect the current study.
            UpdateMenuStatus();
        }

        /// <summary>
        /// Closing the study window closes the study. CStudy.CloseStudy closes its StudyForm again,
        /// so the static flag keeps that second close from running this handler twice.
        /// </summary>
        private void frmStudy_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Set while this handler runs; a nested close coming from CloseStudy returns here at
            // once instead of unregistering and closing a second time.
            if (m_bStudyFormClosedEventExecuting)
            {
                return;
            }

            m_bStudyFormClosedEventExecuting = true;
            try
            {
                CGlobalVariables.Singleton.RecentlyUsedMenuManager.Unregister(ref m_lRecentlyUsedMenuID);
                Unregister();

                CStudy oStudy = CGlobalVariables.Singleton.Study;
                // The study is closed only when it still exists and this form is its StudyForm, so
                // a window that no longer belongs to the study does not close it.
                if (oStudy != null && oStudy.StudyForm == this)
                {
                    oStudy.CloseStudy();
                }
            }
            finally
            {
                // Cleared in finally so an exception during closing does not leave the flag set
                // and silently skip the handler for later windows.
                m_bStudyFormClosedEventExecuting = false;
            }
        }

        #endregion

        #region Analysis Menu Commands

        private void mnuAnalysisSettingsFilters_Click(object sender, EventArgs e)
        {
            // OpenDataManagementDialog opens the data management dialog at the given tab index,
            // here the filters tab.
            OpenDataManagementDialog(DataManagementFiltersTab);
        }

        private void mnuAnalysisSettingsSegments_Click(object sender, EventArgs e)
        {
            OpenDataManagementDialog(DataManagementSegmentsTab);
        }

        private void mnuAnalysisAcaHb_Click(object sender, EventArgs e)
        {
            // ACA, ACBC, CBC and CVA commands pass the same manager as both the exercise manager
            // and the analysis manager.
            RunAnalysis(new CAcaHb(), EAnalysisSettings.Enum.ACA_HB, "Prepare for ACA/HB Estimation",
                CGlobalVariables.Singleton.Study.ACAManager, CGlobalVariables.Singleton.Study.ACAManager);
        }

        private void mnuAnalysisAcaOls_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CAcaOls(), EAnalysisSettings.Enum.ACA_OLS, "Calculate",
                CGlobalVariables.Singleton.Study.ACAManager, CGlobalVariables.Singleton.Study.ACAManager);
        }

        private void mnuAnalysisAcbcCountsReport_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CAcbcCountsReport(), EAnalysisSettings.Enum.ACBC_COUNTS_REPORT, "Compute",
                CGlobalVariables.Singleton.Study.AcbcManager, CGlobalVariables.Singleton.Study.AcbcManager);
        }

        private void mnuAnalysisAcbcHb_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CAcbcHb(), EAnalysisSettings.Enum.ACBC_HB, "Calculate",
                CGlobalVariables.Singleton.Study.AcbcManager, CGlobalVariables.Singleton.Study.AcbcManager);
        }

        private void mnuAnalysisAcbcMonoReg_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CAcbcMonoReg(), EAnalysisSettings.Enum.ACBC_MONOREG, "Calculate",
                CGlobalVariables.Singleton.Study.AcbcManager, CGlobalVariables.Singleton.Study.AcbcManager);
        }

        private void mnuAnalysisAcbcNoneThreshold_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CAcbcNoneThreshold(), EAnalysisSettings.Enum.ACBC_NONE_THRESHOLD, "Estimate",
                CGlobalVariables.Singleton.Study.AcbcManager, CGlobalVariables.Singleton.Study.AcbcManager);
        }

        private void mnuAnalysisACBCInteractionSearchTool_Click(object sender, EventArgs e)
        {
            // The same analyzer class serves ACBC and CBC; only the settings kind and the managers
            // passed differ.
            RunAnalysis(new CInteractionSearchTool(), EAnalysisSettings.Enum.ACBC_INTERACTION_SEARCH, "Search",
                CGlobalVariables.Singleton.Study.AcbcManager, CGlobalVariables.Singleton.Study.AcbcManager);
        }

        private void mnuAnalysisCBCInteractionSearchTool_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CInteractionSearchTool(), EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH, "Search",
                CGlobalVariables.Singleton.Study.CBCManager, CGlobalVariables.Singleton.Study.CBCManager);
        }

        private void mnuAnalysisCbcCountsReport_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CCBCCounts(), EAnalysisSettings.Enum.CBC_COUNTS, "Compute",
                CGlobalVariables.Singleton.Study.CBCManager, CGlobalVariables.Singleton.Study.CBCManager);
        }

        private void mnuAnalysisCbcHb_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CCBCHb(), EAnalysisSettings.Enum.CBC_HB, "Calculate",
                CGlobalVariables.Singleton.Study.CBCManager, CGlobalVariables.Singleton.Study.CBCManager);
        }

        private void mnuAnalysisCbcLatentClass_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CCBCLatentClass(), EAnalysisSettings.Enum.CBC_LATENTCLASS, "Calculate",
                CGlobalVariables.Singleton.Study.CBCManager, CGlobalVariables.Singleton.Study.CBCManager);
        }

        private void mnuAnalysisCbcLogit_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CCBCLogit(), EAnalysisSettings.Enum.CBC_LOGIT, "Calculate",
                CGlobalVariables.Singleton.Study.CBCManager, CGlobalVariables.Singleton.Study.CBCManager);
        }

        private void mnuAnalysisCvaHb_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CCvaHb(), EAnalysisSettings.Enum.CVA_HB, "Calculate",
                CGlobalVariables.Singleton.Study.CVAManager, CGlobalVariables.Singleton.Study.CVAManager);
        }

        private void mnuAnalysisCvaMonoReg_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CCvaMonoReg(), EAnalysisSettings.Enum.CVA_MONOREG, "Calculate",
                CGlobalVariables.Singleton.Study.CVAManager, CGlobalVariables.Singleton.Study.CVAManager);
        }

        private void mnuAnalysisCvaOls_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CCvaOls(), EAnalysisSettings.Enum.CVA_OLS, "Calculate",
                CGlobalVariables.Singleton.Study.CVAManager, CGlobalVariables.Singleton.Study.CVAManager);
        }

        private void mnuAnalysisMaxDiffCounts_Click(object sender, EventArgs e)
        {
            // MaxDiff commands differ from the others by passing MaxDiffManager as exercise
            // manager and MaxDiffAnaManager as analysis manager.
            RunAnalysis(new CMaxDiffCounts(), EAnalysisSettings.Enum.MAXDIFF_COUNTS, "Compute",
                CGlobalVariables.Singleton.Study.MaxDiffManager, CGlobalVariables.Singleton.Study.MaxDiffAnaManager);
        }

        /// <summary>
        /// The HB item (mnuAnalysisMaxDiffScoresHB) is wired to this handler.
        /// </summary>
        private void mnuAnalysisMaxDiffScores_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CMaxDiffScoresHB(), EAnalysisSettings.Enum.MAXDIFF_HB, "Calculate",
                CGlobalVariables.Singleton.Study.MaxDiffManager, CGlobalVariables.Singleton.Study.MaxDiffAnaManager);
        }

        private void mnuAnalysisMaxDiffScoresLogit_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CMaxDiffScoresLogit(), EAnalysisSettings.Enum.MAXDIFF_LOGIT, "Calculate",
                CGlobalVariables.Singleton.Study.MaxDiffManager, CGlobalVariables.Singleton.Study.MaxDiffAnaManager);
        }

        private void mnuAnalysisMaxDiffScoresLatentClass_Click(object sender, EventArgs e)
        {
            RunAnalysis(new CMaxDiffLatentClass(), EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS, "Calculate",
                CGlobalVariables.Singleton.Study.MaxDiffManager, CGlobalVariables.Singleton.Study.MaxDiffAnaManager);
        }

        private void mnuAnalysisOnlineSimulator_Click(object sender, EventArgs e)
        {
            // The menu item's own text becomes the message, so renaming the item changes the
            // message too.
            ShowCommandNotAvailable(mnuAnalysisOnlineSimulator.Text);
        }

        private void mnuAnalysisMaxDiffAnalyzer_Click(object sender, EventArgs e)
        {
            ShowCommandNotAvailable(mnuAnalysisMaxDiffAnalyzer.Text);
        }

        #endregion

        #region Compose Menu Commands

        /// <summary>
        /// The lists screen edits the study's lists in place, so the study is saved when it closes.
        /// </summary>
        private void mnuComposeLists_Click(object sender, EventArgs e)
        {
            using (var frm = new ListsForm { Study = CGlobalVariables.Singleton.Study })
            {
                frm.ShowDialog(CGlobalVariables.Singleton.FrmApp);
            }
            // The save runs however the dialog was closed, because the lists were already changed
            // in place.
            new CStudyFile().Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);
            CGlobalVariables.Singleton.Study.UpdateTreeView();
            // The tree and the language authoring variables are refreshed after the save so they
            // show the edited lists.
            CGlobalVariables.Singleton.LanguageAuthoringVariables.RefreshVariables();
        }

        /// <summary>
        /// Previews the whole questionnaire from a preview copy of the study, as the question
        /// screens preview a question. A copy with errors shows them instead.
        /// </summary>
        private void mnuComposePreview_Click(object sender, EventArgs e)
        {
            try
            {
                CStudy oStudy = CGlobalVariables.Singleton.Study;
                // Questions are added as clones, so the preview work in PreparePreviewStudy and
                // verification never touches the open study's own question objects.
                CStudy oPreviewStudy = oStudy.GetPreviewClone();
                oPreviewStudy.Name = oStudy.Name;
                foreach (IQuestion oQuestion in oStudy.QuestionManager)
                {
                    oPreviewStudy.QuestionManager.Add(oQuestion.Clone());
                }
                oPreviewStudy.PreparePreviewStudy(oStudy);

                CVerifyResultCollection oVerifyResults;
                if (!oPreviewStudy.StudyVerify(out oVerifyResults))
                {
                    // A false result ends the command here without a message.
                    return;
                }
                // Only errors block the preview; results without errors fall through to
                // PreviewStudy.
                if (oVerifyResults.ErrorCount > 0)
                {
                    oPreviewStudy.ShowVerifyForm(oVerifyResults, false, false, null, null);
                    return;
                }

                new CPreviewManager().PreviewStudy(oPreviewStudy, EPreviewType.Enum.STUDY, 1, "", 0);
            }
            catch (Exception ex)
            {
                // Any exception from cloning, verifying or previewing is shown here instead of
                // leaving the handler.
                MessageBox.Show(this, "The following preview error occurred:\n\n" + ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Questionnaire Access and Passwords; OK saves the study.
        /// </summary>
        private void mnuComposeQASettings_Click(object sender, EventArgs e)
        {
            using (var dlg = new QASettingsForm(CGlobalVariables.Singleton.Study))
            {
                // Only OK saves; after Cancel the study file is left as it was.
                if (dlg.ShowDialog(CGlobalVariables.Singleton.FrmApp) == DialogResult.OK)
                {
                    new CStudyFile().Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Hands the analyzer to HandleAnalysisClick, which checks the study, shows the analysis
        /// dialog that runs it and saves the study. Analyzers that hold resources are disposed
        /// afterwards.
        /// </summary>
        private void RunAnalysis(IAnalyzer oAnalyzer, EAnalysisSettings.Enum enumSettingsUI, string strComputeCaption,
            IExerciseManager oExMgr, IAnaManager oAnaMgr)
        {
            // Each click creates a new analyzer, so disposing it in finally, even when
            // HandleAnalysisClick throws, never affects a later run.
            try
            {
                // The dialog caption comes from GetAnalysisCaption for the settings kind;
                // strComputeCaption is passed on unchanged.
                HandleAnalysisClick(oAnalyzer, GetAnalysisCaption(enumSettingsUI), strComputeCaption, enumSettingsUI, oExMgr, oAnaMgr);
            }
            finally
            {
                (oAnalyzer as IDisposable)?.Dispose();
            }
        }

        private void ShowCommandNotAvailable(string strCommand)
        {
            // Removing "&" drops the mnemonic marker and TrimEnd drops trailing dots, so "&Online
            // Simulator..." becomes "Online Simulator is not available in this version."
            MessageBox.Show(this, strCommand.Replace("&", "").TrimEnd('.') + " is not available in this version.",
                "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #endregion
    }
}
