namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Writes export data as an SPSS system file (.sav): an uncompressed little-endian file with
    /// a dictionary (one variable a symbol, with its variable label, value labels and long name)
    /// followed by one case a record. Text is UTF-8, declared in the file.
    /// </summary>
    public class CSpssExportFile : IExportFile
    {
        // The widest string an SPSS short-string variable holds; longer answers are cut.
        private const int MaxStringWidth = 255;
        private const int MaxNumericWidth = 40;
        private const int MaxDecimals = 16;
        private const int MaxVariableLabelBytes = 255;
        private const int MaxValueLabelBytes = 120;
        private const int MaxLongNameBytes = 64;
        // Byte offset of the case count in the file header, written once all cases are known.
        private const int CaseCountOffset = 80;
        // Format type codes: A (string), F (number), DATETIME.
        private const int FormatString = 1;
        private const int FormatNumber = 5;
        private const int FormatDateTime = 22;

        // The system-missing value of a number: the lowest double.
        private static readonly double SysMis = -double.MaxValue;
        // Date/time values count seconds from the start of the Gregorian calendar.
        private static readonly DateTime SpssEpoch = new DateTime(1582, 10, 14);

        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        private BinaryWriter m_oWriter;
        private int m_iCases;
        private List<int> m_aiStringWidths;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CSpssExportFile()
        {
            OpenEndsWereTruncated = false;
            Name = "";
        }

        /// <summary>
        /// Set when an answer was longer than its string variable and was cut to fit.
        /// </summary>
        public bool OpenEndsWereTruncated { get; private set; }

        /// <summary>
        /// SPSS keeps each numeric variable's value labels in the dictionary.
        /// </summary>
        public bool UsesValueLabels
        {
            get { return true; }
        }

        /// <summary>
        /// String variables are declared with their width, and numbers are shown with it.
        /// </summary>
        bool IExportFile.WantsWidth
        {
            get { return true; }
        }

        public string FileName
        {
            get { return Name; }
        }

        /// <summary>
        /// The path of the .sav file, set by OpenFile.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Closes the file; safe to call more than once.
        /// </summary>
        public void CloseFile()
        {
            if (m_oWriter != null)
            {
                m_oWriter.Close();
                m_oWriter = null;
            }
        }

        /// <summary>
        /// Creates the .sav file beside strFilename (its extension is replaced), after the export
        /// manager has agreed to overwrite an existing one.
        /// </summary>
        public void OpenFile(string strFilename)
        {
            string strMsg;
            Name = Path.ChangeExtension(strFilename, ".sav");

            if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(this.Name, out strMsg))
            {
                throw new Exception(strMsg);
            }

            try
            {
                m_oWriter = new BinaryWriter(new FileStream(this.Name, FileMode.Create, FileAccess.Write, FileShare.Read), Utf8);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new UnauthorizedAccessException(ex.Message + "\n\nCan't write to the file:\n\n" + this.Name +
                                                      "\n\nMake sure that no other programs have this file open and that the file is not read-only.");
            }
            m_iCases = 0;
        }

        /// <summary>
        /// Writes the file header and the dictionary of the symbols.
        /// </summary>
        public void PrepForExport(IList<CExportSymbol> oExportSymbolTable, IReportProgress oCallback)
        {
            oCallback.SendMessage("Writing SPSS Header");

            m_aiStringWidths = oExportSymbolTable.Select(s => IsString(s) ? StringWidth(s) : 0).ToList();
            int iCaseSegments = m_aiStringWidths.Sum(w => Segments(w));

            WriteFileHeader(iCaseSegments);

            List<string> astrShortNames = MakeShortNames(oExportSymbolTable.Select(s => s.Name).ToList());
            var aiDictionaryIndex = new List<int>();
            int iIndex = 1;
            for (int i = 0; i < oExportSymbolTable.Count; i++)
            {
                oCallback.SendMessage("Writing export symbol to SPSS header: " + oExportSymbolTable[i].Name);
                aiDictionaryIndex.Add(iIndex);
                WriteVariable(oExportSymbolTable[i], m_aiStringWidths[i], astrShortNames[i]);
                iIndex += Segments(m_aiStringWidths[i]);
            }

            for (int i = 0; i < oExportSymbolTable.Count; i++)
            {
                CExportSymbol oSymbol = oExportSymbolTable[i];
                if (m_aiStringWidths[i] == 0 && oSymbol.ValueLabels != null && oSymbol.ValueLabels.Count > 0)
                {
                    WriteValueLabels(oSymbol.ValueLabels, aiDictionaryIndex[i]);
                }
            }

            WriteMachineInfo();
            WriteLongNames(astrShortNames, oExportSymbolTable.Select(s => s.Name).ToList());

            // Dictionary termination
            m_oWriter.Write(999);
            m_oWriter.Write(0);
        }

        /// <summary>
        /// Writes one case: numbers as doubles (missing or blank as system-missing), text padded
        /// with blanks to its variable's width.
        /// </summary>
        public void WriteRecord(IList<CExportSymbol> oExportSymbolTable)
        {
            for (int i = 0; i < oExportSymbolTable.Count; i++)
            {
                CExportSymbol oSymbol = oExportSymbolTable[i];
                string strAns = oSymbol.MissingData || oSymbol.Data == null ? "" : oSymbol.Data;
                if (m_aiStringWidths[i] > 0)
                {
                    WriteString(strAns, m_aiStringWidths[i]);
                }
                else if (oSymbol.ExportType == EExportType.Enum.DATE_TIME)
                {
                    m_oWriter.Write(strAns == "" ? SysMis : (CGlobalVariables.Singleton.Epoch.AddSeconds(Convert.ToInt64(strAns)) - SpssEpoch).TotalSeconds);
                }
                else
                {
                    m_oWriter.Write(ToNumber(strAns, oSymbol.NumDecimalPlaces));
                }
            }
            m_iCases++;
        }

        /// <summary>
        /// Writes the number of cases into the header now that all are written.
        /// </summary>
        public void Finalize(IReportProgress callback)
        {
            m_oWriter.Flush();
            long lEnd = m_oWriter.BaseStream.Position;
            m_oWriter.BaseStream.Seek(CaseCountOffset, SeekOrigin.Begin);
            m_oWriter.Write(m_iCases);
            m_oWriter.BaseStream.Seek(lEnd, SeekOrigin.Begin);
        }

        #region Dictionary

        private void WriteFileHeader(int iCaseSegments)
        {
            DateTime dteNow = DateTime.Now;
            WriteFixed("$FL2", 4);
            WriteFixed("@(#) SPSS DATA FILE BRASATEC ZaldeVia", 60);
            m_oWriter.Write(2);                 // layout code
            m_oWriter.Write(iCaseSegments);     // 8-byte segments a case
            m_oWriter.Write(0);                 // not compressed
            m_oWriter.Write(0);                 // no weight variable
            m_oWriter.Write(-1);                // case count, written by Finalize
            m_oWriter.Write(100.0);             // compression bias
            WriteFixed(dteNow.ToString("dd MMM yy", CultureInfo.InvariantCulture), 9);
            WriteFixed(dteNow.ToString("HH:mm:ss", CultureInfo.InvariantCulture), 8);
            WriteFixed(Path.GetFileNameWithoutExtension(Name), 64);
            WriteFixed("", 3);
        }

        private void WriteVariable(CExportSymbol oSymbol, int iStringWidth, string strShortName)
        {
            int iFormat;
            if (iStringWidth > 0)
            {
                iFormat = Format(FormatString, iStringWidth, 0);
            }
            else if (oSymbol.ExportType == EExportType.Enum.DATE_TIME)
            {
                iFormat = Format(FormatDateTime, 20, 0);
            }
            else
            {
                int iDecimals = Math.Max(0, Math.Min(MaxDecimals, oSymbol.NumDecimalPlaces));
                int iWidth = Math.Min(MaxNumericWidth, Math.Max(Math.Max(oSymbol.Width, 8), iDecimals == 0 ? 1 : iDecimals + 2));
                iFormat = Format(FormatNumber, iWidth, iDecimals);
            }

            byte[] abLabel = Truncate(oSymbol.VariableLabel ?? "", MaxVariableLabelBytes);

            m_oWriter.Write(2);
            m_oWriter.Write(iStringWidth);
            m_oWriter.Write(abLabel.Length > 0 ? 1 : 0);
            m_oWriter.Write(0);                 // no missing values
            m_oWriter.Write(iFormat);           // print format
            m_oWriter.Write(iFormat);           // write format
            WriteFixed(strShortName, 8);
            if (abLabel.Length > 0)
            {
                m_oWriter.Write(abLabel.Length);
                m_oWriter.Write(abLabel);
                WritePadding(abLabel.Length, 4);
            }

            // A string wider than 8 bytes takes one continuation record for each further 8 bytes.
            for (int i = 1; i < Segments(iStringWidth); i++)
            {
                m_oWriter.Write(2);
                m_oWriter.Write(-1);
                m_oWriter.Write(0);
                m_oWriter.Write(0);
                m_oWriter.Write(0);
                m_oWriter.Write(0);
                WriteFixed("", 8);
            }
        }

        private void WriteValueLabels(List<CExportSymbol.SValueLabel> aoLabels, int iDictionaryIndex)
        {
            m_oWriter.Write(3);
            m_oWriter.Write(aoLabels.Count);
            foreach (CExportSymbol.SValueLabel oLabel in aoLabels)
            {
                m_oWriter.Write(Convert.ToDouble(oLabel.Value, CultureInfo.InvariantCulture));
                byte[] abLabel = Truncate(oLabel.Label ?? "", MaxValueLabelBytes);
                m_oWriter.Write((byte)abLabel.Length);
                m_oWriter.Write(abLabel);
                WritePadding(abLabel.Length + 1, 8);
            }

            m_oWriter.Write(4);
            m_oWriter.Write(1);
            m_oWriter.Write(iDictionaryIndex);
        }

        /// <summary>
        /// Machine integer and floating point information: IEEE doubles, little-endian, UTF-8 text.
        /// </summary>
        private void WriteMachineInfo()
        {
            m_oWriter.Write(7);
            m_oWriter.Write(3);
            m_oWriter.Write(4);
            m_oWriter.Write(8);
            m_oWriter.Write(1);                 // version major
            m_oWriter.Write(0);                 // version minor
            m_oWriter.Write(0);                 // version revision
            m_oWriter.Write(-1);                // machine code
            m_oWriter.Write(1);                 // IEEE 754
            m_oWriter.Write(1);                 // compression code
            m_oWriter.Write(2);                 // little-endian
            m_oWriter.Write(65001);             // UTF-8

            m_oWriter.Write(7);
            m_oWriter.Write(4);
            m_oWriter.Write(8);
            m_oWriter.Write(3);
            m_oWriter.Write(SysMis);
            m_oWriter.Write(double.MaxValue);   // highest
            m_oWriter.Write(BitConverter.Int64BitsToDouble(unchecked((long)0xffeffffffffffffeUL))); // lowest
        }

        /// <summary>
        /// The export names themselves, each mapped from its 8-byte short name.
        /// </summary>
        private void WriteLongNames(List<string> astrShortNames, List<string> astrNames)
        {
            string strMap = string.Join("\t", astrShortNames.Select((s, i) => s + "=" + Utf8.GetString(Truncate(astrNames[i], MaxLongNameBytes))));
            byte[] abMap = Utf8.GetBytes(strMap);
            m_oWriter.Write(7);
            m_oWriter.Write(13);
            m_oWriter.Write(1);
            m_oWriter.Write(abMap.Length);
            m_oWriter.Write(abMap);
        }

        /// <summary>
        /// Unique upper-case names of at most 8 letters, digits and _ starting with a letter, made
        /// from the export names: "Q1_r10_c2" becomes "Q1_R10_C", a second one "Q1_R10_1".
        /// </summary>
        private static List<string> MakeShortNames(List<string> astrNames)
        {
            var oUsed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var astrShort = new List<string>();
            foreach (string strName in astrNames)
            {
                string strBase = new string((strName ?? "").ToUpperInvariant().Where(c => (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_').ToArray());
                if (strBase.Length == 0 || !(strBase[0] >= 'A' && strBase[0] <= 'Z'))
                {
                    strBase = "V" + strBase;
                }
                string strShort = strBase.Length > 8 ? strBase.Substring(0, 8) : strBase;
                for (int iSuffix = 1; oUsed.Contains(strShort); iSuffix++)
                {
                    string strSuffix = "_" + iSuffix;
                    strShort = strBase.Substring(0, Math.Min(strBase.Length, 8 - strSuffix.Length)) + strSuffix;
                }
                oUsed.Add(strShort);
                astrShort.Add(strShort);
            }
            return astrShort;
        }

        #endregion

        #region Values

        private static bool IsString(CExportSymbol oSymbol)
        {
            return oSymbol.ExportType == EExportType.Enum.STRING || oSymbol.ExportType == EExportType.Enum.UNDEFINED;
        }

        private static int StringWidth(CExportSymbol oSymbol)
        {
            return Math.Max(1, Math.Min(MaxStringWidth, oSymbol.Width));
        }

        /// <summary>
        /// The number of 8-byte case segments a variable takes (a number takes one).
        /// </summary>
        private static int Segments(int iStringWidth)
        {
            return iStringWidth == 0 ? 1 : (iStringWidth + 7) / 8;
        }

        private static int Format(int iType, int iWidth, int iDecimals)
        {
            return (iType << 16) | (iWidth << 8) | iDecimals;
        }

        /// <summary>
        /// Reads an answer as a number, with a comma as the decimal point where the study allows
        /// it; blank is system-missing. Text that is not a number stops the export.
        /// </summary>
        private static double ToNumber(string strAns, int iMaxDecimals)
        {
            if (strAns.Trim() == "")
            {
                return SysMis;
            }
            string strData = strAns;
            if (CGlobalVariables.Singleton.Study.FormatSettings.AllowCommaAsDecimal && strData.IndexOf(',') >= 0)
            {
                strData = strData.Replace(",", ".");
            }
            GlobalMethods.TruncateExtraDecimalPlaces(ref strData, iMaxDecimals);
            double dValue;
            if (!GlobalMethods.IsDouble(strData, out dValue, false))
            {
                throw new Exception("The following value is not a number and can't be written to a numeric SPSS variable:\n\n" + strAns);
            }
            return dValue;
        }

        private void WriteString(string strAns, int iWidth)
        {
            byte[] abValue = Utf8.GetBytes(strAns);
            if (abValue.Length > iWidth)
            {
                abValue = Truncate(strAns, iWidth);
                OpenEndsWereTruncated = true;
            }
            m_oWriter.Write(abValue);
            WriteBlanks(Segments(iWidth) * 8 - abValue.Length);
        }

        /// <summary>
        /// The UTF-8 bytes of strText, cut to at most iMaxBytes without splitting a character.
        /// </summary>
        private static byte[] Truncate(string strText, int iMaxBytes)
        {
            byte[] abText = Utf8.GetBytes(strText);
            if (abText.Length <= iMaxBytes)
            {
                return abText;
            }
            int iLength = iMaxBytes;
            // Step back over continuation bytes (10xxxxxx) to the start of the cut character.
            while (iLength > 0 && (abText[iLength] & 0xC0) == 0x80)
            {
                iLength--;
            }
            return abText.Take(iLength).ToArray();
        }

        private void WriteFixed(string strText, int iLength)
        {
            byte[] abText = Truncate(strText, iLength);
            m_oWriter.Write(abText);
            WriteBlanks(iLength - abText.Length);
        }

        private void WritePadding(int iLength, int iMultiple)
        {
            WriteBlanks((iMultiple - iLength % iMultiple) % iMultiple);
        }

        private void WriteBlanks(int iCount)
        {
            for (int i = 0; i < iCount; i++)
            {
                m_oWriter.Write((byte)' ');
            }
        }

        #endregion
    }
}
