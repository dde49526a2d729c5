// Stand-in for FarPoint.Win.Spread.Column (FarPoint Spread for WinForms): one column of a sheet or header,
// with its width, its header label and the cell type, alignment and locking its cells take when they set
// none themselves.
using FarPoint.Win.Spread.CellType;

namespace FarPoint.Win.Spread
{
  public class Column
  {
    internal Column(int index)
    {
      Index = index;
      Width = 60f;
    }

    public int Index { get; internal set; }
    public float Width { get; set; }
    public string Label { get; set; }
    public BaseCellType CellType { get; set; }
    internal CellHorizontalAlignment? HorizontalAlignmentSet;
    internal CellVerticalAlignment? VerticalAlignmentSet;
    internal bool? LockedSet;

    public CellHorizontalAlignment HorizontalAlignment
    {
      get { return HorizontalAlignmentSet ?? CellHorizontalAlignment.General; }
      set { HorizontalAlignmentSet = value; }
    }

    public CellVerticalAlignment VerticalAlignment
    {
      get { return VerticalAlignmentSet ?? CellVerticalAlignment.General; }
      set { VerticalAlignmentSet = value; }
    }

    public bool Locked
    {
      get { return LockedSet ?? false; }
      set { LockedSet = value; }
    }
  }
}
