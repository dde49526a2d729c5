using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using FarPoint.Win.Spread.Model;

namespace BRASATEC.ZaldeVia
{
  /// <summary>
  /// Helpers that turn FarPoint Spread selections into plain row and column indices and delete
  /// selected rows.
  /// </summary>
  public static class FarPointExtensions
  {
    /// <summary>
    /// Returns the first selected column range as a start index and count; false when nothing is
    /// selected or a whole-sheet selection meets a sheet with no columns.
    /// </summary>
    public static bool GetSelectedColumns(this SheetView oSheet, out int iColumn, out int iCnt)
    {
      iColumn = -1;
      iCnt = 0;

      // see if neither any cells nor columns are selected
      if (oSheet.ActiveColumn == null && oSheet.GetSelection(0) == null)
      {
        return false;
      }
      
      // if there's no selection range, set the column and count based
      // on the active column
      if (oSheet.GetSelection(0) == null)
      {
        iColumn = oSheet.ActiveColumn.Index;
        iCnt = 1;
      }
      // otherwise, get the column and count from the selection range
      else if (oSheet.GetSelection(0).ColumnCount == 1)
      {
        iColumn = oSheet.GetSelection(0).Column;
        iCnt = 1;
      }
      else
      {
        // get the current column
        iColumn = oSheet.GetSelection(0).Column;

        // if the selection was a column header, select all the columns
        if (iColumn == -1)
        {
          iColumn = 0;
          iCnt = oSheet.ColumnCount;

          // if there aren't any columns, we're done
          if (iCnt == 0)
          {
            return false;
          }
        }
        else
        {
          // otherwise, get the number of columns selected
          iCnt = oSheet.GetSelection(0).ColumnCount;
        }
      }
      return true;
    }

    /// <summary>
    /// Row counterpart of GetSelectedColumns, with the same rules applied to rows and the row
    /// header.
    /// </summary>
    public static bool GetSelectedRows(this SheetView oSheet, out int iRow, out int iCnt)
    {
      iRow = -1;
      iCnt = 0;

      // see if neither any cells nor rows are selected
      if (oSheet.ActiveRow == null && oSheet.GetSelection(0) == null)
      {
        return false;
      }

      // if there's no selection range, set the row and count based
      // on the active row
      if (oSheet.GetSelection(0) == null)
      {
        iRow = oSheet.ActiveRow.Index;
        iCnt = 1;
      }
      // otherwise, get the row and count from the selection range
      else if (oSheet.GetSelection(0).RowCount == 1)
      {
        iRow = oSheet.GetSelection(0).Row;
        iCnt = 1;
      }
      else
      {
        // get the current row
        iRow = oSheet.GetSelection(0).Row;

        // if the selection was a row header, select all the rows
        if (iRow == -1)
        {
          iRow = 0;
          iCnt = oSheet.RowCount;

          // if there aren't any rows, we're done
          if (iCnt == 0)
          {
            return false;
          }
        }
        else
        {
          // otherwise, get the number of rows selected
          iCnt = oSheet.GetSelection(0).RowCount;
        }
      }
      return true;
    }

    /// <summary>
    /// Collects distinct row indices from every selection range, in ascending order, so overlapping
    /// ranges give each row only once.
    /// </summary>
    public static IEnumerable<int> GetSelectedRows(this SheetView oSheet)
    {
      // get the selected ranges from the sheet
      CellRange[] oSelectedRanges = oSheet.GetSelections();

      // if no ranges, return empty
      if (oSelectedRanges.Length < 1)
      {
        return new int[0];
      }

      // iterate the ranges and get all the row indices
      var indices = new SortedSet<int>();
      foreach (CellRange oRange in oSelectedRanges)
      {
        // A row count of -1 means a whole-column selection, so every row of the sheet counts as
        // selected.
        if (oRange.RowCount == -1)
        {
          for (int i = 0; i < oSheet.RowCount; i++)
          {
            indices.Add(i);
          }
        }
        else
        {
          for (int i = 0; i < oRange.RowCount; i++)
          {
            indices.Add(i + oRange.Row);
          }
        }
      }
      return indices;
    } 

    /// <summary>
    /// Returns the displayed cell text with null read as empty, trimmed unless bTrim is false.
    /// </summary>
    public static string GetCellText(this SheetView oSheet, int lRowIndex, int lColumnIndex, bool bTrim = true)
    {
      // get cell text and trim it if desired
      string strCellText = oSheet.Cells[lRowIndex, lColumnIndex].Text ?? "";
      if (bTrim)
      {
        strCellText = strCellText.Trim();
      }

      // return text
      return strCellText;
    }

    /// <summary>
    /// Returns the cell value as a string, with null read as empty and a string combo box holding
    /// "-1" read as empty.
    /// </summary>
    public static string GetCellValue(this SheetView oSheet, int lRowIndex, int lColumnIndex, bool bTrim = true)
    {
      // get cell value
      string strCellValue = oSheet.Cells[lRowIndex, lColumnIndex].Value == null ? "" : oSheet.Cells[lRowIndex, lColumnIndex].Value.ToString();

      // if a combo box, and there's no text, then just return an empty string
      ComboBoxCellType oCb = oSheet.Cells[lRowIndex, lColumnIndex].CellType as ComboBoxCellType;
      if (oCb != null && oCb.EditorValue == EditorValue.String && strCellValue == "-1")
      {
        strCellValue = "";
      }

      // trim it if desired
      if (bTrim)
      {
        strCellValue = strCellValue.Trim();
      }

      // return it
      return strCellValue;
    }

    /// <summary>
    /// Changes header-style ranges (-1 start and -1 count) in place into explicit ranges that cover
    /// the whole sheet.
    /// </summary>
    public static void HeadersToCells(this CellRange oCellRange, SheetView oSheet)
    {
      if (oCellRange.Row == -1 && oCellRange.RowCount == -1)
      {
        oCellRange.Row = 0;
        oCellRange.RowCount = oSheet.RowCount;
      }
      if (oCellRange.Column == -1 && oCellRange.ColumnCount == -1)
      {
        oCellRange.Column = 0;
        oCellRange.ColumnCount = oSheet.ColumnCount;
      }
    }

    /// <summary>
    /// Deletes every selected row and beeps when none is selected.
    /// </summary>
    public static void DeleteSelectedRows(this SheetView oSheet)
    {
      var oSelIdxs = oSheet.GetSelectedRows();
      IEnumerable<int> oIdxList = oSelIdxs as List<int> ?? oSelIdxs.ToList();
      if (!oIdxList.Any())
      {
        SystemSounds.Beep.Play();
        return;
      }
      // Rows are removed from the highest index down so that earlier removals do not shift the
      // indices still to come; ascending order would delete the wrong rows.
      foreach (int lIdx in oIdxList.Reverse())
      {
        oSheet.RemoveRows(lIdx, 1);
      }
      oSheet.ClearSelection();
    }
  }
}
