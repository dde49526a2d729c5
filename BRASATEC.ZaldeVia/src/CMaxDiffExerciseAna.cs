using System.Collections.Generic;
using BRASATEC.Analysis.CBC;
using BRASATEC.Application;
using BRASATEC.Data;

namespace BRASATEC.ZaldeVia {
    /// <summary>
    /// The analysis settings for a single MaxDiff exercise
    /// </summary>
    public class CMaxDiffExerciseAna : IExerciseAna {
        /// <summary>
        /// Written first by Save and checked by Load. Raising it needs a matching case in Load and
        /// a new reader for the old layout.
        /// </summary>
        const int m_lCurrentVersion = 4;    // Current version of study file
        private int m_lExerciseId;          // Associated exercise for this tab
        private CLongArray m_oSetsNotIncluded;
        private EMaxdiffResponses.Enum m_enumResponsesToInclude;	// Which type f MaxDiff model to use

        int IExerciseAna.ExerciseId { get { return ExerciseId; } set { ExerciseId = value; } }

        /// <summary>
        /// Gets or sets the exercise id.
        /// </summary>
        /// <value>The exercise id.</value>
        public int ExerciseId {
            get { return m_lExerciseId; }
            set { m_lExerciseId = value; }
        }

        /// <summary>
        /// Gets or sets the resp filter.
        /// </summary>
        /// <value>The resp filter.</value>
        public List<string> RespFilter { get; set; }

        /// <summary>
        /// Gets or sets the resp numbering.
        /// </summary>
        /// <value>The resp numbering.</value>
        public ERespondentNumbering.Enum RespNumbering { get; set; }

        /// <summary>
        /// Gets or sets the responses to include.
        /// </summary>
        /// <value>The responses to include.</value>
        public EMaxdiffResponses.Enum ResponsesToInclude {
            // Reads the exercise definition live on each call. Best-and-worst exercises return the
            // stored choice, best-only exercises always return best-only, and any other response
            // type returns UNDEFINED. The stored value is not changed by this override.
            get {
                var enumResult = EMaxdiffResponses.Enum.UNDEFINED;
                var oCMaxDiffManager = (CMaxDiffManager) CGlobalVariables.Singleton.EventManager.
                    GetListener("CMaxDiffManager");
                var oExercise = oCMaxDiffManager.ExerciseById(m_lExerciseId);

                if (oExercise == null) {
                    // With no matching exercise, the stored value is returned as is.
                    enumResult = m_enumResponsesToInclude;  // If the exercise cannot be found, use the stored setting
                } else {
                    // Rank-based exercises should always be analyzed for best-only
                    switch (oExercise.MaxDiffResponseType) {
                        case EMaxdiffResponses.Enum.BEST_AND_WORST:
                            enumResult = m_enumResponsesToInclude;
                            break;
                        case EMaxdiffResponses.Enum.BEST_ONLY:
                            enumResult = EMaxdiffResponses.Enum.BEST_ONLY;
                            break;
                    }
                }

                return enumResult;
            }
            set {
                m_enumResponsesToInclude = value;
            }
        }

        /// <summary>
        /// Gets or sets the resp NUM var.
        /// </summary>
        /// <value>The resp NUM var.</value>
        public string RespNumVar { get; set; }

        /// <summary>
        /// Gets or sets the scores settings.
        /// </summary>
        /// <value>The scores settings.</value>
        public CMaxDiffScoresSettings ScoresSettings { get; set; }

