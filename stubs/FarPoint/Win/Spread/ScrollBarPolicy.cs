// Stand-in for FarPoint.Win.Spread.ScrollBarPolicy (FarPoint Spread for WinForms): when the grid shows a scroll bar.
namespace FarPoint.Win.Spread
{
  public enum ScrollBarPolicy
  {
    AsNeeded, Always, Never
  }
}
