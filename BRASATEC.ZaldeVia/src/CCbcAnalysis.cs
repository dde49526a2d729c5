/*
 * Turns the respondent data of one CBC exercise into a build file and a text report, for whichever
 * analysis a derived class runs. The included tasks come from the question manager, and a design
 * file is loaded only when random tasks are among them. GetDataTable fetches and filters
 * respondent rows and records, per task, the data columns in m_oQuestToVars. CheckAnswers
 * validates those columns, MakeRespondents turns each row into a CBCRespondent whose ChoiceTask
 * objects read m_oQuestToVars and the design, and MakeBuildFile passes them to a
 * CBCBuildFileWriter. Initialize must run first, and GetDataTable must run before MakeRespondents
 * for the same task list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BRASATEC.Analysis.CBC;
using BRASATEC.Data;
using BRASATEC.Data.CBC;
using BRASATEC.Data.Conjoint;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Derived classes supply the abstract properties and may add data columns through
    /// GetExtraAnalyticalColumns. The helpers share the fields below, so Initialize has to run
    /// before any of them and GetDataTable before MakeRespondents.
    /// </summary>
    public abstract class CCbcAnalysis : CAnalyzer
    {
        /// <summary>
        /// Status lines during data retrieval and the build are written to this dialog, and it owns
        /// the message box shown when the writer finds no valid data.
        /// </summary>
        protected dlgAnalysis m_oAnalysisDlg;
        /// <summary>
        /// Set with an as cast in Initialize, so an exercise of another type leaves it null and the
        /// first member access throws a NullReferenceException.
        /// </summary>
        protected CCbcExercise m_oExercise;
        /// <summary>
        /// Holds the analysis settings read throughout: excluded tasks, numbering and weight
        /// fields, filters, attribute info, constraints and HB covariate settings. It is also set
        /// with an as cast.
        /// </summary>
        protected CCbcExerciseAna m_oExerciseAna;
        /// <summary>
        /// Maps each task name to the data columns built by AddColNames, in the order SetResponses
        /// indexes them. GetDataTable fills it, and SetNoneSettings and SetResponses look tasks up
        /// in it, so a task it never saw throws KeyNotFoundException there.
        /// </summary>
        protected Dictionary<string, List<string>> m_oQuestToVars;
        /// <summary>
        /// Created only when MakeBuildFile includes demographics, and read only under that same
        /// flag.
        /// </summary>
        protected CHBCovariateHelper m_oRespHbHelper;

        /// <summary>
        /// Used in the message thrown when the design file is missing.
        /// </summary>
        protected abstract String AnalysisType { get; }
        /// <summary>
        /// Used in the warning shown when fixed tasks are included.
        /// </summary>
        protected abstract String EstimationType { get; }

        /// <summary>
        /// When false, the weight field is neither fetched nor applied, so every respondent written
        /// by MakeBuildFile gets weight 1.
        /// </summary>
        protected abstract Boolean IncludeWeight { get; }

        /// <summary>
        /// Replaces m_oQuestToVars with an empty map, so columns recorded by an earlier run are
        /// dropped.
        /// </summary>
        protected void Initialize(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg)
        {
            this.m_oExercise = oExercise as CCbcExercise;
            this.m_oExerciseAna = oExerciseAna as CCbcExerciseAna;
            this.m_oAnalysisDlg = oAnalysisDlg;
            this.m_oQuestToVars = new Dictionary<string, List<string>>();
        }

        /// <summary>
        /// Keeps questions of a CBC type whose name begins with the exercise name plus an
        /// underscore and is not in TasksNotIncluded. The exclusion test ignores case, but the
        /// prefix test does not. For an exercise named Car, a question Car_x passes while Cars_x
        /// does not.
        /// </summary>
        protected List<IQuestion> GetIncludedConjointTasks()
        {
            CQuestionManager oQuestMgr = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CQuestionManager).Name);
            String strPrefix = this.m_oExercise.Name + "_";
            var oExcludedTasks = new HashSet<String>(this.m_oExerciseAna.TasksNotIncluded, StringComparer.OrdinalIgnoreCase);

            // The order of the result follows the question manager's enumeration, and later steps
            // build columns, tasks and report lines in this order.
            return oQuestMgr
                .Where(q => CCBCManager.IsCBC(q.QuestionType) && q.Name.StartsWith(strPrefix) && !oExcludedTasks.Contains(q.Name))
                .ToList();
        }

        /// <summary>
        /// Throws on an empty task list; any non-empty list passes without further checks.
        /// </summary>
        protected void CheckForNoTasks(List<IQuestion> oConjointTasks)
        {
            if (oConjointTasks.Count == 0)
            {
                throw new Exception("There are no CBC questions in '" + this.m_oExercise.Name + "' available for analysis.");
            }
        }

        /// <summary>
        /// Warns but never throws, so fixed tasks stay in the list. The message names the single
        /// task, or all of them joined with commas; with no fixed tasks nothing is shown.
        /// </summary>
        protected void CheckForFixedTasks(List<IQuestion> oConjointTasks)
        {
            // A task counts as fixed when its name starts with the exercise's fixed-task prefix;
            // the question type is not consulted here.
            String strFixedPrefix = this.m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_FIXED_TASK);
            List<int> oFixedIndices = new List<int>();
            for (int i = 0; i < oConjointTasks.Count; i++)
            {
                if (oConjointTasks[i].Name.StartsWith(strFixedPrefix))
                {
                    oFixedIndices.Add(i);
                }
            }

            if (oFixedIndices.Count == 1)
            {
                MessageBox.Show(String.Format("Warning: A fixed choice task '{0}' is included in the {1}.", oConjointTasks[oFixedIndices[0]].Name, this.EstimationType), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (oFixedIndices.Count > 1)
            {
                MessageBox.Show(String.Format("Warning: Some fixed choice tasks '{0}' have been included in the {1}.", String.Join(", ", oFixedIndices.Select(i => oConjointTasks[i].Name)), this.EstimationType), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Returns null when no included task is a random task. GetDataTable and CheckDesignInfo
        /// then skip all design checks, and SetConceptDesign reads the file only for random tasks.
        /// </summary>
        protected CCBCDesignFile CheckAndLoadDesignFile(List<IQuestion> oConjointTasks)
        {
            // first, look through the tasks to see if any random tasks are included
            String strRandomPrefix = this.m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_RANDOM_TASK);
            CCBCDesignFile oDesignFile = null;
            // Random tasks are detected by name prefix, the same way CheckForFixedTasks detects
            // fixed ones.
            if (oConjointTasks.Exists(c => c.Name.StartsWith(strRandomPrefix)))
            {
                // if any random tasks are included, load the design file
                String strDesignFile = FileMethods.BuildFilename(EPath.Enum.STUDY, true, "", this.m_oExercise.DesignFileNameSuffix, "");
                // A missing file throws rather than skipping the random tasks, because
                // SetConceptDesign reads their concept levels from it.
                if (!File.Exists(strDesignFile))
                {
                    throw new Exception(String.Format("Cannot perform the {1} without the \"{0}\" file.", strDesignFile, this.AnalysisType));
                }
                oDesignFile = new CCBCDesignFile();
                oDesignFile.ReadDesignFile(strDesignFile);

                // The design id stored in the file, converted to Int64, must equal the exercise's
                // DesignId; a mismatch throws instead of building with another design.
                if (this.m_oExercise.DesignId != Convert.ToInt64(oDesignFile.DesignId))
                {
                    throw new Exception("Incorrect design file version.");
                }
            }

            return oDesignFile;
        }

        /// <summary>
        /// Fetches the rows and columns the analysis needs, drops respondents with no CBC answers,
        /// checks design info for the rest, and throws if nobody is left. Through
        /// GetAnalysisDataColumnNames it also fills m_oQuestToVars.
        /// </summary>
        protected RespondentsDataView GetDataTable(EAnalysisSettings.Enum enumAnaType, List<IQuestion> oConjointTasks, CCBCDesignFile oDesignFile, BestWorstBuildOptions enumBwOptions, Boolean bEstimateNone, bool bIncludeRespNum)
        {
            this.m_oAnalysisDlg.Status = "Retrieving respondent data from database";

            //get appropriate number fields
            ERespondentNumbering.Enum enumNumberField = ERespondentNumbering.Enum.OTHER;
            String strRespNum = m_oExerciseAna.NumberingField;
            // Only latent class and HB analyses use the configured numbering field: INTERNAL or
            // SEQUENTIAL for the two system field names and OTHER for any other field. Every other
            // analysis type is forced to INTERNAL with sys_RespNum.
            if (enumAnaType == EAnalysisSettings.Enum.CBC_LATENTCLASS || enumAnaType == EAnalysisSettings.Enum.CBC_HB)
            {
                switch (m_oExerciseAna.NumberingField)
                {
                    case "sys_RespNum": enumNumberField = ERespondentNumbering.Enum.INTERNAL; break;
                    case "sys_SequentialRespNum": enumNumberField = ERespondentNumbering.Enum.SEQUENTIAL; break;
                }
            }
            else
            {
                enumNumberField = ERespondentNumbering.Enum.INTERNAL;
                strRespNum = "sys_RespNum";
            }

            //grab columns needed from the data, get respondent data table
            List<String> oFields = GetAnalysisDataColumnNames(oConjointTasks, enumBwOptions, bEstimateNone);
            
            // The two design columns are requested only when a design file was loaded. They feed
            // ContainsDesignData, CheckDesignInfo and the version lookup in SetConceptDesign.
            if (oDesignFile != null)
            {
                oFields.Add("sys_CBCDesignID_" + m_oExercise.Name);
                oFields.Add("sys_CBCVersion_" + m_oExercise.Name);
            }

            // Adds the configured numbering field, even when the branch above switched the
            // respondent number to sys_RespNum.
            if (bIncludeRespNum)
            {
                oFields.Add(m_oExerciseAna.NumberingField);
            }

            // An empty weight field name means no weight column is requested.
            if (m_oExerciseAna.WeightField != "" && IncludeWeight)
            {
                oFields.Add(m_oExerciseAna.WeightField);
            }

            oFields.AddRange(GetExtraAnalyticalColumns());

            // Distinct removes names requested twice, so a field added by more than one of the
            // steps above is asked for once.
            RespondentsDataView oData = GetDataTable(this.m_oAnalysisDlg, enumNumberField, strRespNum, oFields.Distinct(), oFields.Distinct(), m_oExerciseAna.Filters, !bIncludeRespNum);

            // Iterates by index because rows are removed in place.
            for (int i = 0; i < oData.Count; i++)
            {
                RespondentRecord oRespRec = oData[i];
                // Respondents without CBC answers, or without design/version data when a design
                // file is loaded, are dropped rather than rejected; those kept must match the
                // loaded design or an exception stops the whole analysis.
                if (ContainsTaskData(oRespRec) && (oDesignFile == null || ContainsDesignData(oRespRec)))
                {
                    CheckDesignInfo(oRespRec, oDesignFile);
                }
                else
                {
                    // After RemoveAt the next row shifts into slot i, so i is decremented to test
                    // it. With rows A, B and C and A removed, B moves to index 0 and the loop
                    // reads index 0 again.
                    oData.RemoveAt(i);
                    i--;
                }
            }

            // Thrown when every row was dropped, whether by the task-data test, the design-data
            // test or the filters.
            if (oData.Count == 0)
            {
                throw new Exception("There are no respondents with CBC data to analyze.");
            }

            return oData;
        }

        /// <summary>
        /// Hook for derived classes to request extra columns; the base adds none. The names go
        /// through the same Distinct as the rest.
        /// </summary>
        protected virtual List<String> GetExtraAnalyticalColumns()
        {
            return new List<string>();
        }

        /// <summary>
        /// Converts already built CBCRespondent objects into BuildRespondent objects with effects
        /// coding. Respondents and data rows are paired by index, so oRespondents must be in
        /// oData's order and hold at least oData.Count items.
        /// </summary>
        protected List<BuildRespondent> MakeBuildRespondents(RespondentsDataView oData, List<CBCRespondent> oRespondents, Boolean bUseRespondentWeights, Boolean bEstimateNone, BestWorstBuildOptions enumBwOptions)
        {
            // at this point, the number of respondents should still be valid, per the previous error check

            List<BuildRespondent> oBuildRespondents = new List<BuildRespondent>(oData.Count);
            BuildRespondentOptions enumOptions = 0;

            // None data is ignored when the caller doesn't estimate None or the exercise has no
            // None alternative.
            if (!bEstimateNone || m_oExercise.NoneOption == ENoneAlternative.Enum.DO_NOT_INCLUDE)
            {
                enumOptions |= BuildRespondentOptions.IGNORE_NONE_DATA;
            }

            // The best-only and worst-only flags apply only to best-worst exercises;
            // BOTH_BEST_WORST adds no flag.
            if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
            {
                if (enumBwOptions == BestWorstBuildOptions.ONLY_BEST)
                {
                    enumOptions |= BuildRespondentOptions.ONLY_BEST_WORST;
                }

                if (enumBwOptions == BestWorstBuildOptions.ONLY_WORST)
                {
                    enumOptions |= BuildRespondentOptions.ONLY_WORST_BEST;
                }
            }

            // Exercise None options other than traditional and dual response map to NO_OPTION.
            ChoiceTaskNoneOption enumTaskNoneOption = ChoiceTaskNoneOption.NO_OPTION;
            switch(this.m_oExercise.NoneOption)
            {
                case ENoneAlternative.Enum.TRADITIONAL : enumTaskNoneOption = ChoiceTaskNoneOption.TRADITIONAL; break;
                case ENoneAlternative.Enum.DUAL_RESPONSE : enumTaskNoneOption = ChoiceTaskNoneOption.DUAL_RESPONSE; break;
            }

            // A response type not listed below keeps CONSTANT_SUM.
            ChoiceTaskResponseType enumResponseType = ChoiceTaskResponseType.CONSTANT_SUM;  // default, will change below
            switch (this.m_oExercise.ResponseType)
            {
                case ECbcResponseType.Enum.DISCRETE_CHOICE: enumResponseType = ChoiceTaskResponseType.DISCRETE_CHOICE; break;
                case ECbcResponseType.Enum.CONSTANT_SUM: enumResponseType = ChoiceTaskResponseType.CONSTANT_SUM; break;
                case ECbcResponseType.Enum.BEST_WORST: enumResponseType = ChoiceTaskResponseType.BEST_WORST; break;
            }

            // go through each respondent and build the response
            for (int i = 0; i < oData.Count; i++)
            {
                var oBuildRespondent = oRespondents[i].ToBuildResp(this.m_oExerciseAna.AttributeInfo, null, enumResponseType, enumTaskNoneOption, VariableCodingMethod.EFFECTS, enumOptions);
                if (bUseRespondentWeights)
                {
                    oBuildRespondent.Weight = oData[i].IsEmpty(this.m_oExerciseAna.WeightField) ? 0 : Convert.ToDouble(oData[i][this.m_oExerciseAna.WeightField]);
                }

                oBuildRespondents.Add(oBuildRespondent);
            }

            return oBuildRespondents;
        }

        /// <summary>
        /// Builds one CBCRespondent per data row, with one ChoiceTask per included task in
        /// task-list order, holding the response time, responses, None state and concept levels. It
        /// relies on m_oQuestToVars, filled by GetDataTable for the same tasks.
        /// </summary>
        protected List<CBCRespondent> MakeRespondents(List<IQuestion> oConjointTasks, RespondentsDataView oData, CCBCDesignFile oDesignFile, Boolean bEstimateNone, BestWorstBuildOptions enumBwOptions)
        {
            // get the names of all pages with CBC questions on them
            CQuestionManager.QuestionDictionaryHelper oQuestsAndPages = CGlobalVariables.Singleton.Study.QuestionManager.GetQuestionNamesWithPageNum();

            int iNumConcepts = this.m_oExercise.ConceptsPerTask;

            // A traditional None takes an extra concept slot, so with 3 concepts per task the
            // arrays get 4 entries.
            if (this.m_oExercise.NoneOption == ENoneAlternative.Enum.TRADITIONAL)
            {
                iNumConcepts++;
            }

            // at this point, the number of respondents should still be valid, per the previous error check

            List<CBCRespondent> oRespondents = new List<CBCRespondent>(oData.Count);

            foreach (RespondentRecord oRespondentRecord in oData)
            {
                // The id comes from the numbering field chosen in GetDataTable. An empty value
                // throws and stops the whole build, and the message identifies the respondent by
                // sys_RespNum.
                String strRespNum = oRespondentRecord.RespondentNumberingValueString;
                if (strRespNum.Length == 0)
                {
                    throw new Exception(String.Format("Invalid respondent numbering field '{1}'.  Respondent '{0}' does not have data for field '{1}'.\nAll respondents must have a value for the chosen numbering field.", oRespondentRecord["sys_RespNum"], this.m_oExerciseAna.NumberingField));
                }
                CBCRespondent oRespondent = new CBCRespondent { ID = strRespNum };
                // go through each task and add the data
                foreach (IQuestion oConjointTask in oConjointTasks)
                {
                    // check to see how long the respondent spent on the question
                    long lResponseTime = GetTaskTime(oConjointTask, oRespondentRecord, oQuestsAndPages);

                    // Concepts has one row per concept slot and one column per attribute; entries
                    // not filled later stay 0.
                    ChoiceTask oNewTask = new ChoiceTask
                    {
                        TaskLabel = oConjointTask.Name,
                        ResponseTime = (int)lResponseTime,
                        Responses = new double[iNumConcepts],
                        Concepts = new double[iNumConcepts, this.m_oExercise.AttManager.Count]
                    };

                    if (bEstimateNone)
                    {
                        // The dual-response time is the task time divided by one more than the
                        // concept count, in integer arithmetic: 60 with 3 concepts and a
                        // dual-response None gives 60 / 4 = 15.
                        SetNoneSettings(oNewTask, oConjointTask, oRespondentRecord, (int)lResponseTime / (iNumConcepts + 1));
                    }

                    // build the response array
                    SetResponses(oNewTask, oConjointTask, oRespondentRecord, enumBwOptions);

                    // build the concept design
                    SetConceptDesign(oNewTask, oConjointTask, oRespondentRecord, oDesignFile);

                    oRespondent.AddTask(oNewTask);
                }

                oRespondents.Add(oRespondent);
            }

            return oRespondents;
        }

        /// <summary>
        /// This is responsible for creating the Hb .dat file.
        /// </summary>
        protected Boolean MakeBuildFile(EAnalysisSettings.Enum enumAnaType, List<IQuestion> oConjointTasks, CCBCDesignFile oDesignFile, BestWorstBuildOptions enumBwType, Boolean bEstimateNone,
                                        String strBuildFile, Byte[] abytBufferContents, VariableCodingMethod codingMethod, Boolean bIncludeDemographics,
                                        Double dTaskWeight, String strBuildHeader, out string strBuildReport, out int iNumRespondentsBuilt)
        {
            // get all the data needed
            RespondentsDataView oData = GetDataTable(enumAnaType, oConjointTasks, oDesignFile, enumBwType, bEstimateNone, true);

            // Runs the whole build: fetch rows including the respondent number, validate answers,
            // build respondents, then write them through CBCBuildFileWriter and collect a report.
            // CheckAnswers throws on the first out-of-range value before anything is written.
            // Returns false with a null report when the writer finds no valid data, otherwise true
            // with the report text.
            CheckAnswers(oData, oConjointTasks, enumBwType, bEstimateNone);

            if (bIncludeDemographics)
            {
                // The covariate helper is created again for every build with demographics, from
                // the HB alpha-matrix settings.
                this.m_oRespHbHelper = new CHBCovariateHelper(this.m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo);
                this.m_oRespHbHelper.RecodeIncludedCovariates();
            }

            List<CBCRespondent> oRespondents = MakeRespondents(oConjointTasks, oData, oDesignFile, bEstimateNone, enumBwType);

            this.m_oAnalysisDlg.Status = "Preparing project data...";

            // Here IGNORE_NONE_DATA depends only on bEstimateNone, and the task None option stays
            // 0 when None is not estimated.
            BuildRespondentOptions oResOption = 0;
            ChoiceTaskNoneOption oTaskNoneOption = 0;
            if (bEstimateNone)
            {
                switch(this.m_oExercise.NoneOption)
                {
                    case ENoneAlternative.Enum.TRADITIONAL: oTaskNoneOption = ChoiceTaskNoneOption.TRADITIONAL; break;
                    case ENoneAlternative.Enum.DUAL_RESPONSE: oTaskNoneOption = ChoiceTaskNoneOption.DUAL_RESPONSE; break;
                }
            }
            else
            {
                oResOption |= BuildRespondentOptions.IGNORE_NONE_DATA;
            }

            if (this.m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
            {
                switch (enumBwType)
                {
                    case BestWorstBuildOptions.ONLY_BEST: oResOption |= BuildRespondentOptions.ONLY_BEST_WORST; break;
                    case BestWorstBuildOptions.ONLY_WORST: oResOption |= BuildRespondentOptions.ONLY_WORST_BEST; break;
                }
            }

            // An unlisted response type falls back to DISCRETE_CHOICE here, whereas
            // MakeBuildRespondents falls back to CONSTANT_SUM.
            ChoiceTaskResponseType oResponseType = ChoiceTaskResponseType.DISCRETE_CHOICE;
            switch (this.m_oExercise.ResponseType)
            {
                case ECbcResponseType.Enum.CONSTANT_SUM: oResponseType = ChoiceTaskResponseType.CONSTANT_SUM; break;
                case ECbcResponseType.Enum.BEST_WORST: oResponseType = ChoiceTaskResponseType.BEST_WORST; break;
            }

            // ReplaceBlankLevels runs on the result of Clone, which is what the writer receives.
            // The report sections below read m_oExerciseAna.AttributeInfo instead.
            AttributeTable tmpAttInfo = m_oExerciseAna.AttributeInfo.Clone();
            tmpAttInfo.ReplaceBlankLevels();
            StringBuilder strReport = new StringBuilder();

            // The task weight is passed only for constant-sum builds; every other response type
            // uses 1.0. The using block disposes the writer on every exit, including the early
            // return and exceptions.
            using (CBCBuildFileWriter oWriter = CBCBuildFileWriter.Create(strBuildFile, tmpAttInfo, null, oTaskNoneOption, oResOption, codingMethod, oResponseType,
                                                                         bIncludeDemographics, (oResponseType == ChoiceTaskResponseType.CONSTANT_SUM) ? dTaskWeight : 1.0, abytBufferContents, null))
            {
                // add report header
                BuildReportSections(strReport, strBuildHeader, bEstimateNone, codingMethod, oTaskNoneOption, oConjointTasks, enumBwType);

                this.m_oAnalysisDlg.Status = "Preparing respondent data...";

                // Adds a line about the respondent limit to the report for lab, academic and
                // demonstration licenses.
                if (CGlobalVariables.Singleton.LicenseManager.IsLab || CGlobalVariables.Singleton.LicenseManager.IsAcademic)
                {
                    // if it's a labs license, limit to a certain number of people
                    strReport.AppendFormat("\r\nLab licenses are limited to {0} respondents.\r\n", 250);
                }

                if (CGlobalVariables.Singleton.LicenseManager.IsDemo)
                {
                    // if it's demonstration mode, limit to a certain number of people
                    strReport.AppendFormat("\r\nDemonstration mode is limited to {0} respondents.\r\n", 5);
                }

                this.m_oAnalysisDlg.Status = "0%";

                // A set, so an error message produced by many respondents is listed once in the
                // final message box.
                var oRespUnableToBuildMessages = new HashSet<string>();

                // write out the respondents
                for (int i = 0; i < oRespondents.Count; i++)
                {
                    CBCRespondent oRespondent = oRespondents[i];
                    RespondentRecord oRespRec = oData[i];

                    // MakeRespondents adds one task per listed task, so a larger count means the
                    // respondent list and the task list are out of step.
                    if (oRespondent.TaskCount > oConjointTasks.Count)
                        throw new Exception("A respondent has more tasks than are found in the task filter.  Please rebuild the task filter before continuing.");

                    double dRespWeight = 1;
                    if (this.m_oExerciseAna.WeightField != "" && IncludeWeight)
                    {
                        // Same weight rule as MakeBuildRespondents: a blank weight gives 0.
                        dRespWeight = oData[i].IsEmpty(this.m_oExerciseAna.WeightField) ? 0 : Convert.ToDouble(oRespRec[this.m_oExerciseAna.WeightField]);
                    }

                    // The percentage is a double turned into text: respondent 1 of 4 shows 25%.
                    this.m_oAnalysisDlg.Status = String.Format("Building respondent {0} ({1})...", oRespondent.ID, ((double)(i + 1) / oRespondents.Count) * 100 + "%");

                    if (bIncludeDemographics)
                    {
                        // Demographics are read from the same data row that produced the
                        // respondent.
                        oRespondent.Demographics = this.m_oRespHbHelper.GetDemographics(oRespRec);
                    }

                    String strErrorMessage = "";
                    // A respondent the writer rejects does not stop the build. Its message goes
                    // into the report and into the set used for the message box.
                    if (!oWriter.AddRespondent(oRespondent, dRespWeight, ref strErrorMessage))
                    {
                        strReport.AppendLine(strErrorMessage);
                        oRespUnableToBuildMessages.Add(strErrorMessage);
                    }
                }

                int iNumResp = 0;
                iNumRespondentsBuilt = 0;
                String strMessages = string.Empty;
                // EndBuild fills the two counts and any closing messages.
                CBCBuildFileWriter.BuildResult enumResult = oWriter.EndBuild(true, ref iNumRespondentsBuilt, ref iNumResp, ref strMessages);
                // When either count is zero, trailing periods are trimmed from the messages and a
                // line break separates them from the report.
                if (iNumRespondentsBuilt == 0 || iNumResp == 0)
                {
                    strMessages = strMessages.TrimEnd('.');
                    strReport.AppendLine();
                }
                strReport.Append(strMessages);

                // The fallback text is added after strMessages was appended to the report, so it
                // appears only in the message box below.
                if (iNumRespondentsBuilt == 0 && iNumResp == 0 && strMessages == "")
                {
                    strMessages += "No valid respondent data were found.  Please make sure respondents have CBC data.";
                    strReport.AppendLine();
                }

                // check for design deficiency notes
                if (oWriter.GetReport().IndexOf("**Warning: The design is deficient and will not converge.  Please check the model before continuing.") != -1)
                {
                    // Copies the deficiency warning into the returned report whenever the writer's
                    // own report contains it.
                    strReport.Append(System.Environment.NewLine + "**Warning: The design is deficient and will not converge.  Please check the model before continuing.");
                }

                // if there was no data, delete the .dat file and show a message
                if (enumResult == CBCBuildFileWriter.BuildResult.NO_VALID_DATA)
                {
                    // delete the file
                    try { File.Delete(strBuildFile); }
                    catch { } // didn't succeed in writing the file, so this might fail, but doesn't matter

                    // The rejection messages gathered above are appended after the writer's
                    // messages, joined by a comma and a line break.
                    string messagesToString = "";
                    if (oRespUnableToBuildMessages.Count > 0)
                    {
                        messagesToString = System.Environment.NewLine + System.Environment.NewLine +
                            "The errors that prevented analysis from running were: " + System.Environment.NewLine +
                            System.Environment.NewLine + string.Join(("," + System.Environment.NewLine), oRespUnableToBuildMessages);
                    }

                    MessageBox.Show(this.m_oAnalysisDlg, strMessages + messagesToString, "BRASATEC Web", MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);

                    // The build file was deleted above, so callers get false and no report.
                    strBuildReport = null;
                    return false;
                }
            }
            strBuildReport = strReport.ToString();
            return true;
        }

        /// <summary>
        /// Writes the report header: the title with the current time and the exercise name, a
        /// fixed-width attribute table, interactions, parameter and constraint counts, filters,
        /// best-worst mode and the task list.
        /// </summary>
        private void BuildReportSections(StringBuilder strBuilder, String strHeader, Boolean bEstimateNone, VariableCodingMethod codingMethod, ChoiceTaskNoneOption noneOption, List<IQuestion> oConjointTasks,
                                         BestWorstBuildOptions enumBwType)
        {
            strBuilder.AppendFormat("\r\n\r\n{0} Build Process ({1})\r\n=====================================================\r\n{2}\r\n\r\n",
                                   strHeader, DateTime.Now, m_oExercise.Name);

            strBuilder.Append("Attribute              Coding           Levels\r\n-----------------------------------------------------\r\n");

            IAttributeInfo oAttInfo = m_oExerciseAna.AttributeInfo;
            for (int iIndex = 0; iIndex < oAttInfo.AttributeCount; iIndex++)
            {
                // Labels are padded and cut to exactly 20 characters so the columns line up: Price
                // becomes Price plus 15 spaces, and a 25-character label loses its last 5.
                strBuilder.Append(oAttInfo.GetAttributeLabel(iIndex).PadRight(20).Substring(0, 20));

                switch (oAttInfo.GetAttributeCodingMethod(iIndex))
                {
                    case AttributeCodingMethod.CATEGORICAL:
                        // Only part-worth coding shows a level count.
                        strBuilder.AppendFormat("   Part Worth       {0}\r\n", oAttInfo.GetAttributeLevelCount(iIndex).ToString());
                        break;

                    case AttributeCodingMethod.LINEAR: strBuilder.Append("   Linear           N/A (Values centered)\r\n"); break;
                    case AttributeCodingMethod.USER: strBuilder.Append("   User-specified   N/A\r\n"); break;
                    case AttributeCodingMethod.EXCLUDED: strBuilder.Append("   Excluded         N/A\r\n"); break;
                }
            }

            for (int iIndex = 0; iIndex < oAttInfo.InteractionCount; iIndex++)
            {
                int iAtt1 = 0, iAtt2 = 0;

                // Each interaction is read as a pair of attribute indexes and printed by label.
                oAttInfo.GetInteraction(iIndex, ref iAtt1, ref iAtt2);

                strBuilder.AppendFormat("'{0}' interacts with '{1}'\r\n", oAttInfo.GetAttributeLabel(iAtt1), oAttInfo.GetAttributeLabel(iAtt2));
            }

            int iParameterCount = oAttInfo.GetCodedParameterCount(codingMethod, false, false);
            // None counts as one extra parameter only when it is estimated and the task None
            // option isn't NO_OPTION: 10 coded parameters become 11.
            if (bEstimateNone && noneOption != ChoiceTaskNoneOption.NO_OPTION)
            {
                iParameterCount++;

                strBuilder.AppendFormat("\r\nThe number of parameters to be estimated (including 'None') is {0}.\r\n", iParameterCount);
            }
            else
            {
                strBuilder.AppendFormat("\r\nThe number of parameters to be estimated is {0}.\r\n", iParameterCount);
            }

            // The constraint count is shown only when constraints are enabled and at least one
            // exists.
            if (m_oExerciseAna.Constraints.Enabled && ((IConstraintInfo)m_oExerciseAna.Constraints).ConstraintCount > 0)
            {
                strBuilder.AppendFormat("\r\nThe number of constraints to be used is {0}.\r\n", ((IConstraintInfo)m_oExerciseAna.Constraints).ConstraintCount);
            }

            // write out filters
            if (m_oExerciseAna.Filters.Count > 0)
            {
                // Filters are printed in the filter manager's user-friendly form.
                string strFilters = CGlobalVariables.Singleton.Study.FilterManager.FilterLogicToUserFriendly(m_oExerciseAna.Filters);
                strBuilder.AppendFormat("\r\nRespondent Filters\r\n-----------------------------------------------------\r\n{0}\r\n", strFilters);
            }

            if (this.m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
            {
                switch (enumBwType)
                {
                    case BestWorstBuildOptions.BOTH_BEST_WORST: strBuilder.Append("Best and worst responses for each task are included.\r\n"); break;
                    case BestWorstBuildOptions.ONLY_BEST: strBuilder.Append("Only the best responses for each task are included.\r\n"); break;
                    case BestWorstBuildOptions.ONLY_WORST: strBuilder.Append("Only the worst responses for each task are included.\r\n"); break;
                }
            }

            // list included tasks
            CQuestionManager oQuestMgr = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CQuestionManager).Name);
            // Only the counts are compared. When fewer tasks than the exercise total are included,
            // each name is listed on its own line; otherwise one sentence says all tasks are
            // included.
            if (oConjointTasks.Count != this.m_oExercise.GetNumChoiceTasksTotal(oQuestMgr))
            {
                strBuilder.AppendFormat("\r\nIncluded Tasks\r\n-----------------------------------------------------\r\n{0}\r\n", String.Join("\r\n", oConjointTasks.Select(q => q.Name)));
            }
            else
            {
                strBuilder.Append("\r\nAll tasks are included in estimation.\r\n");
            }
        }

        /// <summary>
        /// This looks through the given respondent to determine if they contain any
        /// design data.  We need to do this to account for the fact that the application
        /// can't determine if a respondent has a random design or a fixed design specifically.
        /// All the application knows is that they had at least one CBC either way, which makes
        /// it difficult when the question for fixed designs starts off where the question
        /// for the random ones ended.
        /// </summary>
        private Boolean ContainsDesignData(RespondentRecord oRespRec)
        {
            // Either column being non-empty is enough, so a respondent with only a version value
            // passes here and then fails in CheckDesignInfo for the missing design id.
            String strDesignIdCol = "sys_CBCDesignID_" + m_oExercise.Name;
            String strVersionCol = "sys_CBCVersion_" + m_oExercise.Name;

            return oRespRec.NotEmpty(strDesignIdCol) || oRespRec.NotEmpty(strVersionCol);
        }

        /// <summary>
        /// If the given respondent has indicated (in any field) that they have seen
        /// some CBC questions, then this will return <c>true</c>.
        /// </summary>
        private Boolean ContainsTaskData(RespondentRecord oRespRec)
        {
            // Every fetched column whose name starts with a task prefix counts, including suffixed
            // ones such as _b, _w, _none or _1.
            String strRandomPrefix = m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_RANDOM_TASK);
            String strFixedPrefix = m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_FIXED_TASK);

            Boolean bRtn = false;

            // The loop stops at the first non-empty task column.
            for (int i = 0; i < oRespRec.Schema.Columns.Count && !bRtn; i++)
            {
                String strColName = oRespRec.Schema.Columns[i].ColumnName;
                if (strColName.StartsWith(strRandomPrefix) || strColName.StartsWith(strFixedPrefix))
                    bRtn |= oRespRec.NotEmpty(i);
            }

            return bRtn;
        }

        /// <summary>
        /// This throws an error if the given respondent was presented with the
        /// given design but the tasks don't match up.
        /// </summary>
        private void CheckDesignInfo(RespondentRecord oRespRec, CCBCDesignFile oDesignFile)
        {
            // Does nothing when oDesignFile is null. Otherwise each kept respondent must have a
            // non-empty design id column whose parsed exercise id, design id and, for generated
            // designs, designer version equal the file's, compared as strings; the first mismatch
            // throws.
            String strExerciseId = "";
            String strDesignId = "";
            String strDesignerVersion = "";

            String strDesignIdCol = "sys_CBCDesignID_" + this.m_oExercise.Name;

            if (oDesignFile != null)
            {
                // The expected exercise id is the file's ExerciseId prefixed with CBC, and it is
                // compared with the exercise part parsed from the respondent's design id column.
                strExerciseId = "CBC" + oDesignFile.ExerciseId;
                strDesignId = oDesignFile.DesignId.ToString();
                strDesignerVersion = oDesignFile.DesignerVersion.ToString();
            }

            if (oDesignFile != null)
            {
                if (oRespRec.Schema.Columns.Contains(strDesignIdCol) && oRespRec.NotEmpty(strDesignIdCol))
                {
                    String strDesignInfo = oRespRec.GetString(strDesignIdCol);

                    String strRespExerId = "";
                    String strRespDesignId = "";
                    String strRespDesignerVersion = "";

                    GlobalMethods.ParseRespDesignInfo(strDesignInfo, ref strRespExerId, ref strRespDesignId, ref strRespDesignerVersion);

                    if (strRespExerId != strExerciseId)
                    {
                        throw new Exception("Incorrect Exercise ID in the data file for respondent #" + oRespRec.RespondentNumberingValueString + ".");
                    }

                    if (strRespDesignId != strDesignId)
                    {
                        throw new Exception("Incorrect Design ID in the data file for respondent #" + oRespRec.RespondentNumberingValueString + ".");
                    }

                    if (oDesignFile.IsGenerated())
                    {
                        // A blank designer version in the data is treated as version 2 before the
                        // comparison.
                        if (strRespDesignerVersion == "") strRespDesignerVersion = "2";

                        if (strRespDesignerVersion != strDesignerVersion)
                        {
                            throw new Exception("Incorrect Designer Version in the data file for respondent #" + oRespRec.RespondentNumberingValueString + ".");
                        }
                    }
                }
                else
                {
                    // Reached when the design column is absent or blank, for example when only the
                    // version column has data.
                    throw new Exception("Respondent #" + oRespRec.RespondentNumberingValueString + " is missing data for CBC Design ID");
                }
            }
        }

        /// <summary>
        /// This checks the respondent data to make sure that all needed
        /// questANS values are within range.
        /// </summary>
        protected void CheckAnswers(RespondentsDataView oData, IEnumerable<IQuestion> oConjointTasks, BestWorstBuildOptions enumBwOptions, Boolean bEstimateNone)
        {
            // determine how many concepts are present, need this for error checking
            int iNumConcepts = this.m_oExercise.ConceptsPerTask;
            // Checks each task's answer columns across all rows and throws at the first respondent
            // whose value is out of range. A traditional None widens the valid choice range by
            // one: with 3 concepts, answers 1 to 4 pass.
            if (this.m_oExercise.NoneOption == ENoneAlternative.Enum.TRADITIONAL)
                iNumConcepts += 1;

            // determine min and max constant sum possible
            double dConstSumMaxTotal = 0;
            double dConstSumMinTotal = 0;
            Boolean bIsConstSumValid = false;
            double dTmp;
            // The bounds are the total plus the over tolerance and the total minus the under
            // tolerance, so a total of 100 with 5 over and 3 under accepts 97 to 105. If any of
            // the three settings isn't a number, constant-sum sums are not checked at all.
            if (this.m_oExercise.ResponseType == ECbcResponseType.Enum.CONSTANT_SUM
                && GlobalMethods.IsDouble(this.m_oExercise.ConstSumTotal, out dTmp, false)
                && GlobalMethods.IsDouble(this.m_oExercise.ConstSumErrorOver, out dTmp, false)
                && GlobalMethods.IsDouble(this.m_oExercise.ConstSumErrorUnder, out dTmp, false))
            {
                bIsConstSumValid = true;
                dConstSumMaxTotal = GlobalMethods.StringToDouble(this.m_oExercise.ConstSumTotal) + GlobalMethods.StringToDouble(this.m_oExercise.ConstSumErrorOver);
                dConstSumMinTotal = GlobalMethods.StringToDouble(this.m_oExercise.ConstSumTotal) - GlobalMethods.StringToDouble(this.m_oExercise.ConstSumErrorUnder);
            }

            //for each conjoint task, ensure responses are within range
            foreach (IQuestion oQuest in oConjointTasks)
            {
                IQuestion task = oQuest;
                // for dual, none values are held in a separate column
                if (this.m_oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE & bEstimateNone)
                {
                    String strTask = task.Name + "_none";
                    // Dual-response None answers must be 1 or 2. A null from GetNullableInt64
                    // compares false against both bounds, so blank answers pass this range check
                    // and the ones below.
                    RespondentRecord oFirstRow = oData.FirstOrDefault(r => r.GetNullableInt64(strTask) < 1 || r.GetNullableInt64(strTask) > 2);
                    if (oFirstRow != null)
                    {
                        throw new Exception(String.Format("Respondent '{0}' has a value '{1}' that is out of range for '{2}'. Must be between {3} and {4}", oFirstRow.GetString(this.m_oExerciseAna.NumberingField), oFirstRow.GetString(strTask), strTask, 1, 2));
                    }
                }

                // get the other values (depending on the tasks style)
                switch (this.m_oExercise.ResponseType)
                {
                    case ECbcResponseType.Enum.DISCRETE_CHOICE:
                        // Discrete-choice answers must lie between 1 and the concept count,
                        // including any traditional None.
                        RespondentRecord oRow = oData.FirstOrDefault(r => r.GetNullableInt64(task.Name) < 1 || r.GetNullableInt64(task.Name) > iNumConcepts);
                        if (oRow != null)
                        {
                            throw new Exception(String.Format("Respondent '{0}' has a value '{1}' that is out of range for '{2}'. Must be between {3} and {4}", oRow.GetString(this.m_oExerciseAna.NumberingField), oRow.GetString(task.Name), task.Name, 1, this.m_oExercise.ConceptsPerTask));
                        }
                        break;

                    case ECbcResponseType.Enum.BEST_WORST:
                        if (enumBwOptions == BestWorstBuildOptions.BOTH_BEST_WORST || enumBwOptions == BestWorstBuildOptions.ONLY_BEST)
                        {
                            String strTask = task.Name + "_b";
                            // The best and worst columns are checked only in the modes that
                            // request them, with the same range from 1 to the concept count.
                            RespondentRecord oFirstRow = oData.FirstOrDefault(r => r.GetNullableInt64(strTask) < 1 || r.GetNullableInt64(strTask) > iNumConcepts);
                            if (oFirstRow != null)
                            {
                                throw new Exception(String.Format("Respondent '{0}' has a value '{1}' that is out of range for '{2}'. Must be between {3} and {4}", oFirstRow.GetString(this.m_oExerciseAna.NumberingField), oFirstRow.GetString(strTask), strTask, 1, this.m_oExercise.ConceptsPerTask));
                            }
                        }

                        if (enumBwOptions == BestWorstBuildOptions.BOTH_BEST_WORST || enumBwOptions == BestWorstBuildOptions.ONLY_WORST)
                        {
                            String strTask = task.Name + "_w";
                            RespondentRecord oFirstRow = oData.FirstOrDefault(r => r.GetNullableInt64(strTask) < 1 || r.GetNullableInt64(strTask) > iNumConcepts);
                            if (oFirstRow != null)
                            {
                                throw new Exception(String.Format("Respondent '{0}' has a value '{1}' that is out of range for '{2}'. Must be between {3} and {4}", oFirstRow.GetString(this.m_oExerciseAna.NumberingField), oFirstRow.GetString(strTask), strTask, 1, this.m_oExercise.ConceptsPerTask));
                            }
                        }
                        break;

                    case ECbcResponseType.Enum.CONSTANT_SUM:
                        if (bIsConstSumValid)
                        {
                            // The column names match those from AddColNames: task T with 3
                            // concepts gives T_1, T_2 and T_3.
                            String[] oColNames = new String[iNumConcepts];
                            for (int i = 1; i <= iNumConcepts; i++)
                            {
                                oColNames[i - 1] = task.Name + "_" + i;
                            }
                            double sum = 0;
                            // Rows with any blank share are skipped. For the others the shares are
                            // summed, and the sum of the row where FirstOrDefault stops is kept
                            // for the message.
                            RespondentRecord oRow2 = oData.FirstOrDefault(row =>
                            {
                                if (oColNames.All(row.NotEmpty))
                                {
                                    double sum2 = oColNames.Aggregate(0.0, (d, s) => d + row.GetDouble(s));
                                    sum = sum2;
                                    return sum2 < dConstSumMinTotal || sum2 > dConstSumMaxTotal;
                                }
                                return false;
                            });

                            if (oRow2 != null)
                            {
                                // Equal bounds mean both tolerances are zero, so the message asks
                                // for the exact total.
                                if (dConstSumMinTotal == dConstSumMaxTotal)
                                {
                                    throw new Exception(String.Format("The answers for respondent '{0}' for question '{2}' sum to '{1}' which is out of range. The answers must sum to {3}.", oRow2.GetString(this.m_oExerciseAna.NumberingField), sum, task.Name, dConstSumMinTotal));
                                }
                                else
                                {
                                    throw new Exception(String.Format("The answers for respondent '{0}' for question '{2}' sum to '{1}' which is out of range. The answers must sum to a value between {3} and {4}", oRow2.GetString(this.m_oExerciseAna.NumberingField), sum, task.Name, dConstSumMinTotal, dConstSumMaxTotal));
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the full column list in task order and records each task's own columns in
        /// m_oQuestToVars, replacing any earlier entry for the same name.
        /// </summary>
        private List<String> GetAnalysisDataColumnNames(List<IQuestion> oConjointTasks, BestWorstBuildOptions enumBwOptions, Boolean bEstimateNone)
        {
            int iNumConcepts = this.m_oExercise.ConceptsPerTask;
            if (this.m_oExercise.NoneOption == ENoneAlternative.Enum.TRADITIONAL)
                iNumConcepts += 1;

            // based on settings, we need different columns
            List<String> oRtn = new List<string>();

            foreach (IQuestion oQuest in oConjointTasks)
            {
                this.m_oQuestToVars[oQuest.Name] = AddColNames(oQuest.Name, iNumConcepts, enumBwOptions, bEstimateNone);
                oRtn.AddRange(this.m_oQuestToVars[oQuest.Name]);
            }

            return oRtn;
        }

        /// <summary>
        /// Returns one task's answer columns. Discrete choice uses the task name itself, best-worst
        /// uses _b and/or _w with _b first, and constant sum uses one numbered column per concept
        /// slot. A _none column is added for a dual-response None only when None is estimated, and
        /// never for constant sum.
        /// </summary>
        private List<String> AddColNames(String strQuestName, int iNumConcepts, BestWorstBuildOptions enumBwOptions, Boolean bEstimateNone)
        {
            List<String> oRtn = new List<string>();

            switch (this.m_oExercise.ResponseType)
            {
                case ECbcResponseType.Enum.DISCRETE_CHOICE:
                    oRtn.Add(strQuestName);

                    if (this.m_oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE & bEstimateNone)
                    {
                        // adding for "no option" on dual response
                        oRtn.Add(strQuestName + "_none");
                    }
                    break;

                case ECbcResponseType.Enum.BEST_WORST:
                    switch (enumBwOptions)
                    {
                        case BestWorstBuildOptions.BOTH_BEST_WORST:
                            oRtn.Add(strQuestName + "_b");
                            oRtn.Add(strQuestName + "_w");
                            break;

                        case BestWorstBuildOptions.ONLY_BEST:
                            oRtn.Add(strQuestName + "_b");
                            break;

                        case BestWorstBuildOptions.ONLY_WORST:
                            oRtn.Add(strQuestName + "_w");
                            break;
                    }

                    if (this.m_oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE & bEstimateNone)
                    {
                        // adding for "no option" on dual response
                        oRtn.Add(strQuestName + "_none");
                    }
                    break;

                case ECbcResponseType.Enum.CONSTANT_SUM:
                    // constant sum
                    for (int i = 1; i <= iNumConcepts; i++)
                    {
                        // Numbering starts at 1, so with a traditional None the last column is the
                        // None share: 3 concepts give T_1 to T_4.
                        oRtn.Add(strQuestName + "_" + i);
                    }
                    break;
            }

            return oRtn;
        }

        /// <summary>
        /// Given a CBC question, this will try to determine how much time the given row
        /// spent on the question.  If the information could not be found then <c>0</c> is
        /// returned.
        /// </summary>
        private static Int64 GetTaskTime(IQuestion oConjointQuestion, RespondentRecord oRow, IDictionary<string, int> oQuestToPage)
        {
            // get the page number for the question
            int iPageNum = oQuestToPage[oConjointQuestion.Name];

            // get the page time on the row
            string strPageTimeCol = "sys_pagetime_" + iPageNum;
            // The page lookup throws KeyNotFoundException when the task has no page entry. The
            // page time is split evenly over every question name mapped to that page, in integer
            // division: 90 on a page with 4 questions gives 22.
            long lTime;
            if (oRow.Schema.Columns.Contains(strPageTimeCol) && oRow.NotEmpty(strPageTimeCol))
            {
                lTime = oRow.GetInt64(strPageTimeCol);

                // get the number of conjoint tasks on the page by finding the number of times the page number is referenced in the question manager
                int iNumQuestsOnPage = oQuestToPage.Count(kv => kv.Value == iPageNum);
                // The divisor is at least 1, because the task itself maps to this page.
                lTime /= iNumQuestsOnPage;
            }
            else
            {
                lTime = 0;
            }

            return lTime;
        }

        private void SetNoneSettings(ChoiceTask oTask, IQuestion oConjointQuest, RespondentRecord oRow, int iDualResponseTime)
        {
            // depending on settings from the user, we may need to account for a "none" selection
            if (this.m_oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
            {
                // need to account for the default "None of these alternatives" that was asked
                String strDualResponseCol = this.m_oQuestToVars[oConjointQuest.Name].Find(s => s.EndsWith("_none"));

                // A missing or blank dual-response column marks the answer MISSING and returns
                // before the time is set.
                if (!oRow.Schema.Columns.Contains(strDualResponseCol) || oRow.IsEmpty(strDualResponseCol))
                {
                    oTask.DualResponseChoice = DualNoneResponse.MISSING;
                    return;
                }
                else
                {
                    // 1 maps to SELECTED and 2 to NONE. Any other value leaves DualResponseChoice
                    // unchanged, but the time is still set.
                    switch (oRow.GetInt32(strDualResponseCol))
                    {
                        case 1: oTask.DualResponseChoice = DualNoneResponse.SELECTED; break;
                        case 2: oTask.DualResponseChoice = DualNoneResponse.NONE; break;
                    }
                }

                // need to account for the amount of time the respondent spent on the none portion of the choice
                oTask.DualResponseTime = iDualResponseTime;
            }
        }

        private void SetResponses(ChoiceTask oTask, IQuestion oConjointQuest, RespondentRecord oRow, BestWorstBuildOptions enumBwOptions)
        {
            // With the _none column removed, oCols holds the response columns in AddColNames
            // order. For both best and worst, index 0 is _b and index 1 is _w; for worst only,
            // index 0 is _w.
            String[] oCols = this.m_oQuestToVars[oConjointQuest.Name].Where(s => !s.EndsWith("_none")).ToArray();

            //switch on enumTaskStyle
            switch (this.m_oExercise.ResponseType)
            {
                case ECbcResponseType.Enum.DISCRETE_CHOICE:
                    // determine which response was selected
                    if (oRow.NotEmpty(oCols[0]))
                    {
                        // Answers are 1-based: an answer of 2 sets Responses[1] to 1. An answer
                        // outside the array throws IndexOutOfRangeException, and on the
                        // MakeBuildFile path CheckAnswers has already thrown for such values.
                        int iResponse = oRow.GetInt32(oCols[0]) - 1;
                        oTask.Responses[iResponse] = 1;
                    }
                    break;

                case ECbcResponseType.Enum.BEST_WORST:
                    switch (enumBwOptions)
                    {
                        case BestWorstBuildOptions.BOTH_BEST_WORST:
                            if (oRow.NotEmpty(oCols[0]))
                            {
                                // record best response
                                int iResponse = oRow.GetInt32(oCols[0]) - 1;
                                oTask.Responses[iResponse] = 1;
                            }
                            if (oRow.NotEmpty(oCols[1]))
                            {
                                // record worst response
                                int iResponse = oRow.GetInt32(oCols[1]) - 1;
                                // The worst concept is marked -1; when best and worst name the
                                // same concept, the worst value overwrites the best.
                                oTask.Responses[iResponse] = -1;
                            }
                            break;

                        case BestWorstBuildOptions.ONLY_BEST:
                            if (oRow.NotEmpty(oCols[0]))
                            {
                                // record best response
                                int iResponse = oRow.GetInt32(oCols[0]) - 1;
                                oTask.Responses[iResponse] = 1;
                            }
                            break;

                        case BestWorstBuildOptions.ONLY_WORST:
                            if (oRow.NotEmpty(oCols[0]))
                            {
                                // record worst response
                                int iResponse = oRow.GetInt32(oCols[0]) - 1;
                                oTask.Responses[iResponse] = -1;
                            }
                            break;
                    }
                    break;

                case ECbcResponseType.Enum.CONSTANT_SUM:
                    // Share i+1 goes to Responses[i]; blank shares stay 0.
                    for (int i = 0; i < oCols.Length; i++)
                    {
                        if (oRow.NotEmpty(oCols[i]))
                        {
                            oTask.Responses[i] = oRow.GetDouble(oCols[i]);
                        }
                    }
                    break;
            }
        }

        private void SetConceptDesign(ChoiceTask oTask, IQuestion oConjointQuest, RespondentRecord oRow, CCBCDesignFile oDesignFile)
        {
            // Question types other than random and fixed tasks leave the concepts all zero and the
            // task type unchanged.
            switch (oConjointQuest.QuestionType)
            {
                case EQuestionType.Enum.CBC_RANDOM_TASK:
                    // calculate task number (0 based) and version (1 based)
                    oTask.TaskType = ChoiceTaskType.PRE_GEN_DESIGN;
                    // The task index is the number after the random-task prefix minus 1, so a
                    // suffix of 3 gives index 2. int.Parse throws if the rest of the name isn't a
                    // number.
                    Int32 iTask = int.Parse(oConjointQuest.Name.Substring(this.m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_RANDOM_TASK).Length)) - 1;
                    // A blank version becomes 0 - 1 = -1 and throws; version 5 selects index 4.
                    Int64 lVersion = (oRow.GetNullableInt64("sys_CBCVersion_" + this.m_oExercise.Name) ?? 0) - 1;
                    if (lVersion == -1)
                    {
                        throw new Exception("The required field 'sys_CBCVersion_" + m_oExercise.Name + "' is blank for respondent. ('" + this.m_oExerciseAna.NumberingField + " = " + oRow[this.m_oExerciseAna.NumberingField] + "')");
                    }

                    //grab the appropriate task data
                    Int32[] iData;
                    // The version's data is one flat array of level indexes, ordered by task, then
                    // concept, then attribute.
                    oDesignFile.GetVersion((int)lVersion, out iData);

                    //populate concepts array
                    int iIndex = iTask * this.m_oExercise.CBCDesignParams.ConceptsPerTask * this.m_oExercise.AttManager.Count;
                    // The start offset is the task index times the concepts per task times the
                    // attribute count: with 3 concepts and 4 attributes, task index 2 starts at
                    // 24.
                    for (int iConcept = 0; iConcept < this.m_oExercise.CBCDesignParams.ConceptsPerTask; iConcept++)
                    {
                        for (int iAtt = 0; iAtt < this.m_oExercise.AttManager.Count; iAtt++)
                        {
                            // Levels are 0-based in the design data and stored 1-based, so 0 in a
                            // concept means no level was set.
                            oTask.Concepts[iConcept, iAtt] = iData[iIndex++] + 1;
                        }
                    }
                    break;

                case EQuestionType.Enum.CBC_FIXED_TASK:
                    // calculate task number (0 based)
                    oTask.TaskType = ChoiceTaskType.USER_SPECIFIED;

                    // Fixed tasks are numbered the same way and looked up in
                    // FixedTaskDesignManager by that index.
                    iTask = int.Parse(oConjointQuest.Name.Substring(this.m_oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_FIXED_TASK).Length)) - 1;
                    CConjointTask oFixedTask = this.m_oExercise.FixedTaskDesignManager[iTask];

                    for (int iConcept = 0, iMaxCon = oFixedTask.Count; iConcept < iMaxCon; iConcept++)
                    {
                        CConjointConcept oConcept = oFixedTask[iConcept];
                        for (int iAtt = 0, iMaxAtt = oConcept.Count; iAtt < iMaxAtt; iAtt++)
                        {
                            // Uninitialized or hidden attributes stay 0; other levels are stored
                            // 1-based.
                            if (!oConcept.IsUninitializedAttribute(iAtt) && !oConcept.IsHiddenAttribute(iAtt))
                            {
                                oTask.Concepts[iConcept, iAtt] = oConcept[iAtt] + 1;
                            }
                        }
                    }

                    break;
            }
        }
    }
}
