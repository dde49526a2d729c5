// Stands in for Actipro SyntaxEditor's TextStream: a cursor over a document's text that knows the
// token at its offset and moves by characters or by tokens.
namespace ActiproSoftware.SyntaxEditor
{
    public class TextStream
    {
        internal TextStream(Document document, int offset)
        {
            Document = document;
            Offset = offset < 0 ? 0 : offset;
        }

        public Document Document { get; private set; }

        public int Offset { get; set; }

        private TokenCollection Tokens
        {
            get { return Document.Tokens; }
        }

        public int TokenIndex
        {
            get { return Tokens.IndexOf(Offset); }
        }

        public IToken Token
        {
            get { return Tokens.GetTokenAtOffset(Offset); }
        }

        public string TokenText
        {
            get { return Document.GetTokenText(Token); }
        }

        /// <summary>The character at the offset ('\0' at the end).</summary>
        public char Character
        {
            get { return IsAtDocumentEnd ? '\0' : Document.Text[Offset]; }
        }

        public bool IsAtDocumentEnd
        {
            get { return Offset >= Document.Text.Length; }
        }

        public bool IsAtTokenStart
        {
            get { return Token == null || Token.StartOffset == Offset; }
        }

        private bool GoToTokenIndex(int index)
        {
            if (index < 0 || index >= Tokens.Count)
            {
                return false;
            }
            Offset = Tokens[index].StartOffset;
            return true;
        }

        public void GoToCurrentTokenStart()
        {
            if (Token != null)
            {
                Offset = Token.StartOffset;
            }
        }

        public bool GoToNextToken()
        {
            if (TokenIndex + 1 >= Tokens.Count)
            {
                Offset = Document.Text.Length;
                return false;
            }
            return GoToTokenIndex(TokenIndex + 1);
        }

        public bool GoToPreviousToken()
        {
            return GoToTokenIndex(TokenIndex - 1);
        }

        public bool GoToNextNonWhitespaceToken()
        {
            while (GoToNextToken())
            {
                if (!Token.IsWhitespace)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Returns the current token and moves to the next one.</summary>
        public IToken ReadToken()
        {
            IToken token = Token;
            GoToNextToken();
            return token;
        }

        /// <summary>Moves to the previous token and returns it (null at the first).</summary>
        public IToken ReadTokenReverse()
        {
            return GoToPreviousToken() ? Token : null;
        }

        public IToken PeekTokenReverse()
        {
            int index = TokenIndex - 1;
            return index >= 0 ? Tokens[index] : null;
        }

        public char ReadCharacterReverse()
        {
            Offset--;
            return Document.Text[Offset];
        }

        /// <summary>Moves by count tokens (back when negative).</summary>
        public void SeekToken(int count)
        {
            int index = TokenIndex + count;
            GoToTokenIndex(index < 0 ? 0 : index >= Tokens.Count ? Tokens.Count - 1 : index);
        }

        public bool GoToNextTokenWithID(int id)
        {
            for (int i = TokenIndex + 1; i < Tokens.Count; i++)
            {
                if (Tokens[i].ID == id)
                {
                    return GoToTokenIndex(i);
                }
            }
            return false;
        }

        public bool GoToPreviousTokenWithID(int id)
        {
            for (int i = TokenIndex - 1; i >= 0; i--)
            {
                if (Tokens[i].ID == id)
                {
                    return GoToTokenIndex(i);
                }
            }
            return false;
        }

        /// <summary>
        /// From startToken, moves to the token with endID that closes it, counting nested tokens
        /// with startToken's id. Stays put and returns false when there is none.
        /// </summary>
        public bool GoToNextMatchingToken(IToken startToken, int endID)
        {
            int depth = 0;
            for (int i = Tokens.IndexOf(startToken.StartOffset) + 1; i < Tokens.Count; i++)
            {
                if (Tokens[i].ID == endID && depth-- == 0)
                {
                    return GoToTokenIndex(i);
                }
                if (Tokens[i].ID == startToken.ID && startToken.ID != endID)
                {
                    depth++;
                }
            }
            return false;
        }

        /// <summary>As GoToNextMatchingToken, backwards from endToken to the startID token that opens it.</summary>
        public bool GoToPreviousMatchingToken(IToken endToken, int startID)
        {
            int depth = 0;
            for (int i = Tokens.IndexOf(endToken.StartOffset) - 1; i >= 0; i--)
            {
                if (Tokens[i].ID == startID && depth-- == 0)
                {
                    return GoToTokenIndex(i);
                }
                if (Tokens[i].ID == endToken.ID && startID != endToken.ID)
                {
                    depth++;
                }
            }
            return false;
        }
    }
}
