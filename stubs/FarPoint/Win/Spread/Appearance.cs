// Stand-in for FarPoint.Win.Spread.Appearance (FarPoint Spread for WinForms): the colours, font and
// alignment a cell is painted and edited with.
using System.Drawing;

namespace FarPoint.Win.Spread
{
  public class Appearance
  {
    public Color BackColor { get; set; }
    public Color ForeColor { get; set; }
    public Font Font { get; set; }
    public CellHorizontalAlignment HorizontalAlignment { get; set; }
    public CellVerticalAlignment VerticalAlignment { get; set; }
    public bool WordWrap { get; set; }
  }
}
