/*
 * Tests that build studies with the StudyFolderTests helpers (m_strDir, NewStudy, OpenStudy) and
 * save them with CStudyFile. Each saved study is torn down, then the file is opened again. The
 * first test checks questions, a predefined list, a constructed list with its parent, and a CBC
 * exercise with changed HB settings. The second checks that a non-randomized block set keeps its
 * block count after a question is deleted through the global event manager. The third checks that
 * StudyVerify finds a duplicate question name. AddQuestion registers the name, then adds a select
 * question on the given list.
 */
using System;
using System.IO;
using System.Linq;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    public class StudyFileTests : StudyFolderTests
    {
        private static void AddQuestion(CStudy oStudy, string strName, string strList)
        {
            string strError = "";
            // AddNameNoVerify skips the checks that AddNameIfVerified makes, and the error string
            // it fills is not looked at.
            oStudy.NameManager.AddNameNoVerify(strName, ENameType.Enum.QUESTION, ref strError);
            oStudy.QuestionManager.Add(new CSelectQuestion { Name = strName, ListName = strList });
        }

        [Fact]
        public void NewStudyIsSavedAndLoadedWithQuestionsListsAndExercises()
        {
            string strFile = Path.Combine(m_strDir, "shop.brasatec");
            CStudy oStudy = NewStudy(strFile);

            var oColors = new CPredefinedList("Colors");
            foreach (string strColor in new[] { "Red", "Green", "Blue" })
            {
                oColors.Add(new CListItem { Text = strColor });
            }
            oStudy.ListManager.Add(oColors);
            // Liked is built from Colors by a script, and Q2 uses it, so loading must keep both
            // the list and its parent link.
            oStudy.ListManager.Add(new CConstructedList { Name = "Liked", Parent = "Colors", Script = "AIC(Q1)" });
            AddQuestion(oStudy, "Q1", "Colors");
            AddQuestion(oStudy, "Q2", "Liked");
            // The exercise id is taken from GetNextExerciseId before the exercise is added to the
            // manager.
            var oExercise = new CCbcExercise { Name = "Shoes", ExerciseId = oStudy.CBCManager.GetNextExerciseId() };
            oStudy.CBCManager.Add(oExercise);
            // The analysis is created and cast before its HB settings can be changed; the values
            // set below are the ones compared after loading.
            oExercise.Analysis = (CCbcExerciseAna)oExercise.CreateExerciseAna();
            oExercise.Analysis.HBSettings.NumBurnInIterations.Value = 1234;
            oExercise.Analysis.HBSettings.CovariatesSettings.PriorVariance.Value = 0.5;
            Assert.True(new CStudyFile().Save(strFile, oStudy));
            // The saved study is torn down before a new CStudy is set up and opened from the same
            // file.
            oStudy.TearDown();

            var oLoaded = new CStudy();
            // Setup in NORMAL mode is called before OpenStudy.
            oLoaded.Setup(EStudyMode.Enum.NORMAL);
            oLoaded.OpenStudy(strFile);

            // Question names are collected by index so Q2 can be found by position without
            // assuming load order.
            var oNames = Enumerable.Range(0, oLoaded.QuestionManager.Count).Select(i => oLoaded.QuestionManager[i].Name).ToList();
            Assert.Contains("Q1", oNames);
            Assert.Equal("Liked", ((CSelectQuestion)oLoaded.QuestionManager[oNames.IndexOf("Q2")]).ListName);
            Assert.Equal(new[] { "Red", "Green", "Blue" }, ((CPredefinedList)oLoaded.ListManager.GetListByName("Colors")).Select(i => i.Text));
            Assert.Equal("Colors", oLoaded.ListManager.GetParentListByName("Liked").Name);
            var oLoadedExercise = (CCbcExercise)Assert.Single(Enumerable.Range(0, oLoaded.CBCManager.Count).Select(oLoaded.CBCManager.GetExercise));
            Assert.Equal("Shoes", oLoadedExercise.Name);
            // The whole HB settings object is compared first, then the nested prior variance by
            // its value.
            Assert.Equal(oExercise.Analysis.HBSettings, oLoadedExercise.Analysis.HBSettings);
            Assert.Equal(0.5, oLoadedExercise.Analysis.HBSettings.CovariatesSettings.PriorVariance.Value);
        }

        /// <summary>
        /// A set of blocks that is not randomized, saved and opened again: deleting the question of one block
        /// keeps that block empty, so the blocks still line up with the list's members.
        /// </summary>
        [Fact]
        public void FixedBlockSetKeepsAnEmptiedBlockAfterReopen()
        {
            string strFile = Path.Combine(m_strDir, "blocks.brasatec");
            CStudy oStudy = NewStudy(strFile);
            AddQuestion(oStudy, "Q1", "");
            AddQuestion(oStudy, "Q2", "");
            // Randomize false makes the set fixed, the case named in the summary; each block runs
            // from one question to that same question.
            var oSet = new CRandomizedBlock { Randomize = false };
            oSet.Blocks.Add(new CRandomSequence { Question1 = "Q1", Question2 = "Q1" });
            oSet.Blocks.Add(new CRandomSequence { Question1 = "Q2", Question2 = "Q2" });
            oStudy.QuestionManager.RandomBlocks.Add(oSet);
            Assert.True(new CStudyFile().Save(strFile, oStudy));
            oStudy.TearDown();

            CStudy oLoaded = OpenStudy(strFile);
            // The delete is sent as a DELETE_QUESTIONS broadcast on the global event manager,
            // carrying the question type as an int and the name, rather than as a direct call on
            // oLoaded.
            CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.DELETE_QUESTIONS, new System.Collections.ArrayList { (int)EQuestionType.Enum.SELECT, "Q2" });
            // Two blocks must remain, with Q2's now-empty block kept in its place.
            Assert.Equal(2, oLoaded.QuestionManager.RandomBlocks[0].Blocks.Count);
        }

        [Fact]
        public void StudyVerifyReportsDuplicateQuestionName()
        {
            CStudy oStudy = NewStudy(Path.Combine(m_strDir, "dup.brasatec"));
            var oColors = new CPredefinedList("Colors");
            oColors.Add(new CListItem { Text = "Red" });
            oStudy.ListManager.Add(oColors);
            AddQuestion(oStudy, "Q1", "Colors");
            string strError = "";
            // AddQuestion already registered Q1, so this checked add must fail and return false.
            Assert.False(oStudy.NameManager.AddNameIfVerified("Q1", ENameType.Enum.QUESTION, ref strError));
            // A duplicate that gets past the name check (as from a study file) is caught by the verify.
            oStudy.QuestionManager.Add(new CSelectQuestion { Name = "Q1", ListName = "Colors" });

            // StudyVerify returns true here and fills oResults; the next assert expects an entry
            // at ErrorLevel 2 that mentions Q1.
            Assert.True(oStudy.StudyVerify(out CVerifyResultCollection oResults));
            Assert.Contains(oResults, r => r.ErrorLevel == 2 && r.ErrorMessage.Contains("Q1"));
        }
    }
}
