/*
 * A settings object for ACBC analyses starts from the defaults set in its constructor. It is then
 * read or written either as study-file lines (Load and Save, with a version line first) or through
 * the serialization constructor and GetObjectData, under fixed key names. Clone gives an
 * independent copy with its own lists and sub-settings. CreateReportAttributeTable joins the
 * exercise's attribute list with the coding and values held here into the table the report writers
 * use. ConvertPwdFieldNames runs after a study conversion to swap placeholder field names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Settings of the analyses of one ACBC exercise, held like CAcaExerciseAna and CCbcExerciseAna: the
    /// respondent numbering and filter, which sections of the survey the analyses use (BYO, with the attributes
    /// left out of it; screeners; tournament), the coding of each attribute (AttListAnaManager), the summed
    /// price rescaling of the .cho export, and the settings of the counts report, HB, monotone regression and
    /// none-threshold analyses. They are written to the study file as versioned text lines and through
    /// ISerializable.
    /// </summary>
    [Serializable]
    public class CAcbcExerciseAna : IExerciseAna, ICloneable<CAcbcExerciseAna>, ICloneable, IPersistant, ISerializable
    {
        /// <summary>
        /// Load accepts only this version, so Save, Load and this number change together.
        /// </summary>
        private const int CurrentVersion = 1;

        public int ExerciseId { get; set; }

        public ERespondentNumbering.Enum RespNumbering { get; set; }

        /// <summary>The field holding the respondent number when RespNumbering is OTHER.</summary>
        public string RespNumVar { get; set; }

        public List<string> RespFilter { get; set; }

        public bool IncludeByo { get; set; }

        /// <summary>Attribute list indexes of the attributes whose BYO answers the analyses leave out.</summary>
        public CLongArray ByoExcludedAtts { get; set; }

        public bool IncludeScreener { get; set; }

        public bool IncludeTournament { get; set; }

        /// <summary>The factor the .cho export divides summed prices by.</summary>
        public double SummedPriceRescale { get; set; }

        public CAttListAnaManager AttListAnaManager { get; set; }

        public CAcbcCountsReportSettings AcbcCountsReportSettings { get; set; }

        public CAcbcHbSettings AcbcHbSettings { get; set; }

        public CAcbcMonoRegSettings AcbcMonoRegSettings { get; set; }

        public CAcbcNoneThresholdSettings AcbcNoneThresholdSettings { get; set; }

        /// <summary>
        /// New analyses use internal numbering, every respondent, all three sections and no rescaling.
        /// </summary>
        public CAcbcExerciseAna()
        {
            ExerciseId = 0;
            RespNumbering = ERespondentNumbering.Enum.INTERNAL;
            RespNumVar = "";
            RespFilter = new List<string>();
            IncludeByo = true;
            ByoExcludedAtts = new CLongArray();
            IncludeScreener = true;
            IncludeTournament = true;
            SummedPriceRescale = 1.0;
            AttListAnaManager = new CAttListAnaManager();
            AcbcCountsReportSettings = new CAcbcCountsReportSettings();
            AcbcHbSettings = new CAcbcHbSettings();
            AcbcMonoRegSettings = new CAcbcMonoRegSettings();
            AcbcNoneThresholdSettings = new CAcbcNoneThresholdSettings();
        }

        /// <summary>
        /// Reads the same keys GetObjectData writes. GetValue throws SerializationException when a
        /// key is missing, so renaming a key on one side alone breaks reading.
        /// </summary>
        public CAcbcExerciseAna(SerializationInfo info, StreamingContext context)
        {
            ExerciseId = info.GetInt32("ExerciseId");
            RespNumbering = (ERespondentNumbering.Enum)info.GetValue("RespNumbering", typeof(ERespondentNumbering.Enum));
            RespNumVar = info.GetString("RespNumVar");
            RespFilter = (List<string>)info.GetValue("RespFilter", typeof(List<string>));
            IncludeByo = info.GetBoolean("IncludeByo");
            ByoExcludedAtts = (CLongArray)info.GetValue("ByoExcludedAtts", typeof(CLongArray));
            IncludeScreener = info.GetBoolean("IncludeScreener");
            IncludeTournament = info.GetBoolean("IncludeTournament");
            SummedPriceRescale = info.GetDouble("SummedPriceRescale");
            AttListAnaManager = (CAttListAnaManager)info.GetValue("AttListAnaManager", typeof(CAttListAnaManager));
            AcbcCountsReportSettings = (CAcbcCountsReportSettings)info.GetValue("AcbcCountsReportSettings", typeof(CAcbcCountsReportSettings));
            AcbcHbSettings = (CAcbcHbSettings)info.GetValue("AcbcHbSettings", typeof(CAcbcHbSettings));
            AcbcMonoRegSettings = (CAcbcMonoRegSettings)info.GetValue("AcbcMonoRegSettings", typeof(CAcbcMonoRegSettings));
            AcbcNoneThresholdSettings = (CAcbcNoneThresholdSettings)info.GetValue("AcbcNoneThresholdSettings", typeof(CAcbcNoneThresholdSettings));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ExerciseId", ExerciseId);
            info.AddValue("RespNumbering", RespNumbering);
            info.AddValue("RespNumVar", RespNumVar);
            info.AddValue("RespFilter", RespFilter);
            info.AddValue("IncludeByo", IncludeByo);
            info.AddValue("ByoExcludedAtts", ByoExcludedAtts);
            info.AddValue("IncludeScreener", IncludeScreener);
            info.AddValue("IncludeTournament", IncludeTournament);
            info.AddValue("SummedPriceRescale", SummedPriceRescale);
            info.AddValue("AttListAnaManager", AttListAnaManager);
            info.AddValue("AcbcCountsReportSettings", AcbcCountsReportSettings);
            info.AddValue("AcbcHbSettings", AcbcHbSettings);
            info.AddValue("AcbcMonoRegSettings", AcbcMonoRegSettings);
            info.AddValue("AcbcNoneThresholdSettings", AcbcNoneThresholdSettings);
        }

        /// <summary>
        /// The exercise's attributes as the analysis reports show them: each attribute with the coding set here
        /// and the a priori order of its levels, its levels with their values (summed price levels named by
        /// value), and the interactions the analysis uses.
        /// </summary>
        public IAttributeInfo CreateReportAttributeTable(CAcbcExercise oExercise)
        {
            var oTable = new AttributeTable();
            CAttributeListManager oAttListMgr = oExercise.AttributeListManager;
            // The attribute manager gives each attribute's text, label and levels at the same
            // index as the attribute list.
            CAttributeManager oAttMgr = oAttListMgr.CreateAttributeManager(null, false);

            for (int lAttIdx = 0; lAttIdx < oAttListMgr.Attributes.Count; lAttIdx++)
            {
                IAttribute oAttribute = oAttListMgr.Attributes[lAttIdx];
                // Only ACBC attributes with a best-to-worst or worst-to-best preference order are
                // ranked; every other attribute and preference order stays unranked.
                AttributeRankOrder enumOrder = AttributeRankOrder.Unranked;
                if (oAttribute.AttributeType == EAttributeType.Enum.ACBC)
                {
                    switch (((CAcbcAttribute)oAttribute).PreferenceOrder)
                    {
                        case EAprioriRanking.Enum.BEST_TO_WORST:
                            enumOrder = AttributeRankOrder.BestToWorst;
                            break;
                        case EAprioriRanking.Enum.WORST_TO_BEST:
                            enumOrder = AttributeRankOrder.WorstToBest;
                            break;
                    }
                }

                // Levels follow oAna.Values, not the attribute's own level list. For attributes
                // that are not summed price, GetLevel is called for every index below
                // Values.Count, so that many levels must exist.
                CAttListMemberAna oAna = AttListAnaManager.AttListMemberAna.GetByAttributeListIndex(lAttIdx);
                oTable.AddAttribute(oAttMgr[lAttIdx].Text, ToCodingMethod(oAna.Coding), enumOrder);

                for (int lLevIdx = 0; lLevIdx < oAna.Values.Count; lLevIdx++)
                {
                    double dValue = oAna.Values[lLevIdx];
                    // Summed price levels have no fixed labels, so each is named by the attribute
                    // label, ": " and its value written with 15 significant digits.
                    string strLevelText = oAttribute.AttributeType == EAttributeType.Enum.SUMMED_PRICE
                        ? oAttMgr[lAttIdx].Label + ": " + dValue.ToFloatingPointString(15)
                        : oAttMgr[lAttIdx].GetLevel(lLevIdx).Label;
                    oTable.AddAttributeLevel(lAttIdx, strLevelText, dValue);
                }
            }

            if (AttListAnaManager.UseInteractions)
            {
                int lAtt1 = 0, lAtt2 = 0;
                AttListAnaManager.Interactions.InitializeIterator();
                // The iterator is initialized first, and each pair GetNext returns is added by its
                // two attribute indexes until it returns false.
                while (AttListAnaManager.Interactions.GetNext(ref lAtt1, ref lAtt2))
                {
                    oTable.AddInteraction(lAtt1, lAtt2);
                }
            }

            return oTable;
        }

        /// <summary>
        /// EXCLUDED, LINEAR, LOG_LINEAR, PIECEWISE and USER_SPECIFY map one to one, with
        /// USER_SPECIFY becoming PriorAndFixed. Any other value becomes PartWorth.
        /// </summary>
        private static AttributeCodingMethod ToCodingMethod(EUtilityCodingMethod.Enum enumCoding)
        {
            switch (enumCoding)
            {
                case EUtilityCodingMethod.Enum.EXCLUDED: return AttributeCodingMethod.Excluded;
                case EUtilityCodingMethod.Enum.LINEAR: return AttributeCodingMethod.Linear;
                case EUtilityCodingMethod.Enum.LOG_LINEAR: return AttributeCodingMethod.LogLinear;
                case EUtilityCodingMethod.Enum.PIECEWISE: return AttributeCodingMethod.Piecewise;
                case EUtilityCodingMethod.Enum.USER_SPECIFY: return AttributeCodingMethod.PriorAndFixed;
            }

            return AttributeCodingMethod.PartWorth;
        }

        /// <summary>
        /// Replaces a user-name or password placeholder in RespNumVar with the field name the conversion found.
        /// </summary>
        public void ConvertPwdFieldNames(CStudyFile oStudyFile)
        {
            // RespNumVar is replaced only when it equals the placeholder exactly and the
            // conversion cache holds the found name. Otherwise it is left as it is.
            if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_USER_NAME_NAME) && RespNumVar == StudyConversionStrings.ASTERISK_USER_NAME)
            {
                RespNumVar = Convert.ToString(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_USER_NAME_NAME));
            }

            // Checked after the user-name step, against the value that step may have set.
            if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_PASSWORD_NAME) && RespNumVar == StudyConversionStrings.ASTERISK_PASSWORD)
            {
                RespNumVar = Convert.ToString(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_PASSWORD_NAME));
            }
        }

        public void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            if (lVersion != CurrentVersion)
            {
                // A wrong version stops the load at once, with the stream's current line in the
                // message.
                throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            ExerciseId = oStudyFile.Stream.ReadLineInt32();
            RespNumbering = (ERespondentNumbering.Enum)oStudyFile.Stream.ReadLineInt32();
            RespNumVar = oStudyFile.Stream.ReadLine();
            RespFilter = oStudyFile.Stream.ReadLineList();
            IncludeByo = oStudyFile.Stream.ReadLineBoolean();
            // Sub-objects load into the instances the constructor created, so Load must run on a
            // constructed object.
            ByoExcludedAtts.Load(oStudyFile);
            IncludeScreener = oStudyFile.Stream.ReadLineBoolean();
            IncludeTournament = oStudyFile.Stream.ReadLineBoolean();
            SummedPriceRescale = oStudyFile.Stream.ReadLineDouble();
            AttListAnaManager.Load(oStudyFile);
            AcbcCountsReportSettings.Load(oStudyFile);
            AcbcHbSettings.Load(oStudyFile);
            AcbcMonoRegSettings.Load(oStudyFile);
            AcbcNoneThresholdSettings.Load(oStudyFile);
        }

        /// <summary>
        /// Writes the lines in the order Load reads them.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
            // The version line is written first because Load checks it before reading anything
            // else.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(ExerciseId);
            oStudyFile.Stream.WriteLine((int)RespNumbering);
            oStudyFile.Stream.WriteLine(RespNumVar);
            oStudyFile.Stream.WriteLineList(RespFilter);
            oStudyFile.Stream.WriteLine(IncludeByo);
            ByoExcludedAtts.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(IncludeScreener);
            oStudyFile.Stream.WriteLine(IncludeTournament);
            oStudyFile.Stream.WriteLine(SummedPriceRescale);
            AttListAnaManager.Save(oStudyFile);
            AcbcCountsReportSettings.Save(oStudyFile);
            AcbcHbSettings.Save(oStudyFile);
            AcbcMonoRegSettings.Save(oStudyFile);
            AcbcNoneThresholdSettings.Save(oStudyFile);
        }

        /// <summary>
        /// Lists and sub-settings are cloned so edits to the copy leave the original unchanged;
        /// strings, numbers and enums are copied as values.
        /// </summary>
        public CAcbcExerciseAna Clone()
        {
            return new CAcbcExerciseAna
            {
                ExerciseId = ExerciseId,
                RespNumbering = RespNumbering,
                RespNumVar = RespNumVar,
                RespFilter = new List<string>(RespFilter),
                IncludeByo = IncludeByo,
                ByoExcludedAtts = ByoExcludedAtts.Clone(),
                IncludeScreener = IncludeScreener,
                IncludeTournament = IncludeTournament,
                SummedPriceRescale = SummedPriceRescale,
                AttListAnaManager = AttListAnaManager.Clone(),
                AcbcCountsReportSettings = AcbcCountsReportSettings.Clone(),
                AcbcHbSettings = AcbcHbSettings.Clone(),
                AcbcMonoRegSettings = AcbcMonoRegSettings.Clone(),
                AcbcNoneThresholdSettings = AcbcNoneThresholdSettings.Clone()
            };
        }

        /// <summary>
        /// Both interface clones return the typed Clone.
        /// </summary>
        IExerciseAna IExerciseAna.Clone()
        {
            return Clone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
