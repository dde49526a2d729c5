/*
 * Holds a study's server settings: the admin login and two passwords, a CSS path, a remote study
 * path and a selected account for each of two hosting options, and three further values stored as
 * strings. A new instance gets random ten-character admin passwords and empty strings elsewhere.
 * Save writes a version number and then one line per setting in a fixed order; Load reads that
 * number and dispatches to the reader for that layout, and older layouts proceed only if the study
 * file agrees to convert. Reading the oldest layout also moves its paths and account choices into
 * the shared data settings and saves those.
 */
using System;
using System.Text;
using System.Reflection;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.IO;

namespace BRASATEC.ZaldeVia
{
    public class CServerSettings : IPersistant
    {
        /// <summary>
        /// Every setting is a string; the first three are written and read only in the current
        /// layout.
        /// </summary>
        public string MaxDatabaseFields { get; set; }
		public string MaxTablesToJoin { get; set; }
		public string RespNumStart { get; set; }
		public string AdminCssFilePath { get; set; }
        public string AdminModifyPassword { get; set; }
        public string AdminReadPassword { get; set; }
        public string AdminUserName { get; set; }
        public string SelfHostRemoteStudyPath { get; set; }
        public string BrasatecHostRemoteStudyPath { get; set; }
        public string SelfHostSelectedAccount { get; set; }
        public string BrasatecHostSelectedAccount { get; set; }

        /// <summary>
        /// Save always writes this number first, and Load's case 4 reads the layout that Save
        /// writes.
        /// </summary>
        private const int CurrentVersion = 4;

        public CServerSettings()
        {
            // Each password draws its own ten random characters from the given alphabet; the other
            // settings start empty rather than null, so Save writes blank lines for them.
            this.AdminModifyPassword = GetSecureRandomString(10, "ABCDEFGHJKLMNPQRSTUVWXYZ0123456789");
            this.AdminReadPassword = GetSecureRandomString(10, "ABCDEFGHJKLMNPQRSTUVWXYZ0123456789");
            this.AdminUserName = "admin";
            this.AdminCssFilePath = "";
            this.SelfHostRemoteStudyPath = "";
            this.SelfHostSelectedAccount = "";
            this.BrasatecHostRemoteStudyPath = "";
            this.BrasatecHostSelectedAccount = "";
            this.MaxDatabaseFields = "";
            this.MaxTablesToJoin = "";
            this.RespNumStart = "";
        }

