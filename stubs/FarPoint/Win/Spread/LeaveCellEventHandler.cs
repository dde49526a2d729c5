// Stand-in for FarPoint.Win.Spread.LeaveCellEventHandler (FarPoint Spread for WinForms).
namespace FarPoint.Win.Spread
{
  public delegate void LeaveCellEventHandler(object sender, LeaveCellEventArgs e);
}
