// Stand-in for FarPoint.Win.Spread.Columns (FarPoint Spread for WinForms): the columns of a sheet or of its row
// header, reached by index.
using System;

namespace FarPoint.Win.Spread
{
  public class Columns
  {
    private readonly Func<int, Column> m_fnGet;

    internal Columns(Func<int, Column> fnGet)
    {
      m_fnGet = fnGet;
    }

    public Column this[int index] => m_fnGet(index);
  }
}
