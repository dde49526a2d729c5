using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Shows a text report and asks the user to go on or not: the OK button (OkCaption) closes with
    /// DialogResult.OK, the cancel button (CancelCaption) with DialogResult.Cancel. With ReadOnly
    /// false the report can be edited and is read back through Report.
    /// </summary>
    public class Report2Form : Form
    {
        private readonly TextBox txtReport;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;
        private readonly Button cmdHelp;

        public Report2Form()
        {
            txtReport = new TextBox
            {
                Multiline = true,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                BackColor = SystemColors.Window,
                Font = new Font("Courier New", 8.25f),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(8, 8),
                Size = new Size(584, 384)
            };
            cmdHelp = new Button { Text = "Help", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(8, 402), Size = new Size(80, 25) };
            cmdOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(380, 402), Size = new Size(120, 25) };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(506, 402), Size = new Size(86, 25) };

            Text = "Report";
            ClientSize = new Size(600, 435);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[] { txtReport, cmdHelp, cmdOK, cmdCancel });

            cmdHelp.Click += (sender, e) => Program.ShowHelpTopic(this, HelpContextId);
            HelpRequested += (sender, e) =>
            {
                Program.ShowHelpTopic(this, HelpContextId);
                e.Handled = true;
            };
            Shown += (sender, e) =>
            {
                txtReport.Select(0, 0);
                cmdOK.Focus();
            };
        }

        public string HelpContextId { get; set; }

        public string Report
        {
            get { return txtReport.Text; }
            set { txtReport.Text = (value ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n"); }
        }

        public bool ReadOnly
        {
            get { return txtReport.ReadOnly; }
            set
            {
                txtReport.ReadOnly = value;
                txtReport.BackColor = SystemColors.Window;
            }
        }

        public Font TextFont
        {
            get { return txtReport.Font; }
            set { txtReport.Font = value; }
        }

        public string OkCaption
        {
            get { return cmdOK.Text; }
            set { cmdOK.Text = value; }
        }

        public string CancelCaption
        {
            get { return cmdCancel.Text; }
            set { cmdCancel.Text = value; }
        }
    }
}
