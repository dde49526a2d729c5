// Stand-in for FarPoint.Win.Spread.CellHorizontalAlignment (FarPoint Spread for WinForms).
namespace FarPoint.Win.Spread
{
  public enum CellHorizontalAlignment
  {
    General,
    Left,
    Center,
    Right
  }
}
