// Stand-in for FarPoint.Win.Spread.Model.SheetDataModelEventArgs (FarPoint Spread for WinForms): which block
// of a data model changed and how; -1 as start and count means every row or column.
using System;

namespace FarPoint.Win.Spread.Model
{
  public class SheetDataModelEventArgs : EventArgs
  {
    public SheetDataModelEventArgs(int row, int column, int rowCount, int columnCount, SheetDataModelEventType type)
    {
      Row = row;
      Column = column;
      RowCount = rowCount;
      ColumnCount = columnCount;
      Type = type;
    }

    public int Row { get; }
    public int Column { get; }
    public int RowCount { get; }
    public int ColumnCount { get; }
    public SheetDataModelEventType Type { get; }
  }
}
