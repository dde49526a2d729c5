/*
 * Collects a key in a fixed dialog and passes it to the manager given to the constructor. When
 * ActivateLicense returns true, DialogResult becomes OK, which closes the form when it is shown
 * with ShowDialog. Otherwise the form stays open and shows the manager's message.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.Application.Licensing
{
    /// <summary>
    /// The form where a licence key is typed. Each key is handed to the licence manager, which
    /// refuses it; the form says why and stays open until it is closed.
    /// </summary>
    public class LicenseManagerForm : Form
    {
        private readonly CSSILicenseManager m_oLicenseManager;
        private Label lblKey;
        private TextBox txtKey;
        private Label lblStatus;
        private Button cmdActivate;
        private Button cmdClose;

        public LicenseManagerForm(CSSILicenseManager oLicenseManager)
        {
            m_oLicenseManager = oLicenseManager;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblKey = new Label();
            this.txtKey = new TextBox();
            this.lblStatus = new Label();
            this.cmdActivate = new Button();
            this.cmdClose = new Button();
            this.SuspendLayout();

            this.lblKey.AutoSize = true;
            this.lblKey.Location = new Point(12, 15);
            this.lblKey.Text = "&License key:";

            this.txtKey.Location = new Point(12, 35);
            this.txtKey.Size = new Size(360, 20);
            this.txtKey.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            this.lblStatus.Location = new Point(12, 65);
            this.lblStatus.Size = new Size(360, 50);
            this.lblStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            this.cmdActivate.Location = new Point(216, 125);
            this.cmdActivate.Size = new Size(75, 23);
            this.cmdActivate.Text = "&Activate";
            this.cmdActivate.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdActivate.Click += new EventHandler(this.cmdActivate_Click);

            this.cmdClose.Location = new Point(297, 125);
            this.cmdClose.Size = new Size(75, 23);
            this.cmdClose.Text = "&Close";
            this.cmdClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cmdClose.DialogResult = DialogResult.Cancel;

            this.AcceptButton = this.cmdActivate;
            this.CancelButton = this.cmdClose;
            this.ClientSize = new Size(384, 160);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.cmdActivate);
            this.Controls.Add(this.cmdClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "License Manager";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Enter also runs this handler, through AcceptButton. After a refusal the whole key is
        /// selected, so the next key the user types replaces it.
        /// </summary>
        private void cmdActivate_Click(object sender, EventArgs e)
        {
            string strMessage;
            if (m_oLicenseManager.ActivateLicense(txtKey.Text, out strMessage))
            {
                this.DialogResult = DialogResult.OK;
                return;
            }
            lblStatus.Text = strMessage;
            txtKey.Focus();
            txtKey.SelectAll();
        }
    }
}
