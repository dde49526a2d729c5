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
            foreach (string[] astrList in new[] { new[] { "carattributes", "Brand", "Color" }, new[] { "brands", "A", "B" }, new[] { "colors", "Red", "Blue" } })
            {
                var oList = new CPredefinedList(astrList[0]);
                foreach (string strItem in astrList.Skip(1))
                {
                    oList.Add(new CListItem { Text = strItem });
                }
                oStudy.ListManager.Add(oList);
            }
            var oExercise = new CAcbcExercise { Name = "cars", ExerciseId = oStudy.AcbcManager.GetNextExerciseId() };
            oExercise.AttributeListManager.AttributeListName = "carattributes";
            oExercise.AttributeListManager.Attributes.Add(new CAcbcAttribute { LevelListName = "brands", IncludeInByo = true });
            oExercise.AttributeListManager.Attributes.Add(new CAcbcAttribute { LevelListName = "colors", IncludeInByo = true });
            string strError = "";
            oStudy.NameManager.AddNameNoVerify(oExercise.Name, ENameType.Enum.EXERCISE, ref strError);
            oStudy.AcbcManager.Add(oExercise);
            oStudy.AcbcManager.SetExerciseAnaById(oExercise.ExerciseId, oExercise.CreateExerciseAna());
            AnalysisRunTests.WriteData(new[] { "sys_ACBC_cars_atts", "sys_ACBC_cars_byo", "sys_ACBC_cars_design1", "cars_ChoiceTask1_shown", "cars_ChoiceTask1", "cars_ChoiceTask2_shown", "cars_ChoiceTask2" },
                new[] { new object[] { "1,2", "1,1", "[[1,1,1],[2,2,2],[3,1,2],[4,2,1]]", "1,2", 1L, "3,4", 2L } });

            return AnalysisRunTests.Run(new CAcbcMonoReg(), EAnalysisSettings.Enum.ACBC_MONOREG, "Calculate", oStudy.AcbcManager, oStudy.AcbcManager);
        }

        public void Dispose()
        {
            m_oStudyTests.Dispose();
        }
    }
}
