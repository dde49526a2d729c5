/*
 * Keeps the list of remote accounts and moves it between disk and memory. Load reads an XML data
 * file when it exists and picks a reader from its version attribute. Otherwise it reads an older
 * line-based FTP settings file through a CTextStream, lets each CFTPConfiguration read its own
 * lines through the Stream property, and then calls Save so later loads take the XML path. Save
 * writes the version 2 XML layout from each account's GetElement. The text stream exists only
 * during that conversion and is closed and cleared afterward, or by Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    public class CDataSettings : IDisposable
    {
        private const int m_lCurrentVersion = 3;
        private readonly string m_strFtpSettingsFile = Path.Combine(FileMethods.GetSpecialFolder(Environment.SpecialFolder.ApplicationData), @"Valletec Software, Inc\BRASATEC Web\ZaldeVia_FTP.settings");
        private readonly string m_strDataSettingsFile = Path.Combine(FileMethods.GetSpecialFolder(Environment.SpecialFolder.ApplicationData), @"Valletec Software, Inc\BRASATEC Web\ZaldeVia_Data.settings");
        
        /// <summary>
        /// Non-null only while Load converts the FTP settings file; CFTPConfiguration.Load reads
        /// its records from it through Stream.
        /// </summary>
        private CTextStream m_oTextStream;

        public CTextStream Stream
        {
            get { return m_oTextStream; }
        }

        /// <summary>
        /// Always true here, so the version 1 and 2 record readers in CFTPConfiguration.Load never
        /// raise their cancel exception.
        /// </summary>
        public bool ShouldConvert
        {
            get { return true; }
        }

        public List<CRemoteAccount> RemoteAccounts { get; set; }

        public CDataSettings()
        {
            this.RemoteAccounts = new List<CRemoteAccount>();
        }

        /// <summary>
        /// Each account is copied through its own Clone; the text stream is not carried over, so
        /// the copy's Stream is null.
        /// </summary>
        public CDataSettings Clone()
        {
            return new CDataSettings
            {
                RemoteAccounts = this.RemoteAccounts.Select(ra => { return ra.Clone(); }).ToList()
            };
        }

        public void Load()
        {
            // Cleared first so a repeated Load replaces the list rather than appending to it, and
            // so the "Account" numbering in the FTP readers starts at 1.
            this.RemoteAccounts.Clear();

            if (File.Exists(m_strDataSettingsFile))
            {
                // FileShare.ReadWrite lets the file be read while another handle has it open for
                // writing; the true flag lets the reader detect the encoding from a byte order
                // mark.
                using (StreamReader streamReader = new StreamReader(File.Open(m_strDataSettingsFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), true))
                {
                    XElement xml = XDocument.Load(streamReader).Root;

                    // A root with no version attribute makes Value throw a NullReferenceException;
                    // a version other than "2" or "1" leaves the list empty.
                    string ver = xml.Attribute("version").Value;
                    switch (ver)
                    {
                        case "2":
                            LoadSettingsFileCurrentVersion(xml);
                            break;
                        case "1":
                            LoadSettingsFileVersion1(xml);
                            break;
                        default:
                            // Unexpected version
                            break;
                    }
                }
            }
            else if (File.Exists(m_strFtpSettingsFile))
            {
                m_oTextStream = new CTextStream();
                m_oTextStream.OpenFile(m_strFtpSettingsFile);

                int version = m_oTextStream.ReadLineInt32();
                switch (version)
                {
                    case 3:
                        ReadFtpCurrentFileVersion();
                        break;
                    case 1:
                        // A version 1 file has one extra line after the version number, which is
                        // skipped before the account count is read.
                        m_oTextStream.ReadLine();
                        ReadFtpFileVersion1();
                        break;
                    default:
                        MessageBox.Show("Unsupported FTP Settings File.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                }

                m_oTextStream.CloseFile();
                m_oTextStream = null;

                // Runs after every branch of the switch, including the unsupported-version
                // message, so the XML file is written with whatever accounts were read, possibly
                // none, and the next Load takes the XML branch instead of reading the FTP file
                // again.
                Save();
            }
        }

        public void Save()
        {
            // Deleting first matters because File.OpenWrite opens with OpenOrCreate and would
            // leave the tail of a longer old file in place.
            if (File.Exists(m_strDataSettingsFile))
            {
                File.Delete(m_strDataSettingsFile);
            }

            // Disposing the writer at the end of the using block flushes it and closes the
            // underlying file stream.
            using (var xmlWriter = new XmlTextWriter(File.OpenWrite(m_strDataSettingsFile), System.Text.Encoding.UTF8))
            {
                var xml = new XElement("datasettings",
                    new XAttribute("version", 2),
                    new XElement("remoteaccounts", RemoteAccounts.Select(ra => { return ra.GetElement(); }))
                );
                // WriteStartDocument emits the XML declaration before the root element.
                xmlWriter.WriteStartDocument();
                xml.WriteTo(xmlWriter);
            }
        }

        private void LoadSettingsFileCurrentVersion(XElement xml)
        {
            foreach (XElement remoteAccount in xml.Element("remoteaccounts").Elements("remoteaccount"))
            {
                this.RemoteAccounts.Add(CRemoteAccount.FromXml(remoteAccount));
            }
        }

        private void LoadSettingsFileVersion1(XElement xml)
        {
            // Maps each kept FTP configuration name to its account, so database entries with the
            // same name can be merged into that account.
            var ftpNames = new Dictionary<string, CRemoteAccount>();
            // The ftpconfigurations element is required: if it is absent, Element returns null and
            // the Elements call on it throws.
            foreach (XElement ftp in xml.Element("ftpconfigurations").Elements("ftpconfiguration"))
            {
                CFTPConfiguration config = CFTPConfiguration.FromXml(ftp);
                var ra = new CRemoteAccount
                {
                    FTP = config,
                    Name = XElementHelper.Text(ftp.Element("configname"))
                };
                // When names repeat, only the first FTP configuration is kept and later ones are
                // dropped.
                if (!ftpNames.ContainsKey(ra.Name))
                {
                    ftpNames.Add(ra.Name, ra);
                    this.RemoteAccounts.Add(ra);
                }
            }
            // Unlike the FTP section, a missing databaseconfigurations element just yields no
            // items, because Elements is applied to a sequence.
            foreach (XElement sql in xml.Elements("databaseconfigurations").Elements("databaseconfiguration"))
            {
                CDatabaseConfig config = CDatabaseConfig.FromXml(sql);
                CRemoteAccount existingRa;
                // A database entry whose name matches a kept FTP name is attached to that account,
                // and a later entry with the same name overwrites it. Each unmatched entry becomes
                // a new account holding only the database configuration, even when names repeat.
                if (ftpNames.TryGetValue(XElementHelper.Text(sql.Element("name")), out existingRa))
                {
                    existingRa.Database = config;
                }
                else
                {
                    this.RemoteAccounts.Add(new CRemoteAccount
                    {
                        Database = config,
                        Name = XElementHelper.Text(sql.Element("name"))
                    });
                }
            }
        }

        private void ReadFtpCurrentFileVersion()
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            FileInfo curFile = new FileInfo(m_strFtpSettingsFile);
            // Asks for as many characters as the file has bytes; NUL characters are turned into
            // spaces and the ends trimmed before the text is parsed as a JSON array of
            // configurations.
            string strData = m_oTextStream.Read((int)curFile.Length).Replace('\0', ' ').Trim();

            m_oTextStream.CloseFile();

            List<CFTPConfiguration> records = serializer.Deserialize<List<CFTPConfiguration>>(strData);

            foreach (var ftpConfig in records)
            {
                // Names follow the list size: with the list emptied by Load, three records become
                // Account1, Account2 and Account3.
                this.RemoteAccounts.Add(new CRemoteAccount
                {
                    FTP = ftpConfig,
                    Name = "Account" + (this.RemoteAccounts.Count + 1)
                });
            }
        }

        private void ReadFtpFileVersion1()
        {
            // The record count sits on its own line; each CFTPConfiguration.Load then reads its
            // lines from Stream in turn, so the records must be read in this sequence.
            int lCount = m_oTextStream.ReadLineInt32();
            for (int i = 0; i < lCount; ++i)
            {
                CFTPConfiguration config = new CFTPConfiguration();
                config.Load(this);
                this.RemoteAccounts.Add(new CRemoteAccount
                {
                    FTP = config,
                    Name = "Account" + (this.RemoteAccounts.Count + 1)
                });
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Closes a stream left open, for example when Load threw during conversion; a second call
        /// does nothing because the field is cleared.
        /// </summary>
        public void Dispose()
        {
            if (m_oTextStream != null)
            {
                m_oTextStream.CloseFile();
                m_oTextStream = null;
            }
        }

        #endregion
    }
}
