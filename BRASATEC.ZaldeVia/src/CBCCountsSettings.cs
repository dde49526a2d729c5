/*
 * Binds check boxes, a spinner and a drop-down to a CCbcCountsReportSettings object. Initialize
 * copies the settings into the controls with m_bLoading set, so the change handlers ignore the
 * events raised by that loading. After that, every handler writes its change straight back into
 * the settings. Until Initialize has been called, the handlers do nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using BRASATEC.Analysis.CBC;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The advanced page of CBC counts: which levels of analysis (one-way, two-way, three-way
    /// counts) are reported, the decimal precision and, for best/worst exercises, which answers
    /// are counted. Edits go straight into the CCbcCountsReportSettings given to Initialize.
    /// </summary>
    public class CBCCountsSettings : UserControl
    {
        /// <summary>
        /// The position in this array matches the item order in cboBestWorst, so SelectedIndex maps
        /// directly to an enum value; reordering either one breaks that mapping.
        /// </summary>
        private static readonly BestWorstBuildOptions[] s_aeBestWorst = { BestWorstBuildOptions.RANKINGS, BestWorstBuildOptions.BestOnly, BestWorstBuildOptions.WorstOnly, BestWorstBuildOptions.Both };

        private GroupBox grpLevels;
        private CheckBox chkOneWay;
        private CheckBox chkTwoWay;
        private CheckBox chkThreeWay;
        private Label lblPrecision;
        private NumericUpDown numPrecision;
        private Label lblBestWorst;
        private ComboBox cboBestWorst;

        private CCbcCountsReportSettings m_oSettings;
        /// <summary>
        /// True only while Initialize fills the controls.
        /// </summary>
        private bool m_bLoading;

        public CBCCountsSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Offers the choice of best/worst answers (only best/worst exercises have it).
        /// </summary>
        public bool BestWorstEnabled
        {
            get { return cboBestWorst.Enabled; }
            set
            {
                cboBestWorst.Enabled = value;
                lblBestWorst.Enabled = value;
            }
        }

        public void Initialize(CCbcCountsReportSettings oSettings)
        {
            m_oSettings = oSettings;
            m_bLoading = true;

            chkOneWay.Checked = oSettings.LevelsOfAnalysis.Exists(1);
            chkTwoWay.Checked = oSettings.LevelsOfAnalysis.Exists(2);
            chkThreeWay.Checked = oSettings.LevelsOfAnalysis.Exists(3);
            // Clamps the value to the spinner's 0 to 10 range; a setting of 12 shows as 10. The
            // settings keep 12 until the user changes the value, because the handler is muted
            // while loading.
            numPrecision.Value = Math.Max(numPrecision.Minimum, Math.Min(numPrecision.Maximum, oSettings.Precision));
            // A value missing from the array gives -1, so the first item is shown and the setting
            // itself is left as it is.
            cboBestWorst.SelectedIndex = Math.Max(0, Array.IndexOf(s_aeBestWorst, oSettings.BestWorstTaskType));

            m_bLoading = false;
        }

        /// <summary>
        /// Adds or removes one level of analysis as its box is ticked. The page's Verify asks for
        /// at least one level before it can be left.
        /// </summary>
        private void SetLevel(int lLevel, bool bOn)
        {
            if (m_bLoading || m_oSettings == null)
                return;
            // A negative index means the level is absent; adding only when absent and removing
            // only when present keeps each level in the list at most once.
            int lIndex = m_oSettings.LevelsOfAnalysis.Find(lLevel);
            if (bOn && lIndex < 0)
                m_oSettings.LevelsOfAnalysis.Add(lLevel);
            else if (!bOn && lIndex >= 0)
                m_oSettings.LevelsOfAnalysis.Remove(lIndex);
        }

        private void InitializeComponent()
        {
            this.grpLevels = new GroupBox();
            this.chkOneWay = new CheckBox();
            this.chkTwoWay = new CheckBox();
            this.chkThreeWay = new CheckBox();
            this.lblPrecision = new Label();
            this.numPrecision = new NumericUpDown();
            this.lblBestWorst = new Label();
            this.cboBestWorst = new ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.numPrecision)).BeginInit();
            this.grpLevels.SuspendLayout();
            this.SuspendLayout();

            this.grpLevels.Location = new Point(8, 8);
            this.grpLevels.Size = new Size(300, 96);
            this.grpLevels.Text = "Levels of analysis";
            this.chkOneWay.AutoSize = true;
            this.chkOneWay.Location = new Point(12, 20);
            this.chkOneWay.Text = "&One-way counts (main effects)";
            this.chkOneWay.CheckedChanged += (s, e) => SetLevel(1, chkOneWay.Checked);
            this.chkTwoWay.AutoSize = true;
            this.chkTwoWay.Location = new Point(12, 44);
            this.chkTwoWay.Text = "&Two-way counts (interactions)";
            this.chkTwoWay.CheckedChanged += (s, e) => SetLevel(2, chkTwoWay.Checked);
            this.chkThreeWay.AutoSize = true;
            this.chkThreeWay.Location = new Point(12, 68);
            this.chkThreeWay.Text = "T&hree-way counts";
            this.chkThreeWay.CheckedChanged += (s, e) => SetLevel(3, chkThreeWay.Checked);
            this.grpLevels.Controls.Add(this.chkOneWay);
            this.grpLevels.Controls.Add(this.chkTwoWay);
            this.grpLevels.Controls.Add(this.chkThreeWay);

            this.lblPrecision.AutoSize = true;
            this.lblPrecision.Location = new Point(8, 118);
            this.lblPrecision.Text = "Decimal &places:";
            this.numPrecision.Location = new Point(180, 116);
            this.numPrecision.Size = new Size(60, 20);
            this.numPrecision.Minimum = 0;
            this.numPrecision.Maximum = 10;
            this.numPrecision.ValueChanged += (s, e) =>
            {
                if (!m_bLoading && m_oSettings != null)
                    m_oSettings.Precision = (int)numPrecision.Value;
            };

            this.lblBestWorst.AutoSize = true;
            this.lblBestWorst.Location = new Point(8, 148);
            this.lblBestWorst.Text = "&Best/worst answers counted:";
            this.cboBestWorst.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboBestWorst.Location = new Point(180, 145);
            this.cboBestWorst.Size = new Size(150, 21);
            this.cboBestWorst.Items.AddRange(new object[] { "As rankings", "Best only", "Worst only", "Best and worst" });
            this.cboBestWorst.SelectedIndexChanged += (s, e) =>
            {
                if (!m_bLoading && m_oSettings != null && cboBestWorst.SelectedIndex >= 0)
                    m_oSettings.BestWorstTaskType = s_aeBestWorst[cboBestWorst.SelectedIndex];
            };

            this.Controls.Add(this.grpLevels);
            this.Controls.Add(this.lblPrecision);
            this.Controls.Add(this.numPrecision);
            this.Controls.Add(this.lblBestWorst);
            this.Controls.Add(this.cboBestWorst);
            this.Size = new Size(350, 180);
            ((System.ComponentModel.ISupportInitialize)(this.numPrecision)).EndInit();
            this.grpLevels.ResumeLayout(false);
            this.grpLevels.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
