/*
 * Holds one FTP account configuration and converts it to and from two storage forms. GetElement
 * writes a versioned XML element, and SetElement reads it back by choosing a reader for the
 * element's version attribute; FromXml builds a fresh instance and applies SetElement. Load reads
 * an older line-based record from the text stream that CDataSettings exposes during conversion,
 * choosing a reader from the record's version line. Fields that a given layout lacks keep their
 * constructor defaults.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// CFTPConfiguration is a persisted FTP configuration the user has entered.
	/// </summary>
	public class CFTPConfiguration : IClipboardXml
	{
        private const int CurrentVersion = 3;
        /// <summary>
        /// Written as the version attribute by GetElement; SetElement sends this value to
        /// SetElementCurrentVersion.
        /// </summary>
        private const string m_strClipboardXmlCurrentVersion = "3";

		//constructor
		public CFTPConfiguration ()
		{
            // These defaults remain whenever a layout omits a field; Explicit and LimitLocalPorts
            // are not set here and so start false.
            AdminFolderPermissions = "703";
            CgiBinFolderPermissions = "701";
            DBSetupFolderPermissions = "707";
            DefaultRemoteFolder = "";
            HigherPort = "";
            HostName = "";
            GraphicsFolderPermissions = "707";
            LowerPort = "";
            Password = "";
            Port = "";
            UserName = "";
            WebRootURL = "http://";
            RemoteStudyFolderPermissions = "707";
            Passive = true;
            Connection = EFtpConnection.Enum.AUTO_DETECT;
		}

	    /// <summary>
	    /// Copies each of the seventeen public properties. A new property needs a line here as well
	    /// as in GetElement and the SetElement readers, or it is lost on copy and save.
	    /// </summary>
	    public CFTPConfiguration Clone()
	    {
            CFTPConfiguration clone = new CFTPConfiguration();
            clone.DefaultRemoteFolder = this.DefaultRemoteFolder;
            clone.Explicit = this.Explicit;
            clone.HigherPort = this.HigherPort;
            clone.HostName = this.HostName;
            clone.LimitLocalPorts = this.LimitLocalPorts;
            clone.LowerPort = this.LowerPort;
            clone.Passive = this.Passive;
            clone.Password = this.Password;
            clone.Port = this.Port;
            clone.Connection = this.Connection;
            clone.UserName = this.UserName;
            clone.WebRootURL = this.WebRootURL;
            clone.RemoteStudyFolderPermissions = this.RemoteStudyFolderPermissions;
            clone.AdminFolderPermissions = this.AdminFolderPermissions;
            clone.DBSetupFolderPermissions = this.DBSetupFolderPermissions;
            clone.CgiBinFolderPermissions = this.CgiBinFolderPermissions;
            clone.GraphicsFolderPermissions = this.GraphicsFolderPermissions;
	        return clone;
	    }
		//properties
		public EFtpConnection.Enum Connection {get; set;}
		public string DefaultRemoteFolder {get; set; }
		public bool Explicit { get; set; }
		public string HigherPort {get; set; }
		public string HostName {get; set; }
		public bool LimitLocalPorts {get; set; }
		public string LowerPort {get; set; }
		public bool Passive {get; set; }
		public string Password {get; set; }
		public string Port {get; set; }
		public string UserName {get; set; }
        public string WebRootURL { get; set; }
        public string RemoteStudyFolderPermissions { get; set; }
        public string AdminFolderPermissions { get; set; }
        public string DBSetupFolderPermissions { get; set; }
        public string CgiBinFolderPermissions { get; set; }
        public string GraphicsFolderPermissions { get; set; }

        #region IClipboardXml
        /// <summary>
        /// Shared by FromXml, GetElement, SetElement and ElementName, so the name that is written
        /// and the name that is accepted stay the same.
        /// </summary>
        public const string ClipboardXmlElementName = "ftpconfiguration";

        public string ElementName { get { return ClipboardXmlElementName; } }

	    public static CFTPConfiguration FromXml(XElement xml)
	    {
            // Unlike SetElement, which silently ignores a wrong name, FromXml throws for any other
            // element name.
            if (xml.Name != ClipboardXmlElementName)
            {
                throw new Exception("Unable to deserialize from xml.");
            }
            CFTPConfiguration ret = new CFTPConfiguration();
            ret.SetElement(xml);
            return ret;
	    }

        public XElement GetElement()
        {
            // Writes version "3" with every field; the connection goes out as its integer value
            // and the booleans as XML boolean text, matching the casts in
            // SetElementCurrentVersion.
            return new XElement(ClipboardXmlElementName,
                                new XAttribute("version", m_strClipboardXmlCurrentVersion),
                                new XElement("connection", (int)this.Connection),
                                new XElement("explicit", this.Explicit),
                                new XElement("defaultremotefolder", this.DefaultRemoteFolder),
                                new XElement("higherport", this.HigherPort),
                                new XElement("hostname", this.HostName),
                                new XElement("limitlocalports", this.LimitLocalPorts),
                                new XElement("lowerport", this.LowerPort),
                                new XElement("passive", this.Passive),
                                new XElement("password", this.Password),
                                new XElement("port", this.Port),
                                new XElement("username", this.UserName),
                                new XElement("webrooturl", this.WebRootURL),
                                new XElement("remotestudyfolderpermissions", this.RemoteStudyFolderPermissions),
                                new XElement("adminfolderpermissions", this.AdminFolderPermissions),
                                new XElement("dbsetupfolderpermissions", this.DBSetupFolderPermissions),
                                new XElement("cgibinfolderpermissions", this.CgiBinFolderPermissions),
                                new XElement("graphicsfolderpermissions", this.GraphicsFolderPermissions));
        }

        public void SetElement(XElement xml)
        {
            // Elements with another name are ignored and leave the instance unchanged.
            if (xml.Name == ClipboardXmlElementName)
            {
                // A missing version attribute throws a NullReferenceException; an unknown version
                // changes nothing, so an instance built by FromXml keeps its constructor defaults.
                string ver = xml.Attribute("version").Value;
                switch (ver)
                {
                    case "3":
                        SetElementCurrentVersion(xml);
                        break;
                    case "2":
                        SetElementVersion2(xml);
                        break;
                    case "1":
                        SetElementVersion1(xml);
                        break;
                    default:
                        // Unexpected version
                        break;
                }
            }
        }

        private void SetElementCurrentVersion(XElement xml)
        {
            // The explicit XElement casts throw ArgumentNullException if the element is missing
            // and FormatException if its text is not a valid number or boolean; the string fields
            // go through XElementHelper.Text instead.
            this.Connection = (EFtpConnection.Enum)(int)xml.Element("connection");
            this.DefaultRemoteFolder = XElementHelper.Text(xml.Element("defaultremotefolder"));
            this.Explicit = (bool)xml.Element("explicit");
            this.HigherPort = XElementHelper.Text(xml.Element("higherport"));
            this.HostName = XElementHelper.Text(xml.Element("hostname"));
            this.LimitLocalPorts = (bool)xml.Element("limitlocalports");
            this.LowerPort = XElementHelper.Text(xml.Element("lowerport"));
            this.Passive = (bool)xml.Element("passive");
            this.Password = XElementHelper.Text(xml.Element("password"));
            this.Port = XElementHelper.Text(xml.Element("port"));
            this.UserName = XElementHelper.Text(xml.Element("username"));
            this.WebRootURL = XElementHelper.Text(xml.Element("webrooturl"));
            this.RemoteStudyFolderPermissions = XElementHelper.Text(xml.Element("remotestudyfolderpermissions"));
            this.AdminFolderPermissions = XElementHelper.Text(xml.Element("adminfolderpermissions"));
            this.DBSetupFolderPermissions = XElementHelper.Text(xml.Element("dbsetupfolderpermissions"));
            this.CgiBinFolderPermissions = XElementHelper.Text(xml.Element("cgibinfolderpermissions"));
            this.GraphicsFolderPermissions = XElementHelper.Text(xml.Element("graphicsfolderpermissions"));
        }

        /// <summary>
        /// Version 2 elements have no explicit element, so Explicit keeps its current value.
        /// </summary>
        private void SetElementVersion2(XElement xml)
        {
            this.Connection = (EFtpConnection.Enum)(int)xml.Element("connection");
            this.DefaultRemoteFolder = XElementHelper.Text(xml.Element("defaultremotefolder"));
            this.HigherPort = XElementHelper.Text(xml.Element("higherport"));
            this.HostName = XElementHelper.Text(xml.Element("hostname"));
            this.LimitLocalPorts = (bool)xml.Element("limitlocalports");
            this.LowerPort = XElementHelper.Text(xml.Element("lowerport"));
            this.Passive = (bool)xml.Element("passive");
            this.Password = XElementHelper.Text(xml.Element("password"));
            this.Port = XElementHelper.Text(xml.Element("port"));
            this.UserName = XElementHelper.Text(xml.Element("username"));
            this.WebRootURL = XElementHelper.Text(xml.Element("webrooturl"));
            this.RemoteStudyFolderPermissions = XElementHelper.Text(xml.Element("remotestudyfolderpermissions"));
            this.AdminFolderPermissions = XElementHelper.Text(xml.Element("adminfolderpermissions"));
            this.DBSetupFolderPermissions = XElementHelper.Text(xml.Element("dbsetupfolderpermissions"));
            this.CgiBinFolderPermissions = XElementHelper.Text(xml.Element("cgibinfolderpermissions"));
            this.GraphicsFolderPermissions = XElementHelper.Text(xml.Element("graphicsfolderpermissions"));
        }

        /// <summary>
        /// Version 1 elements have neither explicit nor defaultremotefolder, so both keep their
        /// current values.
        /// </summary>
        private void SetElementVersion1(XElement xml)
        {
            this.Connection = (EFtpConnection.Enum)(int)xml.Element("connection");
            this.HigherPort = XElementHelper.Text(xml.Element("higherport"));
            this.HostName = XElementHelper.Text(xml.Element("hostname"));
            this.LimitLocalPorts = (bool)xml.Element("limitlocalports");
            this.LowerPort = XElementHelper.Text(xml.Element("lowerport"));
            this.Passive = (bool)xml.Element("passive");
            this.Password = XElementHelper.Text(xml.Element("password"));
            this.Port = XElementHelper.Text(xml.Element("port"));
            this.UserName = XElementHelper.Text(xml.Element("username"));
            this.WebRootURL = XElementHelper.Text(xml.Element("webrooturl"));
            this.RemoteStudyFolderPermissions = XElementHelper.Text(xml.Element("remotestudyfolderpermissions"));
            this.AdminFolderPermissions = XElementHelper.Text(xml.Element("adminfolderpermissions"));
            this.DBSetupFolderPermissions = XElementHelper.Text(xml.Element("dbsetupfolderpermissions"));
            this.CgiBinFolderPermissions = XElementHelper.Text(xml.Element("cgibinfolderpermissions"));
            this.GraphicsFolderPermissions = XElementHelper.Text(xml.Element("graphicsfolderpermissions"));
        }

        #endregion

		//Methods

        public void Load(CDataSettings oSettingsFile)
		{
			
            // The first line of each record is its version number. The stream is the one
            // CDataSettings opens during conversion, so a null Stream makes this call throw.
            int lVersionNumber = oSettingsFile.Stream.ReadLineInt32();
            Action<CDataSettings> loadVersionFunction = null;

            bool requireShouldConvert = true;

            // Version 3 needs no conversion; versions 1 and 2 are older layouts and are read only
            // if the settings object agrees to convert. Any other value throws, naming the
            // stream's current line.
            switch (lVersionNumber)
            {
                case 3:
                    loadVersionFunction = ReadStudyFileCurrentVersion;
                    requireShouldConvert = false;
                    break;
                case 2:
                    loadVersionFunction = ReadStudyFileVersion2;
                    break;
                case 1:
                    loadVersionFunction = ReadStudyFileVersion1;
                    break;
                default:
                    throw new Exception(String.Format("Invalid FTP settings file version on line {0}.", oSettingsFile.Stream.Line));
            }

            // ShouldConvert returns true in CDataSettings, so this does not throw there; when it
            // does throw, StudyConversionCancelException stops the load before any line of the
            // record body is read.
            if (requireShouldConvert && !oSettingsFile.ShouldConvert)
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            if (loadVersionFunction != null)
            {
                loadVersionFunction(oSettingsFile);
            }
	    }
        /// <summary>
        /// Writes a version 3 header, then LimitLocalPorts, Passive, the connection number and six
        /// strings, one per line, with no placeholder lines.
        /// </summary>
        [Obsolete("CFTPSettingsFile deserializes this class from JSON directly")]
        public void Save(CDataSettings oSettingsFile)
        {
            oSettingsFile.Stream.WriteLine(3);
            oSettingsFile.Stream.WriteLine(this.LimitLocalPorts);
            oSettingsFile.Stream.WriteLine(this.Passive);
            oSettingsFile.Stream.WriteLine((int)Connection);
            oSettingsFile.Stream.WriteLine(this.HigherPort);
            oSettingsFile.Stream.WriteLine(this.HostName);
            oSettingsFile.Stream.WriteLine(this.LowerPort);
            oSettingsFile.Stream.WriteLine(this.Password);
            oSettingsFile.Stream.WriteLine(this.Port);
            oSettingsFile.Stream.WriteLine(this.UserName);
        }

        /// <summary>
        /// Layout after the version line: an ignored boolean, LimitLocalPorts, Passive, an ignored
        /// boolean, the connection number and one ignored line, then HigherPort, HostName,
        /// LowerPort, Password, Port and UserName. Each call consumes one line, so the ignored
        /// reads keep the later fields aligned and the order cannot change.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CDataSettings oSettingsFile)
        {
            bool bDontCare = oSettingsFile.Stream.ReadLineBoolean();

            this.LimitLocalPorts = oSettingsFile.Stream.ReadLineBoolean();
            this.Passive = oSettingsFile.Stream.ReadLineBoolean();
            bool bDontCare2 = oSettingsFile.Stream.ReadLineBoolean();
            this.Connection = (EFtpConnection.Enum)oSettingsFile.Stream.ReadLineInt32();
            oSettingsFile.Stream.ReadLine();
            this.HigherPort = oSettingsFile.Stream.ReadLine();
            this.HostName = oSettingsFile.Stream.ReadLine();
            this.LowerPort = oSettingsFile.Stream.ReadLine();
            this.Password = oSettingsFile.Stream.ReadLine();
            this.Port = oSettingsFile.Stream.ReadLine();
            this.UserName = oSettingsFile.Stream.ReadLine();
        }

		/// <summary>
		/// Same as version 3 except that the LimitLocalPorts line is absent, so that property keeps
		/// its default of false.
		/// </summary>
		private void ReadStudyFileVersion2(CDataSettings oSettingsFile)
		{
			bool bDontCare = oSettingsFile.Stream.ReadLineBoolean();
            this.Passive = oSettingsFile.Stream.ReadLineBoolean();
            bool bDontCare2 = oSettingsFile.Stream.ReadLineBoolean();
            this.Connection = (EFtpConnection.Enum)oSettingsFile.Stream.ReadLineInt32();
            oSettingsFile.Stream.ReadLine();
            this.HigherPort = oSettingsFile.Stream.ReadLine();
            this.HostName = oSettingsFile.Stream.ReadLine();
            this.LowerPort = oSettingsFile.Stream.ReadLine();
            this.Password = oSettingsFile.Stream.ReadLine();
            this.Port = oSettingsFile.Stream.ReadLine();
            this.UserName = oSettingsFile.Stream.ReadLine();
        }

		/// <summary>
		/// Three ignored booleans and one ignored line come before the four strings. HigherPort,
		/// LowerPort, LimitLocalPorts, Passive and Connection keep their constructor values, such
		/// as Passive true and Connection AUTO_DETECT.
		/// </summary>
		private void ReadStudyFileVersion1(CDataSettings oSettingsFile)
		{
            bool bDontCare = oSettingsFile.Stream.ReadLineBoolean();
            bDontCare = oSettingsFile.Stream.ReadLineBoolean();
            bDontCare = oSettingsFile.Stream.ReadLineBoolean();
            oSettingsFile.Stream.ReadLine();
            this.HostName = oSettingsFile.Stream.ReadLine();
            this.Password = oSettingsFile.Stream.ReadLine();
            this.Port = oSettingsFile.Stream.ReadLine();
            this.UserName = oSettingsFile.Stream.ReadLine();
		}
	}
}
