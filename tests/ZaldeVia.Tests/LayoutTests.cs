using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    /// <summary>
    /// Screens whose parts lay out their controls with Bottom/Right anchors, opened as the program opens
    /// them: each part's controls lie inside the part.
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
        /// Write Questionnaire > a Ranking question > Edit...: the response options' list, item box and
        /// Add / Remove, so new options can be typed.
        /// </summary>
        [Fact]
        public void RankingEditorResponseOptions()
        {
            var oStudy = NewStudy(Path.Combine(m_strDir, "rank.brasatec"));
            string strOutside = null;
            EventHandler oLook = (s, e) =>
            {
                Control ctl = Application.OpenForms.Cast<Form>().Where(f => f.Visible).SelectMany(All).FirstOrDefault(c => c is QuestionListManager);
                if (ctl != null)
                {
                    strOutside = Outside(ctl);
                    ctl.FindForm().Close();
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
            Assert.Equal("", strOutside);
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
