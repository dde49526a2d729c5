using System;
using System.Xml.Linq;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Level data object.
    /// </summary>
    [Serializable]
    public class CLevel : IClipboardXml, IPersistant, ICloneable<CLevel>, System.ICloneable, ISerializable
    {
        #region Constants and Readonlys

        /// <summary>
        /// File versioning.
        /// </summary>
        private const int m_lCurrentVersion = 1;

        /// <summary>
        /// Clipboard element version.
        /// </summary>
        private const string m_strClipboardXmlCurrentVersion = "1";

        /// <summary>
        /// Clipboard element name for level.
        /// </summary>
        public const string ClipboardXmlElementName = "level";

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public CLevel()
        {
            // Empty strings keep Label on its Text fallback and give Save and GetElement non-null
            // values to write.
            this.Text = "";
            this.LiteralLabel = "";
            this.NullLevel = false;
        }

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Streaming context.</param>
        public CLevel(SerializationInfo info, StreamingContext context)
        {
            // Keys must match those written in GetObjectData.
            this.Text = info.GetString("Text");
            this.LiteralLabel = info.GetString("LiteralLabel");
            this.NullLevel = info.GetBoolean("NullLevel");
        }

        #endregion
 
        #region Properties

        /// <summary>
        /// Label. If LiteralLabel exists, return that. Otherwise, parse the text.
        /// </summary>
        public string Label
        {
            get
            {
                // Only an exactly empty LiteralLabel falls back to parsing Text; a null
                // LiteralLabel is returned as is.
                return (this.LiteralLabel == "") ? GlobalMethods.GetLabelFromText(this.Text) : this.LiteralLabel;
            }
        }

        /// <summary>
        /// Literal label.
        /// </summary>
        public string LiteralLabel { get; set; }

        /// <summary>
        /// Whether this is a null level or not.
        /// </summary>
        public bool NullLevel { get; set; }

        /// <summary>
        /// Text.
        /// </summary>
        public string Text { get; set; }

        #endregion

        #region IClipboardXml Members

        /// <summary>
        /// Clipboard element name for level.
        /// </summary>
        public string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Returns Clipboard XML.
        /// </summary>
        /// <returns>Clipboard XML.</returns>
        public XElement GetElement()
        {
            // The bool is written as "true" or "false", which the cast in SetElement reads back.
            return new XElement(ClipboardXmlElementName,
                                new XAttribute("version", m_strClipboardXmlCurrentVersion),
                                new XElement("label", this.LiteralLabel),
                                new XElement("text", this.Text),
                                new XElement("nullLevel", this.NullLevel));
        }

        /// <summary>
        /// Sets Clipboard XML.
        /// </summary>
        /// <param name="xml">Level element.</param>
        public void SetElement(XElement xml)
        {
            // An element with another name or version is ignored and leaves this level unchanged.
            if(xml.Name == ClipboardXmlElementName)
            {
                // A missing version attribute throws here, before any field is set.
                string strVersion = xml.Attribute("version").Value;
                if(strVersion == m_strClipboardXmlCurrentVersion)
                {
                    this.LiteralLabel = XElementHelper.Text(xml.Element("label"));
                    this.Text = XElementHelper.Text(xml.Element("text"));
                    // The explicit XElement cast throws if nullLevel is missing or not a valid
                    // boolean, after label and text have already been set.
                    this.NullLevel = (bool)xml.Element("nullLevel");
                }
            }
        }

        #endregion

        #region IPersistant Members

        /// <summary>
        /// Load a level object from a study file.
        /// </summary>
        /// <param name="oStudyFile">Study file object (position in stream must be at begin object).</param>
        public void Load(CStudyFile oStudyFile)
        {
            // The version line comes first, as Save writes it; anything other than 1 is rejected
            // below.
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> ReadStudyFile = null;

            bool bPromptForLoad = true;

            //
            // Check for the file version. If it isn't current, use the old methods
            // to try to get the correct data.
            //
            if(lVersion == 1)
            {
                ReadStudyFile = ReadStudyFileCurrentVersion;
                bPromptForLoad = false;
            }
            else
            {
                // The message includes the stream line so a bad file can be located.
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            //
            // If we need to ask the user if they want to convert their old study,
            // do that here. This code will only get hit if previus versions are available.
            //
            if(bPromptForLoad && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            if(ReadStudyFile != null)
            {
                ReadStudyFile(oStudyFile);
            }
        }

        /// <summary>
        /// Save a level object to a study file.
        /// </summary>
        /// <param name="oStudyFile">Study file object (position in stream must be at begin object).</param>
        public void Save(CStudyFile oStudyFile)
        {
            // The field order here (text block, label, null flag) must match
            // ReadStudyFileCurrentVersion exactly.
            oStudyFile.Stream.WriteLine(m_lCurrentVersion.ToString());
            oStudyFile.Stream.WriteTextBlock(this.Text);
            oStudyFile.Stream.WriteLine(this.LiteralLabel);
            oStudyFile.Stream.WriteLine(this.NullLevel);
        }

        /// <summary>
        /// Read attributes from the current study file version: m_lCurrentVersion.
        /// </summary>
        /// <param name="oStudyFile">A reference to the CStudyFile object to read from.</param>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // Reads in the order Save writes; changing one needs a version bump.
            this.Text = oStudyFile.Stream.ReadTextBlock();
            this.LiteralLabel = oStudyFile.Stream.ReadLine();
            this.NullLevel = oStudyFile.Stream.ReadLineBoolean();
        }

        #endregion

        #region ICloneable<CLevel> Members

        /// <summary>
        /// Clones a level object. Used in 'undo' calls.
        /// </summary>
        /// <returns>New copy of the level object.</returns>
        public CLevel Clone()
        {
            // Strings are immutable, so copying the references gives an undo copy that later edits
            // to this level do not touch.
            return new CLevel { Text = Text, LiteralLabel = LiteralLabel, NullLevel = NullLevel };
        }

        /// <summary>
        /// Clones this level.
        /// </summary>
        /// <returns>Cloned level.</returns>
        object System.ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// Populate the serialization information.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Streaming context.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Keys are read back by the deserialization constructor and must match its names.
            info.AddValue("Text", Text);
            info.AddValue("LiteralLabel", LiteralLabel);
            info.AddValue("NullLevel", NullLevel);
        }
        #endregion
    }
}
