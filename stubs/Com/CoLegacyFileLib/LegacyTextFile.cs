// Part of the stand-in for the legacy file COM library (CoLegacyFileLib): the text layer shared by
// its file classes. It writes lines in the encoding and line end a caller picks and reads them back
// whatever the line end, with the fields of a line separated by tabs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace CoLegacyFileLib
{
    internal sealed class LegacyTextFile
    {
        private const char FieldSeparator = '\t';

        private StreamWriter m_oWriter;
        private string[] m_astrLines;
        private int m_lNextLine;

        public bool IsWriting { get { return m_oWriter != null; } }

        /// <summary>
        /// Creates (or overwrites) the file. UTF-8 and UTF-16 files start with a byte order mark,
        /// which lets OpenRead tell them from the single-byte encodings.
        /// </summary>
        public void Create(string strFile, ENUM_LEGACY_FILE_ENCODING enumEncoding, ENUM_LEGACY_FILE_LINEFEED enumLinefeed)
        {
            Close();
            m_oWriter = new StreamWriter(strFile, false, ToEncoding(enumEncoding));
            m_oWriter.NewLine = ToNewLine(enumLinefeed);
        }

        /// <summary>
        /// Reads the whole file. A byte order mark selects UTF-8 or UTF-16; without one the file is
        /// read as Latin-1, which also covers ASCII.
        /// </summary>
        public void OpenRead(string strFile)
        {
            Close();
            string strText;
            using (var oReader = new StreamReader(strFile, Encoding.GetEncoding(28591), true))
            {
                strText = oReader.ReadToEnd();
            }
            m_astrLines = strText.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            // A final line end leaves one empty entry, which is not a line.
            if (m_astrLines.Length > 0 && m_astrLines[m_astrLines.Length - 1].Length == 0)
            {
                Array.Resize(ref m_astrLines, m_astrLines.Length - 1);
            }
            m_lNextLine = 0;
        }

        public void Close()
        {
            if (m_oWriter != null)
            {
                m_oWriter.Dispose();
                m_oWriter = null;
            }
            m_astrLines = null;
        }

        public void WriteLine(string strText)
        {
            if (m_oWriter == null)
            {
                throw new InvalidOperationException("The file is not open for writing.");
            }
            m_oWriter.WriteLine(strText);
        }

        /// <summary>
        /// Writes one line of fields. Tabs and line ends inside a field become spaces.
        /// </summary>
        public void WriteFields(IEnumerable<object> aoFields)
        {
            WriteLine(string.Join(FieldSeparator.ToString(), aoFields.Select(FormatField)));
        }

        /// <summary>
        /// Returns the next line, or null at the end of the file.
        /// </summary>
        public string ReadLine()
        {
            if (m_astrLines == null)
            {
                throw new InvalidOperationException("The file is not open for reading.");
            }
            if (m_lNextLine >= m_astrLines.Length)
            {
                return null;
            }
            return m_astrLines[m_lNextLine++];
        }

        /// <summary>
        /// Returns the fields of the next line, or null at the end of the file. An empty line has
        /// no fields.
        /// </summary>
        public string[] ReadFields()
        {
            string strLine = ReadLine();
            if (strLine == null)
            {
                return null;
            }
            return strLine.Length == 0 ? new string[0] : strLine.Split(FieldSeparator);
        }

        /// <summary>
        /// Like ReadFields, but a missing line is a format error.
        /// </summary>
        public string[] ReadRequiredFields(string strWhat)
        {
            string[] astrFields = ReadFields();
            if (astrFields == null)
            {
                throw new InvalidDataException("The file ends before the " + strWhat + ".");
            }
            return astrFields;
        }

        public static int ToInt(string strField)
        {
            return int.Parse(strField, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public static double ToDouble(string strField)
        {
            return double.Parse(strField, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static bool ToBool(string strField)
        {
            return strField != "0";
        }

        public static double[] ToDoubles(string[] astrFields)
        {
            return astrFields.Select(ToDouble).ToArray();
        }

        public static int[] ToInts(string[] astrFields)
        {
            return astrFields.Select(ToInt).ToArray();
        }

        private static string FormatField(object oField)
        {
            string strField;
            if (oField is double)
            {
                strField = ((double)oField).ToString("R", CultureInfo.InvariantCulture);
            }
            else if (oField is bool)
            {
                strField = (bool)oField ? "1" : "0";
            }
            else
            {
                strField = Convert.ToString(oField, CultureInfo.InvariantCulture) ?? "";
            }
            return strField.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ').Replace(FieldSeparator, ' ');
        }

        private static Encoding ToEncoding(ENUM_LEGACY_FILE_ENCODING enumEncoding)
        {
            switch (enumEncoding)
            {
                case ENUM_LEGACY_FILE_ENCODING.ASCII:
                    return Encoding.ASCII;
                case ENUM_LEGACY_FILE_ENCODING.ENCODING_LEGACY:
                    return Encoding.GetEncoding(28591);
                case ENUM_LEGACY_FILE_ENCODING.LFE_UTF_8:
                    return new UTF8Encoding(true);
                case ENUM_LEGACY_FILE_ENCODING.eLEGACY_FILE_ENCODING_UNICODE:
                    return new UnicodeEncoding(false, true);
                default:
                    throw new ArgumentOutOfRangeException("enumEncoding", enumEncoding, "Unknown legacy file encoding.");
            }
        }

        private static string ToNewLine(ENUM_LEGACY_FILE_LINEFEED enumLinefeed)
        {
            switch (enumLinefeed)
            {
                case ENUM_LEGACY_FILE_LINEFEED.WINDOWS:
                    return "\r\n";
                case ENUM_LEGACY_FILE_LINEFEED.CR:
                    return "\r";
                case ENUM_LEGACY_FILE_LINEFEED.LF:
                    return "\n";
                default:
                    throw new ArgumentOutOfRangeException("enumLinefeed", enumLinefeed, "Unknown legacy file line feed.");
            }
        }
    }
}
