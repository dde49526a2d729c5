// Stand-in for FarPoint.Win.Spread.InputMapMode (FarPoint Spread for WinForms): when a key map applies.
namespace FarPoint.Win.Spread
{
  public enum InputMapMode
  {
    WhenFocused, WhenAncestorOfFocused
  }
}
