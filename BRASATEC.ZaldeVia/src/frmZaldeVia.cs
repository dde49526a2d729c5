/*
 * Hosts the one open study as an MDI container and carries the commands that need no study:
 * creating, opening, reopening recent and sample studies, and exiting. Every open path first
 * closes the current global study through CloseCurrentStudy, then builds a CStudy with
 * CreateGlobalStudy, which publishes it in CGlobalVariables.Singleton.Study, and shows it; on
 * failure DestroyFailedStudy closes the half-made study. The window registers with the event
 * manager and the recent-file manager on Load and unregisters on FormClosing, keeping the ids
 * those registrations hand back. Event messages keep the caption in step with the open study, and
 * IRecentlyUsedMenu hands the recent-study items to the recent-file manager.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The program's MDI main window. It holds the study window (frmStudy) of the one open study and
    /// carries the commands that work without a study: new, open and recent studies, the sample
    /// studies and exit. The study window forwards these commands here.
    /// </summary>
    public class frmZaldeVia : Form, IEventListener, IRecentlyUsedMenu
    {
        /// <summary>
        /// Description and pattern alternate between the bars: the first pair lists study files
        /// only, the second every file.
        /// </summary>
        private const string StudyFileFilter = "BRASATEC Web Study (*.brasatec)|*.brasatec|All Files (*.*)|*.*";

        public MenuStrip MainMenu1;
        public ToolStripMenuItem mnuFile;
        public ToolStripMenuItem mnuFileNewStudy;
        public ToolStripMenuItem mnuFileOpenStudy;
        public ToolStripSeparator mnuFileDash4;
        public ToolStripMenuItem mnuFileRecent1;
        public ToolStripMenuItem mnuFileRecent2;
        public ToolStripMenuItem mnuFileRecent3;
        public ToolStripMenuItem mnuFileRecent4;
        public ToolStripMenuItem mnuFileRecent5;
        public ToolStripMenuItem mnuFileRecent6;
        public ToolStripMenuItem mnuFileRecent7;
        public ToolStripMenuItem mnuFileRecent8;
        public ToolStripMenuItem mnuFileRecent9;
        public ToolStripMenuItem mnuFileRecent10;
        public ToolStripMenuItem mnuFileRecentMore;
        public ToolStripSeparator mnuFileDash5;
        public ToolStripMenuItem mnuFileExit;
        public ToolStripMenuItem mnuHelp;
        public ToolStripMenuItem mnuHelpSamples;
        public ToolStripMenuItem mnuHelpSamplesCIW;
        public ToolStripMenuItem mnuHelpSamplesACA;
        public ToolStripMenuItem mnuHelpSamplesACBC;
        public ToolStripMenuItem mnuHelpSamplesCBC;
        public ToolStripMenuItem mnuHelpSamplesCVA;
        public ToolStripMenuItem mnuHelpSamplesMaxDiff;

        /// <summary>
        /// Slot i holds the item for recent entry i + 1, the zero-based order that
        /// GetRecentMenuItem and the OpenRecentStudy calls in the click handlers both rely on.
        /// </summary>
        private readonly ToolStripMenuItem[] m_aoRecentItems;
        /// <summary>
        /// Filled by the event manager in Register; zero means not registered, which FormClosing
        /// checks before unregistering.
        /// </summary>
        private int m_lEventListenerId;
        /// <summary>
        /// Filled by RecentlyUsedMenuManager.Register on Load; zero means not registered, checked
        /// in FormClosing.
        /// </summary>
        private int m_lRecentlyUsedMenuID;
        /// <summary>
        /// Set only by Halt, which closes the study itself, so that FormClosing does not close it a
        /// second time.
        /// </summary>
        private bool m_bHalted;

        public frmZaldeVia()
        {
            MainMenu1 = new MenuStrip();
            mnuFile = new ToolStripMenuItem("&File");
            // The arguments are the text, no image, the click handler and the item's Name.
            mnuFileNewStudy = new ToolStripMenuItem("&New Study...", null, mnuFileNewStudy_Click, "mnuFileNewStudy");
            mnuFileOpenStudy = new ToolStripMenuItem("&Open Study...", null, mnuFileOpenStudy_Click, "mnuFileOpenStudy");
            mnuFileDash4 = new ToolStripSeparator();
            mnuFileRecent1 = new ToolStripMenuItem("", null, mnuFileRecent1_Click, "mnuFileRecent1");
            mnuFileRecent2 = new ToolStripMenuItem("", null, mnuFileRecent2_Click, "mnuFileRecent2");
            mnuFileRecent3 = new ToolStripMenuItem("", null, mnuFileRecent3_Click, "mnuFileRecent3");
            mnuFileRecent4 = new ToolStripMenuItem("", null, mnuFileRecent4_Click, "mnuFileRecent4");
            mnuFileRecent5 = new ToolStripMenuItem("", null, mnuFileRecent5_Click, "mnuFileRecent5");
            mnuFileRecent6 = new ToolStripMenuItem("", null, mnuFileRecent6_Click, "mnuFileRecent6");
            mnuFileRecent7 = new ToolStripMenuItem("", null, mnuFileRecent7_Click, "mnuFileRecent7");
            mnuFileRecent8 = new ToolStripMenuItem("", null, mnuFileRecent8_Click, "mnuFileRecent8");
            mnuFileRecent9 = new ToolStripMenuItem("", null, mnuFileRecent9_Click, "mnuFileRecent9");
            mnuFileRecent10 = new ToolStripMenuItem("", null, mnuFileRecent10_Click, "mnuFileRecent10");
            // No click handler: this item only opens the submenu that holds entries 5 to 10.
            mnuFileRecentMore = new ToolStripMenuItem("&More Studies", null, null, "mnuFileRecentMore");
            mnuFileDash5 = new ToolStripSeparator();
            mnuFileExit = new ToolStripMenuItem("E&xit", null, mnuFileExit_Click, "mnuFileExit");
            mnuHelp = new ToolStripMenuItem("&Help");
            mnuHelpSamples = new ToolStripMenuItem("&Sample Studies");
            mnuHelpSamplesCIW = new ToolStripMenuItem("&CiW", null, mnuHelpSamplesCIW_Click, "mnuHelpSamplesCIW");
            mnuHelpSamplesACA = new ToolStripMenuItem("&ACA", null, mnuHelpSamplesACA_Click, "mnuHelpSamplesACA");
            mnuHelpSamplesACBC = new ToolStripMenuItem("AC&BC", null, mnuHelpSamplesACBC_Click, "mnuHelpSamplesACBC");
            mnuHelpSamplesCBC = new ToolStripMenuItem("CB&C", null, mnuHelpSamplesCBC_Click, "mnuHelpSamplesCBC");
            mnuHelpSamplesCVA = new ToolStripMenuItem("C&VA", null, mnuHelpSamplesCVA_Click, "mnuHelpSamplesCVA");
            mnuHelpSamplesMaxDiff = new ToolStripMenuItem("&MaxDiff", null, mnuHelpSamplesMaxDiff_Click, "mnuHelpSamplesMaxDiff");

            // Gives index access to the ten items wherever they sit in the menu; the first four
            // are direct File items, the rest are in the More submenu.
            m_aoRecentItems = new[] { mnuFileRecent1, mnuFileRecent2, mnuFileRecent3, mnuFileRecent4, mnuFileRecent5,
                                      mnuFileRecent6, mnuFileRecent7, mnuFileRecent8, mnuFileRecent9, mnuFileRecent10 };

            mnuFile.DropDownItems.AddRange(new ToolStripItem[] { mnuFileNewStudy, mnuFileOpenStudy, mnuFileDash4 });
            // As in the study window, entries 5 to 10 are in the More Studies submenu.
            mnuFile.DropDownItems.AddRange(new ToolStripItem[] { mnuFileRecent1, mnuFileRecent2, mnuFileRecent3, mnuFileRecent4,
                                                                 mnuFileRecentMore, mnuFileDash5, mnuFileExit });
            mnuFileRecentMore.DropDownItems.AddRange(new ToolStripItem[] { mnuFileRecent5, mnuFileRecent6, mnuFileRecent7,
                                                                           mnuFileRecent8, mnuFileRecent9, mnuFileRecent10 });
            mnuHelpSamples.DropDownItems.AddRange(new ToolStripItem[] { mnuHelpSamplesCIW, mnuHelpSamplesACA, mnuHelpSamplesACBC,
                                                                        mnuHelpSamplesCBC, mnuHelpSamplesCVA, mnuHelpSamplesMaxDiff });
            mnuHelp.DropDownItems.Add(mnuHelpSamples);
            MainMenu1.Items.AddRange(new ToolStripItem[] { mnuFile, mnuHelp });
            // With no window-list item, no menu lists the open MDI child windows.
            MainMenu1.MdiWindowListItem = null;

            // The recent entries, the More submenu and the separator above them start hidden;
            // nothing in this class shows them again, they are reached only through
            // GetRecentMenuItem and RecentMenuSeparator.
            foreach (ToolStripMenuItem oItem in m_aoRecentItems)
            {
                oItem.Available = false;
            }
            mnuFileRecentMore.Available = false;
            mnuFileDash4.Available = false;

            Text = "BRASATEC Web";
            IsMdiContainer = true;
            MainMenuStrip = MainMenu1;
            Controls.Add(MainMenu1);
            // Where the window is not maximized (no window manager), it must still hold the study menu merged into its own.
            Size = new System.Drawing.Size(1024, 768);
            // The 1024 by 768 size set above is the one the window takes when it is restored from
            // maximized.
            WindowState = FormWindowState.Maximized;

            // Registration waits for Load, so the window joins the event and recent-file managers
            // only once it is about to be shown.
            Load += frmZaldeVia_Load;
            FormClosing += frmZaldeVia_FormClosing;
        }

        #region IRecentlyUsedMenu Implementation

        /// <summary>
        /// Indexes 0 to 9 are the recent-study items, -1 the "more" item; any other index is null.
        /// </summary>
        public ToolStripMenuItem GetRecentMenuItem(int lIndex)
        {
            // -1 is the one negative index that yields an item, the More submenu.
            if (lIndex == -1)
            {
                return mnuFileRecentMore;
            }
            // For example index 4 returns mnuFileRecent5, which sits in the More submenu, while 10
            // or -2 return null.
            return lIndex >= 0 && lIndex < m_aoRecentItems.Length ? m_aoRecentItems[lIndex] : null;
        }

        public ToolStripSeparator RecentMenuSeparator
        {
            get { return mnuFileDash4; }
        }

        #endregion

        #region IEventListener Implementation

        /// <summary>
        /// A closed study leaves the main window with its own caption.
        /// </summary>
        public void ActionMessage(EEventMessage.Enum enumMessage, object[] varArgs)
        {
            // Only the three study messages change the caption; every other message leaves it as
            // it is.
            switch (enumMessage)
            {
                case EEventMessage.Enum.CLOSE_STUDY:
                    Text = "BRASATEC Web";
                    break;
                case EEventMessage.Enum.NEW_STUDY:
                case EEventMessage.Enum.NEW_STUDY_NAME:
                    // The study name is taken from the second argument, so these messages must
                    // carry at least two; a null second argument gives an empty name after the
                    // dash.
                    Text = "BRASATEC Web - " + Convert.ToString(varArgs[1]);
                    break;
            }
        }

        /// <summary>
        /// The main window never cancels a queried action.
        /// </summary>
        public void QueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs)
        {
        }

        public void Register()
        {
            // The id is passed by reference so the manager can fill it; Unregister later hands the
            // same field back.
            CGlobalVariables.Singleton.EventManager.RegisterAsListener(this, ref m_lEventListenerId);
        }

        public void Unregister()
        {
            CGlobalVariables.Singleton.EventManager.UnregisterAsListener(ref m_lEventListenerId);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Closes the open study and opens the given study file in a new study window. With
        /// bSample the file is a sample study. Errors are shown to the user; the program then stays
        /// without an open study.
        /// </summary>
        public bool OpenStudy(string strStudyFilename, bool bSample)
        {
            // When the old study cannot be closed, nothing new is created and the caller gets
            // false.
            if (!CloseCurrentStudy())
            {
                return false;
            }

            // The previous cursor is kept so the finally block restores it on success and on
            // failure alike.
            Cursor oPreviousCursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // The study becomes global before its file is read, so if OpenStudy throws there
                // is a study for DestroyFailedStudy to close.
                CStudy oStudy = CreateGlobalStudy();
                oStudy.OpenStudy(strStudyFilename);
                oStudy.Show();
                return true;
            }
            catch (Exception ex)
            {
                DestroyFailedStudy();
                // The file that failed to open is dropped from the recent list, samples included,
                // so it is not offered again.
                CGlobalVariables.Singleton.RecentlyUsedMenuManager.RemoveRecentFile(strStudyFilename);
                // Only the first line of the message depends on bSample; the exception text
                // follows in both cases.
                MessageBox.Show(this, (bSample ? "The sample study could not be opened.\n\n" : "The study could not be opened.\n\n") + ex.Message,
                    "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            finally
            {
                Cursor.Current = oPreviousCursor;
            }
        }

        /// <summary>
        /// Creates a study in the given file (its folder must exist) and opens its study window.
        /// </summary>
        public bool NewStudy(string strStudyFilename)
        {
            if (!CloseCurrentStudy())
            {
                return false;
            }

            // Unlike OpenStudy, no wait cursor is shown and the recent list is left alone on
            // failure.
            try
            {
                CStudy oStudy = CreateGlobalStudy();
                oStudy.NewStudy(strStudyFilename);
                oStudy.Show();
                return true;
            }
            catch (Exception ex)
            {
                DestroyFailedStudy();
                MessageBox.Show(this, "The study could not be created.\n\n" + ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Stops the program before its main loop runs (a refused licence): the window is closed
        /// without asking anything.
        /// </summary>
        public void Halt()
        {
            // Set before Close, so FormClosing skips its own study close and only unregisters.
            m_bHalted = true;
            if (CGlobalVariables.Singleton.Study != null)
            {
                // AppExiting is raised before CloseStudy, just as on a normal exit through
                // FormClosing.
                CGlobalVariables.Singleton.Study.AppExiting = true;
                CGlobalVariables.Singleton.Study.CloseStudy();
            }
            Close();
            // Dispose follows Close to free the window straight away.
            Dispose();
        }

        #endregion

        #region Menu Handlers

        public void mnuFileNewStudy_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog whether or not a study is created.
            using (dlgNewStudy dlg = new dlgNewStudy())
            {
                // The default studies folder is both the folder the dialog starts in and its first
                // study path.
                dlg.StudiesDirectory = GlobalMethods.GetDefaultStudiesFolder();
                dlg.StudyPath = dlg.StudiesDirectory;
                dlg.HelpContextId = "HID_WEB_NEW_STUDY";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // NewStudy shows its own errors, so its result is not needed here.
                    NewStudy(dlg.StudyFile);
                }
            }
        }

        public void mnuFileOpenStudy_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlgOpen = new OpenFileDialog())
            {
                dlgOpen.Title = "Open Study";
                dlgOpen.Filter = StudyFileFilter;
                dlgOpen.InitialDirectory = GlobalMethods.GetDefaultStudiesFolder();
                if (dlgOpen.ShowDialog(this) == DialogResult.OK)
                {
                    // The chosen file goes through OpenStudy like any other, so a failure also
                    // removes it from the recent list.
                    OpenStudy(dlgOpen.FileName, false);
                }
            }
        }

        /// <summary>
        /// Each handler passes the zero-based slot of its item, one less than the number in its
        /// name.
        /// </summary>
        public void mnuFileRecent1_Click(object sender, EventArgs e) { OpenRecentStudy(0); }
        public void mnuFileRecent2_Click(object sender, EventArgs e) { OpenRecentStudy(1); }
        public void mnuFileRecent3_Click(object sender, EventArgs e) { OpenRecentStudy(2); }
        public void mnuFileRecent4_Click(object sender, EventArgs e) { OpenRecentStudy(3); }
        public void mnuFileRecent5_Click(object sender, EventArgs e) { OpenRecentStudy(4); }
        public void mnuFileRecent6_Click(object sender, EventArgs e) { OpenRecentStudy(5); }
        public void mnuFileRecent7_Click(object sender, EventArgs e) { OpenRecentStudy(6); }
        public void mnuFileRecent8_Click(object sender, EventArgs e) { OpenRecentStudy(7); }
        public void mnuFileRecent9_Click(object sender, EventArgs e) { OpenRecentStudy(8); }
        public void mnuFileRecent10_Click(object sender, EventArgs e) { OpenRecentStudy(9); }

        /// <summary>
        /// Close raises FormClosing, which closes the open study before the window goes.
        /// </summary>
        public void mnuFileExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The argument is both the sample's folder name and its file name, for example "mxd" opens
        /// mxd.brasatec in the samples folder's mxd folder.
        /// </summary>
        public void mnuHelpSamplesCIW_Click(object sender, EventArgs e) { OpenSampleStudy("ciw"); }
        public void mnuHelpSamplesACA_Click(object sender, EventArgs e) { OpenSampleStudy("aca"); }
        public void mnuHelpSamplesACBC_Click(object sender, EventArgs e) { OpenSampleStudy("acbc"); }
        public void mnuHelpSamplesCBC_Click(object sender, EventArgs e) { OpenSampleStudy("cbc"); }
        public void mnuHelpSamplesCVA_Click(object sender, EventArgs e) { OpenSampleStudy("cva"); }
        public void mnuHelpSamplesMaxDiff_Click(object sender, EventArgs e) { OpenSampleStudy("mxd"); }

        #endregion

        #region Form Events

        private void frmZaldeVia_Load(object sender, EventArgs e)
        {
            Register();
            // Registration passes this window as the IRecentlyUsedMenu whose items the manager
            // gets through GetRecentMenuItem.
            CGlobalVariables.Singleton.RecentlyUsedMenuManager.Register(this, ref m_lRecentlyUsedMenuID);
        }

        /// <summary>
        /// Exiting closes the open study, which keeps it as the last study for the next start.
        /// </summary>
        private void frmZaldeVia_FormClosing(object sender, FormClosingEventArgs e)
        {
            // AppExiting is set before closing; a halted program has already closed its study in
            // Halt.
            if (!m_bHalted && CGlobalVariables.Singleton.Study != null)
            {
                CGlobalVariables.Singleton.Study.AppExiting = true;
                CGlobalVariables.Singleton.Study.CloseStudy();
            }
            // Each unregistration runs only if its registration gave an id, so a window closed
            // before Load unregisters nothing.
            if (m_lRecentlyUsedMenuID != 0)
            {
                CGlobalVariables.Singleton.RecentlyUsedMenuManager.Unregister(ref m_lRecentlyUsedMenuID);
            }
            if (m_lEventListenerId != 0)
            {
                Unregister();
            }
        }

        #endregion

        #region Private Methods

        private void OpenRecentStudy(int iIndex)
        {
            // An empty or null entry for the slot is ignored, so clicking it does nothing.
            string strFile = CGlobalVariables.Singleton.RecentlyUsedMenuManager.GetRecentFile(iIndex);
            if (!string.IsNullOrEmpty(strFile))
            {
                OpenStudy(strFile, false);
            }
        }

        /// <summary>
        /// The sample studies are installed in the samples folder, each in a folder of its name.
        /// </summary>
        private void OpenSampleStudy(string strName)
        {
            // Two Path.Combine calls build the folder first and then the file inside it.
            string strFile = Path.Combine(Path.Combine(GlobalMethods.GetSamplesFolder(), strName), strName + ".brasatec");
            // The check comes before OpenStudy, so a missing sample leaves the current study open.
            if (!File.Exists(strFile))
            {
                MessageBox.Show(this, "The sample study could not be found:\n\n" + strFile, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            OpenStudy(strFile, true);
        }

        /// <summary>
        /// Closes the open study, if any. The study saves itself as it changes, so nothing is asked.
        /// </summary>
        private static bool CloseCurrentStudy()
        {
            if (CGlobalVariables.Singleton.Study != null)
            {
                CGlobalVariables.Singleton.Study.CloseStudy();
            }
            // Success is judged by the global study being null afterwards, so a close that leaves
            // it set counts as refused.
            return CGlobalVariables.Singleton.Study == null;
        }

        private static CStudy CreateGlobalStudy()
        {
            // Setup, Register and then publishing in the global slot, in that order, happen before
            // the caller reads or creates any file.
            CStudy oStudy = new CStudy();
            oStudy.Setup(EStudyMode.Enum.NORMAL);
            oStudy.Register();
            CGlobalVariables.Singleton.Study = oStudy;
            return oStudy;
        }

        private static void DestroyFailedStudy()
        {
            // A null global study means nothing was left to close, so this is a no-op then.
            if (CGlobalVariables.Singleton.Study != null)
            {
                CGlobalVariables.Singleton.Study.AppExiting = true;
                CGlobalVariables.Singleton.Study.CloseStudy();
            }
        }

        #endregion
    }
}
