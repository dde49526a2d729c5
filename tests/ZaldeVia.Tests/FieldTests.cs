/*
 * Tests the Field menu's ways of putting a study on a server: an FTP upload to a loopback FTP
 * server that records what it receives, the same layout written to a local folder for manual
 * upload, CAPI packages, and data generated against a locally started web server. Each test builds
 * its study with NewStudy, which also makes it the global current study, under m_strDir. The FTP
 * server runs on background threads that share its Entries map. The web test changes the saved
 * local web port and restores it, and stops the server, in a finally block.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    /// <summary>
    /// Inherits m_strDir and the base NewStudy, which the NewStudy below hides.
    /// </summary>
    public class FieldTests : StudyFolderTests
    {
        /// <summary>
        /// A tiny FTP server of one user: it records the folders made (with the permissions SITE CHMOD
        /// gave them) and the files stored, by path from its root. Like a real server, it makes no folder
        /// that is there already or whose parent is not, and changes no missing folder's permissions.
        /// </summary>
        private class FtpServer
        {
            /// <summary>
            /// Keyed by absolute path. A folder's value is "dir" until SITE CHMOD replaces it with
            /// the mode text, and a file's value is its whole content. A concurrent map is needed
            /// because each connection is served on its own thread while the test reads it.
            /// </summary>
            public readonly ConcurrentDictionary<string, string> Entries = new ConcurrentDictionary<string, string>();
            public readonly int Port;
            /// <summary>
            /// Port 0 lets the operating system pick a free loopback port, so parallel runs don't
            /// collide.
            /// </summary>
            private readonly TcpListener m_oListener = new TcpListener(IPAddress.Loopback, 0);

            public FtpServer()
            {
                m_oListener.Start();
                // The chosen port is only known once Start has bound the listener.
                Port = ((IPEndPoint)m_oListener.LocalEndpoint).Port;
                // Background threads keep the endless accept loop and the sessions from holding
                // the test process open after the test ends.
                new Thread(() => { while (true) { TcpClient oClient = m_oListener.AcceptTcpClient(); new Thread(() => Serve(oClient)) { IsBackground = true }.Start(); } }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Runs one control connection until QUIT or disconnect. The working folder and the
            /// passive data listener belong to this session alone.
            /// </summary>
            private void Serve(TcpClient oClient)
            {
                var oReader = new StreamReader(oClient.GetStream());
                // FTP replies must end in CRLF, and AutoFlush sends each reply at once so the
                // client never waits on a buffered line.
                var oWriter = new StreamWriter(oClient.GetStream()) { NewLine = "\r\n", AutoFlush = true };
                string strCwd = "/";
                TcpListener oData = null;
                oWriter.WriteLine("220 ready");
                for (string strLine; (strLine = oReader.ReadLine()) != null;)
                {
                    // Splits at the first space only, so a path argument keeps any later spaces.
                    string[] astrParts = strLine.Split(new[] { ' ' }, 2);
                    string strArg = astrParts.Length > 1 ? astrParts[1] : "";
                    // Resolves p against the current folder, folding ".." away, and drops the
                    // trailing slash so keys match with or without it; CWD adds the slash back.
                    Func<string, string> Full = p => Path.GetFullPath(Path.Combine(strCwd, p)).TrimEnd('/');
                    switch (astrParts[0].ToUpperInvariant())
                    {
                        case "USER": oWriter.WriteLine("331 password"); break;
                        // Any user name is accepted; only the password decides the login.
                        case "PASS": oWriter.WriteLine(strArg == "secret" ? "230 in" : "530 no"); break;
                        case "PWD": oWriter.WriteLine("257 \"" + strCwd + "\""); break;
                        case "CWD": strCwd = Full(strArg) + "/"; oWriter.WriteLine("250 ok"); break;
                        case "MKD":
                            string strParent = Path.GetDirectoryName(Full(strArg));
                            // A folder is made only when its parent is the root or was made
                            // earlier, and TryAdd refuses one that exists. A client must therefore
                            // create /surveys before /surveys/s.
                            bool bMade = (strParent == "/" || Entries.ContainsKey(strParent)) && Entries.TryAdd(Full(strArg), "dir");
                            oWriter.WriteLine(bMade ? "257 made" : "550 No such file or directory");
                            break;
                        case "SITE":
                            // Expects "CHMOD mode path". Three parts keep a path with spaces
                            // whole, with the mode in [1] and the path in [2].
                            string[] astrChmod = strArg.Split(new[] { ' ' }, 3);
                            bool bThere = Entries.ContainsKey(Full(astrChmod[2]));
                            // Overwrites the "dir" marker, so a later assertion sees only the last
                            // mode given.
                            if (bThere) Entries[Full(astrChmod[2])] = astrChmod[1];
                            oWriter.WriteLine(bThere ? "200 chmod" : "550 No such file or directory");
                            break;
                        case "PASV":
                            oData = new TcpListener(IPAddress.Loopback, 0);
                            oData.Start();
                            int lPort = ((IPEndPoint)oData.LocalEndpoint).Port;
                            // RFC 959 splits the port into two bytes: port 50000 is sent as
                            // 195,80, since 195*256+80 = 50000.
                            oWriter.WriteLine("227 Entering Passive Mode (127,0,0,1," + (lPort / 256) + "," + (lPort % 256) + ")");
                            break;
                        case "STOR":
                            oWriter.WriteLine("150 send");
                            // Uses the listener from the preceding PASV; a STOR without one has no
                            // data listener.
                            using (TcpClient oConnection = oData.AcceptTcpClient())
                            {
                                // ReadToEnd returns only when the client closes the data
                                // connection, which marks the end of the file.
                                Entries[Full(strArg)] = new StreamReader(oConnection.GetStream()).ReadToEnd();
                            }
                            // Stopping the listener makes each STOR need its own PASV, as the
                            // client issues before every transfer.
                            oData.Stop();
                            oWriter.WriteLine("226 stored");
                            break;
                        case "QUIT": oWriter.WriteLine("221 bye"); oClient.Close(); return;
                        // TYPE and any other command the client sends are simply accepted.
                        default: oWriter.WriteLine("200 ok"); break;
                    }
                }
            }
        }

        /// <summary>
        /// Web Server Management's upload of a new account's survey to a nested study folder makes each
        /// folder of its path and sends the scripts (with STUDY_path.cgi naming the admin folder), the admin
        /// files and the graphics into the account's folders, with the folders' permissions set.
        /// </summary>
        [Fact]
        public void UploadPutsTheFilesInTheAccountsFoldersWithTheirPermissions()
        {
            var oServer = new FtpServer();
            // Makes "s" the current study, whose name the upload uses in s_path.cgi.
            NewStudy("s");
            string strLocal = Path.Combine(m_strDir, "upload");
            // The local upload folder has the survey script at its top and an admin subfolder, as
            // WebUploadForm.Upload reads it.
            Directory.CreateDirectory(Path.Combine(strLocal, "admin"));
            File.WriteAllText(Path.Combine(strLocal, "survey.pl"), "script");
            File.WriteAllText(Path.Combine(strLocal, "admin", "s_qst.cgi"), "qst");
            Directory.CreateDirectory(Path.Combine(m_strDir, "graphics"));
            File.WriteAllText(Path.Combine(m_strDir, "graphics", "logo.gif"), "gif");
            var oAccount = new CRemoteAccount
            {
                FTP = new CFTPConfiguration { HostName = "127.0.0.1", Port = oServer.Port.ToString(), UserName = "zv", Password = "secret" },
                AdminPath = ZaldeViaConstants.g_strDefaultAdminPath,
                CgiBinPath = ZaldeViaConstants.g_strDefaultCgiBinPath,
                GraphicsPath = ZaldeViaConstants.g_strDefaultPerlGraphicsPath
            };

            // The nested remote path makes the upload create both /surveys and /surveys/s before
            // the account's folders.
            Assert.Equal(4, WebUploadForm.Upload(oAccount, strLocal, Path.Combine(m_strDir, "graphics"), "surveys/s"));

            // These modes are what the upload sent through SITE CHMOD; a folder never chmodded
            // would still read "dir".
            Assert.Equal("707", oServer.Entries["/surveys/s"]);
            Assert.Equal("701", oServer.Entries["/surveys/s/cgi-bin"]);
            Assert.Equal("703", oServer.Entries["/surveys/s/admin"]);
            Assert.Equal("707", oServer.Entries["/surveys/s/graphics"]);
            Assert.Equal("script", oServer.Entries["/surveys/s/cgi-bin/survey.pl"]);
            // The path file holds the admin folder relative to cgi-bin.
            Assert.Equal("../admin/", oServer.Entries["/surveys/s/cgi-bin/s_path.cgi"]);
            Assert.Equal("qst", oServer.Entries["/surveys/s/admin/s_qst.cgi"]);
            Assert.Equal("gif", oServer.Entries["/surveys/s/graphics/logo.gif"]);
        }

        /// <summary>
        /// Prepare for Manual Upload writes into the web upload folder what the upload sends, in the same layout:
        /// the scripts in cgi-bin, the questionnaire in admin and the study's graphics in graphics.
        /// </summary>
        [Fact]
        public void ManualUploadFolderHoldsWhatTheUploadSends()
        {
            CStudy oStudy = NewStudy("manual");
            Directory.CreateDirectory(Path.Combine(oStudy.Path, "graphics"));
            File.WriteAllText(Path.Combine(oStudy.Path, "graphics", "logo.gif"), "gif");
            var oAccount = new CRemoteAccount { AdminPath = ZaldeViaConstants.g_strDefaultAdminPath, CgiBinPath = ZaldeViaConstants.g_strDefaultCgiBinPath, GraphicsPath = ZaldeViaConstants.g_strDefaultPerlGraphicsPath };
            string strFolder = Path.Combine(oStudy.Path, "Web Upload");
            // Closes any visible message box on each idle tick, so a box raised while the folder
            // is written does not wait for a user and stall the test.
            EventHandler oCloseBoxes = (s, e) => Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm").ToList().ForEach(f => f.Close());
            Application.Idle += oCloseBoxes;
            try
            {
                Assert.True(GlobalMethods.CreateWebUploadFolder(strFolder, oAccount, "{0}", "{0}", "", "{0}", ""));
            }
            finally
            {
                // Detached even on failure so the handler does not close boxes in later tests.
                Application.Idle -= oCloseBoxes;
            }

            Assert.True(File.Exists(Path.Combine(strFolder, "cgi-bin", "survey.pl")));
            Assert.True(File.Exists(Path.Combine(strFolder, "admin", "manual_qst.cgi")));
            Assert.Equal("gif", File.ReadAllText(Path.Combine(strFolder, "graphics", "logo.gif")));
        }

        /// <summary>
        /// Sets the global current study before NewStudy, so code that reads
        /// CGlobalVariables.Singleton.Study during setup sees this study.
        /// </summary>
        private new CStudy NewStudy(string strName)
        {
            var oStudy = new CStudy();
            oStudy.Setup(EStudyMode.Enum.NORMAL);
            CGlobalVariables.Singleton.Study = oStudy;
            // NewStudy writes the study file inside this folder, so it must already exist.
            Directory.CreateDirectory(Path.Combine(m_strDir, strName));
            oStudy.NewStudy(Path.Combine(m_strDir, strName, strName + ".brasatec"));
            // Gives the study one question, so the survey and the packages have content.
            oStudy.QuestionManager.Add(new CNumericQuestion { Name = "Age" });
            return oStudy;
        }

        /// <summary>
        /// Two CAPI packages of a study are CAPI package files of the study whose stations begin their
        /// respondent numbers apart.
        /// </summary>
        [Fact]
        public void CapiPackagesNumberTheirRespondentsApart()
        {
            CStudy oStudy = NewStudy("capi");
            string[] astrFirst = new string[2];
            // Two packages are built in turn from the same study to compare their stations'
            // numbering.
            for (int i = 0; i < 2; i++)
            {
                // Disposing the opened package before the next one is built releases its file.
                using (var oCapiFile = new CCapiFile())
                {
                    oCapiFile.OpenFile(GlobalMethods.CreateCapiPackage(oStudy, oStudy.Path));
                    Assert.Equal("capi", oCapiFile.StudyName);
                    astrFirst[i] = oCapiFile.FirstRespNum;
                }
            }

            // Checked after both packages exist, so at least two were written.
            Assert.True(GlobalMethods.CapiPackageFilesExist());
            Assert.NotEqual(astrFirst[0], astrFirst[1]);
        }

        /// <summary>
        /// Field > Generate Data answers the survey as Prepare for Manual Upload wrote it for an account (its admin
        /// folder not the default) into a folder whose path has a space, served by the local web server at the
        /// settings' Url, with the settings' respondents, and leaves Test > Generate Data's copy alone; the admin
        /// module there answers too.
        /// </summary>
        [Fact]
        public void FieldGenerateDataAnswersTheSurveyAtItsUrl()
        {
            CStudy oStudy = NewStudy("fieldgen");
            // Test > Generate Data's copy lives in the temp folder under the study's name;
            // kept.txt marks it so the assertion below can show it was not wiped.
            string strTestCopy = Path.Combine(Path.GetTempPath(), oStudy.Name);
            Directory.CreateDirectory(strTestCopy);
            File.WriteAllText(Path.Combine(strTestCopy, "kept.txt"), "");
            GlobalMethods.PrepareTestStudyFolder(null, oStudy, Path.Combine(m_strDir, "upload"));
            // The non-default admin path "../data/admin/" places the survey's database under
            // fieldgen/data/admin, which the query below opens.
            WebUploadForm.WriteFolder(new CRemoteAccount { AdminPath = "../data/admin/", CgiBinPath = "cgi-bin/", GraphicsPath = "../graphics/" }, Path.Combine(m_strDir, "upload"), Path.Combine(oStudy.Path, "graphics"), Path.Combine(m_strDir, "Web Upload", oStudy.Name));
            CFormsSettings oSettings = CGlobalVariables.Singleton.FormSettings;
            oSettings.Load();
            // Saved now so the finally block can put the user's setting back.
            int lOldPort = oSettings.GetSetting("BRASATEC_Web_Settings.LocalWebPort", ZaldeViaConstants.g_lDefaultLocalWebPortNumber);
            var oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            int lPort = ((IPEndPoint)oListener.LocalEndpoint).Port;
            // Released at once so the web server can bind this free port itself.
            oListener.Stop();
            try
            {
                oSettings.SetSetting("BRASATEC_Web_Settings.LocalWebPort", lPort);
                // Serves the "Web Upload" folder, whose name has a space, as the web root, so
                // /fieldgen/cgi-bin/survey.pl maps to the folder WriteFolder wrote.
                Assert.True(GlobalMethods.StartApache(Path.Combine(m_strDir, "Web Upload")));
                // With 3 respondents starting at "1001", the numbers 1001, 1002 and 1003 are
                // expected below.
                var oGenerator = new CDataGeneratorSettings { Url = "http://127.0.0.1:" + lPort + "/fieldgen/cgi-bin/survey.pl", TotalRespondents = 3, SimultaneousRespondents = 2, StartingRespondentNumber = "1001", UseStartingRespondentNumber = true };
                using (var oForm = new DataGeneratorForm { Remote = true, Settings = oGenerator })
                {
                    oForm.Show();
                    // Presses the form's only Generate button; the next line then reads the result
                    // from the form's only text box.
                    oForm.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "Generate").PerformClick();
                    Assert.StartsWith("Generated 3", oForm.Controls.OfType<TextBox>().Single().Text);
                }

                var oData = new DataTable();
                using (var oDatabase = new SQLiteConnection("Data Source=" + Path.Combine(m_strDir, "Web Upload", "fieldgen", "data", "admin", "fieldgen.sqlite")))
                {
                    new SQLiteDataAdapter("SELECT sys_RespStatus, sys_RespNum FROM fieldgen_data1 ORDER BY sys_RespNum", oDatabase).Fill(oData);
                }
                // Every one of the three generated respondents must carry the same status value.
                Assert.Equal(new long[] { 5, 5, 5 }, oData.Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r[0])));
                Assert.Equal(new long[] { 1001, 1002, 1003 }, oData.Rows.Cast<DataRow>().Select(r => Convert.ToInt64(r[1])));
                Assert.True(File.Exists(Path.Combine(strTestCopy, "kept.txt")));
                // Also checks that the admin script in the same cgi-bin runs and counts the three
                // respondents.
                Assert.Contains("Respondents: 3", new WebClient().DownloadString("http://127.0.0.1:" + lPort + "/fieldgen/cgi-bin/admin.pl"));
            }
            finally
            {
                // Stops the server before the port setting is restored and the temp copy deleted.
                GlobalMethods.StopApache();
                oSettings.SetSetting("BRASATEC_Web_Settings.LocalWebPort", lOldPort);
                Directory.Delete(strTestCopy, true);
            }
        }
    }
}
