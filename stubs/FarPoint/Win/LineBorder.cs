// Stand-in for FarPoint.Win.LineBorder (FarPoint Spread for WinForms): a cell border of one colour and
// thickness drawn on the chosen sides.
using System.Drawing;

namespace FarPoint.Win
{
  public class LineBorder
  {
    public LineBorder(Color color)
      : this(color, 1, true, true, true, true)
    {
    }

    public LineBorder(Color color, int thickness)
      : this(color, thickness, true, true, true, true)
    {
    }

    // The program passes the two sides it wants last: (…, false, false, top, bottom) in its reports.
    public LineBorder(Color color, int thickness, bool left, bool right, bool top, bool bottom)
    {
      Color = color;
      Thickness = thickness;
      Left = left;
      Right = right;
      Top = top;
      Bottom = bottom;
    }

    public Color Color { get; }
    public int Thickness { get; }
    public bool Left { get; }
    public bool Right { get; }
    public bool Top { get; }
    public bool Bottom { get; }
  }
}
