// Stands in for Actipro SyntaxEditor's DocumentLine: one line of a document (without its line
// break).
namespace ActiproSoftware.SyntaxEditor
{
    public class DocumentLine
    {
        internal DocumentLine(int startOffset, int endOffset, string text)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
            Text = text;
        }

        public int StartOffset { get; private set; }
        public int EndOffset { get; private set; }
        public string Text { get; private set; }
    }
}
