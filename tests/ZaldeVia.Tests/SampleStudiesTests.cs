using System;
using System.Reflection;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    public class SampleStudiesTests
    {
        /// <summary>
        /// The samples that ship beside the program are installed into the user's Samples folder as the
        /// program's start installs them, and each Help > Sample Studies item opens its study; the CBC
        /// sample is then recognised as the sample (which the demo's analyses ask for).
        /// </summary>
        [Fact]
        public void EachSampleStudiesItemOpensItsSample()
        {
            CGlobalVariables.Singleton.LicenseManager = new CLicenseManager();
            CGlobalVariables.Singleton.EventManager = new CEventManager();
            CGlobalVariables.Singleton.RecentlyUsedMenuManager = new CRecentlyUsedMenuManager();
            CGlobalVariables.Singleton.FormSettings.Load();
            typeof(Program).GetMethod("InstallUserFiles", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            CGlobalVariables.Singleton.FrmApp = new frmZaldeVia();
            frmZaldeVia oMain = CGlobalVariables.Singleton.FrmApp;
            try
            {
                oMain.Show();
                var aItems = new Action<object, EventArgs>[] { oMain.mnuHelpSamplesCIW_Click, oMain.mnuHelpSamplesACA_Click, oMain.mnuHelpSamplesACBC_Click,
                    oMain.mnuHelpSamplesCVA_Click, oMain.mnuHelpSamplesMaxDiff_Click, oMain.mnuHelpSamplesCBC_Click };
                string[] astrNames = { "ciw", "aca", "acbc", "cva", "mxd", "cbc" };
                for (int i = 0; i < aItems.Length; i++)
                {
                    aItems[i](null, EventArgs.Empty);
                    Assert.Equal(astrNames[i], CGlobalVariables.Singleton.Study?.Name);
                }
                Assert.True(GlobalMethods.IsSampleCBCStudy(true));
            }
            finally
            {
                CGlobalVariables.Singleton.Study?.CloseStudy();
                oMain.Close();
                oMain.Dispose();
                CGlobalVariables.Singleton.FrmApp = null;
                CGlobalVariables.Singleton.Study = null;
            }
        }
    }
}
