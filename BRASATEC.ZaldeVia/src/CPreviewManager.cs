using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Shows a study (a preview copy the caller prepared and verified) as respondents see it: its survey is
    /// written into the local web server's folder under STUDYPreview and opened in the default browser.
    /// </summary>
    public class CPreviewManager
    {
        private const string PreviewFolderSuffix = "Preview";

        /// <summary>
        /// Previews oStudy from page lPage (1 the first), or from question strQuestionName when one is named.
        /// enumType says what the preview shows: a question or page preview shows the question names. lVersion
        /// is the design version of a paper-and-pencil preview; the survey runtime here has one version only, so
        /// it shows every version alike.
        /// </summary>
        public void PreviewStudy(CStudy oStudy, EPreviewType.Enum enumType, int lPage, string strQuestionName, int lVersion)
        {
            string strFolder = Path.Combine(CGlobalVariables.Singleton.ApachePath, oStudy.Name + PreviewFolderSuffix);
            if (Directory.Exists(strFolder))
            {
                Directory.Delete(strFolder, true);
            }
            Directory.CreateDirectory(strFolder);
            GlobalMethods.PrepareTestStudyFolder(null, oStudy, strFolder);

            CRunSurveyOptions oOptions = oStudy.RunSurveyOptions.Clone();
            if (String.IsNullOrEmpty(strQuestionName) && lPage > 1)
            {
                strQuestionName = oStudy.QuestionManager.GetQuestionNamesWithPageNum().Where(o => o.Value == lPage).Select(o => o.Key).FirstOrDefault();
            }
            oOptions.UseSkipToQuestion = !String.IsNullOrEmpty(strQuestionName);
            oOptions.SkipToQuestion = strQuestionName ?? "";
            oOptions.ShowQuestionName = enumType == EPreviewType.Enum.QUESTION || enumType == EPreviewType.Enum.PAGE;

            if (!GlobalMethods.StartApache(string.Empty))
            {
                return;
            }
            string strUrl = string.Format("http://localhost:{0}/{1}/survey.pl?zv_test={2}", CGlobalVariables.Singleton.LocalWebPortNumber,
                Uri.EscapeDataString(oStudy.Name + PreviewFolderSuffix), Uri.EscapeDataString(oOptions.ToPerlTestModeSettings()));
            string strError = GlobalMethods.ShellExecute("open", strUrl, ProcessWindowStyle.Normal);
            if (strError != "")
            {
                MessageBox.Show("Unable to open " + strUrl + "\n\n" + strError, "Preview", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
