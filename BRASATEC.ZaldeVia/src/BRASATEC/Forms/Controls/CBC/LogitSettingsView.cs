/*
 * Edits the LogitProjectSettings given to Initialize in place; each control writes its setting as
 * soon as it changes. Initialize loads the controls with m_bLoading set, so the change handlers it
 * triggers do not write back. The two text fields are checked when they lose focus: a value that
 * parses in the current culture and lies within the setting's limits is stored. Whatever was
 * typed, the field is then rewritten from the stored setting.
 */
#region using

using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using BRASATEC.Analysis;
using BRASATEC.Analysis.CBC;

#endregion

namespace BRASATEC.Forms.Controls.CBC
{
    /// <summary>
    /// Edits the settings of a CBC aggregate logit run in place: iterations, convergence limit,
    /// step, the none alternative, the report detail and, for best/worst tasks, which answers are
    /// used. A value outside its allowed range is not taken; the field shows the setting again.
    /// </summary>
    public class LogitSettingsView : UserControl
    {
        #region Members

        /// <summary>
        /// Map combo indexes to setting values; each order must match the items added to its combo
        /// in InitializeComponent.
        /// </summary>
        private static readonly BestWorstBuildOptions[] s_aeBestWorst = { BestWorstBuildOptions.Both, BestWorstBuildOptions.BestOnly, BestWorstBuildOptions.WorstOnly };
        private static readonly LogitReportDetail[] s_aeReportDetail = { LogitReportDetail.Standard, LogitReportDetail.Detailed, LogitReportDetail.Full };

        private Label lblMaxIterations;
        private NumericUpDown numMaxIterations;
        private Label lblConvergenceLimit;
        private TextBox txtConvergenceLimit;
        private Label lblStepValue;
        private TextBox txtStepValue;
        private CheckBox chkEstimateNone;
        private Label lblReportDetail;
        private ComboBox cboReportDetail;
        private Label lblBestWorst;
        private ComboBox cboBestWorst;

        private LogitProjectSettings m_oSettings;
        /// <summary>
        /// True only while Initialize fills the controls; every change handler checks it so loading
        /// does not write into the settings.
        /// </summary>
        private bool m_bLoading;

        #endregion

        public LogitSettingsView()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Offers the choice of best/worst answers (only best/worst tasks have it).
        /// </summary>
        public bool BestWorstEnabled
        {
            get { return cboBestWorst.Enabled; }
            set
            {
                // The label is enabled and disabled with the combo so the pair looks consistent.
                cboBestWorst.Enabled = value;
                lblBestWorst.Enabled = value;
            }
        }

        #endregion

        #region Methods

        public void Initialize(LogitProjectSettings oSettings)
        {
            m_oSettings = oSettings;
            m_bLoading = true;

            SettingDefaults<int> oIterations = oSettings.MaxIterationsDefaults;
            numMaxIterations.Minimum = oIterations.Minimum;
            numMaxIterations.Maximum = oIterations.Maximum;
            // The shown value is clamped into the allowed range, since NumericUpDown rejects
            // values outside it. With limits 1 to 1000, a stored 5000 shows as 1000, but
            // m_bLoading keeps 5000 in the settings until the user changes the field.
            numMaxIterations.Value = Math.Max(oIterations.Minimum, Math.Min(oIterations.Maximum, oSettings.MaxIterations));
            txtConvergenceLimit.Text = oSettings.ConvergenceLimit.ToString(CultureInfo.CurrentCulture);
            txtStepValue.Text = oSettings.StepValue.ToString(CultureInfo.CurrentCulture);
            chkEstimateNone.Checked = oSettings.EstimateNoneIfPresent;
            // A value not in the map gives IndexOf = -1, and Math.Max turns it into 0 so the first
            // entry is shown.
            cboReportDetail.SelectedIndex = Math.Max(0, Array.IndexOf(s_aeReportDetail, oSettings.ReportDetail));
            cboBestWorst.SelectedIndex = Math.Max(0, Array.IndexOf(s_aeBestWorst, oSettings.BestWorstTaskType));

            m_bLoading = false;
        }

        private void numMaxIterations_ValueChanged(object sender, EventArgs e)
        {
            if (!m_bLoading && m_oSettings != null)
                m_oSettings.MaxIterations = (int)numMaxIterations.Value;
        }

        /// <summary>
        /// An unparseable or out-of-range entry leaves the setting unchanged, and the final line
        /// replaces the text with the stored value. Typing "abc" therefore shows the previous limit
        /// again.
        /// </summary>
        private void txtConvergenceLimit_Validating(object sender, EventArgs e)
        {
            if (m_oSettings == null)
                return;
            double dValue;
            SettingDefaults<double> oDefaults = m_oSettings.ConvergenceLimitDefaults;
            if (TryParseInRange(txtConvergenceLimit.Text, oDefaults, out dValue))
                m_oSettings.ConvergenceLimit = dValue;
            txtConvergenceLimit.Text = m_oSettings.ConvergenceLimit.ToString(CultureInfo.CurrentCulture);
        }

