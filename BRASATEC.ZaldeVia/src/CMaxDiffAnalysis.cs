/*
 * Builds per-respondent MaxDiff input (tasks, weights, covariates and anchor answers) from survey
 * data for the analyzers that derive from this abstract class. A derived class calls Initialize
 * first, then GetList (which also sets the parent item count), GetDesignFile and GetDataTable, and
 * PrepDbAnchoredScalingDirectLogic when direct anchoring is used, before GetRespondents.
 * GetRespondents walks each record, skips those whose stored design differs, decodes the
 * respondent's design version (remapped through a constructed list if needed) and turns each
 * answered set into a Task, tallying totals and best/worst positions in the shared settings
 * object. Direct-anchor logic strings are parsed, turned into LINQ expression trees and compiled
 * into delegates that GetAnchorResponses later reads by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using BRASATEC.Analysis.CBC;
using BRASATEC.Analysis.MaxDiff;
using BRASATEC.Data.HB;
using BRASATEC.ZaldeVia;
using BRASATEC.ZaldeVia.Data;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Shared MaxDiff data-preparation steps; the fields below are filled by Initialize and GetList
    /// and read by the later methods, so those two must run first.
    /// </summary>
    public abstract class CMaxDiffAnalysis : CAnalyzer
    {
        protected dlgAnalysis m_oAnalysisDlg;
        protected CMaxDiffExercise m_oExercise;
        protected CMaxDiffExerciseAna m_oExerciseAna;
        protected EAnalysisSettings.Enum m_oAnaType;
        /// <summary>
        /// Indices of the sets to analyze; they are zero-based, since data field names add 1 (index
        /// 2 reads fields such as "EX_3_b").
        /// </summary>
        protected CLongArray m_oSetsIncluded;
        /// <summary>
        /// Number of items in the parent list, set by GetList; InitVersionInfo uses it to size the
        /// constructed-list lookup.
        /// </summary>
        protected int m_iNumItems;
        protected CHBCovariateHelper m_oRespHbHelper;
        /// <summary>
        /// Compiled direct-anchor delegates keyed by their position among the non-empty DirectLogic
        /// entries, not by their position in DirectLogic itself.
        /// </summary>
        protected Dictionary<int, Func<RespondentRecord, BinaryAnchorResponse>> m_oDbDirectScaling;

        /// <summary>
        /// Stores the exercise, its analysis settings, dialog and analysis type, and starts an
        /// empty delegate dictionary; the two casts throw if a non-MaxDiff exercise is passed.
        /// </summary>
        protected void Initialize(IExercise oExercise, IExerciseAna oExerciseAna, dlgAnalysis oAnalysisDlg, EAnalysisSettings.Enum oAnaType)
        {
            m_oExercise = (CMaxDiffExercise)oExercise;
            m_oExerciseAna = (CMaxDiffExerciseAna)oExerciseAna;
            m_oSetsIncluded = m_oExerciseAna.SetsIncluded;
            m_oAnalysisDlg = oAnalysisDlg;
            m_oAnaType = oAnaType;
            m_oDbDirectScaling = new Dictionary<int, Func<RespondentRecord, BinaryAnchorResponse>>();
        }

        protected List<Respondent> GetRespondents(EAnalysisSettings.Enum enumType, IList oList, string strStatusPrefix,
                                                  CMaxDiffDesignFile oDesignFile, string strDesignerVersion,
                                                  string strDesignId, string strExName, RespondentsDataView oDataTable,
                                                  StringCollection colRespNums, CMaxDiffSettings oSettings)
        {
            CMaxDiffDesignParams designParams = m_oExercise.DesignParams;
            bool bWarningShown = false;
            int[,] versionSeen = null;
            int[] alListItems = null;
            List<Respondent> plRespondents = new List<Respondent>();
            AlphaMatrixInfo alphaMatrixInfo = m_oExerciseAna.HBSettings.CovariatesSettings.AlphaMatrixInfo;
            //Check to see if we need to process for covariates
            bool covariatesEnabled = m_oAnaType == EAnalysisSettings.Enum.MAXDIFF_HB && alphaMatrixInfo.XmlType == AlphaMatrixType.PropertyBased && alphaMatrixInfo.NumIncludedCovariates > 0;
            if (covariatesEnabled)
            {
                // The helper is created and its covariates recoded once, before the loop, because
                // GetDemographics is called on it for each record.
                m_oRespHbHelper = new CHBCovariateHelper(alphaMatrixInfo);
                m_oRespHbHelper.RecodeIncludedCovariates();
            }
            foreach (RespondentRecord oRespRec in oDataTable)
            {
                string strEx = "MXD" + m_oExercise.ExerciseId;
                // Records whose stored exercise id, design id or (for generated designs) designer
                // version differ are skipped; bWarningShown makes the warning box appear at most
                // once per call.
                if (!RespHasValidDesign(strExName, oRespRec, strEx, strDesignId, strDesignerVersion,
                                        oDesignFile.IsGenerated(), ref bWarningShown))
                    continue;

                // TotalResps counts respondents already accepted, so the status shows the number
                // this record would get; GetTasks raises it when the record yields its first task.
                m_oAnalysisDlg.Status = strStatusPrefix + (oSettings.TotalResps + 1);

                bool bRespHasSetData = false;
                Respondent oRespondent = new Respondent();
                // versionSeen is replaced for each record with that respondent's decoded design
                // version and is then read by GetTasks.
                InitVersionInfo(strExName, oRespRec, oDesignFile, oList, m_iNumItems, ref versionSeen);
                oRespondent.ID = oRespRec.RespondentNumberingValueString;
                // Weight rule: no weight field configured gives 1, a configured but empty field
                // gives 0, otherwise the stored value is used.
                oRespondent.Weight = string.IsNullOrEmpty(m_oExerciseAna.WeightField) ? 1 : oRespRec.IsEmpty(m_oExerciseAna.WeightField) ? 0 : oRespRec.GetDouble(m_oExerciseAna.WeightField);
                oRespondent.Demographics = covariatesEnabled? m_oRespHbHelper.GetDemographics(oRespRec) : null;
                oRespondent.Tasks = GetTasks(strExName, designParams, oRespRec, versionSeen, m_oSetsIncluded,
                                             ref bRespHasSetData, colRespNums, ref alListItems, oSettings);
                // GetAnchorResponses reads m_oDbDirectScaling, so PrepDbAnchoredScalingDirectLogic
                // must have run when direct logic is on.
                oRespondent.ItemAnchorResponses = m_oExerciseAna.UseDirectLogicInAnalysis ? GetAnchorResponses(oRespRec) : null;
                // A respondent with no included best or worst answer in any set yields no tasks
                // and is left out of the result.
                if (bRespHasSetData)
                    plRespondents.Add(oRespondent);
            }
            return plRespondents;
        }

        /// <summary>
        /// Reads the design file named from the study path, study name and the exercise's file-name
        /// suffix, and throws if its id is not the expected design id.
        /// </summary>
        protected CMaxDiffDesignFile GetDesignFile(long lDesignId)
        {
            CMaxDiffDesignFile oDesignFile = new CMaxDiffDesignFile();
            oDesignFile.ReadDesignFile(CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + m_oExercise.DesignFileNameSuffix);
            if (lDesignId != Convert.ToInt64(oDesignFile.DesignId))
                throw new Exception("Incorrect design file version.");
            return oDesignFile;
        }

        /// <summary>
        /// Looks up the exercise's list and its parent list through the list manager; both must
        /// exist or an exception is thrown.
        /// </summary>
        protected IList GetList(out CPredefinedList oPList)
        {
            CListManager listManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            IList oList = listManager.GetListByName(m_oExercise.ListName);
            if (oList == null)
                throw new Exception("The list that was associated with this exercise does not exist.");
            oPList = listManager.GetParentListByName(m_oExercise.ListName);
            if (oPList == null)
                throw new Exception("The parent list that was associated with this exercise does not exist.");
            // The item count comes from the parent list, so for a constructed list it is the full
            // item universe, not the per-respondent subset.
            m_iNumItems = oPList.Count;
            if (oList.ListType == EListType.Enum.CONSTRUCTED)
            {
                MessageBox.Show("Warning: This exercise used a constructed list.  Note that MaxDiff Scores Analysis will report incorrect results if some items were not seen by any respondents.  You may check for such items by running Counts Analysis and making sure that each item was shown to the sample of respondents.  If any items were not shown (indicated by ' * ' in the counts report), special data processing steps must be taken to achieve correct results for the items that were represented.  Contact Contoso Analytics for more information.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return oList;
        }

        /// <summary>
        /// Maps the exercise's indirect-response codes to anchor responses with their text, only
        /// when indirect scaling is both used by the exercise and enabled for analysis; otherwise
        /// null.
        /// </summary>
        protected IDictionary<DualAnchorResponse, string> GetDualAnchorText()
        {
            if (m_oExercise.UseIndirectScaling && m_oExerciseAna.UseIndirectInAnalysis)
            {
                var dAnchor = new Dictionary<DualAnchorResponse, string>();
                foreach (KeyValuePair<int, string> kv in m_oExercise.IndirectResponses)
                {
                    // Codes other than 1, 2 and 3 keep the None key; Dictionary.Add throws if two
                    // entries end up with the same key.
                    DualAnchorResponse newKey = DualAnchorResponse.None;
                    switch (kv.Key)
                    {
                    case 1: newKey = DualAnchorResponse.NoneOfTheseWereImportant; break;
                    case 2: newKey = DualAnchorResponse.AllOfTheseWereImportant; break;
                    case 3: newKey = DualAnchorResponse.SomeOfTheseWereImportant; break;
                    }
                    dAnchor.Add(newKey, kv.Value);
                }
                // None carries the label for sets whose anchor field is empty, matching what
                // GetTasks stores for them.
                dAnchor.Add(DualAnchorResponse.None, "Missing");
                return dAnchor;
            }
            return null;
        }

        /// <summary>
        /// Chooses which responses (best, worst or both) the analysis uses; the source setting
        /// depends on the analysis type, and any other type or value falls back to Both.
        /// </summary>
        protected MaxDiffIncludedResponses GetIncludedResponses()
        {
            BestWorstBuildOptions type = BestWorstBuildOptions.Both;
            switch (m_oAnaType)
            {
            case EAnalysisSettings.Enum.MAXDIFF_HB:
                type = m_oExerciseAna.HBSettings.BestWorstTaskType;
                break;
            case EAnalysisSettings.Enum.MAXDIFF_COUNTS:
                // Counts follows the exercise design itself: a best-only exercise gives Best,
                // every other response type gives Both.
                type = m_oExercise.MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_ONLY ?
                       BestWorstBuildOptions.Best : BestWorstBuildOptions.Both;
                break;
            case EAnalysisSettings.Enum.MAXDIFF_LOGIT:
                type = m_oExerciseAna.LogitSettings.BestWorstTaskType;
                break;
            case EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS:
                type = m_oExerciseAna.LatentClassSettings.BestWorstTaskType;
                break;
            }
            switch (type)
            {
            case BestWorstBuildOptions.Both: return MaxDiffIncludedResponses.Both;
            case BestWorstBuildOptions.Best: return MaxDiffIncludedResponses.Best;
            case BestWorstBuildOptions.Worst: return MaxDiffIncludedResponses.Worst;
            }
            return MaxDiffIncludedResponses.Both;
        }

        /// <summary>
        /// Picks the anchoring method from the two analysis flags; with both on it is
        /// DirectOrIndirect, with neither it is Constrained.
        /// </summary>
        protected AnchorMethod GetAnchorMethod()
        {
            if (m_oExerciseAna.UseDirectLogicInAnalysis && m_oExerciseAna.UseIndirectInAnalysis)
                return AnchorMethod.DirectOrIndirect;
            if (m_oExerciseAna.UseDirectLogicInAnalysis)
                return AnchorMethod.Direct;
            if (m_oExerciseAna.UseIndirectInAnalysis)
                return AnchorMethod.Indirect;
            return AnchorMethod.Constrained;
        }

        /// <summary>
        /// Returns one anchor response per DirectLogic entry, in the same order: empty logic gives
        /// Empty, and each non-empty entry runs the next compiled delegate.
        /// </summary>
        protected BinaryAnchorResponse[] GetAnchorResponses(RespondentRecord oRespRec)
        {
            var responses = new List<BinaryAnchorResponse>();
            int index = 0;
            foreach (string logic in m_oExerciseAna.DirectLogic)
            {
                if (logic == string.Empty)
                    responses.Add(BinaryAnchorResponse.Empty);
                else
                {
                    // index advances only for non-empty entries, matching dictionaryIdx in
                    // PrepDbAnchoredScalingDirectLogic; the indexer throws KeyNotFoundException if
                    // that method has not run.
                    var func = m_oDbDirectScaling[index];
                    responses.Add(func(oRespRec));
                    index++;
                }
            }
            return responses.ToArray();
        }

        /// <summary>
        /// Compiles each non-empty direct-anchor logic string into a delegate that classifies a
        /// respondent record as Include, NotInclude or Empty.
        /// </summary>
        protected void PrepDbAnchoredScalingDirectLogic()
        {
            int dictionaryIdx = 0;
            // Clearing first lets the method run again without keeping delegates from a previous
            // run.
            m_oDbDirectScaling.Clear();
            var lexer = new CSSILexer();
            var parser = new CSSIParser();
            // The symbol tables combine the analysis function and variable tables so the parser
            // and type checker can resolve names in the logic.
            var tables = new CSymbolTables(new Hashtable(), ScriptMethods.GetAnalysisFunctionSymbolTable(), ScriptMethods.GetAnalysisVariableSymbolTable());
            var typeChecker = new CTypeChecker();
            List<string> missingColumnNames = new List<string>();
            var expressions = new List<Expression>();
            CVerifyResultCollection oResults = new CVerifyResultCollection();
            foreach (string logic in m_oExerciseAna.DirectLogic)
            {
                // Don't create a method if the logic is empty. We'll be returning empty in cases where the logic is empty.
                if (logic == string.Empty)
                    continue;

                // Both lists are reused across logic strings, so they are cleared per string to
                // stop one string's columns or expressions leaking into the next.
                missingColumnNames.Clear();
                expressions.Clear();
                var respondentRecord = Expression.Parameter(typeof(RespondentRecord), "respondentrecord");
                parser.Parse(logic, tables);
                typeChecker.TypeCheck(parser.IL, tables);
                // Only top-level parsed items whose runtime type is named CILExpression are
                // translated; any other parsed items are ignored here.
                expressions.AddRange(
                    parser.IL.Cast<object>().Where(t => t.GetType().Name == "CILExpression")
                          .Select(t => IilExpressionToDynamicExpression(((CILExpression)t).GetIILExpression(), respondentRecord, missingColumnNames)));
                // Logic that names columns absent from the active data table is recorded as an
                // error and not compiled; after the loop the first such message is thrown.
                if (missingColumnNames.Count > 0)
                {
                    oResults.Add(new CVerifyResult()
                    {
                        ErrorLevel = 2,
                        ErrorMessage = "The following columns are missing: " + string.Join(",", missingColumnNames) + "Please adjust the binary response anchor logic to fix the issue.",
                    });
                    continue;
                }


                // Several top-level expressions are joined with short-circuit OR, so the record is
                // Include if any of them is true.
                Expression condition = expressions.Aggregate(Expression.OrElse);
                ConditionalExpression conditionBlock = Expression.Condition(condition, Expression.Constant(BinaryAnchorResponse.Include), Expression.Constant(BinaryAnchorResponse.NotInclude));
                // Every SYMBOL token in the logic is treated as a column to test for null, e.g.
                // "Q1 > 3" gives ["Q1"].
                List<string> listColumns = lexer.Tokenize(logic, tables).Where(token => token.Type == ETokenType.Enum.SYMBOL).Select(token => token.Value).ToList();

                if (listColumns.Count > 0)
                {
                    MethodInfo isnullresponse = typeof(RespondentRecord).GetMethod("IsNull", new[] { typeof(string) });
                    MethodCallExpression[] isTheString = listColumns.Select(s => Expression.Call(respondentRecord, isnullresponse, Expression.Constant(s, typeof(string)))).ToArray();
                    Expression isString = isTheString.Aggregate<Expression>(Expression.OrElse);
                    // The null test wraps the comparison, so a record with any referenced column
                    // null yields Empty before the logic is evaluated; for "Q1 > 3" the delegate
                    // is r => r.IsNull("Q1") ? Empty : (Q1 > 3 ? Include : NotInclude).
                    conditionBlock = Expression.Condition(isString, Expression.Constant(BinaryAnchorResponse.Empty), conditionBlock);
                }
                var method = Expression.Lambda<Func<RespondentRecord, BinaryAnchorResponse>>(conditionBlock, new[] { respondentRecord }).Compile();
                // dictionaryIdx counts compiled delegates only, so keys stay contiguous from 0
                // across non-empty logic strings.
                m_oDbDirectScaling[dictionaryIdx++] = method;
            }
            if (oResults.Count > 0)
            {
                throw new ArgumentException(oResults[0].ErrorMessage);
            }
        }

        /// <summary>
        /// Builds one Task per included set for a respondent, checks recorded answers against the
        /// design and adds best/worst totals and per-position counts to oSettings.
        /// </summary>
        protected Task[] GetTasks(string strExName, CMaxDiffDesignParams oDesignParams,
                                   RespondentRecord oRespRec, int[,] alVersion, CLongArray oSetsIncluded,
                                   ref bool bRespHasSetData, StringCollection colRespNums, ref int[] alListItems, CMaxDiffSettings oSettings)
        {
            List<Task> lTasks = new List<Task>();
            for (int iSetIdx = 0; iSetIdx < oSetsIncluded.Count; iSetIdx++)
            {
                int lSetIdx = oSetsIncluded[iSetIdx];

                // Determine if the best and/or worst responses are included for this set and respondent
                bool bBestSetIncluded, bWorstSetIncluded;
                bool bIncludeBest = oSettings.IncludeBest;
                bool bIncludeWorst = oSettings.IncludeWorst;
                int lNumItemsPerSet = oSettings.NumItemsPerSet;
                // A set is used for best (or worst) only when that side is enabled and the
                // respondent's field for it is not null.
                IncludeSet(lSetIdx, strExName, bIncludeBest, bIncludeWorst, oRespRec, out bBestSetIncluded, out bWorstSetIncluded);
                if (!bBestSetIncluded && !bWorstSetIncluded)
                    continue;

                Task oNewTask = new Task();
                int lBestSetCount, lWorstSetCount;
                // bRespHasSetData is false until the respondent's first included set, so the
                // respondent number and TotalResps are recorded once per respondent, and only if
                // at least one task is produced.
                if (!bRespHasSetData)
                {
                    colRespNums.Add(oRespRec.RespondentNumberingValueString);
                    oSettings.TotalResps++;
                    IncludedSetCount(oSetsIncluded, strExName, bIncludeBest,
                                     bIncludeWorst, oRespRec, out lBestSetCount, out lWorstSetCount);
                }
                int[] alSet = GetSet(lSetIdx, m_oExercise, alVersion);
                string strFldName = strExName + "_" + (lSetIdx + 1);
                if (bBestSetIncluded)
                {
                    // Data fields hold 1-based item numbers while the design holds 0-based
                    // indices; a stored 5 becomes item 4, which must appear in this set's design
                    // row.
                    oNewTask.Best = oRespRec.GetInt32(strFldName + "_b") - 1;
                    if (!alSet.Contains(oNewTask.Best))
                        throw new Exception(string.Format(
                            "Internal Respondent Number '{0}':\n\nThe value for data field '{1}' is not an item in the design for this set.  There may be a corruption in the design file and/or data file.  Please contact Contoso Analytics for help.",
                            oRespRec.InternalRespondentNumber, strFldName + "_b"));
                }
                if (bWorstSetIncluded)
                {
                    oNewTask.Worst = oRespRec.GetInt32(strFldName + "_w") - 1;
                    if (!alSet.Contains(oNewTask.Worst))
                        throw new Exception(string.Format(
                            "Internal Respondent Number '{0}':\n\nThe value for data field '{1}' is not an item in the design for this set.  There may be a corruption in the design file and/or data file.  Please contact Contoso Analytics for help.",
                            oRespRec.InternalRespondentNumber, strFldName + "_w"));
                }
                // The anchor is read only with indirect scaling on in both exercise and analysis;
                // an empty field gives None, and a value outside 1..3 throws in
                // DbToDualAnchorResponse.
                oNewTask.AnchorResponse = m_oExercise.UseIndirectScaling && m_oExerciseAna.UseIndirectInAnalysis
                                              ? oRespRec.IsEmpty(strExName + "_" + (lSetIdx + 1) + "_anchor") ? DualAnchorResponse.None
                                                    : DbToDualAnchorResponse(oRespRec.GetInt32(strExName + "_" + (lSetIdx + 1) + "_anchor"))
                                              : DualAnchorResponse.None;

                var alItems = new List<int>();
                // Items are taken from the decoded version row for this set, so for a constructed
                // list they are already parent-list indices.
                for (int i = 0; i < oDesignParams.NumItemsPerSet; i++)
                {
                    alItems.Add(alVersion[lSetIdx, i]);
                }
                oNewTask.Items = alItems.ToArray();

                // Counts how often the chosen best or worst item sat at each position in the set;
                // e.g. best at position 2 raises BestByPos[2].
                for (int i = 0; i < lNumItemsPerSet; i++)
                {
                    if (bBestSetIncluded && alSet[i] == oNewTask.Best)
                        oSettings.BestByPos[i]++;
                    if (bWorstSetIncluded && alSet[i] == oNewTask.Worst)
                        oSettings.WorstByPos[i]++;
                }
                if (bBestSetIncluded)
                    oSettings.TotalBestSets++;
                if (bWorstSetIncluded)
                    oSettings.TotalWorstSets++;
                lTasks.Add(oNewTask);
                bRespHasSetData = true;
            }
            return lTasks.ToArray();
        }

        /// <summary>
        /// Accepts stored anchor codes 1 to 3 and casts them straight to the enum; 0, negatives and
        /// 4 or more throw.
        /// </summary>
        private DualAnchorResponse DbToDualAnchorResponse(long val)
        {
            if (val < 4 && val > 0)
                return (DualAnchorResponse)val;
            throw new Exception("Indirect Question response must be between 1 and 3.");
        }

        /// <summary>
        /// Fetches respondent rows with the system fields needed here: respondent number, design
        /// id, version seen and, for a constructed list, the list's own column.
        /// </summary>
        protected RespondentsDataView GetDataTable(EAnalysisSettings.Enum enumType, string strExName, IList oList, bool bIgnoreRespNumError = false)
        {
            m_oAnalysisDlg.Status = "Retrieving respondent data from database";

            List<string> lExtraVars = new List<string>();
            lExtraVars.Add("sys_RespNum");
            lExtraVars.Add("sys_MXDDesignID_" + strExName);
            lExtraVars.Add("sys_MXDVersion_" + strExName);
            if (oList.ListType == EListType.Enum.CONSTRUCTED)
                lExtraVars.Add(oList.Name);
            var numbering = m_oExerciseAna.RespNumbering;
            // Only HB and latent class keep the configured respondent numbering; every other
            // analysis type uses internal numbering.
            switch (enumType)
            {
            case EAnalysisSettings.Enum.MAXDIFF_HB:
                break;
            case EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS:
                break;
            default:
                numbering = ERespondentNumbering.Enum.INTERNAL;
                break;
            }
            return GetDataTable(m_oAnalysisDlg, numbering, m_oExerciseAna.RespNumVar, lExtraVars, lExtraVars, m_oExerciseAna.RespFilter, bIgnoreRespNumError);
        }

        /// <summary>
        /// Sets each out flag to its include flag and clears it when the set's "_b" or "_w" field
        /// is null; e.g. exercise "EX", set index 0 checks "EX_1_b" and "EX_1_w".
        /// </summary>
        private static void IncludeSet(int lSetIdx, string strExName, bool bIncludeBest, bool bIncludeWorst,
                                      RespondentRecord oRespRec, out bool bBestSetIncluded, out bool bWorstSetIncluded)
        {
            string strPrefix = strExName + "_" + (lSetIdx + 1);

            bBestSetIncluded = bIncludeBest;
            if (bIncludeBest && oRespRec.IsNull(strPrefix + "_b"))
                bBestSetIncluded = false;

            bWorstSetIncluded = bIncludeWorst;
            if (bIncludeWorst && oRespRec.IsNull(strPrefix + "_w"))
                bWorstSetIncluded = false;
        }

        /// <summary>
        /// Counts, over all included sets, how many have a usable best answer and how many a usable
        /// worst answer for this respondent, using the same test as IncludeSet.
        /// </summary>
        private void IncludedSetCount(CLongArray oSetsIncluded, string strExerciseName, bool bIncludeBest,
                                                                     bool bIncludeWorst, RespondentRecord oRespRec,
                                                                     out int lBestSetCount, out int lWorstSetCount)
        {
            lBestSetCount = 0;
            lWorstSetCount = 0;
            for (int i = 0; i < oSetsIncluded.Count; i++)
            {
                bool bBestSetIncluded, bWorstSetIncluded;
                IncludeSet(oSetsIncluded[i], strExerciseName, bIncludeBest, bIncludeWorst, oRespRec,
                                        out bBestSetIncluded, out bWorstSetIncluded);
                if (bBestSetIncluded)
                    lBestSetCount++;
                if (bWorstSetIncluded)
                    lWorstSetCount++;
            }
        }

        /// <summary>
        /// Loads the respondent's design version (stored 1-based) from the design file into
        /// alVersion and, for a constructed list, rewrites each design entry from a
        /// constructed-list position to a parent-list item index.
        /// </summary>
        private static void InitVersionInfo(string strExName, RespondentRecord oRespRec, CMaxDiffDesignFile oDesignFile,
                                          IList oList, int lNumItems, ref int[,] alVersion)
        {
            string strVersionFieldSeen = "sys_MXDVersion_" + strExName;
            // A missing version field stops the whole run with an exception instead of skipping
            // the respondent.
            if (oRespRec.IsNull(strVersionFieldSeen))
                throw new Exception("Version seen information does not exist in the data file for internal respondent number " + oRespRec.InternalRespondentNumber + ".");
            int iVersion = oRespRec.GetInt32(strVersionFieldSeen) - 1;
            alVersion = oDesignFile.GetVersion(iVersion);

            EListType.Enum type = oList.ListType;
            if (type == EListType.Enum.CONSTRUCTED)
            {
                if (oRespRec.IsEmpty(oList.Name))
                    throw new Exception("Constructed list information does not exist in the data file for respondent number " + oRespRec.InternalRespondentNumber + ".");

                // The list column holds comma-separated 1-based parent item numbers; e.g. "3,1,5"
                // with 5 items gives the lookup [2,0,4,-1,-1].
                string[] aValue = oRespRec.GetString(oList.Name).Split(',');
                int[] alConstructedListItems = new int[lNumItems];
                for (int i = 0; i < aValue.Length; i++)
                    alConstructedListItems[i] = Convert.ToInt32(aValue[i]) - 1;
                // Positions beyond the respondent's list length are marked -1 so design entries
                // pointing at them can be detected.
                for (int i = aValue.Length; i < lNumItems; i++)
                    alConstructedListItems[i] = -1;
                int lNumSets = alVersion.GetLength(0);
                int lNumItemsPerSet = alVersion.GetLength(1);
                for (int i = 0; i < lNumSets; i++)
                {
                    for (int j = 0; j < lNumItemsPerSet; j++)
                    {
                        // Each design entry is used as a position in the constructed list; with
                        // the lookup above, entry 1 becomes parent item 0 and entry 3 hits -1 and
                        // throws.
                        alVersion[i, j] = alConstructedListItems[alVersion[i, j]];
                        if (alVersion[i, j] == -1)
                            throw new Exception("An error occurred while decoding the MaxDiff design using the specified constructed list.");
                    }
                }
            }
        }

        /// <summary>
        /// Copies one row of the version matrix, with the per-set item count from the exercise's
        /// design parameters; lSetIdx must be a valid row.
        /// </summary>
        private static int[] GetSet(int lSetIdx, CMaxDiffExercise oExercise, int[,] alVersion)
        {
            int numItemsPerSet = oExercise.DesignParams.NumItemsPerSet;
            int[] alSet = new int[numItemsPerSet];
            for (int i = 0; i < numItemsPerSet; i++)
                alSet[i] = alVersion[lSetIdx, i];
            return alSet;
        }

        /// <summary>
        /// Compares the exercise id, design id and, for generated designs, designer version parsed
        /// from the respondent's design-info field with the current ones; any difference makes the
        /// respondent invalid.
        /// </summary>
        private static bool RespHasValidDesign(string strExName, RespondentRecord oRespRec, string strExerciseId, string strDesignId,
                                        string strDesignerVersion, bool bGeneratedDesign, ref bool bWarningShown)
        {
            string strDID = "";
            string strEID = "";
            string strVersion = "";
            bool bValidResult = true;
            // An empty design-info field makes the respondent invalid without showing the warning,
            // since the warning is raised only in the branch that parsed the field.
            if (oRespRec.IsEmpty("sys_MXDDesignID_" + strExName))
                bValidResult = false;
            else
            {
                GlobalMethods.ParseRespDesignInfo(oRespRec.GetString("sys_MXDDesignID_" + strExName), ref strEID, ref strDID, ref strVersion);
                if (strEID != strExerciseId)
                    bValidResult = false;
                if (strDID != strDesignId)
                    bValidResult = false;
                if (bGeneratedDesign)
                {
                    // For a generated design an empty stored version counts as "1" before it is
                    // compared.
                    if (strVersion == "")
                        strVersion = "1";
                    if (strVersion != strDesignerVersion)
                        bValidResult = false;
                }
                if (!bValidResult && !bWarningShown)
                {
                    MessageBox.Show("One or more respondents encountered in the data file saw a different design than the current design.  These respondents will not be included in this scores analysis.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    bWarningShown = true;
                }
            }
            return bValidResult;
        }

        /// <summary>
        /// Translates one parsed logic node into an expression tree over the respondent-record
        /// parameter, dispatching on the node's runtime type name; null means the node cannot be
        /// translated, and callers pass that null upward.
        /// </summary>
        private Expression IilExpressionToDynamicExpression(IILExpression oExpression, ParameterExpression respondentRecord, List<string> missingColumns)
        {
            Expression resultExpression = null;
            switch (oExpression.GetType().Name)
            {
                case "CILNumber":
                    string val = oExpression.Token.Value;
                    while (val[0] == '0' && val.Length > 1) val = val.Substring(1); // trim leading 0s
                    if (val == ".") val = "0";
                    // Numbers become nullable doubles so they can be combined with values read
                    // through GetNullableDouble.
                    resultExpression = Expression.Convert(Expression.Constant(GlobalMethods.StringToDouble(val, false)), typeof(double?));
                    break;
                case "CILString":
                    resultExpression = Expression.Constant(oExpression.Token.Value.Replace("\\", "\\\\"));
                    break;
                case "CILSymbol":
                    // A column missing from the active data table is recorded for the caller's
                    // error message but still translated, so translation of the rest of the logic
                    // continues.
                    if (!RespondentsDataTable.ActiveRespondentsDataTable.Schema.Columns.Contains(oExpression.Token.Value))
                    {
                        missingColumns.Add(oExpression.Token.Value);
                    }
                    string getMethodName = "";
                    // The type checker's result for the symbol picks the RespondentRecord getter;
                    // any other type makes the node untranslatable.
                    switch (oExpression.ILType)
                    {
                        case EIlType.Enum.NUMBER_TYPE:
                            getMethodName = "GetNullableDouble";
                            break;
                        case EIlType.Enum.STRING_TYPE:
                            getMethodName = "GetString";
                            break;
                        case EIlType.Enum.BOOLEAN_TYPE:
                            getMethodName = "GetNullableBoolean";
                            break;
                        default:
                            return null;
                    }
                    var columnName = Expression.Constant(oExpression.Token.Value, typeof(string));
                    MethodInfo getValueMethod = typeof(RespondentRecord).GetMethod(getMethodName, new[] { typeof(string) });
                    resultExpression = Expression.Call(respondentRecord, getValueMethod, new Expression[] { columnName });
                    break;
                case "CILFunctionCall":
                    resultExpression = IlFunctionCallToExpressionTree((CILFunctionCall)oExpression, respondentRecord, missingColumns);
                    break;
                case "CILBinaryExpression":
                    resultExpression = IlBinaryExpressionToExpressionTree((CILBinaryExpression)oExpression, respondentRecord, missingColumns);
                    break;
                case "CILUnaryExpression":
                    resultExpression = IilUnaryExpressionToExpressionTree((CILUnaryExpression)oExpression, respondentRecord, missingColumns);
                    break;
            }
            return resultExpression;
        }

        /// <summary>
        /// Handles "not" (any letter case) and "-" as logical not and negation; any other unary
        /// operator returns its operand unchanged.
        /// </summary>
        private Expression IilUnaryExpressionToExpressionTree(CILUnaryExpression oUnaryExpression, ParameterExpression respondentRecord, List<string> missingColumns)
        {
            Expression resultExpression;
            Expression oneNumber = IilExpressionToDynamicExpression(oUnaryExpression.Expression, respondentRecord, missingColumns);
            if (oneNumber == null)
            {
                return null;
            }
            if (string.Compare(oUnaryExpression.Token.Value, "not", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                resultExpression = Expression.Not(oneNumber);
            }
            else if (oUnaryExpression.Token.Value == "-")
            {
                resultExpression = Expression.Negate(oneNumber);
            }
            else
            {
                resultExpression = oneNumber;
            }
            return resultExpression;
        }

        /// <summary>
        /// Translates both operands and maps the operator, matched after lowercasing so "AND" or
        /// "Mod" also match, to the matching expression node.
        /// </summary>
        private Expression IlBinaryExpressionToExpressionTree(CILBinaryExpression oIlBinaryExpression, ParameterExpression respondentRecord, List<string> missingColumns)
        {
            Expression resultExpression;
            Expression left = IilExpressionToDynamicExpression(oIlBinaryExpression.LeftExpression, respondentRecord, missingColumns);
            Expression right = IilExpressionToDynamicExpression(oIlBinaryExpression.RightExpression, respondentRecord, missingColumns);
            if (left == null | right == null)
            {
                return null;
            }
            switch (oIlBinaryExpression.Token.Value.ToLower())
            {
                case "^":
                    resultExpression = Expression.Power(left, right);
                    break;
                case "*":
                    resultExpression = Expression.Multiply(left, right);
                    break;
                case "/":
                    resultExpression = Expression.Divide(left, right);
                    break;
                case "mod":
                    resultExpression = Expression.Modulo(left, right);
                    break;
                case "+":
                    resultExpression = Expression.Add(left, right);
                    break;
                case "-":
                    resultExpression = Expression.Subtract(left, right);
                    break;
                case "<":
                    resultExpression = Expression.LessThan(left, right);
                    break;
                case ">":
                    resultExpression = Expression.GreaterThan(left, right);
                    break;
                case "<=":
                    resultExpression = Expression.LessThanOrEqual(left, right);
                    break;
                case ">=":
                    resultExpression = Expression.GreaterThanOrEqual(left, right);
                    break;
                case "=":
                    resultExpression = Expression.Equal(left, right);
                    break;
                case "<>":
                    resultExpression = Expression.NotEqual(left, right);
                    break;
                case "&":
                    resultExpression = Expression.Add(left, right);
                    break;
                case "and":
                    // "and" and "or" use short-circuit nodes, so the right side runs only when
                    // needed.
                    resultExpression = Expression.AndAlso(left, right);
                    break;
                case "or":
                    resultExpression = Expression.OrElse(left, right);
                    break;
                default:
                    // An unrecognized operator gives a block that evaluates both operands and
                    // yields the right one's value.
                    resultExpression = Expression.Block(left, right);
                    break;
            }
            return resultExpression;
        }

        /// <summary>
        /// Supports only CONTAINS and BLANK, matched in upper case; every other function becomes a
        /// constant null expression, which callers do not treat as a failed translation.
        /// </summary>
        private Expression IlFunctionCallToExpressionTree(CILFunctionCall oIlFunctionCall, ParameterExpression respondentRecord, List<string> missingColumns)
        {
            string strName = oIlFunctionCall.Token.Value;
            Expression arg1, arg2;
            MethodInfo ieo;
            Expression arg;
            strName = strName.ToUpper();
            switch (strName)
            {
                case "CONTAINS":
                    arg1 = IilExpressionToDynamicExpression(oIlFunctionCall.GetArgument(0), respondentRecord, missingColumns);
                    arg2 = IilExpressionToDynamicExpression(oIlFunctionCall.GetArgument(1), respondentRecord, missingColumns);
                    if (arg1 == null || arg2 == null)
                        return null;
                    ieo = typeof(string).GetMethod("IndexOf", new[] { typeof(string), typeof(int), typeof(StringComparison) });
                    // CONTAINS is a case-insensitive substring test: arg1.IndexOf(arg2, 0,
                    // OrdinalIgnoreCase) differs from -1 when arg2 occurs anywhere in arg1.
                    return Expression.NotEqual(Expression.Call(
                                                   arg1, ieo, arg2, Expression.Constant(0),
                                                   Expression.Constant(StringComparison.OrdinalIgnoreCase)),
                                               Expression.Constant(-1));
                case "BLANK":
                    arg = IilExpressionToDynamicExpression(oIlFunctionCall.GetArgument(0), respondentRecord, missingColumns);
                    if (arg == null)
                        return null;
                    MethodInfo toProcess = typeof(object).GetMethod("ToString");
                    // BLANK compares the argument with null and compares its ToString result with
                    // the empty string, and combines the two results with Or.
                    Expression isNull = Expression.Equal(arg, Expression.Constant(null));
                    Expression empty = Expression.Equal(Expression.Call(arg, toProcess), Expression.Constant(string.Empty));
                    return Expression.Or(isNull, empty);
                default:
                    return Expression.Constant(null);
            }
        }
    }
}
