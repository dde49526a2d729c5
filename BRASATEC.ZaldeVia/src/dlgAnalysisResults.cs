/*
 * Hosts a report grid filled by the caller and a bottom button bar whose label and Open Folder
 * button follow the OutputFolder property. Setting OutputFolder is the only thing that enables
 * Open Folder. The click rechecks the folder on disk before asking the shell to open it. The Help
 * button and F1 both show the topic named by HelpContextId.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Shows an analysis report, which the analyzer writes into fpGrid (one sheet per tab) before
    /// showing the dialog. "Open Folder" opens the folder the analysis wrote its files to.
    /// </summary>
    public class dlgAnalysisResults : Form
    {
        /// <summary>
        /// Flag for report writers: tab sheet names are written in upper case.
        /// </summary>
        public const int m_iUPPERCASE_TAB_SHEET_NAMES = 1;

        /// <summary>
        /// The report grid.
        /// </summary>
        public FarPoint.Win.Spread.FpSpread fpGrid;

        private readonly Label lblOutputFolder;
        private readonly Button cmdOpenFolder;
        private readonly Button cmdHelp;
        private readonly Button cmdClose;
        private readonly Panel pnlButtons;
        private string m_strOutputFolder = "";

        public dlgAnalysisResults()
        {
            // The grid is public so the caller can write its sheets before calling ShowDialog.
            fpGrid = new FarPoint.Win.Spread.FpSpread { Dock = DockStyle.Fill, Name = "fpGrid" };
            pnlButtons = new Panel { Dock = DockStyle.Bottom, Size = new Size(696, 64) };
            lblOutputFolder = new Label { AutoSize = false, Location = new Point(8, 6), Size = new Size(680, 20), Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
            cmdHelp = new Button { Text = "Help", Location = new Point(8, 32), Size = new Size(80, 25) };
            cmdOpenFolder = new Button { Text = "Open Folder", Location = new Point(94, 32), Size = new Size(100, 25), Enabled = false };
            cmdClose = new Button { Text = "Close", DialogResult = DialogResult.OK, Location = new Point(608, 32), Size = new Size(80, 25), Anchor = AnchorStyles.Right | AnchorStyles.Top };
            pnlButtons.Controls.AddRange(new Control[] { lblOutputFolder, cmdHelp, cmdOpenFolder, cmdClose });

            Text = "Analysis Results";
            ClientSize = new Size(696, 500);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdClose;
            // Close carries DialogResult.OK and is both the accept and the cancel button, so Enter
            // and Esc alike close the dialog with OK.
            CancelButton = cmdClose;
            // The grid is added before the panel: docking lays out the last-added control first,
            // so the bottom panel takes its strip and the fill grid gets what remains.
            Controls.Add(fpGrid);
            Controls.Add(pnlButtons);

            cmdOpenFolder.Click += cmdOpenFolder_Click;
            cmdHelp.Click += (sender, e) => Program.ShowHelpTopic(this, HelpContextId);
            HelpRequested += (sender, e) =>
            {
                Program.ShowHelpTopic(this, HelpContextId);
                e.Handled = true;
            };
        }

        public string HelpContextId { get; set; }

        /// <summary>
        /// The folder the analysis wrote its files to; empty when it wrote none.
        /// </summary>
        public string OutputFolder
        {
            get { return m_strOutputFolder; }
            set
            {
                // Null is stored as empty, which clears the label and disables Open Folder; any
                // other path is shown as "Output files: " plus the path and enables the button.
                m_strOutputFolder = value ?? "";
                lblOutputFolder.Text = m_strOutputFolder.Length == 0 ? "" : "Output files: " + m_strOutputFolder;
                cmdOpenFolder.Enabled = m_strOutputFolder.Length > 0;
            }
        }

        private void cmdOpenFolder_Click(object sender, EventArgs e)
        {
            // Checked on each click because the folder may have been removed since the analysis
            // wrote to it.
            if (!Directory.Exists(m_strOutputFolder))
            {
                MessageBox.Show(this, "The folder does not exist:\n\n" + m_strOutputFolder, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                // UseShellExecute hands the folder path to the shell, which opens it in the file
                // manager; any failure is shown as a message rather than thrown.
                Process.Start(new ProcessStartInfo(m_strOutputFolder) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "The folder could not be opened.\n\n" + ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
