using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    /// <summary>
    /// Faults found by using the study window's menus as a new user does.
    /// </summary>
    public class MenusSweepTests : IDisposable
    {
        private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "zvms" + Guid.NewGuid().ToString("N").Substring(0, 8));
        private readonly CStudy m_oStudy = new CStudy();

        public MenusSweepTests()
        {
            Directory.CreateDirectory(Path.Combine(m_strFolder, "ms"));
            CGlobalVariables.Singleton.EventManager = new CEventManager();
            CGlobalVariables.Singleton.RecentlyUsedMenuManager = new CRecentlyUsedMenuManager();
            CGlobalVariables.Singleton.LicenseManager = new CLicenseManager();
            m_oStudy.Setup(EStudyMode.Enum.NORMAL);
            CGlobalVariables.Singleton.Study = m_oStudy;
            m_oStudy.NewStudy(Path.Combine(m_strFolder, "ms", "ms.brasatec"));
        }

        public void Dispose()
        {
            CGlobalVariables.Singleton.Study = null;
            Directory.Delete(m_strFolder, true);
        }

        /// <summary>
        /// Field > Create Paper &amp; Pencil Interviews on a CVA exercise whose design holds fewer versions than its
        /// settings (the demo's design has one): the interviews of the design's versions are written.
        /// </summary>
        [Fact]
        public void PaperAndPencilInterviewsStopAtTheDesignsVersions()
        {
            AnalysisRunTests.AddBikesExercise(m_oStudy);
            CCvaExercise oExercise = m_oStudy.CVAManager.ExerciseByName("bikes");
            CStudy oSubset = m_oStudy.GetPreviewClone();
            oSubset.Name = m_oStudy.Name;
            oSubset.CVAManager.Add(oExercise.Clone());
            string strFolder = Path.Combine(m_strFolder, "pnp");
            using (var oDialog = new dlgCreatePaperAndPencilInterviews { NumberOfVersions = 3, OutputFolder = strFolder, ExerciseName = "bikes", StudyName = "ms", Study = oSubset })
            {
                oDialog.Show();
                string strMessages = AnalysisRunTests.CloseMessages(() => oDialog.Controls.OfType<Button>().First(b => b.Text == "Create").PerformClick(), f => f == oDialog);
                Assert.StartsWith("1 interview version(s) written", strMessages);
            }
            Assert.Contains("Brand: ", File.ReadAllText(Path.Combine(strFolder, "ms_bikes_Version1.txt")));
        }

        /// <summary>
        /// File > Save Study As offers the folder holding the study's folder, so that the copy does not land
        /// inside the study's own folder.
        /// </summary>
        [Fact]
        public void SaveStudyAsOffersTheStudiesFolder()
        {
            string strLocation = null;
            using (var frm = new frmStudy())
            using (var oTimer = new Timer { Interval = 200 })
            {
                oTimer.Tick += (s, e) =>
                {
                    dlgNewStudy dlg = Application.OpenForms.OfType<dlgNewStudy>().FirstOrDefault();
                    if (dlg != null)
                    {
                        strLocation = dlg.Controls.OfType<TextBox>().Last().Text;
                        dlg.Close();
                    }
                };
                oTimer.Start();
                frm.mnuFileSaveAs_Click(null, EventArgs.Empty);
            }
            Assert.Equal(m_strFolder + Path.DirectorySeparatorChar, strLocation);
        }
    }
}
