/*
 * Helpers for FarPoint Spread sheets that read the current selection, read cell text or values as
 * strings, expand whole-row or whole-column ranges to concrete bounds, and delete selected rows.
 * The out-parameter GetSelectedColumns and GetSelectedRows look only at the first selection and
 * fall back to the active cell when there is none. The enumerable GetSelectedRows merges every
 * selection into one ascending, duplicate-free list of rows, which DeleteSelectedRows then removes
 * from the bottom up.
 */
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    public static class CFarPointExtensions
    {
        public static bool GetSelectedColumns(this SheetView oSheet, out int iColumn, out int iCnt)
        {
            iColumn = -1;
            iCnt = 0;

            // Fails only when there is neither an active column nor a first selection, leaving
            // iColumn at -1 and iCnt at 0.
            if (oSheet.ActiveColumn == null && oSheet.GetSelection(0) == null)
            {
                return false;
            }

            if (oSheet.GetSelection(0) == null)
            {
                //We're using single selection mode
                iColumn = oSheet.ActiveColumn.Index;
                iCnt = 1;
            }
            else if (oSheet.GetSelection(0).ColumnCount == 1)
            {
                //We're in extended selection mode, but only one column is selected
                iColumn = oSheet.GetSelection(0).Column;
                iCnt = 1;
            }
            else
            {
                //We have multiple columns selected in extended selection mode
                //See if we're going to insert at the end of the sheet
                iColumn = oSheet.GetSelection(0).Column;
                // A starting column of -1 is treated as covering every column, so a 5-column sheet
                // yields iColumn 0 and iCnt 5, while a sheet with no columns returns false.
                if (iColumn == -1)
                {
                    iColumn = 0;
                    iCnt = oSheet.ColumnCount;
                    if (iCnt == 0)
                    {
                        return false;
                    }
                }
                else
                {
                    iCnt = oSheet.GetSelection(0).ColumnCount;
                }
            }
            return true;
        }

        public static bool GetSelectedRows(this SheetView oSheet, out int iRow, out int iCnt)
        {
            iRow = -1;
            iCnt = 0;

            if (oSheet.ActiveRow == null && oSheet.GetSelection(0) == null)
            {
                return false;
            }

            if (oSheet.GetSelection(0) == null)
            {
                //We're using single selection mode
                iRow = oSheet.ActiveRow.Index;
                iCnt = 1;
            }
            else if (oSheet.GetSelection(0).RowCount == 1)
            {
                //We're in extended selection mode, but only one row is selected
                iRow = oSheet.GetSelection(0).Row;
                iCnt = 1;
            }
            else
            {
                //We have multiple rows selected in extended selection mode
                //See if we're going to insert at the end of the sheet
                iRow = oSheet.GetSelection(0).Row;
                // Same rule as for columns: a starting row of -1 covers all rows, so a 10-row
                // sheet gives iRow 0 and iCnt 10.
                if (iRow == -1)
                {
                    iRow = 0;
                    iCnt = oSheet.RowCount;
                    if (iCnt == 0)
                    {
                        return false;
                    }
                }
                else
                {
                    iCnt = oSheet.GetSelection(0).RowCount;
                }
            }
            return true;
        }

        public static IEnumerable<int> GetSelectedRows(this SheetView oSheet)
        {
            CellRange[] oRanges = oSheet.GetSelections();
            // With no selections an empty sequence is returned, never null.
            if (oRanges.Length < 1)
            {
                return new int[0];
            }

            // The sorted set drops rows shared by overlapping selections and keeps them ascending;
            // selections over rows 2-4 and 3-6 give 2, 3, 4, 5, 6.
            SortedSet<int> rows = new SortedSet<int>();

            foreach (var range in oRanges)
            {
                // A RowCount of -1 adds every row of the sheet, whatever the range's Row holds.
                if (range.RowCount == -1)
                {
                    for (int i = 0; i < oSheet.RowCount; i++)
                    {
                        rows.Add(i);
                    }
                }
                else
                {
                    for (int i = 0; i < range.RowCount; i++)
                    {
                        // Indices are offset from the range's first row, so Row 3 with RowCount 2
                        // adds rows 3 and 4.
                        rows.Add(i+range.Row);
                    }
                }
            }

            return rows;
        }

        public static string GetCellText(this SheetView oSheet, int lRowIndex, int lColumnIndex, Boolean bTrim = true)
        {
            // A null Text becomes an empty string, so callers never receive null.
            string sText = oSheet.Cells[lRowIndex, lColumnIndex].Text ?? "";
            if (bTrim)
            {
                sText = sText.Trim();
            }
            return sText;
        }

        public static string GetCellValue(this SheetView oSheet, int lRowIndex, int lColumnIndex, Boolean bTrim = true)
        {
            string sText = (oSheet.Cells[lRowIndex, lColumnIndex].Value ?? "").ToString();

            ComboBoxCellType oCBT = oSheet.Cells[lRowIndex, lColumnIndex].CellType as ComboBoxCellType;
            // For a combo box cell whose editor value is a string, a value of "-1" is returned as
            // an empty string.
            if (oCBT != null && oCBT.EditorValue == EditorValue.String && sText == "-1")
            {
                sText = "";
            }
            
            if (bTrim)
            {
                sText = sText.Trim();
            }

            return sText;
        }

        public static void HeadersToCells(this CellRange oCellRange, SheetView oSheet)
        {
            // A range is expanded only when both its start and count are -1; it then starts at 0
            // and spans the sheet's current row count.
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

        public static void DeleteSelectedRows(this SheetView oSheet)
        {
            // The row list is fully built before any row is removed from the sheet.
            IEnumerable<int> rows = GetSelectedRows(oSheet).ToList();
            if (!rows.Any())
            {
                // With nothing selected the user hears a beep and the sheet is left unchanged.
                SystemSounds.Beep.Play();
                return;
            }

            // Deleting from the highest index down keeps the lower indices valid; in ascending
            // order, deleting row 2 first would shift row 5 to index 4.
            foreach (var iRowToDelete in rows.Reverse())
            {
                oSheet.RemoveRows(iRowToDelete, 1);
            }

            oSheet.ClearSelection();
        }
    }
}
