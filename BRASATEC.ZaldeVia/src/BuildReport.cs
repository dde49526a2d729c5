using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Shows the coding (build) report of a MaxDiff HB run, which the analysis writes into
    /// ReportFPGrid, before estimation starts. Continue goes on to the estimation; Cancel ends the
    /// analysis.
    /// </summary>
    public class BuildReport : Form
    {
        /// <summary>
        /// The report grid, one sheet per tab.
        /// </summary>
        public FarPoint.Win.Spread.FpSpread ReportFPGrid;

        private readonly Label lblPrompt;
        private readonly Button cmdContinue;
        private readonly Button cmdCancel;
        private readonly Panel pnlButtons;

        public BuildReport()
        {
            ReportFPGrid = new FarPoint.Win.Spread.FpSpread { Dock = DockStyle.Fill, Name = "ReportFPGrid" };
            pnlButtons = new Panel { Dock = DockStyle.Bottom, Size = new Size(696, 40) };
            lblPrompt = new Label { AutoSize = false, Location = new Point(8, 10), Size = new Size(500, 20), Text = "Please review the coding of the design and data, then continue to the estimation." };
            cmdContinue = new Button { Text = "Continue", DialogResult = DialogResult.OK, Location = new Point(522, 8), Size = new Size(80, 25), Anchor = AnchorStyles.Right | AnchorStyles.Top };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(608, 8), Size = new Size(80, 25), Anchor = AnchorStyles.Right | AnchorStyles.Top };
            pnlButtons.Controls.AddRange(new Control[] { lblPrompt, cmdContinue, cmdCancel });

            Text = "Build Report";
            ClientSize = new Size(696, 500);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdContinue;
            CancelButton = cmdCancel;
            Controls.Add(ReportFPGrid);
            Controls.Add(pnlButtons);
        }
    }
}
