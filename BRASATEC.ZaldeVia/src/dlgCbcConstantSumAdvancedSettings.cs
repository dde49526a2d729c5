/*
 * Collects the advanced constant-sum settings as raw text and checks them only when OK is clicked.
 * Each field must be empty or a non-negative number read with the invariant culture, so "2.5"
 * parses but "2,5" does not. The two tolerances may be fractional only when AllowDecimals is set
 * before the dialog is shown, while the width must always be whole. The first field that fails
 * shows a warning, gets the focus and keeps the dialog open.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The advanced constant-sum settings of a CBC exercise: how far the answers may sum above and
    /// below the total (e.g. total 100, over 5, under 3 accepts 97 to 105) and the width of the
    /// input boxes. Empty fields mean no tolerance or the default width. The tolerances are whole
    /// numbers unless the exercise allows decimals. The caller reads the values back on OK.
    /// </summary>
    public class dlgCbcConstantSumAdvancedSettings : Form
    {
        private Label lblErrorOver;
        private TextBox txtErrorOver;
        private Label lblErrorUnder;
        private TextBox txtErrorUnder;
        private Label lblInputBoxWidth;
        private TextBox txtInputBoxWidth;
        private Button cmdOK;
        private Button cmdCancel;

        public dlgCbcConstantSumAdvancedSettings()
        {
            InitializeComponent();
        }

        public bool AllowDecimals { get; set; }

        public string ErrorOver
        {
            // The getters trim, so a value of only spaces reads back as empty, the same as no
            // entry.
            get { return txtErrorOver.Text.Trim(); }
            set { txtErrorOver.Text = value ?? ""; }
        }

        public string ErrorUnder
        {
            get { return txtErrorUnder.Text.Trim(); }
            set { txtErrorUnder.Text = value ?? ""; }
        }

        public string InputBoxWidth
        {
            get { return txtInputBoxWidth.Text.Trim(); }
            set { txtInputBoxWidth.Text = value ?? ""; }
        }

        /// <summary>
        /// Returns true for an empty box or a valid amount. Otherwise it warns, focuses the box and
        /// returns false. Example without decimals: "3" passes; "2.5" fails because Math.Floor
        /// gives 2, which differs from 2.5; "-1" fails the &gt;= 0 test; "abc" fails the parse.
        /// </summary>
        private bool VerifyAmount(TextBox txt, string strCaption, bool bDecimals)
        {
            string strText = txt.Text.Trim();
            if (strText == "")
            {
                return true;
            }
            double dValue;
            if (double.TryParse(strText, NumberStyles.Float, CultureInfo.InvariantCulture, out dValue) && dValue >= 0
                && (bDecimals || dValue == Math.Floor(dValue)))
            {
                return true;
            }
            MessageBox.Show(this, strCaption + " must be " + (bDecimals ? "a number" : "a whole number") + " of zero or more.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            txt.Focus();
            return false;
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // The && chain stops at the first failure, so the user sees one warning at a time.
            // Without a valid set the result stays None and the form stays open.
            if (VerifyAmount(txtErrorOver, "Allowed amount over the total", AllowDecimals)
                && VerifyAmount(txtErrorUnder, "Allowed amount under the total", AllowDecimals)
                && VerifyAmount(txtInputBoxWidth, "Input box width", false))
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void InitializeComponent()
        {
            this.lblErrorOver = new Label { AutoSize = true, Location = new Point(12, 15), Text = "Allowed amount &over the total:" };
            this.txtErrorOver = new TextBox { Location = new Point(200, 12), Size = new Size(80, 20) };
            this.lblErrorUnder = new Label { AutoSize = true, Location = new Point(12, 43), Text = "Allowed amount &under the total:" };
            this.txtErrorUnder = new TextBox { Location = new Point(200, 40), Size = new Size(80, 20) };
            this.lblInputBoxWidth = new Label { AutoSize = true, Location = new Point(12, 71), Text = "&Input box width (pixels):" };
            this.txtInputBoxWidth = new TextBox { Location = new Point(200, 68), Size = new Size(80, 20) };
            this.cmdOK = new Button { Location = new Point(124, 104), Size = new Size(75, 23), Text = "OK" };
            this.cmdOK.Click += new EventHandler(this.cmdOK_Click);
            this.cmdCancel = new Button { Location = new Point(205, 104), Size = new Size(75, 23), Text = "Cancel", DialogResult = DialogResult.Cancel };

            this.Controls.AddRange(new Control[]
            {
                this.lblErrorOver, this.txtErrorOver, this.lblErrorUnder, this.txtErrorUnder,
                this.lblInputBoxWidth, this.txtInputBoxWidth, this.cmdOK, this.cmdCancel
            });
            this.AcceptButton = this.cmdOK;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new Size(292, 139);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Constant Sum Advanced Settings";
        }
    }
}
