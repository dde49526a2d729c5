using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Field > Upload Survey (and Prepare for Manual Upload): picks the remote account (the program's data
    /// settings keep the accounts; here they are added and edited) and the study's folder on the server, stored
    /// in the study's server settings. For a manual upload OK only confirms the choice (the caller writes the
    /// upload folder); otherwise Upload writes the survey's files and sends them to the account's FTP server.
    /// </summary>
    public class WebUploadForm : Form
    {
        private readonly ListBox lstAccounts;
        private readonly PropertyGrid pgAccount;
        private readonly TextBox txtRemotePath;
        private readonly Button cmdOK;
        private CDataSettings m_oDataSettings;

        public WebUploadForm()
        {
            Text = "Upload Survey";
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(620, 480);

            var oLeft = new Panel { Dock = DockStyle.Left, Width = 200, Padding = new Padding(6) };
            lstAccounts = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            lstAccounts.SelectedIndexChanged += (s, e) => pgAccount.SelectedObject = lstAccounts.SelectedItem is AccountItem ? ((AccountItem)lstAccounts.SelectedItem).Account : null;
            var oAccountButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            var cmdAdd = new Button { Text = "Add", Width = 80 };
            cmdAdd.Click += (s, e) => AddAccount();
            var cmdRemove = new Button { Text = "Remove", Width = 80 };
            cmdRemove.Click += (s, e) => RemoveAccount();
            oAccountButtons.Controls.Add(cmdAdd);
            oAccountButtons.Controls.Add(cmdRemove);
            oLeft.Controls.Add(lstAccounts);
            oLeft.Controls.Add(oAccountButtons);
            oLeft.Controls.Add(new Label { Text = "Remote accounts:", Dock = DockStyle.Top, Height = 18 });

            pgAccount = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
            pgAccount.PropertyValueChanged += (s, e) => lstAccounts.Items[lstAccounts.SelectedIndex] = lstAccounts.SelectedItem;

            var oPathPanel = new Panel { Dock = DockStyle.Bottom, Height = 36 };
            oPathPanel.Controls.Add(new Label { Text = "Study folder on the server:", Location = new Point(6, 10), AutoSize = true });
            txtRemotePath = new TextBox { Location = new Point(170, 7), Width = 440 };
            oPathPanel.Controls.Add(txtRemotePath);

            var oButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(6) };
            var cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            cmdOK = new Button { Text = "Upload", AutoSize = true };
            cmdOK.Click += cmdOK_Click;
            oButtons.Controls.Add(cmdCancel);
            oButtons.Controls.Add(cmdOK);

            Controls.Add(pgAccount);
            Controls.Add(oLeft);
            Controls.Add(oPathPanel);
            Controls.Add(oButtons);
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;

            Load += (s, e) => FillForm();
            FormClosing += (s, e) => StoreSelection();
        }

        public CServerSettings ServerSettings { get; set; }

        public CDataSettings DataSettings
        {
            get { return m_oDataSettings; }
            set { m_oDataSettings = value; }
        }

        /// <summary>
        /// Only prepares a manual upload: OK confirms the account and folder without sending anything.
        /// </summary>
        public bool ManualUpload { get; set; }

        private class AccountItem
        {
            public CRemoteAccount Account;
            public override string ToString() { return Account.Name == "" ? "(unnamed)" : Account.Name; }
        }

        private void FillForm()
        {
            if (ManualUpload)
            {
                Text = "Prepare for Manual Upload";
                cmdOK.Text = "OK";
            }
            lstAccounts.Items.Clear();
            foreach (CRemoteAccount oAccount in DataSettings.RemoteAccounts)
            {
                var oItem = new AccountItem { Account = oAccount };
                lstAccounts.Items.Add(oItem);
                if (oAccount.Name == ServerSettings.SelfHostSelectedAccount)
                {
                    lstAccounts.SelectedItem = oItem;
                }
            }
            if (lstAccounts.SelectedIndex < 0 && lstAccounts.Items.Count > 0)
            {
                lstAccounts.SelectedIndex = 0;
            }
            txtRemotePath.Text = ServerSettings.SelfHostRemoteStudyPath;
        }

        /// <summary>
        /// The chosen account and folder go into the settings whichever way the dialog closes.
        /// </summary>
        private void StoreSelection()
        {
            var oItem = lstAccounts.SelectedItem as AccountItem;
            ServerSettings.SelfHostSelectedAccount = oItem != null ? oItem.Account.Name : "";
            ServerSettings.SelfHostRemoteStudyPath = txtRemotePath.Text.Trim();
        }

        private void AddAccount()
        {
            var oAccount = new CRemoteAccount
            {
                Name = "Account " + (DataSettings.RemoteAccounts.Count + 1),
                FTP = new CFTPConfiguration(),
                AdminPath = ZaldeViaConstants.g_strDefaultAdminPath,
                CgiBinPath = ZaldeViaConstants.g_strDefaultCgiBinPath,
                GraphicsPath = ZaldeViaConstants.g_strDefaultPerlGraphicsPath
            };
            DataSettings.RemoteAccounts.Add(oAccount);
            lstAccounts.SelectedIndex = lstAccounts.Items.Add(new AccountItem { Account = oAccount });
        }

        private void RemoveAccount()
        {
            var oItem = lstAccounts.SelectedItem as AccountItem;
            if (oItem == null)
            {
                return;
            }
            DataSettings.RemoteAccounts.Remove(oItem.Account);
            lstAccounts.Items.Remove(oItem);
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            var oItem = lstAccounts.SelectedItem as AccountItem;
            if (oItem == null)
            {
                MessageBox.Show(this, "Please add or choose a remote account.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (ManualUpload)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            if (oItem.Account.FTP == null)
            {
                MessageBox.Show(this, "The account has no FTP connection.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string strLocal = Path.Combine(Path.GetTempPath(), "ZaldeViaUpload", CGlobalVariables.Singleton.Study.Name);
            Cursor = Cursors.WaitCursor;
            try
            {
                if (Directory.Exists(strLocal))
                {
                    Directory.Delete(strLocal, true);
                }
                Directory.CreateDirectory(strLocal);
                GlobalMethods.PrepareTestStudyFolder(null, CGlobalVariables.Singleton.Study, strLocal);
                int lFiles = Upload(oItem.Account, strLocal, Path.Combine(CGlobalVariables.Singleton.Study.Path, "graphics"), txtRemotePath.Text.Trim());
                Cursor = Cursors.Default;
                MessageBox.Show(this, lFiles + " file(s) uploaded.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Default;
                MessageBox.Show(this, "The upload failed.\n\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Sends the survey written into strLocal to the account's FTP server: its scripts, with STUDY_path.cgi
        /// naming the account's admin folder for them, into the account's cgi-bin folder (below strRemotePath, the
        /// study's folder), its admin folder into the admin folder and the files of strGraphics into the graphics
        /// folder (both below the cgi-bin folder), each folder made with its permissions. Returns the number of files sent.
        /// </summary>
        public static int Upload(CRemoteAccount oAccount, string strLocal, string strGraphics, string strRemotePath)
        {
            File.WriteAllText(Path.Combine(strLocal, CGlobalVariables.Singleton.Study.Name + ZaldeViaConstants.FS_PATH_FILE), oAccount.AdminPath);
            CFTPConfiguration oFtp = oAccount.FTP;
            var oStudy = new Uri("ftp://" + oFtp.HostName + (oFtp.Port != "" ? ":" + oFtp.Port : "") + "/" + strRemotePath.Trim('/') + "/");
            Uri oCgiBin = RemoteFolder(oStudy, oAccount.CgiBinPath);
            MakeFolder(oFtp, oStudy, oFtp.RemoteStudyFolderPermissions);
            return SendFolder(oFtp, strLocal, oCgiBin, oFtp.CgiBinFolderPermissions, false)
                + SendFolder(oFtp, Path.Combine(strLocal, "admin"), RemoteFolder(oCgiBin, oAccount.AdminPath), oFtp.AdminFolderPermissions, true)
                + SendFolder(oFtp, strGraphics, RemoteFolder(oCgiBin, oAccount.GraphicsPath), oFtp.GraphicsFolderPermissions, true);
        }

        /// <summary>
        /// Writes into the local folder strFolder (the study's folder) what Upload sends, in the same layout: the
        /// scripts and STUDY_path.cgi into the account's cgi-bin folder, the admin folder into the admin folder and
        /// the files of strGraphics into the graphics folder.
        /// </summary>
        public static void WriteFolder(CRemoteAccount oAccount, string strLocal, string strGraphics, string strFolder)
        {
            File.WriteAllText(Path.Combine(strLocal, CGlobalVariables.Singleton.Study.Name + ZaldeViaConstants.FS_PATH_FILE), oAccount.AdminPath);
            Uri oCgiBin = RemoteFolder(new Uri(strFolder.TrimEnd('/', '\\') + "/"), oAccount.CgiBinPath);
            GlobalMethods.CopyFolder(new DirectoryInfo(strLocal), new DirectoryInfo(oCgiBin.LocalPath), false);
            GlobalMethods.CopyFolder(new DirectoryInfo(Path.Combine(strLocal, "admin")), new DirectoryInfo(RemoteFolder(oCgiBin, oAccount.AdminPath).LocalPath), true);
            GlobalMethods.CopyFolder(new DirectoryInfo(strGraphics), new DirectoryInfo(RemoteFolder(oCgiBin, oAccount.GraphicsPath).LocalPath), true);
        }

        /// <summary>
        /// The folder strPath (relative, as "../admin/", or blank for oBase itself) names from oBase.
        /// </summary>
        private static Uri RemoteFolder(Uri oBase, string strPath)
        {
            return strPath.Trim('/') == "" ? oBase : new Uri(oBase, strPath.TrimEnd('/') + "/");
        }

        /// <summary>
        /// Makes oFolder with strPermissions and sends strDir's files into it (and, with bSubfolders, its
        /// subfolders into subfolders). A missing strDir only makes the folder.
        /// </summary>
        private static int SendFolder(CFTPConfiguration oFtp, string strDir, Uri oFolder, string strPermissions, bool bSubfolders)
        {
            MakeFolder(oFtp, oFolder, strPermissions);
            if (!Directory.Exists(strDir))
            {
                return 0;
            }
            int lFiles = 0;
            foreach (string strFile in Directory.GetFiles(strDir))
            {
                var oRequest = (FtpWebRequest)WebRequest.Create(new Uri(oFolder, Uri.EscapeDataString(Path.GetFileName(strFile))));
                SetUp(oRequest, oFtp, WebRequestMethods.Ftp.UploadFile);
                using (Stream oOut = oRequest.GetRequestStream())
                using (Stream oIn = File.OpenRead(strFile))
                {
                    oIn.CopyTo(oOut);
                }
                oRequest.GetResponse().Dispose();
                lFiles++;
            }
            foreach (string strSub in bSubfolders ? Directory.GetDirectories(strDir) : new string[0])
            {
                lFiles += SendFolder(oFtp, strSub, new Uri(oFolder, Uri.EscapeDataString(Path.GetFileName(strSub)) + "/"), strPermissions, true);
            }
            return lFiles;
        }

        /// <summary>
        /// Makes oFolder on the server, each folder of its path in turn (one already there is kept), and sets its
        /// permissions with SITE CHMOD, which a server without it may refuse: the upload goes on.
        /// </summary>
        private static void MakeFolder(CFTPConfiguration oFtp, Uri oFolder, string strPermissions)
        {
            string strPath = Uri.UnescapeDataString(oFolder.AbsolutePath).Trim('/');
            using (var oClient = new TcpClient(oFolder.Host, oFolder.Port))
            using (var oReader = new StreamReader(oClient.GetStream(), Encoding.ASCII))
            using (var oWriter = new StreamWriter(oClient.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                FtpCommand(oReader, oWriter, null);
                int lReply = FtpCommand(oReader, oWriter, "USER " + oFtp.UserName);
                if (CFTPReply.IsPositiveIntermediate(lReply))
                {
                    lReply = FtpCommand(oReader, oWriter, "PASS " + oFtp.Password);
                }
                if (!CFTPReply.IsPositiveCompletion(lReply))
                {
                    throw new WebException("The FTP server refused the login (" + lReply + ").");
                }
                string strMade = "";
                foreach (string strFolder in strPath.Split('/'))
                {
                    strMade += (strMade == "" ? "" : "/") + strFolder;
                    FtpCommand(oReader, oWriter, "MKD " + strMade);
                }
                FtpCommand(oReader, oWriter, "SITE CHMOD " + strPermissions + " " + strPath);
                FtpCommand(oReader, oWriter, "QUIT");
            }
        }

        /// <summary>
        /// Sends strCommand (none: reads the greeting) and returns the reply's code, read past the lines of a
        /// multi-line reply.
        /// </summary>
        private static int FtpCommand(StreamReader oReader, StreamWriter oWriter, string strCommand)
        {
            if (strCommand != null)
            {
                oWriter.WriteLine(strCommand);
            }
            string strLine = oReader.ReadLine();
            if (strLine != null && strLine.Length > 3 && strLine[3] == '-')
            {
                string strLast = strLine.Substring(0, 3) + " ";
                while (strLine != null && !strLine.StartsWith(strLast))
                {
                    strLine = oReader.ReadLine();
                }
            }
            int lReply;
            return strLine != null && strLine.Length >= 3 && int.TryParse(strLine.Substring(0, 3), out lReply) ? lReply : CFTPReply.UNKNOWN;
        }

        private static void SetUp(FtpWebRequest oRequest, CFTPConfiguration oFtp, string strMethod)
        {
            oRequest.Method = strMethod;
            oRequest.Credentials = new NetworkCredential(oFtp.UserName, oFtp.Password);
            oRequest.UsePassive = oFtp.Passive;
            oRequest.EnableSsl = oFtp.Explicit;
        }
    }
}
