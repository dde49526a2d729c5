// Stands in for Actipro SyntaxEditor's EditorView: the view of an editor, with its selection and
// the edits made at the caret.
using System;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class EditorView
    {
        private readonly SyntaxEditor m_oEditor;
        private readonly TextBox m_oBox;

        internal EditorView(SyntaxEditor editor, TextBox box)
        {
            m_oEditor = editor;
            m_oBox = box;
            Selection = new Selection(box);
        }

        public Selection Selection { get; private set; }

        private Document Document
        {
            get { return m_oEditor.Document; }
        }

        /// <summary>Replaces the selection with text and puts the caret after it.</summary>
        public void ReplaceSelectedText(DocumentModificationType type, string text)
        {
            int start = Selection.StartOffset;
            string body = Document.Text.Remove(start, Selection.EndOffset - start).Insert(start, text ?? "");
            Document.Text = body;
            m_oEditor.Caret.Offset = start + (text ?? "").Length;
        }

        public void InsertSurroundingText(string before, string after)
        {
            InsertSurroundingText(DocumentModificationType.Default, before, after);
        }

        /// <summary>Puts before ahead of the selection and after behind it; the caret stays between them.</summary>
        public void InsertSurroundingText(DocumentModificationType type, string before, string after)
        {
            before = before ?? "";
            after = after ?? "";
            int start = Selection.StartOffset;
            int end = Selection.EndOffset;
            Document.Text = Document.Text.Insert(end, after).Insert(start, before);
            m_oEditor.Caret.Offset = end + before.Length;
        }

        public void Backspace()
        {
            if (Selection.EndOffset > Selection.StartOffset)
            {
                ReplaceSelectedText(DocumentModificationType.Delete, "");
            }
            else if (m_oEditor.Caret.Offset > 0)
            {
                int offset = m_oEditor.Caret.Offset - 1;
                Document.DeleteText(DocumentModificationType.Delete, offset, 1, DocumentModificationOptions.None);
                m_oEditor.Caret.Offset = offset;
            }
        }

        public void Delete()
        {
            if (Selection.EndOffset > Selection.StartOffset)
            {
                ReplaceSelectedText(DocumentModificationType.Delete, "");
            }
            else if (m_oEditor.Caret.Offset < Document.Text.Length)
            {
                int offset = m_oEditor.Caret.Offset;
                Document.DeleteText(DocumentModificationType.Delete, offset, 1, DocumentModificationOptions.None);
                m_oEditor.Caret.Offset = offset;
            }
        }

        /// <summary>Deletes from the start of the caret's line up to the caret.</summary>
        public void DeleteToLineStart()
        {
            int offset = m_oEditor.Caret.Offset;
            int start = Document.Lines[Document.Lines.IndexOf(offset)].StartOffset;
            Document.DeleteText(DocumentModificationType.Delete, start, offset - start, DocumentModificationOptions.None);
            m_oEditor.Caret.Offset = start;
        }

        /// <summary>The token just before the caret.</summary>
        public IToken GetCurrentToken()
        {
            return Document.Tokens.GetTokenAtOffset(Math.Max(0, m_oEditor.Caret.Offset - 1));
        }
    }
}
