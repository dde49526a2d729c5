/*
 * Binds three foldable sections (covariates, priors, custom prior covariance matrix) to the
 * CHbSettings passed to Initialize, writing each edit into it as soon as the control's event
 * fires. RefreshDisplay copies the settings into the controls under m_bLoading, so the change
 * handlers do not write those values straight back. The prior covariance grid is filled from, and
 * saved to, a flat row-major array of VariableCount × VariableCount values. Refresh raises
 * RefreshCovariates first so the owner can reload the covariates, then redraws from the settings.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using BRASATEC.Data.HB;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The advanced page of HB: covariates (which respondent variables enter the upper-level
    /// model), the priors (degrees of freedom and variance) and an optional custom prior
    /// covariance matrix. Each of the three sections can be folded away. Edits go straight into
    /// the CHbSettings given to Initialize. The Refresh button asks the owner (RefreshCovariates)
    /// to read the covariates from the data again, then shows them.
    /// </summary>
    public class HBCovariatesSettings : UserControl
    {
        private FlowLayoutPanel pnlSections;
        private CheckBox chkCovariatesHeader;
        private Panel pnlCovariates;
        private CheckBox chkUseCovariates;
        private CheckedListBox lstCovariates;
        private Button cmdRefresh;
        private CheckBox chkPriorAlphaHeader;
        private Panel pnlPriorAlpha;
        private TextBox txtDegreesOfFreedom;
        private TextBox txtPriorVariance;
        private CheckBox chkPriorCovHeader;
        private Panel pnlPriorCov;
        private CheckBox chkUseCustomPriorCov;
        private DataGridView grdPriorCov;

        /// <summary>
        /// Null until Initialize; every handler and RefreshDisplay return early while it is null.
        /// </summary>
        private CHbSettings m_oSettings;
        private EAnalysisSettings.Enum m_enumSettings;
        /// <summary>
        /// True only while RefreshDisplay fills the controls; the CheckedChanged and ItemCheck
        /// handlers skip writing to the settings while it is set.
        /// </summary>
        private bool m_bLoading;

        public event EventHandler RefreshCovariates;

        public HBCovariatesSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Inverted header state: true when the header checkbox is unchecked, which hides the
        /// section's panel through the handler added in NewSectionHeader.
        /// </summary>
        public bool CovariatesClosed
        {
            get { return !chkCovariatesHeader.Checked; }
            set { chkCovariatesHeader.Checked = !value; }
        }

        public bool PriorAlphaClosed
        {
            get { return !chkPriorAlphaHeader.Checked; }
            set { chkPriorAlphaHeader.Checked = !value; }
        }

        public bool PriorCovMatrixClosed
        {
            get { return !chkPriorCovHeader.Checked; }
            set { chkPriorCovHeader.Checked = !value; }
        }

        public void Initialize(CHbSettings oSettings, EAnalysisSettings.Enum enumSettings)
        {
            m_enumSettings = enumSettings;
            m_oSettings = oSettings;
            RefreshDisplay();
        }

        /// <summary>
        /// False when Initialize has not been called; otherwise defers to the settings' own
        /// advanced-default test.
        /// </summary>
        public bool IsModified()
        {
            return m_oSettings != null && !m_oSettings.IsAdvancedDefault();
        }

        /// <summary>
        /// Shows the settings again (after a reset or after the covariates were read anew).
        /// </summary>
        public void RefreshDisplay()
        {
            if (m_oSettings == null)
                return;
            m_bLoading = true;

            AlphaMatrixInfo oMatrix = m_oSettings.CovariatesSettings.AlphaMatrixInfo;
            // Only LOADED_FILE counts as using covariates; any other alpha-matrix type leaves the
            // box unchecked.
            chkUseCovariates.Checked = oMatrix.XmlType == AlphaMatrixType.LOADED_FILE;
            lstCovariates.Items.Clear();
            // A null covariate array is treated as empty, so the list just stays blank.
            foreach (CovariateVariableInfo oCovariate in oMatrix.XmlCovariates ?? new CovariateVariableInfo[0])
                lstCovariates.Items.Add(oCovariate.Label, oCovariate.Include);
            lstCovariates.Enabled = chkUseCovariates.Checked;

            txtDegreesOfFreedom.Text = m_oSettings.CovariatesSettings.PriorDegreesOfFreedom.Value.ToString(CultureInfo.CurrentCulture);
            txtPriorVariance.Text = m_oSettings.CovariatesSettings.PriorVariance.Value.ToString(CultureInfo.CurrentCulture);

            chkUseCustomPriorCov.Checked = m_oSettings.UseCustomPriorCovarianceMatrix.Value;
            FillPriorCovGrid();

            m_bLoading = false;
        }

        private void FillPriorCovGrid()
        {
            // Cell (i, j) maps to Matrix[i * n + j]. For example, with n = 3, row 1 column 2 is
            // Matrix[5].
            PriorCovarianceMatrixInfo oPrior = m_oSettings.PriorCovarianceMatrixInfo;
            int n = oPrior.VariableCount;
            grdPriorCov.Rows.Clear();
            grdPriorCov.Columns.Clear();
            for (int j = 0; j < n; j++)
                grdPriorCov.Columns.Add("c" + j, (j + 1).ToString(CultureInfo.CurrentCulture));
            // A missing matrix, or one whose length is not n * n, is shown as the identity (1.0 on
            // the diagonal, 0.0 elsewhere) rather than partly filled.
            bool bEntered = oPrior.Matrix != null && oPrior.Matrix.Length == n * n;
            for (int i = 0; i < n; i++)
            {
                var aoRow = new object[n];
                for (int j = 0; j < n; j++)
                    aoRow[j] = bEntered ? oPrior.Matrix[i * n + j] : (i == j ? 1.0 : 0.0);
                grdPriorCov.Rows.Add(aoRow);
                grdPriorCov.Rows[i].HeaderCell.Value = (i + 1).ToString(CultureInfo.CurrentCulture);
            }
            grdPriorCov.Enabled = chkUseCustomPriorCov.Checked;
        }

        private void chkUseCovariates_CheckedChanged(object sender, EventArgs e)
        {
            // The list's enabled state follows the box even during loading; only the write to the
            // settings is skipped.
            lstCovariates.Enabled = chkUseCovariates.Checked;
            if (m_bLoading || m_oSettings == null)
                return;
            // Unchecking restores the settings' default alpha-matrix type, not a fixed type.
            m_oSettings.CovariatesSettings.AlphaMatrixInfo.XmlType = chkUseCovariates.Checked
                ? AlphaMatrixType.LOADED_FILE : m_oSettings.CovariatesSettings.AlphaMatrixTypeDefault;
        }

        private void lstCovariates_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (m_bLoading || m_oSettings == null)
                return;
            // e.Index is the list position, which matches the XmlCovariates order used when
            // RefreshDisplay filled the list.
            m_oSettings.CovariatesSettings.AlphaMatrixInfo.XmlCovariates[e.Index].Include = e.NewValue == CheckState.Checked;
        }

        private void cmdRefresh_Click(object sender, EventArgs e)
        {
            // The owner's handler runs first so the settings hold the freshly read covariates
            // before RefreshDisplay redraws them.
            if (RefreshCovariates != null)
                RefreshCovariates(this, EventArgs.Empty);
            RefreshDisplay();
        }

        private void txtDegreesOfFreedom_Validating(object sender, EventArgs e)
        {
            int lValue;
            if (m_oSettings == null)
                return;
            // Text that does not parse as a current-culture integer leaves the setting unchanged.
            if (int.TryParse(txtDegreesOfFreedom.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out lValue))
                m_oSettings.CovariatesSettings.PriorDegreesOfFreedom.Value = lValue;
            // The box is always rewritten from the setting, so rejected text reverts and accepted
            // text is shown in the setting's own formatting.
            txtDegreesOfFreedom.Text = m_oSettings.CovariatesSettings.PriorDegreesOfFreedom.Value.ToString(CultureInfo.CurrentCulture);
        }

        private void txtPriorVariance_Validating(object sender, EventArgs e)
        {
            double dValue;
            if (m_oSettings == null)
                return;
            // Same pattern as the degrees of freedom box, but any current-culture floating-point
            // number is accepted.
            if (double.TryParse(txtPriorVariance.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out dValue))
                m_oSettings.CovariatesSettings.PriorVariance.Value = dValue;
            txtPriorVariance.Text = m_oSettings.CovariatesSettings.PriorVariance.Value.ToString(CultureInfo.CurrentCulture);
        }

        private void chkUseCustomPriorCov_CheckedChanged(object sender, EventArgs e)
        {
            grdPriorCov.Enabled = chkUseCustomPriorCov.Checked;
            if (m_bLoading || m_oSettings == null)
                return;
            m_oSettings.UseCustomPriorCovarianceMatrix.Value = chkUseCustomPriorCov.Checked;
        }

        /// <summary>
        /// Writes the whole grid back as the matrix, row by row. A cell that is not a number shows
        /// its stored value again.
        /// </summary>
        private void grdPriorCov_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (m_oSettings == null)
                return;
            PriorCovarianceMatrixInfo oPrior = m_oSettings.PriorCovarianceMatrixInfo;
            int n = oPrior.VariableCount;
            // Every cell is written back, not only the edited one, so the stored array always has
            // exactly n * n entries after an edit.
            var adMatrix = new double[n * n];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                {
                    double dValue;
                    object oValue = grdPriorCov.Rows[i].Cells[j].Value;
                    if (!double.TryParse(Convert.ToString(oValue, CultureInfo.CurrentCulture), NumberStyles.Float, CultureInfo.CurrentCulture, out dValue))
                    {
                        // The fallback uses the same rule as FillPriorCovGrid: the stored value
                        // when the array fits, otherwise the identity entry.
                        dValue = oPrior.Matrix != null && oPrior.Matrix.Length == n * n ? oPrior.Matrix[i * n + j] : (i == j ? 1.0 : 0.0);
                        grdPriorCov.Rows[i].Cells[j].Value = dValue;
                    }
                    adMatrix[i * n + j] = dValue;
                }
            oPrior.Matrix = adMatrix;
        }

        private static CheckBox NewSectionHeader(string strText, Panel pnlSection)
        {
            // Starts checked, so every section begins open; the handler is attached after this, so
            // creation does not fire it.
            var chk = new CheckBox { Appearance = Appearance.Button, Text = strText, Width = 440, TextAlign = ContentAlignment.MiddleLeft, Checked = true };
            chk.CheckedChanged += (s, e) => pnlSection.Visible = chk.Checked;
            return chk;
        }

        private void InitializeComponent()
        {
            this.pnlSections = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };

            this.pnlCovariates = new Panel { Size = new Size(440, 200) };
            this.chkCovariatesHeader = NewSectionHeader("Covariates", this.pnlCovariates);
            this.chkUseCovariates = new CheckBox { AutoSize = true, Location = new Point(8, 4), Text = "&Use covariates" };
            this.chkUseCovariates.CheckedChanged += new EventHandler(this.chkUseCovariates_CheckedChanged);
            this.lstCovariates = new CheckedListBox { Location = new Point(8, 28), Size = new Size(330, 160), CheckOnClick = true };
            this.lstCovariates.ItemCheck += new ItemCheckEventHandler(this.lstCovariates_ItemCheck);
            this.cmdRefresh = new Button { Location = new Point(346, 28), Size = new Size(75, 23), Text = "&Refresh" };
            this.cmdRefresh.Click += new EventHandler(this.cmdRefresh_Click);
            this.pnlCovariates.Controls.AddRange(new Control[] { this.chkUseCovariates, this.lstCovariates, this.cmdRefresh });

            this.pnlPriorAlpha = new Panel { Size = new Size(440, 64) };
            this.chkPriorAlphaHeader = NewSectionHeader("Priors", this.pnlPriorAlpha);
            this.txtDegreesOfFreedom = new TextBox { Location = new Point(240, 4), Size = new Size(100, 20) };
            this.txtDegreesOfFreedom.Validating += new System.ComponentModel.CancelEventHandler(this.txtDegreesOfFreedom_Validating);
            this.txtPriorVariance = new TextBox { Location = new Point(240, 32), Size = new Size(100, 20) };
            this.txtPriorVariance.Validating += new System.ComponentModel.CancelEventHandler(this.txtPriorVariance_Validating);
            this.pnlPriorAlpha.Controls.AddRange(new Control[]
            {
                new Label { AutoSize = true, Location = new Point(8, 7), Text = "Prior &degrees of freedom:" }, this.txtDegreesOfFreedom,
                new Label { AutoSize = true, Location = new Point(8, 35), Text = "Prior &variance:" }, this.txtPriorVariance
            });

            this.pnlPriorCov = new Panel { Size = new Size(440, 200) };
            this.chkPriorCovHeader = NewSectionHeader("Prior covariance matrix", this.pnlPriorCov);
            this.chkUseCustomPriorCov = new CheckBox { AutoSize = true, Location = new Point(8, 4), Text = "Use a &custom prior covariance matrix" };
            this.chkUseCustomPriorCov.CheckedChanged += new EventHandler(this.chkUseCustomPriorCov_CheckedChanged);
            this.grdPriorCov = new DataGridView { Location = new Point(8, 28), Size = new Size(420, 165), AllowUserToAddRows = false, AllowUserToDeleteRows = false };
            this.grdPriorCov.CellEndEdit += new DataGridViewCellEventHandler(this.grdPriorCov_CellEndEdit);
            this.pnlPriorCov.Controls.AddRange(new Control[] { this.chkUseCustomPriorCov, this.grdPriorCov });

            this.pnlSections.Controls.AddRange(new Control[]
            {
                this.chkCovariatesHeader, this.pnlCovariates,
                this.chkPriorAlphaHeader, this.pnlPriorAlpha,
                this.chkPriorCovHeader, this.pnlPriorCov
            });
            this.Controls.Add(this.pnlSections);
            this.Size = new Size(460, 560);
        }
    }
}
