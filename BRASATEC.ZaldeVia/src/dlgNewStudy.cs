/*
 * Asks for the name and parent folder of a new study, or of a Save As copy, then makes the study's
 * folder and returns its paths. The caller sets ActAsSaveAs, StudyName, StudyPath and
 * StudiesDirectory before showing the dialog, and Load copies them into the form. OK checks the
 * name and the location, asks before reusing a folder that already holds a study file of that
 * name, and creates the folder. StudyName, StudyPath and StudyFile change only when all of these
 * steps succeed, so Cancel or a failed step leaves the caller's values as they were.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Asks for the name and the location of a new study (or, with ActAsSaveAs, of the copy made by
    /// Save As). StudyPath is given as the folder in which the study's own folder is made; after OK
    /// it is the study's folder (ending with a separator), which exists, and StudyFile is the
    /// .brasatec file in it.
    /// </summary>
    public class dlgNewStudy : Form
    {
        private readonly Label lblStudyName;
        private readonly TextBox txtStudyName;
        private readonly Label lblLocation;
        private readonly TextBox txtLocation;
        private readonly Button cmdBrowse;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;
        private readonly Button cmdHelp;

        public dlgNewStudy()
        {
            lblStudyName = new Label { Text = "Study &Name:", AutoSize = true, Location = new Point(12, 15) };
            txtStudyName = new TextBox { Location = new Point(12, 33), Width = 400 };
            lblLocation = new Label { Text = "&Location:", AutoSize = true, Location = new Point(12, 63) };
            txtLocation = new TextBox { Location = new Point(12, 81), Width = 318 };
            cmdBrowse = new Button { Text = "&Browse...", Location = new Point(336, 80), Size = new Size(76, 23) };
            cmdHelp = new Button { Text = "Help", Location = new Point(12, 120), Size = new Size(76, 25) };
            cmdOK = new Button { Text = "OK", Location = new Point(254, 120), Size = new Size(76, 25) };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(336, 120), Size = new Size(76, 25) };

            Text = "New Study";
            ClientSize = new Size(424, 157);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[] { lblStudyName, txtStudyName, lblLocation, txtLocation, cmdBrowse, cmdHelp, cmdOK, cmdCancel });

            Load += (sender, e) =>
            {
                if (ActAsSaveAs)
                {
                    Text = "Save Study As";
                }
                txtStudyName.Text = StudyName ?? "";
                // An empty StudyPath falls back to StudiesDirectory, and both being null gives an
                // empty box instead of a null Text.
                txtLocation.Text = string.IsNullOrEmpty(StudyPath) ? (StudiesDirectory ?? "") : StudyPath;
            };
            cmdBrowse.Click += cmdBrowse_Click;
            cmdOK.Click += cmdOK_Click;
            cmdHelp.Click += (sender, e) => Program.ShowHelpTopic(this, HelpContextId);
            HelpRequested += (sender, e) =>
            {
                Program.ShowHelpTopic(this, HelpContextId);
                e.Handled = true;
            };
        }

        public bool ActAsSaveAs { get; set; }

        /// <summary>
        /// Where the folder browser starts when no location is given.
        /// </summary>
        public string StudiesDirectory { get; set; }

        public string StudyName { get; set; }

        public string StudyPath { get; set; }

        public string StudyFile { get; private set; }

        public string HelpContextId { get; set; }

        private void cmdBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlgFolder = new FolderBrowserDialog())
            {
                dlgFolder.Description = "Select the folder in which the study's folder is created.";
                // The browser starts at the typed location only if that folder exists, and
                // otherwise at StudiesDirectory.
                dlgFolder.SelectedPath = Directory.Exists(txtLocation.Text) ? txtLocation.Text : StudiesDirectory;
                if (dlgFolder.ShowDialog(this) == DialogResult.OK)
                {
                    txtLocation.Text = dlgFolder.SelectedPath;
                }
            }
        }

        /// <summary>
        /// Checks the name, makes the study's folder and closes with OK. An existing study of that
        /// name is replaced only when the user agrees.
        /// </summary>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            // The trimmed name is both checked and used, so leading or trailing spaces never reach
            // the folder or file name.
            string strName = txtStudyName.Text.Trim();
            string strError = "";
            // GlobalMethods.IsValidStudyName fills strError with the message shown when it rejects
            // the name.
            if (!GlobalMethods.IsValidStudyName(strName, ref strError))
            {
                MessageBox.Show(this, strError, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtStudyName.Focus();
                return;
            }

            string strLocation = txtLocation.Text.Trim();
            if (strLocation.Length == 0)
            {
                MessageBox.Show(this, "Please enter the location of the study.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtLocation.Focus();
                return;
            }

            // Example: location D:\Work and name Alpha give folder D:\Work\Alpha and file
            // D:\Work\Alpha\Alpha.brasatec.
            string strFolder = Path.Combine(strLocation, strName);
            string strFile = Path.Combine(strFolder, strName + ".brasatec");
            // Answering anything other than Yes leaves the dialog open with all fields unchanged.
            if (File.Exists(strFile)
                && MessageBox.Show(this, "A study named '" + strName + "' already exists in\n\n" + strFolder + "\n\nDo you want to replace it?",
                    "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                return;
            }

            try
            {
                // Directory.CreateDirectory also succeeds when the folder already exists and
                // creates any missing parent folders.
                Directory.CreateDirectory(strFolder);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "The folder could not be created.\n\n" + strFolder + "\n\n" + ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            StudyName = strName;
            // The trailing separator makes StudyPath the folder itself, such as D:\Work\Alpha\, so
            // a file name can be appended to it directly.
            StudyPath = strFolder + Path.DirectorySeparatorChar;
            StudyFile = strFile;
            DialogResult = DialogResult.OK;
        }
    }
}
