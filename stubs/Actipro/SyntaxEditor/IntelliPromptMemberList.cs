// Stands in for Actipro SyntaxEditor's IntelliPromptMemberList: the list of completions shown
// below the caret. Choosing an entry (Enter, Tab, double click, or typing a character the list
// does not allow) replaces the range it was shown for with the entry's text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class IntelliPromptMemberList : List<IntelliPromptMemberListItem>
    {
        private readonly SyntaxEditor m_oEditor;
        private readonly ListBox m_oList = new ListBox { Visible = false, Height = 120, Width = 220 };
        private int m_iStart;
        private int m_iLength;

        internal IntelliPromptMemberList(SyntaxEditor editor)
        {
            m_oEditor = editor;
            AllowedCharacters = new List<char>();
            m_oList.DoubleClick += (s, e) => Complete();
            m_oList.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Tab) { Complete(); e.Handled = true; }
                else if (e.KeyCode == Keys.Escape) { Abort(); e.Handled = true; }
            };
        }

        public ImageList ImageList { get; set; }
        public bool RequiresExactMatch { get; set; }
        public List<char> AllowedCharacters { get; private set; }

        public bool Visible
        {
            get { return m_oList.Visible; }
        }

        public void ResetAllowedCharacters()
        {
            AllowedCharacters.Clear();
        }

        /// <summary>Shows the entries for the text at offset (length characters, which the choice replaces).</summary>
        public void Show(int offset, int length)
        {
            m_iStart = offset;
            m_iLength = length;
            Show();
        }

        public void Show()
        {
            if (Count == 0)
            {
                return;
            }
            m_oList.Items.Clear();
            m_oList.Items.AddRange(this.OrderBy(item => item.Text, StringComparer.OrdinalIgnoreCase).Cast<object>().ToArray());
            string typed = m_oEditor.Document.Text.Substring(m_iStart, Math.Min(m_iLength, m_oEditor.Document.Text.Length - m_iStart));
            int match = m_oList.FindString(typed);
            m_oList.SelectedIndex = match >= 0 ? match : RequiresExactMatch ? -1 : 0;
            if (m_oList.Parent == null)
            {
                m_oEditor.Controls.Add(m_oList);
            }
            m_oList.Location = m_oEditor.PointBelow(m_iStart);
            m_oList.Visible = true;
            m_oList.BringToFront();
        }

        /// <summary>
        /// Puts the chosen entry in place of the range the list was shown for, and closes the list. A typed
        /// character chooses it only when the text typed is the entry's, if the list requires an exact match.
        /// </summary>
        internal void Complete(bool typed = false)
        {
            var item = m_oList.SelectedItem as IntelliPromptMemberListItem;
            Abort();
            Document document = m_oEditor.Document;
            int length = Math.Max(m_iLength, m_oEditor.Caret.Offset - m_iStart);
            if (item == null || typed && RequiresExactMatch && !string.Equals(item.Text, document.Text.Substring(m_iStart, Math.Min(length, document.Text.Length - m_iStart)), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            document.DeleteText(DocumentModificationType.AutoReplace, m_iStart, Math.Min(length, document.Text.Length - m_iStart), DocumentModificationOptions.None);
            document.InsertText(DocumentModificationType.AutoReplace, m_iStart, (item.AutoCompletePreText ?? "") + (item.AutoCompletePostText ?? ""));
            m_oEditor.Caret.Offset = m_iStart + (item.AutoCompletePreText ?? "").Length;
            m_oEditor.Focus();
        }

        public void Abort()
        {
            m_oList.Visible = false;
        }
    }
}
