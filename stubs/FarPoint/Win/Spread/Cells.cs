// Stand-in for FarPoint.Win.Spread.Cells (FarPoint Spread for WinForms): the cells of a sheet, reached one
// at a time by row and column or as a block from one corner to the other.
namespace FarPoint.Win.Spread
{
  public class Cells
  {
    private readonly SheetView m_oSheet;

    internal Cells(SheetView oSheet)
    {
      m_oSheet = oSheet;
    }

    public Cell this[int row, int column] => new Cell(m_oSheet, row, column, row, column);

    public Cell this[int row, int column, int row2, int column2] => new Cell(m_oSheet, row, column, row2, column2);
  }
}
