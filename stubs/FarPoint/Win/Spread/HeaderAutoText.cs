// Stand-in for FarPoint.Win.Spread.HeaderAutoText (FarPoint Spread for WinForms): what a header shows when
// no label is set: numbers, letters or nothing.
namespace FarPoint.Win.Spread
{
  public enum HeaderAutoText
  {
    Blank,
    Numbers,
    Letters
  }
}
