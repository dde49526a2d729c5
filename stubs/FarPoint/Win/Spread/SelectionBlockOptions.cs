// Stand-in for FarPoint.Win.Spread.SelectionBlockOptions (FarPoint Spread for WinForms): which blocks the user may select.
using System;

namespace FarPoint.Win.Spread
{
  [Flags]
  public enum SelectionBlockOptions
  {
    None = 0, Cells = 1, Rows = 2, Columns = 4, Sheet = 8
  }
}
