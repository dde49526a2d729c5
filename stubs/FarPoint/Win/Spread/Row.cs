// Stand-in for FarPoint.Win.Spread.Row (FarPoint Spread for WinForms): one row of a sheet or header, with
// its height and the alignment its cells take when they set none themselves.
namespace FarPoint.Win.Spread
{
  public class Row
  {
    internal Row(int index)
    {
      Index = index;
      Height = 20f;
    }

    public int Index { get; internal set; }
    public float Height { get; set; }
    internal CellHorizontalAlignment? HorizontalAlignmentSet;

    public CellHorizontalAlignment HorizontalAlignment
    {
      get { return HorizontalAlignmentSet ?? CellHorizontalAlignment.General; }
      set { HorizontalAlignmentSet = value; }
    }
  }
}
