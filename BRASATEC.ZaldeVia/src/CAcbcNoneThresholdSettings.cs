using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// This is the model used to store all individual ACBC None Threshold group settings.
    /// In the future, if more settings are required to control the behavior of
    /// none thresholds on a per group basis, it can be added here.
    /// </summary>
    [Serializable()]
    public class CAcbcNoneThresholdSettings : DataClipboardModel<CAcbcNoneThresholdSettings>
    {

        /// <summary>
        /// This is the current version of the model's schema.
        /// This will not have a key-value pair in the GetObjectData() method.
        /// </summary>
        private const int CurrentVersion = 2;

        /// <summary>
        /// This is the version to use when converting CAcbcNoneThresholdSettings
        /// data to and from XML.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "1";

        /// <summary>
        /// This is the XML element name for the data the implementor of IExercise
        /// will use when copying ACBC None Threshold data.
        /// </summary>
        public const string ClipboardXmlElementName = "cacbcnonethresholdsettings";

        /// <summary>
        /// This method reads from a study file. The following table contains the
        /// version number and a short description of what was in that version:
        /// 
        /// Version 1: This original ACBC None Threshold settings contained deprecated SegmentationFileName and OutputFileName properties.
        /// Version 2: The Segmentation File was removed from ACBC None Threshold. The output file should now be determined by the user and the program.
        /// 
        /// Version 1 and earlier study files are automatically converted
        /// by this method to Version 2.
        /// 
        /// Where there is a temporary mismatch between a study file and
        /// the CurrentVersion (see the study file conversion concept article),
        /// this method calls IStudyFile.ShouldConvert to allow the end user the
        /// option to cancel loading the study. Programmers will also need to
        /// update all study files included with the source code.
        /// </summary>
        /// <param name="oStudyFile">The input file.</param>
        /// <exception cref="StudyConversionCancelException">
        /// If the study file is an earlier version than CurrentVersion but
        /// IStudyFile.ShouldConvert returns false then this exception is thrown
        /// to abort loading the study file.
        /// </exception>
        /// <exception cref="System.Exception">
        /// On an unsupported version number or other error.
        /// </exception>
        public override void Load(CStudyFile oStudyFile)
        {
            // The first line is the schema version, and it decides how the remaining lines are
            // read.
            int nSaveVersion = oStudyFile.Stream.ReadLineInt32();

            System.Action<CStudyFile> ReadDelegate;
            bool bStudyConversion = true;

            switch (nSaveVersion)
            {
                case 1:
                    ReadDelegate = ReadStudyFileVersion1;
                    break;
                case 2:
                    ReadDelegate = ReadStudyFileCurrentVersion;
                    bStudyConversion = false;
                    break;
                default:
                    throw new System.Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // Older versions are only converted after the user agrees. Refusing aborts the whole
            // study load.
            if (bStudyConversion)
            {
                if (!oStudyFile.ShouldConvert())
                {
                    throw new StudyConversionCancelException("The study load has been canceled.");
                }
            }

            ReadDelegate(oStudyFile);

        }


        /// <summary>
        /// This method writes to a study file using the current version number.
        /// See the Load method.
        /// </summary>
        /// <param name="oStudyFile">The output file.</param>
        public override void Save(CStudyFile oStudyFile)
        {
            // The write order must match ReadStudyFileCurrentVersion: version, then threshold,
            // then the utility type as an int.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(Threshold);
            oStudyFile.Stream.WriteLine((int)UtilityType);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            Threshold = oStudyFile.Stream.ReadLineDouble();
            UtilityType = (EAnalysisSettings.Enum)oStudyFile.Stream.ReadLineInt32();
        }

        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // Version 1 had no utility type, so it keeps the constructor default of HB.
            Threshold = oStudyFile.Stream.ReadLineDouble();

            //the next two lines are ignored
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.AddConversionNote("Source and Destination files are no longer specified in ACBC \"None\" Threshold estimation. The default source is now HB estimation output files.");

        }

        /// <summary>
        /// Gets or sets the threshold point on the buy/no-buy purchase likelihood scale.
        /// </summary>
        /// <value>The threshold point on the buy/no-buy scale.</value>
        public double Threshold { get; set; }

        /// <summary>
        /// Gets or sets the source file type.
        /// </summary>
        /// <value>The source file type.</value>
        public EAnalysisSettings.Enum UtilityType { get; set; }

        #region IClipboardConvert1 Members

        /// <summary>
        /// This method returns a deep clone of this CAcbcNoneThresholdSettings
        /// instance. This implementation assumes that this class does not contain
        /// any reference types. All data members are copied by value.
        /// </summary>
        /// <returns>
        /// A deep clone of this CAcbcNoneThresholdSettings instance.
        /// </returns>
        public override CAcbcNoneThresholdSettings Clone()
        {
            // Both properties are value types, so a member-wise copy is a full deep clone.
            return new CAcbcNoneThresholdSettings()
            {
                Threshold = this.Threshold,
                UtilityType = this.UtilityType
            };
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// This method fills a SerializationInfo structure with all data that needs to be
        /// serialized to replicate the current object.
        /// </summary>
        /// <param name="info">Serialization information.</param>
        /// <param name="context">Serialization context.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Threshold", Threshold);
            info.AddValue("UtilityType", UtilityType);
        }

        #endregion

        #region IDataClipboard1 Members

        /// <summary>
        /// Gets the element name that the IExercise should create to copy
        /// this type of data to other studies. This name will be used to lookup
        /// the element to paste from the XElement passed to IExercise.PasteExercise.
        /// This is the name of the element that this implementor's SetElement method
        /// expects to receive.
        /// </summary>
        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Returns an XElement containing the pieces of the
        /// serialized CAcbcNoneThresholdSettings object.
        /// </summary>
        /// <returns>An XML element.</returns>
        public override XElement GetElement()
        {
            // The utility type is written by its enum name, not its number.
            return new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("utilitytype", this.UtilityType),
                new XElement("threshold", this.Threshold));
        }

        /// <summary>
        /// Populates a CAcbcNoneThresholdSettings instance from a previous call to
        /// the GetElement method.
        /// </summary>
        /// <param name="xml">
        /// XML in the same format as returned from GetElement.
        /// </param>
        /// <exception cref="System.Exception">
        /// Thrown if this method receives XML that does not
        /// contain a root element named "cacbcnonethresholdsettings" or that element
        /// does not have a version attribute equal to ClipboardXmlCurrentVersion.
        /// </exception>
        public override void SetElement(XElement xml)
        {
            // XML with a wrong element name or a wrong version is silently ignored, and no
            // exception is thrown.
            if (xml.Name == ClipboardXmlElementName)
            {
                //read version attribute from xml
                if (xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
                {
                    // GetElement writes the enum name; numeric text is also accepted here.
                    UtilityType = (EAnalysisSettings.Enum)Enum.Parse(typeof(EAnalysisSettings.Enum), xml.Element("utilitytype").Value);
                    Threshold = (double)xml.Element("threshold");
                }
            }
        }

        #endregion

        #region serialization constructors

        public CAcbcNoneThresholdSettings()
        {
            // Defaults to scale point 3 with HB utilities. Version 1 study files rely on the HB
            // default.
            Threshold = 3;
            UtilityType = EAnalysisSettings.Enum.ACBC_HB;
        }

        /// <summary>
        /// The serialization constructor.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        public CAcbcNoneThresholdSettings(SerializationInfo info, StreamingContext context)
        {
            Threshold = info.GetDouble("Threshold");
            UtilityType = (EAnalysisSettings.Enum)info.GetValue("UtilityType", typeof(EAnalysisSettings.Enum));
        }

        #endregion

    }
}
