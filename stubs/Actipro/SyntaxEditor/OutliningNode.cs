// Stands in for Actipro SyntaxEditor's OutliningNode: a foldable range of a document, with the
// text shown when it is collapsed.
namespace ActiproSoftware.SyntaxEditor
{
    public class OutliningNode
    {
        internal OutliningNode(OutliningNodeParseData parseData, int startOffset)
        {
            ParseData = parseData;
            StartOffset = startOffset;
        }

        public OutliningNodeParseData ParseData { get; private set; }
        public int StartOffset { get; private set; }
        public int EndOffset { get; internal set; }
        public string CollapsedText { get; set; }
    }
}
