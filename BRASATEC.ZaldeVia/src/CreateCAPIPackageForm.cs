/*
 * Dialog that asks for an output folder, defaulting to the study's path, and a package count from
 * 1 to 999. Create calls GlobalMethods.CreateCapiPackage once per package for the current study
 * and the trimmed folder text. On success it reports the folder of the last package returned and
 * closes with OK; the first exception stops the loop, shows a warning and leaves the dialog open.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Field > Create CAPI Package: writes the chosen number of CAPI packages of the open study (one a CAPI
    /// station) into a folder, by default the study's folder, where a design change looks for them.
    /// </summary>
    public class CreateCAPIPackageForm : Form
    {
        private readonly TextBox txtFolder;
        private readonly NumericUpDown numPackages;

        public CreateCAPIPackageForm()
        {
            Text = "Create CAPI Package";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(500, 120);

            Controls.Add(new Label { Text = "Output folder:", Location = new Point(12, 15), AutoSize = true });
            // The default folder is read from the study open when the form is built.
            txtFolder = new TextBox { Location = new Point(130, 12), Width = 270, Text = CGlobalVariables.Singleton.Study.Path };
            var cmdBrowse = new Button { Text = "Browse...", Location = new Point(410, 11) };
            cmdBrowse.Click += (s, e) =>
            {
                using (var dlg = new FolderBrowserDialog { SelectedPath = txtFolder.Text })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        txtFolder.Text = dlg.SelectedPath;
                    }
                }
            };
            Controls.Add(txtFolder);
            Controls.Add(cmdBrowse);
            Controls.Add(new Label { Text = "Number of packages:", Location = new Point(12, 48), AutoSize = true });
            numPackages = new NumericUpDown { Location = new Point(130, 45), Width = 70, Minimum = 1, Maximum = 999, Value = 1 };
            Controls.Add(numPackages);

            var cmdCreate = new Button { Text = "Create", Location = new Point(329, 84) };
            var cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(410, 84) };
            cmdCreate.Click += cmdCreate_Click;
            Controls.Add(cmdCreate);
            Controls.Add(cmdCancel);
            AcceptButton = cmdCreate;
            CancelButton = cmdCancel;
        }

        private void cmdCreate_Click(object sender, EventArgs e)
        {
            // Holds the path returned by the latest CreateCapiPackage call; its directory is what
            // the success message shows.
            string strLast = "";
            Cursor = Cursors.WaitCursor;
            try
            {
                // Packages made before a failing call are not undone.
                for (int i = 0; i < numPackages.Value; i++)
                {
                    strLast = GlobalMethods.CreateCapiPackage(CGlobalVariables.Singleton.Study, txtFolder.Text.Trim());
                }
            }
            catch (Exception ex)
            {
                // The cursor is reset before the warning so the message box is not shown under the
                // wait cursor; the finally block resets it again.
                Cursor = Cursors.Default;
                MessageBox.Show(this, "The CAPI package could not be created.\n\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            MessageBox.Show(this, numPackages.Value + " CAPI package(s) created in\n\n" + Path.GetDirectoryName(strLast), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // The dialog closes only after every package has been created.
            DialogResult = DialogResult.OK;
        }
    }
}
