/*
 * Writes export records into FarPoint spreadsheets and saves them as Excel files. The data is
 * split into a grid of spreads whenever it exceeds the per-file column or row limits chosen by
 * FileVersion. The caller sets FileVersion and NumRespondents, calls OpenFile to fix the limits,
 * target name and number of row copies, then PrepForExport to build every spread and its headers.
 * After that it calls WriteRecord once per respondent and finally Finalize to save. The first
 * index of m_oFpSpreads picks a column group and the second a row copy; every spread repeats the
 * respondent value in column 0.
 */
namespace BRASATEC.ZaldeVia
{
    using FarPoint.Excel;
    using FarPoint.Win;
    using FarPoint.Win.Spread;
    using FarPoint.Win.Spread.CellType;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Threading.Tasks;

    public class CExcelExportFile : IExportFile
    {
        private const int MaxExcelColumns = 200;
        private const int MaxExcelRows = 50000;
        private const int MaxExcelColumns2007 = 15000;
        private const int MaxExcelRows2007 = 0x3b9aca00;
        /// <summary>
        /// Indexed [column group, row copy] and allocated in PrepForExport from m_iNumberOfSheets
        /// and m_iCopySheets.
        /// </summary>
        private FpSpread[,] m_oFpSpreads;
        /// <summary>
        /// Next free row of each spread, with the same shape as m_oFpSpreads; WriteRecord advances
        /// one copy's entries by one per record.
        /// </summary>
        private int[,] m_rowIdx;
        /// <summary>
        /// Set only by OpenFile from FileVersion, so FileVersion must name a real version before
        /// OpenFile or these stay zero and the later divisions by them throw.
        /// </summary>
        private int m_iMaxColumns;
        private int m_iMaxRows;
        /// <summary>
        /// Highest row-copy index, not a count: 0 means one spread per column group.
        /// </summary>
        private int m_iCopySheets;
        /// <summary>
        /// Highest column-group index, zero-based like m_iCopySheets.
        /// </summary>
        private int m_iNumberOfSheets;

        public CExcelExportFile()
        {
            this.FileName = "";
            this.FileVersion = EExcelFileVersion.UNDEFINED;
        }

        public void CloseFile()
        {
        }

        /// <summary>
        /// Saves every spread to its own file, adding the 1-based column-group and copy numbers to
        /// the base name: for FileName data.xlsx with two column groups and one copy it writes
        /// data_1-1.xlsx and data_2-1.xlsx.
        /// </summary>
        public void Finalize(IReportProgress callback)
        {
            try
            {
                // The OOXML flag is added only for the 2007 version, matching the .xlsx extension
                // that OpenFile forced.
                ExcelSaveFlags flags = ExcelSaveFlags.SaveAsFiltered;
                if (this.FileVersion == EExcelFileVersion.VERSION_2007)
                {
                    flags |= ExcelSaveFlags.UseOOXMLFormat;
                }
                string strFileName = Path.Combine(Path.GetDirectoryName(this.FileName), Path.GetFileNameWithoutExtension(this.FileName));
                string strExtension = Path.GetExtension(this.FileName);
                for (int i = 0; i <= this.m_iNumberOfSheets; i++)
                {
                    for (int j = 0; j <= this.m_iCopySheets; j++)
                    {
                        string strPartFile = strFileName + "_" + (i + 1) + "-" + (j + 1) + strExtension;
                        FpSpread spread = this.m_oFpSpreads[i, j];
                        // The callback must not be null; it reports each part file before it is
                        // written.
                        callback.SendMessage("Saving " + strPartFile);
                        spread.SaveExcel(strPartFile, flags);
                    }
                }
            }
            catch (AccessViolationException exception)
            {
                // Rewraps the access violation with a hint about locked or read-only files; the
                // message names FileName rather than the part file being saved.
                throw new Exception(exception.Message + ", Can't write to the file:\n\n" + this.FileName + "\n\nMake sure that no other programs have this file open and that the file is not read-only.");
            }
            catch (Exception exception2)
            {
                // An exception with an inner exception becomes a new one whose message joins both
                // messages; any other is rethrown unchanged.
                if (exception2.InnerException != null)
                {
                    throw new Exception(exception2.Message + ":" + exception2.InnerException.Message);
                }
                throw;
            }
        }

