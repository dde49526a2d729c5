using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    public class CvaCbcSettingsTests : StudyFolderTests
    {
        private readonly string m_strFile;

        public CvaCbcSettingsTests()
        {
            m_strFile = Path.Combine(m_strDir, "bikes.brasatec");
            NewStudy(m_strFile);
        }

        private static CStudy Study => CGlobalVariables.Singleton.Study;

        /// <summary>
        /// Saves the study as the study tree does after OK, and opens it again.
        /// </summary>
        private static CStudy SaveAndReopen()
        {
            string strFile = Study.Filename;
            new CStudyFile().Save(strFile, Study);
            Study.TearDown();
            return OpenStudy(strFile);
        }

        private static List<T> FindAll<T>(Control oParent, Func<T, bool> fMatch) where T : Control
        {
            var oFound = new List<T>();
            foreach (Control oControl in oParent.Controls)
            {
                if (oControl is T oTyped && fMatch(oTyped))
                {
                    oFound.Add(oTyped);
                }
                oFound.AddRange(FindAll(oControl, fMatch));
            }
            return oFound;
        }

        /// <summary>
        /// Clicks the lNth button of the text as a user does, the button taking the focus first.
        /// </summary>
        private static void Click(Control oParent, string strText, int lNth = 0)
        {
            Button oButton = FindAll<Button>(oParent, b => b.Text == strText)[lNth];
            oButton.Focus();
            Application.DoEvents();
            oButton.PerformClick();
        }

        /// <summary>
        /// Checks the first cell of the prohibitions grid as a click does: the edit is committed at
        /// once and the pair stored.
        /// </summary>
        private static void CheckFirstProhibition(Control oParent)
        {
            DataGridView dgvPairs = FindAll<DataGridView>(oParent, d => true).Single();
            dgvPairs.CurrentCell = dgvPairs[0, 0];
            dgvPairs.BeginEdit(true);
            ((IDataGridViewEditingCell)dgvPairs.CurrentCell).EditingCellFormattedValue = true;
            dgvPairs.NotifyCurrentCellDirty(true);
        }

        /// <summary>
        /// A CVA exercise made as Write Questionnaire makes it gets, on its screen, two attributes
        /// of two and three levels and four tasks; Generate Design writes the demo's design file with
        /// levels counted from 0 (its export counts from 1, within the levels), Test Design shows
        /// the report, and OK keeps it all in the study opened again.
        /// </summary>
        [Fact]
        public void CvaScreenKeepsAttributesDesignAndTestReport()
        {
            var oExercise = new CCvaExercise { Name = "bikes", ExerciseId = Study.CVAManager.GetNextExerciseId() };
            Study.CVAManager.Add(oExercise);
            oExercise.SetQuestions(3, -1);
            string strReport = null;
            using (var frm = new frmCVA { Exercise = oExercise })
            {
                frm.Show();
                foreach (int lLevels in new[] { 2, 3 })
                {
                    Click(frm, "Add");
                    for (int l = 0; l < lLevels; l++)
                    {
                        Click(frm, "Add", 1);
                    }
                }
                FindAll<NumericUpDown>(frm, n => true)[0].Value = 4;
                FindAll<TabControl>(frm, t => true)[0].SelectedIndex = 1;
                AnalysisRunTests.CloseMessages(() =>
                {
                    Click(frm, "Generate Design");
                    Click(frm, "Test Design");
                }, f =>
                {
                    strReport = f is ReportForm oReport ? oReport.Report : strReport;
                    return false;
                });
                Click(frm, "OK");
                Assert.Equal(DialogResult.OK, frm.DialogResult);
            }

            CCvaExercise oLoaded = SaveAndReopen().CVAManager.ExerciseByName("bikes");
            Assert.Equal(new[] { 2, 3 }, Enumerable.Range(0, 2).Select(a => oLoaded.AttManager[a].LevelCount));
            Assert.Equal(4, oLoaded.DesignParams.NumTasks);
            Assert.Equal(4, Study.QuestionManager.GetNumQuestionsWithPrefix("bikes_"));
            string strDesignFile = Path.Combine(Study.Path, Study.Name + oLoaded.DesignFileNameSuffix);
            var oDesign = new CCVADesignFile();
            oDesign.ReadDesignFile(strDesignFile);
            int[] alVersion = null;
            oDesign.GetVersion(0, ref alVersion);
            Assert.Equal(4 * 2 * 2, alVersion.Length);
            Assert.All(alVersion.Select((lLev, i) => lLev < (i % 2 == 0 ? 2 : 3)), Assert.True);
            Assert.Contains(0, alVersion);
            string strCsv = Path.Combine(m_strDir, "design.csv");
            oDesign.ExportDesignFile(strDesignFile, strCsv, oLoaded.AttManager);
            Assert.All(File.ReadAllLines(strCsv).Skip(1).Select(r => r.Split(',').Skip(3).Select(int.Parse).ToArray()),
                alLevs => Assert.True(alLevs[0] >= 1 && alLevs[0] <= 2 && alLevs[1] >= 1 && alLevs[1] <= 3));
            // The one-way frequencies count every level shown: 8 concepts of 2 attributes.
            Assert.Equal(16, strReport.Split('\n').Where(r => r.StartsWith("\t")).Sum(r => int.Parse(r.Split('\t').Last())));
        }

        /// <summary>
        /// A CBC exercise of two attributes on the Traditional design: Prohibitions... shows both
        /// attributes and takes a check, and OK is accepted and keeps the prohibition.
        /// </summary>
        [Fact]
        public void CbcScreenOkAndProhibitionsOnTwoAttributes()
        {
            var oExercise = new CCbcExercise { Name = "cars", ExerciseId = Study.CBCManager.GetNextExerciseId() };
            Study.CBCManager.Add(oExercise);
            oExercise.SetChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, 4, -1);
            int lAttsShown = -1;
            string strMessages;
            using (var frm = new frmCBC { Exercise = oExercise })
            {
                strMessages = AnalysisRunTests.CloseMessages(() =>
                {
                    frm.Show();
                    FindAll<TabControl>(frm, t => true)[0].SelectedIndex = 1;
                    for (int a = 0; a < 2; a++)
                    {
                        Click(frm, "Add");
                        Click(frm, "Add", 1);
                        Click(frm, "Add", 1);
                    }
                    Click(frm, "Prohibitions...");
                    Click(frm, "&OK");
                }, f =>
                {
                    if (f.Text != "Prohibitions" || lAttsShown >= 0)
                    {
                        return false;
                    }
                    lAttsShown = FindAll<ComboBox>(f, c => true)[0].Items.Count;
                    CheckFirstProhibition(f);
                    Click(f, "OK");
                    return true;
                });
                Assert.Equal(DialogResult.OK, frm.DialogResult);
            }
            Assert.Equal("", strMessages);
            Assert.Equal(2, lAttsShown);

            CCbcExercise oLoaded = SaveAndReopen().CBCManager.ExerciseByName("cars");
            Assert.Equal(2, oLoaded.AttManager.Count);
            Assert.Equal(1, oLoaded.AttManager.ProhibitionManager.Count);
        }

        /// <summary>
        /// Concepts sorted by an attribute that the Attributes tab then deletes: Check for Errors
        /// runs through without an unexpected error.
        /// </summary>
        [Fact]
        public void CbcConceptSortAttributeDeletedStudyStillVerifies()
        {
            var oExercise = new CCbcExercise { Name = "cars", ExerciseId = Study.CBCManager.GetNextExerciseId() };
            Study.CBCManager.Add(oExercise);
            oExercise.SetChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, 4, -1);
            for (int a = 0; a < 2; a++)
            {
                oExercise.AttManager.Add(new CAttribute { Text = "Att " + a });
                oExercise.AttManager.AddLevel(new CLevel { Text = "Level 1" }, a);
                oExercise.AttManager.AddLevel(new CLevel { Text = "Level 2" }, a);
            }
            oExercise.ConceptSort = EConceptSortType.Enum.SORT_FIXED;
            oExercise.ConceptSortAttribute = 1;

            CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.DELETE_ATTRIBUTES, oExercise.ExerciseKey, new List<int> { 1 });

            Assert.True(Study.StudyVerify(out CVerifyResultCollection oResults));
            Assert.DoesNotContain(oResults, r => r.ErrorMessage.Contains("Unexpected Error"));
        }

        /// <summary>
        /// The prohibitions grid given its attributes again while shown, as ACBC's Prohibitions tab
        /// is on each visit and on OK, keeps the prohibition it shows.
        /// </summary>
        [Fact]
        public void ProhibitionShownAgainIsKept()
        {
            var oAttMgr = new CAttributeManager();
            for (int a = 0; a < 2; a++)
            {
                oAttMgr.HandleInsertAtt(new CAttribute { Text = "Attribute " + a }, a);
                oAttMgr.HandleInsertLev(new CLevel { Text = "A" }, a, 0);
                oAttMgr.HandleInsertLev(new CLevel { Text = "B" }, a, 1);
            }
            var oProhibition = new CProhibition();
            oProhibition.AddAttLev(0, 0);
            oProhibition.AddAttLev(1, 0);
            oAttMgr.ProhibitionManager.Add(oProhibition);
            using (var frm = new Form())
            using (var ctlProhibitions = new AdvancedProhibitions())
            {
                frm.Controls.Add(ctlProhibitions);
                ctlProhibitions.Initialize();
                ctlProhibitions.AttributeManager = oAttMgr;
                ctlProhibitions.Load_Renamed();
                frm.Show();
                ctlProhibitions.AttributeManager = oAttMgr;
                ctlProhibitions.Save();
            }
            Assert.Equal(1, oAttMgr.ProhibitionManager.Count);
        }
    }
}
