// Stands in for Actipro SyntaxEditor's TokenCollection: a document's tokens in order.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ActiproSoftware.SyntaxEditor
{
    public class TokenCollection : ReadOnlyCollection<IToken>
    {
        internal TokenCollection()
            : base(new List<IToken>())
        {
        }

        internal void Reset(IEnumerable<IToken> tokens)
        {
            Items.Clear();
            foreach (IToken token in tokens)
            {
                Items.Add(token);
            }
        }

        /// <summary>The index of the token holding offset (the last token past the end; -1 when empty).</summary>
        public int IndexOf(int offset)
        {
            int low = 0, high = Count - 1;
            while (low < high)
            {
                int mid = (low + high + 1) / 2;
                if (this[mid].StartOffset <= offset) low = mid; else high = mid - 1;
            }
            return Count == 0 ? -1 : low;
        }

        public IToken GetTokenAtOffset(int offset)
        {
            int index = IndexOf(offset);
            return index < 0 ? null : this[index];
        }
    }
}
