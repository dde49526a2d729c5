// Stand-in for FarPoint.Excel.ExcelSaveFlags (FarPoint Spread for WinForms): the options FpSpread.SaveExcel
// reads when it writes the sheets to an .xls or .xlsx file.
using System;

namespace FarPoint.Excel
{
  [Flags]
  public enum ExcelSaveFlags
  {
    NoFlagsSet = 0,
    SaveCustomRowHeaders = 1,
    SaveCustomColumnHeaders = 2,
    SaveBothCustomRowAndColumnHeaders = 3,
    SaveAsFiltered = 4,
    SaveAsViewed = 8,
    DataOnly = 16,
    NoFormulas = 32,
    UseOOXMLFormat = 64,
    SaveExpFormulas = 128,
    SaveCustomColumnWidth = 256,
    SaveBothCustomRowAndColumnVisibility = 512,
    NoCellEscape = 1024,
    DocumentCaching = 2048,
    // For exchange with other programs: cells only, without notes as comments.
    Exchangeable = 4096
  }
}
