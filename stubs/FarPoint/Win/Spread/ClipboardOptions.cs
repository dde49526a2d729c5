// Stand-in for FarPoint.Win.Spread.ClipboardOptions (FarPoint Spread for WinForms): whether headers go with
// copied cells.
namespace FarPoint.Win.Spread
{
  public enum ClipboardOptions
  {
    NoHeaders,
    AllHeaders,
    ColumnHeaders,
    RowHeaders
  }
}
