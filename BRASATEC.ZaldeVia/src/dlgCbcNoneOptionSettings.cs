/*
 * Edits the two kinds of none option in one form but enables only the group that matches the
 * NoneOption value the caller sets. Any value other than traditional or dual-response disables
 * both groups. The alignment and position combo boxes map their indexes to enum values through
 * fixed orders, and an unselected or unknown entry falls back to the first item. OK carries a
 * DialogResult of its own, so it closes the dialog without checking anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The texts of a CBC exercise's none option. A traditional none option is an extra concept:
    /// its text, its alignment and, in shelf-facing displays, whether it follows the last concept
    /// or sits where the task's text calls CBCNone( ). A dual-response none is a follow-up
    /// question: its text, the yes and no answers and the error text. Only the part of the chosen
    /// kind is offered. The caller fills the properties and reads them back on OK.
    /// </summary>
    public class dlgCbcNoneOptionSettings : Form
    {
        /// <summary>
        /// The order must match the cboTradAlign items "Default, Left, Center, Right", because an
        /// item's index is used as its position in this array.
        /// </summary>
        private static readonly EAlign.Enum[] s_aeAlign = { EAlign.Enum.DEFAULT, EAlign.Enum.LEFT, EAlign.Enum.CENTER, EAlign.Enum.RIGHT };

        private GroupBox grpTraditional;
        private TextBox txtTradText;
        private ComboBox cboTradAlign;
        private ComboBox cboTradPosition;
        private GroupBox grpDual;
        private FormattedTextEditor ctlDualText;
        private TextBox txtDualYesText;
        private TextBox txtDualNoText;
        private TextBox txtDualErrorString;
        private Button cmdOK;
        private Button cmdCancel;

        public dlgCbcNoneOptionSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The property has no getter, so set it before the dialog is shown to decide which group
        /// is editable.
        /// </summary>
        public ENoneAlternative.Enum NoneOption
        {
            set
            {
                grpTraditional.Enabled = value == ENoneAlternative.Enum.TRADITIONAL;
                grpDual.Enabled = value == ENoneAlternative.Enum.DUAL_RESPONSE;
            }
        }

        public bool ShelfFacing
        {
            // Only the position combo box depends on shelf facing. The text and alignment stay
            // editable either way.
            set { cboTradPosition.Enabled = value; }
        }

        public string TradText
        {
            get { return txtTradText.Text; }
            set { txtTradText.Text = value ?? ""; }
        }

        public EAlign.Enum TradAlign
        {
            // When nothing is selected, SelectedIndex is -1, which Math.Max raises to 0, so the
            // getter returns DEFAULT.
            get { return s_aeAlign[Math.Max(0, cboTradAlign.SelectedIndex)]; }
            // A value that is not in s_aeAlign gives IndexOf -1, which becomes 0, so the box shows
            // "Default".
            set { cboTradAlign.SelectedIndex = Math.Max(0, Array.IndexOf(s_aeAlign, value)); }
        }

        public ENoneOptionPositionType.Enum TradPosition
        {
            // Index 1 is the "Task's Header or Footer (CBCNone( ))" item. Any other index,
            // including none selected, reads as after the last concept.
            get { return cboTradPosition.SelectedIndex == 1 ? ENoneOptionPositionType.Enum.CUSTOM_NONE_POSITION : ENoneOptionPositionType.Enum.LAST_CONCEPT_NONE_POSITION; }
            set { cboTradPosition.SelectedIndex = value == ENoneOptionPositionType.Enum.CUSTOM_NONE_POSITION ? 1 : 0; }
        }

        public CFormattedText DualText
        {
            get { return ctlDualText.FormattedText; }
            set { ctlDualText.FormattedText = value; }
        }

        public string DualYesText
        {
            get { return txtDualYesText.Text; }
            set { txtDualYesText.Text = value ?? ""; }
        }

        public string DualNoText
        {
            get { return txtDualNoText.Text; }
            set { txtDualNoText.Text = value ?? ""; }
        }

        public string DualErrorString
        {
            get { return txtDualErrorString.Text; }
            set { txtDualErrorString.Text = value ?? ""; }
        }

        /// <summary>
        /// Adds a label at x 10 and a 300-wide text box at x 150 to oParent and returns the box.
        /// The label sits 3 pixels below lTop so that its text lines up with the box.
        /// </summary>
        private static TextBox AddRow(Control oParent, string strLabel, int lTop)
        {
            oParent.Controls.Add(new Label { AutoSize = true, Location = new Point(10, lTop + 3), Text = strLabel });
            var txt = new TextBox { Location = new Point(150, lTop), Size = new Size(300, 20) };
            oParent.Controls.Add(txt);
            return txt;
        }

        private void InitializeComponent()
        {
            this.grpTraditional = new GroupBox { Location = new Point(12, 8), Size = new Size(464, 110), Text = "Traditional None Option" };
            this.txtTradText = AddRow(this.grpTraditional, "&Text for None Option:", 20);
            this.grpTraditional.Controls.Add(new Label { AutoSize = true, Location = new Point(10, 51), Text = "&Alignment:" });
            this.cboTradAlign = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(150, 48), Size = new Size(150, 21) };
            this.cboTradAlign.Items.AddRange(new object[] { "Default", "Left", "Center", "Right" });
            this.grpTraditional.Controls.Add(this.cboTradAlign);
            this.grpTraditional.Controls.Add(new Label { AutoSize = true, Location = new Point(10, 79), Text = "&Position (shelf facing):" });
            this.cboTradPosition = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(150, 76), Size = new Size(300, 21) };
            this.cboTradPosition.Items.AddRange(new object[] { "After the last concept", "Task's Header or Footer (CBCNone( ))" });
            this.grpTraditional.Controls.Add(this.cboTradPosition);

            this.grpDual = new GroupBox { Location = new Point(12, 126), Size = new Size(464, 190), Text = "Dual-Response None" };
            this.ctlDualText = new FormattedTextEditor { Label = "&Question text:", Location = new Point(10, 16), Size = new Size(440, 88) };
            this.grpDual.Controls.Add(this.ctlDualText);
            this.txtDualYesText = AddRow(this.grpDual, "&Yes text:", 108);
            this.txtDualNoText = AddRow(this.grpDual, "&No text:", 136);
            this.txtDualErrorString = AddRow(this.grpDual, "&Error text:", 164);

            this.cmdOK = new Button { Location = new Point(320, 326), Size = new Size(75, 23), Text = "OK", DialogResult = DialogResult.OK };
            this.cmdCancel = new Button { Location = new Point(401, 326), Size = new Size(75, 23), Text = "Cancel", DialogResult = DialogResult.Cancel };

            this.Controls.AddRange(new Control[] { this.grpTraditional, this.grpDual, this.cmdOK, this.cmdCancel });
            this.AcceptButton = this.cmdOK;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new Size(488, 361);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "None Option Settings";
        }
    }
}