        /// <summary>
        /// List of sets to be included
        /// </summary>
        /// <value>The sets included.</value>
        public CLongArray SetsIncluded {
            // Rebuilt on every call from the exercise's current set count, so it always covers
            // sets 0 through count-1, and sets added since the last save count as included.
            // Example: 5 sets with excluded [1,3] gives [0,2,4].
            get {
                var iSetCounter = 0;
                // The set count comes from the manager registered as "CMaxDiffManager"; this cast
                // fails if that listener is of another type.
                var oUiCbcManager = (CMaxDiffManager) CGlobalVariables.Singleton.EventManager.GetListener(
                    "CMaxDiffManager");
                var setCount = oUiCbcManager.GetNumSetsById(m_lExerciseId);
                var oSetsIncluded = new CLongArray();
                if (m_oSetsNotIncluded.Count == 0) {
                    for (var i = 0; i <= (setCount - 1); i++)
                        oSetsIncluded.Add(i);
                }
                else {
                    iSetCounter = 0;
                    // Merge walk: the counter moves forward only when the current excluded index
                    // is matched, so the stored list must be sorted ascending. At the last element
                    // the counter stays put, so later indices are compared against that element
                    // again.
                    for (var i = 0; i <= (setCount - 1); i++) {
                        if (m_oSetsNotIncluded[iSetCounter] == i) //dont include if in notincluded
                        {
                            if (iSetCounter < (m_oSetsNotIncluded.Count - 1))
                                iSetCounter++;
                        }
                        else
                            oSetsIncluded.Add(i);
                    }
                }
                return oSetsIncluded;
            }
            // Stores the complement of the given list, so both this and the getter assume
            // ascending, duplicate-free set indices. An empty list means every set is excluded,
            // the opposite of an empty excluded list, which means every set is included. Example:
            // 4 sets and value [0,2] store [1,3].
            set {
                var iSetCounter = 0;
                var oUiCbcManager = (CMaxDiffManager) CGlobalVariables.Singleton.EventManager.GetListener(
                    "CMaxDiffManager");
                var setCount = oUiCbcManager.GetNumSetsById(m_lExerciseId);

                m_oSetsNotIncluded = new CLongArray();
                if (value.Count == 0) {
                    for (var i = 0; i <= (setCount - 1); i++)
                        m_oSetsNotIncluded.Add(i);
                }
                else {
                    iSetCounter = 0;
                    for (var i = 0; i <= (setCount - 1); i++) {
                        if (value[iSetCounter] == i) //dont include if in included
                        {
                            if (iSetCounter < (value.Count - 1))
                                iSetCounter++;
                        }
                        else
                            m_oSetsNotIncluded.Add(i);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show advanced].
        /// </summary>
        /// <value><c>true</c> if [show advanced]; otherwise, <c>false</c>.</value>
        public bool ShowAdvanced { get; set; }

        /// <summary>
        /// Weight field
        /// </summary>
        /// <value>The weight field.</value>
        public string WeightField { get; set; }

        /// <summary>
        /// Gets or sets the HB settings.
        /// </summary>
        /// <value>The HB settings.</value>
        public CHbSettings HBSettings { get; set; }

        /// <summary>
        /// Gets or sets the logit settings.
        /// </summary>
        /// <value>The logit settings.</value>
        public LogitProjectSettings LogitSettings { get; set; }

        /// <summary>
        /// Gets or sets the latent class settings.
        /// </summary>
        /// <value>The latent class settings.</value>
        public CLClassSettings LatentClassSettings { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether indirect rules are used in the analysis.
        /// </summary>
        /// <value><c>true</c> if [indirect rules in analysis]; otherwise, <c>false</c>.</value>
        public bool UseIndirectInAnalysis { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether direct rules are used in the analysis.
        /// </summary>
        /// <value><c>true</c> if [direct rules in analysis]; otherwise, <c>false</c>.</value>
        public bool UseDirectLogicInAnalysis { get; set; }

        /// <summary>
        /// Gets or sets the direct logic used in the analysis.
        /// </summary>
        /// <value>The direct logic.</value>
        public List<string> DirectLogic { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to [show covariance matrix].
        /// </summary>
        /// <value><c>true</c> if [show covariance matrix]; otherwise, <c>false</c>.</value>
        public bool ShowCovarianceMatrix { get; set; }

        /// <summary>
        /// Clone this instance
        /// </summary>
        /// <returns></returns>
        IExerciseAna IExerciseAna.Clone() { return Clone(); }

        /// <summary>
        /// When a study is first converted to 6.0 (from a pre-6.0 file),
        /// some of the variables names have been changed.  This routine
        /// should be called before Study load begins.
        /// </summary>
        /// <param name="oStudyFile">The study file.</param>
        public void ConvertPwdFieldNames(CStudyFile oStudyFile) {
            // Replaces a placeholder only when the conversion cache has an entry for it. Without
            // an entry, the placeholder is kept as the variable name.
            if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_USER_NAME_NAME) &&
                RespNumVar == StudyConversionStrings.ASTERISK_USER_NAME) {

                RespNumVar = System.Convert.ToString(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_USER_NAME_NAME));
            }

            if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_PASSWORD_NAME) &&
                RespNumVar == StudyConversionStrings.ASTERISK_PASSWORD) {

                RespNumVar = System.Convert.ToString(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_PASSWORD_NAME));
            }

        }

