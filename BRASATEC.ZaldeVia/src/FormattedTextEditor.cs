/*
 * A composite control made of a caption, a one-line text box, a "..." button and a
 * TextFormatEditor, tied together through the FormattedText property. The text box holds the text
 * in single-line form. It is converted from the stored text on set, and back to multi-line form on
 * get and around the syntax editor dialog. The formatting comes from, and goes to, the embedded
 * TextFormatEditor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits a formatted text: its label, the text (HTML with BRASATEC Script, editable in a larger
    /// editor through "...") and its formatting.
    /// </summary>
    public class FormattedTextEditor : UserControl
    {
        private readonly Label lblCaption;
        private readonly TextBox txtText;
        private readonly Button cmdEdit;
        private readonly TextFormatEditor ctlFormat;

        public FormattedTextEditor()
        {
            lblCaption = new Label { AutoSize = true, Location = new Point(0, 4) };
            txtText = new TextBox { Location = new Point(0, 20), Width = 380, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            cmdEdit = new Button { Text = "...", Location = new Point(384, 19), Size = new Size(28, 22), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            // Because they are anchored left and right, the text box and the format editor widen
            // with the control while the button keeps to the right edge.
            ctlFormat = new TextFormatEditor { ShowLabel = false, Location = new Point(0, 44), Width = 412, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };

            Size = new Size(412, 92);
            Controls.AddRange(new Control[] { lblCaption, txtText, cmdEdit, ctlFormat });

            cmdEdit.Click += cmdEdit_Click;
        }

        [DefaultValue("")]
        public string Label
        {
            get { return lblCaption.Text; }
            set { lblCaption.Text = value; }
        }

        /// <summary>
        /// This property is hidden from the Properties window and is not written into designer
        /// code.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CFormattedText FormattedText
        {
            get
            {
                // The object comes from the format editor, and its Text is overwritten with the
                // text box's content. Edits in the text box therefore win over any text the format
                // editor holds.
                CFormattedText oResult = ctlFormat.FormattedText;
                oResult.Text = GlobalMethods.SingleToMultiLine(txtText.Text);
                return oResult;
            }
            set
            {
                ctlFormat.FormattedText = value;
                // A null value empties the text box, and so does a null Text.
                txtText.Text = value == null ? "" : GlobalMethods.MultiToSingleLine(value.Text ?? "");
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            // The four child controls are set explicitly so that they all follow this control's
            // Enabled state together.
            lblCaption.Enabled = txtText.Enabled = cmdEdit.Enabled = ctlFormat.Enabled = Enabled;
        }

        private void cmdEdit_Click(object sender, EventArgs e)
        {
            using (SyntaxEditorForm dlg = new SyntaxEditorForm())
            {
                dlg.Text = Label;
                dlg.EditText = GlobalMethods.SingleToMultiLine(txtText.Text);
                dlg.Language = CGlobalVariables.Singleton.HtmlLanguage;
                dlg.Previewable = false;
                if (dlg.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    txtText.Text = GlobalMethods.MultiToSingleLine(dlg.EditText);
                }
            }
        }
    }
}
