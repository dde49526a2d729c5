/*
 * Loads one respondent data file into an in-memory DataTable, with one row per respondent record,
 * and hands those rows out as string arrays for accumulation. Open first builds a lookup of upload
 * columns from the study's ACBC exercises. It then reads each record's header/value pairs,
 * renaming or dropping headers through HandleHeader and reshaping ACBC values through
 * HandleNewAcbcDataField. A column is appended to the table the first time its header appears, so
 * column order follows first appearance. GetFieldHeaders and the enumerator both read that table,
 * and the enumerator moves the counter that Progress reports, so Open has to run before either.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

using BRASATEC;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The DataTable is reused by every Open call and is released by Dispose.
    /// </summary>
    class CAccumulateDatFiles : IAccumulate, IEnumerable<string[]>, IDisposable
    {
        public CAccumulate Parent { get; set; }

        private readonly DataTable m_oDataTable = new DataTable { Locale = CultureInfo.InvariantCulture };
        /// <summary>
        /// Set only after a whole file has been read, so a read that throws partway makes the next
        /// Open of the same name load the file again.
        /// </summary>
        private bool m_bLoaded;
        private string m_strFileName;
        /// <summary>
        /// A 1-based position of the row being yielded; the enumerator sets it and Progress reads
        /// it.
        /// </summary>
        private int m_iRowIndex;

        /// <summary>
        /// HandleHeader drops these headers for every data file version.
        /// </summary>
        private readonly HashSet<string> m_oIgnoreColumns = new HashSet<string>(new[] { "sys_SequentialRespNum",
            "sys_DataFileVersion", "sys_NumResponses", "sys_PasswordChecksum" });

        public string AccumulateFeature { get { return "Accumulate Dat.Dat Files"; } }
        /// <summary>
        /// Whole-number percentage of rows reached, truncated by the cast; for example, row 50 of
        /// 200 gives 0.25 * 100 = 25.
        /// </summary>
        public int Progress { get { return (int)(((double)m_iRowIndex / m_oDataTable.Rows.Count) * 100); } }

        public void Open(string strFileName)
        {
            // Reopening the file that is already loaded keeps the existing table.
            if (m_bLoaded && strFileName == m_strFileName)
                return;

            m_bLoaded = false;
            m_strFileName = strFileName;

            CRespRec oRespRec = new CRespRec();
            CDatFileReader oDatFileReader = new CDatFileReader();
            string strHeader = null;
            string strValue = null;
            string strHeaderOut = null;
            // Clear removes rows only, so columns added for an earlier file stay in the table.
            m_oDataTable.Clear();

            try
            {
                CAcbcManager oAcbcManager = CGlobalVariables.Singleton.Study.AcbcManager;
                CQuestionManager oQuestionManager = CGlobalVariables.Singleton.Study.QuestionManager;
                CoReportProgress oReportProgress = new CoReportProgress();

                // dataCols holds prebuilt columns for ACBC upload symbols, and dataColLookup maps
                // their names, ignoring case, to indexes. Being in the lookup is what later sends
                // a header's value through HandleNewAcbcDataField.
                var dataCols = new List<DataColumn>();
                var dataColLookup = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                // Group 1 captures the ACBC type word; for example, "car_screener3_2" matches with
                // group 1 = "screener". The pattern is unanchored, so a match anywhere in the
                // header counts.
                Regex rxAcbcPrefix = new Regex(@"\w+?_(byo|screener|musthave|unacceptable|choicetask|calibration)\d+(?:_\d+)?", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                if (oAcbcManager.Count > 0)
                {
                    for (int i = 0; i < oAcbcManager.Count; i++)
                    {
                        CAcbcExercise oAcbcEx = oAcbcManager.GetExercise(i);
                        // Questions are picked by an ACBC question type plus a name prefix of the
                        // exercise, and are then cast to CAcbcQuestion.
                        CAcbcQuestion[] acbcQuestions = oQuestionManager.Where(q => CAcbcManager.IsAcbcQType(q.QuestionType) && q.Name.StartsWith(oAcbcEx.Name))
                            .Cast<CAcbcQuestion>().ToArray();

                        List<CUploadSymbol> uploadVals = new List<CUploadSymbol>();
                        foreach (CAcbcQuestion q in acbcQuestions)
                            q.LoadUploadSymbols(uploadVals, oReportProgress, ESymbolUse.Enum.UPLOAD, "");

                        foreach (CUploadSymbol us in uploadVals)
                        {
                            // When a symbol name repeats across questions or exercises, only its
                            // first column is kept.
                            if (!dataColLookup.ContainsKey(us.Name))
                            {
                                dataColLookup[us.Name] = dataCols.Count;
                                dataCols.Add(new DataColumn(us.Name));
                            }
                        }

                        // Dictionary.Add throws ArgumentException if this name is already in the
                        // lookup.
                        dataColLookup.Add("sys_ACBC_" + oAcbcEx.Name + "_atts", dataCols.Count);
                        dataCols.Add(new DataColumn("sys_ACBC_" + oAcbcEx.Name + "_atts"));
                    }
                }

                // The file is opened inside the try, so the finally block closes the reader even
                // when reading throws.
                oDatFileReader.OpenFile(strFileName);

                while (oDatFileReader.GetNext(ref oRespRec))
                {
                    oRespRec.InitializeIterator();
                    DataRow oNewRow = m_oDataTable.NewRow();

                    while (oRespRec.GetNextData(ref strHeader, ref strValue))
                    {
                        if (HandleHeader(strHeader, oRespRec, ref strHeaderOut))
                        {
                            if (!m_oDataTable.Columns.Contains(strHeaderOut))
                            {
                                if (dataColLookup.ContainsKey(strHeaderOut))
                                {
                                    m_oDataTable.Columns.Add(dataCols[dataColLookup[strHeaderOut]]);
                                }
                                else
                                {
                                    m_oDataTable.Columns.Add(strHeaderOut);
                                }
                            }

                            // ACBC values are reshaped, except "_shown" headers, whose values are
                            // copied as they are.
                            if (dataColLookup.ContainsKey(strHeaderOut) && !strHeaderOut.EndsWith("_shown"))
                            {
                                HandleNewAcbcDataField(rxAcbcPrefix, oNewRow, strHeaderOut, strValue, oRespRec);
                            }
                            else
                            {
                                oNewRow[strHeaderOut] = strValue;
                            }
                        }
                    }

                    // For file version "0" with MaxDiff exercises, a version column is derived for
                    // each exercise that has a design-ID column. Those columns are found among all
                    // table columns so far, not only the ones in this record.
                    if (oRespRec.GetData("sys_DataFileVersion") == "0" && CGlobalVariables.Singleton.Study.MaxDiffManager.Count > 0)
                    {
                        string[] oMxName = m_oDataTable.Columns.Cast<DataColumn>()
                            .Where(c => c.ColumnName.StartsWith("sys_MXDDesignID_"))
                            .Select(c => c.ColumnName.Substring("sys_MXDDesignID_".Length))
                            .ToArray();

                        foreach (string strMxName in oMxName)
                        {
                            var oMxEx = CGlobalVariables.Singleton.Study.MaxDiffManager.ExerciseByName(strMxName);
                            if (oMxEx != null)
                            {
                                string strColName = "sys_MXDVersion_" + strMxName;
                                if (!m_oDataTable.Columns.Contains(strColName))
                                    m_oDataTable.Columns.Add(strColName);
                                // The respondent number picks versions in a cycle; for example, a
                                // converted number of 7 with 3 versions gives (7 - 1) % 3 + 1 = 1.
                                oNewRow[strColName] = (GlobalMethods.ConvertBase26ToDecimal(oRespRec.GetData("sys_AlphaRespNum")) - 1) % oMxEx.DesignParams.NumVersions + 1;
                            }
                        }
                    }

                    m_oDataTable.Rows.Add(oNewRow);
                }

                m_bLoaded = true;
            }
            finally
            {
                oDatFileReader.CloseFile();
            }
        }

        /// <summary>
        /// Writes one ACBC field into newRow. It chooses the handling by the type word the regex
        /// captures, and some types split a companion "_shown" column out of the value.
        /// </summary>
        private static void HandleNewAcbcDataField(Regex rxAcbcPrefix, DataRow newRow, string strNewKey, string strValue, CRespRec oRespRec)
        {
            var match = rxAcbcPrefix.Match(strNewKey);
            if (match.Success)
            {
                // ACBC type
                string oAcbcType = match.Groups[1].Value.ToLower();
                switch (oAcbcType)
                {
                    case "screener":
                        if (!String.IsNullOrWhiteSpace(strValue))
                        {
                            // split into answer and _shown column
                            var vals = strValue.Split(',');
                            newRow[strNewKey] = vals[0];
                            strNewKey = Regex.Replace(strNewKey, @"_\d+$", "");
                            if (!newRow.Table.Columns.Contains(strNewKey + "_shown"))
                                newRow.Table.Columns.Add(strNewKey + "_shown", typeof(String));
                            var curStr = newRow.Field<String>(strNewKey + "_shown") ?? "";
                            if (curStr.Length > 0)
                                curStr += ',';
                            newRow.SetField(strNewKey + "_shown", curStr + vals[1]);
                        }
                        break;
                    case "musthave":
                    case "unacceptable":
                        if (String.IsNullOrWhiteSpace(strValue))
                            break;
                        // The answer is stored as its 1-based position in the record's bracketed
                        // "_shown" list, or as 0 when it is not found. For example, shown
                        // "[[1,2],[3,4]]" is trimmed to "[1,2],[3,4]" and split before each "[",
                        // so value "3,4" becomes "[3,4]" and is stored as 2.
                        if (strValue != "0")
                        {
                            strValue = '[' + strValue + ']';
                            var shownCol = oRespRec.GetData(strNewKey + "_shown");
                            shownCol = shownCol.Substring(1);
                            shownCol = shownCol.Substring(0, shownCol.Length - 1);
                            var vals = System.Text.RegularExpressions.Regex.Split(shownCol, ",(?=\\[)");
                            newRow[strNewKey] = Array.FindIndex(vals, s => s == strValue) + 1;
                        }
                        else
                        {
                            newRow[strNewKey] = 0;
                        }
                        break;
                    case "calibration":
                        if (String.IsNullOrWhiteSpace(strValue))
                            break;
                        // A calibration value is read as "answer,shown" and split into the column
                        // and its "_shown" column.
                        var calVal = strValue.Split(',');
                        newRow[strNewKey] = calVal[0];
                        if (!newRow.Table.Columns.Contains(strNewKey + "_shown"))
                            newRow.Table.Columns.Add(strNewKey + "_shown", typeof(String));
                        newRow[strNewKey + "_shown"] = calVal[1];
                        break;
                    case "choicetask":
                        if (!String.IsNullOrWhiteSpace(strValue))
                        {
                            // A choice-task value moves whole into the "_shown" column, and the
                            // column itself is set to 1 to mark that the task was answered.
                            if (!newRow.Table.Columns.Contains(strNewKey + "_shown"))
                                newRow.Table.Columns.Add(strNewKey + "_shown", typeof(String));
                            newRow[strNewKey + "_shown"] = strValue;
                            newRow[strNewKey] = 1;
                        }
                        break;
                    default:
                        // this shouldn't happen since we've already ID'd the type already
                        newRow[strNewKey] = strValue;
                        break;
                }
            }
            else
            {
                // _atts column - strip the quotation marks that surround the value
                if (strNewKey.EndsWith("_atts"))
                {
                    // Dropping the first and last characters assumes the value has at least two
                    // characters.
                    strValue = strValue.Substring(1);
                    strValue = strValue.Substring(0, strValue.Length - 1);
                    newRow[strNewKey] = strValue;
                }
                else
                {
                    // shouldn't happen 
                    newRow[strNewKey] = strValue;
                }
            }
        }

        public string[] GetFieldHeaders()
        {
            string[] oHeaders = new string[m_oDataTable.Columns.Count];

            // Each iteration writes its own array slot, so the parallel loop keeps column order.
            Parallel.For(0, oHeaders.Length, i =>
            {
                oHeaders[i] = m_oDataTable.Columns[i].ColumnName;
            });

            return oHeaders;
        }

        public bool PrepAccumulate() { return true; }

        public void CleanUpAccumulate() { }

        public IEnumerator<string[]> GetEnumerator()
        {
            // The iterator is lazy: m_iRowIndex resets to 1 when enumeration starts, not when
            // GetEnumerator is called, and it rises after the consumer asks for the next row.
            var oDataRows = m_oDataTable.AsEnumerable().Select(r => r.ItemArray);
            m_iRowIndex = 1;

            foreach (object[] oValues in oDataRows)
            {
                // Null cells are stored as DBNull, which ToString turns into an empty string.
                yield return oValues.Select(r => r.ToString()).ToArray();
                m_iRowIndex++;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose() { m_oDataTable.Dispose(); }

        /// <summary>
        /// Returns false to drop a header. Otherwise it sets strNewHeader to the name to store the
        /// value under, and the rename rules depend on the record's data file version.
        /// </summary>
        bool HandleHeader(string strHeader, CRespRec oRespRec, ref string strNewHeader)
        {
            bool bReturn = true;

            if (m_oIgnoreColumns.Contains(strHeader))
            {
                bReturn = false;
            }
            else
            {
                switch (oRespRec.GetData("sys_DataFileVersion"))
                {
                        // for files saved on version 7.0.1 or earlier, look at the old password header
                    case "0":
                    case "1":
                    case "2":
                        // In versions 0 to 2, sys_UserName and sys_Password are renamed to the
                        // converted field names only if a password data definition with that name
                        // exists. If none exists, the header is dropped.
                        var oPwdMgr = (CPasswordManager)CGlobalVariables.Singleton.EventManager.GetListener("CPasswordManager");
                        if (strHeader.Equals("sys_UserName", StringComparison.OrdinalIgnoreCase))
                        {
                            if (oPwdMgr.DataDefs.Any(x => x.DataDefType == EDataDefType.Enum.PASSWORD
                                && x.Name.Equals(oPwdMgr.ConvertedUserNameFieldName)))
                            {
                                strNewHeader = oPwdMgr.ConvertedUserNameFieldName;
                            }
                            else
                            {
                                bReturn = false;
                            }
                        }
                        else if (strHeader.Equals("sys_Password", StringComparison.OrdinalIgnoreCase))
                        {
                            if (oPwdMgr.DataDefs.Any(x => x.DataDefType == EDataDefType.Enum.PASSWORD
                                && x.Name.Equals(oPwdMgr.ConvertedPasswordFieldName)))
                            {
                                strNewHeader = oPwdMgr.ConvertedPasswordFieldName;
                            }
                            else
                            {
                                bReturn = false;
                            }
                        }
                        else
                        {
                            // In versions 0 to 4, sys_RestartQuestion is stored as
                            // sys_LastQuestion.
                            strNewHeader = strHeader.Equals("sys_RestartQuestion", StringComparison.OrdinalIgnoreCase) ? "sys_LastQuestion" : strHeader;
                        }
                        break;
                    case "3":
                    case "4":
                        strNewHeader = strHeader.Equals("sys_RestartQuestion", StringComparison.OrdinalIgnoreCase) ? "sys_LastQuestion" : strHeader;
                        break;
                    default:
                        break;
                }
            }

            return bReturn;
        }
    }
}
