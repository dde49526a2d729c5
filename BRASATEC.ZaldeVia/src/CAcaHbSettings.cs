/*
 * Holds the settings for a hierarchical Bayes fit: the fit model, burn-in iteration and draw
 * counts, a random seed, and the list of unconstrained attribute indices. Load and Save read and
 * write these as lines of a study file, behind a leading version number; binary serialization and
 * Clone carry the same five values. The constrained set is never stored. GetConstrainedAtts
 * derives it as the complement of UnconstrainedAtts over the attribute manager's count, and
 * SetConstrainedAtts stores the complement of a given constrained list.
 */
using System;
using System.IO;
using System.Drawing.Design;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable()]
    public class CAcaHbSettings : ICloneable<CAcaHbSettings>, IPersistant, ISerializable
    {
        private const int CurrentVersion = 1;

        public void Load(CStudyFile oStudyFile)
        {
            // The first line is the version number that Save writes; any value other than 1 throws
            // and leaves the object unchanged.
            int iVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> load;
            bool isCurrentVersion = true;
            switch (iVersion)
            {
                case 1:
                    load = ReadStudyFileCurrentVersion;
                    isCurrentVersion = false;
                    break;
                default:
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (isCurrentVersion && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");

            load(oStudyFile);
        }

        public void Save(CStudyFile oStudyFile)
        {
            // always save the latest version
            oStudyFile.Stream.WriteLine(1);
            // The enum is written as its integer value, and ReadStudyFileCurrentVersion parses
            // that text back with Enum.Parse, which accepts numeric strings. The write order here
            // must match the read order there line for line.
            oStudyFile.Stream.WriteLine((int)FitModel);
            oStudyFile.Stream.WriteLine(NumBurnInIters);
            oStudyFile.Stream.WriteLine(NumDraws);
            oStudyFile.Stream.WriteLine(RandomStartingSeed);
            UnconstrainedAtts.Save(oStudyFile);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // Fields are read in exactly the order Save writes them after the version line, ending
            // with the attribute list's own Load.
            FitModel = (EAcaHbFitModel.Enum)Enum.Parse(typeof(EAcaHbFitModel.Enum), oStudyFile.Stream.ReadLine());
            NumBurnInIters = oStudyFile.Stream.ReadLineInt32();
            NumDraws = oStudyFile.Stream.ReadLineInt32();
            RandomStartingSeed = oStudyFile.Stream.ReadLineInt32();
            UnconstrainedAtts.Load(oStudyFile);
        }

        /// <summary>
        /// The attributes that are unconstrained in the fit. The constraints are determined as the
        /// complement set of attributes in the study.
        /// </summary>
        public CLongArray UnconstrainedAtts
        {
            get;
            set;
        }

        /// <summary>
        /// How to fit the data.
        /// </summary>
        public EAcaHbFitModel.Enum FitModel
        {
            get;
            set;
        }

        /// <summary>
        /// The number of burn-in iterations.
        /// </summary>
        public int NumBurnInIters
        {
            get;
            set;
        }

        /// <summary>
        /// The number of draws.
        /// </summary>
        public int NumDraws
        {
            get;
            set;
        }

        /// <summary>
        /// The random starting seed.
        /// </summary>
        public int RandomStartingSeed
        {
            get;
            set;
        }

        #region ICloneable

        public CAcaHbSettings Clone()
        {
            // UnconstrainedAtts is cloned rather than assigned, so the copy does not hold the same
            // list object as the original.
            return new CAcaHbSettings
                       {
                           UnconstrainedAtts = UnconstrainedAtts.Clone(),
                           FitModel = FitModel,
                           NumBurnInIters = NumBurnInIters,
                           NumDraws = NumDraws,
                           RandomStartingSeed = RandomStartingSeed
                       };
        }

        object System.ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        /// <summary>
        /// Expects UnconstrainedAtts in ascending order, because each attribute index is compared
        /// only with the current list entry. Example: with 5 attributes and UnconstrainedAtts
        /// {1,3}, 0 is added, 1 matches and moves to 3, 2 is added, 3 matches and the index stays
        /// on the last entry, and 4 is added, giving {0,2,4}.
        /// </summary>
        public CLongArray GetConstrainedAtts(CAttributeManager oAttMgr)
        {
            int count = oAttMgr.Count;
            CLongArray constrainedAtts = new CLongArray();

            // Special case, this means everything is constrained.
            if (UnconstrainedAtts.Count == 0)
            {
                for (int i = 0; i < count; i++)
                {
                    constrainedAtts.Add(i);
                }
            }
            else
            {
                // Once the last unconstrained entry has been matched, index stays on it, so every
                // later attribute fails the comparison and is added as constrained.
                int index = 0;
                // Iterate over all attributes.
                for (int i = 0; i < count; i++)
                {
                    // If it is not unconstrained, add it to the constrained list.
                    if (UnconstrainedAtts[index] == i)
                    {
                        // Advance the unconstrained list until the end is reached.
                        if (index < UnconstrainedAtts.Count - 1)
                            ++index;
                    }
                    else
                    {
                        constrainedAtts.Add(i);
                    }
                }
            }

            return constrainedAtts;
        }

        /// <summary>
        /// This is the inverse of GetConstrainedAtts, with the same single-pass walk, so oAtts must
        /// also be in ascending order. Passing every attribute as constrained leaves
        /// UnconstrainedAtts empty, which GetConstrainedAtts reads back as all constrained.
        /// </summary>
        public void SetConstrainedAtts(CLongArray oAtts, CAttributeManager oAttMgr)
        {
            int count = oAttMgr.Count;
            UnconstrainedAtts = new CLongArray();

            // Special case, this means nothing is constrained.
            if (oAtts.Count == 0)
            {
                // An empty constrained list is stored as every index from 0 to count-1, because an
                // empty UnconstrainedAtts would instead mean everything is constrained.
                for (int i = 0; i < count; i++)
                {
                    UnconstrainedAtts.Add(i);
                }
            }
            else
            {
                int index = 0;
                // Iterate over all attributes.
                for (int i = 0; i < count; i++)
                {
                    // If it is a constrained attribute, don't add it to unconstrained.
                    if (oAtts[index] == i)
                    {
                        // Advance the constrained list until the end is reached.
                        if (index < oAtts.Count - 1)
                            ++index;
                    }
                    else
                    {
                        UnconstrainedAtts.Add(i);
                    }
                }
            }
        }

        public CAcaHbSettings()
        {
            // With this empty list, GetConstrainedAtts treats every attribute as constrained until
            // the list is set.
            UnconstrainedAtts = new CLongArray();
            FitModel = EAcaHbFitModel.Enum.PAIRS;
            NumBurnInIters = 10000;
            NumDraws = 10000;
            RandomStartingSeed = 1;
        }

        /// <summary>
        /// Called by the serialization formatter. The key names must match those written in
        /// GetObjectData.
        /// </summary>
        public CAcaHbSettings(SerializationInfo info, StreamingContext context)
        {
            UnconstrainedAtts = (CLongArray)info.GetValue("UnconstrainedAtts", typeof(CLongArray));
            FitModel = (EAcaHbFitModel.Enum)info.GetValue("FitModel", typeof(EAcaHbFitModel.Enum));
            NumBurnInIters = info.GetInt32("NumBurnInIters");
            NumDraws = info.GetInt32("NumDraws");
            RandomStartingSeed = info.GetInt32("RandomStartingSeed");
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("UnconstrainedAtts", UnconstrainedAtts);
            info.AddValue("FitModel", FitModel);
            info.AddValue("NumBurnInIters", NumBurnInIters);
            info.AddValue("NumDraws", NumDraws);
            info.AddValue("RandomStartingSeed", RandomStartingSeed);
        }
    }
}
