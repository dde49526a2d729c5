/*
 * Holds the prior settings for a hierarchical Bayes covariates analysis: prior degrees of freedom,
 * prior variance and an alpha matrix description. Defaults come from the analysis kind given at
 * construction. The same three values travel through four parallel routes: binary serialization,
 * the study file stream, clipboard XML and Clone, so adding a value means touching every route.
 * Each route first builds the setting objects through the main constructor and only then assigns
 * values into them. QueryErrors reports range errors and, for a custom alpha matrix, shape errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using BRASATEC.Application;
using BRASATEC.Data;
using BRASATEC.Data.HB;


namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CCovariatesSettings : DataClipboardModel<CCovariatesSettings>, ISupportErrorQueries
    {
        private const int CurrentVersion = 1;
        private const int doFDefault = 5;
        private const double pVDefault = 2.0;
        private const double pVDefaultCBC = 2.0;
        private const double pVDefaultMaxDiffACBC = 1.0;

        /// <summary>
        /// Fixed at construction; it picks the default prior variance and is written by
        /// GetObjectData so the deserializing constructor rebuilds with the same defaults.
        /// </summary>
        private readonly EAnalysisSettings.Enum m_enumSettings;

        public CCovariatesSettings(EAnalysisSettings.Enum enumSettings)
        {
            m_enumSettings = enumSettings;
            AlphaMatrixTypeDefault = AlphaMatrixType.Uninformative;
            // Must run before any route assigns a Value, since it creates the setting objects that
            // hold the value, its default and its allowed range.
            InitDoFAndPVar();
            AlphaMatrixInfo = new AlphaMatrixInfo();
            
        }

        private void InitDoFAndPVar()
        {
            // These defaults are what Reset later restores through the Default property; degrees
            // of freedom are limited to 2..1000000 and variance to 0.01..100.
            PriorDegreesOfFreedom = new IntegerSetting(GetDefaultDegreesOfFreedom(), doFMin, doFMax);
            PriorVariance = new DoubleSetting(GetDefaultPriorVariance(), pVarMin, pVarMax);
        }

        /// <summary>
        /// MaxDiff and ACBC analyses default to 1.0; CBC and every other kind default to 2.0.
        /// </summary>
        private double GetDefaultPriorVariance()
        {
            switch (m_enumSettings)
            {
                case EAnalysisSettings.Enum.MAXDIFF_HB:
                    return pVDefaultMaxDiffACBC;
                case EAnalysisSettings.Enum.ACBC_HB:
                    return pVDefaultMaxDiffACBC;
                case EAnalysisSettings.Enum.CBC_HB:
                    return pVDefaultCBC;
                default:
                    return pVDefault;
            }
        }

        private int GetDefaultDegreesOfFreedom()
        {
            return doFDefault;
        }

        private const int doFMin = 2;
        private const int doFMax = 1000000;
        private const double pVarMin = 0.01;
        private const double pVarMax = 100.0;
        private const string ClipboardXmlCurrentVersion = "1";
        public const string ClipboardXmlElementName = "covariatessettings";

        public AlphaMatrixType AlphaMatrixTypeDefault { get; private set; }

        /// <summary>
        /// Chains to the main constructor with the stored analysis kind, so defaults and ranges
        /// match the saved object before the stored values overwrite them.
        /// </summary>
        public CCovariatesSettings(SerializationInfo info, StreamingContext context)
            : this((EAnalysisSettings.Enum)info.GetValue("AnalysisType", typeof(EAnalysisSettings.Enum)))
        {
            PriorDegreesOfFreedom.Value = info.GetInt32("PriorDegreesOfFreedom");
            PriorVariance.Value = info.GetDouble("PriorVariance");

            AlphaMatrixInfo = XmlSerializer<AlphaMatrixInfo>.ReadFromString(info.GetString("AlphaMatrixInfo"));
        }

        /// <summary>
        /// Used by FromXml; objects built this way carry the CBC_HB analysis kind and its defaults,
        /// whatever produced the XML.
        /// </summary>
        private CCovariatesSettings()
            : this(EAnalysisSettings.Enum.CBC_HB)
        {

        }

        public IntegerSetting PriorDegreesOfFreedom { get; set; }

        public DoubleSetting PriorVariance { get; set; }

        public AlphaMatrixInfo AlphaMatrixInfo { get; set; }

        /// <summary>
        /// Keys here must match those read by the SerializationInfo constructor; the alpha matrix
        /// is stored as XML text, not as an object.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("AnalysisType", m_enumSettings);
            info.AddValue("PriorDegreesOfFreedom", PriorDegreesOfFreedom.Value);
            info.AddValue("PriorVariance", PriorVariance.Value);
            info.AddValue("AlphaMatrixInfo", XmlSerializer<AlphaMatrixInfo>.WriteToString(AlphaMatrixInfo));
        }

        /// <summary>
        /// Copies the two values into the new instance's own setting objects rather than sharing
        /// them; the alpha matrix goes through the extension Clone.
        /// </summary>
        public override CCovariatesSettings Clone()
        {
            var covariatesSettings = new CCovariatesSettings(m_enumSettings);
            covariatesSettings.PriorDegreesOfFreedom.Value = PriorDegreesOfFreedom.Value;
            covariatesSettings.PriorVariance.Value = PriorVariance.Value;
            covariatesSettings.AlphaMatrixInfo = AlphaMatrixInfo.Clone();

            return covariatesSettings;
        }

        /// <summary>
        /// Only version 1 is accepted; any other number throws with the current stream line. A
        /// cancel at the ShouldConvert prompt aborts the whole study load.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
           
            int iVersion = oStudyFile.Stream.ReadLineInt32();
            
            Action<CStudyFile> readStudyFileVersion;

            Boolean bCheckConversions = true;

            if (iVersion == 1)
            {
                bCheckConversions = false;
                readStudyFileVersion = ReadStudyFileCurrentVersion;
            }
            else
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (bCheckConversions && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            readStudyFileVersion(oStudyFile);
        }

        /// <summary>
        /// The order here (version, degrees of freedom, variance, alpha text block) is the order
        /// ReadStudyFileCurrentVersion reads back; changing one side alone breaks loading.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(PriorDegreesOfFreedom.Value);
            oStudyFile.Stream.WriteLine(PriorVariance.Value);

            oStudyFile.Stream.WriteTextBlock(XmlSerializer<AlphaMatrixInfo>.WriteToString(AlphaMatrixInfo));
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            PriorDegreesOfFreedom.Value = oStudyFile.Stream.ReadLineInt32();
            PriorVariance.Value = oStudyFile.Stream.ReadLineDouble();

            String strAlphaMatrixInfo = oStudyFile.Stream.ReadTextBlock();
            // Renames AlphaMatrix start and end tags to AlphaMatrixInfo before deserializing, e.g.
            // "<AlphaMatrix a=1>" becomes "<AlphaMatrixInfo a=1>" and "</AlphaMatrix>" becomes
            // "</AlphaMatrixInfo>"; the \b leaves AlphaMatrixInfo and AlphaMatrixType tags
            // unchanged.
            strAlphaMatrixInfo = Regex.Replace(strAlphaMatrixInfo, "(\\<\\/?AlphaMatrix\\b)([^>]*\\>)", "$1Info$2");

            AlphaMatrixInfo = XmlSerializer<AlphaMatrixInfo>.ReadFromString(strAlphaMatrixInfo);
        }
        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Produces a versioned element whose child names SetElement reads; the alpha matrix XML is
        /// nested as escaped text inside alphamatrixinfo.
        /// </summary>
        public override XElement GetElement()
        {
            return new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("priordegreesoffreedom", PriorDegreesOfFreedom.Value),
                new XElement("priorvariance", PriorVariance.Value),
                new XElement("alphamatrixinfo", XmlSerializer<AlphaMatrixInfo>.WriteToString(AlphaMatrixInfo))
                );

        }

        /// <summary>
        /// Applies values only when both the element name and the version attribute match; any
        /// other element is ignored without error and leaves current values untouched. The int and
        /// double casts are XElement explicit conversions, which throw on text that does not parse.
        /// </summary>
        public override void SetElement(XElement xml)
        {
            if (xml.Name == ClipboardXmlElementName
                && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                PriorDegreesOfFreedom.Value = (int)xml.Element("priordegreesoffreedom");
                PriorVariance.Value = (double)xml.Element("priorvariance");

                AlphaMatrixInfo = XmlSerializer<AlphaMatrixInfo>.ReadFromString(xml.Element("alphamatrixinfo").Text());

            }
        }

        public static CCovariatesSettings FromXml(XElement xml)
        {
            var ret = new CCovariatesSettings();
            ret.SetElement(xml);
            return ret;
        }

        /// <summary>
        /// Compares against the defaults for this instance's analysis kind, so a variance of 2.0 is
        /// default for CBC but not for ACBC.
        /// </summary>
        internal bool IsDefault()
        {
            return PriorDegreesOfFreedom == GetDefaultDegreesOfFreedom()
                && PriorVariance == GetDefaultPriorVariance()
                && AlphaMatrixInfo.IsDefault();
        }

        /// <summary>
        /// Restores the defaults captured in the setting objects at construction and replaces the
        /// alpha matrix with a new default one.
        /// </summary>
        internal void Reset()
        {
            PriorDegreesOfFreedom.Value = PriorDegreesOfFreedom.Default;
            PriorVariance.Value = PriorVariance.Default;
            AlphaMatrixInfo = new AlphaMatrixInfo();
        }

        /// <summary>
        /// Collects every failing check instead of stopping at the first; an empty list means
        /// valid.
        /// </summary>
        public IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            var ret = new ErrorQueryList();

            // validate the prior variance
            if (!PriorVariance.IsValid)
            {
                ret.Add(String.Format("Error: The 'Prior variance' ({0}) must be between {1} and {2}.", PriorVariance.Value, PriorVariance.Min, PriorVariance.Max));
            }

            if (!PriorDegreesOfFreedom.IsValid)
            {
                ret.Add(String.Format("Error: The 'Prior degrees of freedom' ({0}) must be between {1} and {2}.", PriorDegreesOfFreedom.Value, PriorDegreesOfFreedom.Min, PriorDegreesOfFreedom.Max));
            }

            // These checks run only for a Custom alpha matrix. For example, 3 means with a 3x3
            // variance matrix pass, while a 3x2 matrix adds the last error. A missing array can
            // add more than one error at once.
            if(AlphaMatrixInfo.XmlType == AlphaMatrixType.Custom)
            {
                if (AlphaMatrixInfo.CustomPriorAlphaMeans == null || AlphaMatrixInfo.CustomPriorAlphaMeans.Length == 0)
                {
                    ret.Add("Error: Custom Prior Alpha number of Prior Means must be greater than 0.");
                }
            }

            if (AlphaMatrixInfo.XmlType == AlphaMatrixType.Custom)
            {
                if (AlphaMatrixInfo.CustomPriorAlphaVariances == null || AlphaMatrixInfo.CustomPriorAlphaVariances.Length == 0)
                {
                    ret.Add("Error: Custom Prior Alpha number of Prior Variances must be greater than 0.");
                }
            }

            if (AlphaMatrixInfo.XmlType == AlphaMatrixType.Custom)
            {
                if (AlphaMatrixInfo.CustomPriorAlphaMeans == null || AlphaMatrixInfo.CustomPriorAlphaVariances == null
                    || AlphaMatrixInfo.CustomPriorAlphaVariances.ColumnCount() != AlphaMatrixInfo.CustomPriorAlphaMeans.Length || AlphaMatrixInfo.CustomPriorAlphaVariances.RowCount() != AlphaMatrixInfo.CustomPriorAlphaMeans.Length)
                {
                    ret.Add("Error: Custom Prior Alpha number of Prior Variances must be equal to the number of Prior Means.");
                }
            }

            return ret;

        }
    }
}
