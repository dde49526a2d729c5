// Part of the FarPoint Spread stand-in (no counterpart in the library's API): what one cell holds
// (value, note, cell type and the style set on it) inside a SheetView.
using System.Drawing;

namespace FarPoint.Win.Spread
{
  internal class CellInfo
  {
    public object Value;
    public string Note;
    public CellType.BaseCellType CellType;
    public Color? BackColor;
    public Color? ForeColor;
    public Font Font;
    public CellHorizontalAlignment? HorizontalAlignment;
    public CellVerticalAlignment? VerticalAlignment;
    public bool? Locked;
    public LineBorder Border;
    public CellPadding CellPadding;

    public CellInfo Clone()
    {
      return (CellInfo)MemberwiseClone();
    }
  }
}
