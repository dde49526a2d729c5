// Stands in for Actipro SyntaxEditor's outlining-node parse data: the key the language gave the
// node.
namespace ActiproSoftware.SyntaxEditor
{
    public class OutliningNodeParseData
    {
        internal OutliningNodeParseData(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }
}
