/*
 * Shows the result of an update check. Initialize sets the check option and displays up to two
 * download links: the update, and the latest release only when its version differs from the
 * update's according to WebUpdateCheck.CompareVersions. The notes of both versions are joined into
 * one text box. Clicking a link opens that version's Url. UpdateOption maps the option list's
 * three indexes to WebUpdateCheckOptions values. Close is both the accept and the cancel button,
 * so the dialog always returns OK.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using BRASATEC.Application;

namespace BRASATEC.Forms
{
    /// <summary>
    /// Tells the user which newer releases the update service reported, offers their download
    /// pages, and lets the user choose when the program checks again (UpdateOption).
    /// </summary>
    public class VersionUpdateForm : Form
    {
        /// <summary>
        /// Kept for the link handlers, which read Update and Latest at the moment of the click.
        /// </summary>
        private WebUpdateCheckResult m_oResult;
        private Label lblInfo;
        private TextBox txtNotes;
        private LinkLabel lnkUpdate;
        private LinkLabel lnkLatest;
        private Label lblOption;
        private ComboBox cboOption;
        private Button cmdClose;

        public VersionUpdateForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The check option as the user left it in the form.
        /// </summary>
        public WebUpdateCheckOptions UpdateOption
        {
            get
            {
                // The indexes follow the item order in InitializeComponent. Index 2, or -1 when
                // nothing is selected, gives Never.
                switch (cboOption.SelectedIndex)
                {
                    case 0: return WebUpdateCheckOptions.AllVersions;
                    case 1: return WebUpdateCheckOptions.MajorMinorPatch;
                    default: return WebUpdateCheckOptions.Never;
                }
            }
            set
            {
                switch (value)
                {
                    case WebUpdateCheckOptions.AllVersions: cboOption.SelectedIndex = 0; break;
                    case WebUpdateCheckOptions.MajorMinorPatch: cboOption.SelectedIndex = 1; break;
                    // Every other value, Never included, selects the last item.
                    default: cboOption.SelectedIndex = 2; break;
                }
            }
        }

        /// <summary>
        /// Fills the form from the service's answer. With bHideOption the check option is not
        /// offered and UpdateOption stays eOption.
        /// </summary>
        public void Initialize(WebUpdateCheckResult oResult, WebUpdateCheckOptions eOption, bool bHideOption)
        {
            m_oResult = oResult;
            // Set even when the option is hidden, so UpdateOption then returns eOption unchanged.
            UpdateOption = eOption;
            lblOption.Visible = !bHideOption;
            cboOption.Visible = !bHideOption;

            WebUpdateVersionInfo oUpdate = oResult == null ? null : oResult.Update;
            WebUpdateVersionInfo oLatest = oResult == null ? null : oResult.Latest;
            // For example, update 2.1.3 with latest 3.0.0 shows two links, while equal versions
            // show only the update link. A latest release without an update shows the latest link
            // alone.
            bool bSeparateLatest = oLatest != null && (oUpdate == null || WebUpdateCheck.CompareVersions(oLatest.Version, oUpdate.Version) != 0);

            // The text is fixed. With a null result both links are hidden and the notes stay
            // empty.
            lblInfo.Text = "A newer version of the software is available.";
            lnkUpdate.Visible = oUpdate != null;
            if (oUpdate != null)
                lnkUpdate.Text = "Update: version " + oUpdate.Version;
            lnkLatest.Visible = bSeparateLatest;
            if (bSeparateLatest)
                lnkLatest.Text = "Latest release: version " + oLatest.Version;

            StringBuilder sbNotes = new StringBuilder();
            if (oUpdate != null && !string.IsNullOrEmpty(oUpdate.Notes))
                sbNotes.AppendLine("Version " + oUpdate.Version + ":").AppendLine(oUpdate.Notes).AppendLine();
            if (bSeparateLatest && !string.IsNullOrEmpty(oLatest.Notes))
                sbNotes.AppendLine("Version " + oLatest.Version + ":").AppendLine(oLatest.Notes);
            txtNotes.Text = sbNotes.ToString().TrimEnd();
        }

        private void InitializeComponent()
        {
            this.lblInfo = new Label();
            this.lnkUpdate = new LinkLabel();
            this.lnkLatest = new LinkLabel();
            this.txtNotes = new TextBox();
            this.lblOption = new Label();
            this.cboOption = new ComboBox();
            this.cmdClose = new Button();
            this.SuspendLayout();

            this.lblInfo.Location = new Point(12, 12);
            this.lblInfo.Size = new Size(420, 20);

            this.lnkUpdate.Location = new Point(12, 36);
            this.lnkUpdate.Size = new Size(420, 18);
            this.lnkUpdate.LinkClicked += (s, e) => OpenDownload(m_oResult == null ? null : m_oResult.Update);

            this.lnkLatest.Location = new Point(12, 56);
            this.lnkLatest.Size = new Size(420, 18);
            this.lnkLatest.LinkClicked += (s, e) => OpenDownload(m_oResult == null ? null : m_oResult.Latest);

            this.txtNotes.Location = new Point(12, 80);
            this.txtNotes.Size = new Size(420, 140);
            this.txtNotes.Multiline = true;
            this.txtNotes.ReadOnly = true;
            this.txtNotes.ScrollBars = ScrollBars.Vertical;

            this.lblOption.AutoSize = true;
            this.lblOption.Location = new Point(12, 233);
            this.lblOption.Text = "Check for updates:";

            this.cboOption.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboOption.Location = new Point(120, 230);
            this.cboOption.Size = new Size(220, 21);
            this.cboOption.Items.AddRange(new object[] { "For all new versions", "For updates of this version only", "Never" });
            this.cboOption.SelectedIndex = 0;

            this.cmdClose.Location = new Point(357, 229);
            this.cmdClose.Size = new Size(75, 23);
            this.cmdClose.Text = "&Close";
            this.cmdClose.DialogResult = DialogResult.OK;

            this.AcceptButton = this.cmdClose;
            this.CancelButton = this.cmdClose;
            this.ClientSize = new Size(444, 264);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.lnkUpdate);
            this.Controls.Add(this.lnkLatest);
            this.Controls.Add(this.txtNotes);
            this.Controls.Add(this.lblOption);
            this.Controls.Add(this.cboOption);
            this.Controls.Add(this.cmdClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Update Check";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void OpenDownload(WebUpdateVersionInfo oVersion)
        {
            // A missing version or an empty Url makes the click do nothing.
            if (oVersion == null || string.IsNullOrEmpty(oVersion.Url))
                return;
            try
            {
                // Any exception from starting the process is shown to the user rather than
                // escaping the click handler.
                Process.Start(oVersion.Url);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "The download page could not be opened:\n" + ex.Message, "Update Check", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
