// Stands in for Actipro SyntaxEditor's TokenStream: a cursor over a document's tokens, handed to
// a language's GetTokenOutliningAction with the token in question next.
namespace ActiproSoftware.SyntaxEditor
{
    public class TokenStream
    {
        private readonly TokenCollection m_oTokens;

        internal TokenStream(TokenCollection tokens)
        {
            m_oTokens = tokens;
        }

        /// <summary>The index of the next token.</summary>
        public int Position { get; set; }

        public bool IsDocumentEnd
        {
            get { return Position >= m_oTokens.Count; }
        }

        public IToken Peek()
        {
            return IsDocumentEnd ? null : m_oTokens[Position];
        }

        public IToken Read()
        {
            IToken token = Peek();
            Position++;
            return token;
        }

        public IToken ReadReverse()
        {
            Position--;
            return m_oTokens[Position];
        }
    }
}
