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
        /// A question text edited in its larger editor ("..."): HTML typed there stays as typed. The tag list
        /// that "<" shows requires an exact match, so the "/" of a closing tag does not choose its first entry
        /// (the comment snippet) for "<".
        /// </summary>
        [Fact]
        public void QuestionTextTypedInItsEditorKeepsItsClosingTag()
        {
            var ctlQuestion = new FormattedTextEditor { Label = "Question", FormattedText = new CFormattedText() };
            EventHandler oUser = (s, e) =>
            {
                SyntaxEditorForm dlg = Application.OpenForms.OfType<SyntaxEditorForm>().FirstOrDefault(f => f.Visible);
                if (dlg != null)
                {
                    Type(dlg, "Your <b>age</b>?");
                    ((Button)Find(dlg, "OK")).PerformClick();
                }
            };
            using (var frm = new Form())
            {
                frm.Controls.Add(ctlQuestion);
                frm.Show();
                Application.Idle += oUser;
                ((Button)Find(ctlQuestion, "...")).PerformClick();
                Application.Idle -= oUser;
            }
            Assert.Equal("Your <b>age</b>?", ctlQuestion.FormattedText.Text);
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

        /// <summary>
        /// Test > Test Survey writes the questionnaire without verifying the study: a ranking question set to
        /// randomize whose list was deleted (its list name cleared) is written without randomizing.
        /// </summary>
        [Fact]
        public void RandomizedRankingWithoutItsListIsWritten()
        {
            var oStudy = NewStudy(Path.Combine(m_strDir, "rank.brasatec"));
            oStudy.QuestionManager.Add(new CRankingQuestion { Name = "Rank1", RandomizeRespOpts = true });
            GlobalMethods.PrepareTestStudyFolder(null, oStudy, Path.Combine(m_strDir, "test"));
            Assert.True(File.Exists(Path.Combine(m_strDir, "test", "admin", "rank_qst.cgi")));
        }

        /// <summary>
        /// A Grid question given its row list in the editor gets a variable for each of the list's members, so
        /// that moving a member on the Lists screen (its MOVE_LIST_ITEMS_UP message) moves the grid's variables.
        /// </summary>
        [Fact]
        public void GridEditedWithARowListHasAVariableForEachMember()
        {
            var oStudy = NewStudy(Path.Combine(m_strDir, "grid.brasatec"));
            var oColors = new CPredefinedList("Colors");
            foreach (string strColor in new[] { "Red", "Green", "Blue" })
            {
                oColors.Add(new CListItem { Text = strColor });
            }
            oStudy.ListManager.Add(oColors);
            EventHandler oEdit = (s, e) =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == "Grid Question - Grid1");
                if (dlg != null)
                {
                    ((CGridQuestion)dlg.Controls.OfType<PropertyGrid>().First().SelectedObject).RowListName = "Colors";
                    ((Button)Find(dlg, "OK")).PerformClick();
                }
            };
            using (var frm = new frmWriteQuest { Study = oStudy })
            {
                frm.Show();
                ((ComboBox)Find(frm, "cboAdd")).SelectedItem = "Grid";
                ((Button)Find(frm, "Add")).PerformClick();
                Application.Idle += oEdit;
                ((Button)Find(frm, "Edit...")).PerformClick();
                Application.Idle -= oEdit;
                frm.Close();
            }
            var oGrid = (CGridQuestion)oStudy.QuestionManager.Single(q => q.Name == "Grid1");
            Assert.Equal(3, oGrid.Variables.Count);
            CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.MOVE_LIST_ITEMS_UP, "", "Colors", new System.Collections.Generic.List<int> { 1 });
        }

        /// <summary>
        /// A study tested with a set of randomized blocks, then tested again once the set is removed: the
        /// questionnaire's offset line marks the random blocks section absent (0).
        /// </summary>
        [Fact]
        public void RemovedRandomBlocksAreAbsentWhenTestedAgain()
        {
            var oStudy = NewStudy(Path.Combine(m_strDir, "blocks.brasatec"));
            string strFolder = Path.Combine(m_strDir, "test");
            oStudy.QuestionManager.RandomBlocks.Add(new CRandomizedBlock());
            GlobalMethods.PrepareTestStudyFolder(null, oStudy, strFolder);
            oStudy.QuestionManager.RandomBlocks = new CRandomizedBlockArray();
            GlobalMethods.PrepareTestStudyFolder(null, oStudy, strFolder);
            string strOffsets = File.ReadLines(Path.Combine(strFolder, "admin", "blocks_qst.cgi")).ElementAt(1);
            Assert.Equal("000000000", strOffsets.Split(',')[5]);
        }
    }
}