        /// <summary>
        /// Load this MaxDiff Exercise analysis settings by reading them from the study file given.
        /// </summary>
        /// <param name="oStudyFile">
        /// Study file that the settings will be read from.
        /// </param>
        public void Load(CStudyFile oStudyFile) {
            var fileVersion = oStudyFile.Stream.ReadLineInt32();

            var readAction = (System.Action<CStudyFile>) null;
            var shouldCancelOnInvalid = true;
            // Each case number is a file version written by Save. Case 4 must stay equal to
            // m_lCurrentVersion.
            switch (fileVersion) {
                case 4:
                    readAction = ReadStudyFileCurrentVersion;
                    shouldCancelOnInvalid = false;
                    break;
                case 3:
                    readAction = ReadStudyFileVersion3;
                    break;
                case 2:
                    readAction = ReadStudyFileVersion2;
                    break;
                case 1:
                    readAction = ReadStudyFileVersion1;
                    break;
                default:
                    // An unknown version stops the load here, before any settings line is read.
                    throw new System.Exception(
                        string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line)
                        );
            }

            // Only older versions ask whether to convert. Declining throws, so no field is read
            // and the object keeps its earlier values.
            if (shouldCancelOnInvalid && ! oStudyFile.ShouldConvert())
                    throw new StudyConversionCancelException("The study load has been canceled.");

            if (readAction != null) readAction.Invoke(oStudyFile);
        }

