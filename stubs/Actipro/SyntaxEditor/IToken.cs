// Stands in for Actipro SyntaxEditor's IToken: one lexed token of a Document, with the id and key
// that the language definition gives it.
namespace ActiproSoftware.SyntaxEditor
{
    public interface IToken
    {
        int ID { get; }
        string Key { get; }
        int StartOffset { get; }
        int EndOffset { get; }
        int Length { get; }
        bool IsWhitespace { get; }
        LexicalState LexicalState { get; }
        SyntaxLanguage Language { get; }
        bool HasFlag(LexicalParseFlags flag);
    }
}
