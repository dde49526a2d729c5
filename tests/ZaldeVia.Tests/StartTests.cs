/*
 * Walks the program's start as a user would take it and then checks the study that File > New
 * Study makes. An Application.Idle handler finds the licence prompt's "&Run Demo" button and
 * clicks it while CheckLicense blocks on that prompt. Then the event and recent-file managers and
 * the main window are set on CGlobalVariables.Singleton, which every later step reads. The finally
 * block clears the window and study from that shared object and deletes the temporary folder, so
 * later tests do not see them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Searches depth first in control order and returns the first Button whose text matches
        /// exactly, or null. A Button is checked itself and not searched further.
        /// </summary>
        private static Button FindButton(Control oParent, string strText)
        {
            foreach (Control oControl in oParent.Controls)
            {
                Button oButton = oControl as Button ?? FindButton(oControl, strText);
                if (oButton != null && oButton.Text == strText)
                {
                    return oButton;
                }
            }
            return null;
        }

        /// <summary>
        /// Program.Main's start as the user takes it: the licence prompt answered with Run Demo, the
        /// event and recent-file managers, the main window, then File > New Study's study on disk with
        /// its study window in the main window.
        /// </summary>
        [Fact]
        public void RunDemoThenNewStudyOpensTheStudyWindow()
        {
            string strFolder = Path.Combine(Path.GetTempPath(), "zvstart" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(Path.Combine(strFolder, "first"));
            CGlobalVariables.Singleton.LicenseManager = new CLicenseManager();
            EventHandler oRunDemo = null;
            // Set to null first so the lambda can refer to itself and unsubscribe. It runs
            // whenever the message loop goes idle, including while the prompt is showing. It
            // unsubscribes before clicking, so it clicks at most once.
            oRunDemo = (sender, e) =>
            {
                Button oButton = Application.OpenForms.Cast<Form>().Select(f => FindButton(f, "&Run Demo")).FirstOrDefault(b => b != null);
                if (oButton != null)
                {
                    Application.Idle -= oRunDemo;
                    oButton.PerformClick();
                }
            };
            Application.Idle += oRunDemo;
            bool bLicense = CGlobalVariables.Singleton.LicenseManager.CheckLicense();
            // Removes the handler even if no Run Demo button was ever found.
            Application.Idle -= oRunDemo;
            CGlobalVariables.Singleton.EventManager = new CEventManager();
            CGlobalVariables.Singleton.RecentlyUsedMenuManager = new CRecentlyUsedMenuManager();
            CGlobalVariables.Singleton.FrmApp = new frmZaldeVia();
            frmZaldeVia oMain = CGlobalVariables.Singleton.FrmApp;
            try
            {
                oMain.Show();
                // The "first" subfolder was created above, so the new study's file has a folder to
                // go in.
                string strStudyFile = Path.Combine(strFolder, "first", "first.brasatec");

                Assert.False(bLicense);
                Assert.True(CGlobalVariables.Singleton.LicenseManager.IsDemo, "demo");
                Assert.True(oMain.NewStudy(strStudyFile));
                Assert.True(File.Exists(strStudyFile));
                frmStudy oStudyForm = CGlobalVariables.Singleton.Study.StudyForm;
                Assert.Same(oMain, oStudyForm.MdiParent);
                Assert.True(oStudyForm.Visible, "visible");
                Assert.Equal("first", oStudyForm.Text);
            }
            finally
            {
                oMain.Close();
                oMain.Dispose();
                CGlobalVariables.Singleton.FrmApp = null;
                CGlobalVariables.Singleton.Study = null;
                Directory.Delete(strFolder, true);
            }
        }
    }
}
