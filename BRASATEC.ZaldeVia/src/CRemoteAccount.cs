using System.ComponentModel;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// One remote server account of the data settings: its name, the FTP connection to upload a study to,
    /// the database the server's survey stores data in, and the server folders of the admin module, the CGI
    /// scripts and the graphics. In the data settings file it is a "remoteaccount" element.
    /// </summary>
    public class CRemoteAccount
    {
        public const string ClipboardXmlElementName = "remoteaccount";

        public string Name { get; set; }

        /// <summary>The FTP connection; null for an account that has only a database.</summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public CFTPConfiguration FTP { get; set; }

        /// <summary>The database; null for an account that has only an FTP connection.</summary>
        public CDatabaseConfig Database { get; set; }

        public string AdminPath { get; set; }

        public string CgiBinPath { get; set; }

        public string GraphicsPath { get; set; }

        public CRemoteAccount()
        {
            Name = "";
            AdminPath = "";
            CgiBinPath = "";
            GraphicsPath = "";
        }

        public CRemoteAccount Clone()
        {
            return new CRemoteAccount
            {
                Name = Name,
                FTP = FTP == null ? null : FTP.Clone(),
                Database = Database == null ? null : Database.Clone(),
                AdminPath = AdminPath,
                CgiBinPath = CgiBinPath,
                GraphicsPath = GraphicsPath
            };
        }

        public XElement GetElement()
        {
            return new XElement(ClipboardXmlElementName,
                new XElement("name", Name),
                new XElement("adminpath", AdminPath),
                new XElement("cgibinpath", CgiBinPath),
                new XElement("graphicspath", GraphicsPath),
                FTP == null ? null : FTP.GetElement(),
                Database == null ? null : Database.GetElement());
        }

        /// <summary>
        /// The account an element written by GetElement describes.
        /// </summary>
        public static CRemoteAccount FromXml(XElement xml)
        {
            var oAccount = new CRemoteAccount
            {
                Name = (string)xml.Element("name") ?? "",
                AdminPath = (string)xml.Element("adminpath") ?? "",
                CgiBinPath = (string)xml.Element("cgibinpath") ?? "",
                GraphicsPath = (string)xml.Element("graphicspath") ?? ""
            };

            XElement xmlFtp = xml.Element(CFTPConfiguration.ClipboardXmlElementName);
            if (xmlFtp != null)
            {
                oAccount.FTP = CFTPConfiguration.FromXml(xmlFtp);
            }

            XElement xmlDatabase = xml.Element(CDatabaseConfig.ClipboardXmlElementName);
            if (xmlDatabase != null)
            {
                oAccount.Database = CDatabaseConfig.FromXml(xmlDatabase);
            }

            return oAccount;
        }
    }
}
