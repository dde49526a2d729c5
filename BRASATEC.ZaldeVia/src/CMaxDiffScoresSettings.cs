/*
 * Holds the numeric sampler settings (prior variance, burn-in iteration count, draw count, prior
 * degrees of freedom, starting seed) and a constraint tuple array, and round-trips them through a
 * study file. The constructor calls RestoreDefaults, so each new instance starts at the defaults
 * and IsDefaults is true until a value changes. Load reads a version line and accepts only version
 * 1, then ReadStudyFileCurrentVersion reads the fields in the order Save writes them.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    public class CMaxDiffScoresSettings
    {
        private const int m_lCurrentVersion = 1;

        public CMaxDiffScoresSettings()
        {
            this.RestoreDefaults();
        }

        public void Load(CStudyFile oStudyFile)
        {
            // The first line of the block is the format version; any value other than 1 stops the
            // load with an exception that cites the stream's current line.
            int lVersionID = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oLoad = null;
            bool bAskConvert = true;

            if (lVersionID == 1)
            {
                oLoad = this.ReadStudyFileCurrentVersion;
                bAskConvert = false;
            }
            else
            {
                throw new Exception(
                    string.Format("Invalid study file version on line {0}.",
                                  oStudyFile.Stream.Line)
                    );
            }
            // Conversion is offered only for versions that set bAskConvert; if the user declines,
            // the load aborts with StudyConversionCancelException.
            if (bAskConvert && (oStudyFile.ShouldConvert() == false))
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }
            if (oLoad != null)
            {
                oLoad(oStudyFile);
            }
        }

        public void Save(CStudyFile oStudyFile)
        {
            // Writes the version first, then the five scalars and the constraints, one per line;
            // ReadStudyFileCurrentVersion reads them back in this same order, so reordering either
            // side breaks existing files.
            oStudyFile.Stream.WriteLine(1.ToString());
            oStudyFile.Stream.WriteLine(this.PriorVariance);
            oStudyFile.Stream.WriteLine(this.NumBurnInIters);
            oStudyFile.Stream.WriteLine(this.NumDraws);
            oStudyFile.Stream.WriteLine(this.PriorDegreesOfFreedom);
            oStudyFile.Stream.WriteLine(this.RandomStartingSeed);
            this.Constraints.Save(oStudyFile);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            this.PriorVariance = oStudyFile.Stream.ReadLineDouble();
            this.NumBurnInIters = oStudyFile.Stream.ReadLineInt32();
            this.NumDraws = oStudyFile.Stream.ReadLineInt32();
            this.PriorDegreesOfFreedom = oStudyFile.Stream.ReadLineInt32();
            this.RandomStartingSeed = oStudyFile.Stream.ReadLineInt32();
            this.Constraints.Load(oStudyFile);
        }

        public CTupleArray Constraints { get; set; }
        public int NumBurnInIters { get; set; }
        /// <summary>
        /// The Default members are public instance fields read only by IsDefaults; RestoreDefaults
        /// assigns its own literals, which equal these values.
        /// </summary>
        public int NumBurnInItersDefault = 20000;
        public int NumDraws { get; set; }
        public int NumDrawsDefault = 10000;
        public int PriorDegreesOfFreedom { get; set; }
        public int PriorDegreesOfFreedomDefault = 5;
        public double PriorVariance { get; set; }
        public double PriorVarianceDefault = 1;
        public int RandomStartingSeed { get; set; }
        public int RandomStartingSeedDefault = 1;

        /// <summary>
        /// The object initializer runs after the constructor's RestoreDefaults, so every default is
        /// overwritten; Constraints comes from CTupleArray.Clone instead of sharing this instance's
        /// reference.
        /// </summary>
        public CMaxDiffScoresSettings Clone()
        {
            return new CMaxDiffScoresSettings()
            {
                PriorVariance = this.PriorVariance,
                NumBurnInIters = this.NumBurnInIters,
                NumDraws = this.NumDraws,
                PriorDegreesOfFreedom = this.PriorDegreesOfFreedom,
                RandomStartingSeed = this.RandomStartingSeed,
                Constraints = this.Constraints.Clone()
            };
        }

        public bool IsDefaults()
        {
            // PriorVariance is compared with exact double equality, so only a value exactly equal
            // to PriorVarianceDefault counts as default; a single constraint is enough to make the
            // result false.
            bool result = (this.Constraints.Count == 0) && (this.NumBurnInIters == this.NumBurnInItersDefault)
                && (this.NumDraws == this.NumDrawsDefault) && (this.PriorDegreesOfFreedom == this.PriorDegreesOfFreedomDefault)
                && (this.PriorVariance == this.PriorVarianceDefault) && (this.RandomStartingSeed == this.RandomStartingSeedDefault);
            return result;
        }

        public void RestoreDefaults()
        {
            this.PriorVariance = 1.0;
            this.NumBurnInIters = 20000;
            this.NumDraws = 10000;
            this.PriorDegreesOfFreedom = 5;
            this.RandomStartingSeed = 1;
            // A new empty CTupleArray replaces the old one, so Constraints.Count is 0 and
            // IsDefaults can return true.
            this.Constraints = new CTupleArray();
        }
    }
}
