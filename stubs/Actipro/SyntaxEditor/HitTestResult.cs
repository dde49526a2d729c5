// Stands in for Actipro SyntaxEditor's HitTestResult: the offset and token under the mouse.
namespace ActiproSoftware.SyntaxEditor
{
    public class HitTestResult
    {
        internal HitTestResult(int offset, IToken token)
        {
            Offset = offset;
            Token = token;
        }

        public int Offset { get; private set; }
        public IToken Token { get; private set; }
    }
}
