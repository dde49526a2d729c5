/*
 * Holds a set of numeric, boolean and enum options as setting objects and moves them between
 * binary serialization, a clipboard XML element, lines of a study file and a cloned copy. Each
 * path reads and writes the same fields by fixed keys or in a fixed order. The XML and study-file
 * paths are versioned, and both still read version 1 data, which lacks UseScaleConstraints. The
 * constructor must run first on every path, because the readers assign to the Value of setting
 * objects it creates. Defaults split into a basic group and an advanced group that are checked and
 * reset separately, and QueryErrors reports range and cross-field problems as errors or warnings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using BRASATEC.Analysis.CBC;
using BRASATEC.Application;
using BRASATEC.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Serialization uses the custom pattern: GetObjectData writes named values and the matching
    /// constructor reads them back, so both must list the same keys.
    /// </summary>
    [Serializable]
    public class CLClassSettings : DataClipboardModel<CLClassSettings>, ISupportErrorQueries
    {
        /// <summary>
        /// Version written as the first study-file line by Save; Load dispatches on it, so raising
        /// it needs a new case there and a new reader.
        /// </summary>
        private const int CurrentVersion = 2;
        /// <summary>
        /// Version of the clipboard XML, kept apart from the study-file version; SetElement accepts
        /// any element whose version attribute is at or below this number.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "2";
        public const string ClipboardXmlElementName = "latentclasssettings";

        #region Constructor
        /// <summary>
        /// Creates every setting object; all readers below assign to Value on these objects, so
        /// they depend on this running first.
        /// </summary>
        public CLClassSettings()
        {
            // Must be set before BestWorstTaskType is assigned below, which copies it;
            // IsAdvancedDefault and ResetAdvancedToDefault compare against and restore from this
            // same value.
            BestWorstTaskTypeDefault = BestWorstBuildOptions.removeScaleAnchoredBinaries;

            // The three numbers go to each setting's constructor; QueryErrors later reads Min and
            // Max from these objects for its messages, and the default checks and resets read
            // Default.
            MinGroups = new IntegerSetting(2, 1, 100);
            MaxGroups = new IntegerSetting(5, 1, 100);
            NumReplications = new IntegerSetting(5, 1, 1000);
            MaxIterations = new IntegerSetting(100, 1, 10000);
            ConvergenceLimit = new DoubleSetting(0.01, 0.00001, 1);
            TaskWeight = new DoubleSetting(1, 1, 10);
            EstimateNone = new BooleanSetting(true);
            BestWorstTaskType = BestWorstTaskTypeDefault;
            ReportStandardErrors = new BooleanSetting(false);
            TabulateSolutions = new BooleanSetting(false);
            DisplayRescaledUtils = new BooleanSetting(true);
            RandomSeed = new IntegerSetting(1, 0, 10000);
            UseScaleConstraints = new BooleanSetting(false);
        }

        /// <summary>
        /// Chaining to this() builds the setting objects first; without it each Value assignment
        /// below would hit a null property.
        /// </summary>
        public CLClassSettings(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : this()
        {
            MinGroups.Value = info.GetInt32("MinGroups");
            MaxGroups.Value = info.GetInt32("MaxGroups");
            NumReplications.Value = info.GetInt32("NumReplications");
            MaxIterations.Value = info.GetInt32("MaxIterations");
            ConvergenceLimit.Value = info.GetDouble("ConvergenceLimit");
            TaskWeight.Value = info.GetDouble("TaskWeight");
            EstimateNone.Value = info.GetBoolean("EstimateNone");
            // GetObjectData stores the enum as an object value, so it is read back with GetValue
            // and a cast rather than a typed getter.
            BestWorstTaskType = (BestWorstBuildOptions)info.GetValue("BestWorstTaskType", typeof(BestWorstBuildOptions));
            ReportStandardErrors.Value = info.GetBoolean("ReportStandardErrors");
            TabulateSolutions.Value = info.GetBoolean("TabulateSolutions");
            DisplayRescaledUtils.Value = info.GetBoolean("DisplayRescaledUtils");
            RandomSeed.Value = info.GetInt32("RandomSeed");
            UseScaleConstraints.Value  = info.GetBoolean("UseScaleConstraints");
        }

        [System.Diagnostics.Contracts.ContractInvariantMethod]
        private void ObjectInvariant()
        {
        }
        #endregion

        #region ISerializable
        /// <summary>
        /// Stores plain values, not the setting objects, so the stream holds only numbers, booleans
        /// and the enum; the constructor rebuilds the setting objects on the way back in.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("MinGroups", MinGroups.Value);
            info.AddValue("MaxGroups", MaxGroups.Value);
            info.AddValue("NumReplications", NumReplications.Value);
            info.AddValue("MaxIterations", MaxIterations.Value);
            info.AddValue("ConvergenceLimit", ConvergenceLimit.Value);
            info.AddValue("TaskWeight", TaskWeight.Value);
            info.AddValue("EstimateNone", EstimateNone.Value);
            info.AddValue("BestWorstTaskType", BestWorstTaskType);
            info.AddValue("ReportStandardErrors", ReportStandardErrors.Value);
            info.AddValue("TabulateSolutions", TabulateSolutions.Value);
            info.AddValue("DisplayRescaledUtils", DisplayRescaledUtils.Value);
            info.AddValue("RandomSeed", RandomSeed.Value);
            info.AddValue("UseScaleConstraints", UseScaleConstraints.Value);
        }
        #endregion //ISerializable

        #region Properties
        /// <summary>
        /// The setting objects mostly have private setters, so callers change their Value rather
        /// than replacing them; ReportStandardErrors and UseScaleConstraints can also be replaced
        /// from outside.
        /// </summary>
        public IntegerSetting MinGroups { get; private set; }
        public IntegerSetting MaxGroups { get; private set; }
        public IntegerSetting NumReplications { get; private set; }
        public IntegerSetting MaxIterations { get; private set; }
        public DoubleSetting ConvergenceLimit { get; private set; }
        public DoubleSetting TaskWeight { get; private set; }
        public BooleanSetting EstimateNone { get; private set; }
        /// <summary>
        /// A plain enum rather than a setting object, so its default lives in
        /// BestWorstTaskTypeDefault and comparisons use the enum directly.
        /// </summary>
        public BestWorstBuildOptions BestWorstTaskType { get; set; }
        public BestWorstBuildOptions BestWorstTaskTypeDefault { get; private set; }
        public BooleanSetting ReportStandardErrors { get; set; }
        public BooleanSetting TabulateSolutions { get; private set; }
        public BooleanSetting DisplayRescaledUtils { get; private set; }
        public BooleanSetting UseScaleConstraints { get; set; }
        public IntegerSetting RandomSeed { get; private set; }
        #endregion

        #region Clipboard Methods
        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Writes one child element per field under a version attribute; the enum is written as its
        /// integer so SetElement can read it back with an int cast.
        /// </summary>
        public override XElement GetElement()
        {
            return new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("mingroups", MinGroups.Value),
                new XElement("maxgroups", MaxGroups.Value),
                new XElement("numreplications", NumReplications.Value),
                new XElement("maxiterations", MaxIterations.Value),
                new XElement("convergencelimit", ConvergenceLimit.Value),
                new XElement("taskweight", TaskWeight.Value),
                new XElement("estimatenone", EstimateNone.Value),
                new XElement("bestworsttasktype", (int)BestWorstTaskType),
                new XElement("reportstandarderrors", ReportStandardErrors.Value),
                new XElement("tabulatesolutions", TabulateSolutions.Value),
                new XElement("displayrescaledutils", DisplayRescaledUtils.Value),
                new XElement("randomseed", RandomSeed.Value),
                new XElement("usescaleconstraints", UseScaleConstraints.Value)
            );
        }

        public override void SetElement(XElement xml)
        {
            // An element with another name or a newer version is ignored without error, leaving
            // current values untouched. A missing version attribute throws a
            // NullReferenceException, and a missing child element makes its explicit cast throw.
            if (xml.Name == ClipboardXmlElementName &&
                Convert.ToInt32(xml.Attribute("version").Value) <= Convert.ToInt32(ClipboardXmlCurrentVersion))
            {
                MinGroups.Value = (int)xml.Element("mingroups");
                MaxGroups.Value = (int)xml.Element("maxgroups");
                NumReplications.Value = (int)xml.Element("numreplications");
                MaxIterations.Value = (int)xml.Element("maxiterations");
                ConvergenceLimit.Value = (double)xml.Element("convergencelimit");
                TaskWeight.Value = (double)xml.Element("taskweight");
                EstimateNone.Value = (bool)xml.Element("estimatenone");
                BestWorstTaskType = (BestWorstBuildOptions)(int)xml.Element("bestworsttasktype");
                ReportStandardErrors.Value = (bool)xml.Element("reportstandarderrors");
                TabulateSolutions.Value = (bool)xml.Element("tabulatesolutions");
                DisplayRescaledUtils.Value = (bool)xml.Element("displayrescaledutils");
                RandomSeed.Value = (int)xml.Element("randomseed");
                
                // Version 1 XML has no usescaleconstraints element, so it is read only at the
                // current version; for older XML the flag keeps its prior value, which is false on
                // an instance fresh from FromXml.
                if (Convert.ToInt32(xml.Attribute("version").Value) == Convert.ToInt32(ClipboardXmlCurrentVersion))
                {
                    UseScaleConstraints.Value = (bool)xml.Element("usescaleconstraints");
                }
            }
        }

        /// <summary>
        /// Starts from a new instance so that fields the XML does not set, or a rejected element,
        /// leave constructor defaults; 'new' hides the inherited FromXml of the same name.
        /// </summary>
        public static new CLClassSettings FromXml(XElement xml)
        {
            CLClassSettings cblClassSettings = new CLClassSettings();
            cblClassSettings.SetElement(xml);
            return cblClassSettings;
        }

        #endregion

        #region Clone
        /// <summary>
        /// Builds fresh setting objects and copies only their values, so changing the clone never
        /// touches this instance.
        /// </summary>
        public override CLClassSettings Clone()
        {
            CLClassSettings oSettings = new CLClassSettings();
            oSettings.MinGroups.Value = MinGroups.Value;
            oSettings.MaxGroups.Value = MaxGroups.Value;
            oSettings.NumReplications.Value = NumReplications.Value;
            oSettings.MaxIterations.Value = MaxIterations.Value;
            oSettings.ConvergenceLimit.Value = ConvergenceLimit.Value;
            oSettings.TaskWeight.Value = TaskWeight.Value;
            oSettings.EstimateNone.Value = EstimateNone.Value;
            oSettings.BestWorstTaskType = BestWorstTaskType;
            oSettings.ReportStandardErrors.Value = ReportStandardErrors.Value;
            oSettings.TabulateSolutions.Value = TabulateSolutions.Value;
            oSettings.DisplayRescaledUtils.Value = DisplayRescaledUtils.Value;
            oSettings.RandomSeed.Value = RandomSeed.Value;
            // This copies the value, not the reference, so the clone and the source each keep
            // their own UseScaleConstraints setting.
            oSettings.UseScaleConstraints.Value = UseScaleConstraints.Value;

            return oSettings;
        }
        #endregion Clone

        #region IsDefault
        /// <summary>
        /// Checks only the five basic settings; the advanced ones are checked by IsAdvancedDefault.
        /// </summary>
        public bool IsDefault()
        {
            if (MinGroups != MinGroups.Default) return false;
            if (MaxGroups != MaxGroups.Default) return false;
            if (NumReplications != NumReplications.Default) return false;
            if (MaxIterations != MaxIterations.Default) return false;
            if (ConvergenceLimit != ConvergenceLimit.Default) return false;
            return true;
        }

        /// <summary>
        /// Covers the advanced group, including the enum against BestWorstTaskTypeDefault;
        /// UseScaleConstraints is in neither group, so neither check looks at it.
        /// </summary>
        public bool IsAdvancedDefault()
        {
            if (TaskWeight != TaskWeight.Default) return false;
            if (EstimateNone != EstimateNone.Default) return false;
            if (BestWorstTaskType != BestWorstTaskTypeDefault) return false;
            if (ReportStandardErrors != ReportStandardErrors.Default) return false;
            if (TabulateSolutions != TabulateSolutions.Default) return false;
            if (DisplayRescaledUtils != DisplayRescaledUtils.Default) return false;
            if (RandomSeed != RandomSeed.Default) return false;
            return true;
        }

        /// <summary>
        /// Restores the same five settings that IsDefault checks and leaves the advanced ones
        /// alone.
        /// </summary>
        public void ResetToDefault()
        {
            MinGroups.Value = MinGroups.Default;
            MaxGroups.Value = MaxGroups.Default;
            NumReplications.Value = NumReplications.Default;
            MaxIterations.Value = MaxIterations.Default;
            ConvergenceLimit.Value = ConvergenceLimit.Default;
        }

        /// <summary>
        /// Mirrors IsAdvancedDefault field for field; UseScaleConstraints is left as it is.
        /// </summary>
        public void ResetAdvancedToDefault()
        {
            TaskWeight.Value = TaskWeight.Default;
            EstimateNone.Value = EstimateNone.Default;
            BestWorstTaskType = BestWorstTaskTypeDefault;
            ReportStandardErrors.Value = ReportStandardErrors.Default;
            TabulateSolutions.Value = TabulateSolutions.Default;
            DisplayRescaledUtils.Value = DisplayRescaledUtils.Default;
            RandomSeed.Value = RandomSeed.Default;
        }
        #endregion IsDefault
        #region Equality Members

        /// <summary>
        /// Compares by reflection over the public properties of the runtime type, so a new property
        /// joins the comparison automatically unless its name ends in Default.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If parameter is null, return false.
            var oSettings = obj as CLClassSettings;
            if (oSettings == null)
            {
                return false;
            }

            // PropertyInfo.ToString gives the type and then the name, so EndsWith tests the end of
            // the property name; ElementName has no Value property and is compared with Equals.
            return GetType().GetProperties()
                // Ignore xxxDefault properties.
                .Where(p => !p.ToString().EndsWith("Default"))
                .Aggregate(true, (current, p) =>
                {
                    var oProperty = p.GetValue(oSettings, null);
                    var oProperty1 = p.GetValue(this, null);
                    // Setting objects are compared by their Value, so two separate instances
                    // holding equal values match; other properties, such as the enum, use Equals.
                    // A null property value would throw at GetType.
                    var pp = oProperty.GetType().GetProperty("Value");
                    // & does not short-circuit, so every property is read even after a mismatch;
                    // for example, RandomSeed values 1 and 2 make that step false, and the result
                    // stays false.
                    return current & (pp != null ? pp.GetValue(oProperty, null).Equals(pp.GetValue(oProperty1, null)) : oProperty.Equals(oProperty1));
                });
        }

        /// <summary>
        /// Multiplies the hash codes of the PropertyInfo objects, not of the values, so every
        /// instance of one runtime type gets the same hash, which keeps it consistent with Equals;
        /// the product can overflow and wraps in an unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            return GetType().GetProperties()
                // Ignore xxxDefault properties.
                .Where(p => !p.ToString().EndsWith("Default"))
                .Select(p => p.GetHashCode())
                .Aggregate(101, (i, i1) => i * i1);
        }

        /// <summary>
        /// Lists each non-Default property as Name=value, unwrapping setting objects to their
        /// Value, as in CLClassSettings(MinGroups=2, ...); the order follows GetProperties, which
        /// guarantees none.
        /// </summary>
        public override string ToString()
        {
            return "CLClassSettings(" + string.Join(", ", GetType().GetProperties()
                // Ignore xxxDefault properties.
                .Where(p => !p.ToString().EndsWith("Default"))
                .Select(p =>
                {
                    var oProperty = p.GetValue(this, null);
                    var pp = oProperty.GetType().GetProperty("Value");
                    return p.Name + "=" + (pp != null ? pp.GetValue(oProperty, null) : p.GetValue(this, null));
                })) + ")";
        }
        #endregion

        #region StudyFile Methods
        public override void Load(CStudyFile oStudyFile)
        {
            /*!
             * ALWAYS add to the end 
             * Never remove a line from study file IO. Removing lines can cause
             * the rest of the study file to load incorrectly.
             */
			int version = oStudyFile.Stream.ReadLineInt32();
			// Holds the reader chosen for the version, so the check below runs before any field
			// line is consumed.
			Action<CStudyFile> oAction;
			// When a chosen case leaves this true, ShouldConvert is asked before reading, and a
			// refusal ends the load with StudyConversionCancelException.
			bool bShouldConvert = true;
			switch (version)
			{
                case 1:
				    oAction = ReadStudyFileVersion1;
				    bShouldConvert = false;
				    break;
                case 2:
                    oAction = ReadStudyFileCurrentVersion;
                    bShouldConvert = false;
                    break;
			    default:
				    // An unknown version stops the load and reports the stream's current line.
				    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}

			if (bShouldConvert && !oStudyFile.ShouldConvert())
			    throw new StudyConversionCancelException("The study load has been canceled.");

			// Perform desired conversion
			oAction(oStudyFile);
        }

        /// <summary>
        /// Writes the version and then one line per field; the order must match
        /// ReadStudyFileCurrentVersion line for line, and new fields go at the end, as the rule in
        /// Load requires.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine( CurrentVersion );
            oStudyFile.Stream.WriteLine( MinGroups );
            oStudyFile.Stream.WriteLine( MaxGroups );
            oStudyFile.Stream.WriteLine( NumReplications );
            oStudyFile.Stream.WriteLine( MaxIterations );
            // Formats with the invariant culture to ten decimals, then trims trailing zeros and
            // then the separator: 0.01 gives 0.0100000000 and then 0.01, and 1 gives 1.0000000000,
            // then 1., then 1.
            oStudyFile.Stream.WriteLine( ConvergenceLimit.Value.ToString( "F10",
                System.Globalization.CultureInfo.InvariantCulture ).TrimEnd( new[] { '0' } ).TrimEnd(
                new[] {System.Globalization.CultureInfo.InvariantCulture.NumberFormat.CurrencyDecimalSeparator[0]} ) );
            oStudyFile.Stream.WriteLine( TaskWeight );
            oStudyFile.Stream.WriteLine( EstimateNone );
            // The enum is saved as its integer, which matches the int read and cast in both
            // readers.
            oStudyFile.Stream.WriteLine( (int)BestWorstTaskType );
            oStudyFile.Stream.WriteLine( ReportStandardErrors );
            oStudyFile.Stream.WriteLine( TabulateSolutions );
            oStudyFile.Stream.WriteLine( DisplayRescaledUtils );
            oStudyFile.Stream.WriteLine( RandomSeed );
            oStudyFile.Stream.WriteLine( UseScaleConstraints );
        }

        /// <summary>
        /// Reads the thirteen fields in exactly the order Save writes them.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            MinGroups.Value = oStudyFile.Stream.ReadLineInt32();
            MaxGroups.Value = oStudyFile.Stream.ReadLineInt32();
            NumReplications.Value = oStudyFile.Stream.ReadLineInt32();
            MaxIterations.Value = oStudyFile.Stream.ReadLineInt32();
            ConvergenceLimit.Value = oStudyFile.Stream.ReadLineDouble();
            TaskWeight.Value = oStudyFile.Stream.ReadLineDouble();
            EstimateNone.Value = oStudyFile.Stream.ReadLineBoolean();
            BestWorstTaskType = (BestWorstBuildOptions)oStudyFile.Stream.ReadLineInt32();
            ReportStandardErrors.Value = oStudyFile.Stream.ReadLineBoolean();
            TabulateSolutions.Value = oStudyFile.Stream.ReadLineBoolean();
            DisplayRescaledUtils.Value = oStudyFile.Stream.ReadLineBoolean();
            RandomSeed.Value = oStudyFile.Stream.ReadLineInt32();
            UseScaleConstraints.Value = oStudyFile.Stream.ReadLineBoolean();
        }

        /// <summary>
        /// Reads in the original study file format and applies any necessary conversions.
        /// Version 1 of the study file format.
        /// </summary>
        /// <param name="oStudyFile">The study file that is currently being read.</param>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // Same order as the current reader without its last line, so UseScaleConstraints keeps
            // whatever value it already had.
            MinGroups.Value = oStudyFile.Stream.ReadLineInt32();
            MaxGroups.Value = oStudyFile.Stream.ReadLineInt32();
            NumReplications.Value = oStudyFile.Stream.ReadLineInt32();
            MaxIterations.Value = oStudyFile.Stream.ReadLineInt32();
            ConvergenceLimit.Value = oStudyFile.Stream.ReadLineDouble();
            TaskWeight.Value = oStudyFile.Stream.ReadLineDouble();
            EstimateNone.Value = oStudyFile.Stream.ReadLineBoolean();
            BestWorstTaskType = (BestWorstBuildOptions)oStudyFile.Stream.ReadLineInt32();
            ReportStandardErrors.Value = oStudyFile.Stream.ReadLineBoolean();
            TabulateSolutions.Value = oStudyFile.Stream.ReadLineBoolean();
            DisplayRescaledUtils.Value = oStudyFile.Stream.ReadLineBoolean();
            RandomSeed.Value = oStudyFile.Stream.ReadLineInt32();
        }
        #endregion StudyFile Methods

        #region ISupportErrorQueries Members

        /// <summary>
        /// Collects problems without stopping at the first, so one call can report several; range
        /// checks use each setting's IsValid, Min and Max.
        /// </summary>
        public IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            var errors = new ErrorQueryList();
            if (!MinGroups.IsValid) errors.Add(string.Format("Error: The 'Minimum number of groups' ({0}) must be between {1} and {2}.", MinGroups.Value, MinGroups.Min, MinGroups.Max));
            if (!MaxGroups.IsValid) errors.Add(string.Format("Error: The 'Maximum number of groups' ({0}) must be between {1} and {2}.", MaxGroups.Value, MaxGroups.Min, MaxGroups.Max));
            // Runs even when either bound is out of range, so MinGroups 6 with MaxGroups 5 adds
            // this error on top of any range errors.
            if (MaxGroups.Value < MinGroups.Value) errors.Add(string.Format("Error: The 'Maximum number of groups' ({0}) must be greater than or equal to the 'Minimum number of groups' ({1}).", MaxGroups.Value, MinGroups.Value));
            if (!NumReplications.IsValid) errors.Add(string.Format("Error: The 'Number of replications for each solution' ({0}) must be between {1} and {2}.", NumReplications.Value, NumReplications.Min, NumReplications.Max));
            if (!MaxIterations.IsValid) errors.Add(string.Format("Error: The 'Maximum number of iterations' ({0}) must be between {1} and {2}.", MaxIterations.Value, MaxIterations.Min, MaxIterations.Max));
            if (!ConvergenceLimit.IsValid) errors.Add(string.Format("Error: The 'Convergence limit for log likelihood' ({0}) must be between {1} and {2}.", ConvergenceLimit.Value, ConvergenceLimit.Min, ConvergenceLimit.Max));
            // The else branch means an out-of-range weight gets only the error, while a valid
            // weight other than exactly 1 gets the warning instead.
            if (!TaskWeight.IsValid)
                errors.Add ( "Error: The 'Total task weight' ({0}) must be between {1} and {2}.",
                    new object[] {TaskWeight.Value, TaskWeight.Min, TaskWeight.Max} );
            else if (TaskWeight.Value != 1)
                errors.Add ( ErrorQueryType.Warning,
                    "Warning: The 'Total task weight' ({0}) should be 1.0 if the data are discrete choice.",
                    new object[] {TaskWeight.Value} );
            // Only the range is checked here; any valid seed, including 0, passes.
            if (!RandomSeed.IsValid)
                errors.Add ( "Error: The 'Random seed' ({0}) must be between {1} and {2}.",
                    new object[] {RandomSeed.Value, RandomSeed.Min, RandomSeed.Max} );
            return errors;
        }

        #endregion
    }
}
