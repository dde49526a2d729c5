// Stand-in for FarPoint.Win.Spread.TextTipPolicy (FarPoint Spread for WinForms): how cut-off cell text is shown in a tip.
namespace FarPoint.Win.Spread
{
  public enum TextTipPolicy
  {
    Off, Fixed, Floating, FixedFocused, FloatingFocused
  }
}
