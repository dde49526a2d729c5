// Stand-in for FarPoint.Win.Spread.CellPadding (FarPoint Spread for WinForms): space kept between a cell's
// edges and its text.
namespace FarPoint.Win.Spread
{
  public class CellPadding
  {
    public CellPadding(int left, int top, int right, int bottom)
    {
      Left = left;
      Top = top;
      Right = right;
      Bottom = bottom;
    }

    public int Left { get; }
    public int Top { get; }
    public int Right { get; }
    public int Bottom { get; }
  }
}
