using System;
using System.Drawing;
using FarPoint.Win;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Writes report sheets into a FarPoint grid by row and column numbers that start at 1. Row 0
    /// and column 0 stand for the column header and the row header. All calls work on the
    /// current sheet (Sheet).
    /// </summary>
    public class CFarPointSpread
    {
        private FpSpread m_oSpread;

        /// <summary>
        /// The grid written to. A grid without sheets gets an empty first sheet.
        /// </summary>
        public FpSpread Spread
        {
            get { return m_oSpread; }
            set
            {
                m_oSpread = value;
                if (m_oSpread != null && m_oSpread.Sheets.Count == 0)
                {
                    m_oSpread.Sheets.Add(NewSheet(0));
                }
            }
        }

        /// <summary>
        /// When set, SetDouble and SetDoubleLeft leave a cell empty if the value equals
        /// DoubleArithmeticError.
        /// </summary>
        public bool UseDoubleArithmeticError { get; set; }

        public double DoubleArithmeticError { get; set; }

        private SheetView CurSheet
        {
            get { return Spread.ActiveSheet; }
        }

        /// <summary>
        /// Index (from 0) of the sheet the calls write to.
        /// </summary>
        public int Sheet
        {
            get { return Spread.ActiveSheetIndex; }
            set { Spread.ActiveSheetIndex = value; }
        }

        /// <summary>
        /// The same as Sheet.
        /// </summary>
        public int ActiveSheet
        {
            get { return Sheet; }
            set { Sheet = value; }
        }

        /// <summary>
        /// Number of sheets; raising it adds empty sheets, lowering it drops the last ones.
        /// </summary>
        public int SheetCount
        {
            get { return Spread.Sheets.Count; }
            set
            {
                while (Spread.Sheets.Count < value)
                {
                    Spread.Sheets.Add(NewSheet(Spread.Sheets.Count));
                }
                while (Spread.Sheets.Count > value && value >= 0)
                {
                    Spread.Sheets.RemoveAt(Spread.Sheets.Count - 1);
                }
            }
        }

        public string SheetName
        {
            get { return CurSheet.SheetName; }
            set { CurSheet.SheetName = value; }
        }

        public int MaxRows
        {
            get { return CurSheet.RowCount; }
            set { CurSheet.RowCount = value; }
        }

        public int MaxCols
        {
            get { return CurSheet.ColumnCount; }
            set { CurSheet.ColumnCount = value; }
        }

        public bool Protect
        {
            get { return CurSheet.Protect; }
            set { CurSheet.Protect = value; }
        }

        public int RowsFrozen
        {
            get { return CurSheet.FrozenRowCount; }
            set { CurSheet.FrozenRowCount = value; }
        }

        public int ColsFrozen
        {
            get { return CurSheet.FrozenColumnCount; }
            set { CurSheet.FrozenColumnCount = value; }
        }

        private static SheetView NewSheet(int iIndex)
        {
            return new SheetView { SheetName = "Sheet" + (iIndex + 1), RowCount = 0, ColumnCount = 0 };
        }

        /// <summary>
        /// Returns the cell at a row and column counted from 1, growing the sheet to hold it.
        /// </summary>
        private Cell GetCell(int lRow, int lCol)
        {
            if (lRow > MaxRows)
            {
                MaxRows = lRow;
            }
            if (lCol > MaxCols)
            {
                MaxCols = lCol;
            }
            return CurSheet.Cells[lRow - 1, lCol - 1];
        }

        /// <summary>
        /// Blanks the letters and numbers of both headers.
        /// </summary>
        public void ClearHeaders()
        {
            CurSheet.ColumnHeader.AutoText = HeaderAutoText.Blank;
            CurSheet.RowHeader.AutoText = HeaderAutoText.Blank;
        }

        /// <summary>
        /// Column 0 is the row header.
        /// </summary>
        public void SetColWidth(int lCol, double dWidth)
        {
            if (lCol == 0)
            {
                CurSheet.RowHeader.Columns[0].Width = (float)dWidth;
            }
            else
            {
                if (lCol > MaxCols)
                {
                    MaxCols = lCol;
                }
                CurSheet.Columns[lCol - 1].Width = (float)dWidth;
            }
        }

        /// <summary>
        /// Row 0 is the column header.
        /// </summary>
        public void SetRowHeight(int lRow, double dHeight)
        {
            if (lRow == 0)
            {
                CurSheet.ColumnHeader.Rows[0].Height = (float)dHeight;
            }
            else
            {
                if (lRow > MaxRows)
                {
                    MaxRows = lRow;
                }
                CurSheet.Rows[lRow - 1].Height = (float)dHeight;
            }
        }

        public string GetText(int lRow, int lCol)
        {
            if (lRow > MaxRows || lCol > MaxCols)
            {
                return "";
            }
            return CurSheet.Cells[lRow - 1, lCol - 1].Text;
        }

        public void SetText(int lRow, int lCol, string strText)
        {
            WriteText(lRow, lCol, strText, CellHorizontalAlignment.Left, FontStyle.Regular);
        }

        public void SetTextRight(int lRow, int lCol, string strText)
        {
            WriteText(lRow, lCol, strText, CellHorizontalAlignment.Right, FontStyle.Regular);
        }

        /// <summary>
        /// A bold title over a section of the report.
        /// </summary>
        public void SetHeader(int lRow, int lCol, string strText)
        {
            WriteText(lRow, lCol, strText, CellHorizontalAlignment.Left, FontStyle.Bold);
        }

        /// <summary>
        /// A bold label over a table's column or a line of explanation.
        /// </summary>
        public void SetBanner(int lRow, int lCol, string strText)
        {
            WriteText(lRow, lCol, strText, CellHorizontalAlignment.Left, FontStyle.Bold);
        }

        private void WriteText(int lRow, int lCol, string strText, CellHorizontalAlignment eAlign, FontStyle eStyle)
        {
            Cell oCell = GetCell(lRow, lCol);
            if (!(oCell.CellType is TextCellType))
            {
                oCell.CellType = new TextCellType { MaxLength = 0 };
            }
            oCell.Value = strText;
            oCell.HorizontalAlignment = eAlign;
            oCell.Font = eStyle == FontStyle.Regular ? null : new Font(Spread.Font, eStyle);
        }

        public void SetWordWrap(int lRow, int lCol, bool bWrap)
        {
            Cell oCell = GetCell(lRow, lCol);
            TextCellType oType = oCell.CellType as TextCellType ?? new TextCellType { MaxLength = 0 };
            oCell.CellType = new TextCellType { MaxLength = oType.MaxLength, Multiline = bWrap, WordWrap = bWrap };
        }

        public void SetDouble(int lRow, int lCol, double dValue, int lDecimals)
        {
            WriteNumber(lRow, lCol, dValue, new NumberCellType { DecimalPlaces = lDecimals, LeadingZero = LeadingZero.Yes }, CellHorizontalAlignment.Right);
        }

        public void SetDoubleLeft(int lRow, int lCol, double dValue, int lDecimals)
        {
            WriteNumber(lRow, lCol, dValue, new NumberCellType { DecimalPlaces = lDecimals, LeadingZero = LeadingZero.Yes }, CellHorizontalAlignment.Left);
        }

        public void SetLong(int lRow, int lCol, long lValue)
        {
            WriteNumber(lRow, lCol, lValue, new NumberCellType { DecimalPlaces = 0 }, CellHorizontalAlignment.Right);
        }

        public void SetLongLeft(int lRow, int lCol, long lValue)
        {
            WriteNumber(lRow, lCol, lValue, new NumberCellType { DecimalPlaces = 0 }, CellHorizontalAlignment.Left);
        }

        /// <summary>
        /// Shows a ratio as a percentage (0.25 as 25%).
        /// </summary>
        public void SetPercent(int lRow, int lCol, double dValue, int lDecimals)
        {
            WriteNumber(lRow, lCol, dValue, new PercentCellType { DecimalPlaces = lDecimals, LeadingZero = LeadingZero.Yes }, CellHorizontalAlignment.Right);
        }

        private void WriteNumber(int lRow, int lCol, double dValue, NumberCellType oType, CellHorizontalAlignment eAlign)
        {
            Cell oCell = GetCell(lRow, lCol);
            oCell.CellType = oType;
            oCell.HorizontalAlignment = eAlign;
            oCell.Font = null;
            bool bError = (UseDoubleArithmeticError && dValue == DoubleArithmeticError) || double.IsNaN(dValue) || double.IsInfinity(dValue);
            oCell.Value = bError ? null : (object)dValue;
        }

        /// <summary>
        /// Joins lRowCount rows and lColCount columns from the given cell into one cell; the sheet keeps
        /// its row and column counts, which the callers set.
        /// </summary>
        public void AddCellSpan(int lRow, int lCol, int lRowCount, int lColCount)
        {
            CurSheet.AddSpanCell(lRow - 1, lCol - 1, lRowCount, lColCount);
        }

        /// <summary>
        /// Joins the cells of one row from lCol to the last column.
        /// </summary>
        public void AddCellSpanMaxCols(int lRow, int lCol)
        {
            AddCellSpan(lRow, lCol, 1, Math.Max(1, MaxCols - lCol + 1));
        }

        /// <summary>
        /// Draws the given sides of every cell in the block; sides already drawn stay.
        /// </summary>
        public void SetCellBorder(int lRow, int lCol, int lRow2, int lCol2, EFarPointCellBorderStyleIndex.Enum eSides, Color oColor, int lWidth)
        {
            for (int r = lRow; r <= lRow2; r++)
            {
                for (int c = lCol; c <= lCol2; c++)
                {
                    Cell oCell = GetCell(r, c);
                    LineBorder oOld = oCell.Border;
                    oCell.Border = new LineBorder(oColor, lWidth,
                        oOld != null && oOld.Left,
                        (oOld != null && oOld.Right) || eSides.HasFlag(EFarPointCellBorderStyleIndex.Enum.RIGHT),
                        oOld != null && oOld.Top,
                        (oOld != null && oOld.Bottom) || eSides.HasFlag(EFarPointCellBorderStyleIndex.Enum.BOTTOM));
                }
            }
        }

        /// <summary>
        /// Counts the rows from lRowFrom to lRowTo whose text in column lCol equals strValue.
        /// </summary>
        public int CountRows(string strValue, int lRowFrom, int lRowTo, int lCol)
        {
            int lCount = 0;
            for (int r = lRowFrom; r <= lRowTo; r++)
            {
                if (GetText(r, lCol) == strValue)
                {
                    lCount++;
                }
            }
            return lCount;
        }

        /// <summary>
        /// Counts the rows from lRowFrom to lRowTo that have, in any column from lColFrom to lColTo,
        /// a text other than strValue.
        /// </summary>
        public int CountRowsNot(string strValue, int lRowFrom, int lRowTo, int lColFrom, int lColTo)
        {
            int lCount = 0;
            for (int r = lRowFrom; r <= lRowTo; r++)
            {
                for (int c = lColFrom; c <= lColTo; c++)
                {
                    if (GetText(r, c) != strValue)
                    {
                        lCount++;
                        break;
                    }
                }
            }
            return lCount;
        }

        /// <summary>
        /// Adds up the numbers in column lCol from lRowFrom to lRowTo; cells without a number count as 0.
        /// </summary>
        public double SumRows(int lRowFrom, int lRowTo, int lCol)
        {
            double dSum = 0.0;
            for (int r = lRowFrom; r <= lRowTo && r <= MaxRows; r++)
            {
                if (lCol <= MaxCols)
                {
                    object oValue = CurSheet.Cells[r - 1, lCol - 1].Value;
                    double dValue;
                    if (oValue != null && double.TryParse(Convert.ToString(oValue), out dValue))
                    {
                        dSum += dValue;
                    }
                }
            }
            return dSum;
        }
    }
}
