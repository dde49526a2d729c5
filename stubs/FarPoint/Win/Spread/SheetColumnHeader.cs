// Stand-in for the column header of a FarPoint Spread sheet (SheetView.ColumnHeader): its row height and
// what it shows where a column has no label (letters, numbers or nothing). Named apart from
// System.Windows.Forms.ColumnHeader, which files that import both namespaces also use.
using System.Collections.Generic;

namespace FarPoint.Win.Spread
{
  public class SheetColumnHeader
  {
    private readonly List<Row> m_oRows = new List<Row> { new Row(0) };

    internal SheetColumnHeader()
    {
      AutoText = HeaderAutoText.Letters;
      Rows = new Rows(i => m_oRows[i], () => m_oRows.Count);
    }

    public HeaderAutoText AutoText { get; set; }

    public Rows Rows { get; }

    internal float Height => m_oRows[0].Height;
  }
}
