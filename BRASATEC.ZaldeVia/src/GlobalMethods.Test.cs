using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The study window's Test menu. Test Survey and the admin module use a test copy of the study
    /// in the local web server's folder (ApachePath\STUDY, served at localhost on LocalWebPortNumber);
    /// Generate Data uses CTestManager's test copy in the temp folder, whose answers Download Data
    /// brings into the study's data and Reset removes again. A test copy holds the survey runtime's
    /// scripts (SurveyRuntime\*.pl beside the program) and the questionnaire, admin\STUDY_qst.cgi
    /// (its list names in admin\STUDY_lists.txt).
    /// </summary>
    public static partial class GlobalMethods
    {
        private const string SurveyRuntimeFolder = "SurveyRuntime";

        /// <summary>
        /// A test copy's questionnaire is written anew each time, so its layout version is the first,
        /// and so is its password version when the study has no password fields.
        /// </summary>
        private const string TestLayoutVersion = "1";
        private const string TestPasswordVersion = "1";

        /// <summary>
        /// The test manager of the last Generate Data; it knows where the generated answers are.
        /// </summary>
        private static CTestManager s_oTestManager;

        public static void PrepareTestStudyFolder(IReporter oMeter, CStudy oStudy, string strStudyPath)
        {
            PrepareTestStudyFolder(oMeter, oStudy, strStudyPath, false);
        }

        /// <summary>
        /// Creates the folder (keeping answers already stored in it), copies the survey runtime's
        /// scripts into it and writes the questionnaire into its admin folder.
        /// </summary>
        private static void PrepareTestStudyFolder(IReporter oMeter, CStudy oStudy, string strStudyPath, bool bForCapi)
        {
            if (oMeter != null)
            {
                oMeter.SendMessage("Writing the questionnaire");
            }
            string strAdminPath = Path.Combine(strStudyPath, "admin");
            Directory.CreateDirectory(strAdminPath);
            foreach (string strScript in Directory.GetFiles(Path.Combine(CGlobalVariables.Singleton.ApplicationPath, SurveyRuntimeFolder), "*.pl"))
            {
                File.Copy(strScript, Path.Combine(strStudyPath, Path.GetFileName(strScript)), true);
            }
            // The password file (admin\STUDY_pwds.cgi) is written first; its hash is the questionnaire's password version.
            string strPasswordVersion = oStudy.PasswordManager.UploadPasswords(strAdminPath);
            using (CQstWriter oWriter = new CQstWriter())
            {
                oWriter.WriteQst(oStudy, Path.Combine(strAdminPath, oStudy.Name + "_qst.cgi"), bForCapi, TestLayoutVersion, strPasswordVersion != "" ? strPasswordVersion : TestPasswordVersion);
            }
            // The questionnaire's list section holds the lists in the study's order without their
            // names, which questions use; the survey runtime reads the names from this file.
            File.WriteAllLines(Path.Combine(strAdminPath, oStudy.Name + "_lists.txt"), Enumerable.Range(0, oStudy.ListManager.Count).Select(i => oStudy.ListManager[i].Name));
            // The exercises' design files (STUDY_CBC1_7.cgi and the like) go beside it, where the survey reads its tasks;
            // a test clone's folder (ACBC Test Design) is never made, and its ACBC exercise has no design file.
            foreach (string strDesign in Directory.Exists(oStudy.Path) ? Directory.GetFiles(oStudy.Path, oStudy.Name + "_*.cgi") : new string[0])
            {
                File.Copy(strDesign, Path.Combine(strAdminPath, Path.GetFileName(strDesign)), true);
            }
        }

        /// <summary>
        /// Serves a test copy of the study from the local web server and opens its first page,
        /// with the study's test settings, in the default browser.
        /// </summary>
        public static void MenuTestTestSurvey(bool bForCapi)
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            PrepareTestStudyFolder(null, oStudy, Path.Combine(CGlobalVariables.Singleton.ApachePath, oStudy.Name), bForCapi);
            OpenLocalWebPage(oStudy, "survey.pl?zv_test=" + Uri.EscapeDataString(oStudy.RunSurveyOptions.ToPerlTestModeSettings()));
        }

        /// <summary>
        /// Edits the study's test settings first; Cancel tests nothing.
        /// </summary>
        public static void MenuTestTestSurveyWithOptions(frmStudy oForm, bool bForCapi)
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            CRunSurveyOptions oOptions = oStudy.RunSurveyOptions.Clone();
            if (!ShowTestSettingsDialog(oForm, "Test Survey Settings", oOptions))
            {
                return;
            }
            oStudy.RunSurveyOptions = oOptions;
            new CStudyFile().Save(oStudy.Filename, oStudy);
            MenuTestTestSurvey(bForCapi);
        }

        /// <summary>
        /// Opens the admin module of the study's test copy (written first when missing).
        /// </summary>
        public static void MenuTestAdminModule(bool bForCapi)
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            string strFolder = Path.Combine(CGlobalVariables.Singleton.ApachePath, oStudy.Name);
            if (!File.Exists(Path.Combine(strFolder, "admin.pl")))
            {
                PrepareTestStudyFolder(null, oStudy, strFolder, bForCapi);
            }
            OpenLocalWebPage(oStudy, "admin.pl");
        }

        /// <summary>
        /// Generates the data-generator settings' number of respondents into the test copy, with
        /// the settings' defined values when they are used, and reports what it made.
        /// </summary>
        public static void MenuTestGenerateData(frmStudy oForm)
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            CDataGeneratorSettings oSettings = oStudy.DataGeneratorSettings;
            Dictionary<string, List<string>> oFieldLogic = oSettings.UseDefinedValues
                ? CDataGeneratorFieldLogic.ValuesToLogic(oSettings.DefinedValues, ScriptMethods.GetAuthoringVariableSymbolTable())
                : new Dictionary<string, List<string>>();
            CTestManager oTestManager = new CTestManager();
            Cursor oCursor = oForm.Cursor;
            try
            {
                oForm.Cursor = Cursors.WaitCursor;
                oTestManager.TestStudy(oForm, null, oStudy, oSettings.TotalRespondents, oFieldLogic);
                s_oTestManager = oTestManager;
                if (!string.IsNullOrWhiteSpace(oTestManager.Errors))
                {
                    MessageBox.Show(oForm, "Errors while generating data:\n\n" + oTestManager.Errors, "Generate Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                int iCount = oTestManager.GetTestData(oStudy.Name).Rows.Count;
                MessageBox.Show(oForm, string.Format("The test copy in\n\n{0}\n\nholds {1} respondent(s).", oTestManager.StudyPath, iCount), "Generate Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(oForm, "Unable to generate data.\n\n" + ex.Message, "Generate Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                oForm.Cursor = oCursor;
            }
        }

        /// <summary>
        /// Reads the generated answers into the study's data: new variables become columns, and a
        /// respondent already there under the same number is replaced.
        /// </summary>
        public static void MenuTestDownloadData(frmStudy oForm)
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            if (s_oTestManager == null || !Directory.Exists(s_oTestManager.StudyPath))
            {
                MessageBox.Show(oForm, "There is no test data. Generate data first (Test > Generate Data).", "Download Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            try
            {
                DataTable oTestData = s_oTestManager.GetTestData(oStudy.Name);
                UseStudyData(oData =>
                {
                    HashSet<string> oColumns = new HashSet<string>(oData.ColumnNames, StringComparer.OrdinalIgnoreCase);
                    foreach (DataColumn oColumn in oTestData.Columns)
                    {
                        if (!oColumns.Contains(oColumn.ColumnName))
                        {
                            oData.AddColumn(new DataColumn(oColumn.ColumnName, oColumn.DataType), oColumn.ColumnName.StartsWith("sys_") ? RespondentsDataTable.VariableType.AutoField : RespondentsDataTable.VariableType.Collected);
                        }
                    }
                    long[] alRespNums = oTestData.Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["sys_RespNum"])).ToArray();
                    HashSet<long> oExisting = new HashSet<long>(oData.RespondentNumbers);
                    oData.DeleteRespondents(alRespNums.Where(oExisting.Contains).ToArray());
                    oData.BeginBulkInsertRespondent();
                    foreach (DataRow oRow in oTestData.Rows)
                    {
                        string[] astrValues = new string[oData.ColumnCount];
                        foreach (DataColumn oColumn in oData.Schema.Columns)
                        {
                            // The study's data keeps a yes/no answer (an ACBC screener) as 1 or 0.
                            object oValue = oTestData.Columns.Contains(oColumn.ColumnName) ? oRow[oColumn.ColumnName] : "";
                            astrValues[Convert.ToInt32(oColumn.ExtendedProperties["data_index"])] = Convert.ToString(oValue is bool ? Convert.ToInt32(oValue) : oValue);
                        }
                        oData.AddRespondent(Convert.ToInt64(oRow["sys_RespNum"]), astrValues);
                    }
                    oData.EndBulkInsertRespondent();
                    oData.Commit();
                });
                MessageBox.Show(oForm, string.Format("{0} test respondent(s) downloaded into the study's data.", oTestData.Rows.Count), "Download Data", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(oForm, "Unable to download the test data.\n\n" + ex.Message, "Download Data", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Deletes the test copies, and the generated respondents that were downloaded into the
        /// study's data.
        /// </summary>
        public static void MenuTestReset(frmStudy oForm)
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            if (MessageBox.Show(oForm, "Delete the test copies of the study and the test respondents in its data?", "Reset", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            try
            {
                if (s_oTestManager != null && Directory.Exists(s_oTestManager.StudyPath) && File.Exists(RespondentsDataTable.GetDataTableFileName()))
                {
                    long[] alRespNums = s_oTestManager.GetTestData(oStudy.Name).Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["sys_RespNum"])).ToArray();
                    UseStudyData(oData =>
                    {
                        HashSet<long> oExisting = new HashSet<long>(oData.RespondentNumbers);
                        oData.DeleteRespondents(alRespNums.Where(oExisting.Contains).ToArray());
                    });
                }
                s_oTestManager = null;
                foreach (string strFolder in new[] { Path.Combine(Path.GetTempPath(), oStudy.Name), Path.Combine(CGlobalVariables.Singleton.ApachePath, oStudy.Name) })
                {
                    if (Directory.Exists(strFolder))
                    {
                        Directory.Delete(strFolder, true);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(oForm, "Unable to reset the test data.\n\n" + ex.Message, "Reset", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Edits the study's data-generator settings.
        /// </summary>
        public static void MenuTestSettings(frmStudy oForm)
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            CDataGeneratorSettings oSettings = oStudy.DataGeneratorSettings.Clone();
            if (ShowTestSettingsDialog(oForm, "Data Generator Settings", oSettings))
            {
                oStudy.DataGeneratorSettings = oSettings;
                new CStudyFile().Save(oStudy.Filename, oStudy);
            }
        }

        /// <summary>
        /// Runs oAction on the study's data: the open data table when there is one (refreshing its
        /// views afterwards), otherwise the data file, opened for the action.
        /// </summary>
        private static void UseStudyData(Action<RespondentsDataTable> oAction)
        {
            RespondentsDataTable oActive = RespondentsDataTable.ActiveRespondentsDataTable;
            if (oActive != null)
            {
                oAction(oActive);
                oActive.FireAllDataUpdate();
                return;
            }
            using (RespondentsDataTable oData = RespondentsDataTable.GetRespondentsDataTable())
            {
                oAction(oData);
            }
        }

        /// <summary>
        /// Starts the local web server and opens a page of the study's test copy in the default
        /// browser.
        /// </summary>
        private static void OpenLocalWebPage(CStudy oStudy, string strPage)
        {
            StartApache(string.Empty);
            string strUrl = string.Format("http://localhost:{0}/{1}/{2}", CGlobalVariables.Singleton.LocalWebPortNumber, Uri.EscapeDataString(oStudy.Name), strPage);
            string strError = ShellExecute("open", strUrl, ProcessWindowStyle.Normal);
            if (strError != "")
            {
                MessageBox.Show("Unable to open " + strUrl + "\n\n" + strError, "Test Survey", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shows oSettings' properties for editing; true when the user pressed OK.
        /// </summary>
        private static bool ShowTestSettingsDialog(IWin32Window oOwner, string strCaption, object oSettings)
        {
            using (Form oDialog = new Form { Text = strCaption, ClientSize = new Size(420, 380), FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent })
            {
                Button cmdOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(250, 348), Size = new Size(75, 23) };
                Button cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(333, 348), Size = new Size(75, 23) };
                PropertyGrid oGrid = new PropertyGrid { SelectedObject = oSettings, Location = new Point(12, 12), Size = new Size(396, 326), ToolbarVisible = false };
                oDialog.Controls.AddRange(new Control[] { oGrid, cmdOK, cmdCancel });
                oDialog.AcceptButton = cmdOK;
                oDialog.CancelButton = cmdCancel;
                return oDialog.ShowDialog(oOwner) == DialogResult.OK;
            }
        }
    }
}
