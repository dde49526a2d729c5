// Stands in for Actipro SyntaxEditor's IntelliPromptParameterInfo: the tip that shows a
// function's parameters while its arguments are typed. Info holds one text a signature;
// ParameterIndex follows the commas typed within ValidTextRange, and the tip closes when the
// caret leaves that range or the close delimiter is typed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class IntelliPromptParameterInfo
    {
        private readonly SyntaxEditor m_oEditor;
        private readonly ToolTip m_oTip = new ToolTip();
        private int m_iSelectedIndex;
        private int m_iOffset;

        internal IntelliPromptParameterInfo(SyntaxEditor editor)
        {
            m_oEditor = editor;
            Info = new List<string>();
        }

        public List<string> Info { get; private set; }
        public object Context { get; set; }
        public TextRange ValidTextRange { get; set; }
        public char CloseDelimiterCharacter { get; set; }
        public bool HideOnParentFormDeactivate { get; set; }
        public bool Visible { get; private set; }
        public int ParameterIndex { get; private set; }
        public Rectangle Bounds { get; private set; }

        public int SelectedIndex
        {
            get { return m_iSelectedIndex; }
            set
            {
                if (m_iSelectedIndex != value)
                {
                    m_iSelectedIndex = value;
                    m_oEditor.Document.Language.RaiseParameterInfoSelectedIndexChanged(m_oEditor);
                }
            }
        }

        public void Show(int offset)
        {
            m_iOffset = offset;
            Visible = true;
            UpdateParameterIndex();
            MeasureAndResize(m_oEditor.PointBelow(offset));
        }

        public void Hide()
        {
            Visible = false;
            m_oTip.Hide(m_oEditor);
        }

        /// <summary>Shows the selected signature at location.</summary>
        public void MeasureAndResize(Point location)
        {
            if (!Visible || Info.Count == 0)
            {
                return;
            }
            string text = Info[Math.Min(SelectedIndex, Info.Count - 1)];
            Bounds = new Rectangle(location, TextRenderer.MeasureText(text, m_oEditor.Font));
            m_oTip.Show(text, m_oEditor, location);
        }

        /// <summary>Counts the commas between the range start and the caret, outside nested brackets.</summary>
        public void UpdateParameterIndex()
        {
            if (!Visible)
            {
                return;
            }
            int caret = m_oEditor.Caret.Offset;
            string text = m_oEditor.Document.Text;
            if (!ValidTextRange.Contains(caret) || (caret > 0 && caret - 1 > m_iOffset && text[caret - 1] == CloseDelimiterCharacter && CloseDelimiterCharacter != '\0'))
            {
                Hide();
                return;
            }
            int index = 0, depth = 0;
            for (int i = Math.Max(0, ValidTextRange.StartOffset); i < caret && i < text.Length; i++)
            {
                char c = text[i];
                if (c == '(' || c == '[' || c == '{') depth++;
                else if (c == ')' || c == ']' || c == '}') depth--;
                else if (c == ',' && depth <= 1) index++;
            }
            if (index != ParameterIndex)
            {
                ParameterIndex = index;
                m_oEditor.Document.Language.RaiseParameterInfoParameterIndexChanged(m_oEditor);
            }
        }
    }
}
