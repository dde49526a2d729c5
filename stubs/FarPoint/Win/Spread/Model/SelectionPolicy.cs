// Stand-in for FarPoint.Win.Spread.Model.SelectionPolicy (FarPoint Spread for WinForms): how much the user
// may select at once: one cell or range, or several ranges.
namespace FarPoint.Win.Spread.Model
{
  public enum SelectionPolicy
  {
    Single,
    Range,
    MultiRange
  }
}
