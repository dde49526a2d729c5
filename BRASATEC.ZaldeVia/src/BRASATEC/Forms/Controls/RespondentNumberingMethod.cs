/*
 * A user control with three radio buttons and a drop-down list. NumberingMethod reads the checked
 * button in a fixed order and falls back to internal numbering. Its setter checks exactly one
 * button. The drop-down is enabled only while "Other variable" is checked, and two places keep it
 * in step: the CheckedChanged handler and the NumberingMethod setter. Callers fill OtherItems and
 * read SelectedItem or SelectedIndex to learn which variable was chosen.
 */
#region using

using System.Drawing;
using System.Windows.Forms;

using BRASATEC.ZaldeVia;

#endregion

namespace BRASATEC.Forms.Controls
{
    /// <summary>
    /// Chooses how respondents are identified in an analysis: by the internal respondent number,
    /// by sequential numbers, or by another data variable picked from OtherItems.
    /// </summary>
    public class RespondentNumberingMethod : UserControl
    {
        #region Members

        private RadioButton optInternal;
        private RadioButton optSequential;
        private RadioButton optOther;
        private ComboBox cboOther;

        #endregion

        public RespondentNumberingMethod()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// The chosen method: INTERNAL, SEQUENTIAL or OTHER. Setting any other value selects
        /// INTERNAL.
        /// </summary>
        public ERespondentNumbering.Enum NumberingMethod
        {
            get
            {
                // Sequential is tested before Other, and Internal is the fallback. If no button
                // were checked, the result would still be INTERNAL.
                if (optSequential.Checked)
                    return ERespondentNumbering.Enum.SEQUENTIAL;
                if (optOther.Checked)
                    return ERespondentNumbering.Enum.OTHER;
                return ERespondentNumbering.Enum.INTERNAL;
            }
            set
            {
                if (value == ERespondentNumbering.Enum.SEQUENTIAL)
                    optSequential.Checked = true;
                else if (value == ERespondentNumbering.Enum.OTHER)
                    optOther.Checked = true;
                else
                    optInternal.Checked = true;
                // Syncs the drop-down even when the checked button did not change, because
                // CheckedChanged fires only when the check state actually changes.
                cboOther.Enabled = optOther.Checked;
            }
        }

        /// <summary>
        /// The variables offered for the OTHER method.
        /// </summary>
        public ComboBox.ObjectCollection OtherItems
        {
            // Returns the live item collection, so adding to it fills the drop-down directly.
            get { return cboOther.Items; }
        }

        /// <summary>
        /// The variable chosen for the OTHER method; a value not in OtherItems selects nothing.
        /// </summary>
        public object SelectedItem
        {
            get { return cboOther.SelectedItem; }
            set { cboOther.SelectedItem = value; }
        }

        /// <summary>
        /// Passes straight through to the drop-down: -1 means nothing is chosen, and an index
        /// outside the item range makes the ComboBox throw.
        /// </summary>
        public int SelectedIndex
        {
            get { return cboOther.SelectedIndex; }
            set { cboOther.SelectedIndex = value; }
        }

        #endregion

        private void InitializeComponent()
        {
            this.optInternal = new RadioButton();
            this.optSequential = new RadioButton();
            this.optOther = new RadioButton();
            this.cboOther = new ComboBox();
            this.SuspendLayout();

            this.optInternal.AutoSize = true;
            this.optInternal.Location = new Point(8, 8);
            this.optInternal.Text = "&Internal respondent number";
            this.optInternal.Checked = true;

            this.optSequential.AutoSize = true;
            this.optSequential.Location = new Point(8, 34);
            this.optSequential.Text = "&Sequential respondent number";

            this.optOther.AutoSize = true;
            this.optOther.Location = new Point(8, 60);
            this.optOther.Text = "&Other variable:";
            this.optOther.CheckedChanged += (s, e) => cboOther.Enabled = optOther.Checked;

            this.cboOther.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboOther.Location = new Point(130, 58);
            this.cboOther.Size = new Size(220, 21);
            this.cboOther.Enabled = false;

            this.Controls.Add(this.optInternal);
            this.Controls.Add(this.optSequential);
            this.Controls.Add(this.optOther);
            this.Controls.Add(this.cboOther);
            this.Size = new Size(360, 90);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
