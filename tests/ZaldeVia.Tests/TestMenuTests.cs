using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    public class TestMenuTests
    {
        /// <summary>
        /// Test > Generate Data's path: the test copy's survey script is answered by the data
        /// generator, and the respondents land in the test copy's database.
        /// </summary>
        [Fact]
        public void TestStudyFindsGeneratedRespondentsInTheDatabase()
        {
            // The study writes some paths with backslashes (MONO_IOMAP maps them); without it those
            // files land beside the study folder, so both go in one folder that is deleted after.
            string strTemp = Path.Combine(Path.GetTempPath(), "zvtm" + Guid.NewGuid().ToString("N").Substring(0, 8));
            string strFolder = Path.Combine(strTemp, "study");
            Directory.CreateDirectory(strFolder);
            CGlobalVariables.Singleton.EventManager = new CEventManager();
            CGlobalVariables.Singleton.RecentlyUsedMenuManager = new CRecentlyUsedMenuManager();
            CGlobalVariables.Singleton.LicenseManager = new CLicenseManager();
            CStudy oStudy = new CStudy();
            oStudy.Setup(EStudyMode.Enum.NORMAL);
            CGlobalVariables.Singleton.Study = oStudy;
            oStudy.NewStudy(Path.Combine(strFolder, "tmstudy.brasatec"));
            CPredefinedList oColors = new CPredefinedList("Colors");
            foreach (string strColor in new[] { "Red", "Green", "Blue" })
            {
                oColors.Add(new CListItem { Text = strColor });
            }
            oStudy.ListManager.Add(oColors);
            oStudy.QuestionManager.Add(new CNumericQuestion { Name = "Age" });
            oStudy.QuestionManager.Add(new CSelectQuestion { Name = "Color", ListName = "Colors", SelectType = ESelectQuestionType.Enum.RADIO });
            oStudy.QuestionManager.Add(new CQuestion { QuestionType = EQuestionType.Enum.PAGE_BREAK });
            oStudy.QuestionManager.Add(new COpenEndQuestion { Name = "Why" });
            oStudy.QuestionManager.Add(new COpenEndQuestion { Name = "Note", Required = false, MaxChars = 20 });

            CTestManager oTestManager = new CTestManager();
            try
            {
                oTestManager.TestStudy(null, null, oStudy, 3, new Dictionary<string, List<string>>());

                Assert.Equal("", oTestManager.Errors);
                DataTable oData = oTestManager.GetTestData(oStudy.Name);
                Assert.Equal(3, oData.Rows.Count);
                Assert.All(oData.Rows.Cast<DataRow>(), r => Assert.InRange(Convert.ToInt32(r["Age"]), 0, 100));
                Assert.All(oData.Rows.Cast<DataRow>(), r => Assert.InRange(Convert.ToInt32(r["Color"]), 1, 3));
                Assert.All(oData.Rows.Cast<DataRow>(), r => Assert.Equal(5L, Convert.ToInt64(r["sys_RespStatus"])));
                // The answer rate of 100 answers every optional open-end.
                Assert.All(oData.Rows.Cast<DataRow>(), r => Assert.NotEqual("", r["Note"].ToString()));
            }
            finally
            {
                CGlobalVariables.Singleton.Study = null;
                Directory.Delete(strTemp, true);
                if (Directory.Exists(oTestManager.StudyPath))
                {
                    Directory.Delete(oTestManager.StudyPath, true);
                }
            }
        }
    }
}
