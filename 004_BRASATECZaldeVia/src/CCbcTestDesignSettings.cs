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
        private const int CurrentVersion = 1;

        public CEffects Effects { get; set; }

        public bool TwoWayFrequencies { get; set; }

        public CCbcTestDesignSettings()
        {
            Effects = new CEffects();
            TwoWayFrequencies = false;
        }

        public CCbcTestDesignSettings(SerializationInfo info, StreamingContext context)
        {
            Effects = (CEffects)info.GetValue("Effects", typeof(CEffects));
            TwoWayFrequencies = info.GetBoolean("TwoWayFrequencies");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Effects", Effects);
            info.AddValue("TwoWayFrequencies", TwoWayFrequencies);
        }

        public override void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            if (lVersion != CurrentVersion)
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            TwoWayFrequencies = oStudyFile.Stream.ReadLineBoolean();
            Effects.Load(oStudyFile);
        }

        public override void Save(CStudyFile oStudyFile)
        {
            // The order must match Load: version, two-way frequencies, effects.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(TwoWayFrequencies);
            Effects.Save(oStudyFile);
        }

        public override CCbcTestDesignSettings Clone()
        {
            return new CCbcTestDesignSettings
            {
                Effects = Effects.Clone(),
                TwoWayFrequencies = TwoWayFrequencies
            };
        }
    }
}
