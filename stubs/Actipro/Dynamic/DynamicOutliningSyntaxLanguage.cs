// Stands in for Actipro SyntaxEditor's Addons.Dynamic.DynamicOutliningSyntaxLanguage: a dynamic
// language whose document is outlined: after each lexing the Document asks it, token by token,
// whether a token starts or ends an outlining node, and then for each node's collapsed text.
using ActiproSoftware.SyntaxEditor;

namespace ActiproSoftware.SyntaxEditor.Addons.Dynamic
{
    public class DynamicOutliningSyntaxLanguage : DynamicSyntaxLanguage
    {
        public DynamicOutliningSyntaxLanguage()
        {
        }

        public DynamicOutliningSyntaxLanguage(string key, bool secure)
            : base(key, secure)
        {
        }

        /// <summary>
        /// Sets tokenAction (and the node's key) for the token tokenStream.Peek() returns; the
        /// default outlines nothing, leaving tokenAction as it came.
        /// </summary>
        public virtual void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction)
        {
        }

        public virtual void SetOutliningNodeCollapsedText(OutliningNode node)
        {
            node.CollapsedText = "...";
        }
    }
}
