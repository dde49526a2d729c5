// Stand-in for FarPoint.Win.Spread.EditorNotifyEventArgs (FarPoint Spread for WinForms): the cell whose
// editor reported a change (such as a new combo box choice).
using System;

namespace FarPoint.Win.Spread
{
  public class EditorNotifyEventArgs : EventArgs
  {
    public EditorNotifyEventArgs(int row, int column)
    {
      Row = row;
      Column = column;
    }

    public int Row { get; }
    public int Column { get; }
  }
}
