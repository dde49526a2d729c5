/*
 * Handlers for the Help menu commands. Most of them forward to Program or open a web page under
 * the product's site. The tutorial commands build a path from the application folder, check that
 * the file exists, and hand it to ShellExecute. Errors are reported in a message box titled with
 * the program title rather than thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    using Application = System.Windows.Forms.Application;

    /// <summary>
    /// The Help menu's commands, shared by the main window and the study window.
    /// </summary>
    public static partial class GlobalMethods
    {
        /// <summary>
        /// This is the base address for the web page commands; each command appends a relative path
        /// ending with a slash.
        /// </summary>
        private const string WebSite = "http://www.fabrikamlabs.example/";
        private const string TutorialsFolder = "Tutorials";

        /// <summary>
        /// About / License: the licence form, after which the licences are read again and the study
        /// window shows what they allow.
        /// </summary>
        public static void HelpAboutMenu_Click()
        {
            // The licences are updated before the UPDATED_LICENSE_INFO event is raised, so any
            // window handling that event sees the updated licences.
            CGlobalVariables.Singleton.LicenseManager.UpdateLicenses();
            CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.UPDATED_LICENSE_INFO);
        }

        public static void HelpAcademicRestriction_Click()
        {
            Program.ShowAcademicUseRestriction();
        }

        /// <summary>
        /// Each tutorial command differs only in the file name it passes to OpenTutorial.
        /// </summary>
        public static void HelpACATutorialMenu_Click()
        {
            OpenTutorial("ACA Tutorial.pdf");
        }

        public static void HelpACBCTutorialMenu_Click()
        {
            OpenTutorial("ACBC Tutorial.pdf");
        }

        public static void HelpCBCTutorialMenu_Click()
        {
            OpenTutorial("CBC Tutorial.pdf");
        }

        public static void HelpCVATutorialMenu_Click()
        {
            OpenTutorial("CVA Tutorial.pdf");
        }

        public static void HelpMaxDiffTutorialMenu_Click()
        {
            OpenTutorial("MaxDiff Tutorial.pdf");
        }

        public static void HelpCheckForNewerVersionMenu_Click()
        {
            Program.CheckForUpdates(true);
        }

        public static void HelpContentsMenu_Click()
        {
            Program.ShowOnlineHelp();
        }

        public static void HelpManualMenu_Click()
        {
            Program.ShowManual();
        }

        public static void HelpOnlineGettingStartedMenu_Click()
        {
            OpenWebPage(WebSite + "getting-started/");
        }

        public static void HelpProductBlog_Click()
        {
            OpenWebPage(WebSite + "blog/");
        }

        public static void HelpZaldeViaOnTheWebMenu_Click()
        {
            Program.ShowWebsite();
        }

        public static void HelpWhatsNewMenu_Click()
        {
            Program.ShowHelpTopic(null, "HID_WHATS_NEW");
        }

        /// <summary>
        /// Opens a tutorial document of the Tutorials folder beside the program.
        /// </summary>
        private static void OpenTutorial(string strFile)
        {
            // The two Path.Combine calls build ApplicationPath, then Tutorials, then the file, for
            // example ApplicationPath\Tutorials\CBC Tutorial.pdf.
            string strPath = Path.Combine(Path.Combine(CGlobalVariables.Singleton.ApplicationPath, TutorialsFolder), strFile);
            // The existence check comes first so that a missing tutorial gets its own message
            // naming the full path, and ShellExecute is not attempted.
            if (!File.Exists(strPath))
            {
                MessageBox.Show("The tutorial '" + strPath + "' is missing.", GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            string strError = ShellExecute("open", strPath, ProcessWindowStyle.Normal);
            // Any text other than the empty string returned by ShellExecute is treated as an error
            // and shown below the path.
            if (strError != "")
            {
                MessageBox.Show("Unable to open " + strPath + "\n\n" + strError, GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private static void OpenWebPage(string strUrl)
        {
            // The error reporting is the same as in OpenTutorial, but an address gets no existence
            // check.
            string strError = ShellExecute("open", strUrl, ProcessWindowStyle.Normal);
            if (strError != "")
            {
                MessageBox.Show("Unable to open " + strUrl + "\n\n" + strError, GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
