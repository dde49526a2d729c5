using System;
using System.IO;
using System.Linq;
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
