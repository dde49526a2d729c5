/*
 * Reads and writes text files, counting lines as they are read and using a selectable line ending
 * when writing. An instance holds up to one reader and one writer. Create or OpenForAppend sets up
 * the writer, OpenForRead sets up the reader, and the read and write methods each use whichever
 * stream belongs to them. LinefeedFormat is copied into the writer's NewLine when the writer is
 * opened, so it has to be set before that call. Close, which Dispose also calls, releases both
 * streams.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;

namespace BRASATEC.ZaldeVia
{
    public class CoUtf8File : IDisposable
    {
        public CoUtf8File()
        {
            LinefeedFormat = ELineFeedFormat.Enum.PC;
        }

        //..........................................................................
        public ELineFeedFormat.Enum LinefeedFormat
        {
            set;
            get;
        }

        //..........................................................................
        public int LineNum
        {
            private set;
            get;
        }

        //..........................................................................
        public void Create(string strFile, bool bUsePreamble)
        {
            // The flag passed to UTF8Encoding decides whether a byte order mark is written at the
            // start of the new file.
            m_oWriter = new StreamWriter(strFile, false, new UTF8Encoding(bUsePreamble))
            {
                NewLine = LinefeedToString(LinefeedFormat)
            };
        }

        //..........................................................................
        public void OpenForAppend(string strFile)
        {
            // No encoding is passed here, unlike in Create, so the writer uses StreamWriter's
            // default.
            m_oWriter = new StreamWriter(strFile, true)
            {
                NewLine = LinefeedToString(LinefeedFormat)
            };
        }

        //..........................................................................
        public void OpenForRead(string strFile)
        {
            LineNum = 0;
            // FileShare.ReadWrite lets other handles keep the file open for writing while it is
            // read. The true argument lets the reader detect the encoding from a byte order mark.
            m_oReader = new StreamReader(File.Open(strFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), true);
        }

        //..........................................................................
        public string Read(int iNumCharacters)
        {
            // The buffer is iNumCharacters long, but only the characters actually read are
            // returned.
            var achBuffer = new char[iNumCharacters];
            var iNumRead = m_oReader.Read(achBuffer, 0, iNumCharacters);
            var strText = new string(achBuffer, 0, iNumRead);

            // "\r\n" comes first in the pattern, so a PC line ending counts as one match, not two.
            // For example, "a\r\nb\n" adds 2 to LineNum.
            var mcMatches = m_rNewline.Matches(strText);

            LineNum += mcMatches.Count;

            return strText;
        }

        //..........................................................................
        public string ReadLine()
        {
            // The count goes up before the read, so LineNum is the number of the line being
            // returned.
            LineNum++;
            return m_oReader.ReadLine();
        }

        //..........................................................................
        public void WriteBlankLines(int iNumBlankLines)
        {
            for (var i = 0; i < iNumBlankLines; i++)
            {
                m_oWriter.WriteLine();
            }
        }

        //..........................................................................
        public void WriteCharAsByte(byte bytChar)
        {
            // The byte becomes a character from 0 to 255, which the writer then encodes. Under
            // UTF-8, values of 128 and above take two bytes.
            var chChar = (char)bytChar;
            m_oWriter.Write(chChar);
        }

        //..........................................................................
        public void WriteLine(string strText)
        {
            m_oWriter.WriteLine(strText);
        }

        //..........................................................................
        public void Write(string strText)
        {
            m_oWriter.Write(strText);
        }

        //..........................................................................
        public int ByteOffset()
        {
            // Flushing first makes the position include any text still held in the writer's
            // buffer.
            m_oWriter.Flush();
            return (int)m_oWriter.BaseStream.Position;
        }

        //..........................................................................
        public bool AtEndOfLine()
        {
            string strLinefeed = LinefeedToString(LinefeedFormat);
            // Only the first character of the line ending is compared. For PC that is '\r', so a
            // bare "\n" in the file is not detected.
            return (m_oReader.Peek() == strLinefeed[0]);
        }

        public bool AtEndOfFile()
        {
            return m_oReader.EndOfStream;
        }

        //..........................................................................
        public void Close()
        {
            // Each field is set to null after closing, so calling Close or Dispose again does
            // nothing.
            if (m_oWriter != null)
            {
                m_oWriter.Close();
                m_oWriter = null;
            }

            if (m_oReader != null)
            {
                m_oReader.Close();
                m_oReader = null;
            }
        }

        //..........................................................................
        static private string LinefeedToString(ELineFeedFormat.Enum enumLinefeed)
        {
            switch (enumLinefeed)
            {
                case ELineFeedFormat.Enum.PC:
                    return "\r\n";

                case ELineFeedFormat.Enum.UNIX:
                    return "\n";

                case ELineFeedFormat.Enum.MAC:
                    return "\r";

                default:
                    // This is reached for any enum value other than the three handled above.
                    throw new ArgumentException("The linefeed type is invalid.");
            }
        }

        //..........................................................................
        public void Dispose()
        {
            Close();
        }

        //..........................................................................
        private readonly Regex m_rNewline = new Regex("\r\n|\n|\r", RegexOptions.Multiline | RegexOptions.Compiled);
        private StreamReader m_oReader;
        private StreamWriter m_oWriter;
    }
}
