using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.MaxDiffDesign;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    /// <summary>
    /// The MaxDiff and ACA exercise settings screens, as the study tree opens them, and the MaxDiff designer.
    /// </summary>
    public class MaxDiffAcaSettingsTests : StudyFolderTests
    {
        private readonly string m_strFile;

        public MaxDiffAcaSettingsTests()
        {
            m_strFile = Path.Combine(m_strDir, "mdaca.brasatec");
        }

        private CStudy OpenStudy(bool bNew)
        {
            CGlobalVariables.Singleton.Study?.TearDown();
            return bNew ? NewStudy(m_strFile) : OpenStudy(m_strFile);
        }

        /// <summary>
        /// Shows the screen, runs fAction once it is shown (closing the messages it shows) and, as the study
        /// tree does on OK, saves the study.
        /// </summary>
        private static void RunScreen(Form frm, Action fAction)
        {
            DialogResult eResult = DialogResult.None;
            frm.Shown += (s, e) => fAction();
            AnalysisRunTests.CloseMessages(() => eResult = frm.ShowDialog(), f => f == frm);
            Assert.Equal(DialogResult.OK, eResult);
            new CStudyFile().Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);
        }

        private static T[] Find<T>(Control oParent)
        {
            return oParent.Controls.OfType<T>().Concat(oParent.Controls.Cast<Control>().SelectMany(Find<T>)).ToArray();
        }

        private static Button Button(Control oParent, string strText)
        {
            return Find<Button>(oParent).First(b => b.Text == strText);
        }

        /// <summary>
        /// A new MaxDiff exercise gets five items, three a set, five sets and two versions and a design
        /// through its screen; the reopened study keeps them and the design file reads as the analyses read it.
        /// </summary>
        [Fact]
        public void MaxDiffScreenKeepsItemsAndWritesTheDesign()
        {
            CStudy oStudy = OpenStudy(true);
            var oExercise = new CMaxDiffExercise { Name = "MaxDiff", ExerciseId = oStudy.MaxDiffManager.GetNextExerciseId() };
            oStudy.MaxDiffManager.Add(oExercise);
            oStudy.MaxDiffManager.SetQuestions("MaxDiff", 12, oStudy.QuestionManager.Count);

            using (var frm = new frmMaxDiff { Exercise = oExercise })
            {
                RunScreen(frm, () =>
                {
                    frm.Controls.OfType<TextBox>().Single().Lines = new[] { "Price", "Taste", "Brand", "Size", "Color" };
                    NumericUpDown[] anud = frm.Controls.OfType<NumericUpDown>().ToArray();
                    anud[0].Value = 3;
                    anud[1].Value = 5;
                    anud[2].Value = 2;
                    Button(frm, "Generate Design").PerformClick();
                    Button(frm, "OK").PerformClick();
                });
            }

            oStudy = OpenStudy(false);
            CMaxDiffExercise oLoaded = oStudy.MaxDiffManager.GetExercise(0);
            Assert.Equal(new[] { "Price", "Taste", "Brand", "Size", "Color" }, ((CPredefinedList)oStudy.ListManager.GetListByName(oLoaded.ListName)).Select(o => o.Text));
            Assert.Equal(5, oStudy.MaxDiffManager.GetNumSetsById(oLoaded.ExerciseId));
            var oDesign = new CMaxDiffDesignFile();
            oDesign.ReadDesignFile(oStudy.Path + "\\" + oStudy.Name + oLoaded.DesignFileNameSuffix);
            Assert.Equal(new[] { (int)oLoaded.DesignParams.DesignId, 2, 5, 3 }, new[] { oDesign.DesignId, oDesign.NumVersions, oDesign.NumSets, oDesign.NumItemsPerSet });

            // One respondent a version picks each set's first item best and its last worst; the counts read the design.
            string strDesign = "MXD" + oLoaded.ExerciseId + "_" + oLoaded.DesignParams.DesignId + "_1";
            AnalysisRunTests.WriteData(new[] { "sys_MXDDesignID_MaxDiff", "sys_MXDVersion_MaxDiff" }.Concat(Enumerable.Range(1, 5).SelectMany(n => new[] { "MaxDiff_" + n + "_b", "MaxDiff_" + n + "_w" })).ToArray(),
                Enumerable.Range(0, 2).Select(v => new object[] { strDesign, v + 1L }.Concat(Enumerable.Range(0, 5).SelectMany(n => new object[] { oDesign.GetVersion(v)[n, 0] + 1L, oDesign.GetVersion(v)[n, 2] + 1L })).ToArray()).ToArray());
            string strMessages = AnalysisRunTests.Run(new CMaxDiffCounts(), EAnalysisSettings.Enum.MAXDIFF_COUNTS, "Compute", oStudy.MaxDiffManager, oStudy.MaxDiffAnaManager);
            Assert.True(File.Exists(Path.Combine(oStudy.Path, "MaxDiff_counts", "MaxDiff_counts_report.xlsx")), strMessages);
        }

        /// <summary>
        /// The designer shows every item of a version about equally often (within one), never twice in
        /// a set, and never a prohibited pair together.
        /// </summary>
        [Fact]
        public void DesignerBalancesItemsAndKeepsProhibitions()
        {
            var oParams = new CMaxDiffDesignParams { NumItems = 6, NumItemsPerSet = 3, NumVersions = 3, DesignSeed = 7 };
            var oProhibitions = new CMaxDiffProhibitions();
            oProhibitions.Add(0, 1);
            oParams.Prohibitions = oProhibitions;

            foreach (int[,] alVersion in new CMaxDiffDesigner().GenerateDesign(oParams, 5))
            {
                var aalSets = Enumerable.Range(0, 5).Select(s => Enumerable.Range(0, 3).Select(p => alVersion[s, p]).ToArray()).ToArray();
                Assert.All(aalSets, a => Assert.Equal(3, a.Distinct().Count()));
                Assert.DoesNotContain(aalSets, a => a.Contains(0) && a.Contains(1));
                int[] alShown = Enumerable.Range(0, 6).Select(i => aalSets.Count(a => a.Contains(i))).ToArray();
                Assert.True(alShown.Max() - alShown.Min() <= 1, string.Join(",", alShown));
            }
        }

        /// <summary>
        /// A new ACA exercise gets two attributes of two levels, the recommended pairs and calibration
        /// settings and a pairs template setting through its screen; the reopened study keeps them.
        /// </summary>
        [Fact]
        public void AcaScreenKeepsAttributesAndSettings()
        {
            CStudy oStudy = OpenStudy(true);
            var oExercise = new CAcaExercise { Name = "ACA", ExerciseId = oStudy.ACAManager.GetNextExerciseId() };
            oStudy.ACAManager.Add(oExercise);

            using (var frm = new frmACA { Exercise = oExercise })
            {
                RunScreen(frm, () =>
                {
                    Button[] acmd = Find<Button>(Find<Attributes>(frm).Single()).Where(b => b.Text == "Add").ToArray();
                    // A click moves the focus to the button, which ends the name being edited.
                    foreach (int i in new[] { 0, 1, 1, 0, 1, 1 })
                    {
                        acmd[i].Focus();
                        acmd[i].PerformClick();
                    }
                    Find<TabControl>(frm)[0].SelectedIndex = 1;
                    Button(frm, "Recommended").PerformClick();
                    ((CACAParTemplate)Find<PropertyGrid>(frm)[2].SelectedObject).QuestWidth = "600";
                    Button(frm, "OK").PerformClick();
                });
            }

            oStudy = OpenStudy(false);
            CAcaExercise oLoaded = oStudy.ACAManager.ExerciseById(oExercise.ExerciseId);
            Assert.Equal(new[] { "Attribute 1", "Attribute 2" }, Enumerable.Range(0, oLoaded.AttManager.Count).Select(a => oLoaded.AttManager[a].Text));
            Assert.Equal(4, oLoaded.AttManager.LevelCount);
            Assert.Equal(new[] { 2, 2, 2, 4, 2 }, new[] { oLoaded.ParMaxAtts, oLoaded.ParNumAttsAtFirstStage, oLoaded.ParNumAttsAtLastStage, oLoaded.ParNumPairsPerStage, oLoaded.CalMaxAtts });
            Assert.Equal(10, oLoaded.GetNumACAQuestions(EQuestionType.Enum.ACA_PAIR, oStudy.QuestionManager));
            Assert.Equal(3, oLoaded.GetNumACAQuestions(EQuestionType.Enum.ACA_CALIBRATION, oStudy.QuestionManager));
            Assert.Equal("600", oLoaded.ACAParTemplate.QuestWidth);
        }

        /// <summary>
        /// The ACA sample as the program opens it.
        /// </summary>
        private CStudy OpenAcaSample()
        {
            GlobalMethods.CopyFolder(new DirectoryInfo(Directory.GetDirectories(Path.Combine(CGlobalVariables.Singleton.ApplicationPath, "Samples")).Single()), new DirectoryInfo(m_strDir), true);
            return OpenStudy(Directory.GetFiles(m_strDir, "aca.brasatec", SearchOption.AllDirectories).Single());
        }

        /// <summary>
        /// The ACA sample's first calibration question: its upload symbol takes an answer anywhere from the
        /// calibration template's lowest anchor to its highest.
        /// </summary>
        [Fact]
        public void AcaCalibrationSymbolTakesAnswersFromLowestToHighestAnchor()
        {
            CStudy oStudy = OpenAcaSample();
            var oQuestion = (CAcaQuestion)oStudy.QuestionManager[oStudy.QuestionManager.GetQuestionIndex("ACA_Calibration1")];
            CAcaExercise oExercise = oStudy.ACAManager.ExerciseByQName(oQuestion.Name);
            var oSymbols = new System.Collections.Generic.List<CUploadSymbol>();
            oQuestion.LoadUploadSymbols(oSymbols, new CoReportProgress(), ESymbolUse.Enum.DATAGENERATOR);

            var oVerifier = (CRangeVerifier<long>)Assert.Single(oSymbols).Verifier;
            Assert.Equal(new[] { true, true, true }, new long[] { oExercise.ACACalTemplate.CalAnchorMin, 50, oExercise.ACACalTemplate.CalAnchorMax }.Select(oVerifier.Verify));
        }

        /// <summary>
        /// The ACA sample's importance symbols for export, of its first importance question and of its
        /// exercise with default importances off, written as bytes and read back: each keeps its owner,
        /// question or exercise, and the exercise in its export arguments.
        /// </summary>
        [Fact]
        public void AcaImportanceSymbolsReadBackWithTheirOwners()
        {
            CStudy oStudy = OpenAcaSample();
            var oQuestion = (CAcaQuestion)oStudy.QuestionManager[oStudy.QuestionManager.GetQuestionIndex("ACA_Importance1")];
            CAcaExercise oExercise = oStudy.ACAManager.ExerciseByQName(oQuestion.Name);
            oExercise.UseDefaultImportances = false;
            var oSymbols = new System.Collections.Generic.List<CUploadSymbol>();
            oQuestion.LoadUploadSymbols(oSymbols, new CoReportProgress(), ESymbolUse.Enum.EXPORT);
            oExercise.LoadUploadSymbols(oSymbols, new CoReportProgress(), ESymbolUse.Enum.EXPORT);

            Assert.Equal(new IDataOwner[] { oQuestion, oExercise }, oSymbols.Select(s => s.Owner).Distinct());
            foreach (CUploadSymbol oSymbol in oSymbols)
            {
                var oRead = new CUploadSymbol();
                oRead.Deserialize(oSymbol.Serialize());
                Assert.Same(oSymbol.Owner, oRead.Owner);
                Assert.Same(oExercise, oRead.ToExportSymbolArgs[1]);
            }
        }

        /// <summary>
        /// An attribute added on the ACA screen of an exercise with questions, then Cancel: the exercise
        /// keeps no attribute and the study its questions as before (no rating or importance question).
        /// </summary>
        [Fact]
        public void AcaScreenCancelTakesBackAnAddedAttributesQuestions()
        {
            CStudy oStudy = OpenStudy(true);
            var oExercise = new CAcaExercise { Name = "ACA", ExerciseId = oStudy.ACAManager.GetNextExerciseId() };
            oStudy.ACAManager.Add(oExercise);
            oExercise.SetNumACAQuestions(EQuestionType.Enum.ACA_PAIR, 3, oStudy.QuestionManager.Count);
            Func<string[]> fNames = () => Enumerable.Range(0, oStudy.QuestionManager.Count).Select(i => oStudy.QuestionManager[i].Name).ToArray();
            string[] astrBefore = fNames();

            using (var frm = new frmACA { Exercise = oExercise })
            {
                frm.Shown += (s, e) =>
                {
                    Find<Button>(Find<Attributes>(frm).Single()).First(b => b.Text == "Add").PerformClick();
                    Button(frm, "Cancel").PerformClick();
                };
                AnalysisRunTests.CloseMessages(() => frm.ShowDialog(), f => f == frm);
            }

            Assert.Equal(0, oExercise.AttManager.Count);
            Assert.Equal(astrBefore, fNames());
        }

        /// <summary>
        /// An attribute added on the screen of exercise "ACA" while only exercise "ACA2" has questions:
        /// "ACA" gets no questions of its own.
        /// </summary>
        [Fact]
        public void AcaScreenAddsNoQuestionsWhenOnlyALongerNamedExerciseHasThem()
        {
            CStudy oStudy = OpenStudy(true);
            var oOther = new CAcaExercise { Name = "ACA2", ExerciseId = oStudy.ACAManager.GetNextExerciseId() };
            oStudy.ACAManager.Add(oOther);
            oOther.SetNumACAQuestions(EQuestionType.Enum.ACA_PAIR, 3, oStudy.QuestionManager.Count);
            var oExercise = new CAcaExercise { Name = "ACA", ExerciseId = oStudy.ACAManager.GetNextExerciseId() };
            oStudy.ACAManager.Add(oExercise);
            string[] astrAfterAdd = null;

            using (var frm = new frmACA { Exercise = oExercise })
            {
                frm.Shown += (s, e) =>
                {
                    Find<Button>(Find<Attributes>(frm).Single()).First(b => b.Text == "Add").PerformClick();
                    astrAfterAdd = Enumerable.Range(0, oStudy.QuestionManager.Count).Select(i => oStudy.QuestionManager[i].Name).ToArray();
                    Button(frm, "Cancel").PerformClick();
                };
                AnalysisRunTests.CloseMessages(() => frm.ShowDialog(), f => f == frm);
            }

            Assert.DoesNotContain(astrAfterAdd, n => n.StartsWith("ACA_"));
        }
    }
}
