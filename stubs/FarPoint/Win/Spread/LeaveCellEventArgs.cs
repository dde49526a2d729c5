// Stand-in for FarPoint.Win.Spread.LeaveCellEventArgs (FarPoint Spread for WinForms): the cell the active
// cell leaves and the one it moves to; setting Cancel keeps it where it is.
using System;

namespace FarPoint.Win.Spread
{
  public class LeaveCellEventArgs : EventArgs
  {
    public LeaveCellEventArgs(int row, int column, int newRow, int newColumn)
    {
      Row = row;
      Column = column;
      NewRow = newRow;
      NewColumn = newColumn;
    }

    public int Row { get; }
    public int Column { get; }
    public int NewRow { get; }
    public int NewColumn { get; }
    public bool Cancel { get; set; }
  }
}
