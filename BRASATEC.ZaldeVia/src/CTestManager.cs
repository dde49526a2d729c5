/*
 * Rebuilds a test copy of a study under the temp folder, fills it with generated respondent data,
 * and reads that data back. TestStudy sets StudyPath and the reporter used by the private Send and
 * CheckCancel helpers, so it must run before GetTestData or GetDesignLogData on the same instance.
 * Before rebuilding, it backs up any existing questionnaire and SQLite file. If the rebuilt
 * questionnaire carries the same check field, the old database is restored and only the missing
 * respondents are generated. Engine errors are copied into Errors, which also makes TestStudy
 * delete the generated files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;

using System.IO;
using System.Diagnostics;

namespace BRASATEC.ZaldeVia
{
    public class CTestManager
    {
        public string StudyPath { get; private set; }
        /// <summary>
        /// This is set from the engine's event log when a generation run reports errors.
        /// </summary>
        public string Errors { get; private set; }
        private IWin32Window m_oParent;
        /// <summary>
        /// This may be null; every use goes through the helpers that check for it.
        /// </summary>
        private IReporter m_oMeter;

        public CTestManager()
        {
            Errors = "";
            StudyPath = "";
        }

        public void TestStudy(IWin32Window oParent, IReporter oMeter, CStudy oStudy, int respondents, Dictionary<string, List<string>> oFieldLogic)
        {
            m_oParent = oParent;
            m_oMeter = oMeter;
            // Until this is set, StudyPath is empty and the read methods would combine a relative
            // "admin" path.
            StudyPath = Path.Combine(Path.GetTempPath(), oStudy.Name);
            string strOldStudyPath = null;
            string strStudyQuestPath = null;
            // The questionnaire and SQLite paths stay null unless the folder already existed, and
            // the cleanup at the end checks for that.
            string strStudySqliteDbPath = null;

            // This becomes true only when both the questionnaire and the database existed and were
            // copied into the backup folder.
            bool bPreserveData = false;
            try
            {
                if (Directory.Exists(StudyPath))
                {
                    strStudyQuestPath = Path.Combine(StudyPath, "admin", oStudy.Name + "_qst.cgi");
                    strStudySqliteDbPath = Path.Combine(StudyPath, "admin", oStudy.Name + ".sqlite");
                    // The random name keeps the backup apart from the study folder, which is
                    // deleted next.
                    strOldStudyPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    Directory.CreateDirectory(strOldStudyPath);

                    //First copy the qst file and the sqlite file to preserve the data
                    bPreserveData = true;
                    if (File.Exists(strStudyQuestPath))
                        File.Copy(strStudyQuestPath, Path.Combine(strOldStudyPath, oStudy.Name + "_qst.cgi"));
                    else
                        bPreserveData = false;

                    if (bPreserveData && File.Exists(strStudySqliteDbPath))
                    {
                        File.Copy(strStudySqliteDbPath, Path.Combine(strOldStudyPath, oStudy.Name + ".sqlite"));
                    }
                    else
                        bPreserveData = false;

                    // The whole folder is deleted here, which is why the backups must be taken
                    // first.
                    Directory.Delete(StudyPath, true);
                }
            }
            catch (Exception ex)
            {
                // Any failure during backup or deletion is rethrown with the folder path; only the
                // message of the first exception is kept.
                throw new Exception("Unable to delete directory\n\n" + StudyPath + "\n\n" + ex.Message);
            }

            // The new questionnaire is opened at strStudyQuestPath below, so this step must have
            // recreated it.
            GlobalMethods.PrepareTestStudyFolder(oMeter, oStudy, StudyPath);

            if (CheckCancel()) return;

            //If we are saving the data then there is no need to create it
            if (bPreserveData)
            {
                string strOldFile;
                string strNewFile;
                // FileShare.ReadWrite lets both files be opened even if another handle still has
                // them open.
                using (StreamReader srOld = new StreamReader(File.Open(Path.Combine(strOldStudyPath, oStudy.Name + "_qst.cgi"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                using (StreamReader srNew = new StreamReader(File.Open(strStudyQuestPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    //Compare the crc of the *_qst.cgi file to ensure they are the same. if they are not the same we cannot preserver the data and just end up generating it
                    strOldFile = srOld.ReadLine();
                    strNewFile = srNew.ReadLine();
                    // The check value is the fourth comma-separated field of each first line; for
                    // "a,b,c,1234" it is "1234". A first line with fewer than four fields makes
                    // this index throw.
                    string[] oParts = strOldFile.Split(',');
                    string strOldCRC = oParts[3];
                    string[] oParts2 = strNewFile.Split(',');
                    string strNewCRC = oParts2[3];

                    // Different values mean the questionnaire changed, so the freshly prepared
                    // database is kept and all respondents are generated.
                    if (strNewCRC == strOldCRC)
                    {
                        // This overwrites the freshly prepared database with the backup.
                        File.Copy(Path.Combine(strOldStudyPath, oStudy.Name + ".sqlite"), strStudySqliteDbPath, true);
                        CSQLiteDatabase oSqliteDb = new CSQLiteDatabase();

                        //They equal
                        try
                        {
                            oSqliteDb.Connect(strStudySqliteDbPath, true);
                            // Rows in the first data table count as already generated: asking for
                            // 100 with 40 stored leaves 60 to create.
                            int iRespondentsCount = oSqliteDb.SelectAllData().Tables[oStudy.Name + "_data1"].Rows.Count;
                            respondents -= iRespondentsCount;
                        }
                        finally
                        {
                            oSqliteDb.Close();
                        }
                    }
                }
            }

            // The backup folder is removed whether or not its data was restored.
            if (strOldStudyPath != null)
                Directory.Delete(strOldStudyPath, true);

            // Zero or fewer means the restored data already covers the request, so the engine is
            // not run.
            if (respondents > 0)
            {
                GenerateTestData(respondents, oFieldLogic);
            }

            if (!string.IsNullOrWhiteSpace(this.Errors))
            {
                // After errors, the database and questionnaire are deleted, but only when their
                // paths were set, that is, when the study folder existed at the start.
                if (strStudySqliteDbPath != null && File.Exists(strStudySqliteDbPath))
                    File.Delete(strStudySqliteDbPath);

                if (strStudyQuestPath != null && File.Exists(strStudyQuestPath))
                    File.Delete(strStudyQuestPath);
            }
        }

        /// <summary>
        /// Merges the tables &lt;name&gt;_data1, &lt;name&gt;_data2 and so on into one table with
        /// one row per respondent, reporting progress for each column and each row.
        /// </summary>
        public DataTable GetTestData(string strStudyName)
        {
            CSQLiteDatabase oSqliteDb = new CSQLiteDatabase();
            DataTable oData = new DataTable();

            try
            {
                SendTitleMessage("Reading generated data");
                SendProgress(0);

                oSqliteDb.Connect(Path.Combine(StudyPath, "admin", strStudyName + ".sqlite"), true);
                oData.BeginLoadData();
                List<DataColumn> oDataColumns = new List<DataColumn>();
                DataSet oDataSet = oSqliteDb.SelectAllData();
                int numResponse=0;
                // The loop stops at the first gap in the numbering, or after as many indexes as
                // the DataSet has tables.
                for (int i = 1; i <= oDataSet.Tables.Count && oDataSet.Tables.Contains(strStudyName + "_data" + i); ++i)
                {
                    DataTable oTempData = oDataSet.Tables[strStudyName + "_data" + i];
                    // The respondent count is taken from the last table read, so every data table
                    // must hold at least that many rows.
                    numResponse = oTempData.Rows.Count;
                    foreach (DataColumn oDataCol in oTempData.Columns)
                    {
                        SendMessage("Reading data field " + oDataCol.ColumnName);
                        // A column name already seen in an earlier table is skipped, so its values
                        // come from the first table that has it.
                        if (!oData.Columns.Contains(oDataCol.ColumnName))
                        {
                            // The source column is kept because its Table property supplies that
                            // column's values for every row.
                            oDataColumns.Add(oDataCol);
                            oData.Columns.Add(oDataCol.Clone());
                            
                        }
                    }
                }
                // With no data tables, numResponse stays 0 and an empty table is returned.
                for (int r = 0; r < numResponse; ++r)
                {
                    SendMessage("Reading respondent " + (r+1));
                    SendProgress(GlobalMethods.ToPercentage(r + 1, numResponse, 100));
                    
                    DataRow oNewRow = oData.NewRow();
                    oNewRow.BeginEdit();
                    foreach (DataColumn oDataCol in oDataColumns)
                    {
                        // Rows are matched by position: row r of each source table becomes row r
                        // of the result.
                        oNewRow[oDataCol.ColumnName] = oDataCol.Table.Rows[r][oDataCol.ColumnName];
                    }
                    oNewRow.EndEdit();
                    oData.Rows.Add(oNewRow);
                }

                oData.EndLoadData();
            }
            finally
            {
                // The connection is closed even when reading fails; the filled DataTable no longer
                // needs it.
                oSqliteDb.Close();
            }

            return oData;
        }

        public DataTable GetDesignLogData(string strStudyName)
        {
            CSQLiteDatabase oSqliteDb = new CSQLiteDatabase();

            try
            {
                SendTitleMessage("Reading generated data");
                SendProgress(0);

                oSqliteDb.Connect(Path.Combine(StudyPath, "admin", strStudyName + ".sqlite"), true);
                DataSet oDataSet = oSqliteDb.SelectAllData();
                // The table belongs to the in-memory DataSet, so it stays usable after the
                // connection closes in the finally block.
                return oDataSet.Tables[strStudyName + "_design_log"];
            }
            finally
            {
                oSqliteDb.Close();
            }
        }

        #region Generate Data

        /// <summary>
        /// Runs the data generator engine once for the requested number of respondents, with answer
        /// rate 100 and one simultaneous respondent.
        /// </summary>
        private void GenerateTestData(int respondents, Dictionary<string, List<string>> oFieldLogic)
        {
            // Generate Respondent Data

            SendMessage("Generate Data");

            SendMessage("Preparing to generate data");
            // A cancel before or after the engine run deletes the whole study folder.
            if (CheckCancel())
            {
                Directory.Delete(StudyPath, true);
                return;
            }

            CDataGeneratorFieldLogic oDefinedValues = new CDataGeneratorFieldLogic(oFieldLogic);
            CDataGeneratorSettings oSettings = new CDataGeneratorSettings()
            {
                AnswerRate = 100,
                TotalRespondents = respondents,
                SimultaneousRespondents = 1,
            };
            // HtDocsFolder is the temp folder, which is the same parent that StudyPath was built
            // under.
            CDataGeneratorEngine oEngine = new BRASATEC.ZaldeVia.CDataGeneratorEngine
            {
                Progress = m_oMeter,
                Settings = oSettings,
                DefinedValues = oDefinedValues,
                Remote = false,
                Parent = m_oParent,
                HtDocsFolder = Path.GetTempPath(),
            };

            if (CheckCancel())
            {
                oEngine.Canceled = true;
                Directory.Delete(StudyPath, true);
                return;
            }

            oEngine.RunSimple();

            if (oEngine.ContainsErrors)
            {
                // TestStudy checks Errors after this returns and deletes the generated files when
                // it is set.
                this.Errors = oEngine.EventLog;
            }

            if (oEngine.Canceled)
            {
                Directory.Delete(StudyPath, true);
                return;
            }
        }

        #region Send and Check Functions

        private void SendMessage(string msg)
        {
            if (m_oMeter != null)
                m_oMeter.SendMessage(msg);
        }

        private void SendTitleMessage(string msg)
        {
            if (m_oMeter != null)
                m_oMeter.SendTitleMessage(msg);
        }

        private void SendProgress(int progress)
        {
            if (m_oMeter != null)
                m_oMeter.SendProgress(progress);
        }

        /// <summary>
        /// Without a reporter, the run cannot be cancelled.
        /// </summary>
        private bool CheckCancel()
        {
            if (m_oMeter != null)
                return m_oMeter.CheckForCancel();
            return false;
        }

        #endregion

        #endregion

    }
}
