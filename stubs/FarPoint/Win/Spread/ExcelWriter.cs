// Part of the FarPoint Spread stand-in (no counterpart in the library's API): writes a grid's sheets to an
// Excel workbook through NPOI, as FpSpread.SaveExcel's flags say. UseOOXMLFormat gives .xlsx, otherwise .xls;
// DataOnly leaves out styles, spans, notes and (without SaveCustomColumnWidth) column widths; Exchangeable
// leaves out the notes; SaveAsViewed keeps hidden rows and columns hidden. Column labels set on a sheet
// are written as its first row.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using FarPoint.Excel;
using FarPoint.Win.Spread.CellType;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace FarPoint.Win.Spread
{
  internal static class ExcelWriter
  {
    public static void Save(FpSpread oSpread, string strFileName, ExcelSaveFlags eFlags)
    {
      bool bXlsx = (eFlags & ExcelSaveFlags.UseOOXMLFormat) != 0;
      bool bDataOnly = (eFlags & ExcelSaveFlags.DataOnly) != 0;
      IWorkbook oBook = bXlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
      int iMaxRows = bXlsx ? 1048576 : 65536;
      int iMaxCols = bXlsx ? 16384 : 256;
      var oStyles = new Dictionary<string, ICellStyle>();
      var oNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

      for (int s = 0; s < oSpread.Sheets.Count; s++)
      {
        SheetView oSheet = oSpread.Sheets[s];
        ISheet oOut = oBook.CreateSheet(SheetName(oSheet.SheetName, s, oNames));
        IDrawing oDrawing = null;
        int iRowOffset = 0;
        int iCols = Math.Min(oSheet.ColumnCount, iMaxCols);

        // Column labels (such as the variable names of a data export) go in a first row.
        if (Enumerable.Range(0, iCols).Any(c => oSheet.PeekColumn(c)?.Label != null))
        {
          IRow oHead = oOut.CreateRow(0);
          for (int c = 0; c < iCols; c++)
          {
            oHead.CreateCell(c).SetCellValue(oSheet.PeekColumn(c)?.Label ?? "");
          }
          iRowOffset = 1;
        }

        int iRows = Math.Min(oSheet.RowCount, iMaxRows - iRowOffset);
        var oUsed = oSheet.UsedCells().Where(k => k.Key < iRows && k.Value < iCols)
          .OrderBy(k => k.Key).ThenBy(k => k.Value).ToList();
        foreach (var k in oUsed)
        {
          int r = k.Key;
          int c = k.Value;
          CellInfo oInfo = oSheet.PeekCell(r, c);
          IRow oRow = oOut.GetRow(r + iRowOffset) ?? oOut.CreateRow(r + iRowOffset);
          ICell oCell = oRow.CreateCell(c);
          BaseCellType oType = oSheet.GetCellType(r, c);
          double? d = oType is NumberCellType || oInfo.Value is double || oInfo.Value is int || oInfo.Value is long || oInfo.Value is float || oInfo.Value is decimal
            ? NumberCellType.ToDouble(oInfo.Value) : null;
          if (d.HasValue && !double.IsNaN(d.Value) && !double.IsInfinity(d.Value))
          {
            oCell.SetCellValue(d.Value);
          }
          else if (oInfo.Value is bool)
          {
            oCell.SetCellValue((bool)oInfo.Value);
          }
          else if (oInfo.Value != null)
          {
            string strText = oSheet.GetText(r, c);
            oCell.SetCellValue(strText.Length > 32767 ? strText.Substring(0, 32767) : strText);
          }
          if (!bDataOnly)
          {
            oCell.CellStyle = GetStyle(oBook, oStyles, oSheet, r, c, oType, d.HasValue);
            if (!string.IsNullOrEmpty(oInfo.Note) && (eFlags & ExcelSaveFlags.Exchangeable) == 0)
            {
              oDrawing = oDrawing ?? oOut.CreateDrawingPatriarch();
              IClientAnchor oAnchor = oBook.GetCreationHelper().CreateClientAnchor();
              oAnchor.Col1 = c + 1;
              oAnchor.Col2 = c + 4;
              oAnchor.Row1 = r + iRowOffset;
              oAnchor.Row2 = r + iRowOffset + 4;
              IComment oComment = oDrawing.CreateCellComment(oAnchor);
              oComment.String = oBook.GetCreationHelper().CreateRichTextString(oInfo.Note);
              oCell.CellComment = oComment;
            }
          }
        }

        if (!bDataOnly)
        {
          foreach (CellRange oSpan in oSheet.Spans)
          {
            int r2 = oSpan.Row + Math.Max(1, oSpan.RowCount) - 1;
            int c2 = Math.Min(oSpan.Column + Math.Max(1, oSpan.ColumnCount), iCols) - 1;
            if ((r2 > oSpan.Row || c2 > oSpan.Column) && r2 < iRows && oSpan.Column < iCols)
            {
              oOut.AddMergedRegion(new CellRangeAddress(oSpan.Row + iRowOffset, r2 + iRowOffset, oSpan.Column, c2));
            }
          }
        }

        bool bWidths = (eFlags & ExcelSaveFlags.SaveCustomColumnWidth) != 0 || !bDataOnly;
        bool bViewed = (eFlags & (ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.SaveBothCustomRowAndColumnVisibility)) != 0;
        for (int c = 0; c < iCols; c++)
        {
          Column oCol = oSheet.PeekColumn(c);
          if (oCol == null)
          {
            continue;
          }
          if (bWidths)
          {
            // Pixels to Excel's units of 1/256 of a character width (about 7 pixels).
            oOut.SetColumnWidth(c, Math.Min(255 * 256, (int)(oCol.Width / 7.0 * 256)));
          }
          if (bViewed && !oCol.Visible)
          {
            oOut.SetColumnHidden(c, true);
          }
        }
        if (oSheet.FrozenRowCount > 0 || oSheet.FrozenColumnCount > 0)
        {
          oOut.CreateFreezePane(oSheet.FrozenColumnCount, oSheet.FrozenRowCount + iRowOffset);
        }
        for (int r = 0; r < iRows; r++)
        {
          Row oSrc = oSheet.PeekRow(r);
          if (oSrc == null)
          {
            continue;
          }
          IRow oRow = oOut.GetRow(r + iRowOffset) ?? oOut.CreateRow(r + iRowOffset);
          if (!bDataOnly)
          {
            oRow.HeightInPoints = oSrc.Height * 0.75f;
          }
          if (bViewed && !oSrc.Visible)
          {
            oRow.ZeroHeight = true;
          }
        }
      }
      if (oSpread.Sheets.Count == 0)
      {
        oBook.CreateSheet("Sheet1");
      }
      oBook.SetActiveSheet(Math.Max(0, oSpread.ActiveSheetIndex));

      using (FileStream oStream = new FileStream(strFileName, FileMode.Create, FileAccess.Write))
      {
        oBook.Write(oStream);
      }
      oBook.Close();
    }

    // Excel sheet names are unique, at most 31 characters and without []:*?/\.
    private static string SheetName(string strName, int iIndex, HashSet<string> oNames)
    {
      string str = string.IsNullOrEmpty(strName) ? "Sheet" + (iIndex + 1) : strName;
      foreach (char ch in "[]:*?/\\")
      {
        str = str.Replace(ch, '_');
      }
      if (str.Length > 31)
      {
        str = str.Substring(0, 31);
      }
      string strUnique = str;
      for (int i = 2; oNames.Contains(strUnique); i++)
      {
        string strSuffix = " (" + i + ")";
        strUnique = (str.Length + strSuffix.Length > 31 ? str.Substring(0, 31 - strSuffix.Length) : str) + strSuffix;
      }
      oNames.Add(strUnique);
      return strUnique;
    }

    private static ICellStyle GetStyle(IWorkbook oBook, Dictionary<string, ICellStyle> oStyles, SheetView oSheet, int r, int c, BaseCellType oType, bool bNumber)
    {
      Font oFont = oSheet.GetFont(r, c);
      Color oBack = oSheet.GetBackColor(r, c);
      bool bFill = oBack.ToArgb() != oSheet.DefaultStyle.BackColor.ToArgb() && oBack.A > 0;
      CellHorizontalAlignment eAlign = oSheet.GetHorizontalAlignment(r, c);
      CellVerticalAlignment eVAlign = oSheet.GetVerticalAlignment(r, c);
      LineBorder oBorder = oSheet.PeekCell(r, c)?.Border;
      TextCellType oText = oType as TextCellType;
      string strFormat = null;
      if (oType is IOOXmlSupport)
      {
        strFormat = ((IOOXmlSupport)oType).ExcelNumberFormat;
      }
      else if (bNumber && oType is PercentCellType)
      {
        int iPlaces = ((PercentCellType)oType).DecimalPlaces;
        strFormat = "0" + (iPlaces > 0 ? "." + new string('0', iPlaces) : "") + "%";
      }
      else if (bNumber && oType is NumberCellType)
      {
        NumberCellType oNum = (NumberCellType)oType;
        strFormat = (oNum.ShowSeparator ? "#,##0" : "0") + (oNum.DecimalPlaces > 0 ? "." + new string('0', oNum.DecimalPlaces) : "");
        CurrencyCellType oCur = oType as CurrencyCellType;
        if (oCur != null && oCur.NegativeFormat == CurrencyNegativeFormat.Parentheses)
        {
          strFormat = strFormat + ";(" + strFormat + ")";
        }
      }
      bool bBold = oFont != null && oFont.Bold;
      bool bItalic = oFont != null && oFont.Italic;
      bool bWrap = oText != null && oText.WordWrap;
      string strKey = string.Join("|", bBold, bItalic, bFill ? oBack.ToArgb() : 0, eAlign, eVAlign, strFormat, bWrap,
        oBorder == null ? "" : oBorder.Left + "" + oBorder.Top + oBorder.Right + oBorder.Bottom);
      ICellStyle oStyle;
      if (oStyles.TryGetValue(strKey, out oStyle))
      {
        return oStyle;
      }
      oStyle = oBook.CreateCellStyle();
      if (bBold || bItalic)
      {
        IFont oXlFont = oBook.CreateFont();
        oXlFont.IsBold = bBold;
        oXlFont.IsItalic = bItalic;
        oStyle.SetFont(oXlFont);
      }
      if (bFill)
      {
        oStyle.FillPattern = FillPattern.SolidForeground;
        if (oStyle is XSSFCellStyle)
        {
          ((XSSFCellStyle)oStyle).SetFillForegroundColor(new XSSFColor(new byte[] { oBack.R, oBack.G, oBack.B }));
        }
        else
        {
          HSSFPalette oPalette = ((HSSFWorkbook)oBook).GetCustomPalette();
          oStyle.FillForegroundColor = (oPalette.FindSimilarColor(oBack.R, oBack.G, oBack.B) ?? oPalette.GetColor(NPOI.HSSF.Util.HSSFColor.Grey25Percent.Index)).Indexed;
        }
      }
      switch (eAlign)
      {
        case CellHorizontalAlignment.Left: oStyle.Alignment = HorizontalAlignment.Left; break;
        case CellHorizontalAlignment.Center: oStyle.Alignment = HorizontalAlignment.Center; break;
        case CellHorizontalAlignment.Right: oStyle.Alignment = HorizontalAlignment.Right; break;
      }
      switch (eVAlign)
      {
        case CellVerticalAlignment.Top: oStyle.VerticalAlignment = VerticalAlignment.Top; break;
        case CellVerticalAlignment.Center: oStyle.VerticalAlignment = VerticalAlignment.Center; break;
        default: oStyle.VerticalAlignment = VerticalAlignment.Bottom; break;
      }
      if (strFormat != null)
      {
        oStyle.DataFormat = oBook.CreateDataFormat().GetFormat(strFormat);
      }
      oStyle.WrapText = bWrap;
      if (oBorder != null)
      {
        if (oBorder.Left) oStyle.BorderLeft = BorderStyle.Thin;
        if (oBorder.Top) oStyle.BorderTop = BorderStyle.Thin;
        if (oBorder.Right) oStyle.BorderRight = BorderStyle.Thin;
        if (oBorder.Bottom) oStyle.BorderBottom = BorderStyle.Thin;
      }
      oStyles[strKey] = oStyle;
      return oStyle;
    }
  }
}
