// Stands in for Actipro SyntaxEditor's IntelliPromptQuickInfo: a tip with information about the
// text at an offset.
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class IntelliPromptQuickInfo
    {
        private readonly SyntaxEditor m_oEditor;
        private readonly ToolTip m_oTip = new ToolTip();

        internal IntelliPromptQuickInfo(SyntaxEditor editor)
        {
            m_oEditor = editor;
        }

        public bool Visible { get; private set; }

        public void Show(int offset, string text)
        {
            Visible = true;
            m_oTip.Show(text, m_oEditor, m_oEditor.PointBelow(offset), 5000);
        }

        public void Hide()
        {
            Visible = false;
            m_oTip.Hide(m_oEditor);
        }
    }
}
