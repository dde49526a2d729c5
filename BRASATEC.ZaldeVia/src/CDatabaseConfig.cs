/*
 * Stores database connection settings and converts them to and from an XML element named
 * databaseconfiguration. GetElement always writes version 2. SetElement reads either version 2 or
 * the older version 1 layout, whose element names differ and which has no custom driver. FromXml
 * builds a fresh instance and fills it through SetElement.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Xml.Linq;

    /// <summary>
    /// Database connection settings that can be written to and read from xml.
    /// </summary>
    public class CDatabaseConfig : IClipboardXml
    {
        /// <summary>
        /// Written into every element by GetElement; SetElement accepts this value and the older
        /// "1".
        /// </summary>
        private const string m_strClipboardXmlCurrentVersion = "2";
        public const string ClipboardXmlElementName = "databaseconfiguration";

        public string CustomDriver { get; set; }

        public string HostName { get; set; }

        public string Name { get; set; }

        public string Password { get; set; }

        public string Port { get; set; }

        /// <summary>
        /// Stored in XML as the enum's integer value.
        /// </summary>
        public EDatabaseServerType.Enum Server { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// The defaults leave every string empty except HostName, and select the MySQL server type.
        /// </summary>
        public CDatabaseConfig()
            : base()
        {
            this.CustomDriver = "";
            this.HostName = "127.0.0.1";
            this.Name = "";
            this.Password = "";
            this.Port = "";
            this.Server = EDatabaseServerType.Enum.MYSQL;
            this.UserName = "";
        }

        private void ObjectInvariant()
        {
        }

        /// <summary>
        /// Member-by-member copy of all seven settings, which are strings and one enum value.
        /// </summary>
        public CDatabaseConfig Clone()
        {
            return new CDatabaseConfig
            {
                CustomDriver = this.CustomDriver,
                HostName = this.HostName,
                Name = this.Name,
                Password = this.Password,
                Port = this.Port,
                Server = this.Server,
                UserName = this.UserName
            };
        }

        /// <summary>
        /// Builds a new configuration from an element named databaseconfiguration. Any other name
        /// throws here, whereas SetElement silently ignores it. An unrecognised version leaves the
        /// defaults in place.
        /// </summary>
        public static CDatabaseConfig FromXml(XElement xml)
        {
            if (xml.Name != CDatabaseConfig.ClipboardXmlElementName)
            {
                throw new Exception("Unable to deserialize from xml.");
            }

            CDatabaseConfig databaseConfig = new CDatabaseConfig();
            databaseConfig.SetElement(xml);
            return databaseConfig;
        }

        public string ElementName
        {
            get { return CDatabaseConfig.ClipboardXmlElementName; }
        }

        public XElement GetElement()
        {
            // Writes the version attribute plus one child per setting, with the server as its
            // integer value; SetElementCurrentVersion reads the same element names back.
            return new XElement
                (
                    CDatabaseConfig.ClipboardXmlElementName,
                    new XAttribute("version", CDatabaseConfig.m_strClipboardXmlCurrentVersion),
                    new XElement("customdriver", this.CustomDriver),
                    new XElement("hostname", this.HostName),
                    new XElement("name", this.Name),
                    new XElement("password", this.Password),
                    new XElement("port", this.Port),
                    new XElement("server", (int)this.Server),
                    new XElement("username", this.UserName)
                );
        }

        public void SetElement(XElement xml)
        {
            // Elements with another name are ignored and the current values are kept.
            if (xml.Name == CDatabaseConfig.ClipboardXmlElementName)
            {
                // The version attribute must exist: without it Attribute returns null and reading
                // Value throws.
                string strVersion = xml.Attribute("version").Value;
                switch (strVersion)
                {
                    case "2":
                        this.SetElementCurrentVersion(xml);
                        break;
                    case "1":
                        this.SetElementVersion1(xml);
                        break;
                    // Unknown versions leave this object unchanged.
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Parses the given XElement and Sets the configuration to the values found within for the current version config.
        /// </summary>
        /// <param name="xml">The XElement to read values from. Assumes that this is of the current supported version.</param>
        private void SetElementCurrentVersion(XElement xml)
        {
            this.CustomDriver = XElementHelper.Text(xml.Element("customdriver"));
            this.HostName = XElementHelper.Text(xml.Element("hostname"));
            this.Name = XElementHelper.Text(xml.Element("name"));
            this.Password = XElementHelper.Text(xml.Element("password"));
            this.Port = XElementHelper.Text(xml.Element("port"));
            // The explicit int conversion of XElement throws if the server element is absent or
            // does not hold an integer.
            this.Server = (EDatabaseServerType.Enum)(int)xml.Element("server");
            this.UserName = XElementHelper.Text(xml.Element("username"));
        }

        /// <summary>
        /// Parses the given XElement and Sets the configuration to the values found within for the version 1 config.
        /// </summary>
        /// <param name="xml">The XElement to read values from. Assumes that this is of version 1.</param>
        private void SetElementVersion1(XElement xml)
        {
            // Version 1 uses database-prefixed element names and has no custom driver, so
            // CustomDriver keeps its current value.
            this.HostName = XElementHelper.Text(xml.Element("databasehostname"));
            this.Name = XElementHelper.Text(xml.Element("databasename"));
            this.Password = XElementHelper.Text(xml.Element("password"));
            this.Port = XElementHelper.Text(xml.Element("databaseport"));
            this.Server = (EDatabaseServerType.Enum)(int)xml.Element("databaseserver");
            this.UserName = XElementHelper.Text(xml.Element("username"));
        }
    }
}
