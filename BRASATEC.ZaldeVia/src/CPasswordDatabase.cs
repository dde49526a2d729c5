/*
 * Keeps a table of respondent password records in a Jet (Access) database through DAO and turns it
 * into a binary lookup file. OpenFile opens or creates the database and makes sure the table and
 * its Max Respondents column exist. Columns that are added or renamed are held under a "MOD "
 * prefix and stay hidden until Update strips it, and CloseFile compacts the database after schema
 * or export changes. Records are written with BeginWrite, AddRecord and EndWrite, and read with
 * BeginRead, GetNextRecord and EndRead, all sharing one recordset. CreateServerDatabase sorts the
 * records through hex SORT columns, sizes the offsets, and writes the file twice so the second
 * pass can fill in offsets that are only known after the first.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using UTF8File;
using BRASATEC.Data;

using DAO;

namespace BRASATEC.ZaldeVia
{
    public class CPasswordDatabase
    {
        /// <summary>
        /// Jet caps an index at 10 fields, so CreateSortIndex indexes only the first this many SORT
        /// columns, even though the export query orders by all of them.
        /// </summary>
        private int m_lMaxJetIndexFields = 10;
        private String m_strTable = "tblPasswords";
        /// <summary>
        /// Marks columns added by AddColumn or renamed by RenameColumn; they stay out of
        /// GetColumnNames until Update removes the prefix.
        /// </summary>
        private String m_strModifiedPrefix = "MOD ";
        /// <summary>
        /// Prefix of the memo columns that CreateSortIndex adds, one per password field, holding
        /// the hex form that PopulateSortFields writes.
        /// </summary>
        private String m_strSortFieldPrefix = "SORT ";
        /// <summary>
        /// Set by schema changes and by CreateServerDatabase; CloseFile compacts the database file
        /// only when it is true, then clears it.
        /// </summary>
        private bool m_bNeedsCompact = false;
        /// <summary>
        /// Each entry is the file offset of a node's left or right child, indexed by the record's
        /// position in the sorted recordset, with 0 meaning no child. The right-hand values written
        /// in pass 2 are the ones recorded during pass 1.
        /// </summary>
        private double[] m_adLeftLinkOffsets;
        private double[] m_adRightLinkOffsets;
        /// <summary>
        /// Start of each record's merged-field block relative to the start of the merged section,
        /// indexed by sorted position.
        /// </summary>
        private double[] m_adRelativeMergedOffsets;
        /// <summary>
        /// Absolute start of the merged section as measured after the tree in the previous pass;
        /// WriteTree adds it to the relative offsets, so only pass 2 writes correct values.
        /// </summary>
        private double m_dMergedSectionOffset;
        /// <summary>
        /// Bytes used for each child link and for the root offset in the header.
        /// </summary>
        private int m_lLinkOffsetWidth;
        /// <summary>
        /// Bytes per merged-field offset in each node; it stays 0 when there are no merged fields,
        /// and then nodes carry no such offset.
        /// </summary>
        private int m_lMergedOffsetWidth;
        /// <summary>
        /// Open only during a pass of CreateServerDatabase; WriteOffset and WriteTree write to it.
        /// </summary>
        private CoBinaryFile m_oPwdFile = null;
        /// <summary>
        /// Password field names set by CreateServerDatabase; their order defines the sort key and
        /// the order of fields inside each node.
        /// </summary>
        private List<String> m_oPwdNames = null;
        /// <summary>
        /// Sorted export recordset; WriteTree reads the current row and then advances it, so record
        /// i in sort order becomes node i.
        /// </summary>
        private Recordset m_rstPwds = null;
        /// <summary>
        /// Set by OpenFile and needed by CloseFile to compact the file in place.
        /// </summary>
        private String m_strFilename = "";

        private DAO.Database m_db;
        private DAO.Recordset m_rst; // recordset for AddRecord(), GetRecord(), and Update()

        /// <summary>
        /// Closes any recordset and the database on finalization and compacts if needed; EndRead
        /// and EndWrite do nothing when m_rst is already null.
        /// </summary>
        ~CPasswordDatabase()
        {
            EndRead();
            EndWrite();
            CloseFile();
        }

        /// <summary>
        /// Name of the per-record limit column: OpenFile creates it as a Long defaulting to 1,
        /// IsSystemColumn hides it, and WriteTree writes it into each node.
        /// </summary>
        public String MaxRespsName
        {
            get
            {
                return "Max Respondents";
            }
        }

        /// <summary>
        /// Adds a text(255) column named "MOD " plus strName, creating the table first if it is
        /// missing. The name check compares each field name with strName itself, ignoring case, and
        /// returns without change on a match. The column gets its plain name only when Update runs.
        /// </summary>
        public void AddColumn(String strName)
        {
            DAO.Field fld = null;
            DAO.TableDef tdf = GetTable();
            bool bAppend = false;

            if (tdf == null)
            {
                // A new TableDef is not part of the database until it is appended to TableDefs,
                // which happens after the field has been added.
                tdf = m_db.CreateTableDef(m_strTable);
                bAppend = true;
            }

            foreach (DAO.Field fldT in tdf.Fields)
            {
                fld = fldT;
                if (fld.Name.Equals(strName, StringComparison.OrdinalIgnoreCase))
                    return;
            }

            fld = null;

            fld = tdf.CreateField(m_strModifiedPrefix + strName, DataTypeEnum.dbText, 255);
            tdf.Fields.Append(fld);

            if (bAppend)
            {
                m_db.TableDefs.Append(tdf);
            }

            m_bNeedsCompact = true;
        }

        /// <summary>
        /// Needs BeginWrite to have opened m_rst. Only fields whose exact name is a key in
        /// dictRecord are set; the others keep their defaults, so Max Respondents becomes 1 when
        /// absent. Keys that match no field are ignored.
        /// </summary>
        public void AddRecord(Hashtable dictRecord)
        {
            m_rst.AddNew();

            foreach (DAO.Field fld in m_rst.Fields)
            {
                if (dictRecord.ContainsKey(fld.Name))
                    fld.Value = dictRecord[fld.Name];
            }

            m_rst.Update((int)UpdateTypeEnum.dbUpdateRegular, false);
        }

        /// <summary>
        /// Opens the shared recordset on the whole table for GetNextRecord, positioned on the first
        /// row when there is one; finish with EndRead.
        /// </summary>
        public void BeginRead()
        {
            m_rst = m_db.OpenRecordset(m_strTable);

            if (m_rst.EOF == false)
                m_rst.MoveFirst();
        }

        /// <summary>
        /// Empties the table before opening the shared recordset, so a write session replaces every
        /// existing record; finish with EndWrite.
        /// </summary>
        public void BeginWrite()
        {
            m_db.Execute("DELETE * FROM tblPasswords;");
            m_rst = m_db.OpenRecordset(m_strTable);
        }

        /// <summary>
        /// Recordsets are closed before the database, and the database must be closed before it can
        /// be compacted.
        /// </summary>
        public void CloseFile()
        {
            String strTempFilepath = "";

            if (m_rstPwds != null)
            {
                m_rstPwds.Close();
                m_rstPwds = null;
            }

            if (m_rst != null)
            {
                m_rst.Close();
                m_rst = null;
            }

            if (m_db != null)
            {
                m_db.Close();
                m_db = null;
            }

            if (m_bNeedsCompact)
            {
                // GetTempFileName creates an empty file; it is deleted because the compact target
                // must not already exist.
                strTempFilepath = System.IO.Path.GetTempFileName();
                if (System.IO.File.Exists(strTempFilepath))
                    System.IO.File.Delete(strTempFilepath);

                DBEngine dbe = new DBEngine();
                dbe.CompactDatabase(m_strFilename, strTempFilepath);

                // The compacted copy overwrites the original file, and the temporary file is then
                // removed.
                System.IO.File.Copy(strTempFilepath, m_strFilename, true);
                System.IO.File.Delete(strTempFilepath);

                m_bNeedsCompact = false;
            }
        }

		/// <summary>
		/// Returns true when at least one row has a non-null, non-empty value in the column.
		/// EscapeName removes any ']' so the name cannot end the bracketed identifier early.
		/// </summary>
		public Boolean ColumnHasData(String strColumnName)
		{
			Boolean bHasData = false;

			strColumnName = EscapeName(strColumnName);

			String strSql = "SELECT [" + strColumnName + "] FROM tblPasswords WHERE ((Not IsNull([" + strColumnName + "]))"
				+ " AND ([" + strColumnName + "] <> ''));";

			DAO.Recordset rst = m_db.OpenRecordset(strSql);
				
			if (rst.EOF == false)
			{
				bHasData = true;
			}

			rst.Close();

			return bHasData;
		}

        /// <summary>
        /// Writes &lt;folder&gt;\&lt;study name&gt;_pwds.cgi as a header, then a balanced binary
        /// tree with one node per record in sort order, then the merged-field section. Nothing is
        /// written when the table is empty. On failure the open file and recordset are closed and
        /// the exception is rethrown. oPwdNames must hold at least one name because the ORDER BY
        /// starts with its first entry.
        /// </summary>
        public void CreateServerDatabase(String strFolder, List<String> oPwdNames, List<String> oMergedFieldNames)
        {
            double dNonFixedOffset = 0, dMergedSectionOffset = 0, dMergedAreaSize = 0;
            int lNumResps = 0;
            StringBuilder strSql = new StringBuilder();
            String strTempPwdPath = "";
            Boolean bHasMerged = false;

            try
            {
                lNumResps = GetNumRecords();
                if (lNumResps == 0)
                    return;

                m_oPwdNames = oPwdNames;

                bHasMerged = (oMergedFieldNames.Count > 0);

                // Rebuilds the SORT columns and index from scratch and then fills them, so each
                // call sorts by the current values.
                CreateSortIndex();
                PopulateSortFields();

                // Orders by the SORT columns in password-field order; the row order here is the
                // sorted position used as the index into every offset array.
                strSql.Append("SELECT * FROM tblPasswords ORDER BY [SORT " + EscapeName((string)m_oPwdNames[0]) + "]");
                for (int nPwdIndex = 1; nPwdIndex <= (int)m_oPwdNames.Count - 1; nPwdIndex++)
                    strSql.Append(", [SORT " + EscapeName((string)m_oPwdNames[nPwdIndex]) + "]");
                strSql.Append(";");

                m_rstPwds = m_db.OpenRecordset(strSql.ToString());

                m_adLeftLinkOffsets = new double[lNumResps];
                m_adRightLinkOffsets = new double[lNumResps];
                m_adRelativeMergedOffsets = new double[lNumResps];

                // A trial write of the merged section to a temporary file yields each record's
                // relative offset and the section's total size before the tree is written.
                if (bHasMerged)
                    dMergedAreaSize = CalculateRelativeMergedOffsets(m_rstPwds, oMergedFieldNames, m_adRelativeMergedOffsets);
                else
                    dMergedAreaSize = 0;

                // The last record's relative offset is the largest, so it bounds every merged
                // offset the nodes will hold.
                CalculateOffsetWidths(lNumResps, bHasMerged, m_adRelativeMergedOffsets[lNumResps - 1]);

                dNonFixedOffset = 0;
                strTempPwdPath = strFolder + "\\" + ZaldeVia.CGlobalVariables.Singleton.Study.Name + "_pwds.cgi";
                dMergedSectionOffset = 0;
                m_dMergedSectionOffset = 0;

                // Pass 1 writes zero right links, a zero root offset, a zero end offset and merged
                // offsets without the section start, while recording the real values; pass 2
                // rewrites the file using them. Widths and data do not change between passes, so
                // the tree has the same size and the recorded offsets still hold.
                for (int lPass = 1; lPass <= 2; lPass++)
                {
                    m_oPwdFile = new CoBinaryFile();
                    m_oPwdFile.Create(strTempPwdPath);

                    // Header: the int 2, the link width, the merged width, the 8-byte end offset,
                    // the root node offset in link width, and the record count, which is 24 bytes
                    // plus the link width, as CalculateOffsetWidths assumes.
                    m_oPwdFile.WriteInt(2);
                    m_oPwdFile.WriteInt(m_lLinkOffsetWidth);
                    m_oPwdFile.WriteInt(m_lMergedOffsetWidth);
                    WriteOffset(dNonFixedOffset, 8);
                    WriteOffset(dMergedSectionOffset, m_lLinkOffsetWidth);
                    m_oPwdFile.WriteInt(lNumResps);

                    m_rstPwds.MoveFirst();
                    // WriteTree returns the root node's offset; pass 2 writes the pass 1 value
                    // into the header.
                    dMergedSectionOffset = WriteTree(0, lNumResps - 1);

                    // The position just after the tree is where the merged section begins.
                    m_dMergedSectionOffset = m_oPwdFile.ByteOffset2();
                    if (bHasMerged && lPass == 2)
                        WriteMergedFields(m_oPwdFile, m_rstPwds, oMergedFieldNames, m_adRelativeMergedOffsets);

                    m_oPwdFile.Close();
                    m_oPwdFile = null;

                    if (lPass == 1)
                        dNonFixedOffset = (Convert.ToDouble(new FileInfo(strTempPwdPath).Length) + dMergedAreaSize);
                }

                m_rstPwds.Close();
                m_rstPwds = null;

                m_bNeedsCompact = true;
            }

            catch (Exception)
            {
                if (m_oPwdFile != null)
                {
                    m_oPwdFile.Close();
                    m_oPwdFile = null;
                }

                if (m_rstPwds != null)
                {
                    m_rstPwds.Close();
                    m_rstPwds = null;
                }

                throw;
            }
        }

        /// <summary>
        /// Groups rows on the given columns; any group with more than one row means some
        /// combination of values repeats. An empty list returns false without running a query.
        /// </summary>
        public Boolean DuplicatesExist(List<String> oFieldNames)
        {
            Boolean bFound = false; 
            StringBuilder strSql = new StringBuilder("SELECT ");
            DAO.Recordset rst;

            if (oFieldNames.Count == 0)
                return bFound;

            for (int i = 0; i < oFieldNames.Count; i++)
            {
                if (i > 0)
                    strSql.Append(", ");
                strSql.Append("[" + EscapeName(oFieldNames[i]) + "]");
            }

            strSql.Append(" FROM tblPasswords");
            strSql.Append(" GROUP BY ");

            for (int i = 0; i < oFieldNames.Count; i++)
            {
                if (i > 0)
                    strSql.Append(", ");
                strSql.Append("[" + EscapeName(oFieldNames[i]) + "]");
            }

            strSql.Append(" HAVING COUNT(*) > 1;");

            rst = m_db.OpenRecordset(strSql.ToString());

            if (rst.EOF == false)
                bFound = true;

            rst.Close();

            return bFound;
        }

        /// <summary>
        /// Closes the shared recordset if one is open and does nothing otherwise.
        /// </summary>
        public void EndRead()
        {
            if (m_rst != null)
            {
                m_rst.Close();
                m_rst = null;
            }
        }

        /// <summary>
        /// Same as EndRead; both close the one shared recordset.
        /// </summary>
        public void EndWrite()
        {
            if (m_rst != null)
            {
                m_rst.Close();
                m_rst = null;
            }
        }

        /// <summary>
        /// Returns the user columns in table order, leaving out Max Respondents and any MOD or SORT
        /// column; the list is empty when the table is missing.
        /// </summary>
        public List<String> GetColumnNames()
        {
            String strColumnName = "";
            List<String> oColumnNames = new List<String>();
            
            DAO.TableDef tdf = GetTable();

            if (tdf != null)
            {
                foreach (DAO.Field fld in tdf.Fields)
                {
                    strColumnName = fld.Name;
                    if (!IsSystemColumn(strColumnName))
                        oColumnNames.Add(strColumnName);
                }
            }

            return oColumnNames;
        }

        /// <summary>
        /// Fills dictRecord with the current row and advances, returning false once past the last
        /// row. Null fields are left out, so callers see a missing key rather than DBNull. Requires
        /// BeginRead.
        /// </summary>
        public bool GetNextRecord(Hashtable dictRecord)
        {
            dictRecord.Clear();

            if (m_rst.EOF)
                return false;

            foreach (Field fldT in m_rst.Fields)
            {
                if (Convert.IsDBNull(fldT.Value) == false)
                    dictRecord.Add(fldT.Name, fldT.Value);
            }

            m_rst.MoveNext();

            return true;
        }

        /// <summary>
        /// COUNT(*) always returns one row, so MoveFirst has a row to land on.
        /// </summary>
        public int GetNumRecords()
        {
            String strSql = "SELECT COUNT(*) FROM tblPasswords;";
            DAO.Recordset rst = m_db.OpenRecordset(strSql);
            rst.MoveFirst();

            int lNum = Convert.ToInt32(rst.Fields[0].Value);
            rst.Close();

            return lNum;
        }

        /// <summary>
        /// Sum of Max Respondents over all rows; SUM over an empty table yields null, which is
        /// returned as 0.
        /// </summary>
        public int GetTotalMaxResps()
        {
            int alNum = 0;
            String strSql = "SELECT SUM([" + MaxRespsName + "]) FROM tblPasswords;";
            DAO.Recordset rst = m_db.OpenRecordset(strSql);
            rst.MoveFirst();

            Object varHold = rst.Fields[0].Value;
            if (Convert.IsDBNull(varHold))
                alNum = 0;
            else
                alNum = Convert.ToInt32(varHold);
            rst.Close();

            return alNum;
        }

        /// <summary>
        /// Also records the file name for CloseFile's compaction.
        /// </summary>
        public void OpenFile(String strFilename)
        {
            // create the Access database if it doesn't already exist
            Field fld = null;
            Boolean bFoundMaxResps = false;
            DAO.DBEngine dbe = new DBEngine();

			if (File.Exists(strFilename))
				m_db = dbe.OpenDatabase(strFilename);
			else
				m_db = dbe.CreateDatabase(strFilename, ";LANGID=0x0409;CP=1252;COUNTRY=0");

			// create the table if it doesn't already exist, and add the Max Respondents column if it's not there already
			bFoundMaxResps = false;
			DAO.TableDef tdf = GetTable();
			bool createDatabaseSet = false;

			if (tdf == null)
			{
				createDatabaseSet = true;
				tdf = m_db.CreateTableDef(m_strTable);
			}

			foreach (DAO.Field fldT in tdf.Fields)
			{
				fld = fldT;
				// Exact, case-sensitive match on the column name.
				if (fld.Name == MaxRespsName)
				{
					bFoundMaxResps = true;
					break;
				}
			}

			fld = null;
			if (bFoundMaxResps == false)
			{
				// Rows added later without a value get 1 from this default.
				fld = tdf.CreateField(MaxRespsName, DataTypeEnum.dbLong);
				fld.DefaultValue = 1;
				tdf.Fields.Append(fld);
			}

			if (createDatabaseSet)
			{
				m_db.TableDefs.Append(tdf);
			}

			m_strFilename = strFilename;
        }

        /// <summary>
        /// Deletes the named column. If no user column remains, all rows are deleted because they
        /// would hold only system values. The file is marked for compaction even when the table is
        /// missing.
        /// </summary>
        public void RemoveColumn(String strCol)
        {
            DAO.TableDef tdf = GetTable();

            if (tdf != null)
            {
                tdf.Fields.Delete(strCol);

                if (OnlyHasSystemColumns())
                    DeleteAllRows();
            }

            m_bNeedsCompact = true;
        }

        /// <summary>
        /// Same as RemoveColumn for several names; the row check runs once, after all deletions.
        /// </summary>
        public void RemoveColumns(List<String> oCols)
        {
            DAO.TableDef tdf = GetTable();

            if (tdf != null)
            {
                for (int i = 0; i < oCols.Count; i++)
                    tdf.Fields.Delete(oCols[i]);

                if (OnlyHasSystemColumns())
                    DeleteAllRows();
            }

            m_bNeedsCompact = true;
        }

        /// <summary>
        /// Renames to the MOD-prefixed name, which hides the column from GetColumnNames until
        /// Update; the indexers are used directly, so the table and the original column must exist.
        /// </summary>
        public void RenameColumn(String strNameOrig, String strName)
        {
            m_db.TableDefs[m_strTable].Fields[strNameOrig].Name = m_strModifiedPrefix + strName;
        }

        /// <summary>
        /// Commits pending columns by stripping the MOD prefix from every field that has it, e.g.
        /// "MOD Code" becomes "Code".
        /// </summary>
        public void Update()
        {
            DAO.TableDef tdf = GetTable();

            if (tdf != null)
            {
                foreach (DAO.Field fld in tdf.Fields)
                {
                    if (fld.Name.StartsWith(m_strModifiedPrefix))
                        fld.Name = fld.Name.Substring(m_strModifiedPrefix.Length);
                }
            }
        }

        /// <summary>
        /// Writes the merged section to a temporary file only to measure it: it fills
        /// adRelativeMergedOffsets and returns the file size in bytes. The recordset is left past
        /// its last row.
        /// </summary>
        private double CalculateRelativeMergedOffsets(Recordset rst, List<String> oMergedNames, double[] adRelativeMergedOffsets)
        {
            double dMergedAreaSize = 0;
            CoBinaryFile fil = null;
            String strTempPath = "";

            try
            {
                strTempPath = System.IO.Path.GetTempFileName();
                fil = new CoBinaryFile();
                fil.Create(strTempPath);

                WriteMergedFields(fil, rst, oMergedNames, adRelativeMergedOffsets);

                fil.Close();

                dMergedAreaSize = Convert.ToDouble(new FileInfo(strTempPath).Length);

                System.IO.File.Delete(strTempPath);

                return dMergedAreaSize;
            }

            catch (Exception exc)
            {
                if (fil != null)
                {
                    fil.Close();
                    fil = null;
                }

                throw exc;
            }
        }

        /// <summary>
        /// Grows each width one byte at a time until 2 to the power of 8 times the width covers the
        /// largest offset it must hold. Example with 3 password fields, 100 records, 1500
        /// characters in all and no merged fields: width 0 gives 24+0+100*7+1500 = 2224, and width
        /// 1 gives 2425, still above 256. Width 2 gives 2626, below 65536, so the link width is 2
        /// and the merged width stays 0.
        /// </summary>
        private void CalculateOffsetWidths(int lNumResps, bool bHasMerged, double dMaxMergedRelativeOffset)
        {
            int lRecLength = 0;
            double dSumRespFields = GetSizeOfFields(m_oPwdNames);
            double dSumFixedFields = 0, dSumNonFixedFields = 0;
            m_lLinkOffsetWidth = 0;
            m_lMergedOffsetWidth = 0;

            do
            {
                if (Math.Pow(2, m_lLinkOffsetWidth * 8) < dSumFixedFields)
                    m_lLinkOffsetWidth++;

                if (Math.Pow(2, m_lMergedOffsetWidth * 8) < dSumNonFixedFields)
                    m_lMergedOffsetWidth++;

                // Bytes per node apart from the field text: one per password field, 4 for the Max
                // Respondents int, two links and the merged offset.
                lRecLength = (m_oPwdNames.Count + 4 + m_lLinkOffsetWidth + m_lLinkOffsetWidth + m_lMergedOffsetWidth);
                // The 24 bytes cover the three ints at the start of the header, the 8-byte
                // non-fixed offset and the respondent count. The root offset adds
                // m_lLinkOffsetWidth.
                dSumFixedFields = 24 + m_lLinkOffsetWidth + lNumResps * lRecLength + dSumRespFields;
                // The largest merged offset is the section start, taken as the end of the tree,
                // plus the last relative offset.
                if (bHasMerged)
                    dSumNonFixedFields = dSumFixedFields + dMaxMergedRelativeOffset;
            }
            while (Math.Pow(2, m_lLinkOffsetWidth * 8) < dSumFixedFields || Math.Pow(2, m_lMergedOffsetWidth * 8) < dSumNonFixedFields);
        }

        /// <summary>
        /// Removes every existing index and SORT column, adds one memo SORT column per password
        /// field, and builds an index named SORT over at most the first ten.
        /// </summary>
        private void CreateSortIndex()
        {
            DAO.Field fld = null;
            DAO.TableDef tdf = GetTable();

            if (tdf == null)
                return;

            RemoveSortIndex(tdf);

            for (int i = 0; i < m_oPwdNames.Count; i++)
            {
                fld = tdf.CreateField(m_strSortFieldPrefix + (string)m_oPwdNames[i], DataTypeEnum.dbMemo);
                tdf.Fields.Append(fld);
            }

            // go through the password field list, using up to Jet's 10 index field limit
            int lIndexLen = m_oPwdNames.Count;
            if (lIndexLen > m_lMaxJetIndexFields)
                lIndexLen = m_lMaxJetIndexFields;

            DAO.Index idx = tdf.CreateIndex("SORT");

            for (int i = 0; i < lIndexLen; i++)
            {
                fld = idx.CreateField(m_strSortFieldPrefix + (string)m_oPwdNames[i], DataTypeEnum.dbMemo);
                idx.Fields.Append(fld);
            }

            tdf.Indexes.Append(idx);
        }

        /// <summary>
        /// Used when only system columns remain.
        /// </summary>
        private void DeleteAllRows()
        {
            m_db.Execute("DELETE * FROM tblPasswords;");
        }

        /// <summary>
        /// Removes ']' so the name can sit inside square brackets in SQL; null is returned as is.
        /// </summary>
        private String EscapeName(String strName)
        {
            if (strName == null)
                return strName;

            return strName.Replace("]", "");
        }

        /// <summary>
        /// Uppercases the text and writes each character's code in lowercase hex without padding,
        /// e.g. "ab1" becomes "AB1" and then "414231".
        /// </summary>
        private String GetHexValue(String str)
        {
            StringBuilder dest = new StringBuilder();
            String strUpper = str.ToUpper();
            for (int i = 0; i < strUpper.Length; i++)
            {
                char c = strUpper[i];

                dest.Append(String.Format("{0:x}", (int)c));
            }
            return dest.ToString();
        }

        /// <summary>
        /// Adds up LEN over each listed column across all rows, so the result counts characters; it
        /// is 0 for an empty list.
        /// </summary>
        private double GetSizeOfFields(List<string> oFields)
        {
            DAO.Recordset rst;
            StringBuilder strSql = new StringBuilder();
            double dSumRecSize = 0;

            if (oFields.Count > 0)
            {
                strSql.Append("SELECT SUM(LEN([" + EscapeName((string)oFields[0]) + "]))");
                for (int i = 1; i <= (int)oFields.Count - 1; i++)
                    strSql.Append(", SUM(LEN([" + EscapeName((string)oFields[i]) + "]))");
                strSql.Append(" FROM tblPasswords;");

                rst = m_db.OpenRecordset(strSql.ToString());
                rst.MoveFirst();

                foreach (DAO.Field fld in rst.Fields)
                    dSumRecSize += Convert.ToDouble(fld.Value);
                rst.Close();
            }

            return dSumRecSize;
        }

        /// <summary>
        /// Finds the password table by exact name and returns null when it is absent.
        /// </summary>
        private DAO.TableDef GetTable()
        {
            DAO.TableDef tdf = null;

            tdf = null;
            foreach (DAO.TableDef tdfT in m_db.TableDefs)
            {
                if (tdfT.Name == m_strTable)
                {
                    tdf = tdfT;
                    break;
                }
            }

            return tdf;
        }

        /// <summary>
        /// True for Max Respondents (exact match) and for names starting with the MOD or SORT
        /// prefix, ignoring case.
        /// </summary>
        private bool IsSystemColumn(String strColumnName)
        {
            Boolean bRes = false;

            if (strColumnName == MaxRespsName || strColumnName.StartsWith(m_strModifiedPrefix, StringComparison.OrdinalIgnoreCase) || strColumnName.StartsWith(m_strSortFieldPrefix, StringComparison.OrdinalIgnoreCase))
                bRes = true;

            return bRes;
        }

        /// <summary>
        /// True when no user column exists, including when the table is missing.
        /// </summary>
        private bool OnlyHasSystemColumns()
        {
            Boolean bRes = false;

            DAO.TableDef tdf = GetTable();
            
            if (tdf != null)
            {
                foreach (DAO.Field fld in tdf.Fields)
                {
                    if (!IsSystemColumn(fld.Name))
                    {
                        bRes = true;
                        break;
                    }
                }
            }

            return !bRes;
        }

        /// <summary>
        /// Writes the hex form of each password field into its SORT column for every row; a null
        /// value becomes an empty string, since Convert.ToString gives "" for DBNull.
        /// </summary>
        private void PopulateSortFields()
        {
            DAO.Field fld = null;
            Recordset rst = m_db.OpenRecordset(m_strTable);

            if (rst.EOF == false)
                rst.MoveFirst();
            while (rst.EOF == false)
            {
                rst.Edit();
                for (int i = 0; i <= (int)m_oPwdNames.Count - 1; i++)
                {
                    fld = rst.Fields[m_strSortFieldPrefix + (string)m_oPwdNames[i]];
                    fld.Value = GetHexValue(Convert.ToString(rst.Fields[(string)m_oPwdNames[i]].Value));
                }

                rst.Update((int)UpdateTypeEnum.dbUpdateRegular, false);
                rst.MoveNext();
            }

            rst.Close();
        }

        /// <summary>
        /// Deletes all indexes, not only SORT, and every column starting with the SORT prefix,
        /// ignoring case. Names are collected first so that no collection is changed while it is
        /// being enumerated.
        /// </summary>
        private void RemoveSortIndex(DAO.TableDef tdf)
        {
            List<String> oFieldOrIndexesToDelete = new List<String>();
            foreach (DAO.Index idx in tdf.Indexes)
            {
                oFieldOrIndexesToDelete.Add(idx.Name);
            }

            for (int i = 0; i <= oFieldOrIndexesToDelete.Count - 1; i++)
            {
                tdf.Indexes.Delete(oFieldOrIndexesToDelete[i]);
            }

            oFieldOrIndexesToDelete.Clear();

            foreach (DAO.Field fld in tdf.Fields)
            {
                // IndexOf plus one equals one only when the prefix starts at position 0.
                if (fld.Name.IndexOf(m_strSortFieldPrefix, StringComparison.OrdinalIgnoreCase) + 1 == 1)
                    oFieldOrIndexesToDelete.Add(fld.Name);
            }

            for (int i = 0; i <= oFieldOrIndexesToDelete.Count - 1; i++)
            {
                tdf.Fields.Delete(oFieldOrIndexesToDelete[i]);
            }
        }

        /// <summary>
        /// For each record from the first, writes every merged field in list order: non-null values
        /// through WriteString2 with 2, and nulls as WriteShort(0). Each record's starting position
        /// is stored under its sorted index.
        /// </summary>
        private void WriteMergedFields(CoBinaryFile fil, Recordset rst, List<String> oMergedNames, double[] adRelativeMergedOffsets)
        {
            object varHold = null;
            int lRespIndex = 0;

            rst.MoveFirst();
            while (rst.EOF == false)
            {
                adRelativeMergedOffsets[lRespIndex] = fil.ByteOffset2();
                for (int lMergedIndex = 0; lMergedIndex <= (int)oMergedNames.Count - 1; lMergedIndex++)
                {
                    varHold = rst.Fields[(string)oMergedNames[lMergedIndex]].Value;
                    if (Convert.IsDBNull(varHold) == false)
                        fil.WriteString2(2, varHold.ToString());
                    else
                        fil.WriteShort(0);
                }
                rst.MoveNext();
                lRespIndex++;
            }
        }

        /// <summary>
        /// Writes the offset little-endian, one byte at a time. Example: 300 with width 2 gives the
        /// bytes 44 and 1. Dividing the double leaves a fraction, which is dropped before the low
        /// byte is taken.
        /// </summary>
        private void WriteOffset(double dOffset, int lWidth)
        {
            // Writes only to m_oPwdFile, so it works only while CreateServerDatabase has that file
            // open. Bytes beyond lWidth are dropped, which is why CalculateOffsetWidths picks
            // widths large enough.
            byte c = 0;
            for (int i = 0; i <= lWidth - 1; i++)
            {
                c = (byte)(Convert.ToInt64(Math.Floor(dOffset)) & 255);
                m_oPwdFile.WriteByte(c);
                dOffset = dOffset / 256;
            }
        }

        /// <summary>
        /// Writes records lLower..lUpper as a subtree and returns its root node's offset, or 0 when
        /// the range is empty. The left subtree comes first, then the node, then the right subtree,
        /// so nodes appear in sort order and each consumes one row of m_rstPwds. The middle index
        /// leans up: for 0..3 it is 2, with 0..1 on the left and 3 on the right.
        /// </summary>
        private double WriteTree(int lLower, int lUpper)
        {
            object varHold = null;

            // 0 can stand for no child because the header fills the start of the file, so no node
            // sits at offset 0.
            if (lUpper < lLower)
                return 0;

            int lMid = lLower + (lUpper - lLower + 1) / 2;
            m_adLeftLinkOffsets[lMid] = WriteTree(lLower, lMid - 1);

            double dWrittenOffset = m_oPwdFile.ByteOffset2();

            // The left child's offset is known at this point; the right one comes from the
            // previous pass, since the right subtree is not written yet.
            WriteOffset(m_adLeftLinkOffsets[lMid], m_lLinkOffsetWidth);

            WriteOffset(m_adRightLinkOffsets[lMid], m_lLinkOffsetWidth);

            for (int lPwdIndex = 0; lPwdIndex < m_oPwdNames.Count; lPwdIndex++)
            {
                varHold = m_rstPwds.Fields[m_oPwdNames[lPwdIndex]].Value;

                if (Convert.IsDBNull(varHold))
                {
                    // A null field is a single zero byte; CalculateOffsetWidths budgets one byte
                    // per field plus its characters.
                    m_oPwdFile.WriteByte(0);
                }
                else
                {
                    m_oPwdFile.WriteString2(1, Convert.ToString(varHold));
                }
            }

            // A null Max Respondents is written as 1, the column's default.
            int lMaxResps = 1;

            varHold = m_rstPwds.Fields[MaxRespsName].Value;
            if (Convert.IsDBNull(varHold) == false)
                lMaxResps = Convert.ToInt32(varHold);

            m_oPwdFile.WriteInt(lMaxResps);

            // Absolute offset of this record's merged block: its relative offset plus the section
            // start from the previous pass.
            if (m_lMergedOffsetWidth > 0)
            {
                WriteOffset(m_adRelativeMergedOffsets[lMid] + m_dMergedSectionOffset, m_lMergedOffsetWidth);
            }

            // Advances to the next sorted row before writing the right subtree, which holds the
            // records that follow.
            m_rstPwds.MoveNext();
            m_adRightLinkOffsets[lMid] = WriteTree(lMid + 1, lUpper);

            return dWrittenOffset;
        }
    }
}
