/*
 * Keeps a ten-slot list of recently opened study paths, loads it from and saves it to the form
 * settings, and mirrors it into every registered menu. Menus register to get a 1-based id that
 * indexes m_lstMenus, and unregistered slots hold null until they are reused. Each change to the
 * list (set, remove, rename) saves the settings first and then redraws every registered menu,
 * while Register draws only the new menu. Slot 0 holds the most recent file, and after Load any
 * unused slot holds an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    public class CRecentlyUsedMenuManager
    {
        /// <summary>
        /// Index i holds the menu whose id is i + 1; a null entry is a freed id that Register hands
        /// out again.
        /// </summary>
        private readonly List<IRecentlyUsedMenu> m_lstMenus = new List<IRecentlyUsedMenu>();

        private const int NumRecentFiles = 10;

        /// <summary>
        /// Passed to GetRecentMenuItem to fetch the 'more' item, kept apart from the slot indexes 0
        /// to 9.
        /// </summary>
        public const int RecentMoreMenuId = -1;

        private string[] m_astrRecentFiles = new string[10];

        public CRecentlyUsedMenuManager()
        {
            Load();
        }

        /// <summary>
        /// Indexes outside 0 to 9 throw IndexOutOfRangeException.
        /// </summary>
        public string GetRecentFile(int iIndex)
        {
            return m_astrRecentFiles[iIndex];
        }

        public void Register(IRecentlyUsedMenu oRecentlyUsedMenu, ref int iMenuId)
        {
            // -1 marks that no freed slot has been found yet. For example, with menus [A, null,
            // C], registering D takes index 1 and gets id 2; with no null slot, D is appended and
            // gets the new count as its id.
            iMenuId = -1;

            for (int i = 0; i < m_lstMenus.Count; i++)
            {
                if (m_lstMenus[i] == null)
                {
                    m_lstMenus[i] = oRecentlyUsedMenu;
                    iMenuId = i + 1;
                    break;
                }
            }

            if (iMenuId == -1)
            {
                m_lstMenus.Add(oRecentlyUsedMenu);
                iMenuId = m_lstMenus.Count;
            }

            UpdateRegisteredMenu(iMenuId);
        }

        public void RemoveRecentFile(string strFile)
        {
            for (int i = 0; i < NumRecentFiles; i++)
            {
                // Only the first case-insensitive match is removed: later entries shift up one
                // place and the last slot is cleared, so [a, b, c, ...] without b becomes [a, c,
                // ..., empty]. Settings are saved and menus redrawn even when nothing matched.
                if (0 == string.Compare(m_astrRecentFiles[i], strFile, StringComparison.OrdinalIgnoreCase))
                {
                    for (int j = i + 1; j < NumRecentFiles; j++)
                    {
                        m_astrRecentFiles[j - 1] = m_astrRecentFiles[j];
                    }
                    m_astrRecentFiles[9] = String.Empty;
                    break;
                }
            }

            Save();
            UpdateAllRegisteredMenus();
        }

        public void RenameRecentFile(string strOldFileName, string strNewFileName)
        {
            // There is no break here, so every case-insensitive match is replaced and the order of
            // the list stays the same.
            for (int i = 0; i < NumRecentFiles; i++)
            {
                if (0 == string.Compare(m_astrRecentFiles[i], strOldFileName, StringComparison.OrdinalIgnoreCase))
                {
                    m_astrRecentFiles[i] = strNewFileName;
                }
            }

            Save();
            UpdateAllRegisteredMenus();
        }

        public void SetRecentFile(string strFile)
        {
            // Moves the file to slot 0. If it is already at index 3, only slots 0 to 2 shift down,
            // so [a, b, c, d] becomes [d, a, b, c]. If it is absent, iLast stays 9, everything
            // shifts and the tenth entry is dropped. This lookup compares case-sensitively, while
            // remove and rename ignore case.
            int iLast = 9;
            for (int i = 0; i < NumRecentFiles; i++)
            {
                if (m_astrRecentFiles[i] == strFile)
                {
                    iLast = i;
                    break;
                }
            }

            for (int i = iLast; i >= 1; i--)
            {
                m_astrRecentFiles[i] = m_astrRecentFiles[i - 1];
            }

            m_astrRecentFiles[0] = strFile;

            Save();
            UpdateAllRegisteredMenus();
        }

        public void Unregister(ref int iMenuId)
        {
            // The slot is set to null rather than removed, so other menus keep their ids, and the
            // caller's id becomes 0. The menu's items are left as they were last drawn.
            m_lstMenus[(iMenuId - 1)] = null;
            iMenuId = 0;
        }

        private static string FormatRecentFileName(string strFile)
        {
            string strRecentFile;
            // Paths over 40 characters with at least two backslashes keep the text up to the first
            // backslash and from the last backslash on. For example,
            // C:\Work\Surveys\Region\North\CustomerSatisfaction.stu (53 characters) gives ix 3 and
            // iy 29, which produces C:\...\CustomerSatisfaction.stu. With one backslash ix equals
            // iy, and with none both are 0, so the path is returned unchanged.
            if (strFile.Length > 40)
            {
                int ix = strFile.IndexOf('\\') + 1;
                int iy = strFile.LastIndexOf('\\') + 1;
                if (((ix > 0) && (iy > 0)) && (ix != iy))
                {
                    // The second Substring starts at iy - 1, which is the last backslash itself.
                    strRecentFile = strFile.Substring(0, ix) + "..." + strFile.Substring(strFile.Length - (strFile.Length - iy + 1));
                }
                else
                {
                    strRecentFile = strFile;
                }
            }
            else
            {
                strRecentFile = strFile;
            }
            return strRecentFile;
        }

        private void Load()
        {
            // The stored count defaults to 5 when it is absent. Only that many entries are copied
            // into a fresh ten-slot array, and any slot past the count or holding null is set to
            // an empty string.
            int iNumberRecent = CGlobalVariables.Singleton.FormSettings.GetSetting("Number_Recent_Studies", 5);
            m_astrRecentFiles = CGlobalVariables.Singleton.FormSettings.GetSetting("Recent_Studies", new string[10]);

            string[] astrTempRecentStudies = new string[10];
            Array.Copy(m_astrRecentFiles, astrTempRecentStudies, iNumberRecent);

            m_astrRecentFiles = new string[10];
            Array.Copy(astrTempRecentStudies, m_astrRecentFiles, 10);

            for (int i = 0; i < 10; i++)
            {
                if ((i >= iNumberRecent) || (m_astrRecentFiles[i] == null))
                {
                    m_astrRecentFiles[i] = "";
                }
            }
        }

        private void Save()
        {
            {
                CGlobalVariables.Singleton.FormSettings.Load();
                // Always stores 10 as the count, so the next Load keeps all ten slots. The
                // settings are reloaded before these two values are set and saved.
                CGlobalVariables.Singleton.FormSettings.SetSetting("Number_Recent_Studies", NumRecentFiles);
                CGlobalVariables.Singleton.FormSettings.SetSetting("Recent_Studies", m_astrRecentFiles);
                CGlobalVariables.Singleton.FormSettings.Save();
            }
        }

        private void UpdateAllRegisteredMenus()
        {
            for (int i = 0; i < m_lstMenus.Count; i++)
            {
                // Null slots belong to unregistered menus and are skipped.
                if (m_lstMenus[i] != null)
                    UpdateRegisteredMenu(i + 1);
            }
        }

        private void UpdateRegisteredMenu(int iMenuId)
        {
            ToolStripMenuItem oMenuItem;

            oMenuItem = m_lstMenus[(iMenuId - 1)].GetRecentMenuItem(RecentMoreMenuId);
            // The 'more' item is shown only when at most 5 of the ten slots are blank, meaning at
            // least five files are listed. For example, 6 filled slots leave 4 blank, so the item
            // is shown.
            oMenuItem.Visible = ((m_astrRecentFiles.Count(string.IsNullOrWhiteSpace) <= 5));
            for (int i = 0; i < NumRecentFiles; i++)
            {
                oMenuItem = m_lstMenus[(iMenuId - 1)].GetRecentMenuItem(i);
                if (!string.IsNullOrEmpty(m_astrRecentFiles[i]))
                {
                    if (i == 0)
                        m_lstMenus[(iMenuId - 1)].RecentMenuSeparator.Available = true;
                    oMenuItem.Available = true;
                    // The leading & before the 1-based number makes that digit the item's access
                    // key, for example '&3 C:\...\file.stu' for slot 2.
                    oMenuItem.Text = "&" + (i + 1) + " " + FormatRecentFileName(m_astrRecentFiles[i]);
                }
                else
                {
                    if (i == 0)
                        m_lstMenus[(iMenuId - 1)].RecentMenuSeparator.Available = false;
                    oMenuItem.Available = false;
                    oMenuItem.Text = "";
                }
            }
        }
    }
}
