using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    /// <summary>
    /// Analyses of the Analysis menu that failed on generated data, run as AnalysisRunTests runs
    /// them, on AnalysisRunTests' study.
    /// </summary>
    public class AnalysisSweepTests : IDisposable
    {
        private readonly AnalysisRunTests m_oStudyTests = new AnalysisRunTests();

        /// <summary>
        /// ACBC monotone regression on the exercise "cars" (Brand A/B, Color Red/Blue, categorical)
        /// and one respondent's BYO concept and two choice tasks: the build codes one column a level,
        /// as the estimation reads them, so the utilities file is written.
        /// </summary>
        [Fact]
        public void AcbcMonotoneRegressionWritesUtilitiesOfCategoricalAttributes()
        {
            string strMessages = RunAcbcMonoReg();

            Assert.True(File.Exists(Path.Combine(m_oStudyTests.Folder, "cars_monoreg", "cars_monoreg.hbu")), strMessages);
        }

        /// <summary>
        /// The data file holds the respondent's utilities (raw utilities sheet), not blanks.
        /// </summary>
        [Fact]
        public void AcbcMonotoneRegressionDataFileHoldsTheUtilities()
        {
            RunAcbcMonoReg();

            string[] astrLine = File.ReadAllLines(Path.Combine(m_oStudyTests.Folder, "cars_monoreg", "cars_monoreg_data.csv"))[1].Split(',');
            Assert.All(astrLine.Skip(1).Take(4), s => double.Parse(s));
        }

        /// <summary>
        /// The ACBC interaction search takes the cars respondent as monotone regression does: the
        /// search lists the main effects and the Brand x Color model instead of "No respondents".
        /// </summary>
        [Fact]
        public void AcbcInteractionSearchIncludesTheRespondent()
        {
            CStudy oStudy = m_oStudyTests.Study;
            AnalysisRunTests.AddCarsExercise(oStudy);
            string strModels = null;

            string strMessages = AnalysisRunTests.Run(new CInteractionSearchTool(), EAnalysisSettings.Enum.ACBC_INTERACTION_SEARCH, "Search",
                oStudy.AcbcManager, oStudy.AcbcManager, f =>
                {
                    // Posted, so that the timer goes on closing the messages the search shows.
                    if (f is dlgInteractionSearchTool && strModels == null)
                    {
                        strModels = "";
                        f.BeginInvoke((Action)(() =>
                        {
                            f.Controls.OfType<Button>().Single(b => b.Text == "Search").PerformClick();
                            strModels = string.Join("|", f.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.Text));
                            f.Close();
                        }));
                    }
                    return f is dlgInteractionSearchTool;
                });

            Assert.Equal("Main Effects|+ Brand x Color", strModels + strMessages);
        }

        private string RunAcbcMonoReg()
        {
            CStudy oStudy = m_oStudyTests.Study;
            AnalysisRunTests.AddCarsExercise(oStudy);

            return AnalysisRunTests.Run(new CAcbcMonoReg(), EAnalysisSettings.Enum.ACBC_MONOREG, "Calculate", oStudy.AcbcManager, oStudy.AcbcManager);
        }

        public void Dispose()
        {
            m_oStudyTests.Dispose();
        }
    }
}
