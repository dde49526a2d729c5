// Stand-in for the row header of a FarPoint Spread sheet (SheetView.RowHeader): its column width and what it
// shows where a row has no label (numbers, letters or nothing).
using System.Collections.Generic;

namespace FarPoint.Win.Spread
{
  public class SheetRowHeader
  {
    private readonly List<Column> m_oColumns = new List<Column> { new Column(0) { Width = 40f } };

    internal SheetRowHeader()
    {
      AutoText = HeaderAutoText.Numbers;
      Columns = new Columns(i => m_oColumns[i], () => m_oColumns.Count);
    }

    public HeaderAutoText AutoText { get; set; }

    public Columns Columns { get; }

    internal float Width => m_oColumns[0].Width;
  }
}
