// Stands in for Actipro SyntaxEditor's Caret: the insertion point of an editor.
using System;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class Caret
    {
        private readonly TextBox m_oBox;

        internal Caret(TextBox box)
        {
            m_oBox = box;
        }

        public int Offset
        {
            get { return m_oBox.SelectionStart + m_oBox.SelectionLength; }
            set
            {
                m_oBox.SelectionLength = 0;
                m_oBox.SelectionStart = Math.Max(0, Math.Min(value, m_oBox.TextLength));
            }
        }
    }
}
