using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    /// <summary>
    /// Screens whose parts lay out their controls with Bottom/Right anchors or fixed sizes, opened as the program
    /// opens them: each part's controls lie inside the part, a report's texts inside their cells.
    /// </summary>
    public class LayoutTests : StudyFolderTests
    {
        private static IEnumerable<Control> All(Control oParent)
        {
            return oParent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// The controls of ctl that lie outside its client area.
        /// </summary>
        private static string Outside(Control ctl)
        {
            return string.Join(", ", ctl.Controls.Cast<Control>().Where(c => !ctl.ClientRectangle.Contains(c.Bounds)).Select(c => c.Text + c.Bounds));
        }

        /// <summary>
        /// The controls of ctl that lie over another of them.
        /// </summary>
        private static string Covered(Control ctl)
        {
            Control[] aControls = ctl.Controls.Cast<Control>().ToArray();
            return string.Join(", ", from c in aControls from d in aControls where c != d && c.Bounds.IntersectsWith(d.Bounds) select c.Text + c.Bounds);
        }

        /// <summary>
        /// Write Questionnaire > a Ranking question > Edit...: what look finds in the editor as it shows.
        /// </summary>
        private string LookAtRankingEditor(Func<Form, string> look)
        {
            var oStudy = NewStudy(Path.Combine(m_strDir, "rank.brasatec"));
            string strFound = null;
            EventHandler oLook = (s, e) =>
            {
                Form frmEditor = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text.StartsWith("Ranking Question"));
                if (frmEditor != null)
                {
                    strFound = look(frmEditor);
                    frmEditor.Close();
                }
            };
            using (var frm = new frmWriteQuest { Study = oStudy })
            {
                frm.Show();
                Func<string, Control> Find = strText => All(frm).First(c => c.Text == strText || c.Name == strText);
                ((ComboBox)Find("cboAdd")).SelectedItem = "Ranking";
                ((Button)Find("Add")).PerformClick();
                Application.Idle += oLook;
                ((Button)Find("Edit...")).PerformClick();
                Application.Idle -= oLook;
                frm.Close();
            }
            return strFound;
        }

        /// <summary>
        /// The Ranking editor's response options' list, item box and Add / Remove, so new options can be typed.
        /// </summary>
        [Fact]
        public void RankingEditorResponseOptions()
        {
            Assert.Equal("", LookAtRankingEditor(frm => Outside(All(frm).First(c => c is QuestionListManager))));
        }

        /// <summary>
        /// The Ranking editor's Response Option Format: the format editor (up to its alignment box) inside its frame; each of
        /// the editor's (scaled) color pickers with its button beside its box.
        /// </summary>
        [Fact]
        public void RankingEditorResponseOptionFormat()
        {
            Assert.Equal("", LookAtRankingEditor(frm => Outside(All(frm).First(c => c.Name == "fraRespOptFormat"))
                + string.Concat(All(frm).OfType<ColorPicker>().Select(Covered))));
        }

        /// <summary>
        /// The Ranking editor's Rename / Advanced / Preview / OK / Cancel below its tabs: under Mono the caption that
        /// its Text (set after ControlBox = false) brings must not take its height from the client area.
        /// </summary>
        [Fact]
        public void RankingEditorButtons()
        {
            Assert.Equal("", LookAtRankingEditor(Outside));
        }

        /// <summary>
        /// The CBC exercise screen's Design, Format and Task Labels tabs: the attribute randomization, the text
        /// format editors and the corner labels' editors each lie inside their parents, as do the Format tab's Shelf-Facing
        /// Display Settings (its color pickers' captions); the Question Text tab's
        /// alignment boxes (in the headers' Courier New) show their options whole.
        /// </summary>
        [Fact]
        public void CbcScreenDesignFormatAndTaskLabels()
        {
            var oStudy = NewStudy(Path.Combine(m_strDir, "cbc.brasatec"));
            var oExercise = new CCbcExercise { Name = "cars", ExerciseId = oStudy.CBCManager.GetNextExerciseId() };
            oStudy.CBCManager.Add(oExercise);
            oExercise.SetChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, 4, -1);
            string strOutside = "";
            using (var frm = new frmCBC { Exercise = oExercise })
            {
                frm.Show();
                TabControl tabs = All(frm).OfType<TabControl>().First();
                foreach (TabPage oTab in tabs.TabPages.Cast<TabPage>().Where(t => t.Text == "Design" || t.Text == "Format" || t.Text == "Task Labels"))
                {
                    tabs.SelectedTab = oTab;
                    strOutside += string.Concat(new[] { oTab }.Concat(All(oTab)).Select(Outside));
                }
                tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().First(t => t.Text == "Format");
                ((ComboBox)All(frm).First(c => c.Name == "cboDisplayType")).SelectedIndex = 1;
                AnalysisRunTests.CloseMessages(((Button)All(frm).First(c => c.Name == "cmdDisplayTypeSettings")).PerformClick, f =>
                {
                    strOutside += string.Concat(new[] { f }.Concat(All(f)).Select(Outside));
                    return false;
                });
                tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().First(t => t.Text == "Question Text");
                strOutside += string.Concat(All(tabs.SelectedTab).OfType<ComboBox>().Where(c => c.Items.Contains("Default") && TextRenderer.MeasureText("Default", c.Font, Size.Empty, TextFormatFlags.NoPadding).Width + 20 > c.Width).Select(c => "alignment box cut " + c.Width));
            }
            Assert.Equal("", strOutside);
        }

        /// <summary>
        /// The ACBC screen's Conditional Display tab (its BYO default display and attribute label boxes, with their
        /// HTML toolbars, inside them; the Questions After BYO frame's controls covering none of one another), its Shared
        /// Question Settings tab (the alternating color pickers inside their frame and apart) and the
        /// CBC screen's Design tab > None Option Settings... (the dual-response question text's editor with its format row).
        /// </summary>
        [Fact]
        public void AcbcConditionalDisplayAlternatingColorsAndCbcNoneOptionSettings()
        {
            var oStudy = NewStudy(Path.Combine(m_strDir, "cars.brasatec"));
            CAcbcExercise oAcbc = AnalysisRunTests.NewCarsExercise(oStudy, new[] { "brands", "A", "B" });
            oStudy.AcbcManager.Add(oAcbc);
            string strOutside = "", strCovered = "";
            AnalysisRunTests.CloseMessages(() => GlobalMethods.ShowAcbcSettingsDlg(oAcbc.ExerciseId), f =>
            {
                TabControl tabs = All(f).OfType<TabControl>().First();
                tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(t => t.Text == "Conditional Display");
                strOutside += string.Concat(All(tabs.SelectedTab).Where(c => c.Name.StartsWith("fraCondDisplay") || c is ScriptTextBox).Select(Outside));
                strCovered += Covered(All(tabs.SelectedTab).Single(c => c.Name == "fraCondDisplayAfterByo"));
                tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(t => t.Text == "Shared Question Settings");
                Control fraColors = All(tabs.SelectedTab).Single(c => c.Name == "fraAlternatingColors");
                strOutside += string.Concat(new[] { fraColors }.Concat(fraColors.Controls.Cast<Control>()).Select(Outside));
                strCovered += Covered(fraColors);
                return false;
            });
            var oCbc = new CCbcExercise { Name = "bikes", ExerciseId = oStudy.CBCManager.GetNextExerciseId() };
            oStudy.CBCManager.Add(oCbc);
            using (var frm = new frmCBC { Exercise = oCbc })
            {
                frm.Show();
                All(frm).OfType<TabControl>().First().SelectedIndex = 3;
                ((ComboBox)All(frm).First(c => c.Name == "cboNoneOption")).SelectedIndex = 2;
                AnalysisRunTests.CloseMessages(((Button)All(frm).First(c => c.Name == "cmdNoneOptionSettings")).PerformClick, f =>
                {
                    strOutside += string.Concat(new[] { f }.Concat(All(f)).Select(Outside));
                    return false;
                });
            }
            Assert.Equal("", strOutside);
            Assert.Equal("", strCovered);
        }

        /// <summary>
        /// Compose > Lists, a predefined list added: its members box, item box and Add / Edit / Delete /
        /// Move Up / Move Down.
        /// </summary>
        [Fact]
        public void ListsScreenPredefinedList()
        {
            using (var frm = new ListsForm { Study = NewStudy(Path.Combine(m_strDir, "lists.brasatec")) })
            {
                frm.Show();
                Func<string, Control> Find = strName => All(frm).First(c => c.Name == strName);
                Find("txtListName").Text = "Colors";
                ((Button)Find("cmdAddPredefined")).PerformClick();
                Assert.True(Find("ctrlPredefinedList").Visible);
                Assert.Equal("", Outside(Find("ctrlPredefinedList")));
            }
        }

        /// <summary>
        /// File > Study Notes: the editor's text box fills the editor (under Mono a multiline TextBox took one
        /// line's height as its handle was made), and lines typed into it become the study's notes.
        /// </summary>
        [Fact]
        public void StudyNotesEditorTakesTypedLines()
        {
            var oStudy = NewStudy(Path.Combine(m_strDir, "notes.brasatec"));
            Size oEditor = Size.Empty, oBox = Size.Empty;
            EventHandler oUser = (s, e) =>
            {
                Form frmNotes = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == "Study Notes");
                if (frmNotes != null && oBox.IsEmpty)
                {
                    TextBox txtNotes = All(frmNotes).OfType<TextBox>().Single();
                    oEditor = txtNotes.Parent.ClientSize;
                    oBox = txtNotes.Size;
                    Type(frmNotes, "ab\rcd");
                    ((Button)All(frmNotes).First(c => c.Text == "OK")).PerformClick();
                }
            };
            using (var frm = new frmStudy())
            {
                Application.Idle += oUser;
                frm.mnuFileStudyNotes.PerformClick();
                Application.Idle -= oUser;
            }
            Assert.Equal(oEditor, oBox);
            Assert.Equal("ab\r\ncd", oStudy.StudyNotes);
        }

        /// <summary>
        /// The Build Report that MaxDiff HB shows before it estimates (on AnalysisRunTests' fruit exercise): each
        /// label and value fits its column.
        /// </summary>
        [Fact]
        public void MaxDiffHbBuildReportCellsFitTheirColumns()
        {
            string strCut = null;
            using (var oRun = new AnalysisRunTests())
            {
                AnalysisRunTests.AddFruitExercise(oRun.Study);
                AnalysisRunTests.Run(new CMaxDiffScoresHB(), EAnalysisSettings.Enum.MAXDIFF_HB, "Calculate", oRun.Study.MaxDiffManager, oRun.Study.MaxDiffAnaManager, f =>
                {
                    var frmReport = f as BuildReport;
                    if (frmReport != null && strCut == null)
                    {
                        var oSheet = frmReport.ReportFPGrid.ActiveSheet;
                        strCut = string.Join(", ", Enumerable.Range(0, oSheet.RowCount).SelectMany(r => Enumerable.Range(0, oSheet.ColumnCount)
                            .Where(c => oSheet.GetPreferredCellSize(r, c).Width > oSheet.Columns[c].Width).Select(c => oSheet.Cells[r, c].Text)));
                        frmReport.CancelButton.PerformClick();
                    }
                    return frmReport != null;
                });
            }
            Assert.Equal("", strCut);
        }

        /// <summary>
        /// The results window as the analyses open it (here as CBC counts does): Help, Open Folder, Close
        /// and the output folder's label in its button panel.
        /// </summary>
        [Fact]
        public void AnalysisResultsButtons()
        {
            using (var dlg = new dlgAnalysisResults { Text = "CBC Counts Report", HelpContextId = "HID_counting_analysis", OutputFolder = m_strDir })
            {
                dlg.Show();
                Assert.Equal("", Outside(((Control)dlg.CancelButton).Parent));
            }
        }
    }
}
