using System;

namespace BRASATEC.Analysis
{
    /// <summary>
    /// What an IReportGrid does with a written cell besides its text: borders, spanning the row,
    /// sizing its column or row to fit, or marking it as a note, alert or bold label. The report
    /// writers spell the same request in several ways; those names share one value.
    /// </summary>
    [Flags]
    public enum ReportGridCellStyles
    {
        None = 0,
        Normal = 0,
        Bold = 1,
        Note = 2,
        Alert = 4,
        TopBorder = 8,
        TopLine = 8,
        BottomBorder = 16,
        BottomLine = 16,
        LeftBorder = 32,
        RightBorder = 64,
        // The cell's row is spanned over every column of the sheet.
        SpanColumns = 128,
        Merge = 128,
        MergeRow = 128,
        Merged = 128,
        // The cell's column is widened to the cell's preferred width.
        FitWidth = 256,
        AutoWidth = 256,
        AutoWidthColumn = 256,
        AutoFitWidth = 256,
        // The cell's row is made as tall as the cell's preferred height.
        FitHeight = 512,
        AutoHeight = 512,
        AutoHeightRow = 512,
        AutoFitHeight = 512
    }
}
