// Stand-in for FarPoint.Win.Spread.CellType.GeneralCellType (FarPoint Spread for WinForms): the cell type of
// a cell that has none set. Typed text that reads as a number is kept as a number.
using System;
using System.Globalization;

namespace FarPoint.Win.Spread.CellType
{
  public class GeneralCellType : BaseCellType
  {
    public override string Format(object o)
    {
      if (o is double d)
      {
        return d.ToString(CultureInfo.CurrentCulture);
      }
      return base.Format(o);
    }

    public override object Parse(string s)
    {
      if (string.IsNullOrEmpty(s))
      {
        return null;
      }
      double d;
      if (double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
      {
        return d;
      }
      return s;
    }
  }
}
