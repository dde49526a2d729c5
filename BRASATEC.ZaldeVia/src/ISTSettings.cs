/*
 * Holds two search options for the interaction search tool: an optional .hbu file path, picked by
 * typing or by an open-file dialog, and a significance level chosen or typed in a combo box. The
 * level is kept in m_dConfidenceInterval, and the combo text is always rewritten from that field,
 * so invalid input reverts to the last accepted value.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The search settings page of the CBC interaction search tool: the optional individual-level
    /// utility file (.hbu) and the confidence interval at which an interaction counts as found.
    /// The manager reads both properties back on Save.
    /// </summary>
    public class ISTSettings : UserControl
    {
        private Label lblHbuFile;
        private TextBox txtHbuFile;
        private Button cmdBrowse;
        private Label lblConfidenceInterval;
        private ComboBox cboConfidenceInterval;

        /// <summary>
        /// Starts at 0.05; the constructor sets it again through the property so the combo shows
        /// it.
        /// </summary>
        private double m_dConfidenceInterval = .05;

        public ISTSettings()
        {
            InitializeComponent();
            ConfidenceInterval = .05;
        }

        public string HbuFile
        {
            get { return txtHbuFile.Text; }
            // A null path is stored as an empty box.
            set { txtHbuFile.Text = value ?? ""; }
        }

        /// <summary>
        /// The significance level (e.g. 0.05). A value typed in that is not a number between 0
        /// and 1 is not taken; the box shows the last good value again.
        /// </summary>
        public double ConfidenceInterval
        {
            get { return m_dConfidenceInterval; }
            set
            {
                m_dConfidenceInterval = value;
                cboConfidenceInterval.Text = value.ToString(CultureInfo.CurrentCulture);
            }
        }

        private void cboConfidenceInterval_Validating(object sender, EventArgs e)
        {
            double dValue;
            // Only values strictly between 0 and 1 are accepted. For example, 0.2 is taken, while
            // 0, 1 or "abc" revert the box to the previous level.
            if (double.TryParse(cboConfidenceInterval.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out dValue)
                && dValue > 0 && dValue < 1)
                m_dConfidenceInterval = dValue;
            cboConfidenceInterval.Text = m_dConfidenceInterval.ToString(CultureInfo.CurrentCulture);
        }

        private void cmdBrowse_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = "Individual-level utility files (*.hbu)|*.hbu|All files (*.*)|*.*";
                // The dialog opens at the current path; cancelling it leaves the path unchanged.
                dlg.FileName = HbuFile;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    HbuFile = dlg.FileName;
            }
        }

        private void InitializeComponent()
        {
            this.lblHbuFile = new Label();
            this.txtHbuFile = new TextBox();
            this.cmdBrowse = new Button();
            this.lblConfidenceInterval = new Label();
            this.cboConfidenceInterval = new ComboBox();
            this.SuspendLayout();

            this.lblHbuFile.AutoSize = true;
            this.lblHbuFile.Location = new Point(8, 10);
            this.lblHbuFile.Text = "&Individual-level utility file (.hbu, optional):";
            this.txtHbuFile.Location = new Point(8, 30);
            this.txtHbuFile.Size = new Size(320, 20);
            this.cmdBrowse.Location = new Point(334, 28);
            this.cmdBrowse.Size = new Size(75, 23);
            this.cmdBrowse.Text = "&Browse...";
            this.cmdBrowse.Click += new EventHandler(this.cmdBrowse_Click);

            this.lblConfidenceInterval.AutoSize = true;
            this.lblConfidenceInterval.Location = new Point(8, 66);
            this.lblConfidenceInterval.Text = "&Significance level:";
            this.cboConfidenceInterval.Location = new Point(180, 63);
            this.cboConfidenceInterval.Size = new Size(100, 21);
            this.cboConfidenceInterval.Items.AddRange(new object[] { 0.01, 0.05, 0.10 });
            this.cboConfidenceInterval.Validating += new System.ComponentModel.CancelEventHandler(this.cboConfidenceInterval_Validating);
            this.cboConfidenceInterval.SelectedIndexChanged += (s, e) => cboConfidenceInterval_Validating(s, e);

            this.Controls.Add(this.lblHbuFile);
            this.Controls.Add(this.txtHbuFile);
            this.Controls.Add(this.cmdBrowse);
            this.Controls.Add(this.lblConfidenceInterval);
            this.Controls.Add(this.cboConfidenceInterval);
            this.Size = new Size(420, 100);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
