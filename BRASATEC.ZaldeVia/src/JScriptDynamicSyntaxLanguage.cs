using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The JavaScript editor language (Resources/ActiproSoftware.PJScript.xml, and the script
    /// elements of HTML). Braces and multi-line comments are outlined.
    /// </summary>
    public class JScriptDynamicSyntaxLanguage : DynamicOutliningSyntaxLanguage
    {
        public JScriptDynamicSyntaxLanguage(string key, bool secure)
            : base(key, secure)
        {
        }

        public override void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction)
        {
            // Only the next token's key is examined; any other token leaves outliningKey and
            // tokenAction as they came in.
            switch (tokenStream.Peek().Key)
            {
                case "OpenCurlyBraceToken":
                    outliningKey = "CodeBlock";
                    tokenAction = OutliningNodeAction.Start;
                    break;
                case "CloseCurlyBraceToken":
                    outliningKey = "CodeBlock";
                    tokenAction = OutliningNodeAction.End;
                    break;
                case "MultiLineCommentStartToken":
                    outliningKey = "MultiLineComment";
                    tokenAction = OutliningNodeAction.Start;
                    break;
                case "MultiLineCommentEndToken":
                    outliningKey = "MultiLineComment";
                    tokenAction = OutliningNodeAction.End;
                    break;
            }
        }

        public override void SetOutliningNodeCollapsedText(OutliningNode node)
        {
            // Any region key other than MultiLineComment, including CodeBlock, collapses to
            // "{...}".
            node.CollapsedText = node.ParseData.Key == "MultiLineComment" ? "/**/" : "{...}";
        }
    }
}
