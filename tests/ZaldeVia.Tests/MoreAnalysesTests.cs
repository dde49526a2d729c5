using System;
using System.IO;
using System.Linq;
using BRASATEC.ZaldeVia;
using NPOI.SS.UserModel;
using Xunit;

namespace ZaldeVia.Tests
{
    /// <summary>
    /// MaxDiff counts, CVA HB and ACBC HB, run as AnalysisRunTests runs the analyses (the analysis
    /// dialog with the analyzer, Compute on the first exercise), on AnalysisRunTests' study.
    /// </summary>
    public class MoreAnalysesTests : IDisposable
    {
        private readonly AnalysisRunTests m_oStudyTests = new AnalysisRunTests();

        /// <summary>
        /// The fruit exercise's sets are {A,B,C}, {B,C,D}, {A,C,D}, {A,B,D}, so every item is shown
        /// 3 times to each of the 4 respondents. Three pick the first item best and the last worst,
        /// one the reverse: best Apple 9, Banana 3, Cherry 1, Date 3; worst 3, 1, 3, 9 (of 12).
        /// </summary>
        [Fact]
        public void MaxDiffCountsReportGivesBestAndWorstShares()
        {
            CStudy oStudy = m_oStudyTests.Study;
            AnalysisRunTests.AddFruitExercise(oStudy);

            string strMessages = AnalysisRunTests.Run(new CMaxDiffCounts(), EAnalysisSettings.Enum.MAXDIFF_COUNTS, "Compute", oStudy.MaxDiffManager, oStudy.MaxDiffAnaManager);

            string strReport = Path.Combine(m_oStudyTests.Folder, "fruit_counts", "fruit_counts_report.xlsx");
            Assert.True(File.Exists(strReport), strMessages);
            ISheet oSheet = AnalysisRunTests.OpenSheet(strReport);
            var oLabels = Enumerable.Range(0, oSheet.LastRowNum + 1).Select(r => AnalysisRunTests.Cell(oSheet, r, 0)).ToList();
            string[] astrItems = { "Apple", "Banana", "Cherry", "Date" };
            double[] adBest = { 9, 3, 1, 3 }, adWorst = { 3, 1, 3, 9 };
            for (int i = 0; i < 4; i++)
            {
                int iRow = oLabels.IndexOf(astrItems[i]);
                Assert.Equal(12, double.Parse(AnalysisRunTests.Cell(oSheet, iRow, 1)));
                Assert.Equal(adBest[i] / 12, double.Parse(AnalysisRunTests.Cell(oSheet, iRow, 3)), 6);
                Assert.Equal(adWorst[i] / 12, double.Parse(AnalysisRunTests.Cell(oSheet, iRow, 5)), 6);
            }
        }

        /// <summary>
        /// The bikes CVA exercise builds, and the licensed CVA HB engine refuses to unlock.
        /// </summary>
        [Fact]
        public void CvaHbEndsAtEngineUnlockRefusal()
        {
            CStudy oStudy = m_oStudyTests.Study;
            AnalysisRunTests.AddBikesExercise(oStudy);

            string strMessages = AnalysisRunTests.Run(new CCvaHb(), EAnalysisSettings.Enum.CVA_HB, "Calculate", oStudy.CVAManager, oStudy.CVAManager);

            Assert.Contains("The CVA HB Engine could not be unlocked.", strMessages);
        }

        /// <summary>
        /// CBC latent class on the shoes exercise with two respondents: the build succeeds, and the
        /// licensed latent class engine's refusal to unlock is shown (Calculate did nothing before).
        /// </summary>
        [Fact]
        public void CbcLatentClassEndsAtEngineUnlockRefusal()
        {
            AnalysisRunTests.WriteData(new[] { "sys_CBCDesignID_shoes", "sys_CBCVersion_shoes", "shoes_Fixed1", "shoes_Fixed2" },
                new[] { new object[] { 1L, 1L, 1L, 2L }, new object[] { 1L, 1L, 2L, 1L } });

            string strMessages = AnalysisRunTests.Run(new CCBCLatentClass(), EAnalysisSettings.Enum.CBC_LATENTCLASS, "Calculate");

            Assert.Contains("The engine module could not be unlocked.", strMessages);
        }

        /// <summary>
        /// An ACBC exercise "cars" on the attribute list Brand (A/B), Color (Red/Blue) and one
        /// respondent's BYO concept and two choice tasks: the build succeeds, and the licensed ACBC
        /// HB engine refuses to unlock.
        /// </summary>
        [Fact]
        public void AcbcHbEndsAtEngineUnlockRefusal()
        {
            CStudy oStudy = m_oStudyTests.Study;
            AnalysisRunTests.AddCarsExercise(oStudy);

            string strMessages = AnalysisRunTests.Run(new CAcbcHb(), EAnalysisSettings.Enum.ACBC_HB, "Calculate", oStudy.AcbcManager, oStudy.AcbcManager);

            Assert.Contains("The ACBC HB Engine could not be unlocked.", strMessages);
        }

        /// <summary>
        /// Closing the analysis dialog without computing returns to the study window for the
        /// analyzers whose Dispose ran after a compute only.
        /// </summary>
        [Fact]
        public void ClosingAnalysisWithoutComputeReturnsToStudyWindow()
        {
            CStudy oStudy = m_oStudyTests.Study;
            AnalysisRunTests.AddFruitExercise(oStudy);
            oStudy.AcbcManager.Add(new CAcbcExercise { Name = "cars", ExerciseId = oStudy.AcbcManager.GetNextExerciseId() });
            int iOpened = 0;
            using (var frm = new frmStudy())
            {
                foreach (Action fClick in new Action[] { frm.MenuClick_AnalysisCbcLogit, frm.MenuClick_AnalysisMaxDiffScoresHB, frm.MenuClick_AnalysisMaxDiffScoresLogit,
                    frm.MenuClick_AnalysisMaxDiffScoresLatentClass, frm.MenuClick_AnalysisAcbcCountsReport })
                {
                    string strMessages = AnalysisRunTests.CloseMessages(fClick, f => (iOpened += f is dlgAnalysis ? 1 : 0) < 0);
                    Assert.Equal("", strMessages.Trim());
                }
            }
            Assert.Equal(5, iOpened);
        }

        public void Dispose()
        {
            m_oStudyTests.Dispose();
        }
    }
}
