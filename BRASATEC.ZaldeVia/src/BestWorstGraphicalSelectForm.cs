/*
 * A fixed-size dialog holds the four best/worst graphic names and an optional height and width in
 * pixels. InitializeComponent builds the four name rows through AddGraphicRow, then the size boxes
 * and the buttons, and the OK click closes the dialog only when both sizes pass their check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The graphics of best-worst answers: the checked and unchecked graphic of the best and of the
    /// worst column (file names in the study's graphics folder, or script) and the size they are
    /// shown at. The caller fills the fields and reads them back on OK.
    /// </summary>
    public class BestWorstGraphicalSelectForm : Form
    {
        public TextBox txtGraphicalCheckboxBest;
        public TextBox txtGraphicalCheckboxBestChecked;
        public TextBox txtGraphicalCheckboxWorst;
        public TextBox txtGraphicalCheckboxWorstChecked;
        public NumericTextBox ctlGraphicHeight;
        public NumericTextBox ctlGraphicWidth;
        private Label lblGraphicHeight;
        private Label lblGraphicWidth;
        private Button cmdOK;
        private Button cmdCancel;

        public BestWorstGraphicalSelectForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The size may be left empty (the graphic's own size); otherwise it is a number of
        /// pixels.
        /// </summary>
        private void cmdOK_Click(object sender, EventArgs e)
        {
            // A size passes when it is empty or when VerifyBetween returns true for 1 to 9999,
            // with the label's text naming the field. MaxLength 4 matches that upper bound. The
            // width is checked only after the height passes, and on any failure DialogResult stays
            // unset, so the dialog stays open.
            if ((ctlGraphicHeight.Text == "" || ctlGraphicHeight.VerifyBetween(lblGraphicHeight.Text, 1, 9999))
                && (ctlGraphicWidth.Text == "" || ctlGraphicWidth.VerifyBetween(lblGraphicWidth.Text, 1, 9999)))
            {
                DialogResult = DialogResult.OK;
            }
        }

        private TextBox AddGraphicRow(string strLabel, int lTop)
        {
            // The label is placed 3 pixels below the box's top so its text lines up with the box;
            // the callers space rows 28 pixels apart.
            Controls.Add(new Label { AutoSize = true, Location = new Point(12, lTop + 3), Text = strLabel });
            var txt = new TextBox { Location = new Point(170, lTop), Size = new Size(230, 20) };
            Controls.Add(txt);
            return txt;
        }

        private void InitializeComponent()
        {
            this.txtGraphicalCheckboxBest = AddGraphicRow("&Best, not selected:", 12);
            this.txtGraphicalCheckboxBestChecked = AddGraphicRow("Best, &selected:", 40);
            this.txtGraphicalCheckboxWorst = AddGraphicRow("&Worst, not selected:", 68);
            this.txtGraphicalCheckboxWorstChecked = AddGraphicRow("Worst, s&elected:", 96);

            this.lblGraphicHeight = new Label { AutoSize = true, Location = new Point(12, 135), Text = "Graphic &height" };
            this.ctlGraphicHeight = new NumericTextBox { Location = new Point(170, 132), Size = new Size(60, 20), MaxLength = 4 };
            this.lblGraphicWidth = new Label { AutoSize = true, Location = new Point(12, 163), Text = "Graphic w&idth" };
            this.ctlGraphicWidth = new NumericTextBox { Location = new Point(170, 160), Size = new Size(60, 20), MaxLength = 4 };
            this.cmdOK = new Button { Location = new Point(244, 196), Size = new Size(75, 23), Text = "OK" };
            this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
            this.cmdCancel = new Button { Location = new Point(325, 196), Size = new Size(75, 23), Text = "Cancel", DialogResult = DialogResult.Cancel };

            this.Controls.AddRange(new Control[] { this.lblGraphicHeight, this.ctlGraphicHeight, this.lblGraphicWidth, this.ctlGraphicWidth, this.cmdOK, this.cmdCancel });
            this.AcceptButton = this.cmdOK;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new Size(412, 231);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Best/Worst Graphics";
        }
    }
}
