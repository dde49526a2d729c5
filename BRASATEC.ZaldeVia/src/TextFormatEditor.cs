/*
 * Shows a label and a row of format controls in one flow panel, loads them from a CFormattedText
 * and builds a new CFormattedText from them. The setter keeps the given object as the base. The
 * getter starts from a Clone of that base and overwrites only the formatting the controls hold, so
 * any other settings of the text pass through unchanged. TextPosition rebuilds the panel's order,
 * and the control's Enabled value is passed down to every control in the panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits the formatting of a text (bold, italic, underline, color, size and alignment) beside
    /// its label. FormattedText gives a copy of the text given with the formatting as edited; a
    /// style that is not pressed keeps its default.
    /// </summary>
    public class TextFormatEditor : UserControl
    {
        private readonly Label lblCaption;
        private readonly FlowLayoutPanel pnlFormat;
        private readonly CheckBox chkBold;
        private readonly CheckBox chkItalic;
        private readonly CheckBox chkUnderline;
        private readonly ColorPicker ctlColor;
        private readonly Label lblSize;
        private readonly TextBox txtSize;
        private readonly ComboBox cboAlign;
        /// <summary>
        /// Holds the last value given to FormattedText; its Bold, Italic, Underline and Alignment
        /// decide what unpressed buttons and an empty alignment choice give back.
        /// </summary>
        private CFormattedText m_oFormattedText = new CFormattedText();
        /// <summary>
        /// LEFT by default, which puts the label first.
        /// </summary>
        private EInputLabelPosition.Enum m_enumTextPosition = EInputLabelPosition.Enum.LEFT;

        public TextFormatEditor()
        {
            lblCaption = new Label { AutoSize = true, Margin = new Padding(0, 8, 6, 0) };
            chkBold = CreateStyleButton("B", FontStyle.Bold);
            chkItalic = CreateStyleButton("I", FontStyle.Italic);
            chkUnderline = CreateStyleButton("U", FontStyle.Underline);
            ctlColor = new ColorPicker { Caption = "Color", Margin = new Padding(3, 0, 3, 0) };
            lblSize = new Label { Text = "Size", AutoSize = true, Margin = new Padding(6, 8, 2, 0) };
            txtSize = new TextBox { Width = 40, Margin = new Padding(0, 4, 6, 0) };
            cboAlign = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 64, Margin = new Padding(0, 4, 0, 0) };
            // The alignment list comes from EAlign's left, center and right options, and its
            // indexes are what EnumToLcrOption and LcrOptionToEnum convert.
            cboAlign.Items.AddRange(EAlign.GetLcrOptions());
            // A font taken from the screen (e.g. the CBC headers' Courier New) widens the box to its longest option.
            cboAlign.FontChanged += (sender, e) => cboAlign.Width = Math.Max(64, cboAlign.Items.Cast<string>().Max(o => TextRenderer.MeasureText(o, cboAlign.Font, Size.Empty, TextFormatFlags.NoPadding).Width) + 20);

            pnlFormat = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Dock = DockStyle.Fill };
            // Fills the panel before it is added; TextPosition calls this again to change the
            // order.
            ArrangeControls();
            Controls.Add(pnlFormat);
            Size = new Size(420, 44);
        }

        /// <summary>
        /// The label's text.
        /// </summary>
        [DefaultValue("")]
        public string Label
        {
            get { return lblCaption.Text; }
            set { lblCaption.Text = value; }
        }

        [DefaultValue(true)]
        public bool ShowLabel
        {
            get { return lblCaption.Visible; }
            set { lblCaption.Visible = value; }
        }

        /// <summary>
        /// Whether the label is left or right of the format controls.
        /// </summary>
        public EInputLabelPosition.Enum TextPosition
        {
            get { return m_enumTextPosition; }
            set
            {
                m_enumTextPosition = value;
                ArrangeControls();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CFormattedText FormattedText
        {
            get
            {
                CFormattedText oResult = m_oFormattedText.Clone();
                oResult.Bold = StyleToYesNo(chkBold, m_oFormattedText.Bold);
                oResult.Italic = StyleToYesNo(chkItalic, m_oFormattedText.Italic);
                oResult.Underline = StyleToYesNo(chkUnderline, m_oFormattedText.Underline);
                // Color and Size always come from the controls, with Size trimmed, so an emptied
                // box gives empty text.
                oResult.Color = ctlColor.Color;
                oResult.Size = txtSize.Text.Trim();
                // With no alignment chosen, the given alignment is kept.
                oResult.Alignment = cboAlign.SelectedIndex < 0 ? m_oFormattedText.Alignment : EAlign.LcrOptionToEnum(cboAlign.SelectedIndex);
                return oResult;
            }
            set
            {
                // A null value starts from a new CFormattedText.
                m_oFormattedText = value == null ? new CFormattedText() : value.Clone();
                chkBold.Checked = m_oFormattedText.Bold == EYesNo.Enum.YES;
                chkItalic.Checked = m_oFormattedText.Italic == EYesNo.Enum.YES;
                chkUnderline.Checked = m_oFormattedText.Underline == EYesNo.Enum.YES;
                // A null color or size shows as an empty box, which the getter then returns as an
                // empty string.
                ctlColor.Color = m_oFormattedText.Color ?? "";
                txtSize.Text = m_oFormattedText.Size ?? "";
                int lAlign = EAlign.EnumToLcrOption(m_oFormattedText.Alignment);
                // An option index outside the list's range leaves the box unselected, so the
                // getter returns the given alignment unchanged.
                cboAlign.SelectedIndex = lAlign >= 0 && lAlign < cboAlign.Items.Count ? lAlign : -1;
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            // Every control in the panel, the label included, takes this control's Enabled value.
            foreach (Control oControl in pnlFormat.Controls)
            {
                oControl.Enabled = Enabled;
            }
        }

        /// <summary>
        /// A pressed style is YES; one the user released is NO where it was YES, and keeps its
        /// default otherwise.
        /// </summary>
        private static EYesNo.Enum StyleToYesNo(CheckBox chkStyle, EYesNo.Enum enumGiven)
        {
            if (chkStyle.Checked)
            {
                return EYesNo.Enum.YES;
            }
            // For example, a given Bold of YES with the button released gives NO, while any other
            // given value with the button released is kept, so a text with no bold setting is not
            // forced to NO.
            return enumGiven == EYesNo.Enum.YES ? EYesNo.Enum.NO : enumGiven;
        }

        private static CheckBox CreateStyleButton(string strText, FontStyle enumStyle)
        {
            var chkStyle = new CheckBox
            {
                Text = strText,
                Appearance = Appearance.Button,
                TextAlign = ContentAlignment.MiddleCenter,
                Size = new Size(26, 24),
                Margin = new Padding(0, 3, 2, 0)
            };
            // The caption is drawn in the style the button sets, so B appears bold.
            chkStyle.Font = new Font(chkStyle.Font, enumStyle);
            return chkStyle;
        }

        private void ArrangeControls()
        {
            // Clear only detaches the controls, and they are added back in the new order.
            pnlFormat.Controls.Clear();
            // Every position except RIGHT puts the label before the format controls.
            if (m_enumTextPosition != EInputLabelPosition.Enum.RIGHT)
            {
                pnlFormat.Controls.Add(lblCaption);
            }
            pnlFormat.Controls.AddRange(new Control[] { chkBold, chkItalic, chkUnderline, ctlColor, lblSize, txtSize, cboAlign });
            if (m_enumTextPosition == EInputLabelPosition.Enum.RIGHT)
            {
                pnlFormat.Controls.Add(lblCaption);
            }
        }
    }
}
