// Stand-in for FarPoint.Win.Spread.Rows (FarPoint Spread for WinForms): the rows of a sheet or of its column
// header, reached by index.
using System;

namespace FarPoint.Win.Spread
{
  public class Rows
  {
    private readonly Func<int, Row> m_fnGet;
    private readonly Func<int> m_fnCount;

    internal Rows(Func<int, Row> fnGet, Func<int> fnCount)
    {
      m_fnGet = fnGet;
      m_fnCount = fnCount;
    }

    public Row this[int index] => m_fnGet(index);

    public int Count => m_fnCount();
  }
}
