/*
 * Holds the analysis settings for one CBC exercise and carries them through three paths: .NET
 * ISerializable (the SerializationInfo constructor paired with GetObjectData), the line-based
 * study file (Save writes the current format and Load picks a reader by the leading version
 * number), and deep copying through Clone. Logit settings, the attribute table and constraints are
 * stored as XML text in both the serialized and the study-file forms. Counts, latent-class and HB
 * settings write and read themselves. The attribute table can be rebuilt from an exercise's
 * attributes or patched when an attribute or level is inserted. The extension class at the end
 * supplies the default check and the copies used by Clone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.Serialization;
using BRASATEC.Analysis.CBC;
using BRASATEC.Application;
using BRASATEC.Data;
using BRASATEC.Data.CBC;
using BRASATEC.Data.Conjoint;
using Attribute = BRASATEC.Data.Conjoint.Attribute;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Structure to hold the settings for analysis of CBC exercises.
    /// </summary>
    [Serializable]
    public class CCbcExerciseAna : StorableModel<CCbcExerciseAna>, IExerciseAna, ISupportInteractionSettings
    {
        /// <summary>
        /// Save writes this number first, and ReadStudyFileCurrentVersion reads exactly the field
        /// sequence that Save writes after it. Raising this value means the old value needs its own
        /// case and reader in Load.
        /// </summary>
        private const int CurrentVersion = 4;

        #region Constructor(s)

        /// <summary>
        /// Constructs a new settings structure with defaults.
        /// </summary>
        public CCbcExerciseAna() {
            // The version readers call Load in place on CountsReportSettings, LatentClassSettings
            // and HBSettings, so those objects must already exist. Versions 1 to 3 leave some
            // properties unread, and on an object built here those properties keep these defaults.
            TasksNotIncluded = new List<string>();
            ExerciseId = 0;
            NumberingField = "sys_RespNum";
            WeightField = "";
            Filters = new List<string>();
            CountsReportSettings = new CCbcCountsReportSettings();
            LogitSettings = new LogitProjectSettings();
            LatentClassSettings = new CLClassSettings();
            HBSettings = new CHbSettings(EAnalysisSettings.Enum.CBC_HB);
            // The replacement keeps the Min and Max of the setting created by the CHbSettings
            // constructor and changes only the default and current value, both to 10000.
            HBSettings.NumBurnInIterations = new IntegerSetting(10000, HBSettings.NumBurnInIterations.Min, HBSettings.NumBurnInIterations.Max) { Value = 10000 };
            // The random seed gets the same treatment: its range is kept and the default and value
            // become 1.
            HBSettings.RandomSeed = new IntegerSetting(1, HBSettings.RandomSeed.Min, HBSettings.RandomSeed.Max) { Value = 1 };
            AttributeInfo = new AttributeTable();
            Constraints = new ConstraintInfo();
            ConfidenceInterval = 0.05;
            HbuFile = "";
        }

        /// <summary>
        /// Constructs the settings structure from serialized data.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public CCbcExerciseAna(SerializationInfo info, StreamingContext context) {
            // The keys must match those written by GetObjectData. If a key is absent,
            // SerializationInfo throws rather than using a default, so a stream without one of
            // these entries cannot be read.
            TasksNotIncluded = (List<string>)info.GetValue("TasksNotIncluded", typeof(List<string>));
            ExerciseId = info.GetInt32("ExerciseId");
            NumberingField = info.GetString("NumberingField");
            WeightField = info.GetString("WeightField");
            Filters = (List<string>)info.GetValue("Filters", typeof(List<string>));
            CountsReportSettings = (CCbcCountsReportSettings)info.GetValue("CountsReportSettings", typeof(CCbcCountsReportSettings));
            LatentClassSettings = (CLClassSettings)info.GetValue("LatentClassSettings", typeof(CLClassSettings));
            HBSettings = (CHbSettings)info.GetValue("HBSettings", typeof(CHbSettings));
            // These three objects travel as XML strings rather than as serialized objects,
            // mirroring the WriteToString calls in GetObjectData.
            LogitSettings = XmlSerializer<LogitProjectSettings>.ReadFromString(info.GetString("LogitSettings"), "");
            AttributeInfo = XmlSerializer<AttributeTable>.ReadFromString(info.GetString("AttributeInfo"), "");
            Constraints = XmlSerializer<ConstraintInfo>.ReadFromString(info.GetString("Constraints"), "");
            ConfidenceInterval = info.GetDouble("ConfidenceInterval");
            HbuFile = info.GetString("HbuFile");
        }

        #endregion

        #region Invariant Methods
        [ContractInvariantMethod] private void ObjectInvariant() { } 
        #endregion

        /// <summary>
        /// Gets/sets attribute info (coding/ordering).
        /// </summary>
        public AttributeTable AttributeInfo { get; set; }

        /// <summary>
        /// Gets/sets attribute constraints.
        /// </summary>
        public ConstraintInfo Constraints { get; set; }

        /// <summary>
        /// Identifies the exercise being analyzed in the design manager.
        /// </summary>
        public int ExerciseId { get; set; }

        /// <summary>
        /// Filters used to select observations to be analyzed.
        /// </summary>
        public List<string> Filters { get; set; }

        /// <summary>
        /// Confidence bands around HB estimates.
        /// </summary>
        public double ConfidenceInterval { get; set; }

        /// <summary>
        /// solution file for HB analysis
        /// </summary>
        public string HbuFile { get; set; }

        /// <summary>
        /// Gets the type of the exercise.
        /// </summary>
        public EInteractionSearchToolExercise.Enum ExerciseType
        {
            // The value is constant, so it is neither saved nor serialized.
            get { return EInteractionSearchToolExercise.Enum.CBC; }
        }

        /// <summary>
        /// The name of the numbering field.
        /// </summary>
        public string NumberingField { get; set; }

        /// <summary>
        /// The name of the weight field.
        /// </summary>
        public string WeightField { get; set; }

        /// <summary>
        /// Variables that should not be used in the analysis since they are fixed tasks
        /// </summary>
        public List<string> TasksNotIncluded { get; set; }

        /// <summary>
        /// The settings for counts analysis.
        /// </summary>
        public CCbcCountsReportSettings CountsReportSettings { get; set; }

        /// <summary>
        /// The logit analysis settings.
        /// </summary>
        public LogitProjectSettings LogitSettings { get; set; }

        /// <summary>
        /// The latent-class analysis settings. In the study file they save and load themselves
        /// between the logit XML block and the HB settings.
        /// </summary>
        public CLClassSettings LatentClassSettings { get; set; }

        /// <summary>
        /// The HB analysis settings.
        /// </summary>
        public CHbSettings HBSettings { get; set; }

        #region IExerciseAna Members

        /// <summary>
        /// The explicit interface member forwards to the public property, so both names read and
        /// write the same value.
        /// </summary>
        int IExerciseAna.ExerciseId
        {
            get { return ExerciseId; }
            set { ExerciseId = value; }
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Implements <see cref="System.Runtime.Serialization.ISerializable"/>.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            // Entries are looked up by key on reading, so their order here is free, but each key
            // must match the deserialization constructor.
            info.AddValue("TasksNotIncluded", TasksNotIncluded);
            info.AddValue("ExerciseId", ExerciseId);
            info.AddValue("NumberingField", NumberingField);
            info.AddValue("WeightField", WeightField);
            info.AddValue("Filters", Filters);
            info.AddValue("CountsReportSettings", CountsReportSettings);
            info.AddValue("LatentClassSettings", LatentClassSettings);
            info.AddValue("HBSettings", HBSettings);
            info.AddValue("LogitSettings", XmlSerializer<LogitProjectSettings>.WriteToString(LogitSettings, ""));
            info.AddValue("AttributeInfo", XmlSerializer<AttributeTable>.WriteToString(AttributeInfo, ""));
            info.AddValue("Constraints", XmlSerializer<ConstraintInfo>.WriteToString(Constraints, ""));
            info.AddValue("ConfidenceInterval", ConfidenceInterval);
            info.AddValue("HbuFile", HbuFile);
        }
        #endregion

        #region IExerciseAna members
        /// <summary>
        /// Returns the typed deep copy through the interface.
        /// </summary>
        IExerciseAna IExerciseAna.Clone() {
            return Clone();
        }
        #endregion

        public void ConvertPwdFieldNames(CStudyFile oStudyFile)
        {
        }

        /// <summary>
        /// The first line of the section holds the format version. Versions 1 to 3 are accepted
        /// only if the study file's ShouldConvert agrees; otherwise StudyConversionCancelException
        /// is thrown. Any other number throws, naming the stream line. For example, a section
        /// starting with 3 selects ReadStudyFileVersion3 and sets shouldConvert to true. If
        /// ShouldConvert then returns false, the load cancels before any setting is read.
        /// </summary>
        public override void Load(CStudyFile oStudyFile) {
            var studyFileVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> loader;
            var shouldConvert = true;
            switch (studyFileVersion)
            {
                case CurrentVersion:
                    loader = ReadStudyFileCurrentVersion;
                    shouldConvert = false;
                    break;

                case 3:
                    loader = ReadStudyFileVersion3;
                    break;

                case 2:
                    loader = ReadStudyFileVersion2;
                    break;

                case 1:
                    loader = ReadStudyFileVersion1;
                    break;

                default:
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // The check runs before the loader, so a cancelled load leaves every property as it
            // was.
            if (shouldConvert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            loader(oStudyFile);
        }

        /// <summary>
        /// The write order is the format: ReadStudyFileCurrentVersion must read the same items in
        /// the same order. Note that HbuFile comes before ConfidenceInterval. Any new field goes at
        /// the end of both, together with a new CurrentVersion.
        /// </summary>
        public override void Save(CStudyFile oStudyFile) {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(ExerciseId);
            oStudyFile.Stream.WriteLine(NumberingField);
            oStudyFile.Stream.WriteLine(WeightField);
            oStudyFile.Stream.WriteLineList(Filters);
            oStudyFile.Stream.WriteLineList(TasksNotIncluded);
            CountsReportSettings.Save(oStudyFile);
            oStudyFile.Stream.WriteTextBlock(XmlSerializer<LogitProjectSettings>.WriteToString(LogitSettings, ""));
            LatentClassSettings.Save(oStudyFile);
            HBSettings.Save(oStudyFile);
            oStudyFile.Stream.WriteTextBlock(XmlSerializer<AttributeTable>.WriteToString(AttributeInfo, ""));
            oStudyFile.Stream.WriteTextBlock(XmlSerializer<ConstraintInfo>.WriteToString(Constraints, ""));
            oStudyFile.Stream.WriteLine(HbuFile);
            oStudyFile.Stream.WriteLine(ConfidenceInterval);
        }

        /// <summary>
        /// Mirrors Save step by step after the version line that Load has already consumed.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            ExerciseId = oStudyFile.Stream.ReadLineInt32();
            NumberingField = oStudyFile.Stream.ReadLine();
            WeightField = oStudyFile.Stream.ReadLine();
            Filters = oStudyFile.Stream.ReadLineList();
            TasksNotIncluded = oStudyFile.Stream.ReadLineList();
            CountsReportSettings.Load(oStudyFile);
            LogitSettings = XmlSerializer<LogitProjectSettings>.ReadFromString(oStudyFile.Stream.ReadTextBlock(), "");
            LatentClassSettings.Load(oStudyFile);
            HBSettings.Load(oStudyFile);
            AttributeInfo = XmlSerializer<AttributeTable>.ReadFromString(oStudyFile.Stream.ReadTextBlock(), "");
            // Set after reading so every loaded table offers the same three coding methods that
            // InitializeAttributeInfo assigns.
            AttributeInfo.AvailableCodingMethods = new[] { AttributeCodingMethod.Categorical, AttributeCodingMethod.Linear, AttributeCodingMethod.QuasiLinear };
            Constraints = XmlSerializer<ConstraintInfo>.ReadFromString(oStudyFile.Stream.ReadTextBlock(), "");
            HbuFile = oStudyFile.Stream.ReadLine();
            ConfidenceInterval = oStudyFile.Stream.ReadLineDouble();
        }

        /// <summary>
        /// Identical to the current reader up to Constraints. Version 3 has no HbuFile or
        /// ConfidenceInterval lines, so those keep the values the object already held.
        /// </summary>
        private void ReadStudyFileVersion3(CStudyFile oStudyFile)
        {
            ExerciseId = oStudyFile.Stream.ReadLineInt32();
            NumberingField = oStudyFile.Stream.ReadLine();
            WeightField = oStudyFile.Stream.ReadLine();
            Filters = oStudyFile.Stream.ReadLineList();
            TasksNotIncluded = oStudyFile.Stream.ReadLineList();
            CountsReportSettings.Load(oStudyFile);
            LogitSettings = XmlSerializer<LogitProjectSettings>.ReadFromString(oStudyFile.Stream.ReadTextBlock(), "");
            LatentClassSettings.Load(oStudyFile);
            HBSettings.Load(oStudyFile);
            AttributeInfo = XmlSerializer<AttributeTable>.ReadFromString(oStudyFile.Stream.ReadTextBlock(), "");
            AttributeInfo.AvailableCodingMethods = new[] { AttributeCodingMethod.Categorical, AttributeCodingMethod.Linear, AttributeCodingMethod.QuasiLinear };
            Constraints = XmlSerializer<ConstraintInfo>.ReadFromString(oStudyFile.Stream.ReadTextBlock(), "");
        }

        /// <summary>
        /// Version 2 stores an extra integer after the exercise id and has no logit, latent-class,
        /// HB, attribute or constraint blocks.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile) {
            ExerciseId = oStudyFile.Stream.ReadLineInt32();
            // Read only to advance the stream past a value this format no longer uses.
            oStudyFile.Stream.ReadLineInt32();
            NumberingField = oStudyFile.Stream.ReadLine();
            WeightField = oStudyFile.Stream.ReadLine();
            Filters = oStudyFile.Stream.ReadLineList();
            TasksNotIncluded = oStudyFile.Stream.ReadLineList();
            CountsReportSettings.Load(oStudyFile);

            // The attribute table is rebuilt from the exercise in the open study's CBC manager. If
            // no exercise has this id, AttributeInfo stays as it was.
            CCbcExercise oEx = CGlobalVariables.Singleton.Study.CBCManager.ExerciseById(ExerciseId);
            if (AttributeInfo.AttributeLabelsInitialized == false && oEx != null) {
                InitializeAttributeInfo(oEx);
            }
        }

        /// <summary>
        /// Version 1 holds only the exercise id and the numbering field, plus three integers that
        /// are read and discarded to keep the stream aligned. The weight field, filters, fixed
        /// tasks and counts settings are not read.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile) {
            ExerciseId = oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            NumberingField = oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            CCbcExercise oEx = CGlobalVariables.Singleton.Study.CBCManager.ExerciseById(ExerciseId);
            if (AttributeInfo.AttributeLabelsInitialized == false && oEx != null) {
                InitializeAttributeInfo(oEx);
            }
        }

        /// <summary>
        /// Creates a deep copy of the settings.
        /// </summary>
        /// <returns></returns>
        public override CCbcExerciseAna Clone()
        {
            // Each nested object is obtained through a Clone call instead of sharing the
            // reference. Strings and numbers are copied directly.
            return new CCbcExerciseAna
            {
                ExerciseId = ExerciseId,
                Filters = Filters.Clone(),
                NumberingField = NumberingField,
                WeightField = WeightField,
                TasksNotIncluded = TasksNotIncluded.Clone(),
                CountsReportSettings = CountsReportSettings.Clone(),
                LogitSettings = LogitSettings.Clone(),
                LatentClassSettings = LatentClassSettings.Clone(),
                HBSettings = HBSettings.Clone(),
                AttributeInfo = AttributeInfo.Clone(),
                Constraints = Constraints.Clone(),
                ConfidenceInterval = ConfidenceInterval,
                HbuFile = HbuFile
            };
        }

        /// <summary>
        /// Initializes the settings structure to default values pulled from the specified exercise.
        /// </summary>
        /// <param name="oEx"></param>
        public void Initialize(CCbcExercise oEx) {
            // Sets the exercise id, rebuilds the attribute table, and then collects the names of
            // the fixed tasks to exclude from analysis.
            ExerciseId = oEx.ExerciseId;
            InitializeAttributeInfo(oEx);

            // The question manager is found by its listener name and cast. Enumerating it yields
            // the study's questions.
            var q = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
            var fixedPrefix = oEx.GetCbcQTypePrefix(EQuestionType.Enum.CBC_FIXED_TASK);
            // A question is excluded when its type is a CBC type and its name starts with this
            // exercise's fixed-task prefix. For example, with prefix "F", CBC questions named "F1"
            // and "F2" are listed, while a CBC question named "R1" is not.
            TasksNotIncluded = q.Where(x => CCBCManager.IsCBC(x.QuestionType) && x.Name.StartsWith(fixedPrefix)).Select(x => x.Name).ToList();
        }

        /// <summary>
        /// Initializes <see cref="AttributeInfo"/> from the attributes and levels of the specified exercise.
        /// </summary>
        public void InitializeAttributeInfo(CCbcExercise oEx)
        {
            // The table is replaced, not merged. Attribute i of the exercise becomes entry i of
            // the table, the index alignment that HandleInsertAtt and HandleInsertLev keep when
            // the exercise changes.
            AttributeInfo = new AttributeTable();

            for (int iAtt = 0; iAtt < oEx.AttManager.Count; iAtt++)
            {
                // Every attribute starts categorical with no rank order. The a priori ranking then
                // maps worst-to-best to Ascending and best-to-worst to Descending.
                AttributeInfo.AddAttribute(oEx.AttManager[iAtt].Label, AttributeCodingMethod.Categorical, AttributeRankOrder.None);
                EAprioriRanking.Enum attRank = oEx.AttManager[iAtt].APrioriRanking;
                switch (attRank)
                {
                    case EAprioriRanking.Enum.WORST_TO_BEST:
                        AttributeInfo[iAtt].RankOrder = AttributeRankOrder.Ascending;
                        break;
                    case EAprioriRanking.Enum.BEST_TO_WORST:
                        AttributeInfo[iAtt].RankOrder = AttributeRankOrder.Descending;
                        break;
                    case EAprioriRanking.Enum.NONE:
                        break;
                    default:
                        // Should not get here
                        break;
                }
                for (int level = 0; level < oEx.AttManager[iAtt].LevelCount; level++)
                {
                    // Level values are 1-based: the level at index 2 gets Value 3.
                    AttributeInfo[iAtt].AddLevel(new AttributeLevel { Label = oEx.AttManager[iAtt].GetLevel(level).Label, Value = level+1 });
                }
            }
            AttributeInfo.AvailableCodingMethods = new[] { AttributeCodingMethod.Categorical, AttributeCodingMethod.Linear, AttributeCodingMethod.QuasiLinear };
        }

        /// <summary>
        /// Builds one attribute the same way InitializeAttributeInfo does, then inserts it at
        /// lAttIdx so later attributes shift up one place and stay aligned with the exercise.
        /// </summary>
        internal void HandleInsertAtt(CAttribute oAttribute, int lAttIdx, EAprioriRanking.Enum enumAttRanking) {
            Attribute att = new Attribute { Label = oAttribute.Label, CodingMethod = AttributeCodingMethod.Categorical, RankOrder = AttributeRankOrder.None };
            switch (enumAttRanking) {
                case EAprioriRanking.Enum.WORST_TO_BEST:
                    att.RankOrder = AttributeRankOrder.Ascending;
                    break;
                case EAprioriRanking.Enum.BEST_TO_WORST:
                    att.RankOrder = AttributeRankOrder.Descending;
                    break;
                case EAprioriRanking.Enum.NONE:
                    break;
                default:
                    // Should not get here
                    break;
            }
            for (int level = 0; level < oAttribute.LevelCount; level++) {
                att.AddLevel(new AttributeLevel { Label = oAttribute.GetLevel(level).Label, Value = level+1 });
            }

            // The Attributes property cannot be passed by ref, so it goes through a local that
            // ArrayExtensions.Insert updates and is then assigned back.
            var atts = AttributeInfo.Attributes;
            ArrayExtensions.Insert(ref atts, lAttIdx, att);
            AttributeInfo.Attributes = atts;
        }

        /// <summary>
        /// Inserts a level into one attribute and renumbers all of its levels from 1, so the values
        /// stay consecutive and follow position. For example, with levels valued 1, 2 and 3,
        /// inserting at index 1 places the new level second and renumbers the list to 1, 2, 3, 4,
        /// so the former second level now has Value 3.
        /// </summary>
        internal void HandleInsertLev(int iAttIdx, CLevel cLevel, int iInsertIdx) {
            AttributeLevel level = new AttributeLevel { Label = cLevel.Label };
            Attribute att = AttributeInfo.Attributes[iAttIdx];
            var levels = att.Levels;
            ArrayExtensions.Insert(ref levels, iInsertIdx, level);
            for(int i = 1; i <= levels.Length; i++)
                levels[i - 1].Value = i;
            // Assigned back because the insert went through a local array reference.
            att.Levels = levels;
        }
    }

    /// <summary>
    /// Helpers that check logit defaults and give deep copies of the XML-stored settings types;
    /// CCbcExerciseAna.Clone relies on them.
    /// </summary>
    public static class CbcExerciseAnaSettingsExtensions
    {
        /// <summary>
        /// True only when all seven listed settings equal their defaults. Three of the defaults are
        /// setting objects, which are compared through their Value.
        /// </summary>
        public static bool IsDefault(this LogitProjectSettings lps)
        {
            return lps.BestWorstTaskType == lps.BestWorstTaskTypeDefault
                   && lps.ConvergenceLimit == lps.ConvergenceLimitDefaults.Value
                   && lps.EstimateNoneIfPresent == lps.EstimateNoneIfPresentDefault
                   && lps.MaxIterations == lps.MaxIterationsDefaults.Value
                   && lps.ReportDetail == lps.ReportDetailDefault
                   && lps.StepValue == lps.StepValueDefaults.Value
                   && lps.UseRespondentWeights == lps.UseRespondentWeightsDefault;
        }

        /// <summary>
        /// Copies the same seven properties that IsDefault checks. Any other property gets whatever
        /// a new LogitProjectSettings starts with.
        /// </summary>
        public static LogitProjectSettings Clone(this LogitProjectSettings lps)
        {
            return new LogitProjectSettings
                       {
                           BestWorstTaskType = lps.BestWorstTaskType,
                           ConvergenceLimit = lps.ConvergenceLimit,
                           EstimateNoneIfPresent = lps.EstimateNoneIfPresent,
                           MaxIterations = lps.MaxIterations,
                           ReportDetail = lps.ReportDetail,
                           StepValue = lps.StepValue,
                           UseRespondentWeights = lps.UseRespondentWeights
                       };
        }

        public static ConstraintInfo Clone(this ConstraintInfo info)
        {
            // Copies the Enabled flag and builds a new array with each constraint copied through
            // the Constraint clone below.
            return new ConstraintInfo { Enabled = info.Enabled, Constraints = info.Constraints.Select(c => c.Clone()).ToArray() };
        }

        public static Constraint Clone(this Constraint constraint)
        {
            // Picks the concrete subclass from Type and rebuilds it from its fields. Any Type
            // value not listed here returns null.
            switch (constraint.Type)
            {
                case ConstraintType.Level:
                    var levelConstraint = (LevelConstraint)constraint;
                    return new LevelConstraint { Attribute = levelConstraint.Attribute, Comparator = levelConstraint.Comparator, Level1 = levelConstraint.Level1, Level2 = levelConstraint.Level2 };

                case ConstraintType.LinearZero:
                    var linearZeroConstraint = (LinearZeroConstraint)constraint;
                    return new LinearZeroConstraint(linearZeroConstraint.Attribute, linearZeroConstraint.Comparator);

                case ConstraintType.TwoLinears:
                    var twoLinearsConstraint = (TwoLinearsConstraint)constraint;
                    return new TwoLinearsConstraint(twoLinearsConstraint.Attribute1, twoLinearsConstraint.Comparator, twoLinearsConstraint.Attribute2);
            }
            return null;
        }

        public static AttributeTable Clone(this AttributeTable table)
        {
            // Attributes are copied deeply, and interactions are rebuilt from their two attribute
            // fields. AvailableCodingMethods is copied into a new array, so the copy does not
            // share it with the source table.
            var attributeTable = new AttributeTable { Attributes = table.Attributes.Select(a => a.Clone()).ToArray(), Interactions = table.Interactions.Select(i => new AttributeInteraction(i.Attribute1, i.Attribute2)).ToArray() };
            attributeTable.AvailableCodingMethods = table.AvailableCodingMethods.ToArray();
            return attributeTable;
        }

        public static Attribute Clone(this Attribute attribute)
        {
            // Levels become new AttributeLevel objects, so changing a level's label or value on
            // the copy leaves the original unchanged.
            return new Attribute { CodingMethod = attribute.CodingMethod, Label = attribute.Label, Levels = attribute.Levels.Select(l => new AttributeLevel { Label = l.Label, Value = l.Value }).ToArray(), RankOrder = attribute.RankOrder };
        }
    }
}
