// Stands in for Actipro SyntaxEditor's ScrollBarType: the scroll bars an editor shows.
namespace ActiproSoftware.SyntaxEditor
{
    public enum ScrollBarType
    {
        None,
        Neither = None,
        Horizontal,
        Vertical,
        Both,
    }
}
