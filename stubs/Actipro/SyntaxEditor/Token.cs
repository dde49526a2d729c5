// Part of the Actipro SyntaxEditor stand-in: the token the stand-in's lexer makes (IToken).
namespace ActiproSoftware.SyntaxEditor
{
    internal class Token : IToken
    {
        public Token(TokenPattern pattern, LexicalState state, int start, int end, LexicalParseFlags flags)
        {
            ID = pattern.ID;
            Key = pattern.Key;
            IsWhitespace = pattern.IsWhitespace;
            LexicalState = state;
            StartOffset = start;
            EndOffset = end;
            Flags = flags;
        }

        public int ID { get; private set; }
        public string Key { get; private set; }
        public int StartOffset { get; private set; }
        public int EndOffset { get; internal set; }
        public int Length { get { return EndOffset - StartOffset; } }
        public bool IsWhitespace { get; private set; }
        public LexicalState LexicalState { get; private set; }
        public SyntaxLanguage Language { get { return LexicalState.Language; } }
        internal LexicalParseFlags Flags { get; private set; }

        public bool HasFlag(LexicalParseFlags flag)
        {
            return (Flags & flag) == flag;
        }
    }
}
