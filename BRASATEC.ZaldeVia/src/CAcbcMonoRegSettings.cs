/*
 * Holds the monotone-regression settings for an ACBC analysis and supplies them to the estimator
 * through IMonotoneRegressionSettings. They are saved to and loaded from the study file by line,
 * copied to and from the clipboard as XML, and serialized with SerializationInfo. Some parameters
 * come from the four stored properties; the rest are fixed values.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;
using BRASATEC.Analysis.ACBC;
using BRASATEC.Analysis.MaxDiff;
using BRASATEC.Data.Legacy;


namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CAcbcMonoRegSettings : DataClipboardModel<CAcbcMonoRegSettings>, IMonotoneRegressionSettings
    {
        private const int CurrentVersion = 1;
        private const string ClipboardXmlCurrentVersion = "1";
        public const string ClipboardXmlElementName = "cacbcmonoregsettings";

        /// <summary>
        /// Reads the version line first. Only version 1 is accepted, and it loads without a
        /// conversion prompt. Any other version throws with the current line number of the stream.
        /// If the user declines a conversion, StudyConversionCancelException is thrown.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            int oStudyVersion = oStudyFile.Stream.ReadLineInt32();

            Action<CStudyFile> load;
            bool promptToConvert = true;

            if (oStudyVersion == 1)
            {
                load = ReadStudyFileCurrentVersion;
                promptToConvert = false;
            }
            else
            {
                throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (promptToConvert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            load(oStudyFile);
        }

        /// <summary>
        /// Writes the version and then the four values in the exact order that
        /// ReadStudyFileCurrentVersion reads them. Changing the order on one side alone would load
        /// the values into the wrong properties.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion.ToString());

            oStudyFile.Stream.WriteLine((int)MissingLevels);
            oStudyFile.Stream.WriteLine(UnavailPartWorthValue);
            oStudyFile.Stream.WriteLine(InferiorExtrapolationPct);
            oStudyFile.Stream.WriteLine((int)FitCriterion);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            MissingLevels = (EMissingLevels.Enum)oStudyFile.Stream.ReadLineInt32();
            UnavailPartWorthValue = oStudyFile.Stream.ReadLineDouble();
            // Stored as an integer percentage; InferiorExtrapPct turns it into a fraction for the
            // estimator.
            InferiorExtrapolationPct = oStudyFile.Stream.ReadLineInt32();
            FitCriterion = (EMonoRegFitCriterion.Enum)oStudyFile.Stream.ReadLineInt32();
        }

        public EMonoRegFitCriterion.Enum FitCriterion { get; set; }

        public int InferiorExtrapolationPct { get; set; }

        public EMissingLevels.Enum MissingLevels { get; set; }

        public double UnavailPartWorthValue { get; set; }

        public override CAcbcMonoRegSettings Clone()
        {
            return new CAcbcMonoRegSettings
            {
                FitCriterion = this.FitCriterion,
                InferiorExtrapolationPct = this.InferiorExtrapolationPct,
                MissingLevels = this.MissingLevels,
                UnavailPartWorthValue = this.UnavailPartWorthValue
            };
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("FitCriterion", this.FitCriterion);
            info.AddValue("MissingLevels", MissingLevels);
            info.AddValue("UnavailPartWorthValue", this.UnavailPartWorthValue);
            info.AddValue("InferiorExtrapolationPct", this.InferiorExtrapolationPct);
        }

        public override string ElementName
        {
            get
            {
                return CAcbcMonoRegSettings.ClipboardXmlElementName;
            }
        }
        public override XElement GetElement()
        {
            return new XElement(CAcbcMonoRegSettings.ClipboardXmlElementName,
                                new XAttribute("version", CAcbcMonoRegSettings.ClipboardXmlCurrentVersion),
                                new XElement("fitcriterion", FitCriterion),
                                new XElement("inferiorextrapolationpct", InferiorExtrapolationPct),
                                new XElement("missinglevels", MissingLevels),
                                new XElement("unavailpartworthvalue", UnavailPartWorthValue));
        }

        /// <summary>
        /// Takes the values only when both the element name and the version attribute match.
        /// Otherwise the settings are left unchanged and no error is raised.
        /// </summary>
        public override void SetElement(XElement xml)
        {
            if (xml.Name == ClipboardXmlElementName)
            {
                if (xml.Attribute("version").Value == CAcbcMonoRegSettings.ClipboardXmlCurrentVersion)
                {
                    // GetElement writes the enum's name; Enum.Parse accepts either the name or
                    // its integer value.
                    FitCriterion = (EMonoRegFitCriterion.Enum)Enum.Parse(typeof(EMonoRegFitCriterion.Enum), xml.Element("fitcriterion").Value);
                    InferiorExtrapolationPct = (int)xml.Element("inferiorextrapolationpct");
                    MissingLevels = (EMissingLevels.Enum)Enum.Parse(typeof(EMissingLevels.Enum), xml.Element("missinglevels").Value);
                    UnavailPartWorthValue = (double)xml.Element("unavailpartworthvalue");
                }
            }
        }

        /// <summary>
        /// Defaults: linear theta fit, undefined missing levels, -30 for unavailable part-worths,
        /// and a 200 percent inferior extrapolation.
        /// </summary>
        public CAcbcMonoRegSettings()
        {
            FitCriterion = EMonoRegFitCriterion.Enum.LINEAR_THETA;
            MissingLevels = EMissingLevels.Enum.UNDEFINED;
            UnavailPartWorthValue = -30;
            InferiorExtrapolationPct = 200;
        }

        public CAcbcMonoRegSettings(SerializationInfo info, StreamingContext context)
        {
            FitCriterion = (EMonoRegFitCriterion.Enum)info.GetValue("FitCriterion", typeof(EMonoRegFitCriterion.Enum));
            MissingLevels = (EMissingLevels.Enum)info.GetValue("MissingLevels", typeof(EMissingLevels.Enum));
            UnavailPartWorthValue = info.GetDouble("UnavailPartWorthValue");
            InferiorExtrapolationPct = info.GetInt32("InferiorExtrapolationPct");
        }

        public bool ReportRespondentInfo
        {
            get { return false; }
        }

        /// <summary>
        /// Converts the stored percentage to a fraction; for example, the default 200 becomes 2.0.
        /// </summary>
        public double InferiorExtrapPct
        {
            get { return InferiorExtrapolationPct / 100.0; }
        }

        public double UnavailableUtility
        {
            get { return UnavailPartWorthValue; }
        }

        /// <summary>
        /// Only QUADRATIC_THETA selects the quadratic fit; every other fit criterion gives false.
        /// </summary>
        public bool UseQuadraticFit
        {
            get { return FitCriterion == EMonoRegFitCriterion.Enum.QUADRATIC_THETA; }
        }

        /// <summary>
        /// These estimator parameters are constants. They are not stored, saved, cloned or
        /// serialized, so they cannot be changed through this class.
        /// </summary>
        public int ReplicationCount
        {
            get { return 5; }
        }

        public int MaxIterations
        {
            get { return 1000; }
        }

        public int MaxSteps
        {
            get { return 100; }
        }

        public double GradientScaleFactor
        {
            get { return 10; }
        }
        public int RandomSeed
        {
            get { return 1; }
        }
    }
}
