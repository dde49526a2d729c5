// Stand-in for FarPoint.Win.Spread.CellRange (FarPoint Spread for WinForms): a block of cells given by its
// first row and column and its row and column counts; -1 as start and count means a whole header.
namespace FarPoint.Win.Spread
{
  public class CellRange
  {
    public CellRange(int row, int column, int rowCount, int columnCount)
    {
      Row = row;
      Column = column;
      RowCount = rowCount;
      ColumnCount = columnCount;
    }

    public int Row { get; set; }
    public int Column { get; set; }
    public int RowCount { get; set; }
    public int ColumnCount { get; set; }

    internal bool Contains(int row, int column)
    {
      bool bRow = RowCount == -1 || (row >= Row && row < Row + RowCount);
      bool bCol = ColumnCount == -1 || (column >= Column && column < Column + ColumnCount);
      return bRow && bCol;
    }
  }
}
