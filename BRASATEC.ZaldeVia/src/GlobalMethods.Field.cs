using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The study window's Field and File-settings commands that are shared helpers: the manual-upload folder,
    /// the admin module login, the recovery backup and the program settings.
    /// </summary>
    public static partial class GlobalMethods
    {
        private const string RecoveryFolder = "Recovery";

        /// <summary>
        /// Saves the open study and keeps a copy of its study file in the study's Recovery folder, to fall back
        /// on if a later step spoils the study.
        /// </summary>
        public static void CreateRecoveryBackup()
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            if (oStudy == null)
            {
                return;
            }
            new CStudyFile().Save(oStudy.Filename, oStudy);
            string strFolder = Path.Combine(oStudy.Path, RecoveryFolder);
            Directory.CreateDirectory(strFolder);
            File.Copy(oStudy.Filename, Path.Combine(strFolder, oStudy.Name + ".brasatec"), true);
        }

        /// <summary>
        /// Writes the files of the open study's survey for uploading by hand into strFolder: what the FTP upload
        /// to oAccount sends (the survey scripts, the questionnaire and the graphics), in the same layout. An
        /// existing folder is replaced only when the user agrees (strOverwritePrompt, {0} the folder); strCreated
        /// ({0} the folder), strCanceled and strErrorFormat ({0} the error) are the messages of the three outcomes.
        /// Returns true when the folder was written.
        /// </summary>
        public static bool CreateWebUploadFolder(string strFolder, CRemoteAccount oAccount, string strOverwritePrompt, string strCreated, string strCanceled, string strErrorFormat, string strTitle)
        {
            try
            {
                if (Directory.Exists(strFolder))
                {
                    if (MessageBox.Show(String.Format(strOverwritePrompt, strFolder), strTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        MessageBox.Show(strCanceled, strTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                    Directory.Delete(strFolder, true);
                }
                string strLocal = Path.Combine(Path.GetTempPath(), "ZaldeViaUpload", CGlobalVariables.Singleton.Study.Name);
                if (Directory.Exists(strLocal))
                {
                    Directory.Delete(strLocal, true);
                }
                PrepareTestStudyFolder(null, CGlobalVariables.Singleton.Study, strLocal);
                WebUploadForm.WriteFolder(oAccount, strLocal, Path.Combine(CGlobalVariables.Singleton.Study.Path, "graphics"), strFolder);
                MessageBox.Show(String.Format(strCreated, strFolder), strTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(strErrorFormat, ex.Message), strTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Writes a CAPI package of oStudy into strFolder: a CCapiFile of the survey as it runs on a CAPI station
        /// (the survey scripts and the questionnaire written for CAPI), named STUDY_CAPI_N.capi with the study's
        /// next CAPI package number N, which is also the number the station's internal respondent numbers begin
        /// with, so each station numbers its respondents apart; the number is then counted up and saved. Returns
        /// the package's path.
        /// </summary>
        public static string CreateCapiPackage(CStudy oStudy, string strFolder)
        {
            string strTemp = Path.Combine(Path.GetTempPath(), "ZaldeViaCapi", oStudy.Name);
            if (Directory.Exists(strTemp))
            {
                Directory.Delete(strTemp, true);
            }
            Directory.CreateDirectory(strTemp);
            PrepareTestStudyFolder(null, oStudy, strTemp, true);

            Directory.CreateDirectory(strFolder);
            string strPackage = Path.Combine(strFolder, oStudy.Name + "_CAPI_" + oStudy.NextCapiIndexNum + CAPI_PACKAGE_EXTENSION);
            using (var oCapiFile = new CCapiFile())
            {
                oCapiFile.CreateFile(strPackage, oStudy.Name + " CAPI " + oStudy.NextCapiIndexNum, oStudy.NextCapiIndexNum.ToString(), oStudy.Name);
                oCapiFile.PackageStudyFiles(strTemp);
            }
            Directory.Delete(strTemp, true);

            oStudy.NextCapiIndexNum++;
            new CStudyFile().Save(oStudy.Filename, oStudy);
            return strPackage;
        }

        /// <summary>
        /// Opens the admin module at strURL in the default browser and logs in with the study's admin user name
        /// and password: a page of the user's temp folder posts the login form to strURL as it loads.
        /// </summary>
        public static void AutoAdminModuleLogin(IWin32Window oOwner, string strURL, string strUserName, string strPassword)
        {
            string strPage = Path.Combine(Path.GetTempPath(), "ZaldeViaAdminLogin.html");
            var sb = new StringBuilder();
            sb.Append("<html><body onload=\"document.forms[0].submit()\">");
            sb.AppendFormat("<form method=\"post\" action=\"{0}\">", WebUtility.HtmlEncode(strURL));
            sb.AppendFormat("<input type=\"hidden\" name=\"username\" value=\"{0}\"/>", WebUtility.HtmlEncode(strUserName));
            sb.AppendFormat("<input type=\"hidden\" name=\"password\" value=\"{0}\"/>", WebUtility.HtmlEncode(strPassword));
            sb.Append("<noscript><input type=\"submit\" value=\"Log in\"/></noscript></form></body></html>");
            File.WriteAllText(strPage, sb.ToString(), Encoding.UTF8);

            string strError = ShellExecute("open", strPage, ProcessWindowStyle.Normal);
            if (strError != "")
            {
                MessageBox.Show(oOwner, "Unable to open " + strURL + "\n\n" + strError, GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// File > BRASATEC Web Settings: edits the program's settings and saves them.
        /// </summary>
        public static void FileZaldeViaSettings_Click()
        {
            using (var dlg = new ZaldeViaSettingsForm())
            {
                dlg.ShowDialog(CGlobalVariables.Singleton.FrmApp);
            }
        }
    }
}
