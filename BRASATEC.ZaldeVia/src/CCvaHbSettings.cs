using System;
using System.Data;
using System.Runtime.Serialization;
using BRASATEC.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Estimation settings for a CVA HB run. The study file stores them as one value per line, and
    /// the same fields go through binary serialization by name.
    /// </summary>
    [Serializable]
    public class CCvaHbSettings : StorableModel<CCvaHbSettings>
    {
        /// <summary>
        /// This is the version that Save writes as its first line. Load accepts only version 1, so
        /// raising this needs a matching reader branch.
        /// </summary>
        const int CurrentVersion = 1;

        /// <summary>
        /// Gets or sets the number of burn in iterations.
        /// </summary>
        /// <value>The number of burn in iterations.</value>
        public int NumBurnInIters { get; set; }
        /// <summary>
        /// Gets or sets the number draws.
        /// </summary>
        /// <value>The number draws.</value>
        public int NumDraws { get; set; }
        /// <summary>
        /// Gets or sets the prior degrees of freedom.
        /// </summary>
        /// <value>The prior degrees of freedom.</value>
        public int PriorDegreesOfFreedom { get; set; }
        /// <summary>
        /// Gets or sets the prior variance.
        /// </summary>
        /// <value>The prior variance.</value>
        public double PriorVariance { get; set; }
        /// <summary>
        /// Gets or sets the random starting seed.
        /// </summary>
        /// <value>The random starting seed.</value>
        public int RandomStartingSeed { get; set; }

        /// <summary>
        /// Reads the version line first. Only version 1 is recognised. Any other value throws,
        /// naming the stream line, before any field is read.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            var nVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> act;

            bool bConvert = true;
            if (nVersion == 1)
            {
                act = this.ReadStudyFileCurrentVersion;
                bConvert = false;
            }
            else
            {
                //invalid version
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            //If the version isn't the current version, ask if the file should be visibly converted.
            if (bConvert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            //Convert the file
            act(oStudyFile);
        }

        public override void Save(CStudyFile oStudyFile)
        {
            // The field order here must match ReadStudyFileCurrentVersion exactly. PriorVariance
            // comes first, ahead of the iteration counts, and reordering either side shifts every
            // later value.
            oStudyFile.Stream.WriteLine(1);
            oStudyFile.Stream.WriteLine(PriorVariance);
            oStudyFile.Stream.WriteLine(NumBurnInIters);
            oStudyFile.Stream.WriteLine(NumDraws);
            oStudyFile.Stream.WriteLine(PriorDegreesOfFreedom);
            oStudyFile.Stream.WriteLine(RandomStartingSeed);
        }

        #region ISerializable overrides

        /// <summary>
        /// Adds the values of the object to the info
        /// </summary>
        /// <param name="info">the info to add the values to</param>
        /// <param name="context">the context for the serialized information</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The key names must stay in step with the deserialization constructor, which reads
            // the same five keys. Renaming one breaks streams that were already serialized.
            info.AddValue("PriorVariance", PriorVariance);
            info.AddValue("NumBurnInIters", NumBurnInIters);
            info.AddValue("NumDraws", NumDraws);
            info.AddValue("PriorDegreesOfFreedom", PriorDegreesOfFreedom);
            info.AddValue("RandomStartingSeed", RandomStartingSeed);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the fields in the order that Save wrote them. The version line has already been
        /// consumed by Load.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            PriorVariance = oStudyFile.Stream.ReadLineDouble();
            NumBurnInIters = oStudyFile.Stream.ReadLineInt32();
            NumDraws = oStudyFile.Stream.ReadLineInt32();
            PriorDegreesOfFreedom = oStudyFile.Stream.ReadLineInt32();
            RandomStartingSeed = oStudyFile.Stream.ReadLineInt32();
        }

        #endregion

        #region Public Methods

        public override CCvaHbSettings Clone()
        {
            return new CCvaHbSettings
            {
                NumBurnInIters = this.NumBurnInIters,
                NumDraws = this.NumDraws,
                PriorDegreesOfFreedom = this.PriorDegreesOfFreedom,
                PriorVariance = this.PriorVariance,
                RandomStartingSeed = this.RandomStartingSeed
            };
        }

        #endregion

        /// <summary>
        /// Defaults for a new study: prior variance 2, 10000 burn-in iterations, 10000 draws, 5
        /// prior degrees of freedom and seed 1.
        /// </summary>
        public CCvaHbSettings()
        {
            this.PriorVariance = 2;
            this.NumBurnInIters = 10000;
            this.NumDraws = 10000;
            this.PriorDegreesOfFreedom = 5;
            this.RandomStartingSeed = 1;
        }

        /// <summary>
        /// Deserialization constructor. A missing key makes the SerializationInfo getter throw, so
        /// there are no defaults here.
        /// </summary>
        public CCvaHbSettings(SerializationInfo info, StreamingContext context)
        {
            this.PriorVariance = info.GetDouble("PriorVariance");
            this.NumBurnInIters = info.GetInt32("NumBurnInIters");
            this.NumDraws = info.GetInt32("NumDraws");
            this.PriorDegreesOfFreedom = info.GetInt32("PriorDegreesOfFreedom");
            this.RandomStartingSeed = info.GetInt32("RandomStartingSeed");
        }
    }
}
