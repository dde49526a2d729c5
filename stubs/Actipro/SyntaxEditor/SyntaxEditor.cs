// Stands in for Actipro SyntaxEditor's SyntaxEditor control: a text editor (a TextBox inside)
// whose Document holds the text and language. Each typed character goes through the language's
// key-typed hook (and so its triggers), and the mouse resting on a token through its hover hook.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class SyntaxEditor : Control
    {
        /// <summary>
        /// A plain TextBox holds and draws the text, so nothing is colored by syntax and no
        /// outlining is shown, unlike Actipro's control, which draws its text itself.
        /// </summary>
        private readonly TextBox m_oBox = new TextBox { Dock = DockStyle.Fill, Multiline = true, BorderStyle = BorderStyle.None, ScrollBars = ScrollBars.Both, WordWrap = false };
        private readonly ToolTip m_oToolTip = new ToolTip();
        private Document m_oDocument;
        private bool m_bSyncing;
        private Keys m_eLastKeyData;

        public SyntaxEditor()
        {
            Caret = new Caret(m_oBox);
            SelectedView = new EditorView(this, m_oBox);
            IntelliPrompt = new IntelliPrompt(this);
            Controls.Add(m_oBox);
            Document = new Document();
            m_oBox.TextChanged += (s, e) => SyncFromBox();
            m_oBox.KeyDown += (s, e) => m_eLastKeyData = e.KeyData;
            m_oBox.KeyPress += OnBoxKeyPress;
            m_oBox.MouseHover += OnBoxMouseHover;
        }

        /// <summary>The images of member list entries (one 16×16 image a kind).</summary>
        public static ImageList ReflectionImageList { get; } = new ImageList();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public Document Document
        {
            get { return m_oDocument; }
            set
            {
                if (m_oDocument != null)
                {
                    m_oDocument.TextChanged -= OnDocumentTextChanged;
                }
                m_oDocument = value ?? new Document();
                m_oDocument.TextChanged += OnDocumentTextChanged;
                m_oBox.Multiline = m_oDocument.Multiline;
                OnDocumentTextChanged(m_oDocument, EventArgs.Empty);
            }
        }

        public override string Text
        {
            get { return m_oDocument == null ? "" : m_oDocument.Text; }
            set
            {
                if (m_oDocument != null)
                {
                    m_oDocument.Text = value;
                }
            }
        }

        public override void ResetText()
        {
            m_oDocument.Text = "";
        }

        /// <summary>
        /// The size the document's text takes when drawn with g in the editor's font, wrapped to
        /// the width of size.
        /// </summary>
        public Size Measure(Graphics g, Size size)
        {
            return TextRenderer.MeasureText(g, m_oDocument.Text, Font, size, TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl);
        }

        public Caret Caret { get; private set; }
        public EditorView SelectedView { get; private set; }
        public IntelliPrompt IntelliPrompt { get; private set; }

        public bool AcceptsTab
        {
            get { return m_oBox.AcceptsTab; }
            set { m_oBox.AcceptsTab = value; }
        }

        public bool HideSelection
        {
            get { return m_oBox.HideSelection; }
            set { m_oBox.HideSelection = value; }
        }

        public ScrollBarType ScrollBarType
        {
            get { return m_oBox.ScrollBars == ScrollBars.Both ? ScrollBarType.Both : m_oBox.ScrollBars == ScrollBars.Horizontal ? ScrollBarType.Horizontal : m_oBox.ScrollBars == ScrollBars.Vertical ? ScrollBarType.Vertical : ScrollBarType.None; }
            set { m_oBox.ScrollBars = value == ScrollBarType.Both ? ScrollBars.Both : value == ScrollBarType.Horizontal ? ScrollBars.Horizontal : value == ScrollBarType.Vertical ? ScrollBars.Vertical : ScrollBars.None; }
        }

        /// <summary>The left margin (in pixels) kept free for selecting whole lines.</summary>
        public int SelectionMarginWidth
        {
            // Here this is only left padding that moves the docked TextBox; clicking in it selects
            // no lines, unlike Actipro's selection margin.
            get { return Padding.Left; }
            set { Padding = new Padding(value, Padding.Top, Padding.Right, Padding.Bottom); }
        }

        /// <summary>
        /// These four are only stored and change nothing shown, unlike Actipro, where they turn on
        /// bracket highlighting, the indicator margin and split views.
        /// </summary>
        public bool BracketHighlightingInclusive { get; set; }
        public bool BracketHighlightingVisible { get; set; }
        public bool IndicatorMarginVisible { get; set; }
        public SyntaxEditorSplitType SplitType { get; set; }

        /// <summary>Mono's TextBox takes a one-line height as its handle is made; the box fills the editor again.</summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            PerformLayout();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            m_oBox.Focus();
        }

        private void OnDocumentTextChanged(object sender, EventArgs e)
        {
            if (!m_bSyncing && m_oBox.Text != m_oDocument.Text)
            {
                m_bSyncing = true;
                int caret = m_oBox.SelectionStart;
                m_oBox.Text = m_oDocument.Text;
                m_oBox.SelectionStart = Math.Min(caret, m_oBox.TextLength);
                m_bSyncing = false;
            }
            OnTextChanged(EventArgs.Empty);
        }

        private void SyncFromBox()
        {
            if (!m_bSyncing)
            {
                m_bSyncing = true;
                m_oDocument.Text = m_oBox.Text;
                m_bSyncing = false;
            }
        }

        /// <summary>Types the character, then lets the language react to it.</summary>
        private void OnBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsControl(e.KeyChar) && e.KeyChar != '\r' && e.KeyChar != '\t')
            {
                return;
            }
            if (e.KeyChar == '\r' && !m_oDocument.Multiline)
            {
                return;
            }
            e.Handled = true;
            string typed = e.KeyChar == '\r' ? "\r\n" : e.KeyChar.ToString();
            if (IntelliPrompt.MemberList.Visible && !char.IsLetterOrDigit(e.KeyChar) && e.KeyChar != '_' && !IntelliPrompt.MemberList.AllowedCharacters.Contains(e.KeyChar))
            {
                IntelliPrompt.MemberList.Complete(e.KeyChar != '\r' && e.KeyChar != '\t');
            }
            SelectedView.ReplaceSelectedText(DocumentModificationType.Typing, typed);
            m_oDocument.Language.RaiseKeyTyped(this, new KeyTypedEventArgs(e.KeyChar, m_eLastKeyData));
            IntelliPrompt.ParameterInfo.UpdateParameterIndex();
        }

        private void OnBoxMouseHover(object sender, EventArgs e)
        {
            int offset = m_oBox.GetCharIndexFromPosition(m_oBox.PointToClient(MousePosition));
            var args = new EditorViewMouseEventArgs(new HitTestResult(offset, m_oDocument.Tokens.GetTokenAtOffset(offset)));
            m_oDocument.Language.RaiseViewMouseHover(this, args);
            if (args.ToolTipText != null)
            {
                m_oToolTip.Show(args.ToolTipText, m_oBox, m_oBox.PointToClient(MousePosition) + new Size(0, 20), 5000);
            }
        }

        /// <summary>The client point below the character at offset.</summary>
        internal Point PointBelow(int offset)
        {
            Point point = m_oBox.GetPositionFromCharIndex(Math.Min(offset, Math.Max(0, m_oBox.TextLength - 1)));
            return new Point(point.X, point.Y + Font.Height + 2);
        }

        internal TextBox Box
        {
            get { return m_oBox; }
        }
    }
}
