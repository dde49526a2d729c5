/*
 * Reads a paper-and-pencil CSV file of respondent answers, checks every row against one data
 * provider per CBC, CVA and MaxDiff exercise in the study, and yields rows reshaped into the
 * accumulated layout. PrepAccumulate must run first. It checks design files, builds the providers,
 * and fills two parallel lists, m_oDataFieldNames and m_aoDataProvider, so that field i belongs to
 * provider i. Open then maps each field name to a column of the header row from GetFieldHeaders.
 * It validates the whole file, collects the errors from all rows into one exception, and only
 * after that passes the file name to the base class. GetEnumerator walks the rows again: each
 * provider may add an extra column, blank sys_RespStatus and sys_DataSource cells get default
 * codes, rows are re-verified, and each mapped CSV value is converted with CsvValueToDatValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

using LumenWorks.Framework.IO.Csv;

namespace BRASATEC.ZaldeVia
{
    public class CAccumulatePnpData : CAccumulateCsvFiles
    {
        /// <summary>
        /// One provider per exercise, CBC exercises first, then CVA, then MaxDiff, as built by
        /// PrepPnpDataProviders; every per-row step loops over them in this order.
        /// </summary>
        private IProvidePnpData[] m_aoPnpDataProviders;
        /// <summary>
        /// Column index in the header row for each entry of m_oDataFieldNames; set in Open and read
        /// again in GetEnumerator as indexes into raw CSV records.
        /// </summary>
        private CLongArray m_oColNums;
        /// <summary>
        /// Parallel to m_oDataFieldNames: entry i is the provider that named field i, so Verify and
        /// CsvValueToDatValue for a field go to its owner; a provider naming three fields appears
        /// three times in a row.
        /// </summary>
        private List<IProvidePnpData> m_aoDataProvider;
        /// <summary>
        /// Every field name the providers expect in the CSV file, concatenated in provider order; a
        /// name given by two providers stays as two separate entries.
        /// </summary>
        private List<string> m_oDataFieldNames;

        /// <summary>
        /// Both answer types are handed to each provider's Initialize in PrepPnpDataProviders, so
        /// they must be set before PrepAccumulate is called.
        /// </summary>
        public ECvaPaperAndPencilAnswerType.Enum CvaAnswerType { get; set; }
        public EMaxdiffPaperAndPencilAnswerType.Enum MaxDiffAnswerType { get; set; }

        /// <summary>
        /// Also used as the opening words of the messages DesignFilesExist shows when a design file
        /// is missing.
        /// </summary>
        public override string AccumulateFeature
        {
            get
            {
                return "Accumulate Paper and Pencil Data";
            }
        }

        //*********************************************************************
        /// <summary>
        /// Prepare to read CSV file.  All exercises in the study that are allowed
        /// to be accumulated must produce IProvideCsvData providers.
        /// </summary>
        //*********************************************************************
        public override bool PrepAccumulate()
        {
            // Stops before any provider is built when a required design file is missing; the user
            // has already been shown a message box in that case.
            if (!DesignFilesExist())
            {
                return false;
            }
            if (!PrepPnpDataProviders())
            {
                return false;
            }

            // Both parallel lists are rebuilt from scratch, so calling PrepAccumulate again does
            // not append to an earlier run.
            m_oDataFieldNames = new List<string>();
            m_aoDataProvider = new List<IProvidePnpData>();
            foreach (IProvidePnpData oDataProvider in m_aoPnpDataProviders)
            {
                List<string> oAccumNames = oDataProvider.NamesInAccumulateFile();
                int lCountBefore = m_oDataFieldNames.Count;
                m_oDataFieldNames.AddRange(oAccumNames);
                int lCountAfter = m_oDataFieldNames.Count;
                // Keeps the lists aligned: for a provider returning names X and Y after 4 existing
                // names, entries 4 and 5 of m_aoDataProvider get that provider, while a provider
                // returning no names adds nothing.
                if (lCountAfter > lCountBefore)
                {
                    for (int j = lCountBefore; j < lCountAfter; j++)
                    {
                        m_aoDataProvider.Add(oDataProvider);
                    }
                }
            }
            return true;
        }

        //*********************************************************************
        /// <summary>
        /// Get headers from CSV file and from accumulate providers.
        /// </summary>
        /// <returns></returns>
        //*********************************************************************
        public override string[] GetFieldHeaders()
        {
            // Starts from the header row held by CsvReader, so the reader must already be open;
            // Open and GetEnumerator both depend on this list having the same order.
            List<string> lstFields = new List<string>(CsvReader.GetFieldHeaders());
            string strName = "";
            string strValue = "";
            foreach (IProvidePnpData oProvider in m_aoPnpDataProviders)
            {
                // PrepRespondent comes before AdditionalData so each provider can report the name
                // of its extra column; an empty name means the provider adds no column.
                oProvider.PrepRespondent();
                oProvider.AdditionalData(ref strName, ref strValue);
                if (strName != "")
                {
                    lstFields.Add(strName);
                }
            }
            // The two sys_ columns are appended only when the file lacks them (compared ignoring
            // case), so GetEnumerator always finds slots for them; e.g. headers [id,
            // sys_RespStatus] with no extras become [id, sys_RespStatus, sys_DataSource].
            if (!lstFields.Exists(x => x.Equals("sys_RespStatus", StringComparison.OrdinalIgnoreCase)))
            {
                lstFields.Add("sys_RespStatus");
            }
            if (!lstFields.Exists(x => x.Equals("sys_DataSource", StringComparison.OrdinalIgnoreCase)))
            {
                lstFields.Add("sys_DataSource");
            }
            return lstFields.ToArray();
        }

        //*********************************************************************
        /// <summary>
        /// After accumulate data source (file) is decided, open the resource in
        /// read only mode and verify all data.
        /// </summary>
        /// <param name="strFileName">accumulate CSV file</param>
        //*********************************************************************
        public override void Open(string strFileName)
        {
            // Releases any reader left from earlier use before opening the new file.
            if (CsvReader != null)
            {
                CsvReader.Dispose();
            }
            // Opens read-only while letting other processes keep the file open for reading or
            // writing; the true arguments make StreamReader detect the encoding from a byte order
            // mark and make CsvReader treat the first row as headers.
            CsvReader = new CsvReader(new StreamReader(File.Open(strFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), true), true);

            //open files

            try
            {
                // One slot per expected field, filled from the header row and kept for
                // GetEnumerator.
                m_oColNums = new CLongArray();
                m_oColNums.SetSize(m_oDataFieldNames.Count);

                // Extra provider and sys_ columns are appended after the CSV columns, so an index
                // found here for a real CSV column equals its position in each raw record.
                string[] astrAccumHeaders = GetFieldHeaders();

                string strError = null;
                string strReason = null;

                // make sure field names are in the csv file
                for (int i = 0; i < m_oDataFieldNames.Count; i++)
                {
                    // Case-insensitive lookup; a missing field ends Open at once with a message
                    // naming it, before any row is read.
                    m_oColNums[i] = Array.FindIndex(astrAccumHeaders,
                        x => x.Equals(m_oDataFieldNames[i], StringComparison.OrdinalIgnoreCase));
                    if (m_oColNums[i] == -1)
                    {
                        throw new Exception(
                            "The file" + "\x0d\x0a\x0d\x0a" + strFileName +
                            "\x0d\x0a\x0d\x0a" + "does not contain a field named '" + m_oDataFieldNames[i] +
                            "' in the header row.  This field is required to accumulate the data.  If you would like to create a file with all expected fields in the header row, click on \"Create Accumulated Data Template File\" under the \"Field\" menu.");
                    }
                }

                // verify csv file
                StringBuilder oErrorMessage = new StringBuilder();
                int lLineNum = 1;

                // start-end time
                int lStartTimeIdx = Array.FindIndex(astrAccumHeaders,
                    x => x.Equals("sys_StartTime", StringComparison.OrdinalIgnoreCase));
                int lEndTimeIdx = Array.FindIndex(astrAccumHeaders,
                    x => x.Equals("sys_EndTime", StringComparison.OrdinalIgnoreCase));
                var aoTimeColumns = new[] {
                    Tuple.Create(lStartTimeIdx, "sys_StartTime"),
                    Tuple.Create(lEndTimeIdx, "sys_EndTime")
                };

                // Every row is checked and its messages are collected instead of thrown, so the
                // user sees every bad line in one report.
                foreach (var astrRecord in CsvReader) // rows
                {
                    lLineNum++;
                    // Each provider is reset for the new respondent before any of its fields are
                    // verified.
                    foreach (IProvidePnpData oDataProvider in m_aoPnpDataProviders)
                    {
                        oDataProvider.PrepRespondent();
                    }
                    bool bError = false;
                    for (int i = 0; i < m_oDataFieldNames.Count; i++)
                    {
                        // A row too short to reach the column is reported as a missing value, and
                        // the rest of that row's fields are skipped.
                        if (m_oColNums[i] >= astrRecord.Length)
                        {
                            oErrorMessage.Append("\x0d\x0a\x0d\x0a");
                            oErrorMessage.Append("No value exists in the field '" + m_oDataFieldNames[i] + "' on line " + lLineNum + ".");
                            bError = true;
                            break;
                        }

                        // The owning provider judges the value; on failure its reason is added to
                        // the report and later fields on the row are not checked.
                        if (!m_aoDataProvider[i].Verify(m_oDataFieldNames[i], astrRecord[m_oColNums[i]], ref strReason))
                        {
                            oErrorMessage.Append("\x0d\x0a\x0d\x0a");
                            oErrorMessage.Append("An invalid value exists in the field '" + m_oDataFieldNames[i] + "' on line " + lLineNum + ".  " + strReason);
                            bError = true;
                            break;
                        }
                    }
                    // Whole-row checks run only when every field passed, letting each provider
                    // reject the respondent through FinishRespondentVerify; an empty string means
                    // no error.
                    if (!bError)
                    {
                        foreach (IProvidePnpData oDataProvider in m_aoPnpDataProviders)
                        {
                            oDataProvider.FinishRespondentVerify(ref strError);
                            if (strError != "")
                            {
                                oErrorMessage.Append("\x0d\x0a\x0d\x0a");
                                oErrorMessage.Append("Invalid data exists on line " + lLineNum + ".  " + strError);
                                bError = true;
                                break;
                            }
                        }
                    }
                    // A present time column must be non-blank and parseable by DateTime.TryParse
                    // under the current culture; only the first bad time on a row is reported.
                    if (!bError)
                    {
                        foreach (var oTimeColumn in aoTimeColumns)
                        {
                            if (oTimeColumn.Item1 != -1)
                            {
                                if (String.IsNullOrWhiteSpace(astrRecord[oTimeColumn.Item1]))
                                {
                                    oErrorMessage.Append("\x0d\x0a\x0d\x0a");
                                    oErrorMessage.Append("No value exists in the field '" + oTimeColumn.Item2 + "' on line " + lLineNum + ".");
                                    break;
                                }

                                DateTime oTime;
                                if (!DateTime.TryParse(astrRecord[oTimeColumn.Item1], out oTime))
                                {
                                    oErrorMessage.Append("\x0d\x0a\x0d\x0a");
                                    oErrorMessage.Append("An invalid value exists in the field '" + oTimeColumn.Item2 + "' on line " + lLineNum + ".  Invalid date format.");
                                    break;
                                }
                            }
                        }
                    }
                }
                // Any collected message aborts Open with all errors joined, each preceded by a
                // blank line.
                if (oErrorMessage.Length > 0)
                {
                    throw new Exception(oErrorMessage.ToString());
                }
            }
            finally
            {
                // The reader used for validation is disposed whether or not validation threw.
                if (CsvReader != null)
                {
                    CsvReader.Dispose();
                }
            }
            // Reached only when every check passed; any exception above skips handing the file to
            // the base class.
            base.Open(strFileName);
        }

        //*********************************************************************
        /// <summary>
        /// Enumerates rows of csv file line by line.
        /// </summary>
        /// <returns>Current line enumerator</returns>
        //*********************************************************************
        public override IEnumerator<string[]> GetEnumerator()
        {
            string strName = null;
            string strValue = null;
            string strReason = null;

            // Maps each lower-cased header to its column; GetFieldHeaders also resets the
            // providers and appends the extra columns, so the map covers every output cell. Two
            // headers equal apart from case would make Add throw.
            var astrAccumHeaders = GetFieldHeaders();
            Dictionary<string, int> anNameToIdx = new Dictionary<string, int>();
            foreach (var strHeader in astrAccumHeaders)
            {
                anNameToIdx.Add(strHeader.ToLower(), anNameToIdx.Count);
            }
            // The using block disposes the reader's enumerator even when the caller stops early or
            // a row throws.
            using (var csvReaderEnumerator = CsvReader.GetEnumerator())
            {
                // "yield return" wants to be in the root loop
                while (csvReaderEnumerator.MoveNext())
                {
                    string[] astrRecord = csvReaderEnumerator.Current;
                    string[] astrNewRecord = astrRecord;
                    // Sizes the output row to the full header list; cells past the CSV values
                    // start as null and are filled below.
                    Array.Resize(ref astrNewRecord, anNameToIdx.Count);
                    // For each respondent, every provider is reset and may supply one extra value,
                    // written to the column GetFieldHeaders added for it.
                    foreach (IProvidePnpData oDataProvider in m_aoPnpDataProviders)
                    {
                        //prepare for this line in csv file
                        oDataProvider.PrepRespondent();

                        //handle additional data
                        oDataProvider.AdditionalData(ref strName, ref strValue);
                        if (strName != "")
                        {
                            astrNewRecord[anNameToIdx[strName.ToLower()]] = strValue;
                        }
                    }
                    // Default codes are filled only when the row left the cell blank: the string 5
                    // for sys_RespStatus and 3 for sys_DataSource.
                    if (String.IsNullOrWhiteSpace(astrNewRecord[anNameToIdx["sys_RespStatus".ToLower()]]))
                    {
                        astrNewRecord[anNameToIdx["sys_RespStatus".ToLower()]] = 5.ToString();
                    }
                    if (String.IsNullOrWhiteSpace(astrNewRecord[anNameToIdx["sys_DataSource".ToLower()]]))
                    {
                        astrNewRecord[anNameToIdx["sys_DataSource".ToLower()]] = 3.ToString();
                    }

                    //make sure record is ok
                    if (m_oDataFieldNames
                        .Where(
                            (t, i) => !m_aoDataProvider[i].Verify(t, astrRecord[m_oColNums[i]], ref strReason))
                        .Any())
                    {
                        // Repeats the per-field Verify from Open. The Where index i pairs each
                        // name with its provider and column, Any stops at the first failure, and
                        // that field's reason is thrown, ending the enumeration.
                        throw new Exception(strReason);
                    }
                    // FinishRespondentVerify runs after the field checks, as in Open; a non-empty
                    // reason ends the enumeration with an exception.
                    foreach (IProvidePnpData oDataProvider in m_aoPnpDataProviders)
                    {
                        oDataProvider.FinishRespondentVerify(ref strReason);
                        if (strReason != "")
                        {
                            throw new Exception(strReason);
                        }
                    }
                    //write record
                    for (int i = 0; i < m_oDataFieldNames.Count; i++)
                    {
                        // Converts each raw CSV value through its owning provider and writes it at
                        // the field's header position; e.g. a field at column 7 gets
                        // CsvValueToDatValue applied to astrRecord[7].
                        strValue = m_aoDataProvider[i].CsvValueToDatValue(m_oDataFieldNames[i], astrRecord[m_oColNums[i]]);
                        astrNewRecord[anNameToIdx[m_oDataFieldNames[i].ToLower()]] = strValue;
                    }
                    // Each yielded row has one cell per header returned by GetFieldHeaders.
                    yield return astrNewRecord;
                }
            }
        }

        //*****************************************************************************
        /// <summary>
        /// Make sure designs exist for CBC, CVA, and MaxDiff exercises.
        /// </summary>
        /// <returns></returns>
        //*****************************************************************************
        private bool DesignFilesExist()
        {
            // Checks CBC, then CVA, then MaxDiff exercises, showing a message box and returning
            // false at the first exercise whose design file is missing.
            try
            {
                for (int i = 0; i < CGlobalVariables.Singleton.Study.CBCManager.Count; i++)
                {
                    // A CBC exercise needs a design file only when it has random choice tasks;
                    // each CVA and MaxDiff exercise needs one unconditionally.
                    if (
                        CGlobalVariables.Singleton.Study.CBCManager.GetExercise(i).GetNumChoiceTasks(
                            EQuestionType.Enum.CBC_RANDOM_TASK, null) > 0)
                    {
                        if (
                            !File.Exists(
                                FileMethods.BuildFilename(EPath.Enum.STUDY, true, "",
                                    CGlobalVariables.Singleton.Study.CBCManager.GetExercise(i).DesignFileNameSuffix, "")))
                        {
                            MessageBox.Show(
                                AccumulateFeature + " is not available because a design file for the CBC exercise named '" +
                                CGlobalVariables.Singleton.Study.CBCManager.GetExercise(i).Name +
                                "' does not exist.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return false;
                        }
                    }
                }
                for (int i = 0; i < CGlobalVariables.Singleton.Study.CVAManager.Count; i++)
                {
                    if (
                        !File.Exists(
                            FileMethods.BuildFilename(EPath.Enum.STUDY, true, "",
                                CGlobalVariables.Singleton.Study.CVAManager.GetExercise(i).DesignFileNameSuffix, "")))
                    {
                        MessageBox.Show(
                            AccumulateFeature + " is not available because a design file for the CVA exercise named '" +
                            CGlobalVariables.Singleton.Study.CVAManager.GetExercise(i).Name +
                            "' does not exist.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                }

                for (int i = 0; i < CGlobalVariables.Singleton.Study.MaxDiffManager.Count; i++)
                {
                    if (
                        !File.Exists(
                            FileMethods.BuildFilename(EPath.Enum.STUDY, true, "",
                                CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(i).DesignFileNameSuffix,
                                "")))
                    {
                        MessageBox.Show(
                            AccumulateFeature +
                            " is not available because a design file for the MaxDiff exercise named '" +
                            CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(i).Name + "' does not exist.",
                            "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                // Any exception raised while checking is reported with a generic message and
                // treated as a failed check.
                MessageBox.Show("An error has occurred while checking if design files exist.", "BRASATEC Web",
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
        }

        //*****************************************************************************
        /// <summary>
        /// Load PnP providers.  Counts on the fact that all PnP providers actually
        /// apply to the study.
        /// </summary>
        /// <returns></returns>
        //*****************************************************************************
        private bool PrepPnpDataProviders()
        {
            try
            {
                // Sized to one provider per exercise across the three managers; lIndex fills it in
                // CBC, CVA, MaxDiff order with no gaps.
                int lProviderCount = CGlobalVariables.Singleton.Study.CBCManager.Count +
                                     CGlobalVariables.Singleton.Study.CVAManager.Count +
                                     CGlobalVariables.Singleton.Study.MaxDiffManager.Count;
                m_aoPnpDataProviders = new IProvidePnpData[lProviderCount];
                int lIndex = 0;
                IProvidePnpData oDataProvider;
                for (int i = 0; i < CGlobalVariables.Singleton.Study.CBCManager.Count; i++)
                {
                    oDataProvider = new CAccumulateCbcPnpData();
                    ((CAccumulateCbcPnpData)oDataProvider).Exercise = CGlobalVariables.Singleton.Study.CBCManager.GetExercise(i);
                    m_aoPnpDataProviders[lIndex] = oDataProvider;
                    lIndex++;
                }
                for (int i = 0; i < CGlobalVariables.Singleton.Study.CVAManager.Count; i++)
                {
                    oDataProvider = new CAccumulateCvaPnpData();
                    ((CAccumulateCvaPnpData)oDataProvider).Exercise = CGlobalVariables.Singleton.Study.CVAManager.GetExercise(i);
                    m_aoPnpDataProviders[lIndex] = oDataProvider;
                    lIndex++;
                }
                for (int i = 0; i < CGlobalVariables.Singleton.Study.MaxDiffManager.Count; i++)
                {
                    oDataProvider = new CAccumulateMaxDiffPnpData();
                    ((CAccumulateMaxDiffPnpData)oDataProvider).Exercise = CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(i);
                    m_aoPnpDataProviders[lIndex] = oDataProvider;
                    lIndex++;
                }

                // Initialize runs only after all providers exist, each getting the same two answer
                // types.
                foreach (IProvidePnpData providePnpData in m_aoPnpDataProviders)
                {
                    providePnpData.Initialize(CvaAnswerType, MaxDiffAnswerType);
                }

                return true;
            }
            catch (Exception exc)
            {
                // Any failure, including one from Initialize, shows the exception message and
                // returns false, so PrepAccumulate stops.
                MessageBox.Show("An error occurred while preparing to read the data files: \n\n" + exc.Message,
                    "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
        }
    }
}
