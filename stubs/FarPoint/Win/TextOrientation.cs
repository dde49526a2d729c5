// Stand-in for FarPoint.Win.TextOrientation (FarPoint Spread for WinForms): how a cell's text runs.
namespace FarPoint.Win
{
  public enum TextOrientation
  {
    TextHorizontal,
    TextVertical,
    TextRotateCustom
  }
}
