// Stands in for Actipro SyntaxEditor's Selection: the selected range of an editor view.
using System;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class Selection
    {
        private readonly TextBox m_oBox;

        internal Selection(TextBox box)
        {
            m_oBox = box;
        }

        /// <summary>
        /// Always the lower end here; Actipro's StartOffset is the anchor and can exceed EndOffset.
        /// </summary>
        public int StartOffset
        {
            get { return m_oBox.SelectionStart; }
            set { m_oBox.Select(value, Math.Max(0, EndOffset - value)); }
        }

        public int EndOffset
        {
            get { return m_oBox.SelectionStart + m_oBox.SelectionLength; }
            set { m_oBox.Select(Math.Min(m_oBox.SelectionStart, value), Math.Abs(value - m_oBox.SelectionStart)); }
        }

        public bool IsReadOnly
        {
            get { return m_oBox.ReadOnly; }
        }

        public void SelectAll()
        {
            m_oBox.SelectAll();
        }
    }
}
