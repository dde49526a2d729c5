/*
 * Holds the settings for an HB estimation run. These are draw counts, skip factors, task weight,
 * coding choices, target acceptance, a random seed, a prior covariance matrix and a nested
 * covariates settings object. Most scalar values sit inside setting wrappers that carry their own
 * default and allowed range. The same values move through four paths: the line-based study file
 * (Load/Save, which starts with a version number), runtime serialization (the SerializationInfo
 * constructor and GetObjectData), the clipboard XML element (GetElement/SetElement), and Clone.
 * Each path lists the fields itself, so a new field has to be added to all four. Separate helpers
 * compare values with or restore the wrapper defaults, and QueryErrors turns out-of-range values
 * into messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System.Security.Permissions;
using System.Data;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using BRASATEC.Analysis.CBC;
using BRASATEC.Application;
using BRASATEC.Data;
using BRASATEC.Data.HB;
using BRASATEC.Data.Conjoint;
using CCBCHbSettings = BRASATEC.ZaldeVia.DataClipboardModel<BRASATEC.ZaldeVia.CHbSettings>;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The runtime formatter uses this attribute. The constructor taking SerializationInfo and
    /// GetObjectData decide which values are actually stored.
    /// </summary>
    [Serializable]
    public class CHbSettings :
        CCBCHbSettings, ISupportErrorQueries, ISupportHbCovariatesSettings
    {
    #region Private Members

        /// <summary>
        /// Save writes this as the first line of the block. Load accepts this version without a
        /// prompt and also accepts version 1, the older layout, after asking the study file whether
        /// to convert.
        /// </summary>
        private const int CurrentVersion = 2;

        /// <summary>
        /// Burn-in may be zero. BurnInItersMax is also the upper bound for NumSavedDraws, whose
        /// lower bound is 1.
        /// </summary>
        private const int BurnInItersMin = 0;
        private const int BurnInItersMax  = 1000000;

        /// <summary>
        /// Bounds for RandomSeed. The seed defaults to 1, so the default lies inside 0..10000.
        /// </summary>
        private const int RandSeedMin = 0;
        private const int RandSeedMax = 10000;

        /// <summary>
        /// The constructor also uses PriorVarianceMin as the lower bound of TargetAcceptance, which
        /// gives the range 0.01..0.99 around its default of 0.30.
        /// </summary>
        private const double PriorVarianceMin = 0.01;
        private const double PriorVarianceMax = 100.0;

        /// <summary>
        /// Set once in the constructor and passed to every CCovariatesSettings this class creates.
        /// GetObjectData stores it as "AnalysisType", which the serialization constructor reads
        /// back before anything else.
        /// </summary>
        private readonly EAnalysisSettings.Enum m_enumSettings;

        /// <summary>
        /// SetElement applies an element only when its version attribute equals this value exactly.
        /// Any other version leaves the object unchanged.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "1";
        public const string ClipboardXmlElementName = "cbchbsettings";

        #endregion

        #region Properties

        // CBC settings

        public IntegerSetting NumBurnInIterations { get; set; }
        /// <summary>
        /// Draws kept for each respondent, within 1..BurnInItersMax, with a default of 10000.
        /// </summary>
        public IntegerSetting NumSavedDraws       { get; set; }

        /// <summary>
        /// The three skip factors each have a lower bound of 1. Per the QueryErrors messages, they
        /// thin the draws that are saved, graphed and written to the log.
        /// </summary>
        public IntegerSetting SkipDraw { get; set; }
        public IntegerSetting SkipGraph    { get; set; }
        public IntegerSetting SkipLog { get; set; }

        public BooleanSetting SaveDraws { get; set; }

        /// <summary>
        /// Allowed range 1.0..10.0. QueryErrors warns about any valid value other than 1.0.
        /// </summary>
        public DoubleSetting TaskWeight { get; set; }

        public BooleanSetting EstimateNoneIfPresent { get; set; }

        /// <summary>
        /// The enum settings are plain values, not wrappers, so their defaults live in separate
        /// properties. These have private setters and are fixed in the constructor.
        /// </summary>
        public BestWorstBuildOptions BestWorstTaskType      { get; set; }
        /// <summary>
        /// Properties whose name ends in "Default" are filtered out of GetHashCode and ToString by
        /// that suffix, so a new property with this suffix also drops out of both.
        /// </summary>
        public BestWorstBuildOptions BestWorstTaskTypeDefault { get; private set; }

        public VariableCodingMethod  VariableCoding { get; set; }
        public VariableCodingMethod  VariableCodingDefault { get; private set; }

        // Covariates settings

        public DoubleSetting TargetAcceptance { get; set; }

        public IntegerSetting RandomSeed      { get; set; }

        /// <summary>
        /// The flag and the matrix are persisted and reset together. The matrix passes through
        /// every path as an XML string.
        /// </summary>
        public BooleanSetting    UseCustomPriorCovarianceMatrix { get; set; }
        public PriorCovarianceMatrixInfo PriorCovarianceMatrixInfo          { get; set; }

        /// <summary>
        /// Built from the analysis type. The serialization constructor, SetElement and
        /// ReadStudyFileVersion1 replace it with a new instance, while the current study file
        /// version loads into the existing one.
        /// </summary>
        public CCovariatesSettings CovariatesSettings { get; set; }

        #endregion

        #region Construction

        /// <summary>
        /// The field must be assigned before CovariatesSettings is built, because that constructor
        /// receives it. Every other constructor chains here, so the wrappers and their ranges
        /// always exist before any stored values are applied.
        /// </summary>
        public CHbSettings(EAnalysisSettings.Enum enumSettings)
        {
            m_enumSettings = enumSettings;

            // CBC settings

            NumBurnInIterations          = new IntegerSetting(10000, BurnInItersMin, BurnInItersMax);
            // Example: a saved-draws value of 0 is below this minimum of 1, so the wrapper reports
            // IsValid false and QueryErrors lists it.
            NumSavedDraws                = new IntegerSetting(10000, 1, BurnInItersMax);

            SkipDraw = new IntegerSetting(5, 1, 100);
            SkipGraph                    = new IntegerSetting(1, 1, 1000);
            SkipLog                      = new IntegerSetting(100, 1, 100000);

            SaveDraws                    = new BooleanSetting(false);

            TaskWeight                   = new DoubleSetting(1.0, 1.0, 10.0);

            EstimateNoneIfPresent        = new BooleanSetting(true);

            BestWorstTaskTypeDefault     = BestWorstBuildOptions.BestsFromAll;
            BestWorstTaskType            = BestWorstTaskTypeDefault;

            VariableCodingDefault        = VariableCodingMethod.Effect;
            VariableCoding               = VariableCodingDefault;

            // Covariates settings

            TargetAcceptance             = new DoubleSetting(0.30, PriorVarianceMin, 0.99);
            RandomSeed                   = new IntegerSetting(1, RandSeedMin, RandSeedMax);

			// A fresh covariates object for the given analysis type; the loaders may later replace
			// it.
			CovariatesSettings = new CCovariatesSettings(m_enumSettings);

            UseCustomPriorCovarianceMatrix = new BooleanSetting(false);
            PriorCovarianceMatrixInfo      = new PriorCovarianceMatrixInfo();

            // Because of the Conditional attribute, this call is compiled only in DEBUG builds.
            ObjectInvariant();
        }

        /// <summary>
        /// Used by FromXml, which needs an instance before SetElement fills it. The analysis type
        /// is fixed at CBC_HB.
        /// </summary>
        private CHbSettings() : this(EAnalysisSettings.Enum.CBC_HB) { }

        // ReSharper disable once UnusedMember.Global
        // ReSharper disable once UnusedParameter.Local
        public CHbSettings(SerializationInfo info, StreamingContext context) : this((EAnalysisSettings.Enum)info.GetValue("AnalysisType", typeof (EAnalysisSettings.Enum)))
        {            
            // CBC settings

            NumBurnInIterations.Value = info.GetInt32("NumBurnInIterations");
            // The serialization constructor sets Value on the wrappers the chained constructor
            // already made, so their defaults and ranges come from code, not from the stream.
            // Every key must match a name written in GetObjectData.
            NumSavedDraws.Value       = info.GetInt32("NumSavedDraws");

            SkipDraw.Value = info.GetInt32("SkipDraw");
            SkipGraph.Value           = info.GetInt32("SkipGraph");
            SkipLog.Value             = info.GetInt32("SkipLog");

            SaveDraws.Value           = info.GetBoolean("SaveDraws");

            TaskWeight.Value          = info.GetDouble("TaskWeight");

            EstimateNoneIfPresent.Value = info.GetBoolean("EstimateNoneIfPresent");

            // Enums are stored as integers and cast back here. A number with no matching member
            // still casts without error.
            BestWorstTaskType         = (BestWorstBuildOptions) info.GetInt32("BestWorstTaskType");

            VariableCoding            = (VariableCodingMethod) info.GetInt32("VariableCoding");

            // Covariates settings

            TargetAcceptance.Value    = info.GetDouble("TargetAcceptance");

            RandomSeed.Value          = info.GetInt32("RandomSeed");

            // The covariates object is restored whole by the formatter and replaces the one the
            // chained constructor built.
            CovariatesSettings        = (CCovariatesSettings) info.GetValue("CovariatesSettings", typeof (CCovariatesSettings));

            UseCustomPriorCovarianceMatrix.Value = info.GetBoolean("UseCustomPriorCovarianceMatrix");

            // The prior matrix was stored as an XML string and is parsed back into a new object
            // here.
            PriorCovarianceMatrixInfo  = XmlSerializer<PriorCovarianceMatrixInfo>.ReadFromString((string)info.GetString("PriorCovarianceMatrixInfo"))  ;
        }

        #endregion

        #region Contracts

        /// <summary>
        /// Only DEBUG builds keep the calls to this method, so it must not have side effects that
        /// release builds rely on.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void ObjectInvariant()
        {
        }

        #endregion

        #region Object Methods: Equality

        /// <summary>
        /// Equality is computed by reflection over the runtime type's public properties. A property
        /// whose object exposes a Value property is compared by that value. A value-typed property
        /// such as an enum is compared directly. Any other reference-typed property, such as
        /// PriorCovarianceMatrixInfo or CovariatesSettings, leaves the running result unchanged and
        /// so takes no part in equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            CHbSettings oSettings = obj as CHbSettings;
            if (oSettings == null) return false;

            return GetType()
                .GetProperties()
                .Aggregate(true, (current, p) =>
                                     {
                                         var val1 = p.GetValue(oSettings, null);
                                         var val2 = p.GetValue(this, null);

                                         // The lookup uses the runtime type of the argument's
                                         // value. This is how setting wrappers are recognized
                                         // without naming their types.
                                         var v = val1.GetType().GetProperty("Value");
                                         // The non-short-circuit & means every property is read
                                         // even after a mismatch has been found.
                                         if (v != null) return current & v.GetValue(val1, null).Equals(v.GetValue(val2, null));

                                         return val1 is ValueType ? current & val1.Equals(val2) : current;
                                     });
        }

        /// <summary>
        /// The hash comes from the PropertyInfo objects, not from setting values. Changing a
        /// setting therefore leaves the hash unchanged, and equal objects of the same type hash
        /// alike. The product starts at 107 and wraps on overflow in an unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            return GetType()
                .GetProperties()
                .Where(p => !p.ToString().EndsWith("Default"))
                .Select(p => p.GetHashCode())
                .Aggregate(107, (i, i1) => i * i1);
        }

        /// <summary>
        /// Gives text such as "CCBCHbSettings(NumBurnInIterations=10000, ...)". Wrappers show their
        /// inner Value and other properties show their own ToString.
        /// </summary>
        public override string ToString()
        {
            return "CCBCHbSettings(" + string.Join(", ", GetType()
                                                             .GetProperties()
                                                             .Where(p => !p.ToString().EndsWith("Default"))
                                                             .Select(p =>
                                                                         {
                                                                             var val = p.GetValue(this, null);
                                                                             var v = val.GetType().GetProperty("Value");
                                                                             return v == null
                                                                                        ? p.Name + "=" + p.GetValue(this, null)
                                                                                        : p.Name + "=" + v.GetValue(val, null);
                                                                         })) + ")";
        }

        #endregion

        #region IStudyDataModel<ZaldeVia.CHbSettings> Implementation

        public override void Load(CStudyFile oStudyFile)
        {
            // The first line of the block is the format version. It decides which reader consumes
            // the lines that follow.
            var version = oStudyFile.Stream.ReadLineInt32();

            Action<CStudyFile> read;
            var askConversion = true;

            switch (version)
            {
                case 1:
                    read = ReadStudyFileVersion1;
                    break;
                case 2:
                    read = ReadStudyFileCurrentVersion;
                    askConversion = false;
                    break;
                default:
                    // Any version other than 1 or 2 stops the load. The message reports the
                    // stream's current line.
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // Only older layouts need the user's consent. If it is refused, the load is cancelled
            // before any setting has been changed.
            if (askConversion && oStudyFile.ShouldConvert() == false)
                throw new StudyConversionCancelException("The study load has been canceled.");

            read(oStudyFile);
        }

        public override void Save(CStudyFile oStudyFile)
        {
            // Each value goes on its own line, in exactly the order ReadStudyFileCurrentVersion
            // reads them. The version comes first, then thirteen scalar lines with enums written
            // as integers, then the prior matrix as a text block, and finally the covariates
            // settings' own block. Reordering any of these breaks reading.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(NumBurnInIterations.Value);
            oStudyFile.Stream.WriteLine(NumSavedDraws.Value);
            oStudyFile.Stream.WriteLine(SkipDraw.Value);
            oStudyFile.Stream.WriteLine(SkipGraph.Value);
            oStudyFile.Stream.WriteLine(SkipLog.Value);
            oStudyFile.Stream.WriteLine(SaveDraws.Value);
            oStudyFile.Stream.WriteLine(TaskWeight.Value);
            oStudyFile.Stream.WriteLine(EstimateNoneIfPresent.Value);
            oStudyFile.Stream.WriteLine((int)BestWorstTaskType);
            oStudyFile.Stream.WriteLine((int)VariableCoding);
            oStudyFile.Stream.WriteLine(TargetAcceptance.Value);
            oStudyFile.Stream.WriteLine(RandomSeed.Value);
            oStudyFile.Stream.WriteLine(UseCustomPriorCovarianceMatrix.Value);
            oStudyFile.Stream.WriteTextBlock(XmlSerializer<PriorCovarianceMatrixInfo>.WriteToString(PriorCovarianceMatrixInfo));

            // Must come last, because the current reader hands the stream to
            // CovariatesSettings.Load only after the matrix block.
            CovariatesSettings.Save(oStudyFile);
        }

        /// <summary>
        /// SerializationInfo is keyed by name, so the order here does not matter, but every name
        /// must match the serialization constructor.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("AnalysisType", m_enumSettings);

            info.AddValue("NumBurnInIterations", NumBurnInIterations.Value);
            info.AddValue("NumSavedDraws", NumSavedDraws.Value);

            info.AddValue("SkipDraw", SkipDraw.Value);
            info.AddValue("SkipGraph", SkipGraph.Value);
            info.AddValue("SkipLog", SkipLog.Value);

            info.AddValue("SaveDraws", SaveDraws.Value);

            info.AddValue("TaskWeight", TaskWeight.Value);

            info.AddValue("EstimateNoneIfPresent", EstimateNoneIfPresent.Value);

            info.AddValue("BestWorstTaskType", (int)BestWorstTaskType);

            info.AddValue("VariableCoding", (int)VariableCoding);

            info.AddValue("TargetAcceptance", TargetAcceptance.Value);

            info.AddValue("RandomSeed", RandomSeed.Value);

            // The covariates object is added as an object for the formatter to serialize. The
            // prior matrix, by contrast, is stored as an XML string.
            info.AddValue("CovariatesSettings", CovariatesSettings);

            info.AddValue("UseCustomPriorCovarianceMatrix", UseCustomPriorCovarianceMatrix.Value);

            info.AddValue("PriorCovarianceMatrixInfo", XmlSerializer<PriorCovarianceMatrixInfo>.WriteToString(PriorCovarianceMatrixInfo));
        }

        /// <summary>
        /// Reads the version 2 layout written by Save, line for line in the same order.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            NumBurnInIterations.Value = oStudyFile.Stream.ReadLineInt32();
            NumSavedDraws.Value = oStudyFile.Stream.ReadLineInt32();
            SkipDraw.Value = oStudyFile.Stream.ReadLineInt32();
            SkipGraph.Value = oStudyFile.Stream.ReadLineInt32();
            SkipLog.Value = oStudyFile.Stream.ReadLineInt32();
            SaveDraws.Value = oStudyFile.Stream.ReadLineBoolean();
            TaskWeight.Value = oStudyFile.Stream.ReadLineDouble();
            EstimateNoneIfPresent.Value = oStudyFile.Stream.ReadLineBoolean();
            BestWorstTaskType = (BestWorstBuildOptions)oStudyFile.Stream.ReadLineInt32();
            VariableCoding = (VariableCodingMethod)oStudyFile.Stream.ReadLineInt32();
            TargetAcceptance.Value = oStudyFile.Stream.ReadLineDouble();
            RandomSeed.Value = oStudyFile.Stream.ReadLineInt32();
            UseCustomPriorCovarianceMatrix.Value = oStudyFile.Stream.ReadLineBoolean();
            var priorCovarianceMatrixInfoXml = oStudyFile.Stream.ReadTextBlock();
            // Renames opening and closing PriorCovarianceMatrix tags to PriorCovarianceMatrixInfo
            // so the XML matches the serializer for that class. Example: "<PriorCovarianceMatrix>"
            // becomes "<PriorCovarianceMatrixInfo>". The \b keeps tags already called
            // PriorCovarianceMatrixInfo unchanged, since "I" follows "Matrix" with no word
            // boundary.
            priorCovarianceMatrixInfoXml = Regex.Replace(priorCovarianceMatrixInfoXml, @"(\<\/?PriorCovarianceMatrix\b)([^>]*\>)", "$1Info$2");
            PriorCovarianceMatrixInfo = XmlSerializer<PriorCovarianceMatrixInfo>.ReadFromString(priorCovarianceMatrixInfoXml);

            // The remaining lines of the block belong to the covariates settings. They are read
            // into the existing object.
            CovariatesSettings.Load(oStudyFile);
        }

        /// <summary>
        /// Reads the version 1 layout. Its first twelve lines match the current layout. After them,
        /// the prior degrees of freedom and prior variance sit inline, and an alpha matrix block
        /// follows the prior matrix block.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            NumBurnInIterations.Value = oStudyFile.Stream.ReadLineInt32();
            NumSavedDraws.Value = oStudyFile.Stream.ReadLineInt32();
            SkipDraw.Value = oStudyFile.Stream.ReadLineInt32();
            SkipGraph.Value = oStudyFile.Stream.ReadLineInt32();
            SkipLog.Value = oStudyFile.Stream.ReadLineInt32();
            SaveDraws.Value = oStudyFile.Stream.ReadLineBoolean();
            TaskWeight.Value = oStudyFile.Stream.ReadLineDouble();
            EstimateNoneIfPresent.Value = oStudyFile.Stream.ReadLineBoolean();
            BestWorstTaskType = (BestWorstBuildOptions)oStudyFile.Stream.ReadLineInt32();
            VariableCoding = (VariableCodingMethod)oStudyFile.Stream.ReadLineInt32();
            TargetAcceptance.Value = oStudyFile.Stream.ReadLineDouble();
            RandomSeed.Value = oStudyFile.Stream.ReadLineInt32();

            // Initializer expressions run in text order, so the degrees-of-freedom line is read
            // before the variance line. The nested syntax sets Value on wrappers the
            // CCovariatesSettings constructor has already created.
            var covs = new CCovariatesSettings(m_enumSettings)
                           {
                               PriorDegreesOfFreedom =
                                   {Value = oStudyFile.Stream.ReadLineInt32()},
                               PriorVariance =
                                   { Value = oStudyFile.Stream.ReadLineDouble() }
                           };
            // Must happen before the alpha matrix is assigned below; otherwise that matrix would
            // land on the object being replaced.
            CovariatesSettings = covs;

            UseCustomPriorCovarianceMatrix.Value = oStudyFile.Stream.ReadLineBoolean();
            var priorCovarianceMatrixInfoXml = oStudyFile.Stream.ReadTextBlock();
			priorCovarianceMatrixInfoXml = Regex.Replace(priorCovarianceMatrixInfoXml, @"(\<\/?PriorCovarianceMatrix\b)([^>]*\>)", "$1Info$2");
            PriorCovarianceMatrixInfo = XmlSerializer<PriorCovarianceMatrixInfo>.ReadFromString(priorCovarianceMatrixInfoXml);
            var alphaMatrixInfoXml = oStudyFile.Stream.ReadTextBlock();
			// The same tag renaming as for the prior matrix. It turns AlphaMatrix tags into
			// AlphaMatrixInfo ones, and \b again leaves already renamed tags alone.
			alphaMatrixInfoXml = Regex.Replace(alphaMatrixInfoXml, @"(\<\/?AlphaMatrix\b)([^>]*\>)", "$1Info$2");
            CovariatesSettings.AlphaMatrixInfo = XmlSerializer<AlphaMatrixInfo>.ReadFromString(alphaMatrixInfoXml);
        }

        #endregion

        #region IDataModel<CHbSettings> Implementation

        /// <summary>
        /// The clone gets fresh wrappers with the same values, so changing one object never touches
        /// the other's wrappers. The enums are copied, and the two nested objects are copied
        /// through their own Clone methods.
        /// </summary>
        public override CHbSettings Clone()
        {
            var clone = new CHbSettings(m_enumSettings)
                            {
                                NumBurnInIterations = { Value = NumBurnInIterations.Value },
                                NumSavedDraws = { Value = NumSavedDraws.Value },
                                SkipDraw = { Value = SkipDraw.Value },
                                SkipGraph = { Value = SkipGraph.Value },
                                SkipLog = { Value = SkipLog.Value },
                                SaveDraws = { Value = SaveDraws.Value },
                                TaskWeight = { Value = TaskWeight.Value },
                                EstimateNoneIfPresent = { Value = EstimateNoneIfPresent.Value },
                                BestWorstTaskType = BestWorstTaskType,
                                VariableCoding = VariableCoding,
                                TargetAcceptance = { Value = TargetAcceptance.Value },
                                RandomSeed = { Value = RandomSeed.Value },
                                UseCustomPriorCovarianceMatrix = { Value = UseCustomPriorCovarianceMatrix.Value },
                                PriorCovarianceMatrixInfo = PriorCovarianceMatrixInfo.Clone(),
                                CovariatesSettings = CovariatesSettings.Clone()
                            };

            return clone;
        }

        /// <summary>
        /// Covers the values shown as estimation settings, including the custom prior flag and
        /// prior matrix. The covariates settings are left to IsAdvancedDefault.
        /// </summary>
        public bool IsEstimationDefault()
        {
            return NumBurnInIterations.Value == NumBurnInIterations.Default
                && NumSavedDraws.Value == NumSavedDraws.Default
                && SkipDraw.Value == SkipDraw.Default
                && SkipGraph.Value == SkipGraph.Default
                && SkipLog.Value == SkipLog.Default
                && SaveDraws.Value == SaveDraws.Default
                && TaskWeight.Value == TaskWeight.Default
                && EstimateNoneIfPresent.Value == EstimateNoneIfPresent.Default
                && BestWorstTaskType == BestWorstTaskTypeDefault
                && TargetAcceptance.Value == TargetAcceptance.Default
                && VariableCoding == VariableCodingDefault
                && UseCustomPriorCovarianceMatrix.Value == UseCustomPriorCovarianceMatrix.Default
                && PriorCovarianceMatrixInfo.IsDefault()
                && RandomSeed.Value == RandomSeed.Default;
        }

        /// <summary>
        /// The prior matrix is checked here as well as in IsEstimationDefault. A custom matrix
        /// therefore makes both checks report false.
        /// </summary>
        public bool IsAdvancedDefault()
        {
            return PriorCovarianceMatrixInfo.IsDefault()
                   && CovariatesSettings.IsDefault();
        }

        /// <summary>
        /// Restores what IsAdvancedDefault checks: the covariate settings and a new default prior
        /// covariance matrix, no longer in use.
        /// </summary>
        public void ResetAdvancedToDefault()
        {
            CovariatesSettings.Reset();
            UseCustomPriorCovarianceMatrix.Value = UseCustomPriorCovarianceMatrix.Default;
            PriorCovarianceMatrixInfo = new PriorCovarianceMatrixInfo();
        }

        /// <summary>
        /// Also resets the custom prior flag and replaces the prior matrix, which overlaps with
        /// ResetAdvancedToDefault. The covariates settings are left untouched.
        /// </summary>
        public void ResetEstimationToDefault()
        {
            NumBurnInIterations.Value = NumBurnInIterations.Default;
            NumSavedDraws.Value = NumSavedDraws.Default;
            SkipDraw.Value = SkipDraw.Default;
            SkipGraph.Value = SkipGraph.Default;
            SkipLog.Value = SkipLog.Default;
            SaveDraws.Value = SaveDraws.Default;
            TaskWeight.Value = TaskWeight.Default;
            EstimateNoneIfPresent.Value = EstimateNoneIfPresent.Default;
            BestWorstTaskType = BestWorstTaskTypeDefault;
            TargetAcceptance.Value = TargetAcceptance.Default;
            VariableCoding = VariableCodingDefault;
            RandomSeed.Value = RandomSeed.Default;
            UseCustomPriorCovarianceMatrix.Value = UseCustomPriorCovarianceMatrix.Default;
            PriorCovarianceMatrixInfo = new PriorCovarianceMatrixInfo();
        }

        public override string ElementName
        {
            // The root element name that the clipboard model and SetElement expect.
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Builds the clipboard element with a version attribute, one child per scalar and enums as
        /// integers. The two nested objects are embedded as serialized XML strings, stored as
        /// escaped text rather than as child elements.
        /// </summary>
        public override XElement GetElement()
        {
            return new XElement(ClipboardXmlElementName,
                                new XAttribute("version", ClipboardXmlCurrentVersion),
                                new XElement("numburniniterations", NumBurnInIterations.Value),
                                new XElement("numsaveddraws", NumSavedDraws.Value),
                                new XElement("skipdraw", SkipDraw.Value),
                                new XElement("skipgraph", SkipGraph.Value),
                                new XElement("skiplog", SkipLog.Value),
                                new XElement("savedraws", SaveDraws.Value),
                                new XElement("taskweight", TaskWeight.Value),
                                new XElement("estimatenoneifpresent", EstimateNoneIfPresent.Value),
                                new XElement("bestworsttasktype", (int)BestWorstTaskType),
                                new XElement("variablecoding", (int)VariableCoding),
                                new XElement("targetacceptance", TargetAcceptance.Value),
                                new XElement("randomseed", RandomSeed.Value),
                                new XElement("analysistype", m_enumSettings),
                                new XElement("usecustompriorcovariancematrix", UseCustomPriorCovarianceMatrix.Value),
                                new XElement("priorcovariancematrixinfo", XmlSerializer<PriorCovarianceMatrixInfo>.WriteToString(PriorCovarianceMatrixInfo)),
                                new XElement("covariatessettings", XmlSerializer<CCovariatesSettings>.WriteToString(CovariatesSettings)));

        }

        public override void SetElement(XElement xml)
        {
            // An element with another name or version is ignored and no setting changes. Each
            // explicit XElement cast parses the child's text into the target type.
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                NumBurnInIterations.Value = (int)xml.Element("numburniniterations");
                NumSavedDraws.Value = (int)xml.Element("numsaveddraws");
                SkipDraw.Value = (int)xml.Element("skipdraw");
                SkipGraph.Value = (int)xml.Element("skipgraph");
                SkipLog.Value = (int)xml.Element("skiplog");
                SaveDraws.Value = (bool)xml.Element("savedraws");
                TaskWeight.Value = (double)xml.Element("taskweight");
                EstimateNoneIfPresent.Value = (bool)xml.Element("estimatenoneifpresent");
                BestWorstTaskType = (BestWorstBuildOptions)(int)xml.Element("bestworsttasktype");
                VariableCoding = (VariableCodingMethod)(int)xml.Element("variablecoding");
                TargetAcceptance.Value = (double)xml.Element("targetacceptance");
                RandomSeed.Value = (int)xml.Element("randomseed");
                UseCustomPriorCovarianceMatrix.Value = (bool)xml.Element("usecustompriorcovariancematrix");
                PriorCovarianceMatrixInfo = XmlSerializer<PriorCovarianceMatrixInfo>.ReadFromString((string)xml.Element("priorcovariancematrixinfo"));
                // Both nested objects are parsed from the embedded strings and replace the current
                // instances.
                CovariatesSettings = XmlSerializer<CCovariatesSettings>.ReadFromString((string)xml.Element("covariatessettings"));                
            }
        }

        /// <summary>
        /// Starts from the CBC_HB defaults, so any setting that SetElement does not apply keeps its
        /// default.
        /// </summary>
        public static CHbSettings FromXml(XElement xml)
        {
            var settings = new CHbSettings();
            settings.SetElement(xml);
            return settings;
        }

        /// <summary>
        /// Checks the numeric wrappers of this object in a fixed order and collects one message per
        /// value outside its range.
        /// </summary>
        public IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            var info = new ErrorQueryList();

            if (!NumBurnInIterations.IsValid)
                info.Add(string.Format("Error: The 'Number of iterations before using results' ({0}) must be between {1} and {2}.",
                                        NumBurnInIterations.Value, NumBurnInIterations.Min, NumBurnInIterations.Max));

            if (!NumSavedDraws.IsValid)
                info.Add(string.Format("Error: The 'Number of draws to be used for each respondent' ({0}) must be between {1} and {2}.",
                                        NumSavedDraws.Value, NumSavedDraws.Min, NumSavedDraws.Max));

            if (!SkipDraw.IsValid)
                info.Add(string.Format("Error: The 'Skip factor for saving random draws' ({0}) must be between {1} and {2}.",
                                        SkipDraw.Value, SkipDraw.Min, SkipDraw.Max));

            if (!SkipGraph.IsValid)
                info.Add(string.Format("Error: The 'Skip factor for displaying in graph' ({0}) must be between {1} and {2}.",
                                        SkipGraph.Value, SkipGraph.Min, SkipGraph.Max));

            if (!SkipLog.IsValid)
                info.Add(string.Format("Error: The 'Skip factor for printing in log file' ({0}) must be between {1} and {2}.",
                                        SkipLog.Value, SkipLog.Min, SkipLog.Max));

            // An out-of-range weight is an error. A valid weight other than 1.0, for example 2.5,
            // gives only a warning, because the range allows up to 10.0 while discrete choice data
            // expects exactly 1.0.
            if (!TaskWeight.IsValid)
                info.Add("Error: The 'Total task weight' ({0}) must be between {1} and {2}.", TaskWeight.Value, TaskWeight.Min, TaskWeight.Max);
            else if (TaskWeight.Value != 1.0)
                info.Add(ErrorQueryType.Warning, "Warning: The 'Total task weight' ({0}) should be 1.0 if the data are discrete choice.", TaskWeight.Value);

            if (!TargetAcceptance.IsValid)
                info.Add(string.Format("Error: The 'Target acceptance' ({0}) must be between {1} and {2}.",
                                        TargetAcceptance.Value, TargetAcceptance.Min, TargetAcceptance.Max));

            if (!RandomSeed.IsValid)
                info.Add(string.Format("Error: The 'Random seed' ({0}) must be between {1} and {2}.",
                                        RandomSeed.Value, RandomSeed.Min, RandomSeed.Max));

            // An empty list means every checked value lies within its range.
            return info;
        }

        #endregion
    }
}
