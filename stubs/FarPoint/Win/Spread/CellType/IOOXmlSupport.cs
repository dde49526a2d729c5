// Stand-in for FarPoint.Win.Spread.CellType.IOOXmlSupport (FarPoint Spread for WinForms): a cell type that
// tells the Excel writer the number format and text direction its cells take in the saved workbook.
namespace FarPoint.Win.Spread.CellType
{
  public interface IOOXmlSupport
  {
    object ExcelGetValue { get; }
    string ExcelNumberFormat { get; }
    FarPoint.Win.TextOrientation ExcelTextOrientation { get; }
    double ExcelTextRotationAngle { get; }
    bool IsEquals(object cellType);
  }
}