        /// <summary>
        /// Save this MaxDiff Exercise analysis settings by writing them to the study file given.
        /// </summary>
        /// <param name="oStudyFile">
        /// Study file that the settings will be written to.
        /// </param>
        public void Save(CStudyFile oStudyFile) {
            oStudyFile.Stream.WriteLine(m_lCurrentVersion);  // study file version
            oStudyFile.Stream.WriteLine(m_lExerciseId);
            oStudyFile.Stream.WriteLine((int) RespNumbering);
            oStudyFile.Stream.WriteLine(RespNumVar);
            oStudyFile.Stream.WriteLine(ShowAdvanced);
            oStudyFile.Stream.WriteLineList(RespFilter);
            // An empty excluded list is written as one blank line, which keeps the next line
            // aligned when the array is read back.
            if (m_oSetsNotIncluded.Count > 0) {
                oStudyFile.Stream.WriteLineInt32Array(m_oSetsNotIncluded.ToArray(), m_oSetsNotIncluded.Count);
            }
            else {
                oStudyFile.Stream.WriteBlankLines(1);
            }
            // Writes the stored choice, not the exercise-adjusted property value.
            oStudyFile.Stream.WriteLine((int) m_enumResponsesToInclude);
            ScoresSettings.Save(oStudyFile);
            HBSettings.Save(oStudyFile);
            // Logit settings are written as XML inside a text block. HB, scores and latent class
            // settings write their own lines.
            oStudyFile.Stream.WriteTextBlock(XmlSerializer<LogitProjectSettings>.WriteToString(LogitSettings, ""));
            LatentClassSettings.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(UseIndirectInAnalysis);
            oStudyFile.Stream.WriteLine(UseDirectLogicInAnalysis);
            oStudyFile.Stream.WriteLineList(DirectLogic);
            oStudyFile.Stream.WriteLine(ShowCovarianceMatrix);
            oStudyFile.Stream.WriteLine(WeightField);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile) {
            m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
            RespNumbering = (ERespondentNumbering.Enum)oStudyFile.Stream.ReadLineInt32();
            RespNumVar = oStudyFile.Stream.ReadLine();
            ShowAdvanced = oStudyFile.Stream.ReadLineBoolean();
            RespFilter = oStudyFile.Stream.ReadLineList();
            int[] iarray = null;
            var arrayLength = 0;
            oStudyFile.Stream.ReadLineInt32Array(out iarray, out arrayLength);
            // Indices are copied in file order. The SetsIncluded walk depends on that order being
            // ascending.
            m_oSetsNotIncluded = new CLongArray();
            for (var i = 0; i <= (arrayLength - 1); i++) {
                m_oSetsNotIncluded.Add(iarray[i]);
            }
            m_enumResponsesToInclude = (EMaxdiffResponses.Enum) oStudyFile.Stream.ReadLineInt32();
            ScoresSettings.Load(oStudyFile);
            HBSettings.Load(oStudyFile);
            LogitSettings = XmlSerializer<LogitProjectSettings>.ReadFromString(oStudyFile.Stream.ReadTextBlock(), "");
            LatentClassSettings.Load(oStudyFile);
            UseIndirectInAnalysis = oStudyFile.Stream.ReadLineBoolean();
            UseDirectLogicInAnalysis = oStudyFile.Stream.ReadLineBoolean();
            DirectLogic = oStudyFile.Stream.ReadLineList();
            ShowCovarianceMatrix = oStudyFile.Stream.ReadLineBoolean();
            WeightField = oStudyFile.Stream.ReadLine();
        }
        /// <summary>
        /// Version 3 files end after the scores settings. HB, logit, latent class, direct/indirect
        /// rules, covariance and weight keep the values they had before loading, which are the
        /// constructor defaults on a new object.
        /// </summary>
        private void ReadStudyFileVersion3(CStudyFile oStudyFile) {
            m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
            RespNumbering = (ERespondentNumbering.Enum)oStudyFile.Stream.ReadLineInt32();
            RespNumVar = oStudyFile.Stream.ReadLine();
            ShowAdvanced = oStudyFile.Stream.ReadLineBoolean();
            RespFilter = oStudyFile.Stream.ReadLineList();
            int[] iarray = null;
            var arrayLength = 0;
            oStudyFile.Stream.ReadLineInt32Array(out iarray, out arrayLength);
            m_oSetsNotIncluded = new CLongArray();
            for (var i = 0; i <= (arrayLength - 1); i++) {
                m_oSetsNotIncluded.Add(iarray[i]);
            }
            m_enumResponsesToInclude = (EMaxdiffResponses.Enum) oStudyFile.Stream.ReadLineInt32();
            ScoresSettings.Load(oStudyFile);
        }

        private void ReadStudyFileVersion2(CStudyFile oStudyFile) {
            m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
            RespNumbering = (ERespondentNumbering.Enum)oStudyFile.Stream.ReadLineInt32();
            RespNumVar = oStudyFile.Stream.ReadLine();
            ShowAdvanced = oStudyFile.Stream.ReadLineBoolean();
            // Version 2 has a folder line at this point instead of the respondent filter. It is
            // read only to keep later lines aligned, and RespFilter keeps its earlier value.
            var folderLocation = oStudyFile.Stream.ReadLineInt32();  // NOT USED
            int[] iarray = null;
            var arrayLength = 0;
            oStudyFile.Stream.ReadLineInt32Array(out iarray, out arrayLength);
            m_oSetsNotIncluded = new CLongArray();
            for (var i = 0; i <= (arrayLength - 1); i++) {
                m_oSetsNotIncluded.Add(iarray[i]);
            }
            m_enumResponsesToInclude = (EMaxdiffResponses.Enum) oStudyFile.Stream.ReadLineInt32();
            ScoresSettings.Load(oStudyFile);
        }

