// Stands in for Actipro SyntaxEditor's DocumentModificationOptions.
namespace ActiproSoftware.SyntaxEditor
{
    public enum DocumentModificationOptions
    {
        None,
    }
}
