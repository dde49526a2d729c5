/*
 * Shows a dialog around a syntax editor whose text the caller sets and reads through EditText.
 * Setting EditText also stores the baseline that Modified compares with, so the text should be set
 * before the form is shown. The tag buttons and the color dialog all insert through WrapSelection,
 * which puts markup around the editor's selection. Preview renders the current text in a separate
 * dialog. HtmlToolBar, ShowColorOptions and Previewable hide parts of the form, and HtmlToolBar
 * also moves the editor into the space that is freed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits a text (HTML with BRASATEC Script) in a syntax editor coloured by Language. OK keeps
    /// the edit: EditText gives the text and Modified whether it differs from the text given. The
    /// HTML toolbar wraps the selection in tags, the color button inserts a coloured span, and
    /// Preview shows the HTML.
    /// </summary>
    public class SyntaxEditorForm : Form
    {
        private readonly SyntaxEditor ctlEditor;
        private readonly ToolStrip tsHtml;
        private readonly ToolStripButton cmdColor;
        private readonly Button cmdPreview;
        private readonly Button cmdHelp;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;
        /// <summary>
        /// Holds the text last given to EditText; it starts empty so that Modified works before any
        /// text is set.
        /// </summary>
        private string m_strOriginalText = "";

        public SyntaxEditorForm()
        {
            ctlEditor = new SyntaxEditor
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(8, 33),
                Size = new Size(584, 330)
            };
            ctlEditor.Document.Multiline = true;

            tsHtml = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
            tsHtml.Items.Add(CreateTagButton("B", "<b>", "</b>", FontStyle.Bold));
            tsHtml.Items.Add(CreateTagButton("I", "<i>", "</i>", FontStyle.Italic));
            tsHtml.Items.Add(CreateTagButton("U", "<u>", "</u>", FontStyle.Underline));
            // An empty end tag makes Line Break insert <br> before the selection without closing
            // anything.
            tsHtml.Items.Add(CreateTagButton("Line Break", "<br>", "", FontStyle.Regular));
            cmdColor = new ToolStripButton("Color...") { DisplayStyle = ToolStripItemDisplayStyle.Text };
            cmdColor.Click += cmdColor_Click;
            tsHtml.Items.Add(cmdColor);

            cmdHelp = new Button { Text = "Help", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(8, 372), Size = new Size(80, 25) };
            cmdPreview = new Button { Text = "Preview", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(94, 372), Size = new Size(80, 25) };
            // The DialogResult set on OK and Cancel closes the form with that result when it was
            // shown with ShowDialog.
            cmdOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(426, 372), Size = new Size(80, 25) };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(512, 372), Size = new Size(80, 25) };

            Text = "Edit Text";
            ClientSize = new Size(600, 405);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[] { ctlEditor, tsHtml, cmdHelp, cmdPreview, cmdOK, cmdCancel });

            // These are set only after all controls exist, because the HtmlToolBar setter reads
            // cmdOK.Top and moves the editor.
            HtmlToolBar = true;
            ShowColorOptions = true;
            Previewable = true;

            cmdPreview.Click += cmdPreview_Click;
            cmdHelp.Click += (sender, e) => Program.ShowHelpTopic(this, HelpContextId);
            HelpRequested += (sender, e) =>
            {
                Program.ShowHelpTopic(this, HelpContextId);
                // Marking the request handled keeps the help request from also reaching the parent
                // form.
                e.Handled = true;
            };
        }

        public string HelpContextId { get; set; }

        /// <summary>
        /// The text edited; setting it also makes it the text Modified compares with.
        /// </summary>
        public string EditText
        {
            get { return ctlEditor.Document.Text; }
            set
            {
                // A null value is kept as empty text, so Modified then compares against empty
                // text.
                m_strOriginalText = value ?? "";
                ctlEditor.Document.Text = m_strOriginalText;
            }
        }

        public bool Modified
        {
            // The comparison is exact and case-sensitive; typing a character and deleting it again
            // leaves Modified false.
            get { return EditText != m_strOriginalText; }
        }

        public SyntaxLanguage Language
        {
            get { return ctlEditor.Document.Language; }
            set { ctlEditor.Document.Language = value; }
        }

        public bool HtmlToolBar
        {
            get { return tsHtml.Visible; }
            set
            {
                tsHtml.Visible = value;
                // The editor sits at 33, below the toolbar, or moves up to 8, and its height fills
                // the space down to 9 pixels above OK: with OK at 372 that gives 372 - 9 - 33 =
                // 330 with the toolbar shown, or 355 with it hidden.
                ctlEditor.Top = value ? 33 : 8;
                ctlEditor.Height = cmdOK.Top - 9 - ctlEditor.Top;
            }
        }

        public bool ShowColorOptions
        {
            get { return cmdColor.Visible; }
            set { cmdColor.Visible = value; }
        }

        public bool Previewable
        {
            get { return cmdPreview.Visible; }
            set { cmdPreview.Visible = value; }
        }

        private ToolStripButton CreateTagButton(string strText, string strStart, string strEnd, FontStyle enumStyle)
        {
            var oButton = new ToolStripButton(strText) { DisplayStyle = ToolStripItemDisplayStyle.Text };
            oButton.Font = new Font(oButton.Font, enumStyle);
            // Each button's handler captures its own start and end tags.
            oButton.Click += (sender, e) => WrapSelection(strStart, strEnd);
            return oButton;
        }

        private void WrapSelection(string strStart, string strEnd)
        {
            // InsertSurroundingText puts the start text before the selection and the end text
            // after it; focus is then put back on the editor so typing can continue.
            ctlEditor.SelectedView.InsertSurroundingText(strStart, strEnd);
            ctlEditor.Focus();
        }

        private void cmdColor_Click(object sender, EventArgs e)
        {
            using (ColorDialog dlgColor = new ColorDialog { FullOpen = true })
            {
                if (dlgColor.ShowDialog(this) == DialogResult.OK)
                {
                    // Each channel becomes two upper-case hex digits, so red 255, green 128 and
                    // blue 0 give #FF8000.
                    string strColor = string.Format("#{0:X2}{1:X2}{2:X2}", dlgColor.Color.R, dlgColor.Color.G, dlgColor.Color.B);
                    WrapSelection("<span style=\"color: " + strColor + "\">", "</span>");
                }
            }
        }

        /// <summary>
        /// Shows the text as HTML.
        /// </summary>
        private void cmdPreview_Click(object sender, EventArgs e)
        {
            // Both the preview form and its browser are disposed once the preview is closed.
            using (Form frmPreview = new Form { Text = "Preview", ClientSize = new Size(600, 400), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            using (WebBrowser wbPreview = new WebBrowser { Dock = DockStyle.Fill })
            {
                frmPreview.Controls.Add(wbPreview);
                // The text goes into the body exactly as written, so its tags render as HTML.
                wbPreview.DocumentText = "<html><body>" + EditText + "</body></html>";
                frmPreview.ShowDialog(this);
            }
        }
    }
}
