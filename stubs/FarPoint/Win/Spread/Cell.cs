// Stand-in for FarPoint.Win.Spread.Cell (FarPoint Spread for WinForms): one cell, or a block of cells, of a
// sheet. Reading gives the first cell's settings; setting a value or style sets it on every cell of the
// block. Text is the value formatted by the cell type; setting Text parses it into the value.
using System.Drawing;
using FarPoint.Win.Spread.CellType;

namespace FarPoint.Win.Spread
{
  public class Cell
  {
    private readonly SheetView m_oSheet;

    internal Cell(SheetView oSheet, int row, int column, int row2, int column2)
    {
      m_oSheet = oSheet;
      RowIndex = row;
      Column = column;
      Row2 = row2;
      Column2 = column2;
    }

    internal int RowIndex { get; }

    /// <summary>The (first) row of the cell.</summary>
    public Row Row => m_oSheet.Rows[RowIndex];
    internal int Column { get; }
    internal int Row2 { get; }
    internal int Column2 { get; }

    private CellInfo First => m_oSheet.PeekCell(RowIndex, Column);

    private delegate void CellSetter(CellInfo oInfo);

    private void SetAll(CellSetter setter)
    {
      for (int r = RowIndex; r <= Row2; r++)
      {
        for (int c = Column; c <= Column2; c++)
        {
          setter(m_oSheet.GetCell(r, c));
        }
      }
      m_oSheet.OnChanged();
    }

    public object Value
    {
      get { return First?.Value; }
      set { SetAll(i => i.Value = value); }
    }

    public string Text
    {
      get { return m_oSheet.GetText(RowIndex, Column); }
      set
      {
        for (int r = RowIndex; r <= Row2; r++)
        {
          for (int c = Column; c <= Column2; c++)
          {
            m_oSheet.SetText(r, c, value);
          }
        }
      }
    }

    public string Note
    {
      get { return First?.Note; }
      set { SetAll(i => i.Note = value); }
    }

    public BaseCellType CellType
    {
      get { return First?.CellType; }
      set { SetAll(i => i.CellType = value); }
    }

    public Color BackColor
    {
      get { return m_oSheet.GetBackColor(RowIndex, Column); }
      set { SetAll(i => i.BackColor = value); }
    }

    public Font Font
    {
      get { return m_oSheet.GetFont(RowIndex, Column); }
      set { SetAll(i => i.Font = value); }
    }

    public CellHorizontalAlignment HorizontalAlignment
    {
      get { return m_oSheet.GetHorizontalAlignment(RowIndex, Column); }
      set { SetAll(i => i.HorizontalAlignment = value); }
    }

    public CellVerticalAlignment VerticalAlignment
    {
      get { return m_oSheet.GetVerticalAlignment(RowIndex, Column); }
      set { SetAll(i => i.VerticalAlignment = value); }
    }

    public bool Locked
    {
      get { return m_oSheet.GetLocked(RowIndex, Column); }
      set { SetAll(i => i.Locked = value); }
    }

    public LineBorder Border
    {
      get { return First?.Border; }
      set { SetAll(i => i.Border = value); }
    }

    public CellPadding CellPadding
    {
      get { return First?.CellPadding; }
      set { SetAll(i => i.CellPadding = value); }
    }
  }
}
