using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Shows a verification log modally. The message above the log tells the user what the results
    /// mean: ErrorMessage when the log has errors, WarningMessage when it has warnings. With
    /// ShowWarningButtons the user decides whether to go on: "Continue" closes with Yes (not
    /// offered when there are errors), "Cancel" with Cancel; without them the dialog only closes
    /// (Cancel when there are errors, OK otherwise).
    /// </summary>
    public class dlgVerifyLog : Form, IVerifyResultsLog
    {
        private readonly Label lblMessage;
        private readonly TextBox txtLog;
        private readonly Button cmdContinue;
        private readonly Button cmdClose;
        private EVerifyLogMode.Enum m_enumMode;
        private bool m_bHasErrors;
        private bool m_bHasWarnings;

        public dlgVerifyLog()
        {
            lblMessage = new Label
            {
                AutoSize = false,
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(8, 8),
                Size = new Size(544, 40)
            };
            txtLog = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                BackColor = SystemColors.Window,
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(8, 52),
                Size = new Size(544, 270)
            };
            cmdContinue = new Button { Text = "Continue", DialogResult = DialogResult.Yes, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(386, 330), Size = new Size(80, 25) };
            cmdClose = new Button { Text = "Close", Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(472, 330), Size = new Size(80, 25) };

            Text = "Verification Log";
            ClientSize = new Size(560, 363);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = cmdClose;
            Controls.AddRange(new Control[] { lblMessage, txtLog, cmdContinue, cmdClose });

            Load += dlgVerifyLog_Load;
        }

        public string WarningMessage { get; set; }

        public string ErrorMessage { get; set; }

        public bool ShowWarningButtons { get; set; }

        /// <summary>
        /// Whether the log holds errors or warnings.
        /// </summary>
        public EVerifyLogMode.Enum VerifyLogMode
        {
            get
            {
                return m_enumMode;
            }
            set
            {
                m_enumMode = value;
                m_bHasErrors = value == EVerifyLogMode.Enum.ERROR;
                m_bHasWarnings = value == EVerifyLogMode.Enum.WARNING;
            }
        }

        public void AppendVerifyMessage(string strMessage)
        {
            txtLog.AppendText((strMessage ?? "") + Environment.NewLine);
        }

        public void ClearLog()
        {
            txtLog.Clear();
        }

        private void dlgVerifyLog_Load(object sender, EventArgs e)
        {
            string strMessage = m_bHasErrors ? ErrorMessage : m_bHasWarnings ? WarningMessage : null;
            lblMessage.Text = strMessage ?? "";
            lblMessage.ForeColor = m_bHasErrors ? Color.DarkRed : SystemColors.ControlText;

            cmdContinue.Visible = ShowWarningButtons && !m_bHasErrors;
            cmdClose.Text = ShowWarningButtons ? "Cancel" : "Close";
            cmdClose.DialogResult = ShowWarningButtons || m_bHasErrors ? DialogResult.Cancel : DialogResult.OK;
            AcceptButton = cmdContinue.Visible ? cmdContinue : cmdClose;
            txtLog.Select(0, 0);
        }
    }
}
