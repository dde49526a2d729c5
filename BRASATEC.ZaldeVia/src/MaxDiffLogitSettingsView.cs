using System.Windows.Forms;

using BRASATEC.Analysis;
using BRASATEC.Analysis.CBC;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The settings page of MaxDiff aggregate logit. Initialize shows a LogitProjectSettings;
    /// nothing is written until Save, which writes the fields into the settings object it is given
    /// (the manager also saves into a fresh object to tell whether the page is at its defaults).
    /// Whether the covariance matrix is shown is the manager's to read from
    /// chkDisplayCovarianceMatrix.
    /// </summary>
    public class MaxDiffLogitSettingsView : SettingsPageView
    {
        private static readonly BestWorstBuildOptions[] s_aeBestWorst = { BestWorstBuildOptions.Both, BestWorstBuildOptions.BestOnly, BestWorstBuildOptions.WorstOnly };
        private static readonly LogitReportDetail[] s_aeReportDetail = { LogitReportDetail.Standard, LogitReportDetail.Detailed, LogitReportDetail.Full };

        public CheckBox chkDisplayCovarianceMatrix;
        private readonly ComboBox cboBestWorst;
        private LogitProjectSettings m_oSettings;

        public MaxDiffLogitSettingsView()
        {
            WriteThrough = false;
            var oDefaults = new LogitProjectSettings();

            AddCaption("Estimation settings");
            SettingDefaults<int> oIterations = oDefaults.MaxIterationsDefaults;
            AddIntegerField("Maximum &iterations:", () => m_oSettings.MaxIterations, l => m_oSettings.MaxIterations = l,
                            oIterations.Minimum, oIterations.Maximum);
            SettingDefaults<double> oConvergence = oDefaults.ConvergenceLimitDefaults;
            AddDoubleField("&Convergence limit (log-likelihood):", () => m_oSettings.ConvergenceLimit, d => m_oSettings.ConvergenceLimit = d,
                           oConvergence.Minimum, oConvergence.Maximum);
            SettingDefaults<double> oStep = oDefaults.StepValueDefaults;
            AddDoubleField("&Step size:", () => m_oSettings.StepValue, d => m_oSettings.StepValue = d, oStep.Minimum, oStep.Maximum);
            cboBestWorst = AddChoiceField("&Best/worst answers used:", s_aeBestWorst, new[] { "Best and worst", "Best only", "Worst only" },
                                          () => m_oSettings.BestWorstTaskType, e => m_oSettings.BestWorstTaskType = e);

            AddCaption("Report");
            AddChoiceField("&Report detail:", s_aeReportDetail, new[] { "Standard", "Detailed", "Full" },
                           () => m_oSettings.ReportDetail, e => m_oSettings.ReportDetail = e);
            chkDisplayCovarianceMatrix = new CheckBox { AutoSize = true, Location = new System.Drawing.Point(8, NextTop), Text = "&Display the covariance matrix" };
            Controls.Add(chkDisplayCovarianceMatrix);
            NextTop += 26;
        }

        /// <summary>
        /// Shows the settings; the best/worst choice is offered only for exercises that ask for
        /// best and worst.
        /// </summary>
        public void Initialize(LogitProjectSettings oSettings, CMaxDiffExercise oExercise)
        {
            m_oSettings = oSettings;
            LoadValues();
            cboBestWorst.Enabled = oExercise.MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_AND_WORST;
        }

        public void Save(LogitProjectSettings oSettings)
        {
            LogitProjectSettings oShown = m_oSettings;
            m_oSettings = oSettings;
            SaveValues();
            // The choice is kept in the target even while it is not offered.
            if (!cboBestWorst.Enabled && oShown != null)
                oSettings.BestWorstTaskType = oShown.BestWorstTaskType;
            m_oSettings = oShown;
        }

        public bool Verify(ref string strMsg)
        {
            return VerifyValues(ref strMsg);
        }
    }
}
