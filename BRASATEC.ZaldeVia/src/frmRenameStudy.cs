/*
 * Runs a small fixed-size modal dialog that edits one study name and closes with OK only once that
 * name passes validation. The caller sets StudyName before ShowDialog and reads it back after OK.
 * The getter trims what was typed, and cmdOK_Click validates that trimmed value with
 * GlobalMethods.IsValidStudyName. On failure it shows the returned message and keeps the dialog
 * open. Cancel, Escape or the close box end it with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Asks for a new name of the open study (StudyName); OK is accepted only for a valid study name.
    /// </summary>
    public class frmRenameStudy : Form
    {
        private readonly TextBox txtStudyName;

        public frmRenameStudy()
        {
            Text = "Rename Study";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(340, 100);

            Controls.Add(new Label { Text = "New study name:", Location = new Point(12, 15), AutoSize = true });
            txtStudyName = new TextBox { Location = new Point(120, 12), Width = 208 };
            Controls.Add(txtStudyName);

            // OK has no DialogResult of its own, so neither a click nor Enter (AcceptButton)
            // closes the form by itself; only cmdOK_Click closes it, after validation succeeds.
            var cmdOK = new Button { Text = "OK", Location = new Point(172, 60) };
            var cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(253, 60) };
            cmdOK.Click += cmdOK_Click;
            Controls.Add(cmdOK);
            Controls.Add(cmdCancel);
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
        }

        public string StudyName
        {
            // Surrounding spaces are dropped on every read, so "  Wave 2 " is both validated and
            // returned as "Wave 2".
            get { return txtStudyName.Text.Trim(); }
            set { txtStudyName.Text = value; }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // IsValidStudyName fills this through ref with the text shown when the name is
            // refused.
            string strError = "";
            if (!GlobalMethods.IsValidStudyName(StudyName, ref strError))
            {
                MessageBox.Show(strError, GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtStudyName.Focus();
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
