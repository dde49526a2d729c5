// Stand-in for FarPoint.Win.Spread.CellType.PercentCellType (FarPoint Spread for WinForms): a number cell
// that holds a ratio and shows it as a percentage (0.25 shows as 25.00%).
using System;
using System.Globalization;

namespace FarPoint.Win.Spread.CellType
{
  public class PercentCellType : NumberCellType
  {
    public override string Format(object o)
    {
      double? d = ToDouble(o);
      if (d == null)
      {
        return base.Format(o);
      }
      return base.Format(d.Value * 100.0) + GetNumberFormat().PercentSymbol;
    }

    public override object Parse(string s)
    {
      object o = base.Parse(s == null ? null : s.Replace(GetNumberFormat().PercentSymbol, ""));
      return o is double ? (double)o / 100.0 : o;
    }
  }
}
