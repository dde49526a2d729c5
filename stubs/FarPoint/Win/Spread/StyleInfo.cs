// Stand-in for FarPoint.Win.Spread.StyleInfo (FarPoint Spread for WinForms): the style a sheet's cells take
// when neither they nor their row or column set one (the sheet's DefaultStyle).
using System.Drawing;

namespace FarPoint.Win.Spread
{
  public class StyleInfo
  {
    public StyleInfo()
    {
      BackColor = SystemColors.Window;
      ForeColor = SystemColors.WindowText;
      VerticalAlignment = CellVerticalAlignment.Bottom;
    }

    public Color BackColor { get; set; }
    public Color ForeColor { get; set; }
    public Font Font { get; set; }
    public CellHorizontalAlignment HorizontalAlignment { get; set; }
    public CellVerticalAlignment VerticalAlignment { get; set; }
  }
}
