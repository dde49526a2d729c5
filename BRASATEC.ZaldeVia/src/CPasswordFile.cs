/*
 * Keeps a table of passwords in a CSV file and edits it in memory as a DataTable. OpenFile loads
 * the CSV and appends a "Max Respondents" column, which AddColumn keeps as the last column. Column
 * and record edits set a changed flag, and Update (called by EndWrite and CloseFile) rewrites the
 * CSV only while that flag is set. Records are read with a cursor (BeginRead, then GetNextRecord
 * until it returns false) or by enumerating the rows. CreateServerDatabase writes a second copy
 * for the server, with a hash on its first line and the last header renamed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using LumenWorks.Framework.IO.Csv;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    internal class CPasswordFile : IEnumerable<System.Data.DataRow>
    {
        /// <summary>
        /// Name of the per-password respondent count column; WriteHeader relies on it being last,
        /// and GetColumnNames leaves it out.
        /// </summary>
        public string MaxRespsName { get { return "Max Respondents"; } }

        public void AddColumn(string strName)
        {
            // Adding a name that already exists does nothing and leaves the changed flag as it
            // was.
            if (m_oPasswords.Columns.IndexOf(strName) != -1) return;
            m_bHasChanged = true;
            m_oPasswords.Columns.Add(strName);
            // Moves the count column back to the end after each addition, e.g. Name, Max
            // Respondents plus "Pwd" become Name, Pwd, Max Respondents, so the last slot in
            // WriteHeader still holds the count.
            if (m_oPasswords.Columns.IndexOf(MaxRespsName) != -1) m_oPasswords.Columns[MaxRespsName].SetOrdinal(m_oPasswords.Columns.Count - 1);
        }

        public void BeginRead()
        {
            // Puts the cursor before the first row, so the first GetNextRecord increments it to
            // row 0.
            m_iIterator = -1;
        }

        public void BeginWrite()
        {
            // Starts a full rewrite: deletes the file on disk (throwing if it is read-only) and
            // empties the rows but keeps the columns; the flag makes EndWrite write the file even
            // if no record is added.
            PrepareForWrite();
            m_oPasswords.Clear();
            m_bHasChanged = true;
        }

        public void CloseFile()
        {
            Update();
        }

        public bool ColumnHasData(string strColumnName)
        {
            // A DBNull cell converts to an empty string, so unset cells count as having no data; a
            // column name that does not exist throws.
            return m_oPasswords.AsEnumerable().Where(row => !string.IsNullOrEmpty(row[strColumnName].ToString())).Count() > 0;
        }

        public string CreateServerDatabase(string strFolder, List<string> oPwdNames, List<string> oMergedFieldNames)
        {
            // Stays "0" and nothing is written when the table has no rows; otherwise the hash
            // becomes both the first line of the server file and the return value.
            string sHashV1 = "0";
            if (m_oPasswords.Rows.Count > 0)
            {
                // The server file is named after the current study and goes into strFolder,
                // replacing any writable file of that name.
                string pathName = Path.Combine(strFolder, CGlobalVariables.Singleton.Study.Name + "_pwds.cgi");
                sHashV1 = GlobalMethods.SHA256Hash(m_strFilename);
                FileInfo pwdInfo = new FileInfo(pathName);
                if (pwdInfo.Exists)
                {
                    if (pwdInfo.IsReadOnly)
                        throw new Exception(pathName + " is read-only. Unable to create server passwords file.");
                    pwdInfo.Delete();
                }
                using (var file = new StreamWriter(pathName))
                {
                    file.WriteLine(sHashV1);
                    if (m_oPasswords.Columns.Count > 0)
                    {
                        // Passing true writes the last column, the respondent count, under the
                        // server's name for it.
                        WriteHeader(file, true);
                        if (m_oPasswords.Rows.Count > 0)
                        {
                            WriteData(file);
                        }
                    }
                }
            }
            return sHashV1;
        }

        public bool DuplicatesExist(List<string> oFieldNames)
        {
            if (oFieldNames.Count == 0)
                return false; // If checking for duplicate respondents we should always have at least one merged field. Otherwise there are no fields to check for duplicates.
            // Builds one lower-cased key per row by appending a space and each field's value, e.g.
            // fields First, Last with "Ann", "Lee" give " ann lee", so rows that differ only in
            // case match; fewer distinct keys than rows means a duplicate.
            return m_oPasswords.AsEnumerable().Select(row => oFieldNames.Aggregate("", (currentRowString, fieldName) => currentRowString + " " + row[fieldName].ToString().ToLowerInvariant())).Distinct().Count() != m_oPasswords.Rows.Count;
        }

        public void EndRead()
        {
        }

        public void EndWrite()
        {
            Update();
        }

        public List<string> GetColumnNames()
        {
            return m_oPasswords.Columns.Cast<DataColumn>().Where(column => !column.ColumnName.Equals(MaxRespsName)).Select(column => column.ColumnName).ToList();
        }

        public bool GetNextRecord(Dictionary<string, string> dictRecord)
        {
            m_iIterator++;
            // Returns false once the cursor passes the last row or the table is empty; BeginRead
            // must run before the first call.
            if (m_iIterator == m_oPasswords.Rows.Count || m_oPasswords.Rows.Count == 0) return false;
            else
            {
                DataRow row = m_oPasswords.Rows[m_iIterator];
                foreach (DataColumn column in m_oPasswords.Columns)
                    dictRecord[column.ColumnName] = row[column] as string;
                return true;
            }
        }

        public int GetNumRecords()
        {
            return m_oPasswords.Rows.Count;
        }

        public int GetTotalMaxResps()
        {
            // Every row's count cell must hold an integer string, or the cast or int.Parse throws;
            // e.g. rows with "5" and "10" give 15.
            return m_oPasswords.AsEnumerable().Select(row => int.Parse((string)row[MaxRespsName])).Sum();
        }

        public void AddRecord(Dictionary<string, string> dictRecord)
        {
            DataRow newRecord = m_oPasswords.NewRow();
            // Keys in dictRecord that match no column are ignored.
            foreach (DataColumn column in m_oPasswords.Columns)
            {
                if (dictRecord.ContainsKey(column.ColumnName)) // If header contains an unknown column, the record may not contain it.
                    newRecord[column] = dictRecord[column.ColumnName];
            }
            m_oPasswords.Rows.Add(newRecord);
            m_bHasChanged = true;
        }

        public void OpenFile(string strFilename)
        {
            m_strFilename = strFilename;
            ReadCsv();
        }

        public void RemoveColumn(string strCol)
        {
            m_oPasswords.Columns.Remove(strCol);
            // Once only the count column is left there is no data column, so all rows are dropped.
            if (m_oPasswords.Columns.Count == 1 && m_oPasswords.Columns[0].ColumnName.Equals(MaxRespsName))
                m_oPasswords.Clear();
            m_bHasChanged = true;
        }

        public void RemoveColumns(List<string> oCols)
        {
            foreach (var strCol in oCols)
                m_oPasswords.Columns.Remove(strCol);
            if (m_oPasswords.Columns.Count == 1 && m_oPasswords.Columns[0].ColumnName.Equals(MaxRespsName))
                m_oPasswords.Clear();
            m_bHasChanged = true;
        }

        public void RenameColumn(string strNameOrig, string strName)
        {
            // Throws if strNameOrig is not a column; the column keeps its position.
            m_oPasswords.Columns[strNameOrig].ColumnName = strName;
            m_bHasChanged = true;
        }

        public void Update()
        {
            if (m_bHasChanged)
            {
                m_bHasChanged = false;
                // Commits row states, then overwrites the whole file from scratch with the header
                // and rows.
                m_oPasswords.AcceptChanges();
                using (var file = new StreamWriter(m_strFilename))
                {
                    // With no columns the file is left empty.
                    if (m_oPasswords.Columns.Count > 0)
                    {
                        WriteHeader(file);
                        if (m_oPasswords.Rows.Count > 0)
                        {
                            WriteData(file);
                        }
                    }
                }
            }
        }

        public CPasswordFile()
        {
            // The invariant culture keeps the table's comparisons and formatting independent of
            // the machine's locale.
            m_oPasswords = new DataTable { Locale = System.Globalization.CultureInfo.InvariantCulture };
        }

        private void ReadCsv()
        {
            m_oPasswords.BeginLoadData();
            // Rows and columns are both dropped so that reopening replaces the previous table
            // completely.
            m_oPasswords.Clear();
            m_oPasswords.Columns.Clear();
            // A missing file is created empty so the reader below can open it.
            if (!File.Exists(m_strFilename))
                using (var fileCreate = File.Create(m_strFilename)) { }
            // FileShare.ReadWrite allows reading while another handle holds the file; true turns
            // on encoding detection from a byte order mark.
            using (var file = new StreamReader(File.Open(m_strFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), true))
            using (var reader = new CsvReader(file, true))
            {
                var headers = reader.GetFieldHeaders();
                foreach (string strHeader in headers)
                    m_oPasswords.Columns.Add(strHeader);
                // Appends the count column when the CSV has none; loaded rows then have no value
                // in it.
                AddColumn(MaxRespsName);
                foreach (string[] record in reader)
                {
                    // Values are placed by position, so each record's field order follows the
                    // header; true marks the rows as unchanged.
                    m_oPasswords.LoadDataRow(record, true);
                }
            }
            m_oPasswords.EndLoadData();
            m_oPasswords.AcceptChanges();
            // Resets the flag that AddColumn may have set above, so opening alone never causes a
            // rewrite.
            m_bHasChanged = false;
        }

        private void PrepareForWrite()
        {
            FileInfo file = new FileInfo(m_strFilename);
            if (file.Exists)
            {
                if (file.IsReadOnly)
                    throw new Exception("Unable to write to " + m_strFilename + ". The file is read-only.");
                file.Delete();
            }
        }

        private void WriteHeader(StreamWriter writer, bool bServer = false)
        {
            int i = 0;
            // Writes every column but the last, each followed by a comma; the last goes after the
            // loop with no trailing comma, so at least one column must exist, as both callers
            // check.
            for (; i < m_oPasswords.Columns.Count - 1; i++)
            {
                writer.Write(GlobalMethods.FormatCsvString(m_oPasswords.Columns[i].ColumnName));
                writer.Write(",");
            }
            // For the server the last name is replaced, e.g. Name, Pwd, Max Respondents give a
            // header ending in max_respondents.
            writer.Write(bServer ? GlobalMethods.FormatCsvString("max_respondents") : GlobalMethods.FormatCsvString(m_oPasswords.Columns[i].ColumnName));
            writer.WriteLine();
        }

        private void WriteData(StreamWriter writer)
        {
            // Each row's values, in column order to match the header, are formatted by
            // GlobalMethods.FormatForCSV and joined with commas.
            foreach (var row in m_oPasswords.AsEnumerable().Select(row => GlobalMethods.FormatForCSV(row.ItemArray)))
            {
                writer.WriteLine(string.Join(",", row));
            }
        }

        /// <summary>
        /// Set by OpenFile; Update, BeginWrite and CreateServerDatabase all use this path.
        /// </summary>
        private string m_strFilename;
        private DataTable m_oPasswords;
        /// <summary>
        /// Cursor of BeginRead and GetNextRecord; -1 means before the first row.
        /// </summary>
        private int m_iIterator;
        /// <summary>
        /// Dirty flag that Update checks and clears.
        /// </summary>
        private bool m_bHasChanged;

        #region IEnumerable<DataRow> Members

        public IEnumerator<DataRow> GetEnumerator()
        {
            // Yields the live rows; changing one through the enumerator does not set the changed
            // flag.
            foreach (var row in m_oPasswords.AsEnumerable())
                yield return row;
        }

        #endregion IEnumerable<DataRow> Members

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion IEnumerable Members
    }
}
