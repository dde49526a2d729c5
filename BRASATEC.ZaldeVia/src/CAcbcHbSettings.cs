/*
 * Holds the tuning values for an HB estimation run (burn-in iterations, draws, skip factors, prior
 * variance and degrees of freedom, starting seed, graph option, an optional custom prior
 * covariance matrix and covariates settings) and carries them through four formats: the line-based
 * study file (Save/Load), .NET binary serialization, clipboard XML (GetElement/SetElement) and
 * Clone. Every loader assigns into the `.Value` of setting objects that the parameterless
 * constructor creates, so that constructor must run before any of them. QueryErrors reports the
 * settings whose values fall outside their allowed ranges.
 */
using BRASATEC.Application;
using BRASATEC.Data;
using BRASATEC.Data.HB;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;
using System.Text.RegularExpressions;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CAcbcHbSettings : DataClipboardModel<CAcbcHbSettings>, ISupportErrorQueries, ISupportHbCovariatesSettings
    {
        /// <summary>
        /// Written as the first line of the study block and used by Load to pick a reader; version
        /// 1 blocks have no SkipGraph line, custom matrix or covariates settings.
        /// </summary>
        private const int CurrentVersion = 2;

        /// <summary>
        /// SetElement compares this with the element's version attribute and silently ignores any
        /// element whose version differs.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "1";
        public const string ClipboardXmlElementName = "cacbchbsettings";

        /// <summary>
        /// Reads the version line and then dispatches. A version 1 block is read only after the
        /// user agrees to convert, and a refusal throws StudyConversionCancelException. Any version
        /// other than 1 or 2 throws with the stream's current line in the message.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            int oxVer = oStudyFile.Stream.ReadLineInt32();

            Action<CStudyFile> oLoadFunction;
            // Only the current version skips the conversion prompt.
            bool shouldAsk = true;

            if (oxVer == 1)
            {
                oLoadFunction = ReadStudyFileVersion1;
            }
            else if (oxVer == CurrentVersion)
            {
                oLoadFunction = ReadStudyFileCurrentVersion;
                shouldAsk = false;
            }
            else
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // The prompt comes before any field is read, so a cancelled load leaves this object
            // unchanged.
            if (shouldAsk && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");

            oLoadFunction(oStudyFile);
        }

        /// <summary>
        /// The line order here must match ReadStudyFileCurrentVersion exactly, since the reader has
        /// no field names to go by. Inserting or reordering a line would shift every later read
        /// unless CurrentVersion and Load change with it.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(OttersMethod);
            oStudyFile.Stream.WriteLine(SaveRandomDraws);
            oStudyFile.Stream.WriteLine(PriorVariance);
            oStudyFile.Stream.WriteLine(NumBurnInIters);
            oStudyFile.Stream.WriteLine(NumDraws);
            oStudyFile.Stream.WriteLine(SkipGraph.Value);
            oStudyFile.Stream.WriteLine(SkipFactorDraws);
            oStudyFile.Stream.WriteLine(SkipFactorLogFile);
            oStudyFile.Stream.WriteLine(PriorDegreesOfFreedom);

            // v5.3 added optional random starting seed
            oStudyFile.Stream.WriteLine(RandomStartingSeed);

            // The enum is stored as its integer value and cast back on load, so renumbering
            // EHbGraphOption members would change what existing files load as.
            oStudyFile.Stream.WriteLine((int)GraphOption);

            // v7.7 added custom prior covariance matrix
            oStudyFile.Stream.WriteLine(UseCustomPriorCovarianceMatrix.Value);
            // The matrix is saved as XML inside a text block so it can span several lines;
            // ReadStudyFileCurrentVersion reads it back with ReadTextBlock.
            oStudyFile.Stream.WriteTextBlock(XmlSerializer<PriorCovarianceMatrixInfo>.WriteToString(PriorCovarianceMatrixInfo));

            // v8.2.2 added covariates settings (which are now in the HB settings screen along with custom PCM)
            CovariatesSettings.Save(oStudyFile);
        }

        /// <summary>
        /// Reads the fields in the same order Save writes them, ending with the matrix text block
        /// and the covariates settings.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            OttersMethod.Value = oStudyFile.Stream.ReadLineBoolean();
            SaveRandomDraws.Value = oStudyFile.Stream.ReadLineBoolean();
            PriorVariance.Value = oStudyFile.Stream.ReadLineDouble();
            NumBurnInIters.Value = oStudyFile.Stream.ReadLineInt32();
            NumDraws.Value = oStudyFile.Stream.ReadLineInt32();
            SkipGraph.Value = oStudyFile.Stream.ReadLineInt32();
            SkipFactorDraws.Value = oStudyFile.Stream.ReadLineInt32();
            SkipFactorLogFile.Value = oStudyFile.Stream.ReadLineInt32();
            PriorDegreesOfFreedom.Value = oStudyFile.Stream.ReadLineInt32();
            RandomStartingSeed.Value = oStudyFile.Stream.ReadLineInt32();
            GraphOption = (EHbGraphOption.Enum)oStudyFile.Stream.ReadLineInt32();
            UseCustomPriorCovarianceMatrix.Value = oStudyFile.Stream.ReadLineBoolean();

            string oCovariance = oStudyFile.Stream.ReadTextBlock();
            // PriorCovarianceMatrix is incorrect naming, should be PriorCovarianceMatrixInfo, but this was overlooked due to users editing CSS files directly
            oCovariance = Regex.Replace(oCovariance, @"(\<\/?PriorCovarianceMatrix\b)([^>]*\>)", "$1Info$2");
            PriorCovarianceMatrixInfo = XmlSerializer<PriorCovarianceMatrixInfo>.ReadFromString(oCovariance);

            CovariatesSettings.Load(oStudyFile);
        }
        /// <summary>
        /// Version 1 has no SkipGraph line, so the line after NumDraws goes to SkipFactorDraws.
        /// SkipGraph, the custom-matrix flag, the matrix and the covariates keep whatever values
        /// the object already holds.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            OttersMethod.Value = oStudyFile.Stream.ReadLineBoolean();
            SaveRandomDraws.Value = oStudyFile.Stream.ReadLineBoolean();
            PriorVariance.Value = oStudyFile.Stream.ReadLineDouble();
            NumBurnInIters.Value = oStudyFile.Stream.ReadLineInt32();
            NumDraws.Value = oStudyFile.Stream.ReadLineInt32();
            SkipFactorDraws.Value = oStudyFile.Stream.ReadLineInt32();
            SkipFactorLogFile.Value = oStudyFile.Stream.ReadLineInt32();
            PriorDegreesOfFreedom.Value = oStudyFile.Stream.ReadLineInt32();
            RandomStartingSeed.Value = oStudyFile.Stream.ReadLineInt32();
            GraphOption = (EHbGraphOption.Enum)oStudyFile.Stream.ReadLineInt32();
        }

        #region settings

        public EHbGraphOption.Enum GraphOption { get; set; }
        /// <summary>
        /// Each numeric setting carries its own default, Min and Max, which the constructor sets
        /// and QueryErrors reports.
        /// </summary>
        public IntegerSetting NumBurnInIters { get; set; }
        public IntegerSetting NumDraws { get; set; }
        public BooleanSetting OttersMethod { get; set; }
        public IntegerSetting PriorDegreesOfFreedom { get; set; }
        public DoubleSetting PriorVariance { get; set; }
        public IntegerSetting RandomStartingSeed { get; set; }
        public BooleanSetting SaveRandomDraws { get; set; }
        public IntegerSetting SkipFactorDraws { get; set; }
        public IntegerSetting SkipGraph { get; set; }
        public IntegerSetting SkipFactorLogFile { get; set; }


        public BooleanSetting UseCustomPriorCovarianceMatrix { get; set; }
        public PriorCovarianceMatrixInfo PriorCovarianceMatrixInfo { get; set; }

        public CCovariatesSettings CovariatesSettings { get; set; }
        #endregion

        /// <summary>
        /// Creates every setting object with its default and range. Load, the serialization
        /// constructor, SetElement and Clone all set `.Value` on these objects and never construct
        /// them, so a setting missing here would fail in all of them.
        /// </summary>
        public CAcbcHbSettings()
        {
            // Defaults based on resurvey of ACBC applications
            // Resurvey of 16 minute InputS.txt files with 1000 respondents

            OttersMethod = new BooleanSetting(false);
            SaveRandomDraws = new BooleanSetting(false);
            // Arguments are default, minimum and maximum: prior variance starts at 1 within 0.1 to
            // 100.
            PriorVariance = new DoubleSetting(1, 0.1, 100);
            GraphOption = EHbGraphOption.Enum.POP_EXP_MOVING_AVG;
            NumBurnInIters = new IntegerSetting(20000, 0, 1000000);
            NumDraws = new IntegerSetting(20000, 1, 1000000);
            // SkipGraph's range 5, 1, 1000 is repeated in the serialization constructor, so both
            // places must change together.
            SkipGraph = new IntegerSetting(5, 1, 1000);

            // For thinning
            // Respondent skip factor of 5 gives about 4000 draws that are then averaged to get final estimates
            SkipFactorDraws = new IntegerSetting(5, 1, 100);

            SkipFactorLogFile = new IntegerSetting(100, 1, 100000);

            // Prior degrees of freedom = number of parameters
            // Single degree-of-freedom correction should make it even better behaved
            PriorDegreesOfFreedom = new IntegerSetting(5, 2, 1000000);

            // The starting seed defaults to 1 and may range from 0 to 10000.
            RandomStartingSeed = new IntegerSetting(1, 0, 10000);

            UseCustomPriorCovarianceMatrix = new BooleanSetting(false);
            PriorCovarianceMatrixInfo = new PriorCovarianceMatrixInfo();

            // The covariates settings are tied to the ACBC_HB analysis kind.
            CovariatesSettings = new CCovariatesSettings(EAnalysisSettings.Enum.ACBC_HB);
        }

        #region Clonable methods

        /// <summary>
        /// The nested `{ Value = ... }` initializers assign into the setting objects made by the
        /// new instance's constructor and do not replace them. The clone therefore shares no
        /// setting object with this instance, and its ranges come from the constructor. The matrix
        /// and covariates are copied through their own Clone methods.
        /// </summary>
        public override CAcbcHbSettings Clone()
        {
            var clone = new CAcbcHbSettings
            {
                OttersMethod = { Value = OttersMethod.Value },
                SaveRandomDraws = { Value = SaveRandomDraws.Value },
                PriorVariance = { Value = PriorVariance.Value },
                NumBurnInIters = { Value = NumBurnInIters.Value },
                NumDraws = { Value = NumDraws.Value },
                SkipGraph = { Value = SkipGraph.Value },
                SkipFactorDraws = { Value = SkipFactorDraws.Value },
                SkipFactorLogFile = { Value = SkipFactorLogFile.Value },
                PriorDegreesOfFreedom = { Value = PriorDegreesOfFreedom.Value },
                RandomStartingSeed = { Value = RandomStartingSeed.Value },
                GraphOption = GraphOption,
                UseCustomPriorCovarianceMatrix = { Value = UseCustomPriorCovarianceMatrix.Value },
                PriorCovarianceMatrixInfo = PriorCovarianceMatrixInfo.Clone(),

                CovariatesSettings = CovariatesSettings.Clone()
            };

            return clone;
        }

        #endregion
        #region SerializationMethods

        /// <summary>
        /// Keys here must match the ones the serialization constructor reads. Most settings are
        /// stored as their setting objects, the custom-matrix flag and SkipGraph as raw values, the
        /// matrix as an XML string and the covariates settings as an object.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("OttersMethod", OttersMethod);
            info.AddValue("SaveRandomDraws", SaveRandomDraws);
            info.AddValue("PriorVariance", PriorVariance);
            info.AddValue("GraphOption", GraphOption);
            info.AddValue("NumBurnInIters", NumBurnInIters);
            info.AddValue("NumDraws", NumDraws);
            info.AddValue("SkipFactorDraws", SkipFactorDraws);
            info.AddValue("SkipFactorLogFile", SkipFactorLogFile);
            info.AddValue("PriorDegreesOfFreedom", PriorDegreesOfFreedom);
            info.AddValue("RandomStartingSeed", RandomStartingSeed);
            info.AddValue("UseCustomPriorCovarianceMatrix", UseCustomPriorCovarianceMatrix.Value);
            info.AddValue("PriorCovarianceMatrixInfo", XmlSerializer<PriorCovarianceMatrixInfo>.WriteToString(PriorCovarianceMatrixInfo));
            info.AddValue("CovariatesSettings", (object)CovariatesSettings);
            info.AddValue("SkipGraph", SkipGraph.Value);
        }

        /// <summary>
        /// Chaining to `this()` creates all setting objects before any value is assigned. SkipGraph
        /// is then rebuilt with the same range as the constructor and given the stored value.
        /// </summary>
        public CAcbcHbSettings(SerializationInfo info, StreamingContext context)
            : this()
        {
            OttersMethod.Value = info.GetBoolean("OttersMethod");
            SaveRandomDraws.Value = info.GetBoolean("SaveRandomDraws");
            PriorVariance.Value = info.GetDouble("PriorVariance");
            GraphOption = (EHbGraphOption.Enum)info.GetValue("GraphOption", typeof(EHbGraphOption.Enum));
            NumBurnInIters.Value = info.GetInt32("NumBurnInIters");
            NumDraws.Value = info.GetInt32("NumDraws");
            SkipFactorDraws.Value = info.GetInt32("SkipFactorDraws");
            SkipFactorLogFile.Value = info.GetInt32("SkipFactorLogFile");
            PriorDegreesOfFreedom.Value = info.GetInt32("PriorDegreesOfFreedom");
            RandomStartingSeed.Value = info.GetInt32("RandomStartingSeed");
            UseCustomPriorCovarianceMatrix.Value = info.GetBoolean("UseCustomPriorCovarianceMatrix");
            PriorCovarianceMatrixInfo = XmlSerializer<PriorCovarianceMatrixInfo>.ReadFromString(info.GetString("PriorCovarianceMatrixInfo"));
            CovariatesSettings = (CCovariatesSettings)info.GetValue("CovariatesSettings", typeof(CCovariatesSettings));
            var skipGraph = new IntegerSetting(5, 1, 1000);
            skipGraph.Value = info.GetInt32("SkipGraph");
            this.SkipGraph = skipGraph;
        }
        #endregion

        #region ISupportErrorQueries Members

        /// <summary>
        /// Checks six of the range settings and adds one message per setting whose IsValid is
        /// false, giving the value with its Min and Max. For example, NumDraws set to 0 yields
        /// "...(0) must be between 1 and 1000000.". If all six are valid, the result is an empty
        /// list.
        /// </summary>
        public IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            var errors = new ErrorQueryList();

            if (!SkipGraph.IsValid)
            {
                errors.Add(string.Format("Error: The 'Skip factor for displaying in graph' ({0}) must be between {1} and {2}.",
                    SkipGraph.Value, SkipGraph.Min, SkipGraph.Max));
            }

            if (!NumBurnInIters.IsValid)
            {
                errors.Add(string.Format("Error: The 'Number of iterations before using results' ({0}) must be between {1} and {2}.",
                NumBurnInIters.Value, NumBurnInIters.Min, NumBurnInIters.Max));
            }

            if (!NumDraws.IsValid)
            {
                errors.Add(string.Format("Error: The 'Number of draws to be used for each respondent' ({0}) must be between {1} and {2}.",
                    NumDraws.Value, NumDraws.Min, NumDraws.Max));
            }

            if (!SkipFactorDraws.IsValid)
            {
                errors.Add(string.Format("Error: The 'Skip factor for saving random draws' ({0}) must be between {1} and {2}.",
                SkipFactorDraws.Value, SkipFactorDraws.Min, SkipFactorDraws.Max));
            }

            if (!SkipFactorLogFile.IsValid)
            {
                errors.Add(string.Format("Error: The 'Skip factor for printing in log file' ({0}) must be between {1} and {2}.",
                    SkipFactorLogFile.Value, SkipFactorLogFile.Min, SkipFactorLogFile.Max));
            }

            if (!RandomStartingSeed.IsValid)
            {
                errors.Add(string.Format("Error: The 'Starting Seed' ({0}) must be between {1} and {2}.",
                    RandomStartingSeed.Value, RandomStartingSeed.Min, RandomStartingSeed.Max));
            }

            return errors;
        }

        #endregion

        /// <summary>
        /// Root element name that GetElement writes and SetElement requires.
        /// </summary>
        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }
        /// <summary>
        /// Builds the clipboard element with the version attribute. The matrix and covariates are
        /// nested as XML strings in element text, so they come back out through the string casts in
        /// SetElement. The enum is written as its member name.
        /// </summary>
        public override XElement GetElement()
        {
            return new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("graphoption", GraphOption),

                new XElement("numburniniters", NumBurnInIters),
                new XElement("numdraws", NumDraws),

                new XElement("ottersmethod", OttersMethod),
                new XElement("priordegreesoffreedom", PriorDegreesOfFreedom),
                new XElement("priorvariance", PriorVariance),
                new XElement("randomstartingseed", RandomStartingSeed),

                new XElement("saverandomdraws", SaveRandomDraws),
                new XElement("skipgraph", SkipGraph.Value),
                new XElement("skipfactordraws", SkipFactorDraws),
                new XElement("skipfactorlogfile", SkipFactorLogFile),
                new XElement("usecustompriorcovariancematrix", UseCustomPriorCovarianceMatrix.Value),
                new XElement("priorcovariancematrixinfo", XmlSerializer<PriorCovarianceMatrixInfo>.WriteToString(PriorCovarianceMatrixInfo)),
                new XElement("covariatessettings", XmlSerializer<CCovariatesSettings>.WriteToString(CovariatesSettings)));
        }

        /// <summary>
        /// Applies values only when both the element name and the version match; otherwise it
        /// returns without a change or an error. A missing or unparsable child element makes its
        /// explicit XElement cast throw, leaving any fields already assigned changed.
        /// </summary>
        public override void SetElement(XElement xml)
        {
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {

                // Enum.Parse reads the member name that GetElement writes for GraphOption.
                GraphOption = (EHbGraphOption.Enum)Enum.Parse(typeof(EHbGraphOption.Enum), (string)xml.Element("graphoption"));

                NumBurnInIters.Value = (int)xml.Element("numburniniters");
                NumDraws.Value = (int)xml.Element("numdraws");

                OttersMethod.Value = (bool)xml.Element("ottersmethod");
                PriorDegreesOfFreedom.Value = (int)xml.Element("priordegreesoffreedom");
                PriorVariance.Value = (double)xml.Element("priorvariance");
                RandomStartingSeed.Value = (int)xml.Element("randomstartingseed");

                SaveRandomDraws.Value = (bool)xml.Element("saverandomdraws");
                SkipFactorDraws.Value = (int)xml.Element("skipfactordraws");
                SkipFactorLogFile.Value = (int)xml.Element("skipfactorlogfile");
                SkipGraph.Value = (int)xml.Element("skipgraph");

                UseCustomPriorCovarianceMatrix.Value = (bool)xml.Element("usecustompriorcovariancematrix");
                PriorCovarianceMatrixInfo = XmlSerializer<PriorCovarianceMatrixInfo>.ReadFromString((string)xml.Element("priorcovariancematrixinfo"));
                // The covariates settings are replaced by a newly deserialized object rather than
                // updated in place.
                CovariatesSettings = XmlSerializer<CCovariatesSettings>.ReadFromString((string)xml.Element("covariatessettings"));
            }
        }
    }
}