        /// <summary>
        /// Treats the data as a whole number of seconds after the global Epoch and renders it as
        /// yyyy-MM-dd HH:mm:ss, so 90 becomes the Epoch plus one minute thirty seconds.
        /// Convert.ToInt32 throws for text that is not an integer or lies outside the Int32 range.
        /// </summary>
        private static string FormatXlsDateTime(string strAns)
        {
            string str = CGlobalVariables.Singleton.Epoch.AddSeconds((double) Convert.ToInt32(strAns)).ToString("s");
            // The sortable "s" pattern separates date and time with a T, which is swapped for a
            // space.
            if (str.IndexOf('T') >= 0)
            {
                str = str.Replace('T', ' ');
            }
            return str;
        }

        /// <summary>
        /// Cuts the text to at most lMaxDecimals decimal places, parses it and formats the number
        /// back with the current culture, so the decimal separator follows the user's locale.
        /// </summary>
        private static string FormatXlsNumber(string strAns, int lMaxDecimals)
        {
            string strNumeric = strAns;
            GlobalMethods.TruncateExtraDecimalPlaces(ref strNumeric, lMaxDecimals);
            return GlobalMethods.StringToDouble(strNumeric, false).ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The 2002/2003 version gets 200 columns and the MaxExcelRows value with an .xls
        /// extension; 2007 gets the MaxExcelColumns2007 and MaxExcelRows2007 values with .xlsx. For
        /// UNDEFINED neither case runs, the limits stay zero and FileName is left unchanged.
        /// </summary>
        public void OpenFile(string strFilename)
        {
            switch (this.FileVersion)
            {
                case EExcelFileVersion.VERSION_2002_2003:
                    this.m_iMaxColumns = 200;
                    this.m_iMaxRows = 0xc350;
                    this.FileName = Path.ChangeExtension(strFilename, ".xls");
                    break;

                case EExcelFileVersion.VERSION_2007:
                    this.m_iMaxColumns = 0x3a98;
                    this.m_iMaxRows = 0x3b9aca00;
                    this.FileName = Path.ChangeExtension(strFilename, ".xlsx");
                    break;
            }
            string strError = null;
            // The study's export manager decides whether an existing file may be replaced; a
            // refusal aborts the export with its message.
            if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(this.FileName, out strError))
            {
                throw new Exception(strError);
            }
            // Integer division gives the highest copy index: 120000 respondents at 50000 rows
            // gives 2, that is three copies. NumRespondents must be set before this call.
            this.m_iCopySheets = this.NumRespondents / this.m_iMaxRows;
        }

