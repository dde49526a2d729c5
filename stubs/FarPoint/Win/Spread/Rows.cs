// Stand-in for FarPoint.Win.Spread.Rows (FarPoint Spread for WinForms): the rows of a sheet or of its column
// header, reached by index.
using System;

namespace FarPoint.Win.Spread
{
  public class Rows
  {
    private readonly Func<int, Row> m_fnGet;

    internal Rows(Func<int, Row> fnGet)
    {
      m_fnGet = fnGet;
    }

    public Row this[int index] => m_fnGet(index);
  }
}
