// Stands in for Actipro SyntaxEditor's SyntaxEditorSplitType: how an editor's view may be split
// (this editor shows one view).
namespace ActiproSoftware.SyntaxEditor
{
    public enum SyntaxEditorSplitType
    {
        None,
    }
}
