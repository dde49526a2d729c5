using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    public static partial class GlobalMethods
    {
        /// <summary>
        /// A message box with up to three buttons of the caller's own texts (an empty text leaves its button
        /// out). Returns the number of the button pressed, 1 for the first; closing the box or pressing Escape
        /// counts as pressing the last button. lDefaultButton (1-based) is the button Enter presses; 0 leaves
        /// the first button focused.
        /// </summary>
        public static int MsgBoxCustom(string strMessage, MessageBoxIcon enumIcon, string strButton1, string strButton2,
            string strButton3 = "", int lDefaultButton = 1, string strTitle = "BRASATEC Web")
        {
            var astrTexts = new[] { strButton1, strButton2, strButton3 };
            var oButtonNumbers = new List<int>();
            for (int i = 0; i < astrTexts.Length; i++)
            {
                if (!String.IsNullOrEmpty(astrTexts[i]))
                {
                    oButtonNumbers.Add(i + 1);
                }
            }

            using (var oForm = new Form())
            {
                oForm.Text = strTitle;
                oForm.FormBorderStyle = FormBorderStyle.FixedDialog;
                oForm.StartPosition = FormStartPosition.CenterScreen;
                oForm.MinimizeBox = false;
                oForm.MaximizeBox = false;
                oForm.ShowInTaskbar = false;
                oForm.AutoSize = true;
                oForm.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                oForm.Padding = new Padding(12);

                var oLayout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, RowCount = 2, Dock = DockStyle.Fill };
                Icon oIcon = GetMessageBoxIcon(enumIcon);
                if (oIcon != null)
                {
                    oLayout.Controls.Add(new PictureBox { Image = oIcon.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(0, 0, 12, 0) }, 0, 0);
                }
                oLayout.Controls.Add(new Label { Text = strMessage, AutoSize = true, MaximumSize = new Size(480, 0) }, 1, 0);

                var oButtons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.LeftToRight, Anchor = AnchorStyles.Right, Margin = new Padding(0, 12, 0, 0) };
                int lResult = oButtonNumbers.Count > 0 ? oButtonNumbers.Last() : 0;
                Button oCancel = null;
                foreach (int lNumber in oButtonNumbers)
                {
                    int lThis = lNumber;
                    var oButton = new Button { Text = astrTexts[lNumber - 1], AutoSize = true, MinimumSize = new Size(88, 0) };
                    oButton.Click += (sender, e) =>
                    {
                        lResult = lThis;
                        oForm.Close();
                    };
                    oButtons.Controls.Add(oButton);
                    if (lNumber == lDefaultButton)
                    {
                        oForm.AcceptButton = oButton;
                        oForm.Shown += (sender, e) => oForm.ActiveControl = oButton;
                    }
                    oCancel = oButton;
                }
                oForm.CancelButton = oCancel;
                oLayout.Controls.Add(oButtons, 1, 1);
                oForm.Controls.Add(oLayout);

                oForm.ShowDialog();
                return lResult;
            }
        }

        /// <summary>
        /// The local web server: Debian's apache2, run as a process of the user (not a system service) with a
        /// configuration file of its own, written at each start into the user's application data.
        /// </summary>
        public const string ApacheProgram = "/usr/sbin/apache2";

        private static string ApacheConfigFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZaldeVia", "apache"); }
        }

        private static string ApachePidFile
        {
            get { return Path.Combine(ApacheConfigFolder, "httpd.pid"); }
        }

        /// <summary>
        /// Whether the local web server starts with the program (BRASATEC Web Settings, off unless set).
        /// </summary>
        public static bool GetApacheAuto()
        {
            return CGlobalVariables.Singleton.FormSettings.GetSetting("BRASATEC_Web_Settings.LocalWebAutoStart", false);
        }

        /// <summary>
        /// Starts the local web server on the port of the program's settings, serving the LocalWeb folder
        /// (strDocumentRoot when given) and running its *.pl files as CGI scripts. Does nothing when the server
        /// is already running on that port; one running on another port (the setting changed since it started) is
        /// stopped and started again. Returns false, after telling the user why, when it could not be started.
        /// </summary>
        public static bool StartApache(string strDocumentRoot)
        {
            CGlobalVariables.Singleton.LocalWebPortNumber = CGlobalVariables.Singleton.FormSettings.GetSetting("BRASATEC_Web_Settings.LocalWebPort", ZaldeViaConstants.g_lDefaultLocalWebPortNumber);
            string strListen = "Listen 127.0.0.1:" + CGlobalVariables.Singleton.LocalWebPortNumber;
            if (IsApacheRunning())
            {
                // The running server listens where its configuration, written when it started, says.
                if (File.ReadAllLines(Path.Combine(ApacheConfigFolder, "httpd.conf")).Contains(strListen))
                {
                    return true;
                }
                StopApache();
            }
            if (!File.Exists(ApacheProgram))
            {
                MessageBox.Show("The local web server (" + ApacheProgram + ") is not installed.  Local web will not function until it is installed (see README).", GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (String.IsNullOrEmpty(strDocumentRoot))
            {
                strDocumentRoot = CGlobalVariables.Singleton.ApachePath;
            }
            Directory.CreateDirectory(strDocumentRoot);
            Directory.CreateDirectory(ApacheConfigFolder);

            string strConfig = Path.Combine(ApacheConfigFolder, "httpd.conf");
            File.WriteAllLines(strConfig, new[]
            {
                "ServerRoot \"" + ApacheConfigFolder + "\"",
                "ServerName localhost",
                strListen,
                "PidFile \"" + ApachePidFile + "\"",
                "DefaultRuntimeDir \"" + ApacheConfigFolder + "\"",
                "ErrorLog \"" + Path.Combine(ApacheConfigFolder, "error.log") + "\"",
                "LoadModule mpm_prefork_module /usr/lib/apache2/modules/mod_mpm_prefork.so",
                "LoadModule authz_core_module /usr/lib/apache2/modules/mod_authz_core.so",
                "LoadModule mime_module /usr/lib/apache2/modules/mod_mime.so",
                "LoadModule dir_module /usr/lib/apache2/modules/mod_dir.so",
                "LoadModule cgi_module /usr/lib/apache2/modules/mod_cgi.so",
                "TypesConfig /etc/mime.types",
                "DocumentRoot \"" + strDocumentRoot + "\"",
                "DirectoryIndex index.html",
                "<Directory \"" + strDocumentRoot + "\">",
                "    Options +ExecCGI",
                "    AddHandler cgi-script .pl",
                "    Require all granted",
                "</Directory>",
            });

            string strError;
            if (!RunApache("-f \"" + strConfig + "\" -k start", out strError))
            {
                MessageBox.Show("The local web server could not be started.\n\n" + strError, GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            WaitForApache(true);
            return true;
        }

        /// <summary>
        /// Stops the local web server if the program started it.
        /// </summary>
        public static void StopApache()
        {
            if (!IsApacheRunning())
            {
                return;
            }
            string strError;
            RunApache("-f \"" + Path.Combine(ApacheConfigFolder, "httpd.conf") + "\" -k stop", out strError);
            WaitForApache(false);
        }

        /// <summary>
        /// -k start and -k stop return before the server has started or stopped: waits (10 s at most) until
        /// its pid file, written once it listens and removed once it has stopped, tells bRunning.
        /// </summary>
        private static void WaitForApache(bool bRunning)
        {
            for (int i = 0; i < 100 && IsApacheRunning() != bRunning; i++)
            {
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Whether the server's pid file names a running process.
        /// </summary>
        private static bool IsApacheRunning()
        {
            int lPid;
            if (!File.Exists(ApachePidFile) || !Int32.TryParse(File.ReadAllText(ApachePidFile).Trim(), out lPid))
            {
                return false;
            }
            try
            {
                using (Process oProcess = Process.GetProcessById(lPid))
                {
                    return !oProcess.HasExited;
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs apache2 with strArguments and waits for it (with -k it returns once the server has forked);
        /// strError gets its error output when it fails.
        /// </summary>
        private static bool RunApache(string strArguments, out string strError)
        {
            var oStart = new ProcessStartInfo(ApacheProgram, strArguments)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                CreateNoWindow = true
            };
            using (Process oProcess = Process.Start(oStart))
            {
                strError = oProcess.StandardError.ReadToEnd();
                oProcess.WaitForExit();
                return oProcess.ExitCode == 0;
            }
        }

        private static Icon GetMessageBoxIcon(MessageBoxIcon enumIcon)
        {
            switch (enumIcon)
            {
                case MessageBoxIcon.Question: return SystemIcons.Question;
                case MessageBoxIcon.Exclamation: return SystemIcons.Exclamation;
                case MessageBoxIcon.Asterisk: return SystemIcons.Asterisk;
                case MessageBoxIcon.Hand: return SystemIcons.Hand;
            }
            return null;
        }
    }
}