        /// <summary>
        /// Builds one single-sheet spread per column group and row copy and sizes each one. Column
        /// 0 is formatted for the respondent symbol, then every data column in every copy is
        /// labelled and formatted. Entry 0 of the table must be the respondent symbol, and the
        /// table must not be empty.
        /// </summary>
        public void PrepForExport(IList<CExportSymbol> oExportSymbolTable, IReportProgress oCallback)
        {
            int symbolCount = oExportSymbolTable.Count;
            // 450 symbols at 200 columns gives 2, so there are three column groups.
            this.m_iNumberOfSheets = symbolCount / this.m_iMaxColumns;
            this.m_oFpSpreads = new FpSpread[this.m_iNumberOfSheets + 1, this.m_iCopySheets + 1];
            this.m_rowIdx = new int[this.m_iNumberOfSheets + 1, this.m_iCopySheets + 1];
            SheetView sheet = null;
            CExportSymbol symbol = oExportSymbolTable[0];
            // Counts down by m_iMaxColumns per group, so the last group gets only the columns that
            // are left.
            int remainingColumns = oExportSymbolTable.Count;
            for (int i = 0; i <= this.m_iNumberOfSheets; i++)
            {
                // The row countdown restarts for each group, so every group has the same row
                // counts per copy.
                int remainingRows = this.NumRespondents;
                int j = 0;
                while (j <= this.m_iCopySheets)
                {
                    sheet = new SheetView();
                    this.m_oFpSpreads[i, j] = new FpSpread();
                    this.m_oFpSpreads[i, j].Sheets.Add(sheet);
                    sheet.AutoCalculation = false;
                    sheet.AutoUpdateNotes = false;
                    // One column more than the group's symbols, for the respondent value in column
                    // 0.
                    sheet.ColumnCount = Math.Min(remainingColumns, this.m_iMaxColumns) + 1;
                    sheet.RowCount = Math.Min(remainingRows, this.m_iMaxRows);
                    sheet.Protect = false;
                    sheet.Columns[0].Label = this.RespondentNumbering;
                    sheet.Columns[0].VerticalAlignment = CellVerticalAlignment.Bottom;
                    sheet.Columns[0].Width = (float) this.RespondentNumbering.GetPreferredWidth(null);
                    // Column 0's format follows the respondent symbol's export type; an export
                    // type with no case keeps the default cell type.
                    switch (symbol.ExportType)
                    {
                        // Date values arrive as text from FormatXlsDateTime, so the column uses a
                        // text cell type.
                        case EExportType.Enum.DATE_TIME:
                        {
                            Column dateColumn = sheet.Columns[0];
                            FarPoint.Win.Spread.CellType.TextCellType dateType = new FarPoint.Win.Spread.CellType.TextCellType {
                                MaxLength = 0x7fffffff,
                                Multiline = true,
                                WordWrap = false
                            };
                            dateColumn.CellType = dateType;
                            break;
                        }
                        // List items show as whole numbers without thousands separators.
                        case EExportType.Enum.LIST_ITEM:
                            sheet.Columns[0].CellType = new FarPoint.Win.Spread.CellType.NumberCellType { 
                                DecimalPlaces = 0,
                                ShowSeparator = false,
                                LeadingZero = LeadingZero.Yes
                            };
                            sheet.Columns[0].HorizontalAlignment = CellHorizontalAlignment.Right;
                            break;

                        // Numeric values use a currency cell type with the currency symbol hidden
                        // and the symbol's own number of decimal places.
                        case EExportType.Enum.NUMERIC:
                            sheet.Columns[0].CellType = new FarPoint.Win.Spread.CellType.CurrencyCellType { 
                                DecimalPlaces = symbol.NumDecimalPlaces,
                                LeadingZero = LeadingZero.Yes,
                                ShowCurrencySymbol = false
                            };
                            sheet.Columns[0].HorizontalAlignment = CellHorizontalAlignment.Right;
                            break;

                        case EExportType.Enum.STRING:
                        {
                            Column textColumn = sheet.Columns[0];
                            FarPoint.Win.Spread.CellType.TextCellType textType = new FarPoint.Win.Spread.CellType.TextCellType {
                                MaxLength = 0x7fffffff,
                                Multiline = true,
                                WordWrap = false
                            };
                            textColumn.CellType = textType;
                            break;
                        }
                    }
                    j++;
                    remainingRows -= this.m_iMaxRows;
                }
                remainingColumns -= this.m_iMaxColumns;
            }
            // Symbol 0 already owns column 0, so headers start at 1 and are written into every row
            // copy of the symbol's column group.
            for (int k = 1; k < oExportSymbolTable.Count; k++)
            {
                int sheetIdx = k / this.m_iMaxColumns;
                CExportSymbol fieldSymbol = oExportSymbolTable[k];
                oCallback.SendMessage("Writing Excel Header " + fieldSymbol.Name);
                for (int m = 0; m <= this.m_iCopySheets; m++)
                {
                    int column;
                    // The same mapping is used in WriteRecord: with 200 columns, symbol 5 goes to
                    // sheet 0 column 5, symbol 200 to sheet 1 column 1 and symbol 205 to sheet 1
                    // column 6.
                    if (k >= this.m_iMaxColumns)
                    {
                        column = (k % this.m_iMaxColumns) + 1;
                    }
                    else
                    {
                        column = k % this.m_iMaxColumns;
                    }
                    sheet = this.m_oFpSpreads[sheetIdx, m].Sheets[0];
                    sheet.Columns[column].Label = fieldSymbol.Name;
                    sheet.Columns[column].VerticalAlignment = CellVerticalAlignment.Bottom;
                    sheet.Columns[column].Width = (float) fieldSymbol.Name.GetPreferredWidth(null);
                    switch (fieldSymbol.ExportType)
                    {
                        case EExportType.Enum.DATE_TIME:
                        {
                            Column dateColumn = sheet.Columns[column];
                            FarPoint.Win.Spread.CellType.TextCellType dateType = new FarPoint.Win.Spread.CellType.TextCellType {
                                MaxLength = 0x7fffffff,
                                Multiline = true,
                                WordWrap = false
                            };
                            dateColumn.CellType = dateType;
                            break;
                        }
                        case EExportType.Enum.LIST_ITEM:
                            sheet.Columns[column].CellType = new FarPoint.Win.Spread.CellType.NumberCellType { 
                                DecimalPlaces = 0,
                                ShowSeparator = false,
                                LeadingZero = LeadingZero.Yes
                            };
                            sheet.Columns[column].HorizontalAlignment = CellHorizontalAlignment.Right;
                            break;

                        case EExportType.Enum.NUMERIC:
                            sheet.Columns[column].CellType = new FarPoint.Win.Spread.CellType.CurrencyCellType { 
                                DecimalPlaces = fieldSymbol.NumDecimalPlaces,
                                LeadingZero = LeadingZero.Yes,
                                ShowCurrencySymbol = false
                            };
                            sheet.Columns[column].HorizontalAlignment = CellHorizontalAlignment.Right;
                            break;

                        case EExportType.Enum.STRING:
                        {
                            Column textColumn = sheet.Columns[column];
                            FarPoint.Win.Spread.CellType.TextCellType textType = new FarPoint.Win.Spread.CellType.TextCellType {
                                MaxLength = 0x7fffffff,
                                Multiline = true,
                                WordWrap = false
                            };
                            textColumn.CellType = textType;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one respondent as a row in the first row copy that is not yet full. The
        /// respondent value goes in column 0 of every column group and each other symbol goes in
        /// its mapped column. The row index of every group in that copy then advances by one.
        /// </summary>
        public void WriteRecord(IList<CExportSymbol> oExportSymbolTable)
        {
            int iCopyIdx = 0;
            // Only group 0 is checked, because all groups advance together and their row indexes
            // stay equal; once copy 0 holds m_iMaxRows rows, records go to copy 1.
            while (this.m_rowIdx[0, iCopyIdx] == this.m_iMaxRows)
            {
                iCopyIdx++;
            }
            CExportSymbol oRespSymbol = oExportSymbolTable[0];
            // Each iteration formats the respondent value and writes it only to spread i of the
            // chosen copy.
            Parallel.For(0, this.m_iNumberOfSheets + 1, delegate (int i) {
                string strAns = "";
                // Missing data, or an export type with no case, leaves an empty string in the
                // cell.
                if (!oRespSymbol.MissingData)
                {
                    switch (oRespSymbol.ExportType)
                    {
                        case EExportType.Enum.DATE_TIME:
                            strAns = FormatXlsDateTime(oRespSymbol.Data);
                            break;

                        case EExportType.Enum.NUMERIC:
                        case EExportType.Enum.LIST_ITEM:
                            strAns = FormatXlsNumber(oRespSymbol.Data, oRespSymbol.NumDecimalPlaces);
                            break;

                        case EExportType.Enum.STRING:
                            strAns = oRespSymbol.Data;
                            break;
                    }
                }
                this.m_oFpSpreads[i, iCopyIdx].Sheets[0].Cells[this.m_rowIdx[i, iCopyIdx], 0].Value = strAns;
            });
            for (int j = 1; j < oExportSymbolTable.Count; j++)
            {
                int sheetIdx = j / this.m_iMaxColumns;
                CExportSymbol symbol = oExportSymbolTable[j];
                string strAns = "";
                if (!symbol.MissingData)
                {
                    switch (symbol.ExportType)
                    {
                        case EExportType.Enum.DATE_TIME:
                            strAns = FormatXlsDateTime(symbol.Data);
                            break;

                        case EExportType.Enum.NUMERIC:
                        case EExportType.Enum.LIST_ITEM:
                            strAns = FormatXlsNumber(symbol.Data, symbol.NumDecimalPlaces);
                            break;

                        case EExportType.Enum.STRING:
                            strAns = symbol.Data;
                            break;
                    }
                }
                // Same column mapping as the header loop in PrepForExport.
                int column = (j >= this.m_iMaxColumns) ? ((j % this.m_iMaxColumns) + 1) : (j % this.m_iMaxColumns);
                this.m_oFpSpreads[sheetIdx, iCopyIdx].Sheets[0].Cells[this.m_rowIdx[sheetIdx, iCopyIdx], column].Value = strAns;
            }
            // Runs after all cells are written, so every group used the same row for this record.
            Parallel.For(0, this.m_iNumberOfSheets + 1, i => this.m_rowIdx[i, iCopyIdx]++);
        }

        /// <summary>
        /// Fixed answers for IExportFile: no open-end truncation is reported, and value labels and
        /// widths are not used.
        /// </summary>
        public bool OpenEndsWereTruncated
        {
            get
            {
                return false;
            }
        }

        public bool UsesValueLabels
        {
            get
            {
                return false;
            }
        }

        bool IExportFile.WantsWidth
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Set only by OpenFile, with the extension forced by FileVersion; Finalize builds the
        /// part-file names from it.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Must be set before OpenFile; it selects the limits, the extension and the save flags.
        /// </summary>
        public EExcelFileVersion FileVersion { get; set; }

        /// <summary>
        /// Number of records to be written; it sets the number of row copies and each copy's row
        /// count.
        /// </summary>
        public int NumRespondents { get; set; }

        /// <summary>
        /// Header text for column 0 of every spread.
        /// </summary>
        public string RespondentNumbering { get; set; }

        public enum EExcelFileVersion
        {
            UNDEFINED,
            VERSION_2002_2003,
            VERSION_2007
        }
    }
}