        private void txtStepValue_Validating(object sender, EventArgs e)
        {
            if (m_oSettings == null)
                return;
            double dValue;
            SettingDefaults<double> oDefaults = m_oSettings.StepValueDefaults;
            if (TryParseInRange(txtStepValue.Text, oDefaults, out dValue))
                m_oSettings.StepValue = dValue;
            txtStepValue.Text = m_oSettings.StepValue.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Both limits are inclusive, and the text is parsed with the current culture, which is the
        /// culture used to show the values.
        /// </summary>
        private static bool TryParseInRange(string strText, SettingDefaults<double> oDefaults, out double dValue)
        {
            return double.TryParse(strText, NumberStyles.Float, CultureInfo.CurrentCulture, out dValue)
                && dValue >= oDefaults.Minimum && dValue <= oDefaults.Maximum;
        }

        /// <summary>
        /// Each change handler writes to the settings only after loading ends and, for combos, only
        /// when an item is selected.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMaxIterations = new Label();
            this.numMaxIterations = new NumericUpDown();
            this.lblConvergenceLimit = new Label();
            this.txtConvergenceLimit = new TextBox();
            this.lblStepValue = new Label();
            this.txtStepValue = new TextBox();
            this.chkEstimateNone = new CheckBox();
            this.lblReportDetail = new Label();
            this.cboReportDetail = new ComboBox();
            this.lblBestWorst = new Label();
            this.cboBestWorst = new ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.numMaxIterations)).BeginInit();
            this.SuspendLayout();

            this.lblMaxIterations.AutoSize = true;
            this.lblMaxIterations.Location = new Point(8, 10);
            this.lblMaxIterations.Text = "Maximum &iterations:";
            this.numMaxIterations.Location = new Point(240, 8);
            this.numMaxIterations.Size = new Size(100, 20);
            this.numMaxIterations.ValueChanged += new EventHandler(this.numMaxIterations_ValueChanged);

            this.lblConvergenceLimit.AutoSize = true;
            this.lblConvergenceLimit.Location = new Point(8, 38);
            this.lblConvergenceLimit.Text = "&Convergence limit (log-likelihood):";
            this.txtConvergenceLimit.Location = new Point(240, 35);
            this.txtConvergenceLimit.Size = new Size(100, 20);
            this.txtConvergenceLimit.Validating += new System.ComponentModel.CancelEventHandler(this.txtConvergenceLimit_Validating);

            this.lblStepValue.AutoSize = true;
            this.lblStepValue.Location = new Point(8, 66);
            this.lblStepValue.Text = "&Step size:";
            this.txtStepValue.Location = new Point(240, 63);
            this.txtStepValue.Size = new Size(100, 20);
            this.txtStepValue.Validating += new System.ComponentModel.CancelEventHandler(this.txtStepValue_Validating);

            this.chkEstimateNone.AutoSize = true;
            this.chkEstimateNone.Location = new Point(8, 92);
            this.chkEstimateNone.Text = "Estimate the &none parameter if present";
            this.chkEstimateNone.CheckedChanged += (s, e) =>
            {
                if (!m_bLoading && m_oSettings != null)
                    m_oSettings.EstimateNoneIfPresent = chkEstimateNone.Checked;
            };

            this.lblReportDetail.AutoSize = true;
            this.lblReportDetail.Location = new Point(8, 122);
            this.lblReportDetail.Text = "&Report detail:";
            this.cboReportDetail.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboReportDetail.Location = new Point(240, 119);
            this.cboReportDetail.Size = new Size(150, 21);
            this.cboReportDetail.Items.AddRange(new object[] { "Standard", "Detailed", "Full" });
            this.cboReportDetail.SelectedIndexChanged += (s, e) =>
            {
                if (!m_bLoading && m_oSettings != null && cboReportDetail.SelectedIndex >= 0)
                    m_oSettings.ReportDetail = s_aeReportDetail[cboReportDetail.SelectedIndex];
            };

            this.lblBestWorst.AutoSize = true;
            this.lblBestWorst.Location = new Point(8, 150);
            this.lblBestWorst.Text = "&Best/worst answers used:";
            this.cboBestWorst.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboBestWorst.Location = new Point(240, 147);
            this.cboBestWorst.Size = new Size(150, 21);
            this.cboBestWorst.Items.AddRange(new object[] { "Best and worst", "Best only", "Worst only" });
            this.cboBestWorst.SelectedIndexChanged += (s, e) =>
            {
                if (!m_bLoading && m_oSettings != null && cboBestWorst.SelectedIndex >= 0)
                    m_oSettings.BestWorstTaskType = s_aeBestWorst[cboBestWorst.SelectedIndex];
            };

            this.Controls.Add(this.lblMaxIterations);
            this.Controls.Add(this.numMaxIterations);
            this.Controls.Add(this.lblConvergenceLimit);
            this.Controls.Add(this.txtConvergenceLimit);
            this.Controls.Add(this.lblStepValue);
            this.Controls.Add(this.txtStepValue);
            this.Controls.Add(this.chkEstimateNone);
            this.Controls.Add(this.lblReportDetail);
            this.Controls.Add(this.cboReportDetail);
            this.Controls.Add(this.lblBestWorst);
            this.Controls.Add(this.cboBestWorst);
            this.Size = new Size(390, 180);
            ((System.ComponentModel.ISupportInitialize)(this.numMaxIterations)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
