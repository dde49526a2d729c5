using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using BRASATEC.ZaldeVia.Data;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace ZaldeVia.Tests
{
    /// <summary>
    /// Analyses run as frmStudy.HandleAnalysisClick runs them: the analysis dialog with the
    /// analyzer, Compute on the first exercise. The program runs as its demo; CBC counts and
    /// logit are allowed there on a study that is not a sample study with up to 5 respondents.
    /// </summary>
    public class AnalysisRunTests : IDisposable
    {
        private readonly string m_strFolder;
        private readonly CStudy m_oStudy;

        internal string Folder => m_strFolder;
        internal CStudy Study => m_oStudy;

        /// <summary>
        /// A new study "shoes" with a CBC exercise of two attributes (Brand: A/B, Color: Red/Blue),
        /// two fixed tasks of two concepts each, no None, and four respondents.
        /// Task 1 shows A-Red vs B-Blue, task 2 shows A-Blue vs B-Red.
        /// </summary>
        public AnalysisRunTests()
        {
            m_strFolder = Path.Combine(Path.GetTempPath(), "zvan" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(m_strFolder);
            CGlobalVariables.Singleton.EventManager = new CEventManager();
            CGlobalVariables.Singleton.RecentlyUsedMenuManager = new CRecentlyUsedMenuManager();
            CGlobalVariables.Singleton.LicenseManager = new CLicenseManager();
            m_oStudy = new CStudy();
            m_oStudy.Setup(EStudyMode.Enum.NORMAL);
            CGlobalVariables.Singleton.Study = m_oStudy;
            m_oStudy.NewStudy(Path.Combine(m_strFolder, "shoes.brasatec"));

            var oExercise = new CCbcExercise { Name = "shoes", NoneOption = ENoneAlternative.Enum.DO_NOT_INCLUDE };
            oExercise.ConceptsPerTask = 2;
            string[][] aLevels = { new[] { "A", "B" }, new[] { "Red", "Blue" } };
            string[] aAtts = { "Brand", "Color" };
            for (int a = 0; a < 2; a++)
            {
                oExercise.AttManager.Add(new CAttribute { Text = aAtts[a] });
                foreach (string strLevel in aLevels[a])
                {
                    oExercise.AttManager.AddLevel(new CLevel { Text = strLevel }, a);
                }
            }
            string strError = "";
            m_oStudy.NameManager.AddNameNoVerify(oExercise.Name, ENameType.Enum.EXERCISE, ref strError);
            m_oStudy.CBCManager.Add(oExercise);
            oExercise.SetChoiceTasks(EQuestionType.Enum.CBC_FIXED_TASK, 2, -1);
            oExercise.FixedTaskDesignManager.SetNumConjointTasks(2);
            oExercise.FixedTaskDesignManager.SetNumConjointConcepts(2, 2);
            int[][][] aDesign = { new[] { new[] { 0, 0 }, new[] { 1, 1 } }, new[] { new[] { 0, 1 }, new[] { 1, 0 } } };
            for (int t = 0; t < 2; t++)
                for (int c = 0; c < 2; c++)
                    for (int a = 0; a < 2; a++)
                        oExercise.FixedTaskDesignManager[t][c][a] = aDesign[t][c][a];

            // New settings leave fixed tasks out (holdouts); the settings' task filter takes them in.
            var oExerciseAna = (CCbcExerciseAna)oExercise.CreateExerciseAna();
            oExerciseAna.TasksNotIncluded.Clear();
            m_oStudy.CBCManager.SetExerciseAnaById(oExercise.ExerciseId, oExerciseAna);
        }

        /// <summary>
        /// Writes the respondents' answers (the concept chosen in each fixed task) to the study's data.
        /// </summary>
        private void AddRespondents(int[][] aChoices)
        {
            WriteData(new[] { "sys_CBCDesignID_shoes", "sys_CBCVersion_shoes", "shoes_Fixed1", "shoes_Fixed2" },
                aChoices.Select(a => new object[] { 1L, 1L, (long)a[0], (long)a[1] }).ToArray());
        }

        /// <summary>
        /// Writes one respondent a row (numbered from 1, status 5 = complete) with the given columns'
        /// values to the study's data; a string value makes a text column.
        /// </summary>
        internal static void WriteData(string[] aColumns, object[][] aRows)
        {
            aColumns = new[] { "sys_RespNum", "sys_RespStatus" }.Concat(aColumns).ToArray();
            using (RespondentsDataTable oData = RespondentsDataTable.GetRespondentsDataTable())
            {
                for (int i = 0; i < aColumns.Length; i++)
                {
                    Type oType = i < 2 ? typeof(long) : aRows[0][i - 2].GetType();
                    oData.AddColumn(new DataColumn(aColumns[i], oType), aColumns[i].StartsWith("sys_") ? RespondentsDataTable.VariableType.AutoField : RespondentsDataTable.VariableType.Collected);
                }
                for (int r = 0; r < aRows.Length; r++)
                {
                    string[] astrValues = new string[oData.ColumnCount];
                    foreach (DataColumn oColumn in oData.Schema.Columns)
                    {
                        int i = Array.IndexOf(aColumns, oColumn.ColumnName);
                        string strValue = i == 0 ? (r + 1).ToString() : i == 1 ? "5" : aRows[r][i - 2].ToString();
                        astrValues[Convert.ToInt32(oColumn.ExtendedProperties["data_index"])] = strValue;
                    }
                    oData.AddRespondent(r + 1, astrValues);
                }
                oData.Commit();
            }
        }

        /// <summary>
        /// Runs fAction with a timer that closes every message box the program shows, and returns
        /// the messages' texts.
        /// </summary>
        internal static string CloseMessages(Action fAction, Func<Form, bool> fKeep)
        {
            string strMessages = "";
            using (var oTimer = new Timer { Interval = 200 })
            {
                oTimer.Tick += (s, e) =>
                {
                    foreach (Form oForm in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (oForm is dlgAnalysisResults)
                        {
                            if (!fKeep(oForm))
                            {
                                oForm.Close();
                            }
                        }
                        else if (oForm is Report2Form)
                        {
                            oForm.AcceptButton.PerformClick();
                        }
                        else if (oForm.Modal && !fKeep(oForm))
                        {
                            // Mono's message box keeps its text in a field, not in a control.
                            strMessages += oForm.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(oForm) + "\n";
                            oForm.Close();
                        }
                    }
                };
                oTimer.Start();
                fAction();
            }
            return strMessages;
        }

        /// <summary>
        /// Opens the analysis dialog as HandleAnalysisClick does, presses Compute and closes the
        /// results window and any message the analysis shows; returns the texts of the messages.
        /// fKeep may take over a modal window or the results window the analysis opens (returning true).
        /// </summary>
        internal static string Run(IAnalyzer oAnalyzer, EAnalysisSettings.Enum enumSettingsUI, string strComputeCaption,
            IExerciseManager oExMgr = null, IAnaManager oAnaMgr = null, Func<Form, bool> fKeep = null)
        {
            using (var dlgSettings = new dlgAnalysis
            {
                Analyzer = oAnalyzer,
                ComputeCaption = strComputeCaption,
                SettingsUI = enumSettingsUI,
                ExerciseMgr = oExMgr ?? CGlobalVariables.Singleton.Study.CBCManager,
                ExerciseAnaMgr = oAnaMgr ?? CGlobalVariables.Singleton.Study.CBCManager
            })
            {
                dlgSettings.Shown += (s, e) =>
                {
                    dlgSettings.Controls.OfType<Button>().Single(b => b.Text == strComputeCaption).PerformClick();
                    dlgSettings.Close();
                };
                try
                {
                    return CloseMessages(() => dlgSettings.ShowDialog(), f => f == dlgSettings || (fKeep?.Invoke(f) ?? false));
                }
                finally
                {
                    (oAnalyzer as IDisposable)?.Dispose();
                }
            }
        }

        internal static ISheet OpenSheet(string strFile)
        {
            using (var oStream = File.OpenRead(strFile))
            {
                return new XSSFWorkbook(oStream).GetSheetAt(0);
            }
        }

        internal static string Cell(ISheet oSheet, int iRow, int iCol)
        {
            ICell oCell = oSheet.GetRow(iRow)?.GetCell(iCol);
            return oCell == null ? "" : oCell.CellType == CellType.Numeric ? oCell.NumericCellValue.ToString() : oCell.StringCellValue;
        }

        /// <summary>
        /// Brand A is chosen in 6 of its 8 showings (0.75), Red in 4 of 8 (0.5).
        /// </summary>
        [Fact]
        public void CbcCountsReportGivesChoiceProportions()
        {
            AddRespondents(new[] { new[] { 1, 1 }, new[] { 1, 1 }, new[] { 2, 1 }, new[] { 1, 2 } });

            string strMessages = Run(new CCBCCounts(), EAnalysisSettings.Enum.CBC_COUNTS, "Compute");

            string strFile = Path.Combine(m_strFolder, "shoes_counts", "shoes_counts_report.xlsx");
            Assert.True(File.Exists(strFile), strMessages);
            ISheet oSheet = OpenSheet(strFile);
            var oLabels = Enumerable.Range(0, oSheet.LastRowNum + 1).Select(r => Cell(oSheet, r, 0)).ToList();
            int iA = oLabels.IndexOf("A");
            int iRed = oLabels.IndexOf("Red");
            Assert.Equal("4", Cell(oSheet, iA - 1, 1));
            Assert.Equal(0.75, double.Parse(Cell(oSheet, iA, 1)), 3);
            Assert.Equal(0.25, double.Parse(Cell(oSheet, iA + 1, 1)), 3);
            Assert.Equal(0.5, double.Parse(Cell(oSheet, iRed, 1)), 3);
        }

        /// <summary>
        /// Brand's third level C is in no task: the within-attribute test has one degree of freedom.
        /// </summary>
        [Fact]
        public void CbcCountsLeaveALevelNeverShownOutOfTheDegreesOfFreedom()
        {
            m_oStudy.CBCManager.GetExercise(0).AttManager.AddLevel(new CLevel { Text = "C" }, 0);
            AddRespondents(new[] { new[] { 1, 1 }, new[] { 1, 1 }, new[] { 2, 1 }, new[] { 1, 2 } });

            Run(new CCBCCounts(), EAnalysisSettings.Enum.CBC_COUNTS, "Compute");

            ISheet oSheet = OpenSheet(Path.Combine(m_strFolder, "shoes_counts", "shoes_counts_report.xlsx"));
            int iRow = Enumerable.Range(0, oSheet.LastRowNum + 1).First(r => Cell(oSheet, r, 0) == "D.F.");
            Assert.Equal("1", Cell(oSheet, iRow, 1));
        }

        /// <summary>
        /// Best-worst tasks counted best only: the report's one sheet holds the best data.
        /// </summary>
        [Fact]
        public void CbcBestOnlyCountsReportKeepsItsBestDataSheet()
        {
            var oExercise = (CCbcExercise)m_oStudy.CBCManager.GetExercise(0);
            oExercise.ResponseType = ECbcResponseType.Enum.BEST_WORST;
            ((CCbcExerciseAna)m_oStudy.CBCManager.ExerciseAnaById(oExercise.ExerciseId)).CountsReportSettings.BestWorstTaskType = BRASATEC.Analysis.CBC.BestWorstBuildOptions.BestOnly;
            WriteData(new[] { "sys_CBCDesignID_shoes", "sys_CBCVersion_shoes", "shoes_Fixed1_b", "shoes_Fixed1_w", "shoes_Fixed2_b", "shoes_Fixed2_w" },
                new[] { new object[] { 1L, 1L, 1L, 2L, 2L, 1L }, new object[] { 1L, 1L, 1L, 2L, 1L, 2L } });

            string strMessages = Run(new CCBCCounts(), EAnalysisSettings.Enum.CBC_COUNTS, "Compute");

            string strFile = Path.Combine(m_strFolder, "shoes_counts", "shoes_counts_report.xlsx");
            Assert.True(File.Exists(strFile), strMessages);
            Assert.Equal("Best Data", OpenSheet(strFile).SheetName);
        }

        /// <summary>
        /// Concept 1 (A Red, then A Blue) is chosen in 3 of 4 answers to task 1 and 1 of 4 to task 2,
        /// so 2A + 2Red = ln 3 and 2A - 2Red = -ln 3: the logit effects are A = 0 and Red = ln(3)/2,
        /// each task of each respondent counted. The exercise has no None, while the logit settings ask
        /// to estimate the None utility (their default): the utilities file's header names the
        /// respondent and the four levels, one label a value, with no None label.
        /// </summary>
        [Fact]
        public void CbcLogitReportGivesUtilities()
        {
            AddRespondents(new[] { new[] { 1, 2 }, new[] { 1, 2 }, new[] { 2, 1 }, new[] { 1, 2 } });

            string strMessages = Run(new CCBCLogit(), EAnalysisSettings.Enum.CBC_LOGIT, "Calculate");

            string strFile = Path.Combine(m_strFolder, "shoes_logit", "shoes_logit_report.xlsx");
            Assert.True(File.Exists(strFile), strMessages);
            ISheet oSheet = OpenSheet(strFile);
            var oLabels = Enumerable.Range(0, oSheet.LastRowNum + 1).Select(r => Cell(oSheet, r, 0)).ToList();
            Assert.Equal(0, double.Parse(Cell(oSheet, oLabels.IndexOf("A"), 1)), 4);
            Assert.Equal(Math.Log(3) / 2, double.Parse(Cell(oSheet, oLabels.IndexOf("Red"), 1)), 4);
            string[] astrLines = File.ReadAllLines(Path.Combine(m_strFolder, "shoes_logit", "shoes_logit.csv"));
            Assert.Equal(5, astrLines[1].Split(',').Length);
            Assert.Equal(5, astrLines[0].Split(',').Length);
        }

        /// <summary>
        /// A utilities file of the two part-worth attributes (A 1, B -1, Red 0.5, Blue -0.5)
        /// reported with the default attribute info: Brand's range 2 and Color's range 1 give the
        /// importances 66.7 and 33.3.
        /// </summary>
        [Fact]
        public void HbuReportTakesAttributesFromTheFileWithTheDefaultAttributeInfo()
        {
            string strFile = Path.Combine(m_strFolder, "shoes.hbu");
            using (var oWriter = BRASATEC.Data.Legacy.LegacyUtilityFileWriter.Create(strFile))
            {
                var aeCodings = new[] { BRASATEC.Data.Conjoint.AttributeCodingMethod.PartWorth, BRASATEC.Data.Conjoint.AttributeCodingMethod.PartWorth };
                oWriter.WriteHeader(2, new[] { 2, 2 }, aeCodings, null, false, new[] { "A", "B", "Red", "Blue" });
                oWriter.WriteRespondent(1, 0.5, false, new[] { 1.0, -1.0, 0.5, -0.5 });
            }
            var oSpread = new FarPoint.Win.Spread.FpSpread();

            new CHbuReportWriter
            {
                FarPointSpread = new CFarPointSpread { Spread = oSpread },
                HbuFilename = strFile,
                AttMgr = m_oStudy.CBCManager.GetExercise(0).AttManager
            }.WriteResults();

            Assert.Equal(200.0 / 3, Convert.ToDouble(oSpread.Sheets[3].Cells[1, 1].Value), 4);
            Assert.Equal(100.0 / 3, Convert.ToDouble(oSpread.Sheets[3].Cells[1, 2].Value), 4);
        }

        /// <summary>
        /// Fixed tasks need no design file, so respondents without design data are estimated.
        /// </summary>
        [Fact]
        public void CbcLogitAndCountsReportsTakeFixedTasksWithoutDesignData()
        {
            WriteData(new[] { "shoes_Fixed1", "shoes_Fixed2" }, new[] { new object[] { 1L, 2L }, new object[] { 2L, 2L } });

            string strMessages = Run(new CCBCLogit(), EAnalysisSettings.Enum.CBC_LOGIT, "Calculate");

            Assert.True(File.Exists(Path.Combine(m_strFolder, "shoes_logit", "shoes_logit_report.xlsx")), strMessages);
            strMessages = Run(new CCBCCounts(), EAnalysisSettings.Enum.CBC_COUNTS, "Compute");
            Assert.True(File.Exists(Path.Combine(m_strFolder, "shoes_counts", "shoes_counts_report.xlsx")), strMessages);
        }

        internal static IEnumerable<Control> All(Control oParent)
        {
            return oParent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// Opens the analysis dialog as HandleAnalysisClick does and presses Settings...; fUser works in
        /// the CBC settings screen once its pages are loaded and names the button that closes it.
        /// </summary>
        internal static void Settings(EAnalysisSettings.Enum enumSettingsUI, Func<AnalysisSettingsForm, string> fUser)
        {
            using (var dlgSettings = new dlgAnalysis { SettingsUI = enumSettingsUI, ExerciseMgr = CGlobalVariables.Singleton.Study.CBCManager, ExerciseAnaMgr = CGlobalVariables.Singleton.Study.CBCManager })
            {
                dlgSettings.Shown += (s, e) =>
                {
                    dlgSettings.Controls.OfType<Button>().Single(b => b.Text == "Settings...").PerformClick();
                    dlgSettings.Close();
                };
                EventHandler oUser = (s, e) =>
                {
                    var oForm = Application.OpenForms.OfType<AnalysisSettingsForm>().FirstOrDefault(f => f.Visible);
                    NavigationTreeView nvSettings = oForm == null ? null : All(oForm).OfType<NavigationTreeView>().Single();
                    if (nvSettings != null && nvSettings.Enabled && nvSettings.Nodes.Count > 0)
                    {
                        string strButton = fUser(oForm);
                        All(oForm).OfType<Button>().Single(b => b.Text.Replace("&", "") == strButton).PerformClick();
                    }
                };
                Application.Idle += oUser;
                try
                {
                    dlgSettings.ShowDialog();
                }
                finally
                {
                    Application.Idle -= oUser;
                }
            }
        }

        /// <summary>
        /// Each page of each CBC analysis's settings screen has a title in the tree and shows its
        /// controls, every one inside its parent, no label over a box (e.g. HB's draws, Logit's convergence limit), each choice box's
        /// options whole beside its arrow and focused frame (Latent Class's best/worst answers) and the filters' column widths
        /// kept from the last opening.
        /// </summary>
        [Fact]
        public void CbcSettingsPagesShowTheirControlsInside()
        {
            AddRespondents(new[] { new[] { 1, 1 } });
            var oProblems = new List<string>();
            foreach (var enumSettings in new[] { EAnalysisSettings.Enum.CBC_COUNTS, EAnalysisSettings.Enum.CBC_LOGIT, EAnalysisSettings.Enum.CBC_LATENTCLASS, EAnalysisSettings.Enum.CBC_HB, EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH })
            {
                Settings(enumSettings, oForm =>
                {
                    NavigationTreeView nvSettings = All(oForm).OfType<NavigationTreeView>().Single();
                    foreach (NavigationTreeNode oNode in nvSettings.Nodes)
                    {
                        nvSettings.SelectedNode = oNode;
                        if (oNode.Text == "" || oNode.Panel.Controls.Count == 0)
                            oProblems.Add(enumSettings + " " + oNode.Name + ": no title or no controls");
                        oProblems.AddRange(All(oNode.Panel).Where(c => c.Visible && !c.Parent.ClientRectangle.Contains(c.Bounds))
                            .Select(c => enumSettings + " " + oNode.Name + ": " + c.GetType().Name + " " + c.Text + " " + c.Bounds + " outside " + c.Parent.ClientRectangle));
                        oProblems.AddRange(All(oNode.Panel).OfType<Label>().Where(l => l.Visible).SelectMany(l => l.Parent.Controls.Cast<Control>()
                            .Where(c => c.Visible && !(c is Label) && c.Bounds.IntersectsWith(l.Bounds)).Select(c => enumSettings + " " + oNode.Name + ": " + l.Text + " over " + c.GetType().Name)));
                        oProblems.AddRange(All(oNode.Panel).OfType<ComboBox>().Where(c => c.Visible).SelectMany(c => c.Items.Cast<object>().Select(c.GetItemText)
                            .Where(t => TextRenderer.MeasureText(t, c.Font, Size.Empty, TextFormatFlags.NoPadding).Width > c.Width - 22).Select(t => enumSettings + " " + oNode.Name + ": " + t + " cut in its box")));
                        foreach (FiltersListView lvFilters in All(oNode.Panel).OfType<FiltersListView>())
                        {
                            if (enumSettings != EAnalysisSettings.Enum.CBC_COUNTS && lvFilters.Columns[0].Width != 150)
                                oProblems.Add(enumSettings + ": the filters' name column widened before is " + lvFilters.Columns[0].Width);
                            lvFilters.Columns[0].Width = 150;
                        }
                    }
                    return "Cancel";
                });
            }
            Assert.Empty(oProblems);
        }

        /// <summary>
        /// The significance level chosen on the interaction search's Search Settings page is the one
        /// its search dialog starts at.
        /// </summary>
        [Fact]
        public void InteractionSearchStartsAtSignificanceLevelOfItsSettings()
        {
            AddRespondents(new[] { new[] { 1, 1 } });
            Settings(EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH, oForm =>
            {
                NavigationTreeView nvSettings = All(oForm).OfType<NavigationTreeView>().Single();
                nvSettings.SelectedNode = nvSettings.Nodes["Search Settings"];
                foreach (ComboBox cboLevel in All(oForm).OfType<ISTSettings>().SelectMany(c => c.Controls.OfType<ComboBox>()))
                    cboLevel.SelectedIndex = 2;
                return "OK";
            });
            decimal dStart = 0;
            Run(new CInteractionSearchTool(), EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH, "Search", fKeep: f =>
            {
                if (!(f is dlgCBCInteractionSearchTool))
                    return false;
                dStart = All(f).OfType<NumericUpDown>().Single().Value;
                f.Close();
                return true;
            });
            Assert.Equal(0.1m, dStart);
        }

        /// <summary>
        /// The predefined lists "carattributes" (Brand, Color) and aLevelLists (each its name, then its items) in the
        /// study, and a new ACBC exercise "cars" with an attribute in BYO on each level list.
        /// </summary>
        internal static CAcbcExercise NewCarsExercise(CStudy oStudy, params string[][] aLevelLists)
        {
            foreach (string[] astrList in new[] { new[] { "carattributes", "Brand", "Color" } }.Concat(aLevelLists))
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
            foreach (string[] astrList in aLevelLists)
            {
                oExercise.AttributeListManager.Attributes.Add(new CAcbcAttribute { LevelListName = astrList[0], IncludeInByo = true });
            }
            return oExercise;
        }

        /// <summary>
        /// The ACBC exercise "cars" on the attribute list Brand (A/B), Color (Red/Blue) and one
        /// respondent's BYO concept and two choice tasks.
        /// </summary>
        internal static void AddCarsExercise(CStudy oStudy)
        {
            CAcbcExercise oExercise = NewCarsExercise(oStudy, new[] { "brands", "A", "B" }, new[] { "colors", "Red", "Blue" });
            string strError = "";
            oStudy.NameManager.AddNameNoVerify(oExercise.Name, ENameType.Enum.EXERCISE, ref strError);
            oStudy.AcbcManager.Add(oExercise);
            oStudy.AcbcManager.SetExerciseAnaById(oExercise.ExerciseId, oExercise.CreateExerciseAna());
            WriteData(new[] { "sys_ACBC_cars_atts", "sys_ACBC_cars_byo", "sys_ACBC_cars_design1", "cars_ChoiceTask1_shown", "cars_ChoiceTask1", "cars_ChoiceTask2_shown", "cars_ChoiceTask2" },
                new[] { new object[] { "1,2", "1,1", "[[1,1,1],[2,2,2],[3,1,2],[4,2,1]]", "1,2", 1L, "3,4", 2L } });
        }

        /// <summary>
        /// Adds a MaxDiff exercise "fruit" on the list Apple, Banana, Cherry, Date: one version of four
        /// sets of three items. Three respondents pick the first-listed item of a set as best and the
        /// last as worst, one the other way round.
        /// </summary>
        internal static void AddFruitExercise(CStudy oStudy)
        {
            var oList = new CPredefinedList("fruitlist");
            foreach (string strItem in new[] { "Apple", "Banana", "Cherry", "Date" })
            {
                oList.Add(new CListItem { Text = strItem });
            }
            oStudy.ListManager.Add(oList);
            var oExercise = new CMaxDiffExercise { Name = "fruit", ListName = "fruitlist", ExerciseId = oStudy.MaxDiffManager.GetNextExerciseId() };
            oExercise.DesignParams.NumItems = 4;
            oExercise.DesignParams.NumItemsPerSet = 3;
            oExercise.DesignParams.NumVersions = 1;
            string strError = "";
            oStudy.NameManager.AddNameNoVerify(oExercise.Name, ENameType.Enum.EXERCISE, ref strError);
            oStudy.MaxDiffManager.Add(oExercise);
            oStudy.MaxDiffManager.SetQuestions("fruit", 4, 0);

            // The design file as CMaxDiffDesignFile reads it: version, exercise, design, origin
            // (generated), designer version, then versions, sets, items per set and the items.
            int[][] aSets = { new[] { 0, 1, 2 }, new[] { 1, 2, 3 }, new[] { 0, 2, 3 }, new[] { 0, 1, 3 } };
            var oFile = new UTF8File.CoBinaryFile();
            oFile.Create(oStudy.Path + "\\" + oStudy.Name + oExercise.DesignFileNameSuffix);
            foreach (int i in new[] { 1, oExercise.ExerciseId, (int)oExercise.DesignParams.DesignId, 1 })
            {
                oFile.WriteInt(i);
            }
            oFile.WriteByte(1);
            foreach (int i in new[] { 1, 4, 3 }.Concat(aSets.SelectMany(a => a)))
            {
                oFile.WriteShort((short)i);
            }
            oFile.Close();

            string strDesign = "MXD" + oExercise.ExerciseId + "_" + oExercise.DesignParams.DesignId + "_1";
            var aColumns = new[] { "sys_MXDDesignID_fruit", "sys_MXDVersion_fruit" }.Concat(
                Enumerable.Range(1, 4).SelectMany(n => new[] { "fruit_" + n + "_b", "fruit_" + n + "_w" })).ToArray();
            WriteData(aColumns, Enumerable.Range(0, 4).Select(r => new object[] { strDesign, 1L }.Concat(
                aSets.SelectMany(a => r < 3 ? new object[] { a[0] + 1L, a[2] + 1L } : new object[] { a[2] + 1L, a[0] + 1L })).ToArray()).ToArray());
        }

        /// <summary>
        /// The fruit MaxDiff exercise (AddFruitExercise): the scores fall from Apple to Date.
        /// </summary>
        [Fact]
        public void MaxDiffLogitReportOrdersItemScores()
        {
            AddFruitExercise(m_oStudy);

            string strMessages = Run(new CMaxDiffScoresLogit(), EAnalysisSettings.Enum.MAXDIFF_LOGIT, "Calculate", m_oStudy.MaxDiffManager, m_oStudy.MaxDiffAnaManager);

            string strReport = Path.Combine(m_strFolder, "fruit_scores_logit", "fruit_scores_logit_report.xlsx");
            Assert.True(File.Exists(strReport), strMessages);
            ISheet oSheet = OpenSheet(strReport);
            var oLabels = Enumerable.Range(0, oSheet.LastRowNum + 1).Select(r => Cell(oSheet, r, 0)).ToList();
            var aScores = new[] { "Apple", "Banana", "Cherry", "Date" }.Select(l => double.Parse(Cell(oSheet, oLabels.IndexOf(l), 1))).ToArray();
            Assert.True(aScores[0] > aScores[1] && aScores[1] > aScores[2] && aScores[2] > aScores[3], string.Join(" ", aScores));
        }

        /// <summary>
        /// Adds a CVA exercise "bikes" (Brand: A/B, Color: Red/Blue) of four single-concept tasks, its
        /// design imported from a CSV as the program imports one, and four respondents' ratings.
        /// </summary>
        internal static void AddBikesExercise(CStudy oStudy)
        {
            var oExercise = new CCvaExercise { Name = "bikes", ExerciseId = oStudy.CVAManager.GetNextExerciseId() };
            string[][] aLevels = { new[] { "A", "B" }, new[] { "Red", "Blue" } };
            for (int a = 0; a < 2; a++)
            {
                oExercise.AttManager.Add(new CAttribute { Text = a == 0 ? "Brand" : "Color" });
                foreach (string strLevel in aLevels[a])
                {
                    oExercise.AttManager.AddLevel(new CLevel { Text = strLevel }, a);
                }
            }
            oExercise.DesignParams.TaskType = ECvaWebTaskType.Enum.SINGLE;
            oExercise.DesignParams.NumTasks = 4;
            oExercise.DesignParams.NumVersions = 1;
            string strError = "";
            oStudy.NameManager.AddNameNoVerify(oExercise.Name, ENameType.Enum.EXERCISE, ref strError);
            oStudy.CVAManager.Add(oExercise);
            oStudy.CVAManager.SetExerciseAnaById(oExercise.ExerciseId, oExercise.CreateExerciseAna());
            string strCsv = Path.Combine(oStudy.Path, "bikes_design.csv");
            File.WriteAllLines(strCsv, new[] { "1,1,1,1,1", "1,2,1,1,2", "1,3,1,2,1", "1,4,1,2,2" });
            new CCVADesignFile().ImportDesignFile(strCsv, false, Path.Combine(oStudy.Path, oStudy.Name + oExercise.DesignFileNameSuffix), oExercise);
            WriteData(new[] { "sys_CVAVersion_bikes", "bikes_1", "bikes_2", "bikes_3", "bikes_4" },
                Enumerable.Range(0, 4).Select(r => new object[] { 1L, 9L - r, 7L, 5L, 3L + r }).ToArray());
        }

        /// <summary>
        /// On the bikes CVA exercise (AddBikesExercise) the build succeeds, and the OLS engine,
        /// which the demo has no licence for, refuses to unlock.
        /// </summary>
        [Fact]
        public void CvaOlsEndsAtEngineUnlockRefusal()
        {
            AddBikesExercise(m_oStudy);

            string strMessages = Run(new CCvaOls(), EAnalysisSettings.Enum.CVA_OLS, "Calculate", m_oStudy.CVAManager, m_oStudy.CVAManager);

            Assert.Contains("The CVA OLS Engine could not be unlocked.", strMessages);
            Assert.False(File.Exists(Path.Combine(m_strFolder, "bikes_ols", "bikes_ols_report.xlsx")));
        }

        public void Dispose()
        {
            CGlobalVariables.Singleton.Study = null;
            try
            {
                Directory.Delete(m_strFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
