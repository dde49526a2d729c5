// Stand-in for FarPoint.Win.Spread.Columns (FarPoint Spread for WinForms): the columns of a sheet or of its row
// header, reached by index.
using System;

namespace FarPoint.Win.Spread
{
  public class Columns
  {
    private readonly Func<int, Column> m_fnGet;
    private readonly Func<int> m_fnCount;

    internal Columns(Func<int, Column> fnGet, Func<int> fnCount)
    {
      m_fnGet = fnGet;
      m_fnCount = fnCount;
    }

    public Column this[int index] => m_fnGet(index);

    public int Count => m_fnCount();
  }
}
