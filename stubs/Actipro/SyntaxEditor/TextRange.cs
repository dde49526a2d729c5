// Stands in for Actipro SyntaxEditor's TextRange: the offsets from StartOffset up to EndOffset.
namespace ActiproSoftware.SyntaxEditor
{
    public struct TextRange
    {
        public TextRange(int offset)
            : this(offset, offset)
        {
        }

        public TextRange(int startOffset, int endOffset)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
        }

        public int StartOffset { get; private set; }
        public int EndOffset { get; private set; }

        public bool Contains(int offset)
        {
            return StartOffset <= offset && offset <= EndOffset;
        }
    }
}
