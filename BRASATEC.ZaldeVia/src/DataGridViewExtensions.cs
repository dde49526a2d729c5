using System;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Clipboard copy, cut and paste for a DataGridView's cells as tab-separated text (one line a
    /// row, as spreadsheets exchange it). Read-only cells are neither cleared nor pasted into.
    /// </summary>
    public static class DataGridViewExtensions
    {
        /// <summary>
        /// Puts the selected cells on the clipboard; nothing happens when no cell is selected.
        /// </summary>
        public static void ClipboardCopy(this DataGridView oGrid)
        {
            DataObject oData = oGrid.GetClipboardContent();
            if (oData != null)
            {
                Clipboard.SetDataObject(oData, true);
            }
        }

        /// <summary>
        /// Copies the selected cells to the clipboard and then empties those that can be edited.
        /// </summary>
        public static void ClipboardCut(this DataGridView oGrid)
        {
            oGrid.ClipboardCopy();
            foreach (DataGridViewCell oCell in oGrid.SelectedCells)
            {
                if (!oCell.ReadOnly)
                {
                    oCell.Value = "";
                }
            }
        }

        /// <summary>
        /// Pastes the clipboard's text into the grid with its first value at (lRow, lColumn): each
        /// line fills the next row and each tab-separated value the next column. Values that fall
        /// outside the grid are dropped.
        /// </summary>
        public static void ClipboardPaste(this DataGridView oGrid, int lRow, int lColumn)
        {
            if (!Clipboard.ContainsText())
            {
                return;
            }

            string[] astrLines = Clipboard.GetText().Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
            for (int r = 0; r < astrLines.Length && lRow + r < oGrid.RowCount; r++)
            {
                string[] astrValues = astrLines[r].Split('\t');
                for (int c = 0; c < astrValues.Length && lColumn + c < oGrid.ColumnCount; c++)
                {
                    DataGridViewCell oCell = oGrid[lColumn + c, lRow + r];
                    if (!oCell.ReadOnly)
                    {
                        oCell.Value = astrValues[c];
                    }
                }
            }
        }
    }
}
