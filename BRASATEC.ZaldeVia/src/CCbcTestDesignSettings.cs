using System;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Settings of a CBC exercise's design test: the effects (main effects and interactions) the test estimates
    /// and whether it reports the two-way (joint) level frequencies. Stored in the study file as a version line
    /// followed by the settings, like CAcbcTestDesignSettings.
    /// </summary>
    [Serializable]
    public class CCbcTestDesignSettings : StorableModel<CCbcTestDesignSettings>
    {
        private const int CurrentVersion = 2;

        public CEffects Effects { get; set; }

        public bool TwoWayFrequencies { get; set; }

        /// <summary>
        /// The advanced test estimates the effects from simulated (random) answers of NumResps
        /// respondents to the design, PercentNone percent of them choosing the none option where
        /// there is one, and reports their standard errors.
        /// </summary>
        public bool AdvancedTest { get; set; }

        public int NumResps { get; set; }

        public int PercentNone { get; set; }

        public CCbcTestDesignSettings()
        {
            Effects = new CEffects();
            TwoWayFrequencies = false;
            AdvancedTest = false;
            NumResps = 300;
            PercentNone = 15;
        }

        public CCbcTestDesignSettings(SerializationInfo info, StreamingContext context)
        {
            Effects = (CEffects)info.GetValue("Effects", typeof(CEffects));
            TwoWayFrequencies = info.GetBoolean("TwoWayFrequencies");
            AdvancedTest = info.GetBoolean("AdvancedTest");
            NumResps = info.GetInt32("NumResps");
            PercentNone = info.GetInt32("PercentNone");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Effects", Effects);
            info.AddValue("TwoWayFrequencies", TwoWayFrequencies);
            info.AddValue("AdvancedTest", AdvancedTest);
            info.AddValue("NumResps", NumResps);
            info.AddValue("PercentNone", PercentNone);
        }

        public override void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            if (lVersion < 1 || lVersion > CurrentVersion)
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            TwoWayFrequencies = oStudyFile.Stream.ReadLineBoolean();
            Effects.Load(oStudyFile);
            // Version 1 files end here and keep the constructor's advanced test defaults.
            if (lVersion >= 2)
            {
                AdvancedTest = oStudyFile.Stream.ReadLineBoolean();
                NumResps = oStudyFile.Stream.ReadLineInt32();
                PercentNone = oStudyFile.Stream.ReadLineInt32();
            }
        }

        public override void Save(CStudyFile oStudyFile)
        {
            // The order must match Load: version, two-way frequencies, effects, advanced test.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(TwoWayFrequencies);
            Effects.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(AdvancedTest);
            oStudyFile.Stream.WriteLine(NumResps);
            oStudyFile.Stream.WriteLine(PercentNone);
        }

        public override CCbcTestDesignSettings Clone()
        {
            return new CCbcTestDesignSettings
            {
                Effects = Effects.Clone(),
                TwoWayFrequencies = TwoWayFrequencies,
                AdvancedTest = AdvancedTest,
                NumResps = NumResps,
                PercentNone = PercentNone
            };
        }
    }
}
