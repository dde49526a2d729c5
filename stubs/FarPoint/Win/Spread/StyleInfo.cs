// Stand-in for FarPoint.Win.Spread.StyleInfo (FarPoint Spread for WinForms): the style a sheet's cells take
// when neither they nor their row or column set one (the sheet's DefaultStyle).
namespace FarPoint.Win.Spread
{
  public class StyleInfo
  {
    public StyleInfo()
    {
      VerticalAlignment = CellVerticalAlignment.Bottom;
    }

    public CellVerticalAlignment VerticalAlignment { get; set; }
  }
}
