// Stand-in for FarPoint.Win.Spread.CellType.CurrencyCellType (FarPoint Spread for WinForms): a number cell
// that can show the culture's currency symbol and writes negative values as its NegativeFormat says.
namespace FarPoint.Win.Spread.CellType
{
  public class CurrencyCellType : NumberCellType
  {
    public CurrencyCellType()
    {
      ShowCurrencySymbol = true;
    }

    public bool ShowCurrencySymbol { get; set; }
    public CurrencyNegativeFormat NegativeFormat { get; set; }

    public override string Format(object o)
    {
      double? d = ToDouble(o);
      if (d == null)
      {
        return base.Format(o);
      }
      string strSymbol = ShowCurrencySymbol ? GetNumberFormat().CurrencySymbol : "";
      string strText = FormatNumber(System.Math.Abs(d.Value), "");
      if (d.Value >= 0)
      {
        return strSymbol + strText;
      }
      return NegativeFormat == CurrencyNegativeFormat.Parentheses
        ? "(" + strSymbol + strText + ")"
        : "-" + strSymbol + strText;
    }

    public override object Parse(string s)
    {
      if (s != null && ShowCurrencySymbol)
      {
        s = s.Replace(GetNumberFormat().CurrencySymbol, "");
      }
      return base.Parse(s);
    }
  }
}
