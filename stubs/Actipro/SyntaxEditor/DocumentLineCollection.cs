// Stands in for Actipro SyntaxEditor's DocumentLineCollection: a document's lines.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ActiproSoftware.SyntaxEditor
{
    public class DocumentLineCollection : ReadOnlyCollection<DocumentLine>
    {
        internal DocumentLineCollection()
            : base(new List<DocumentLine>())
        {
        }

        internal void Reset(string text)
        {
            Items.Clear();
            int start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                if (i == text.Length || text[i] == '\n')
                {
                    int end = i > start && text[i - 1] == '\r' ? i - 1 : i;
                    Items.Add(new DocumentLine(start, end, text.Substring(start, end - start)));
                    start = i + 1;
                }
            }
        }

        /// <summary>The index of the line that holds offset.</summary>
        public int IndexOf(int offset)
        {
            for (int i = Count - 1; i > 0; i--)
            {
                if (this[i].StartOffset <= offset)
                {
                    return i;
                }
            }
            return 0;
        }
    }
}
