using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    public class WriteQuestionnaireTests : StudyFolderTests
    {
        private static Control Find(Control oParent, string strText)
        {
            foreach (Control oControl in oParent.Controls)
            {
                Control oFound = oControl.Text == strText || oControl.Name == strText ? oControl : Find(oControl, strText);
                if (oFound != null)
                {
                    return oFound;
                }
            }
            return null;
        }

        /// <summary>
        /// Compose > Write Questionnaire on a new study: questions, two page breaks and a CBC exercise added
        /// through the window's Add list and buttons after the selected row; closing saves, and the study
        /// opened again holds them in order, with page breaks named and nothing wrong with names.
        /// </summary>
        [Fact]
        public void AddedQuestionsPageBreaksAndExerciseAreSavedAndReopen()
        {
            string strFile = Path.Combine(m_strDir, "write.brasatec");
            var oStudy = NewStudy(strFile);

            using (var frm = new frmWriteQuest { Study = oStudy })
            {
                frm.Show();
                var cboAdd = (ComboBox)Find(frm, "cboAdd");
                foreach (string strItem in new[] { "Select", "Numeric", "Page Break", "Open-end", "Page Break", "CBC Exercise" })
                {
                    if (strItem == "Page Break")
                    {
                        ((Button)Find(frm, "Add Page Break")).PerformClick();
                        continue;
                    }
                    cboAdd.SelectedItem = strItem;
                    ((Button)Find(frm, "Add")).PerformClick();
                }
                frm.Close();
            }
            oStudy.TearDown();

            var oLoaded = new CStudy();
            oLoaded.Setup(EStudyMode.Enum.NORMAL);
            oLoaded.Register();
            CGlobalVariables.Singleton.Study = oLoaded;
            oLoaded.OpenStudy(strFile);
            var oNames = oLoaded.QuestionManager.Select(q => q.Name).ToList();
            Assert.Equal(new[] { "Start", "PageBreak", "Select1", "Numeric1", "PageBreak1", "Openend1", "PageBreak2", "CBC_Random1" }, oNames.Take(8));
            Assert.Equal(12, oLoaded.CBCManager.GetExercise(0).GetNumChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, oLoaded.QuestionManager));
            Assert.True(oLoaded.StudyVerify(out CVerifyResultCollection oResults));
            Assert.DoesNotContain(oResults, r => r.ErrorMessage.Contains("name") || r.ErrorMessage.Contains("age break"));
        }
    }
}
