/*
 * Holds the settings for a CBC counts report: banners, best/worst task type, levels of analysis
 * and precision. It persists them in two ways, a versioned line-based study file format through
 * Save and Load, and .NET serialization through GetObjectData and the serialization constructor.
 * Save writes version 2 and then the fields in a fixed order, and ReadStudyFileCurrentVersion
 * reads them back in that same order. A version 1 study file is loaded only after the study file
 * agrees to convert it.
 */
using BRASATEC.Analysis.CBC;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CCbcCountsReportSettings : StorableModel<CCbcCountsReportSettings>
    {
        /// <summary>
        /// Save writes this number first and Load dispatches on it, so any change to the Save
        /// layout needs a matching reader case.
        /// </summary>
        private const int CurrentVersion = 2;
        public List<string> Banners { get; set; }
        public BestWorstBuildOptions BestWorstTaskType { get; set; }
        public CLongArray LevelsOfAnalysis
        {
            get
            {
                // Every read sorts the stored array in place, so callers always get ascending
                // levels.
                m_aLevelsOfAnalysis.Sort(ESortOrder.Enum.ASCENDING);
                return m_aLevelsOfAnalysis;
            }
            set { m_aLevelsOfAnalysis = value; }
        }

        public int Precision { get; set; }

        private CLongArray m_aLevelsOfAnalysis;

        public CCbcCountsReportSettings()
        {
            BestWorstTaskType = BestWorstBuildOptions.NO_BEST_WORST;
            Banners = new List<string>();
            LevelsOfAnalysis = new CLongArray();
            LevelsOfAnalysis.Add(1);
            LevelsOfAnalysis.Add(2);
            Precision = 3;
        }

        /// <summary>
        /// Keys match those written by GetObjectData.
        /// </summary>
        public CCbcCountsReportSettings(SerializationInfo info, StreamingContext context)
        {
            BestWorstTaskType = (BestWorstBuildOptions)info.GetValue("BestWorstTaskType", typeof(BestWorstBuildOptions));
            Banners = (List<string>)info.GetValue("Banners", typeof(List<string>));
            LevelsOfAnalysis = (CLongArray)info.GetValue("LevelsOfAnalysis", typeof(CLongArray));
            Precision = info.GetInt32("Precision");
        }


        private void ObjectInvariant() { }

        public override void Load(CStudyFile oStudyFile)
        {
            int iVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> loaderAction;
            bool buyerCheck = true;

            switch (iVersion)
            {
                case 1: loaderAction = ReadStudyFileVersion1; break;
                case 2: loaderAction = ReadStudyFileCurrentVersion; buyerCheck = false; break;
                default:
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // Only version 1 asks ShouldConvert. A refusal throws before any field is read,
            // leaving the current values unchanged.
            if (buyerCheck && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            loaderAction(oStudyFile);
        }

        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLineList(Banners);
            LevelsOfAnalysis.Save(oStudyFile);
            oStudyFile.Stream.WriteLine((int)BestWorstTaskType);
            oStudyFile.Stream.WriteLine(Precision);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("BestWorstTaskType", BestWorstTaskType);
            info.AddValue("Banners", Banners);
            info.AddValue("LevelsOfAnalysis", LevelsOfAnalysis);
            info.AddValue("Precision", Precision);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // Must read fields in exactly the order that Save writes them.
            Banners = oStudyFile.Stream.ReadLineList();
            LevelsOfAnalysis.Load(oStudyFile);
            BestWorstTaskType = (BestWorstBuildOptions)oStudyFile.Stream.ReadLineInt32();
            Precision = oStudyFile.Stream.ReadLineInt32();
        }

        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // A non-blank filter question text becomes a banner; best/worst type and precision
            // keep whatever values the instance already has.
            string strFilterQuestionText = oStudyFile.Stream.ReadLine();
            if (!String.IsNullOrWhiteSpace(strFilterQuestionText))
            {
                Banners.Add(strFilterQuestionText);
            }
            LevelsOfAnalysis.Load(oStudyFile);
        }

        public override CCbcCountsReportSettings Clone()
        {
            // The new list and the cloned levels keep later edits to the copy from reaching the
            // original, and the initializer overwrites the constructor's defaults.
            return new CCbcCountsReportSettings
            {
                Banners = new List<string>(Banners),
                LevelsOfAnalysis = LevelsOfAnalysis.Clone(),
                BestWorstTaskType = BestWorstTaskType,
                Precision = Precision,
            };
        }
    }
}
