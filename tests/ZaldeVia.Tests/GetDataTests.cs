using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using BRASATEC.ZaldeVia.Data;
using Xunit;

namespace ZaldeVia.Tests
{
    /// <summary>
    /// Field > Get Data (Data Management's Get Data tab) from the web server, from a CAPI station's data file and
    /// from paper-and-pencil CSV files, and Field > Create Paper &amp; Pencil Interviews, on a new study "gd".
    /// </summary>
    public class GetDataTests : IDisposable
    {
        private readonly string m_strFolder;
        private readonly CStudy m_oStudy;
        private readonly List<string> m_oBoxes = new List<string>();

        public GetDataTests()
        {
            m_strFolder = Path.Combine(Path.GetTempPath(), "zvgd" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(m_strFolder);
            CGlobalVariables.Singleton.EventManager = new CEventManager();
            CGlobalVariables.Singleton.RecentlyUsedMenuManager = new CRecentlyUsedMenuManager();
            CGlobalVariables.Singleton.LicenseManager = new CLicenseManager();
            m_oStudy = new CStudy();
            m_oStudy.Setup(EStudyMode.Enum.NORMAL);
            CGlobalVariables.Singleton.Study = m_oStudy;
            m_oStudy.NewStudy(Path.Combine(m_strFolder, "gd.brasatec"));
        }

        public void Dispose()
        {
            CGlobalVariables.Singleton.Study = null;
            Directory.Delete(m_strFolder, true);
        }

        /// <summary>
        /// The user's side of the windows that open while a handler runs: the file dialog gets strFile and
        /// is answered Open, a message box's text is kept in m_oBoxes and it is answered with its first button.
        /// </summary>
        private EventHandler User(string strFile)
        {
            return (s, e) =>
            {
                foreach (Form oForm in Application.OpenForms.Cast<Form>().Where(f => f.Visible).ToList())
                {
                    FieldInfo fiText = oForm.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    List<Control> oControls = All(oForm).ToList();
                    if (fiText != null)
                    {
                        m_oBoxes.Add((string)fiText.GetValue(oForm));
                        oControls.OfType<Button>().First().PerformClick();
                    }
                    else if (oForm.GetType().Name == "DialogForm")
                    {
                        oControls.OfType<ComboBox>().First(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown).Text = strFile;
                        oControls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
                    }
                }
            };
        }

        private static IEnumerable<Control> All(Control oParent)
        {
            return oParent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// Data Management opened on Get Data with the method (0 web server, 1 CAPI, 3 paper and pencil) and the
        /// answer type strAnswers when given, its Get Data button pressed; strFile is picked in the file dialog.
        /// Returns the tab's log.
        /// </summary>
        private string GetData(int lMethod, string strFile, string strAnswers = null)
        {
            EventHandler oUser = User(strFile);
            Application.Idle += oUser;
            try
            {
                using (var oForm = new DataManagementForm { AccumulateMethod = lMethod })
                {
                    oForm.Show();
                    if (strAnswers != null)
                    {
                        All(oForm).OfType<ComboBox>().First(c => c.Items.Contains(strAnswers)).SelectedItem = strAnswers;
                    }
                    All(oForm).OfType<Button>().First(b => b.Text == "Get Data...").PerformClick();
                    return All(oForm).OfType<TextBox>().First(t => t.Multiline).Text;
                }
            }
            finally
            {
                Application.Idle -= oUser;
            }
        }

        private static string Value(long lRespNum, string strColumn)
        {
            using (RespondentsDataTable oData = RespondentsDataTable.GetRespondentsDataTable())
            {
                return oData.SelectRespondent(lRespNum).GetString(strColumn);
            }
        }

        /// <summary>
        /// The numeric question Age added, then Test Survey starts the local web server on the study's test copy.
        /// Returns the test copy's address.
        /// </summary>
        private string StartTestSurvey()
        {
            m_oStudy.QuestionManager.Add(new CNumericQuestion { Name = "Age" });
            CGlobalVariables.Singleton.FormSettings.Load();
            EventHandler oUser = User("");
            Application.Idle += oUser;
            GlobalMethods.MenuTestTestSurvey(false);
            Application.Idle -= oUser;
            return "http://localhost:" + CGlobalVariables.Singleton.LocalWebPortNumber + "/gd/";
        }

        /// <summary>
        /// Test Survey answered twice in the local web server, then Get Data from the test copy's admin module.
        /// The numeric question's column is typed as its upload symbol (int), so filters compare numbers.
        /// </summary>
        [Fact]
        public void GetDataFromTheWebServerBringsTheSurveysRespondents()
        {
            string strSurvey = StartTestSurvey();
            try
            {
                using (var oBrowser = new WebClient())
                {
                    foreach (string strAge in new[] { "31", "47" })
                    {
                        string strPage = oBrowser.DownloadString(strSurvey + "survey.pl");
                        while (!strPage.Contains("zv_finished"))
                        {
                            oBrowser.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                            strPage = oBrowser.UploadString(strSurvey + "survey.pl", "Age=" + strAge + "&" + String.Join("&",
                                Regex.Matches(strPage, "name=\"(zv_resp|zv_page)\" value=\"(\\d+)\"").Cast<Match>().Select(m => m.Groups[1].Value + "=" + m.Groups[2].Value)));
                        }
                    }
                }
                m_oStudy.DownloadData.AdminModuleURL = strSurvey + "admin.pl";
                // A longer download of the study left in the temp folder is written over.
                File.WriteAllText(Path.Combine(Path.GetTempPath(), "gd_data.csv"), "sys_RespNum,sys_RespStatus\r\n" + String.Concat(Enumerable.Range(1, 100).Select(i => i + ",5\r\n")));

                string strLog = GetData(0, "");

                Assert.Equal("gd_data.csv: 2 respondent(s)", strLog);
                Assert.Equal(new[] { 1L, 2L }, RespondentsDataTable.GetRespondentsDataTable().RespondentNumbers.OrderBy(n => n));
                Assert.Equal("47", Value(2, "Age"));
                using (RespondentsDataTable oData = RespondentsDataTable.GetRespondentsDataTable())
                {
                    Assert.Equal(typeof(long), oData.Schema.Columns["Age"].DataType);
                }
            }
            finally
            {
                GlobalMethods.StopApache();
                Directory.Delete(Path.Combine(CGlobalVariables.Singleton.ApachePath, "gd"), true);
            }
        }

        /// <summary>
        /// An admin module with three data tables is downloaded table by table and merged: a respondent missing
        /// from the second table gets empty fields there and keeps the third table's answers in their columns.
        /// </summary>
        [Fact]
        public void GetDataFromTheWebServerMergesARespondentMissingFromATable()
        {
            string strSurvey = StartTestSurvey();
            try
            {
                using (var oDatabase = new SQLiteConnection("Data Source=" + Path.Combine(CGlobalVariables.Singleton.ApachePath, "gd", "admin", "gd.sqlite")))
                using (SQLiteCommand oCommand = oDatabase.CreateCommand())
                {
                    oDatabase.Open();
                    oCommand.CommandText = "CREATE TABLE gd_data1 (sys_RespNum INTEGER, sys_RespStatus INTEGER, Age INTEGER);"
                        + "CREATE TABLE gd_data2 (sys_RespNum INTEGER, Q2 TEXT); CREATE TABLE gd_data3 (sys_RespNum INTEGER, Q3 TEXT);"
                        + "CREATE TABLE gd_clists (sys_RespNum INTEGER, name TEXT, value TEXT);"
                        + "INSERT INTO gd_data1 VALUES (1, 5, 31), (2, 5, 47); INSERT INTO gd_data2 VALUES (1, 'a'); INSERT INTO gd_data3 VALUES (1, 'b'), (2, 'c');";
                    oCommand.ExecuteNonQuery();
                }
                m_oStudy.DownloadData.AdminModuleURL = strSurvey + "admin.pl";

                string strLog = GetData(0, "");

                Assert.Equal("gd_combined_data.csv: 2 respondent(s)", strLog);
                Assert.Equal(new[] { "47", "", "c" }, new[] { "Age", "Q2", "Q3" }.Select(c => Value(2, c)));
            }
            finally
            {
                GlobalMethods.StopApache();
                Directory.Delete(Path.Combine(CGlobalVariables.Singleton.ApachePath, "gd"), true);
            }
        }

        /// <summary>
        /// An admin module that answers the download (of all data, or of its first table of three) with a page
        /// saying the session has expired instead of a file: Get Data fails and shows that page.
        /// </summary>
        [Theory]
        [InlineData(1)]
        [InlineData(3)]
        public void GetDataFromTheWebServerFailsOnAPageInsteadOfAFile(int lTables)
        {
            string strSurvey = StartTestSurvey();
            string strFolder = Path.Combine(CGlobalVariables.Singleton.ApachePath, "gd");
            try
            {
                // A copy of admin.pl keeps its permission to run; the login lists lTables data tables.
                File.Copy(Path.Combine(strFolder, "admin.pl"), Path.Combine(strFolder, "expired_admin.pl"));
                File.WriteAllLines(Path.Combine(strFolder, "expired_admin.pl"), new[]
                {
                    "#!/usr/bin/perl",
                    "read(STDIN, my $body, $ENV{CONTENT_LENGTH});",
                    "print qq{Content-Type: text/html\\r\\n\\r\\n};",
                    "if ($body =~ /hid_page=advanced/) {",
                    "    print q{<input type='hidden' name='hid_session' value='1'>}, map { qq{<span id='download_data${_}_table'></span>} } 1 .. " + lTables + ";",
                    "} else {",
                    "    print q{<html><body>Your session has expired.</body></html>};",
                    "}",
                });
                m_oStudy.DownloadData.AdminModuleURL = strSurvey + "expired_admin.pl";

                string strLog = GetData(0, "");

                Assert.Equal("Getting the data failed.", strLog);
                Assert.Contains(m_oBoxes, s => s.Contains("Your session has expired."));
            }
            finally
            {
                GlobalMethods.StopApache();
                Directory.Delete(strFolder, true);
            }
        }

        /// <summary>
        /// A CAPI station's data file (admin/STUDY.sqlite, as the survey stores it; here made by Generate Data)
        /// accumulated through Field > Accumulate CAPI Data Files.
        /// </summary>
        [Fact]
        public void AccumulateCapiDataReadsTheStationsSqliteFile()
        {
            m_oStudy.QuestionManager.Add(new CNumericQuestion { Name = "Age" });
            var oStation = new CTestManager();
            oStation.TestStudy(null, null, m_oStudy, 3, new Dictionary<string, List<string>>());
            string strFile = Path.Combine(m_strFolder, "station1.sqlite");
            File.Copy(Path.Combine(oStation.StudyPath, "admin", "gd.sqlite"), strFile);
            Directory.Delete(oStation.StudyPath, true);

            string strLog = GetData(1, strFile);

            Assert.Equal("station1.csv: 3 respondent(s)", strLog);
            Assert.InRange(int.Parse(Value(3, "Age")), 0, 100);
        }

        /// <summary>
        /// A station's data file read through the program's SQLite reader (CSQLiteDatabase, as Generate Data reads
        /// it) with a select that renames a column and one that counts: the results carry those names.
        /// </summary>
        [Fact]
        public void SqliteSelectNamesAliasedAndComputedColumns()
        {
            m_oStudy.QuestionManager.Add(new CNumericQuestion { Name = "Age" });
            var oStation = new CTestManager();
            oStation.TestStudy(null, null, m_oStudy, 3, new Dictionary<string, List<string>>());
            string strFile = Path.Combine(m_strFolder, "station1.sqlite");
            File.Copy(Path.Combine(oStation.StudyPath, "admin", "gd.sqlite"), strFile);
            Directory.Delete(oStation.StudyPath, true);
            Type oType = typeof(CTestManager).Assembly.GetType("BRASATEC.ZaldeVia.CSQLiteDatabase");
            object oDatabase = Activator.CreateInstance(oType, true);
            oType.GetMethod("Connect").Invoke(oDatabase, new object[] { strFile, true });
            try
            {
                var oRenamed = (DataTable)oType.GetMethod("Select").Invoke(oDatabase, new object[] { "`sys_RespNum` AS resp, `Age` FROM `gd_data1` ORDER BY resp" });
                var oCount = (DataTable)oType.GetMethod("Select").Invoke(oDatabase, new object[] { "count(*) AS n FROM `gd_data1`" });

                Assert.Equal(new[] { "resp", "Age" }, oRenamed.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(new[] { 1L, 2L, 3L }, oRenamed.Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r["resp"])));
                Assert.Equal(3L, Convert.ToInt64(oCount.Rows[0]["n"]));
            }
            finally
            {
                oType.GetMethod("Close").Invoke(oDatabase, null);
            }
        }

        /// <summary>
        /// Two stations' files of one base name are each read, not the last one twice.
        /// </summary>
        [Fact]
        public void AccumulateCapiDataReadsStationFilesOfOneName()
        {
            m_oStudy.QuestionManager.Add(new CNumericQuestion { Name = "Age" });
            foreach (var oCopy in new[] { Tuple.Create(3, "gd.sqlite"), Tuple.Create(2, "gd.db") })
            {
                var oStation = new CTestManager();
                oStation.TestStudy(null, null, m_oStudy, oCopy.Item1, new Dictionary<string, List<string>>());
                File.Copy(Path.Combine(oStation.StudyPath, "admin", "gd.sqlite"), Path.Combine(m_strFolder, oCopy.Item2));
                Directory.Delete(oStation.StudyPath, true);
            }

            string strLog = GetData(1, "\"gd.sqlite\" \"gd.db\"");

            Assert.Equal("gd.csv: 3 respondent(s)\ngd.csv: 2 respondent(s)", strLog);
        }

        /// <summary>
        /// A MaxDiff exercise "fruit" on Apple, Banana, Cherry, Date: best and worst, two sets of three items,
        /// two versions, its design file as CMaxDiffDesignFile reads it (version 1: {1,2,3} {2,3,4}; version 2:
        /// {4,3,1} {1,2,4}).
        /// </summary>
        private CMaxDiffExercise AddMaxDiffExercise()
        {
            var oList = new CPredefinedList("fruitlist");
            foreach (string strItem in new[] { "Apple", "Banana", "Cherry", "Date" })
            {
                oList.Add(new CListItem { Text = strItem });
            }
            m_oStudy.ListManager.Add(oList);
            var oExercise = new CMaxDiffExercise { Name = "fruit", ListName = "fruitlist", ExerciseId = m_oStudy.MaxDiffManager.GetNextExerciseId(), MaxDiffResponseType = EMaxdiffResponses.Enum.BEST_AND_WORST };
            oExercise.DesignParams.NumItems = 4;
            oExercise.DesignParams.NumItemsPerSet = 3;
            oExercise.DesignParams.NumVersions = 2;
            string strError = "";
            m_oStudy.NameManager.AddNameNoVerify(oExercise.Name, ENameType.Enum.EXERCISE, ref strError);
            m_oStudy.MaxDiffManager.Add(oExercise);
            m_oStudy.MaxDiffManager.SetQuestions("fruit", 2, 0);

            var oFile = new UTF8File.CoBinaryFile();
            oFile.Create(m_oStudy.Path + "\\" + m_oStudy.Name + oExercise.DesignFileNameSuffix);
            foreach (int i in new[] { 1, oExercise.ExerciseId, (int)oExercise.DesignParams.DesignId, 1 })
            {
                oFile.WriteInt(i);
            }
            oFile.WriteByte(1);
            foreach (int i in new[] { 2, 2, 3, 0, 1, 2, 1, 2, 3, 3, 2, 0, 0, 1, 3 })
            {
                oFile.WriteShort((short)i);
            }
            oFile.Close();
            return oExercise;
        }

        /// <summary>
        /// Paper-and-pencil answers given as positions in the set: the data gets the design id and the item
        /// numbers; a position past the set's size is reported and nothing is accumulated.
        /// </summary>
        [Fact]
        public void AccumulatePaperAndPencilMaxDiffTurnsPositionsIntoItemNumbers()
        {
            CMaxDiffExercise oExercise = AddMaxDiffExercise();
            string strHeader = "sys_RespNum,sys_MXDVersion_fruit,fruit_1_b,fruit_1_w,fruit_2_b,fruit_2_w\n";
            string strFile = Path.Combine(m_strFolder, "pnp.csv");
            File.WriteAllText(strFile, strHeader + "101,1,1,3,2,1\n102,2,1,2,3,1\n");

            Assert.Equal("pnp.csv: 2 respondent(s)", GetData(3, strFile));
            Assert.Equal("MXD1_" + oExercise.DesignParams.DesignId + "_1", Value(101, "sys_MXDDesignID_fruit"));
            Assert.Equal(new[] { "1", "3", "3", "2" }, new[] { "fruit_1_b", "fruit_1_w", "fruit_2_b", "fruit_2_w" }.Select(c => Value(101, c)));
            Assert.Equal(new[] { "4", "3", "4", "1" }, new[] { "fruit_1_b", "fruit_1_w", "fruit_2_b", "fruit_2_w" }.Select(c => Value(102, c)));

            File.WriteAllText(strFile, strHeader + "103,1,4,3,2,1\n");
            Assert.Equal("Getting the data failed.", GetData(3, strFile));
            Assert.Contains(m_oBoxes, s => s.Contains("An invalid value exists in the field 'fruit_1_b' on line 2."));
        }

        /// <summary>
        /// A worst-only MaxDiff exercise: its questions' variables are the worst answers the survey collects.
        /// </summary>
        [Fact]
        public void WorstOnlyMaxDiffQuestionsNameTheirWorstAnswers()
        {
            AddMaxDiffExercise().MaxDiffResponseType = EMaxdiffResponses.Enum.WORST_ONLY;

            Assert.Equal(new[] { "fruit_1_w", "fruit_2_w" }, m_oStudy.QuestionManager.GetQuestionSymbols(m_oStudy.ListManager));
        }

        /// <summary>
        /// A skip whose logic reads a worst-only MaxDiff question's worst answer passes Check for Errors.
        /// </summary>
        [Fact]
        public void SkipOnWorstOnlyMaxDiffAnswerPassesCheckForErrors()
        {
            AddMaxDiffExercise().MaxDiffResponseType = EMaxdiffResponses.Enum.WORST_ONLY;
            var oQuestion = new CNumericQuestion { Name = "Age" };
            oQuestion.Skips.Add(new CSkip { SkipFrom = "Age", SkipType = ESkipType.Enum.PRE_SKIP, SkipToType = ESkipToType.Enum.NEXT_QUESTION, Logic = "fruit_1_w = 1" });
            m_oStudy.QuestionManager.Add(oQuestion);

            m_oStudy.StudyVerify(out CVerifyResultCollection oResults);
            Assert.DoesNotContain(oResults, r => r.ErrorMessage.Contains("fruit_1_w"));
        }

        /// <summary>
        /// Paper-and-pencil answers of a best-only exercise given as item numbers: an item not shown in its set
        /// is reported and nothing is accumulated.
        /// </summary>
        [Fact]
        public void AccumulatePaperAndPencilBestOnlyItemNumbersMustBeInTheSet()
        {
            CMaxDiffExercise oExercise = AddMaxDiffExercise();
            oExercise.MaxDiffResponseType = EMaxdiffResponses.Enum.BEST_ONLY;
            string strFile = Path.Combine(m_strFolder, "pnp.csv");
            File.WriteAllText(strFile, "sys_RespNum,sys_MXDVersion_fruit,fruit_1_b,fruit_2_b\n101,1,4,2\n");

            Assert.Equal("Getting the data failed.", GetData(3, strFile, "MaxDiff answers: item numbers"));
            Assert.Contains(m_oBoxes, s => s.Contains("The value for fruit_1_b was not an item number in that set."));
        }

        /// <summary>
        /// A MaxDiff .cho export of set 1's best and worst and set 2's best only (Export tab) gives each
        /// respondent three tasks, as it writes.
        /// </summary>
        [Fact]
        public void MaxDiffChoExportCountsTheTasksItWrites()
        {
            AddMaxDiffExercise();
            string strFile = Path.Combine(m_strFolder, "pnp.csv");
            File.WriteAllText(strFile, "sys_RespNum,sys_MXDVersion_fruit,fruit_1_b,fruit_1_w,fruit_2_b,fruit_2_w\n101,1,1,3,2,1\n");
            GetData(3, strFile);

            using (var oForm = new DataManagementForm { SelectedTab = 4 })
            {
                oForm.Show();
                DataManagementTests.Field<TextBox>(oForm, "Job name:").Text = "All";
                DataManagementTests.Press(oForm, "Add Job");
                DataManagementTests.Field<ComboBox>(oForm, "Kind:").SelectedIndex = (int)EExportJobType.Enum.MXD;
                DataManagementTests.Field<ComboBox>(oForm, "Exercise or loop:").SelectedItem = "fruit";
                DataManagementTests.Field<TextBox>(oForm, "Export name:").Text = "fruit";
                DataManagementTests.Check(DataManagementTests.Field<CheckedListBox>(oForm, "Fields:"), "sys_MXDDesignID_fruit", "sys_MXDVersion_fruit", "fruit_1_b", "fruit_1_w", "fruit_2_b");
                DataManagementTests.Press(oForm, "Add Export");
                DataManagementTests.Press(oForm, "Export");
            }

            Assert.StartsWith("101 0 3 3 0", File.ReadAllText(Path.Combine(m_strFolder, "All", "fruit", "fruit.cho")));
        }

        /// <summary>
        /// Create Paper &amp; Pencil Interviews' dialog on the exercise's subset of the study, as frmStudy makes it:
        /// each version's file lists the items of each set from the design file.
        /// </summary>
        [Fact]
        public void PaperAndPencilInterviewsShowEachSetsItems()
        {
            CMaxDiffExercise oExercise = AddMaxDiffExercise();
            CStudy oSubset = m_oStudy.GetPreviewClone();
            oSubset.Name = m_oStudy.Name;
            oSubset.MaxDiffManager.Add(oExercise.Clone());
            string strFolder = Path.Combine(m_strFolder, "Paper-and-Pencil", "fruit");
            EventHandler oUser = User("");
            Application.Idle += oUser;
            try
            {
                using (var oDialog = new dlgCreatePaperAndPencilInterviews { NumberOfVersions = 2, OutputFolder = strFolder, ExerciseName = "fruit", StudyName = "gd", Study = oSubset })
                {
                    oDialog.Show();
                    All(oDialog).OfType<Button>().First(b => b.Text == "Create").PerformClick();
                }
            }
            finally
            {
                Application.Idle -= oUser;
            }

            string strVersion2 = File.ReadAllText(Path.Combine(strFolder, "gd_fruit_Version2.txt"));
            Assert.Matches("fruit_1\\s+=+\\s+1\tDate \\(item 4\\)\\s+2\tCherry \\(item 3\\)\\s+3\tApple \\(item 1\\)", strVersion2);
            Assert.Matches("fruit_2\\s+=+\\s+1\tApple \\(item 1\\)\\s+2\tBanana \\(item 2\\)\\s+3\tDate \\(item 4\\)", strVersion2);
        }
    }
}
