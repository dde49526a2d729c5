using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A text box whose value is either plain text (or, with Numeric, a number) or BRASATEC Script
    /// tagged with [% and %]. Verify checks the value against the Allow* settings and tells the user
    /// what is wrong, naming the field by the caption it is given. With HtmlToolbar, a small toolbar
    /// right of the text wraps the selection in bold, italic or underline tags.
    /// </summary>
    public class ScriptTextBox : UserControl
    {
        private readonly TextBox txtValue;
        private readonly ToolStrip tsHtml;
        private bool m_bHtmlToolbar;

        /// <summary>
        /// Raised whenever the text changes.
        /// </summary>
        public event EventHandler Change;

        public ScriptTextBox()
        {
            txtValue = new TextBox { Dock = DockStyle.Fill };
            tsHtml = new ToolStrip { Dock = DockStyle.Right, LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow, GripStyle = ToolStripGripStyle.Hidden, Visible = false };
            tsHtml.Items.Add(CreateTagButton("B", "b", FontStyle.Bold));
            tsHtml.Items.Add(CreateTagButton("I", "i", FontStyle.Italic));
            tsHtml.Items.Add(CreateTagButton("U", "u", FontStyle.Underline));

            Controls.Add(txtValue);
            Controls.Add(tsHtml);
            Size = new Size(100, 20);

            txtValue.TextChanged += (sender, e) =>
            {
                OnTextChanged(e);
                Change?.Invoke(this, e);
            };
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return txtValue.Text; }
            set { txtValue.Text = value; }
        }

        /// <summary>
        /// The value, when it is not script, must be a number.
        /// </summary>
        [DefaultValue(false)]
        public bool Numeric { get; set; }

        [DefaultValue(false)]
        public bool AllowDecimal { get; set; }

        [DefaultValue(false)]
        public bool AllowNegative { get; set; }

        [DefaultValue(false)]
        public bool AllowEmpty { get; set; }

        [DefaultValue(false)]
        public bool HtmlToolbar
        {
            get { return m_bHtmlToolbar; }
            set
            {
                m_bHtmlToolbar = value;
                tsHtml.Visible = value;
            }
        }

        /// <summary>
        /// True when the whole value is tagged BRASATEC Script.
        /// </summary>
        public bool IsScript()
        {
            return ScriptMethods.IsTaggedScript(Text.Trim());
        }

        public bool Verify(string strCaption)
        {
            NumericValidator oValidator = CreateValidator(strCaption);
            if (Numeric)
            {
                return Report(oValidator.Verify() ? null : oValidator.LastError);
            }
            return Report(VerifyText(strCaption));
        }

        public bool VerifyBetween(string strCaption, double dMin, double dMax)
        {
            if (!Verify(strCaption))
            {
                return false;
            }
            NumericValidator oValidator = CreateValidator(strCaption);
            return Report(oValidator.VerifyBetween(dMin, dMax) ? null : oValidator.LastError);
        }

        public bool VerifyLessThanOrEqual(string strCaption, double dValue)
        {
            if (!Verify(strCaption))
            {
                return false;
            }
            NumericValidator oValidator = CreateValidator(strCaption);
            return Report(oValidator.VerifyLessThanOrEqual(dValue) ? null : oValidator.LastError);
        }

        public new void Focus()
        {
            txtValue.Focus();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            txtValue.Font = Font;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            txtValue.Enabled = tsHtml.Enabled = Enabled;
        }

        /// <summary>
        /// The error of a text value, or null: empty text needs AllowEmpty, and script must be
        /// tagged at both ends.
        /// </summary>
        private string VerifyText(string strCaption)
        {
            string strDescription = NumericTextBox.CaptionToDescription(strCaption);
            string strText = Text.Trim();
            if (strText.Length == 0)
            {
                return AllowEmpty ? null : String.Format("The value for '{0}' may not be empty.", strDescription);
            }
            bool bStart = strText.Contains("[%");
            bool bEnd = strText.Contains("%]");
            if ((bStart || bEnd) && !IsScript())
            {
                return String.Format("The value for '{0}' is not valid.  BRASATEC Script must begin with [% and end with %].", strDescription);
            }
            return null;
        }

        private NumericValidator CreateValidator(string strCaption)
        {
            return new NumericValidator
            {
                AllowDecimal = AllowDecimal,
                AllowEmpty = AllowEmpty,
                AllowNegative = AllowNegative,
                AllowScript = true,
                Description = NumericTextBox.CaptionToDescription(strCaption),
                Text = Text.Trim()
            };
        }

        private bool Report(string strError)
        {
            if (strError == null)
            {
                return true;
            }
            MessageBox.Show(FindForm(), strError, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            txtValue.Focus();
            txtValue.SelectAll();
            return false;
        }

        private ToolStripButton CreateTagButton(string strText, string strTag, FontStyle enumStyle)
        {
            var oButton = new ToolStripButton(strText) { DisplayStyle = ToolStripItemDisplayStyle.Text };
            oButton.Font = new Font(oButton.Font, enumStyle);
            oButton.Click += (sender, e) =>
            {
                int iStart = txtValue.SelectionStart;
                string strSelected = txtValue.SelectedText;
                txtValue.SelectedText = "<" + strTag + ">" + strSelected + "</" + strTag + ">";
                txtValue.Select(iStart + strTag.Length + 2, strSelected.Length);
                txtValue.Focus();
            };
            return oButton;
        }
    }
}
