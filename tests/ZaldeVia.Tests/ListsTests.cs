using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    public class ListsTests
    {
        private static IEnumerable<Control> All(Control oParent)
        {
            return oParent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// The Respondent Specify settings dialog, as it opens for several items at once with one setting
        /// differing among them (UNDEFINED) and the others shared, closed with OK untouched.
        /// </summary>
        private static dlgRespondentSpecifySettings RespondentSpecifySettingsLeftAlone(Action<dlgRespondentSpecifySettings> fUndefined)
        {
            var dlg = new dlgRespondentSpecifySettings
            {
                RequiredMEVStatus = EMultiEditValueStatus.Enum.NORMAL,
                MultiLineMEVStatus = EMultiEditValueStatus.Enum.NORMAL,
                MaxCharsMEVStatus = EMultiEditValueStatus.Enum.NORMAL,
                MaxChars = 200
            };
            fUndefined(dlg);
            dlg.Show();
            ((Button)All(dlg).First(c => c.Name == "cmdOK")).PerformClick();
            Assert.Equal(DialogResult.OK, dlg.DialogResult);
            return dlg;
        }

        /// <summary>
        /// Require Response differing among the items shows as undecided; OK without touching it leaves
        /// it undecided, so it is not set to false for every item.
        /// </summary>
        [Fact]
        public void RespondentSpecifyRequiredLeftUndecidedStaysUnchanged()
        {
            using (var dlg = RespondentSpecifySettingsLeftAlone(d => d.RequiredMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED))
            {
                Assert.Equal(EMultiEditValueStatus.Enum.UNDEFINED, dlg.RequiredMEVStatus);
            }
        }

        /// <summary>
        /// The same for Multiple Lines: left undecided, it stays so after OK.
        /// </summary>
        [Fact]
        public void RespondentSpecifyMultiLineLeftUndecidedStaysUnchanged()
        {
            using (var dlg = RespondentSpecifySettingsLeftAlone(d => d.MultiLineMEVStatus = EMultiEditValueStatus.Enum.UNDEFINED))
            {
                Assert.Equal(EMultiEditValueStatus.Enum.UNDEFINED, dlg.MultiLineMEVStatus);
            }
        }

        /// <summary>
        /// Compose | Lists on a new study: a predefined list added with a member, and a constructed list
        /// built from it, are in the study when it is opened again, their names still taken.
        /// </summary>
        [Fact]
        public void ListsAddedOnTheListsScreenAreSavedWithTheStudy()
        {
            string strFolder = Path.Combine(Path.GetTempPath(), "zvlists" + Guid.NewGuid().ToString("N").Substring(0, 8));
            string strFile = Path.Combine(strFolder, "lists", "lists.brasatec");
            Directory.CreateDirectory(Path.GetDirectoryName(strFile));
            CGlobalVariables.Singleton.LicenseManager = new CLicenseManager();
            CGlobalVariables.Singleton.EventManager = new CEventManager();
            CGlobalVariables.Singleton.RecentlyUsedMenuManager = new CRecentlyUsedMenuManager();
            CGlobalVariables.Singleton.FrmApp = new frmZaldeVia();
            frmZaldeVia oMain = CGlobalVariables.Singleton.FrmApp;
            EventHandler oUser = (s, e) =>
            {
                ListsForm oForm = Application.OpenForms.OfType<ListsForm>().FirstOrDefault(f => f.Visible);
                if (oForm != null)
                {
                    Func<string, Control> Find = strName => All(oForm).First(c => c.Name == strName);
                    Find("txtListName").Text = "Colors";
                    ((Button)Find("cmdAddPredefined")).PerformClick();
                    Find("txtItem").Text = "Red";
                    ((Button)Find("cmdAdd")).PerformClick();
                    Find("txtListName").Text = "Liked";
                    ((Button)Find("cmdAddConstructed")).PerformClick();
                    ((ComboBox)Find("cboParent")).SelectedItem = "Colors";
                    Find("txtInstructions").Text = "ADD(Colors)";
                    ((Button)Find("cmdOK")).PerformClick();
                }
            };
            try
            {
                oMain.Show();
                Assert.True(oMain.NewStudy(strFile));
                Application.Idle += oUser;
                CGlobalVariables.Singleton.Study.StudyForm.mnuComposeLists.PerformClick();
                Application.Idle -= oUser;
                CGlobalVariables.Singleton.Study.StudyForm.MenuClick_FileCloseStudy();

                Assert.True(oMain.OpenStudy(strFile, false));
                CStudy oReopened = CGlobalVariables.Singleton.Study;
                Assert.Equal(new[] { "Red" }, ((CPredefinedList)oReopened.ListManager.GetListByName("Colors")).Select(i => i.Text));
                var oLiked = (CConstructedList)oReopened.ListManager.GetListByName("Liked");
                Assert.Equal("Colors", oLiked.Parent);
                Assert.Equal("ADD(Colors)", oLiked.Script);
                // The reopened lists' names are taken, as they were before.
                string strError = "";
                Assert.False(oReopened.NameManager.Verify("Colors", ENameType.Enum.LIST, ref strError));
            }
            finally
            {
                Application.Idle -= oUser;
                oMain.Close();
                oMain.Dispose();
                CGlobalVariables.Singleton.FrmApp = null;
                CGlobalVariables.Singleton.Study = null;
                Directory.Delete(strFolder, true);
            }
        }
    }
}
