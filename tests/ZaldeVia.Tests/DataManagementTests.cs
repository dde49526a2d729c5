using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using BRASATEC.ZaldeVia.Data;
using Xunit;

namespace ZaldeVia.Tests
{
    /// <summary>
    /// Data Management's Filters, Segments and Weights, Export and Respondents tabs, used as a user does, on
    /// AnalysisRunTests' study "shoes" with four respondents aged 25, 35, 45 and 28; the study is saved after
    /// the dialog as File > Data Management saves it, and opened again.
    /// </summary>
    public class DataManagementTests : IDisposable
    {
        private readonly AnalysisRunTests m_oStudyTests = new AnalysisRunTests();

        public DataManagementTests()
        {
            AnalysisRunTests.WriteData(new[] { "sys_CBCDesignID_shoes", "sys_CBCVersion_shoes", "shoes_Fixed1", "shoes_Fixed2", "Age" },
                new[] { new object[] { 1L, 1L, 1L, 1L, 25L }, new object[] { 1L, 1L, 1L, 1L, 35L }, new object[] { 1L, 1L, 2L, 1L, 45L }, new object[] { 1L, 1L, 1L, 2L, 28L } });
        }

        public void Dispose()
        {
            m_oStudyTests.Dispose();
        }

        internal static IEnumerable<Control> All(Control oParent)
        {
            return oParent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// The control after the label strLabel on the dialog's shown tab.
        /// </summary>
        internal static T Field<T>(DataManagementForm oForm, string strLabel) where T : Control
        {
            Label oLabel = All(oForm.Controls.OfType<TabControl>().Single().SelectedTab).OfType<Label>().First(l => l.Text == strLabel);
            return (T)oLabel.Parent.Controls[oLabel.Parent.Controls.IndexOf(oLabel) + 1];
        }

        /// <summary>
        /// Presses the button strText on the dialog's shown tab; returns the texts of the messages shown.
        /// </summary>
        internal static string Press(DataManagementForm oForm, string strText)
        {
            Button cmdButton = All(oForm.Controls.OfType<TabControl>().Single().SelectedTab).OfType<Button>().First(b => b.Text == strText);
            return AnalysisRunTests.CloseMessages(cmdButton.PerformClick, f => f == oForm);
        }

        /// <summary>
        /// Data Management opened on tab iTab, fUser's work done in it, closed and the study saved as
        /// frmStudy.OpenDataManagementDialog saves it.
        /// </summary>
        private void Dialog(int iTab, Action<DataManagementForm> fUser)
        {
            using (var oForm = new DataManagementForm { SelectedTab = iTab })
            {
                oForm.Show();
                fUser(oForm);
                oForm.Close();
            }
            Assert.True(new CStudyFile().Save(m_oStudyTests.Study.Filename, m_oStudyTests.Study));
        }

        private CStudy Reopen()
        {
            CStudy oStudy = m_oStudyTests.Study;
            oStudy.TearDown();
            var oReopened = new CStudy();
            oReopened.Setup(EStudyMode.Enum.NORMAL);
            CGlobalVariables.Singleton.Study = oReopened;
            oReopened.OpenStudy(oStudy.Filename);
            return oReopened;
        }

        /// <summary>
        /// A filter defined on the Filters tab (Analysis > Filters' tab) is kept with the study, and a wrong
        /// one gets the filter check's message; CBC counts with the filter count only the two respondents
        /// over 30.
        /// </summary>
        [Fact]
        public void FilterDefinedOnFiltersTabLimitsCbcCounts()
        {
            string strMessages = "";
            Dialog(2, oForm =>
            {
                Field<TextBox>(oForm, "Name:").Text = "Older";
                Field<TextBox>(oForm, "Logic:").Text = "Age > 30";
                strMessages += Press(oForm, "Add");
                Field<TextBox>(oForm, "Name:").Text = "Wrong";
                Field<TextBox>(oForm, "Logic:").Text = "Age >";
                strMessages += Press(oForm, "Add");
            });

            Assert.StartsWith("Error: Filter: 'Wrong' - ", strMessages);
            CStudy oStudy = m_oStudyTests.Study;
            Assert.Equal("Age > 30", oStudy.FilterManager.FilterByName("Older").Logic);
            CCbcExercise oExercise = (CCbcExercise)oStudy.CBCManager.GetExercise(0);
            ((CCbcExerciseAna)oStudy.CBCManager.ExerciseAnaById(oExercise.ExerciseId)).Filters.Add("Older");
            strMessages = AnalysisRunTests.Run(new CCBCCounts(), EAnalysisSettings.Enum.CBC_COUNTS, "Compute");
            var oSheet = AnalysisRunTests.OpenSheet(Path.Combine(m_oStudyTests.Folder, "shoes_counts", "shoes_counts_report.xlsx"));
            var oLabels = Enumerable.Range(0, oSheet.LastRowNum + 1).Select(r => AnalysisRunTests.Cell(oSheet, r, 0)).ToList();
            Assert.Equal("2", AnalysisRunTests.Cell(oSheet, oLabels.IndexOf("A") - 1, 1));
        }

        /// <summary>
        /// A filter with a power, translated for a data table's Select, keeps the two respondents whose age
        /// squared is over 1000.
        /// </summary>
        [Fact]
        public void FilterWithPowerSelectsFromADataTable()
        {
            var oLogic = new CSQLFilterLogic { Filters = new List<CFilter> { new CFilter { Name = "Square", Logic = "Age ^ 2 > 1000" } }, FilterNames = new List<string> { "Square" } };
            var oData = new DataTable();
            oData.Columns.Add("Age", typeof(long));
            foreach (long lAge in new[] { 25L, 35L, 45L, 28L })
            {
                oData.Rows.Add(lAge);
            }

            Assert.Equal(new[] { 35L, 45L }, oData.Select(oLogic.BuildDataTableLogic()).Select(r => (long)r["Age"]));
        }

        internal static void Check(CheckedListBox oList, params string[] astrItems)
        {
            foreach (string strItem in astrItems)
            {
                oList.SetItemChecked(oList.Items.IndexOf(strItem), true);
            }
        }

        /// <summary>
        /// An export job "All" made on the Export tab, with a data export of the Age field to CSV, SPSS and
        /// Excel and a .cho export of the shoes exercise, writes those files with the four respondents; the
        /// reopened study holds the job.
        /// </summary>
        [Fact]
        public void ExportJobWritesDataFilesAndCho()
        {
            string strLog = "";
            Dialog(4, oForm =>
            {
                Field<TextBox>(oForm, "Job name:").Text = "All";
                Press(oForm, "Add Job");
                Field<TextBox>(oForm, "Export name:").Text = "ages";
                Check(Field<CheckedListBox>(oForm, "File types:"), "CSV", "SPSS", "EXCEL2007");
                Check(Field<CheckedListBox>(oForm, "Fields:"), "Age");
                Press(oForm, "Add Export");
                Field<ComboBox>(oForm, "Kind:").SelectedIndex = (int)EExportJobType.Enum.CBC;
                Field<TextBox>(oForm, "Export name:").Text = "choices";
                Check(Field<CheckedListBox>(oForm, "File types:"), "CHO_CHS");
                Check(Field<CheckedListBox>(oForm, "Fields:"), "sys_CBCDesignID_shoes", "sys_CBCVersion_shoes", "shoes_Fixed1", "shoes_Fixed2");
                Press(oForm, "Add Export");
                Press(oForm, "Export");
                strLog = All(oForm).OfType<TextBox>().Last(t => t.Multiline).Text;
            });

            string strFolder = Path.Combine(m_oStudyTests.Folder, "All");
            Assert.Equal(new[] { "sys_RespNum,Age", "1,25", "2,35", "3,45", "4,28" }, File.ReadAllLines(Path.Combine(strFolder, "ages", "ages.csv")));
            Assert.True(File.Exists(Path.Combine(strFolder, "ages", "ages.sav")), strLog);
            var oSheet = AnalysisRunTests.OpenSheet(Path.Combine(strFolder, "ages", "ages_1-1.xlsx"));
            Assert.Equal(new[] { "45", "28" }, new[] { 3, 4 }.Select(r => AnalysisRunTests.Cell(oSheet, r, 1)));
            Assert.StartsWith("1 1 2 2 0", File.ReadAllText(Path.Combine(strFolder, "choices", "shoes.cho")));
            CExportJob oJob = Assert.Single(Reopen().ExportManager.ExportJobs);
            Assert.Equal(new[] { "Age" }, oJob.ExportTypes[0].ExportFields);
        }

        /// <summary>
        /// A copy of an export job with a data export of Age: a field added to the copy's export leaves
        /// the job's own export with Age alone.
        /// </summary>
        [Fact]
        public void ExportJobCopyKeepsItsOwnFields()
        {
            var oJob = new CExportJob { JobName = "All", ExportTypes = new List<CExportType> { new CExportStandard { ExportName = "ages", ExportFields = new List<string> { "Age" } } } };

            oJob.Clone().ExportTypes[0].ExportFields.Add("sys_CBCVersion_shoes");

            Assert.Equal(new[] { "Age" }, oJob.ExportTypes[0].ExportFields);
        }

        /// <summary>
        /// On the Respondents tab respondent 2's age is changed to 50 and respondent 3 deleted; the Summary
        /// counts three respondents, and the data holds the change.
        /// </summary>
        [Fact]
        public void RespondentEditedAndDeletedOnRespondentsTab()
        {
            string strSummary = "";
            Dialog(5, oForm =>
            {
                var grdRespondents = All(oForm).OfType<DataGridView>().Single(g => g.Visible);
                grdRespondents[grdRespondents.Columns["Age"].Index, 1].Value = "50";
                grdRespondents.ClearSelection();
                grdRespondents.Rows[2].Selected = true;
                Press(oForm, "Delete");
                oForm.Controls.OfType<TabControl>().Single().SelectedIndex = 1;
                strSummary = All(oForm).OfType<Label>().Single(l => l.Visible).Text;
            });

            Assert.Equal("Respondents in the study's data: 3", strSummary);
            using (RespondentsDataTable oData = RespondentsDataTable.GetRespondentsDataTable())
            {
                Assert.Equal(new[] { 1L, 2L, 4L }, oData.RespondentNumbers.OrderBy(n => n));
                Assert.Equal("50", oData.SelectRespondent(2).GetString("Age"));
            }
        }

        /// <summary>
        /// On the Respondents tab respondent 1's age is typed away (the cell edited to nothing) and then
        /// respondent 2's typed as 60: the data holds both; respondent 3's typed as "abc" is refused as the
        /// grid's DataError and stays 45.
        /// </summary>
        [Fact]
        public void AgesTypedOnRespondentsTabAreKept()
        {
            string strError = null;
            Dialog(5, oForm =>
            {
                var grdRespondents = All(oForm).OfType<DataGridView>().Single(g => g.Visible);
                grdRespondents.DataError += (s, e) => strError = e.Exception.Message;
                foreach (var oEdit in new[] { Tuple.Create(0, ""), Tuple.Create(1, "60"), Tuple.Create(2, "abc") })
                {
                    grdRespondents.CurrentCell = grdRespondents[grdRespondents.Columns["Age"].Index, oEdit.Item1];
                    grdRespondents.BeginEdit(true);
                    grdRespondents.EditingControl.Text = oEdit.Item2;
                    grdRespondents.EndEdit();
                }
            });

            Assert.StartsWith("abc is not a valid value for Int64.", strError);
            using (RespondentsDataTable oData = RespondentsDataTable.GetRespondentsDataTable())
            {
                Assert.Equal(new[] { "", "60", "45" }, new[] { 1L, 2L, 3L }.Select(n => oData.SelectRespondent(n).GetString("Age")));
            }
        }

        /// <summary>
        /// A segment "AgeGroup" built on the Segments and Weights tab (Analysis > Segments and Weights' tab)
        /// from the filters Older and Younger is in the reopened study's data with each respondent's group;
        /// one whose filter does not exist gets VerifySegmentVariable's message and is not kept.
        /// </summary>
        [Fact]
        public void SegmentBuiltFromFiltersIsKeptInTheData()
        {
            m_oStudyTests.Study.FilterManager.Filters.Add(new CFilter("Older", "Age > 30", ""));
            m_oStudyTests.Study.FilterManager.Filters.Add(new CFilter("Younger", "Age <= 30", ""));
            string strMessages = "";
            Dialog(3, oForm =>
            {
                Field<TextBox>(oForm, "Name:").Text = "Wrong";
                Field<DataGridView>(oForm, "Categories:").Rows.Add("Nobody", "1");
                strMessages = Press(oForm, "Add");
                Field<TextBox>(oForm, "Name:").Text = "AgeGroup";
                Field<DataGridView>(oForm, "Categories:").Rows.Clear();
                Field<DataGridView>(oForm, "Categories:").Rows.Add("Younger", "1");
                Field<DataGridView>(oForm, "Categories:").Rows.Add("Older", "2");
                strMessages += Press(oForm, "Add");
            });

            Assert.Equal("Error: Category 1 for segment 'Wrong' is using a filter named 'Nobody' which is no longer available.\n", strMessages);
            Reopen();
            using (RespondentsDataTable oData = RespondentsDataTable.GetRespondentsDataTable())
            {
                Assert.Equal(new[] { "AgeGroup" }, oData.SegmentVariableNames);
                Assert.Equal(new[] { "1", "2", "2", "1" }, new long[] { 1, 2, 3, 4 }.Select(n => oData.SelectRespondent(n).GetString("AgeGroup")));
            }
        }

        /// <summary>
        /// A filter whose logic joins text with the ampersand operator places every respondent in its segment.
        /// </summary>
        [Fact]
        public void SegmentFromFilterJoiningTextIsKeptInTheData()
        {
            m_oStudyTests.Study.FilterManager.Filters.Add(new CFilter("Joined", "\"A\" & \"ge\" = \"Age\"", ""));
            string strMessages = "";
            Dialog(3, oForm =>
            {
                Field<TextBox>(oForm, "Name:").Text = "All";
                Field<DataGridView>(oForm, "Categories:").Rows.Add("Joined", "1");
                strMessages = Press(oForm, "Add");
            });

            Assert.Equal("", strMessages);
            using (RespondentsDataTable oData = RespondentsDataTable.GetRespondentsDataTable())
            {
                Assert.Equal(new[] { "1", "1", "1", "1" }, new long[] { 1, 2, 3, 4 }.Select(n => oData.SelectRespondent(n).GetString("All")));
            }
        }

        /// <summary>
        /// A filter whose logic has operators inside parentheses, a group or a function's arguments, is
        /// evaluated as written: the segment built from it and Younger places each respondent by age.
        /// </summary>
        [Theory]
        [InlineData("Age > 2 * (10 + 5)")]
        [InlineData("CONTAINS(\"A\" & \"ge\", \"ge\") and Age > 30")]
        public void SegmentFromFilterWithOperatorsInParenthesesIsKeptInTheData(string strLogic)
        {
            m_oStudyTests.Study.FilterManager.Filters.Add(new CFilter("Older", strLogic, ""));
            m_oStudyTests.Study.FilterManager.Filters.Add(new CFilter("Younger", "Age <= 30", ""));
            string strMessages = "";
            Dialog(3, oForm =>
            {
                Field<TextBox>(oForm, "Name:").Text = "AgeGroup";
                Field<DataGridView>(oForm, "Categories:").Rows.Add("Younger", "1");
                Field<DataGridView>(oForm, "Categories:").Rows.Add("Older", "2");
                strMessages = Press(oForm, "Add");
            });

            Assert.Equal("", strMessages);
            using (RespondentsDataTable oData = RespondentsDataTable.GetRespondentsDataTable())
            {
                Assert.Equal(new[] { "1", "2", "2", "1" }, new long[] { 1, 2, 3, 4 }.Select(n => oData.SelectRespondent(n).GetString("AgeGroup")));
            }
        }

        /// <summary>
        /// A weight "W" of the values 2 and 0.5 (Younger, Older) built on the Segments and Weights tab: the
        /// CBC Logit settings open without a message and offer it as a weight field.
        /// </summary>
        [Fact]
        public void WeightOfWholeAndDecimalValuesIsOfferedInTheSettings()
        {
            m_oStudyTests.Study.FilterManager.Filters.Add(new CFilter("Older", "Age > 30", ""));
            m_oStudyTests.Study.FilterManager.Filters.Add(new CFilter("Younger", "Age <= 30", ""));
            Dialog(3, oForm =>
            {
                Field<TextBox>(oForm, "Name:").Text = "W";
                All(oForm).OfType<CheckBox>().Single(c => c.Text.StartsWith("Weight")).Checked = true;
                Field<DataGridView>(oForm, "Categories:").Rows.Add("Younger", "2");
                Field<DataGridView>(oForm, "Categories:").Rows.Add("Older", "0.5");
                Press(oForm, "Add");
            });
            string strFields = null;
            string strMessages = AnalysisRunTests.CloseMessages(() => AnalysisRunTests.Settings(EAnalysisSettings.Enum.CBC_LOGIT, oForm =>
            {
                strFields = string.Join(",", All(oForm).OfType<BRASATEC.Forms.Controls.RespondentWeighting>().SelectMany(w => All(w).OfType<ComboBox>().First().Items.Cast<object>()));
                return "Cancel";
            }), f => f is dlgAnalysis || f is AnalysisSettingsForm);
            Assert.Equal("", strMessages);
            Assert.Contains("W", strFields.Split(','));
        }

        /// <summary>
        /// CBC Counts' Settings... > Banners offers the segment AgeGroup and no other data field; chosen
        /// there, it is a banner of the counts report with a column for each of its groups.
        /// </summary>
        [Fact]
        public void SegmentChosenOnBannersPageIsBannerOfCbcCounts()
        {
            m_oStudyTests.Study.FilterManager.Filters.Add(new CFilter("Older", "Age > 30", ""));
            m_oStudyTests.Study.FilterManager.Filters.Add(new CFilter("Younger", "Age <= 30", ""));
            Dialog(3, oForm =>
            {
                Field<TextBox>(oForm, "Name:").Text = "AgeGroup";
                Field<DataGridView>(oForm, "Categories:").Rows.Add("Younger", "1");
                Field<DataGridView>(oForm, "Categories:").Rows.Add("Older", "2");
                Press(oForm, "Add");
            });

            string[] astrOffered = null;
            AnalysisRunTests.Settings(EAnalysisSettings.Enum.CBC_COUNTS, oForm =>
            {
                NavigationTreeView nvSettings = All(oForm).OfType<NavigationTreeView>().Single();
                nvSettings.SelectedNode = nvSettings.Nodes["Banners"];
                ListBox lstAvailable = All(((NavigationTreeNode)nvSettings.SelectedNode).Panel).OfType<ListBox>().First();
                astrOffered = lstAvailable.Items.Cast<string>().ToArray();
                lstAvailable.SelectedItem = "AgeGroup";
                All(oForm).OfType<Button>().Single(b => b.Text == "&Add >").PerformClick();
                return "OK";
            });
            AnalysisRunTests.Run(new CCBCCounts(), EAnalysisSettings.Enum.CBC_COUNTS, "Compute");

            Assert.Equal(new[] { "AgeGroup" }, astrOffered);
            var oSheet = AnalysisRunTests.OpenSheet(Path.Combine(m_oStudyTests.Folder, "shoes_counts", "shoes_counts_report.xlsx"));
            int iRow = Enumerable.Range(0, oSheet.LastRowNum + 1).First(r => AnalysisRunTests.Cell(oSheet, r, 2) == "AgeGroup");
            Assert.Equal(new[] { "Total", "Younger", "Older" }, new[] { 1, 2, 3 }.Select(c => AnalysisRunTests.Cell(oSheet, iRow + 1, c)));
            Assert.Equal(new[] { "4", "2", "2" }, new[] { 1, 2, 3 }.Select(c => AnalysisRunTests.Cell(oSheet, iRow + 2, c)));
        }
    }
}
