// Stand-in for FarPoint.Win.Spread.CellType.NumberCellType (FarPoint Spread for WinForms): a cell that holds
// a double and shows it with the set number of decimal places, separator and leading zero.
using System;
using System.Globalization;

namespace FarPoint.Win.Spread.CellType
{
  public class NumberCellType : BaseCellType
  {
    public NumberCellType()
    {
      DecimalPlaces = 2;
    }

    public int DecimalPlaces { get; set; }
    public string DecimalSeparator { get; set; }
    public LeadingZero LeadingZero { get; set; }
    public bool ShowSeparator { get; set; }
    public bool SpinButton { get; set; }
    public bool EnableSubEditor { get; set; }

    public override string Format(object o)
    {
      double? d = ToDouble(o);
      if (d == null)
      {
        return o == null ? "" : Convert.ToString(o);
      }
      return FormatNumber(Math.Abs(d.Value), d.Value < 0 ? "-" : "");
    }

    public override object Parse(string s)
    {
      if (string.IsNullOrWhiteSpace(s))
      {
        return null;
      }
      s = s.Trim();
      bool bNegative = s.StartsWith("(") && s.EndsWith(")");
      if (bNegative)
      {
        s = s.Substring(1, s.Length - 2);
      }
      NumberFormatInfo nfi = GetNumberFormat();
      double d;
      if (double.TryParse(s, NumberStyles.Any, nfi, out d))
      {
        return bNegative ? -d : d;
      }
      return null;
    }

    // Formats the magnitude of a value and puts the given sign before it.
    internal string FormatNumber(double dAbs, string strSign)
    {
      NumberFormatInfo nfi = GetNumberFormat();
      string str = dAbs.ToString((ShowSeparator ? "N" : "F") + Math.Max(0, DecimalPlaces), nfi);
      if (LeadingZero == LeadingZero.No && str.StartsWith("0" + nfi.NumberDecimalSeparator))
      {
        str = str.Substring(1);
      }
      return strSign + str;
    }

    internal NumberFormatInfo GetNumberFormat()
    {
      NumberFormatInfo nfi = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
      if (!string.IsNullOrEmpty(DecimalSeparator))
      {
        nfi.NumberDecimalSeparator = DecimalSeparator;
        nfi.CurrencyDecimalSeparator = DecimalSeparator;
      }
      return nfi;
    }

    internal static double? ToDouble(object o)
    {
      if (o == null || o is string && ((string)o).Trim().Length == 0)
      {
        return null;
      }
      if (o is IConvertible && !(o is string))
      {
        return Convert.ToDouble(o, CultureInfo.InvariantCulture);
      }
      double d;
      if (double.TryParse(Convert.ToString(o), NumberStyles.Any, CultureInfo.CurrentCulture, out d))
      {
        return d;
      }
      return null;
    }
  }
}
