// Stands in for Actipro SyntaxEditor's OutliningNodeAction: whether a token starts or ends an
// outlining node.
namespace ActiproSoftware.SyntaxEditor
{
    public enum OutliningNodeAction
    {
        None,
        Start,
        End,
    }
}
