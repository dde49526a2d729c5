/*
 * A small fixed dialog that asks for a URL. It closes with OK only once the trimmed text parses as
 * an absolute http or https URI; Cancel or Escape close it with Cancel. The caller may set URL
 * before showing the dialog and reads it back after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Asks for the web address of the study's admin module (URL); OK needs an http or https address.
    /// </summary>
    public class AdminModuleForm : Form
    {
        private readonly TextBox txtURL;

        public AdminModuleForm()
        {
            Text = "Admin Module";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(460, 100);

            Controls.Add(new Label { Text = "Admin module URL:", Location = new Point(12, 15), AutoSize = true });
            txtURL = new TextBox { Location = new Point(130, 12), Width = 318 };
            Controls.Add(txtURL);

            // The OK button has no DialogResult, so both its click and Enter go through
            // cmdOK_Click, which checks the address before closing.
            var cmdOK = new Button { Text = "Log In", Location = new Point(292, 60) };
            var cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(373, 60) };
            cmdOK.Click += cmdOK_Click;
            Controls.Add(cmdOK);
            Controls.Add(cmdCancel);
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
        }

        public string URL
        {
            get { return txtURL.Text.Trim(); }
            set { txtURL.Text = value; }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            Uri oUri;
            if (!Uri.TryCreate(URL, UriKind.Absolute, out oUri) || (oUri.Scheme != Uri.UriSchemeHttp && oUri.Scheme != Uri.UriSchemeHttps))
            {
                MessageBox.Show("Please enter the web address (http://... or https://...) of the admin module.", GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtURL.Focus();
                return;
            }
            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK;
        }
    }
}
