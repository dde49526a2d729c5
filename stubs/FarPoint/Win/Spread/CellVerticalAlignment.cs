// Stand-in for FarPoint.Win.Spread.CellVerticalAlignment (FarPoint Spread for WinForms).
namespace FarPoint.Win.Spread
{
  public enum CellVerticalAlignment
  {
    General,
    Top,
    Center,
    Bottom
  }
}
