using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BRASATEC.MaxDiffDesign;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    /// <summary>
    /// The survey runtime stand-in (SurveyRuntime/survey.pl) answered by Test > Generate Data on a new
    /// study "sr" of the study window.
    /// </summary>
    public class SurveyRuntimeTests : IDisposable
    {
        private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "zvsr" + Guid.NewGuid().ToString("N").Substring(0, 8));
        private readonly frmZaldeVia m_oMain;
        private readonly CStudy m_oStudy;

        public SurveyRuntimeTests()
        {
            Directory.CreateDirectory(m_strFolder);
            CGlobalVariables.Singleton.LicenseManager = new CLicenseManager();
            CGlobalVariables.Singleton.EventManager = new CEventManager();
            CGlobalVariables.Singleton.RecentlyUsedMenuManager = new CRecentlyUsedMenuManager();
            m_oMain = CGlobalVariables.Singleton.FrmApp = new frmZaldeVia();
            m_oMain.Show();
            m_oMain.NewStudy(Path.Combine(m_strFolder, "sr.brasatec"));
            m_oStudy = CGlobalVariables.Singleton.Study;
            m_oStudy.DataGeneratorSettings.TotalRespondents = 5;
        }

        public void Dispose()
        {
            m_oMain.Close();
            m_oMain.Dispose();
            CGlobalVariables.Singleton.FrmApp = null;
            CGlobalVariables.Singleton.Study = null;
            Directory.Delete(m_strFolder, true);
            if (Directory.Exists(Path.Combine(Path.GetTempPath(), "sr")))
            {
                Directory.Delete(Path.Combine(Path.GetTempPath(), "sr"), true);
            }
        }

        /// <summary>
        /// Test > Generate Data, then Test > Download Data into the study's data; the messages shown are closed.
        /// </summary>
        private string GenerateAndDownload()
        {
            return AnalysisRunTests.CloseMessages(() =>
            {
                GlobalMethods.MenuTestGenerateData(m_oStudy.StudyForm);
                GlobalMethods.MenuTestDownloadData(m_oStudy.StudyForm);
            }, f => false);
        }

        /// <summary>
        /// survey.pl of the test copy in strFolder, run as a CGI process that writes its page to its output.
        /// </summary>
        private static ProcessStartInfo Survey(string strFolder)
        {
            return new ProcessStartInfo("perl", "survey.pl") { WorkingDirectory = strFolder, UseShellExecute = false, RedirectStandardOutput = true };
        }

        /// <summary>
        /// The generated ages stay within the question's range; a posted 150 is refused with the
        /// questionnaire's message, and the page is shown again.
        /// </summary>
        [Fact]
        public void NumericAnswersStayWithinTheTaggedRange()
        {
            m_oStudy.QuestionManager.Add(new CNumericQuestion { Name = "Age", MinValue = "18", MaxValue = "65" });
            m_oStudy.DataGeneratorSettings.TotalRespondents = 20;
            var oTest = new CTestManager();
            oTest.TestStudy(null, null, m_oStudy, 20, new Dictionary<string, List<string>>());
            Assert.All(oTest.GetTestData("sr").Rows.Cast<DataRow>(), r => Assert.InRange(Convert.ToDouble(r["Age"]), 18, 65));

            var oSurvey = Survey(oTest.StudyPath);
            oSurvey.EnvironmentVariables["QUERY_STRING"] = "zv_resp=1&zv_page=2&Age=150";
            string strPage = Process.Start(oSurvey).StandardOutput.ReadToEnd();
            Assert.Contains("The response must be between 18 and 65.", strPage);
            Assert.Contains("name=\"zv_page\" value=\"2\"", strPage);
        }

        /// <summary>
        /// Respondents starting at the same time (Field > Generate Data's simultaneous respondents) once the
        /// questionnaire has gained a question each get the first page: one adds its column, the others find it.
        /// </summary>
        [Fact]
        public void RespondentsStartingTogetherEachGetTheFirstPage()
        {
            m_oStudy.QuestionManager.Add(new CNumericQuestion { Name = "Age", MinValue = "18", MaxValue = "65" });
            string strPath = Path.Combine(Path.GetTempPath(), "sr");
            GlobalMethods.PrepareTestStudyFolder(null, m_oStudy, strPath);
            var oSurvey = Survey(strPath);
            Process.Start(oSurvey).StandardOutput.ReadToEnd();
            m_oStudy.QuestionManager.Add(new CNumericQuestion { Name = "Income", MinValue = "0", MaxValue = "9" });
            GlobalMethods.PrepareTestStudyFolder(null, m_oStudy, strPath);
            Process[] aoSurveys;
            using (var oDatabase = new SQLiteConnection("Data Source=" + Path.Combine(strPath, "admin", "sr.sqlite")))
            {
                // Another writer holds the data file until they have all started.
                oDatabase.Open();
                new SQLiteCommand("BEGIN IMMEDIATE", oDatabase).ExecuteNonQuery();
                aoSurveys = Enumerable.Range(0, 4).Select(i => Process.Start(oSurvey)).ToArray();
                Thread.Sleep(1000);
                new SQLiteCommand("COMMIT", oDatabase).ExecuteNonQuery();
            }
            Assert.All(aoSurveys, p => Assert.Contains("name=\"zv_resp\"", p.StandardOutput.ReadToEnd()));
        }

        /// <summary>
        /// Survey Settings' browser title and submit button text are each page's title and button.
        /// </summary>
        [Fact]
        public void PagesTakeTheBrowserTitleAndSubmitButtonText()
        {
            m_oStudy.QuestionManager.Add(new CNumericQuestion { Name = "Age", MinValue = "18", MaxValue = "65" });
            m_oStudy.FormatSettings.BrowserTitle = "Shoe survey";
            m_oStudy.FormatSettings.NavButtonStyle = ESubmitStyle.Enum.TEXT;
            m_oStudy.FormatSettings.SubmitButtonText = "Continue";
            var oTest = new CTestManager();
            oTest.TestStudy(null, null, m_oStudy, 1, new Dictionary<string, List<string>>());

            var oSurvey = Survey(oTest.StudyPath);
            string strPage = Process.Start(oSurvey).StandardOutput.ReadToEnd();
            Assert.Contains("<title>Shoe survey</title>", strPage);
            Assert.Contains("<input type=\"submit\" value=\"Continue\">", strPage);
        }

        /// <summary>
        /// Exercises made as Write Questionnaire makes them, with what their designers give: a CBC
        /// exercise "shoes" (Brand A/B, Color Red/Blue, two concepts a task) with its design imported,
        /// a MaxDiff exercise "fruit" of four items three a set with its design generated, an ACBC
        /// exercise "cars" on the attribute list Brand, Color. The
        /// generated answers feed CBC counts, ACBC counts and MaxDiff logit.
        /// </summary>
        [Fact]
        public void GeneratedExerciseAnswersFeedTheAnalyses()
        {
            string strError = "";
            var oCbc = new CCbcExercise { Name = "shoes", ExerciseId = m_oStudy.CBCManager.GetNextExerciseId(), NumDesigns = 2, ConceptsPerTask = 2 };
            string[][] aLevels = { new[] { "Brand", "A", "B" }, new[] { "Color", "Red", "Blue" } };
            for (int a = 0; a < 2; a++)
            {
                oCbc.AttManager.Add(new CAttribute { Text = aLevels[a][0] });
                foreach (string strLevel in aLevels[a].Skip(1))
                {
                    oCbc.AttManager.AddLevel(new CLevel { Text = strLevel }, a);
                }
            }
            m_oStudy.NameManager.AddNameNoVerify(oCbc.Name, ENameType.Enum.EXERCISE, ref strError);
            m_oStudy.CBCManager.Add(oCbc);
            oCbc.SetChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, 2, -1);
            string strCsv = Path.Combine(m_strFolder, "shoes.csv");
            File.WriteAllLines(strCsv, new[] { "1,1,1,1,1", "1,1,2,2,2", "1,2,1,1,2", "1,2,2,2,1", "2,1,1,2,1", "2,1,2,1,2", "2,2,1,2,2", "2,2,2,1,1" });
            int lRandom, lFixed;
            new CCBCDesignFile().ImportDesignFile(strCsv, false, true, false, Path.Combine(m_oStudy.Path, m_oStudy.Name + oCbc.DesignFileNameSuffix), oCbc, out lRandom, out lFixed);

            var oFruit = new CPredefinedList("fruitlist");
            foreach (string strItem in new[] { "Apple", "Banana", "Cherry", "Date" })
            {
                oFruit.Add(new CListItem { Text = strItem });
            }
            m_oStudy.ListManager.Add(oFruit);
            var oMaxDiff = new CMaxDiffExercise { Name = "fruit", ListName = "fruitlist", ExerciseId = m_oStudy.MaxDiffManager.GetNextExerciseId() };
            oMaxDiff.DesignParams.NumItems = 4;
            oMaxDiff.DesignParams.NumItemsPerSet = 3;
            m_oStudy.NameManager.AddNameNoVerify(oMaxDiff.Name, ENameType.Enum.EXERCISE, ref strError);
            m_oStudy.MaxDiffManager.Add(oMaxDiff);
            m_oStudy.MaxDiffManager.SetQuestions("fruit", 4, m_oStudy.QuestionManager.Count);
            new CMaxDiffDesigner().WriteDesignFile(Path.Combine(m_oStudy.Path, m_oStudy.Name + oMaxDiff.DesignFileNameSuffix), oMaxDiff, 4);

            CAcbcExercise oAcbc = AnalysisRunTests.NewCarsExercise(m_oStudy, new[] { "brands", "A", "B" }, new[] { "colors", "Red", "Blue" });
            m_oStudy.NameManager.AddNameNoVerify(oAcbc.Name, ENameType.Enum.EXERCISE, ref strError);
            m_oStudy.AcbcManager.Add(oAcbc);
            m_oStudy.AcbcManager.UpdateQuestionList(oAcbc, m_oStudy.QuestionManager.Count);

            string strMessages = GenerateAndDownload();

            Assert.Contains("5 test respondent(s) downloaded", strMessages);
            strMessages = AnalysisRunTests.Run(new CCBCCounts(), EAnalysisSettings.Enum.CBC_COUNTS, "Compute");
            strMessages += AnalysisRunTests.Run(new CAcbcCountsReport(), EAnalysisSettings.Enum.ACBC_COUNTS_REPORT, "Compute", m_oStudy.AcbcManager, m_oStudy.AcbcManager);
            strMessages += AnalysisRunTests.Run(new CMaxDiffScoresLogit(), EAnalysisSettings.Enum.MAXDIFF_LOGIT, "Calculate", m_oStudy.MaxDiffManager, m_oStudy.MaxDiffAnaManager);
            foreach (string strReport in new[] { "shoes_counts/shoes_counts_report.xlsx", "cars_counts/cars_counts_report.xlsx", "fruit_scores_logit/fruit_scores_logit_report.xlsx" })
            {
                Assert.True(File.Exists(Path.Combine(m_strFolder, strReport)), strReport + strMessages);
            }
        }

        /// <summary>
        /// ACBC screen > Test Design of the exercise, as the user clicks it on the Design tab; the
        /// messages shown are closed.
        /// </summary>
        private static string TestDesign(CAcbcExercise oAcbc)
        {
            EventHandler oUser = null;
            oUser = (s, e) =>
            {
                Form oDlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text.StartsWith("ACBC Exercise Settings"));
                if (oDlg != null)
                {
                    Application.Idle -= oUser;
                    ((TabControl)oDlg.Controls.Find("tabSettings", true)[0]).SelectedTab = (TabPage)oDlg.Controls.Find("_tabSettings_Tab4", true)[0];
                    ((Button)oDlg.Controls.Find("cmdTestDesign", true)[0]).PerformClick();
                    oDlg.Close();
                }
            };
            Application.Idle += oUser;
            string strMessages = AnalysisRunTests.CloseMessages(() => GlobalMethods.ShowAcbcSettingsDlg(oAcbc.ExerciseId), f => f is TextProgressForm || f.Text.StartsWith("ACBC Exercise Settings"));
            Application.Idle -= oUser;
            return strMessages;
        }

        /// <summary>
        /// ACBC screen > Test Design on an ACBC exercise "cars" (Brand A/B/C, Color Red/Blue/Green) made as
        /// Write Questionnaire makes it: its five test respondents answer the survey stand-in and the design
        /// report is written from their answers, with no message shown; its Level Counts sheet has each level's
        /// label over its counts and each respondent's minimum count beside them.
        /// </summary>
        [Fact]
        public void AcbcTestDesignReportsOnItsTestRespondents()
        {
            CAcbcExercise oAcbc = AnalysisRunTests.NewCarsExercise(m_oStudy, new[] { "brands", "A", "B", "C" }, new[] { "colors", "Red", "Blue", "Green" });
            foreach (CAcbcAttribute oAttribute in oAcbc.AttributeListManager.Attributes)
            {
                oAttribute.LevelPrices = new List<string> { "0", "0", "0" };
            }
            oAcbc.DesignParams.MaxAttsToVary = 2;
            oAcbc.DesignParams.IncludeBYOInTournament = false;
            oAcbc.TestDesignSettings.Respondents = 5;
            m_oStudy.AcbcManager.Add(oAcbc);
            m_oStudy.AcbcManager.UpdateQuestionList(oAcbc, m_oStudy.QuestionManager.Count);

            string strMessages = TestDesign(oAcbc);

            Assert.Equal("", strMessages);
            // Level Counts: each level's column under its label, right of the minimum, which is the least of the row's counts.
            NPOI.SS.UserModel.ISheet oCounts = AnalysisRunTests.OpenSheet(Path.Combine(m_strFolder, "cars_testdesign", "cars_testdesign.xlsx"));
            Assert.Equal(new[] { "Respondent Number", "Minimum Times Any Level Shown", "A", "B", "C", "Red", "Blue", "Green", "" }, Enumerable.Range(0, 9).Select(c => AnalysisRunTests.Cell(oCounts, 4, c)));
            for (int r = 5; r < 10; r++)
            {
                Assert.Equal(Enumerable.Range(2, 6).Min(c => double.Parse(AnalysisRunTests.Cell(oCounts, r, c))).ToString(), AnalysisRunTests.Cell(oCounts, r, 1));
            }
        }

        /// <summary>
        /// The exercise "cars" with a price row (Brand A/B/C priced 0/1000/2000, Color Red/Blue/Green
        /// 0/100/200, base price 10000, varied 30% below to 30% above, rounded to 100): Test Design reports
        /// on its test respondents with their prices counted in the four bands of the variation, and
        /// generated answers feed ACBC Counts (Prices sheet) and monotone regression.
        /// </summary>
        [Fact]
        public void AcbcSummedPriceIsShownStoredAndAnalysed()
        {
            CAcbcExercise oAcbc = AnalysisRunTests.NewCarsExercise(m_oStudy, new[] { "brands", "A", "B", "C" }, new[] { "colors", "Red", "Blue", "Green" });
            m_oStudy.ListManager.GetParentListByName("carattributes").Add(new CListItem { Text = "Price" });
            ((CAcbcAttribute)oAcbc.AttributeListManager.Attributes[0]).LevelPrices = new List<string> { "0", "1000", "2000" };
            ((CAcbcAttribute)oAcbc.AttributeListManager.Attributes[1]).LevelPrices = new List<string> { "0", "100", "200" };
            oAcbc.AttributeListManager.Attributes.Add(new CBaseAttribute { AttributeType = EAttributeType.Enum.SUMMED_PRICE });
            CSummedPricing oPricing = oAcbc.AttributeListManager.SummedPricing;
            oPricing.BasePrice = "10000";
            oPricing.PriceRounding = "100";
            oAcbc.DesignParams.MaxAttsToVary = 2;
            oAcbc.TestDesignSettings.Respondents = 5;
            string strError = "";
            m_oStudy.NameManager.AddNameNoVerify(oAcbc.Name, ENameType.Enum.EXERCISE, ref strError);
            m_oStudy.AcbcManager.Add(oAcbc);
            m_oStudy.AcbcManager.UpdateQuestionList(oAcbc, m_oStudy.QuestionManager.Count);

            Assert.Equal("", TestDesign(oAcbc));
            NPOI.SS.UserModel.ISheet oCounts = AnalysisRunTests.OpenSheet(Path.Combine(m_strFolder, "cars_testdesign", "cars_testdesign.xlsx"));
            // The price's counts: its four bands of variation, each of the 32 concepts (8 screeners of 4) in one.
            Assert.Equal(new[] { "-30% to -15%", "-15% to 0%", "0% to 15%", "15% to 30%" }, Enumerable.Range(8, 4).Select(c => AnalysisRunTests.Cell(oCounts, 4, c)));
            for (int r = 5; r < 10; r++)
            {
                Assert.Equal(32, Enumerable.Range(8, 4).Sum(c => int.Parse(AnalysisRunTests.Cell(oCounts, r, c))));
            }

            string strMessages = GenerateAndDownload();
            strMessages += AnalysisRunTests.Run(new CAcbcCountsReport(), EAnalysisSettings.Enum.ACBC_COUNTS_REPORT, "Compute", m_oStudy.AcbcManager, m_oStudy.AcbcManager);
            strMessages += AnalysisRunTests.Run(new CAcbcMonoReg(), EAnalysisSettings.Enum.ACBC_MONOREG, "Calculate", m_oStudy.AcbcManager, m_oStudy.AcbcManager);
            Assert.True(File.Exists(Path.Combine(m_strFolder, "cars_monoreg", "cars_monoreg.hbu")), strMessages);
        }
    }
}
