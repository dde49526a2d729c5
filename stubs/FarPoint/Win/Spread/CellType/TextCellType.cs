// Stand-in for FarPoint.Win.Spread.CellType.TextCellType (FarPoint Spread for WinForms): a cell that holds
// its text as typed, optionally over several lines and cut to a maximum length.
namespace FarPoint.Win.Spread.CellType
{
  public class TextCellType : BaseCellType
  {
    public TextCellType()
    {
      MaxLength = 255;
    }

    public int MaxLength { get; set; }
    public bool Multiline { get; set; }
    public bool WordWrap { get; set; }
    public bool EnableSubEditor { get; set; }

    public override object Parse(string s)
    {
      if (s != null && MaxLength > 0 && s.Length > MaxLength)
      {
        s = s.Substring(0, MaxLength);
      }
      return s;
    }
  }
}
