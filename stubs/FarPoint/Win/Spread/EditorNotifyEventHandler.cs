// Stand-in for FarPoint.Win.Spread.EditorNotifyEventHandler (FarPoint Spread for WinForms).
namespace FarPoint.Win.Spread
{
  public delegate void EditorNotifyEventHandler(object sender, EditorNotifyEventArgs e);
}
