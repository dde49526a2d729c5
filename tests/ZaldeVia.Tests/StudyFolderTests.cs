using System;
using System.IO;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;

namespace ZaldeVia.Tests
{
    /// <summary>
    /// A test class with its own folder for study files and the program's managers as the main window
    /// sets them up; the folder goes when the tests are done.
    /// </summary>
    public abstract class StudyFolderTests : IDisposable
    {
        protected readonly string m_strDir = Path.Combine(Path.GetTempPath(), "zv-" + Guid.NewGuid().ToString("N"));

        protected StudyFolderTests()
        {
            Directory.CreateDirectory(m_strDir);
            CGlobalVariables.Singleton.LicenseManager = new CLicenseManager();
            CGlobalVariables.Singleton.EventManager = new CEventManager();
            CGlobalVariables.Singleton.RecentlyUsedMenuManager = new CRecentlyUsedMenuManager();
        }

        public void Dispose()
        {
            CGlobalVariables.Singleton.Study = null;
            Directory.Delete(m_strDir, true);
        }

        /// <summary>
        /// As frmZaldeVia.NewStudy: a study set up, registered and created in its file.
        /// </summary>
        protected static CStudy NewStudy(string strFile)
        {
            return CurrentStudy(oStudy => oStudy.NewStudy(strFile));
        }

        /// <summary>
        /// As frmZaldeVia.OpenStudy: a study set up, registered and read from its file.
        /// </summary>
        protected static CStudy OpenStudy(string strFile)
        {
            return CurrentStudy(oStudy => oStudy.OpenStudy(strFile));
        }

        /// <summary>
        /// A study set up, registered and made the current one, then created or read by fLoad.
        /// </summary>
        private static CStudy CurrentStudy(Action<CStudy> fLoad)
        {
            var oStudy = new CStudy();
            oStudy.Setup(EStudyMode.Enum.NORMAL);
            oStudy.Register();
            CGlobalVariables.Singleton.Study = oStudy;
            fLoad(oStudy);
            return oStudy;
        }

        /// <summary>
        /// Types strText into the control that has the focus in frm, a WM_CHAR message a character as the
        /// keyboard sends them.
        /// </summary>
        protected static void Type(Form frm, string strText)
        {
            foreach (char c in strText)
            {
                Message m = Message.Create(frm.ActiveControl.Handle, 0x0102, (IntPtr)c, IntPtr.Zero);
                frm.ActiveControl.WindowTarget.OnMessage(ref m);
            }
        }
    }
}
