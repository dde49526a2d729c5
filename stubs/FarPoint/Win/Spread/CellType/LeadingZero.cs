// Stand-in for FarPoint.Win.Spread.CellType.LeadingZero (FarPoint Spread for WinForms): whether a number
// below one is shown with a 0 before the decimal separator.
namespace FarPoint.Win.Spread.CellType
{
  public enum LeadingZero
  {
    UseRegional,
    No,
    Yes
  }
}
