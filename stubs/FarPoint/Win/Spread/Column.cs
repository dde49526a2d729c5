// Stand-in for FarPoint.Win.Spread.Column (FarPoint Spread for WinForms): one column of a sheet or header, with
// its width, visibility and the style its cells take when they set none themselves.
using System.Drawing;
using FarPoint.Win.Spread.CellType;

namespace FarPoint.Win.Spread
{
  public class Column
  {
    internal Column(int index)
    {
      Index = index;
      Width = 60f;
      Visible = true;
    }

    public int Index { get; internal set; }
    public float Width { get; set; }
    public bool Visible { get; set; }
    public string Label { get; set; }
    public BaseCellType CellType { get; set; }
    public Font Font { get; set; }
    internal Color? BackColorSet;
    internal CellHorizontalAlignment? HorizontalAlignmentSet;
    internal CellVerticalAlignment? VerticalAlignmentSet;
    internal bool? LockedSet;

    public Color BackColor
    {
      get { return BackColorSet ?? Color.Empty; }
      set { BackColorSet = value; }
    }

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