        /// <summary>
        /// Each character is chosen on its own: four bytes from a cryptographic random generator
        /// form an unsigned integer whose remainder by the alphabet length indexes strChars, e.g.
        /// 4000000007 with a 10-character alphabet picks index 7.
        /// </summary>
        private static string GetSecureRandomString(int iLength, string strChars)
        {
            var chars = new char[iLength];
            using (var rng = new RNGCryptoServiceProvider())
            {
                var buffer = new byte[4];
                for (int i = 0; i < iLength; i++)
                {
                    rng.GetBytes(buffer);
                    chars[i] = strChars[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)strChars.Length)];
                }
            }
            return new string(chars);
        }

        public CServerSettings Clone()
        {
            // The constructor first makes fresh passwords, but the initializer then sets every
            // property, both passwords included, so the copy matches this instance.
            return new CServerSettings { AdminCssFilePath = this.AdminCssFilePath, AdminUserName = this.AdminUserName, AdminModifyPassword = this.AdminModifyPassword, AdminReadPassword = this.AdminReadPassword, SelfHostRemoteStudyPath = this.SelfHostRemoteStudyPath, SelfHostSelectedAccount = this.SelfHostSelectedAccount, BrasatecHostRemoteStudyPath = this.BrasatecHostRemoteStudyPath, BrasatecHostSelectedAccount = this.BrasatecHostSelectedAccount, MaxDatabaseFields = this.MaxDatabaseFields, MaxTablesToJoin = this.MaxTablesToJoin, RespNumStart = this.RespNumStart };
        }

        #region ILoadabe & ISaveable Members

        public void Load(CStudyFile oStudyFile)
        {
            // The first line is the layout version written by Save.
            int iVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> readFunction;
            // Only the current layout skips the conversion prompt below.
            bool bCheck = true;
            switch (iVersion)
            {
                case 4:
                    readFunction = ReadStudyFileCurrentVersion;
                    bCheck = false;
                    break;
                case 3:
                    readFunction = ReadStudyFileVersion3;
                    break;
                case 2:
                    readFunction = ReadStudyFileVersion2;
                    break;
                case 1:
                    readFunction = ReadStudyFileVersion1;
                    break;
                default:
                    // An unknown version stops the load and reports the stream's current line.
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
            // If the user declines conversion, the load throws before any setting is read, so this
            // instance keeps its values.
            if (bCheck && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");
            readFunction(oStudyFile);
        }

        public void Save(CStudyFile oStudyFile)
        {
            // Written first so Load can choose a reader; the lines after it must stay in the same
            // order as ReadStudyFileCurrentVersion reads them.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(this.AdminUserName);
            oStudyFile.Stream.WriteLine(this.AdminModifyPassword);
            oStudyFile.Stream.WriteLine(this.AdminReadPassword);
            oStudyFile.Stream.WriteLine(this.AdminCssFilePath);
            oStudyFile.Stream.WriteLine(this.SelfHostRemoteStudyPath);
            oStudyFile.Stream.WriteLine(this.SelfHostSelectedAccount);
            oStudyFile.Stream.WriteLine(this.BrasatecHostRemoteStudyPath);
            oStudyFile.Stream.WriteLine(this.BrasatecHostSelectedAccount);
            oStudyFile.Stream.WriteLine(this.MaxDatabaseFields);
            oStudyFile.Stream.WriteLine(this.MaxTablesToJoin);
            oStudyFile.Stream.WriteLine(this.RespNumStart);
        }

        /// <summary>
        /// Reads the eleven setting lines in exactly the order Save writes them.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            this.AdminUserName = oStudyFile.Stream.ReadLine();
            this.AdminModifyPassword = oStudyFile.Stream.ReadLine();
            this.AdminReadPassword = oStudyFile.Stream.ReadLine();
            this.AdminCssFilePath = oStudyFile.Stream.ReadLine();
            this.SelfHostRemoteStudyPath = oStudyFile.Stream.ReadLine();
            this.SelfHostSelectedAccount = oStudyFile.Stream.ReadLine();
            this.BrasatecHostRemoteStudyPath = oStudyFile.Stream.ReadLine();
            this.BrasatecHostSelectedAccount = oStudyFile.Stream.ReadLine();
            this.MaxDatabaseFields = oStudyFile.Stream.ReadLine();
            this.MaxTablesToJoin = oStudyFile.Stream.ReadLine();
            this.RespNumStart = oStudyFile.Stream.ReadLine();
        }

        private void ReadStudyFileVersion3(CStudyFile oStudyFile)
        {
            //Version 3 adds BRASATEC Web remote hosting selection
            this.AdminUserName = oStudyFile.Stream.ReadLine();
            // Layout 3 ends after the second host's account, so the last three settings keep their
            // current values.
            this.AdminModifyPassword = oStudyFile.Stream.ReadLine();
            this.AdminReadPassword = oStudyFile.Stream.ReadLine();
            this.AdminCssFilePath = oStudyFile.Stream.ReadLine();
            this.SelfHostRemoteStudyPath = oStudyFile.Stream.ReadLine();
            this.SelfHostSelectedAccount = oStudyFile.Stream.ReadLine();
            this.BrasatecHostRemoteStudyPath = oStudyFile.Stream.ReadLine();
            this.BrasatecHostSelectedAccount = oStudyFile.Stream.ReadLine();
        }

        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            this.AdminUserName = oStudyFile.Stream.ReadLine();
            this.AdminModifyPassword = oStudyFile.Stream.ReadLine();
            this.AdminReadPassword = oStudyFile.Stream.ReadLine();
            this.AdminCssFilePath = oStudyFile.Stream.ReadLine();
            this.SelfHostRemoteStudyPath = oStudyFile.Stream.ReadLine();
            this.SelfHostSelectedAccount = oStudyFile.Stream.ReadLine();
            // Layout 2 has no lines for the second host, so its path starts as a copy of the
            // self-host path, and its account keeps its current value.
            this.BrasatecHostRemoteStudyPath = this.SelfHostRemoteStudyPath;
        }

        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            this.AdminUserName = oStudyFile.Stream.ReadLine();
            this.AdminModifyPassword = oStudyFile.Stream.ReadLine();
            this.AdminReadPassword = oStudyFile.Stream.ReadLine();

            // Layout 1 stored three paths that now belong to remote accounts; they are read into
            // locals to keep the stream in step and are moved onto an account below.
            string adminPath = oStudyFile.Stream.ReadLine();
            string cgiBinPath = oStudyFile.Stream.ReadLine();
            string graphicsPath = oStudyFile.Stream.ReadLine();
            this.AdminCssFilePath = oStudyFile.Stream.ReadLine();
            this.SelfHostRemoteStudyPath = oStudyFile.Stream.ReadLine();
            this.BrasatecHostRemoteStudyPath = this.SelfHostRemoteStudyPath;

            //Not used anymore, but keep it around for code below to check. Cannot show account selection because more than one account may use the same account DB
            string strSelectedFTPConfig = oStudyFile.Stream.ReadLine(); 
            // The two saved names, one for FTP and one for the database, are matched against
            // remote account names in the data settings.
            string strSelectedDBConfig = oStudyFile.Stream.ReadLine();

            //Transfer to new style data settings
            CDataSettings dataSettings = CGlobalVariables.Singleton.DataSettings;
            // Reloads the shared data settings before they are edited and saved back.
            dataSettings.Load();
            // FindIndex gives -1 when no account has the name; the branches below depend on which
            // of the two names were found.
            int iAdminIndex = dataSettings.RemoteAccounts.FindIndex(ra => ra.Name == strSelectedDBConfig);
            int iFTPIndex = dataSettings.RemoteAccounts.FindIndex(ra => ra.Name == strSelectedFTPConfig);

            // When both accounts exist the database account takes the FTP settings and paths, and
            // a separate FTP account is removed, merging them into one.
            if (iAdminIndex != -1 && iFTPIndex != -1)
            {
                dataSettings.RemoteAccounts[iAdminIndex].AdminPath = adminPath;
                dataSettings.RemoteAccounts[iAdminIndex].CgiBinPath = cgiBinPath;
                dataSettings.RemoteAccounts[iAdminIndex].GraphicsPath = graphicsPath;
                // The database account gets a clone of the FTP account's settings rather than a
                // shared reference.
                dataSettings.RemoteAccounts[iAdminIndex].FTP = dataSettings.RemoteAccounts[iFTPIndex].FTP.Clone();
                this.SelfHostSelectedAccount = dataSettings.RemoteAccounts[iAdminIndex].Name;

                // When one account was named for both, nothing is removed; otherwise RemoveAt runs
                // after every use of iAdminIndex, so the index shift it causes cannot redirect the
                // assignments above.
                if (iFTPIndex != iAdminIndex)
                    dataSettings.RemoteAccounts.RemoveAt(iFTPIndex);
            }
            else if (iAdminIndex != -1)
            {
                // Only the database account exists: it gets the paths, keeps its own FTP settings
                // and becomes the selected self-host account.
                dataSettings.RemoteAccounts[iAdminIndex].AdminPath = adminPath;
                dataSettings.RemoteAccounts[iAdminIndex].CgiBinPath = cgiBinPath;
                dataSettings.RemoteAccounts[iAdminIndex].GraphicsPath = graphicsPath;
                this.SelfHostSelectedAccount = dataSettings.RemoteAccounts[iAdminIndex].Name;
            }
            else if (iFTPIndex != -1)
            {
                // Only the FTP account exists: it takes the paths and becomes the selected
                // self-host account.
                dataSettings.RemoteAccounts[iFTPIndex].AdminPath = adminPath;
                dataSettings.RemoteAccounts[iFTPIndex].CgiBinPath = cgiBinPath;
                dataSettings.RemoteAccounts[iFTPIndex].GraphicsPath = graphicsPath;
                this.SelfHostSelectedAccount = dataSettings.RemoteAccounts[iFTPIndex].Name;
            }
            // Saved in every case, even when neither name matched and SelfHostSelectedAccount
            // keeps its current value.
            dataSettings.Save();
        }

        #endregion ILoadabe & ISaveable Members

        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
        {
            // Only the CSS file path is checked, with a label prefix that names this setting.
            ScriptMethods.VerifyScriptInText(this.AdminCssFilePath, oSymbolTables, oResults, "Server Settings -Admin Module CSS File - ");
        }
    }
}
