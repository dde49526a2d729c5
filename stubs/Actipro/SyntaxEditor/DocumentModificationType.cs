// Stands in for Actipro SyntaxEditor's DocumentModificationType: what kind of edit a change is.
namespace ActiproSoftware.SyntaxEditor
{
    public enum DocumentModificationType
    {
        Default,
        Custom,
        Delete,
        AppendText,
        AutoReplace,
        Typing,
    }
}
