// Stands in for LumenWorks.Framework.IO.Csv.CsvReader (the LumenWorks fast CSV reader): reads
// comma-separated records from a TextReader, with fields optionally in double quotes ("" inside
// quotes is one quote; quoted fields may hold commas and line breaks). With headers, the first
// record names the fields. Enumerating gives the remaining records as string arrays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    public class CsvReader : IEnumerable<string[]>, IDisposable
    {
        private const char Delimiter = ',';
        private const char Quote = '"';

        private TextReader m_oReader;
        private readonly bool m_bHasHeaders;
        private string[] m_astrHeaders;
        private string[] m_astrFirstRecord;
        private bool m_bStarted;
        private bool m_bEnumerated;

        public CsvReader(TextReader reader, bool hasHeaders)
            : this(reader, hasHeaders, CultureInfo.CurrentCulture)
        {
        }

        /// <summary>
        /// The culture is kept for the callers' sake; fields are returned as text.
        /// </summary>
        public CsvReader(TextReader reader, bool hasHeaders, CultureInfo culture)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            m_oReader = reader;
            m_bHasHeaders = hasHeaders;
            Culture = culture;
        }

        public CultureInfo Culture { get; private set; }

        /// <summary>
        /// The number of fields: the header count, or the first record's count without headers.
        /// </summary>
        public int FieldCount
        {
            get
            {
                Start();
                return m_bHasHeaders ? m_astrHeaders.Length : (m_astrFirstRecord ?? new string[0]).Length;
            }
        }

        /// <summary>
        /// The field names from the first record; empty without headers or for an empty file.
        /// </summary>
        public string[] GetFieldHeaders()
        {
            Start();
            return (string[])m_astrHeaders.Clone();
        }

        /// <summary>
        /// The position of the named header (case-sensitive), or -1.
        /// </summary>
        public int GetFieldIndex(string header)
        {
            Start();
            return Array.IndexOf(m_astrHeaders, header);
        }

        /// <summary>
        /// Enumerates the records after the headers. The reader moves forward only, so it can be
        /// enumerated once.
        /// </summary>
        public IEnumerator<string[]> GetEnumerator()
        {
            Start();
            if (m_bEnumerated)
            {
                throw new InvalidOperationException("The CSV records have already been read.");
            }
            m_bEnumerated = true;
            return ReadRecords();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            if (m_oReader != null)
            {
                m_oReader.Dispose();
                m_oReader = null;
            }
        }

        private IEnumerator<string[]> ReadRecords()
        {
            if (m_astrFirstRecord != null)
            {
                yield return m_astrFirstRecord;
                m_astrFirstRecord = null;
            }
            string[] astrRecord;
            while ((astrRecord = ReadRecord()) != null)
            {
                yield return astrRecord;
            }
        }

        private void Start()
        {
            if (m_bStarted)
            {
                return;
            }
            m_bStarted = true;
            if (m_bHasHeaders)
            {
                m_astrHeaders = ReadRecord() ?? new string[0];
            }
            else
            {
                m_astrHeaders = new string[0];
                m_astrFirstRecord = ReadRecord();
            }
        }

        /// <summary>
        /// Reads one record; null at the end of the input. Blank lines are skipped.
        /// </summary>
        private string[] ReadRecord()
        {
            if (m_oReader == null)
            {
                throw new ObjectDisposedException("CsvReader");
            }
            var fields = new List<string>();
            var field = new StringBuilder();
            bool bInQuotes = false;
            bool bAny = false;
            int c;
            while ((c = m_oReader.Read()) != -1)
            {
                bAny = true;
                char ch = (char)c;
                if (bInQuotes)
                {
                    if (ch == Quote)
                    {
                        if (m_oReader.Peek() == Quote)
                        {
                            field.Append(Quote);
                            m_oReader.Read();
                        }
                        else
                        {
                            bInQuotes = false;
                        }
                    }
                    else
                    {
                        field.Append(ch);
                    }
                }
                else if (ch == Quote)
                {
                    bInQuotes = true;
                }
                else if (ch == Delimiter)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else if (ch == '\r' || ch == '\n')
                {
                    if (ch == '\r' && m_oReader.Peek() == '\n')
                    {
                        m_oReader.Read();
                    }
                    if (fields.Count == 0 && field.Length == 0)
                    {
                        bAny = false;
                        continue;
                    }
                    fields.Add(field.ToString());
                    return fields.ToArray();
                }
                else
                {
                    field.Append(ch);
                }
            }
            if (bInQuotes)
            {
                throw new InvalidDataException("The CSV data ends inside a quoted field.");
            }
            if (!bAny)
            {
                return null;
            }
            fields.Add(field.ToString());
            return fields.ToArray();
        }
    }
}
