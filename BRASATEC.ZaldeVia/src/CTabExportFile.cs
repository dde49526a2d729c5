/*
 * Exports survey records as a fixed-width text file with a .tab extension, plus a companion .lay
 * file that lists each column's start position and width. OpenFile derives both paths from one
 * filename, asks the study's export manager whether each may be overwritten, and creates both
 * files. PrepForExport then writes the layout, WriteRecord writes one line per record, and
 * CloseFile releases both writers. Each symbol's Width sets the column positions in the layout and
 * the padding applied by the per-type formatters. The layout assumes each field takes exactly its
 * width plus one separator space.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using BRASATEC.Data.CBC;

    /// <summary>
    /// Writes fixed-width TAB export data together with a layout file.
    /// </summary>
    public class CTabExportFile : IExportFile
    {
        /// <summary>
        /// Path of the .lay file, derived in OpenFile from the same base name as Name.
        /// </summary>
        private string m_strLayFileName = "";
        /// <summary>
        /// Layout writer, created in OpenFile and written only by WriteHeader; it is null before
        /// OpenFile and after CloseFile.
        /// </summary>
        private CoUtf8File m_oLayFile;
        /// <summary>
        /// Data writer that receives one line per WriteRecord call; it is null before OpenFile and
        /// after CloseFile.
        /// </summary>
        private CoUtf8File m_oTabFile;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CTabExportFile()
        {
            // Stays false until FormatTabString cuts an over-long string, and then stays true for
            // the rest of this instance's life.
            OpenEndsWereTruncated = false;
            m_oLayFile = null;
            m_oTabFile = null;
            Name = "";
            m_strLayFileName = "";
        }

        /// <summary>
        /// A property, indicating whether or not open-ended items in this export format 
        /// may be truncated if they exceed the allotted space.
        /// </summary>
        public bool OpenEndsWereTruncated { get; private set; }

        /// <summary>
        /// A property, indicating whether this export format uses the value labels feature.
        /// </summary>
        public bool UsesValueLabels
        {
            get { return false; }
        }

        /// <summary>
        /// A property, indicating that this export format needs the export symbols to include a width.
        /// </summary>
        bool IExportFile.WantsWidth
        {
            // True because every field is padded to CExportSymbol.Width, and the layout file
            // reports that same width.
            get { return true; }
        }

        /// <summary>
        /// A property, indicating the filename.
        /// </summary>
        public string FileName
        {
            // Mirrors Name, which OpenFile sets to the .tab path.
            get { return Name; }
        }

        /// <summary>
        /// A property, indicating the name of the file.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Closes the export file object.
        /// </summary>
        public void CloseFile()
        {
            // Each writer is closed and nulled on its own, so CloseFile can follow a partly
            // completed OpenFile, and a second call does nothing.
            if (m_oTabFile != null)
            {
                m_oTabFile.Close();
                m_oTabFile = null;
            }

            if (m_oLayFile != null)
            {
                m_oLayFile.Close();
                m_oLayFile = null;
            }
        }

        /// <summary>
        /// Opens a TAB file for export.
        /// </summary>
        /// <param name="strFilename">The filename for the TAB file.</param>
        public void OpenFile(string strFilename)
        {
            string strMsg;
            var bTabSucceeded = false;
            var bLayError = false;

            // Both paths share the caller's base name; for example, results.csv gives results.tab
            // and results.lay.
            Name = Path.ChangeExtension(strFilename, ".tab");
            m_strLayFileName = Path.ChangeExtension(strFilename, ".lay");

            // Both overwrite checks run before either file is created, so refusing the layout file
            // leaves nothing created. The export manager's message becomes the exception text.
            if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(this.Name, out strMsg))
            {
                throw new Exception(strMsg);
            }

            if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(m_strLayFileName, out strMsg))
            {
                throw new Exception(strMsg);
            }

            try
            {
                // The two flags record which Create call is running: bLayError is true during the
                // TAB step and bTabSucceeded is true during the layout step. This lets the catch
                // block know that a file may already be open.
                bLayError = true;

                bTabSucceeded = false;
                m_oTabFile = new CoUtf8File();
                m_oTabFile.Create(this.Name, true);
                bTabSucceeded = true;

                bLayError = false;
                m_oLayFile = new CoUtf8File();
                m_oLayFile.Create(this.m_strLayFileName, true);

                // Both flags are cleared once both files exist.
                bTabSucceeded = false;
                bLayError = false;
            }
            catch (AccessViolationException ex)
            {
                // An access violation is rethrown with the TAB path and advice appended; this path
                // does not call CloseFile.
                throw new AccessViolationException(ex.Message + "\n\nCan't write to the file:\n\n" + this.Name +
                                                   "\n\nMake sure that no other programs have this file open and that the file is not read-only.");
            }
            catch (Exception)
            {
                // Any other failure during either Create call has one of the flags set, so any
                // file already opened is closed before the original exception is rethrown.
                if (bTabSucceeded || bLayError)
                {
                    if (bLayError)
                    {
                        CloseFile();

                        throw;
                    }

                    if (bTabSucceeded | bLayError)
                    {
                        CloseFile();

                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes the header for this export file format and positions the stream
        /// for export.
        /// </summary>
        /// <param name="oExportSymbolTable">The export symbol table containing search drivers.</param>
        /// <param name="oCallback">A callback for progress reporting.</param>
        public void PrepForExport(IList<CExportSymbol> oExportSymbolTable, IReportProgress oCallback)
        {
            // Must be called after OpenFile, because WriteHeader writes through the layout writer.
            oCallback.SendMessage("Writing Tab Header");
            WriteHeader(oExportSymbolTable, oCallback);
        }

        /// <summary>
        /// Writes a single record to the current export file.
        /// </summary>
        public void WriteRecord(IList<CExportSymbol> oExportSymbolTable)
        {
            // Fields are separated by a single space, which matches the +1 that WriteHeader adds
            // to each column start.
            for (var i = 0; i < oExportSymbolTable.Count; i++)
            {
                if (i > 0)
                {
                    m_oTabFile.Write(" ");
                }

                CExportSymbol oSymbol = oExportSymbolTable[i];
                // Missing data becomes an empty string, and each formatter turns that into a blank
                // field of the full width.
                var strAns = oSymbol.MissingData ? "" : oSymbol.Data;

                strAns = FormatAns(strAns, oSymbol.ExportType, oSymbol.Width, oSymbol.NumDecimalPlaces);
                m_oTabFile.Write(strAns);
            }

            m_oTabFile.WriteBlankLines(1);
        }

        /// <summary>
        /// Performs any processes that are required to finish exporting that must
        /// be performed after all records have been written to the file.
        /// </summary>
        public void Finalize(IReportProgress callback)
        {
        }

        private string FormatAns(string strAns, EExportType.Enum enumExportType, int lWidth, int lMaxDecimals)
        {
            var strExport = "";

            // Numeric and list-item answers share the right-justified number formatter. A type not
            // listed here yields an empty string, which adds no characters for that field.
            switch (enumExportType)
            {
                case EExportType.Enum.STRING:
                    strExport = FormatTabString(strAns, lWidth);
                    break;
                case EExportType.Enum.NUMERIC:
                    strExport = FormatTabNumber(strAns, lWidth, lMaxDecimals);
                    break;
                case EExportType.Enum.DATE_TIME:
                    strExport = FormatTabDateTime(strAns, lWidth);
                    break;
                case EExportType.Enum.LIST_ITEM:
                    strExport = FormatTabNumber(strAns, lWidth, lMaxDecimals);
                    break;
            }

            return strExport;
        }

        private static string FormatTabDateTime(string strAns, int lWidth)
        {
            // An empty answer gives an all-space field of the requested width.
            if (strAns == "")
            {
                return new string(' ', lWidth);
            }

            // The answer is read as a whole number of seconds after the global epoch;
            // Convert.ToInt32 throws on text that is not an integer.
            DateTime dteAns = CGlobalVariables.Singleton.Epoch.AddSeconds(Convert.ToInt32(strAns));

            // Output is the two-digit day of month, a space, and the time in the invariant short
            // time pattern of a new DateTimeFormatInfo. An offset landing on the 5th at 14:30
            // gives "05 14:30".
            var strDate = dteAns.ToString("dd");
            var strTime = dteAns.ToString(new DateTimeFormatInfo().ShortTimePattern);

            var strRet = strDate + " " + strTime;

            // A result that is too wide throws. Otherwise it is left-justified and padded, so "05
            // 14:30" in width 10 gets two trailing spaces.
            if (strRet.Length > lWidth)
            {
                throw new Exception("A date/time conversion exceeded the width of the date/time data field.");
            }

            strRet = strRet.Trim();
            strRet += new string(' ', lWidth - strRet.Length);

            return strRet;
        }

        private static string FormatTabNumber(string strAns, int lWidth, int lMaxDecimals)
        {
            if (strAns == "")
            {
                return new string(' ', lWidth);
            }

            var strData = strAns;

            // When the study allows a comma as decimal separator, "3,5" becomes "3.5" before the
            // decimal and width checks.
            if (CGlobalVariables.Singleton.Study.FormatSettings.AllowCommaAsDecimal && strData.IndexOf(',') >= 0)
            {
                strData = strData.Replace(",", ".");
            }

            // Decimal places beyond lMaxDecimals are cut by the shared helper before the width is
            // measured.
            GlobalMethods.TruncateExtraDecimalPlaces(ref strData, lMaxDecimals);

            // Numbers are never shortened to fit; a value wider than the field throws with the
            // value and the limit.
            if (strData.Length > lWidth)
            {
                throw new Exception(
                    "The following numeric value is too wide:\n\n" + strData + "\n\n(The maximum width expected is " +
                    lWidth + " character(s).)");
            }

            // The value is right-justified, so "42" in width 5 becomes three spaces followed by
            // 42.
            strData = new string(' ', lWidth - strData.Length) + strData;

            return strData;
        }

        private string FormatTabString(string strAns, int lWidth)
        {
            string strRet;

            var strData = strAns;

            // A long string is cut to the width and raises the truncation flag: "abcdef" in width
            // 4 gives "abcd". A shorter string is left-justified with trailing spaces, so "ab" in
            // width 4 gives "ab" plus two spaces.
            if (strData.Length > lWidth)
            {
                strRet = strData.Substring(0, lWidth);
                OpenEndsWereTruncated = true;
            }
            else
            {
                strRet = strData;
            }

            strRet += new string(' ', lWidth - strRet.Length);

            return strRet;
        }

        private void WriteHeader(IEnumerable<CExportSymbol> oExportSymbolTable, IReportProgress oCallback)
        {
            // Column positions are one-based. A first field of width 3 starts at column 1 and the
            // next at column 5; the extra one counts the separator space.
            var lCol = 1;

            m_oLayFile.WriteLine("Data file layout for " + this.Name);
            m_oLayFile.WriteBlankLines(2);
            m_oLayFile.WriteLine("    QUESTION                                             BEGIN COL      FIELD LENGTH");
            m_oLayFile.WriteBlankLines(1);

            foreach (CExportSymbol oSymbol in oExportSymbolTable)
            {
                oCallback.SendMessage("Writing export symbol to TAB header: " + oSymbol.Name);

                // Each row has four spaces, the name padded to 52 characters, the start column
                // right-aligned in six, ten spaces, and the width right-aligned in six. A name of
                // 52 or more characters gets no padding and pushes the later columns right.
                m_oLayFile.Write(new string(' ', 4));
                m_oLayFile.Write(oSymbol.Name + new string(' ', Math.Max(0, 52 - oSymbol.Name.Length)));
                m_oLayFile.Write(new string(' ', 6 - lCol.ToString().Length) + lCol);
                m_oLayFile.Write(new string(' ', 10));
                m_oLayFile.WriteLine(new string(' ', 6 - oSymbol.Width.ToString().Length) + oSymbol.Width);

                lCol = lCol + oSymbol.Width + 1;
            }
        }
    }
}
