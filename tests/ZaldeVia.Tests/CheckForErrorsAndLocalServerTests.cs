using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    public class CheckForErrorsAndLocalServerTests : StudyFolderTests
    {
        /// <summary>
        /// A new study saved and opened again passes Check for Errors without a reserved-name error
        /// for its Start question.
        /// </summary>
        [Fact]
        public void ReopenedStudyHasNoStartNameError()
        {
            string strFile = Path.Combine(m_strDir, "reopen.brasatec");
            var oStudy = NewStudy(strFile);
            Assert.True(new CStudyFile().Save(strFile, oStudy));
            oStudy.TearDown();
            var oReopened = new CStudy();
            oReopened.Setup(EStudyMode.Enum.NORMAL);
            oReopened.Register();
            CGlobalVariables.Singleton.Study = oReopened;
            oReopened.OpenStudy(strFile);

            Assert.True(oReopened.StudyVerify(out CVerifyResultCollection oResults));
            Assert.DoesNotContain(oResults, r => r.ErrorMessage.Contains("'Start'"));
        }

        /// <summary>
        /// A question named Beginner, shown in another question's text as [% Beginner %], passes Check for
        /// Errors: a name that starts with "begin" is read as a name.
        /// </summary>
        [Fact]
        public void NameStartingWithBeginPassesCheckForErrors()
        {
            var oStudy = NewStudy(Path.Combine(m_strDir, "begin.brasatec"));
            oStudy.QuestionManager.Add(new CNumericQuestion { Name = "Beginner" });
            var oWhy = new COpenEndQuestion { Name = "Why" };
            oWhy.QuestionText.Text = "You answered [% Beginner %].";
            oStudy.QuestionManager.Add(oWhy);

            oStudy.StudyVerify(out CVerifyResultCollection oResults);
            Assert.DoesNotContain(oResults, r => r.ErrorMessage.Contains("Why"));
        }

        private static int FreePort()
        {
            var oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            int lPort = ((IPEndPoint)oListener.LocalEndpoint).Port;
            oListener.Stop();
            return lPort;
        }

        /// <summary>
        /// The local web server started on one port and then asked for after the port setting
        /// changed answers on the new port.
        /// </summary>
        [Fact]
        public void StartApacheAfterPortChangeAnswersOnTheNewPort()
        {
            File.WriteAllText(Path.Combine(m_strDir, "index.html"), "zv-port");
            CFormsSettings oSettings = CGlobalVariables.Singleton.FormSettings;
            oSettings.Load();
            int lOldSetting = oSettings.GetSetting("BRASATEC_Web_Settings.LocalWebPort", ZaldeViaConstants.g_lDefaultLocalWebPortNumber);
            try
            {
                oSettings.SetSetting("BRASATEC_Web_Settings.LocalWebPort", FreePort());
                Assert.True(GlobalMethods.StartApache(m_strDir));
                int lNewPort = FreePort();
                oSettings.SetSetting("BRASATEC_Web_Settings.LocalWebPort", lNewPort);
                Assert.True(GlobalMethods.StartApache(m_strDir));

                Assert.Equal("zv-port", new WebClient().DownloadString("http://127.0.0.1:" + lNewPort + "/"));
            }
            finally
            {
                GlobalMethods.StopApache();
                oSettings.SetSetting("BRASATEC_Web_Settings.LocalWebPort", lOldSetting);
            }
        }
    }
}
