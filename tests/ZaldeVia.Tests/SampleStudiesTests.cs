using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    public class SampleStudiesTests : StudyFolderTests
    {
        /// <summary>
        /// The samples that ship beside the program are installed into the user's Samples folder as the
        /// program's start installs them, and each Help > Sample Studies item opens its study; the CBC
        /// sample is then recognised as the sample (which the demo's analyses ask for).
        /// </summary>
        [Fact]
        public void EachSampleStudiesItemOpensItsSample()
        {
            CGlobalVariables.Singleton.LicenseManager = new CLicenseManager();
            CGlobalVariables.Singleton.EventManager = new CEventManager();
            CGlobalVariables.Singleton.RecentlyUsedMenuManager = new CRecentlyUsedMenuManager();
            CGlobalVariables.Singleton.FormSettings.Load();
            typeof(Program).GetMethod("InstallUserFiles", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            CGlobalVariables.Singleton.FrmApp = new frmZaldeVia();
            frmZaldeVia oMain = CGlobalVariables.Singleton.FrmApp;
            try
            {
                oMain.Show();
                var aItems = new Action<object, EventArgs>[] { oMain.mnuHelpSamplesCIW_Click, oMain.mnuHelpSamplesACA_Click, oMain.mnuHelpSamplesACBC_Click,
                    oMain.mnuHelpSamplesCVA_Click, oMain.mnuHelpSamplesMaxDiff_Click, oMain.mnuHelpSamplesCBC_Click };
                string[] astrNames = { "ciw", "aca", "acbc", "cva", "mxd", "cbc" };
                for (int i = 0; i < aItems.Length; i++)
                {
                    aItems[i](null, EventArgs.Empty);
                    Assert.Equal(astrNames[i], CGlobalVariables.Singleton.Study?.Name);
                }
                Assert.True(GlobalMethods.IsSampleCBCStudy(true));
            }
            finally
            {
                CGlobalVariables.Singleton.Study?.CloseStudy();
                oMain.Close();
                oMain.Dispose();
                CGlobalVariables.Singleton.FrmApp = null;
                CGlobalVariables.Singleton.Study = null;
            }
        }

        /// <summary>
        /// Each of the six samples that ship beside the program, opened as the program opens a study,
        /// passes Check for Errors: nothing worse than a warning.
        /// </summary>
        [Fact]
        public void EachSamplePassesCheckForErrors()
        {
            string strShipped = Directory.GetDirectories(Path.Combine(CGlobalVariables.Singleton.ApplicationPath, "Samples")).Single();
            GlobalMethods.CopyFolder(new DirectoryInfo(strShipped), new DirectoryInfo(m_strDir), true);
            string[] astrFiles = Directory.GetFiles(m_strDir, "*.brasatec", SearchOption.AllDirectories);
            Assert.Equal(6, astrFiles.Length);
            foreach (string strFile in astrFiles)
            {
                CStudy oStudy = OpenStudy(strFile);
                Assert.True(oStudy.StudyVerify(out CVerifyResultCollection oResults));
                Assert.Empty(oResults.Where(r => r.ErrorLevel == 2).Select(r => r.ErrorMessage));
                oStudy.TearDown();
            }
        }

        /// <summary>
        /// On the ACBC sample, Data Management's Export tab writes an ACBC .cho export of all fields with
        /// the sample's twelve respondents (a respondent's header line: number, extra, attributes, tasks, none).
        /// </summary>
        [Fact]
        public void AcbcSampleChoExportHoldsItsRespondents()
        {
            CStudy oStudy = OpenAcbcSample();
            string strLog;
            using (var oForm = new DataManagementForm { SelectedTab = 4 })
            {
                oForm.Show();
                DataManagementTests.Field<TextBox>(oForm, "Job name:").Text = "All";
                DataManagementTests.Press(oForm, "Add Job");
                DataManagementTests.Field<ComboBox>(oForm, "Kind:").SelectedIndex = (int)EExportJobType.Enum.ACBC;
                DataManagementTests.Field<TextBox>(oForm, "Export name:").Text = "acbc";
                CheckedListBox clbFields = DataManagementTests.Field<CheckedListBox>(oForm, "Fields:");
                for (int i = 0; i < clbFields.Items.Count; i++)
                {
                    clbFields.SetItemChecked(i, true);
                }
                DataManagementTests.Press(oForm, "Add Export");
                DataManagementTests.Press(oForm, "Export");
                strLog = DataManagementTests.All(oForm).OfType<TextBox>().Last(t => t.Multiline).Text;
                oForm.Close();
            }
            oStudy.TearDown();
            Assert.Contains("Success", strLog);
            Assert.Equal(12, File.ReadAllLines(Path.Combine(oStudy.Path, "All", "acbc", "acbc.cho")).Count(l => !l.StartsWith(" ") && l.Split(' ').Length == 5));
        }

        /// <summary>
        /// On the ACA sample, respondent 1's first importance answer typed on the Respondents tab as a plain 3
        /// (without the design the survey stores after it): a CSV export of that field writes 3 for it and
        /// the answers of the other respondents.
        /// </summary>
        [Fact]
        public void AcaSampleExportsAnImportanceAnswerTypedWithoutItsDesign()
        {
            GlobalMethods.CopyFolder(new DirectoryInfo(Directory.GetDirectories(Path.Combine(CGlobalVariables.Singleton.ApplicationPath, "Samples")).Single()), new DirectoryInfo(m_strDir), true);
            CStudy oStudy = OpenStudy(Directory.GetFiles(m_strDir, "aca.brasatec", SearchOption.AllDirectories).Single());
            string strLog;
            using (var oForm = new DataManagementForm { SelectedTab = 5 })
            {
                oForm.Show();
                var grdRespondents = DataManagementTests.All(oForm).OfType<DataGridView>().Single(g => g.Visible);
                grdRespondents[grdRespondents.Columns["ACA_Importance1"].Index, 0].Value = "3";
                oForm.Controls.OfType<TabControl>().Single().SelectedIndex = 4;
                DataManagementTests.Field<TextBox>(oForm, "Job name:").Text = "All";
                DataManagementTests.Press(oForm, "Add Job");
                DataManagementTests.Field<TextBox>(oForm, "Export name:").Text = "imp";
                DataManagementTests.Check(DataManagementTests.Field<CheckedListBox>(oForm, "File types:"), "CSV");
                DataManagementTests.Check(DataManagementTests.Field<CheckedListBox>(oForm, "Fields:"), "ACA_Importance1");
                DataManagementTests.Press(oForm, "Add Export");
                DataManagementTests.Press(oForm, "Export");
                strLog = DataManagementTests.All(oForm).OfType<TextBox>().Last(t => t.Multiline).Text;
                oForm.Close();
            }
            oStudy.TearDown();
            Assert.Contains("Success", strLog);
            string[] astrLines = File.ReadAllLines(Path.Combine(oStudy.Path, "All", "imp", "imp.csv"));
            Assert.Equal(new[] { "sys_RespNum,ACA_Importance1", "1,3" }, astrLines.Take(2));
            Assert.Equal(13, astrLines.Length);
        }

        /// <summary>
        /// ACBC Counts on the ACBC sample: its Level Frequencies sheet lists each of the twelve respondents' level counts.
        /// </summary>
        [Fact]
        public void AcbcSampleCountsReportHasLevelFrequencies()
        {
            CStudy oStudy = OpenAcbcSample();
            AnalysisRunTests.Run(new CAcbcCountsReport(), EAnalysisSettings.Enum.ACBC_COUNTS_REPORT, "Compute", oStudy.AcbcManager, oStudy.AcbcManager);
            oStudy.TearDown();
            using (var oStream = File.OpenRead(Path.Combine(oStudy.Path, "ACBC_counts", "ACBC_counts_report.xlsx")))
            {
                var oSheet = new NPOI.XSSF.UserModel.XSSFWorkbook(oStream).GetSheet("Level Frequencies");
                Assert.Equal(Enumerable.Range(1, 12).Select(i => i.ToString()), Enumerable.Range(3, 12).Select(r => AnalysisRunTests.Cell(oSheet, r, 0)).OrderBy(int.Parse));
            }
        }

        /// <summary>
        /// ACBC Counts' results window shows a tab for each sheet of its report: a click on the second tab makes that sheet active.
        /// </summary>
        [Fact]
        public void AcbcCountsResultsSecondTabShowsSecondSheet()
        {
            CStudy oStudy = OpenAcbcSample();
            int iActive = -1;
            AnalysisRunTests.Run(new CAcbcCountsReport(), EAnalysisSettings.Enum.ACBC_COUNTS_REPORT, "Compute", oStudy.AcbcManager, oStudy.AcbcManager, f =>
            {
                FarPoint.Win.Spread.FpSpread oGrid = (f as dlgAnalysisResults)?.fpGrid;
                if (oGrid == null)
                {
                    return false;
                }
                // Just past the first tab (its name and margins) along the bottom edge.
                var oClick = new MouseEventArgs(MouseButtons.Left, 1, TextRenderer.MeasureText(oGrid.Sheets[0].SheetName, oGrid.Font).Width + 24, oGrid.ClientSize.Height - 4, 0);
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(oGrid, new object[] { oClick });
                iActive = oGrid.ActiveSheetIndex;
                f.Close();
                return true;
            });
            oStudy.TearDown();
            Assert.Equal(1, iActive);
        }

        private CStudy OpenAcbcSample()
        {
            GlobalMethods.CopyFolder(new DirectoryInfo(Directory.GetDirectories(Path.Combine(CGlobalVariables.Singleton.ApplicationPath, "Samples")).Single()), new DirectoryInfo(m_strDir), true);
            return OpenStudy(Directory.GetFiles(m_strDir, "acbc.brasatec", SearchOption.AllDirectories).Single());
        }
    }
}
