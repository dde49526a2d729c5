// Stand-in for FarPoint.Win.Spread.CellType.CurrencyNegativeFormat (FarPoint Spread for WinForms): how a
// currency or number cell shows a negative value. The program's files name the same two forms in several
// ways, so the names that mean the same share one value: a leading minus, or parentheses.
namespace FarPoint.Win.Spread.CellType
{
  public enum CurrencyNegativeFormat
  {
    MinusCurrencySign = 0,
    CurrencySymbolBeforeNoSpace = 0,
    Parentheses = 1,
    RedParenthesis = 1,
    ParenthesisSymbolBefore = 1,
    OptionalParenthesesNoMinusSymbol = 1
  }
}
