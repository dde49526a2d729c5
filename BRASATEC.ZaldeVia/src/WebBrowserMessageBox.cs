using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A message box whose message is an HTML page (WebPage), shown in a browser control with an OK button
    /// and, when HelpContextId is set, a Help button.
    /// </summary>
    public class WebBrowserMessageBox : Form
    {
        private readonly WebBrowser m_oBrowser;
        private readonly Button m_cmdHelp;

        public WebBrowserMessageBox()
        {
            Text = GlobalStrings.ST_PROGRAM_TITLE;
            ClientSize = new Size(460, 300);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;

            m_oBrowser = new WebBrowser { Dock = DockStyle.Fill, AllowWebBrowserDrop = false, IsWebBrowserContextMenuEnabled = false };

            var oButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(6) };
            var cmdOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
            m_cmdHelp = new Button { Text = "Help", Visible = false };
            m_cmdHelp.Click += (sender, e) => Program.ShowHelpTopic(this, HelpContextId);
            oButtons.Controls.Add(cmdOK);
            oButtons.Controls.Add(m_cmdHelp);

            Controls.Add(m_oBrowser);
            Controls.Add(oButtons);
            AcceptButton = cmdOK;
            CancelButton = cmdOK;
        }

        /// <summary>
        /// The HTML shown.
        /// </summary>
        public string WebPage
        {
            get { return m_oBrowser.DocumentText; }
            set { m_oBrowser.DocumentText = value; }
        }

        /// <summary>
        /// The help topic of the Help button; empty hides the button.
        /// </summary>
        public string HelpContextId
        {
            get { return m_strHelpContextId; }
            set
            {
                m_strHelpContextId = value ?? "";
                m_cmdHelp.Visible = m_strHelpContextId != "";
            }
        }
        private string m_strHelpContextId = "";
    }
}