        /// <summary>
        /// Version 1 stored two respondent-numbering values that now map to OTHER with a
        /// placeholder variable name. ConvertPwdFieldNames later replaces that name with the
        /// converted field name.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile) {
            m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
            RespNumbering = (ERespondentNumbering.Enum)oStudyFile.Stream.ReadLineInt32();
            if (RespNumbering == ERespondentNumbering.Enum.NOT_USED1) {
                RespNumbering = ERespondentNumbering.Enum.OTHER;
                // The stored variable-name line is read and discarded so the following fields stay
                // in position.
                oStudyFile.Stream.ReadLine();
                RespNumVar = StudyConversionStrings.ASTERISK_USER_NAME;
            } else if (RespNumbering == ERespondentNumbering.Enum.NOT_USED2) {
                RespNumbering = ERespondentNumbering.Enum.OTHER;
                oStudyFile.Stream.ReadLine();
                RespNumVar = StudyConversionStrings.ASTERISK_PASSWORD;
            } else {
                RespNumVar = oStudyFile.Stream.ReadLine();
            }
            ShowAdvanced = oStudyFile.Stream.ReadLineBoolean();
            var folderLocation = oStudyFile.Stream.ReadLineInt32();  // NOT USED
            int[] iarray = null;
            var arrayLength = 0;
            oStudyFile.Stream.ReadLineInt32Array(out iarray, out arrayLength);
            m_oSetsNotIncluded = new CLongArray();
            for (var i = 0; i <= (arrayLength - 1); i++) {
                m_oSetsNotIncluded.Add(iarray[i]);
            }
            m_enumResponsesToInclude = (EMaxdiffResponses.Enum)oStudyFile.Stream.ReadLineInt32();
            ScoresSettings.Load(oStudyFile);
        }

        /// <summary>
        /// Clone this instance
        /// </summary>
        /// <returns></returns>
        /// 
        public CMaxDiffExerciseAna Clone() {
            // ExerciseId must come first in this initializer, because the SetsIncluded setter uses
            // the exercise id to find the set count. Initializers run in the order they are
            // written.
            return new CMaxDiffExerciseAna {
                ExerciseId = m_lExerciseId,
                SetsIncluded = SetsIncluded,
                RespFilter = RespFilter.Clone(),
                RespNumbering = RespNumbering,
                RespNumVar = RespNumVar,
                ShowAdvanced = ShowAdvanced,
                ResponsesToInclude = m_enumResponsesToInclude,
                ScoresSettings = ScoresSettings.Clone(),
                HBSettings = HBSettings.Clone(),
                LogitSettings = LogitSettings.Clone(),
                LatentClassSettings = LatentClassSettings.Clone(),
                UseDirectLogicInAnalysis = UseDirectLogicInAnalysis,
                UseIndirectInAnalysis = UseIndirectInAnalysis,
                DirectLogic = DirectLogic.Clone(),
                WeightField = WeightField,
                ShowCovarianceMatrix = ShowCovarianceMatrix
            };

        }

        /// <summary>
        /// Create starndard analysis settings
        /// </summary>
        public CMaxDiffExerciseAna() {
            m_lExerciseId = 0;
            RespFilter = new List<string>();
            RespNumbering = ERespondentNumbering.Enum.INTERNAL;
            RespNumVar = "";
            ShowAdvanced = false;
            // New exercises default to best-and-worst. The ResponsesToInclude getter still forces
            // best-only for best-only exercises.
            m_enumResponsesToInclude = EMaxdiffResponses.Enum.BEST_AND_WORST;
            // An empty excluded list means every set is included.
            m_oSetsNotIncluded = new CLongArray();
            ScoresSettings = new CMaxDiffScoresSettings();
            HBSettings = new CHbSettings(EAnalysisSettings.Enum.MAXDIFF_HB);
            // Only the default value changes. The min and max come from the MaxDiff HB defaults,
            // so the range checks stay the same.
            HBSettings.NumBurnInIterations =
                new IntegerSetting(20000, HBSettings.NumBurnInIterations.Min, HBSettings.NumBurnInIterations.Max);
            // A fixed seed gives repeatable HB runs from the same data.
            HBSettings.RandomSeed = new IntegerSetting(1, HBSettings.RandomSeed.Min, HBSettings.RandomSeed.Max);
            LogitSettings = new LogitProjectSettings();
            LatentClassSettings = new CLClassSettings();
            UseDirectLogicInAnalysis = false;
            UseIndirectInAnalysis = false;
            DirectLogic = new List<string>();
            WeightField = "";
            ShowCovarianceMatrix = false;
        }
    }
}
