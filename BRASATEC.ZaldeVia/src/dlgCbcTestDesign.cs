/*
 * Shows a CCbcTestDesignSettings object in the controls and writes the controls back into it only
 * when OK passes validation, so Cancel leaves the object untouched. Setting AttLabels or Settings
 * rebuilds the effect list from both, so the order in which the caller sets them does not matter.
 * The effect list and m_aoEffectPairs are filled together, which keeps each list index tied to its
 * attribute pair. The advanced controls follow the advanced check box, and the percent-none
 * controls also depend on NoneOption.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The settings of a CBC design test: whether the two-way (joint) level frequencies are
    /// reported and, for the advanced test, the number of simulated respondents, the percent of
    /// none choices (only when the exercise has a none option) and the effects to estimate (each
    /// attribute's main effect and the interactions of two attributes). The dialog edits the
    /// Settings object it is given; the caller keeps it only on OK.
    /// </summary>
    public class dlgCbcTestDesign : Form
    {
        private CheckBox chkTwoWayFrequencies;
        private CheckBox chkAdvancedTest;
        private Label lblNumResps;
        private NumericTextBox ctlNumResps;
        private Label lblPercentNone;
        private NumericTextBox ctlPercentNone;
        private Label lblEffects;
        private CheckedListBox lstEffects;
        private Button cmdOK;
        private Button cmdCancel;

        /// <summary>
        /// This runs parallel to lstEffects: entry k holds the attribute pair of list item k. A
        /// main effect is stored as (i, i).
        /// </summary>
        private readonly List<KeyValuePair<int, int>> m_aoEffectPairs = new List<KeyValuePair<int, int>>();
        private CCbcTestDesignSettings m_oSettings = new CCbcTestDesignSettings();
        private List<string> m_astrAttLabels = new List<string>();
        private bool m_bNoneOption;

        public dlgCbcTestDesign()
        {
            InitializeComponent();
        }

        public List<string> AttLabels
        {
            get { return m_astrAttLabels; }
            set
            {
                m_astrAttLabels = value ?? new List<string>();
                FillControls();
            }
        }

        public bool NoneOption
        {
            get { return m_bNoneOption; }
            set
            {
                m_bNoneOption = value;
                EnableAdvanced();
            }
        }

        public CCbcTestDesignSettings Settings
        {
            get { return m_oSettings; }
            set
            {
                m_oSettings = value ?? new CCbcTestDesignSettings();
                FillControls();
            }
        }

        /// <summary>
        /// Offers every main effect and every two-way interaction of the attributes, ticked where
        /// the settings hold it.
        /// </summary>
        private void FillControls()
        {
            chkTwoWayFrequencies.Checked = m_oSettings.TwoWayFrequencies;
            chkAdvancedTest.Checked = m_oSettings.AdvancedTest;
            ctlNumResps.Text = m_oSettings.NumResps.ToString();
            ctlPercentNone.Text = m_oSettings.PercentNone.ToString();

            m_aoEffectPairs.Clear();
            lstEffects.Items.Clear();
            for (int i = 0; i < m_astrAttLabels.Count; i++)
            {
                // With three attributes, indexes 0 to 2 hold the main effects "1. A" to "3. C",
                // and indexes 3 to 5 hold "1 x 2", "1 x 3" and "2 x 3". In general there are n +
                // n(n-1)/2 items.
                AddEffect(i, i, (i + 1) + ". " + m_astrAttLabels[i]);
            }
            for (int i = 0; i < m_astrAttLabels.Count; i++)
            {
                for (int j = i + 1; j < m_astrAttLabels.Count; j++)
                {
                    AddEffect(i, j, (i + 1) + " x " + (j + 1) + ". " + m_astrAttLabels[i] + " x " + m_astrAttLabels[j]);
                }
            }
            EnableAdvanced();
        }

        private void AddEffect(int lAtt1, int lAtt2, string strText)
        {
            m_aoEffectPairs.Add(new KeyValuePair<int, int>(lAtt1, lAtt2));
            // An item is ticked when the settings already hold that pair.
            lstEffects.Items.Add(strText, m_oSettings.Effects.Exists(lAtt1, lAtt2));
        }

        private void EnableAdvanced()
        {
            bool bAdvanced = chkAdvancedTest.Checked;
            // With the advanced test off, these controls are disabled but keep their values.
            lblNumResps.Enabled = ctlNumResps.Enabled = bAdvanced;
            lblPercentNone.Enabled = ctlPercentNone.Enabled = bAdvanced && m_bNoneOption;
            lblEffects.Enabled = lstEffects.Enabled = bAdvanced;
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            if (chkAdvancedTest.Checked)
            {
                // The range 1 to 99999 matches MaxLength 5 on the box. A failed check returns
                // without setting DialogResult, so the dialog stays open.
                if (!ctlNumResps.VerifyBetween(lblNumResps.Text, 1, 99999))
                {
                    return;
                }
                // Percent none is checked, and later stored, only when the exercise has a none
                // option. Otherwise the setting keeps its old value.
                if (m_bNoneOption && !ctlPercentNone.VerifyBetween(lblPercentNone.Text, 0, 99))
                {
                    return;
                }
                if (lstEffects.CheckedIndices.Count == 0)
                {
                    MessageBox.Show(this, "Please select at least one effect to test.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            m_oSettings.TwoWayFrequencies = chkTwoWayFrequencies.Checked;
            m_oSettings.AdvancedTest = chkAdvancedTest.Checked;
            // When the advanced test is off, NumResps, PercentNone and Effects keep their previous
            // values. Only the two flags change.
            if (chkAdvancedTest.Checked)
            {
                m_oSettings.NumResps = ctlNumResps.TextAsLong;
                if (m_bNoneOption)
                {
                    m_oSettings.PercentNone = ctlPercentNone.TextAsLong;
                }
                // Effects is rebuilt from the ticked items. m_aoEffectPairs turns each checked
                // index back into its pair, for example index 3 into (0, 1).
                m_oSettings.Effects.Clear();
                foreach (int lIndex in lstEffects.CheckedIndices)
                {
                    m_oSettings.Effects.Add(m_aoEffectPairs[lIndex].Key, m_aoEffectPairs[lIndex].Value);
                }
            }
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.chkTwoWayFrequencies = new CheckBox { AutoSize = true, Location = new Point(12, 12), Text = "Show &two-way (joint) frequencies" };
            this.chkAdvancedTest = new CheckBox { AutoSize = true, Location = new Point(12, 38), Text = "&Advanced test (estimate effects from simulated respondents)" };
            this.chkAdvancedTest.CheckedChanged += (s, e) => EnableAdvanced();
            this.lblNumResps = new Label { AutoSize = true, Location = new Point(30, 67), Text = "Number of &respondents" };
            this.ctlNumResps = new NumericTextBox { Location = new Point(220, 64), Size = new Size(70, 20), MaxLength = 5 };
            this.lblPercentNone = new Label { AutoSize = true, Location = new Point(30, 95), Text = "&Percent choosing None" };
            this.ctlPercentNone = new NumericTextBox { Location = new Point(220, 92), Size = new Size(70, 20), MaxLength = 2 };
            this.lblEffects = new Label { AutoSize = true, Location = new Point(30, 122), Text = "&Effects to test:" };
            this.lstEffects = new CheckedListBox { Location = new Point(30, 140), Size = new Size(370, 200), CheckOnClick = true };
            this.cmdOK = new Button { Location = new Point(244, 352), Size = new Size(75, 23), Text = "OK" };
            this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
            this.cmdCancel = new Button { Location = new Point(325, 352), Size = new Size(75, 23), Text = "Cancel", DialogResult = DialogResult.Cancel };

            this.Controls.AddRange(new Control[]
            {
                this.chkTwoWayFrequencies, this.chkAdvancedTest, this.lblNumResps, this.ctlNumResps,
                this.lblPercentNone, this.ctlPercentNone, this.lblEffects, this.lstEffects, this.cmdOK, this.cmdCancel
            });
            this.AcceptButton = this.cmdOK;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new Size(412, 387);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "CBC Test Design";
        }
    }
}
