/*
 * Shows the text set through TipText in a wrapping label above an OK button, in a tool window that
 * sizes itself to its contents and centres on its parent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A small window showing a tip (TipText) with an OK button.
    /// </summary>
    public class frmTip : Form
    {
        private readonly Label lblTip;

        public frmTip()
        {
            Text = "Tip";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(12);

            var oLayout = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.TopDown, Dock = DockStyle.Fill };
            // A maximum height of 0 leaves the height unbounded, while the 380-pixel width cap
            // makes long tips wrap onto more lines.
            lblTip = new Label { AutoSize = true, MaximumSize = new Size(380, 0) };
            var cmdOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right, Margin = new Padding(0, 12, 0, 0) };
            oLayout.Controls.Add(lblTip);
            oLayout.Controls.Add(cmdOK);
            Controls.Add(oLayout);
            AcceptButton = cmdOK;
            // Esc also clicks cmdOK, so every way of dismissing the window with the keyboard or
            // the button returns DialogResult.OK.
            CancelButton = cmdOK;
        }

        public string TipText
        {
            get { return lblTip.Text; }
            set { lblTip.Text = value; }
        }
    }
}
