/*
 * Checks and lists the paper-and-pencil values for one CBC exercise, keyed by names built from the
 * exercise name. Initialize reads the exercise settings, reads the design file when the exercise
 * has random tasks, and creates the per-respondent tables. PrepRespondent clears those tables, and
 * Verify checks each named value while recording constant sum totals or best and worst answers.
 * FinishRespondentVerify then checks those records across the respondent's tasks.
 * NamesInAccumulateFile produces the expected names, whose suffixes are the ones Verify and the
 * range checks read back. The Exercise setter must run before any other member, since every member
 * reads the exercise it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    public class CAccumulateCbcPnpData : IProvidePnpData
    {
        /// <summary>
        /// Suffix of a task's dual-response none answer; VerifyDiscreteChoiceResponse compares a
        /// name's last characters with it to choose the 1 to 2 range.
        /// </summary>
        private const string NONE_ENDING = "_none";

        /// <summary>
        /// Set by Initialize only when the exercise is constant sum and its total and both
        /// allowances parse as numbers; while false, no totals are collected or checked.
        /// </summary>
        private bool m_bCheckConstSumTotal;
        private bool m_bWriteDesignId;
        /// <summary>
        /// Inclusive bounds for a task's point total; for example, a total of 100 with 5 allowed
        /// over and 3 under gives 97 to 105.
        /// </summary>
        private double m_dConstSumMaxTotal;
        private double m_dConstSumMinTotal;
        /// <summary>
        /// Running point totals of the current respondent, keyed by value name up to and including
        /// its last underscore; created only when totals are checked.
        /// </summary>
        private Dictionary<string, double> m_dictConstSums;
        /// <summary>
        /// Best and worst answers of the current respondent that parse as integers, keyed by full
        /// value name; created only for best-worst exercises.
        /// </summary>
        private Dictionary<string, int> m_dictBestWorst;
        /// <summary>
        /// Design id and designer version from the design file, used only to build the design id
        /// value.
        /// </summary>
        private int m_lDesignId;
        private int m_lDesignerVersion;
        private CCbcExercise m_oExercise;

        /// <summary>
        /// Stores the exercise cast to a CBC exercise, so another exercise type fails here with an
        /// invalid cast.
        /// </summary>
        public IExercise Exercise
        {
            set { m_oExercise = (CCbcExercise)value; }
        }

        /// <summary>
        /// Yields a name and value only for exercises with random tasks, and empty strings
        /// otherwise; with exercise id 4, design id 12 and designer version 3 the value is
        /// "CBC4_12_3".
        /// </summary>
        public void AdditionalData(ref string strName, ref string strValue)
        {
            strName = "";
            strValue = "";
            if (m_bWriteDesignId == true)
            {
                strName = "sys_CBCDesignID_" + m_oExercise.Name;
                strValue = "CBC" + m_oExercise.ExerciseId + "_" + m_lDesignId + "_" + m_lDesignerVersion;
            }
        }

        /// <summary>
        /// CBC values need no conversion and are passed through unchanged.
        /// </summary>
        public string CsvValueToDatValue(string strName, string strValue)
        {
            return strValue;
        }

        public string FinalMessage()
        {
            return "";
        }

        /// <summary>
        /// Reports at most one error for the respondent; an empty string means the respondent
        /// passed.
        /// </summary>
        public void FinishRespondentVerify(ref string strError)
        {
            strError = "";
            // Only tasks with at least one nonblank, valid value have a total, so tasks left blank
            // are never compared with the bounds.
            if (m_bCheckConstSumTotal == true && m_dictConstSums.Values.Any(
                (value) => { return (value > m_dConstSumMaxTotal || value < m_dConstSumMinTotal); }) == true)
            {
                strError = "Accumulate Paper-and-Pencil encountered a CBC constant sum task in exercise '" + m_oExercise.Name + "' that has a total number of points allocated that is different from the exercise specifications.";
            }
            if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
            {
                // The question manager is fetched through the event manager to list the tasks of
                // this exercise.
                CQuestionManager oQuestionManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
                string strPrefix = m_oExercise.Name + "_";
                //get questions of exercise
                List<IQuestion> lstQuestions = oQuestionManager.Where(
                    (q) => {
                    // Only random and fixed CBC tasks of this exercise are compared; other
                    // questions sharing the prefix are skipped.
                    return ((q.QuestionType == EQuestionType.Enum.CBC_RANDOM_TASK || q.QuestionType == EQuestionType.Enum.CBC_FIXED_TASK) && 
                            q.Name.StartsWith(strPrefix));
                    }).ToList();

                // Filled by the TryGetValue calls in the filter below; a task clashes only when
                // both its _b and _w answers were recorded and are equal, so a task with either
                // answer blank passes.
                int iBest = 0;
                int iWorst = 0;
                //compare dict to see if any best and worst are the same
                foreach (IQuestion question in lstQuestions.Where(
                    question => { return m_dictBestWorst.TryGetValue(question.Name + "_b", out iBest) &&
                      m_dictBestWorst.TryGetValue(question.Name + "_w", out iWorst) && iBest == iWorst; }))
                {
                    strError = "Accumulate Paper-and-Pencil encountered a CBC task ('" + question.Name +
                        "') in exercise '" + m_oExercise.Name + "' that has the same best and worst response.";
                    // Only the first clashing task is reported.
                    break;
                }
            }
        }

        /// <summary>
        /// Resets the design id state and the constant sum flag on every call before reading the
        /// exercise settings again.
        /// </summary>
        public void Initialize(ECvaPaperAndPencilAnswerType.Enum enumCvaAnsType, EMaxdiffPaperAndPencilAnswerType.Enum enumMaxDiffAnsType)
        {
            m_bWriteDesignId = false;
            m_lDesignId = 0;
            m_lDesignerVersion = 0;
            //if there are any CBC_RANDOM_TASK questions
            if (m_oExercise.GetNumChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, null) > 0)
            {
                // The design file is read only when random tasks exist; its path joins the study
                // folder, the study name and the exercise's design file suffix.
                m_bWriteDesignId = true;
                CCBCDesignFile oCbcDesignFile = new CCBCDesignFile();
                oCbcDesignFile.ReadDesignFile(CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name +
                    m_oExercise.DesignFileNameSuffix);
                m_lDesignId = oCbcDesignFile.DesignId;
                m_lDesignerVersion = oCbcDesignFile.DesignerVersion;
            }
            double dValue;
            double dUnder;
            double dOver;
            m_bCheckConstSumTotal = false;
            // The IsDouble calls only test the three settings; the bounds below parse them again
            // with StringToDouble.
            if (m_oExercise.ResponseType == ECbcResponseType.Enum.CONSTANT_SUM && 
                GlobalMethods.IsDouble(m_oExercise.ConstSumTotal, out dValue, true) &&
                GlobalMethods.IsDouble(m_oExercise.ConstSumErrorOver, out dOver, true) &&
                GlobalMethods.IsDouble(m_oExercise.ConstSumErrorUnder, out dUnder, true))
            {
                m_bCheckConstSumTotal = true;
                m_dConstSumMaxTotal = GlobalMethods.StringToDouble(m_oExercise.ConstSumTotal, true) +
                    GlobalMethods.StringToDouble(m_oExercise.ConstSumErrorOver, true);
                m_dConstSumMinTotal = GlobalMethods.StringToDouble(m_oExercise.ConstSumTotal, true) -
                    GlobalMethods.StringToDouble(m_oExercise.ConstSumErrorUnder, true);
                m_dictConstSums = new Dictionary<string, double>();
            }
            // PrepRespondent and Verify use this table for best-worst exercises without a null
            // check, so it has to be created here.
            if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
            {
                m_dictBestWorst = new Dictionary<string, int>();
            }
        }

        /// <summary>
        /// Lists the version name first, then the value names of each question whose name starts
        /// with the exercise name and an underscore, walking the question manager until it returns
        /// a negative index.
        /// </summary>
        public List<string> NamesInAccumulateFile()
        {
            int lIdx;
            List<string> lstNames;
            string strPrefix;

            lstNames = new List<string>();
            lstNames.Add(GetVersionName());
            strPrefix = m_oExercise.Name + "_";
            lIdx = CGlobalVariables.Singleton.Study.QuestionManager.GetFirstIdxOfPrefix(strPrefix);
            while (lIdx >= 0)
            {
                // Discrete choice gives one name per task, plus a _none name when the none option
                // is a dual response.
                if (m_oExercise.ResponseType == ECbcResponseType.Enum.DISCRETE_CHOICE)
                {
                    lstNames.Add(CGlobalVariables.Singleton.Study.QuestionManager[lIdx].Name);
                    if (m_oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
                    {
                        lstNames.Add(CGlobalVariables.Singleton.Study.QuestionManager[lIdx].Name + NONE_ENDING);
                    }
                }
                else if (m_oExercise.ResponseType == ECbcResponseType.Enum.CONSTANT_SUM)
                {
                    // Constant sum gives one name per concept, numbered from 1, plus one more for
                    // a traditional none; 3 concepts with a traditional none on task Ex_1 give
                    // Ex_1_1 to Ex_1_4.
                    int lConceptsPerTask = m_oExercise.ConceptsPerTask;
                    if (m_oExercise.NoneOption == ENoneAlternative.Enum.TRADITIONAL)
                    {
                        lConceptsPerTask = lConceptsPerTask + 1;
                    }
                    for (int lConceptsRated = 0; lConceptsRated < lConceptsPerTask; ++lConceptsRated)
                    {
                        lstNames.Add(CGlobalVariables.Singleton.Study.QuestionManager[lIdx].Name + "_" + (lConceptsRated + 1));
                    }
                }
                else if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
                {
                    // Best-worst gives a _b and a _w name per task, plus _none for a dual-response
                    // none.
                    lstNames.Add(CGlobalVariables.Singleton.Study.QuestionManager[lIdx].Name + "_b");
                    lstNames.Add(CGlobalVariables.Singleton.Study.QuestionManager[lIdx].Name + "_w");
                    if (m_oExercise.NoneOption == ENoneAlternative.Enum.DUAL_RESPONSE)
                    {
                        lstNames.Add(CGlobalVariables.Singleton.Study.QuestionManager[lIdx].Name + NONE_ENDING);
                    }
                }
                lIdx = CGlobalVariables.Singleton.Study.QuestionManager.GetNextQuestionWithPrefix(strPrefix, lIdx);
            }

            return lstNames;
        }

        /// <summary>
        /// Clears the totals and best-worst answers so that values from the previous respondent are
        /// not carried over.
        /// </summary>
        public void PrepRespondent()
        {
            if (m_bCheckConstSumTotal == true)
            {
                m_dictConstSums.Clear();
            }
            if (m_oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
            {
                m_dictBestWorst.Clear();
            }
        }

        /// <summary>
        /// Returns true for a passing value, or false with a reason; the version name is tested
        /// first, so a blank version goes to the version check instead of counting as missing data.
        /// </summary>
        public bool Verify(string strName, string strValue, ref string strReason)
        {
            strReason = "";
            if (strName == GetVersionName())
            {
                return VerifyVersion(strValue, ref strReason);
            }
            if (strValue == "")
            {       // Missing data
                return true;
            }

            switch (m_oExercise.ResponseType)
            {
                case ECbcResponseType.Enum.BEST_WORST:
                    // Only values that parse as integers are kept for the best and worst comparison;
                    // the range check below supplies the reason for any other value.
                    int lBestWorstValue;
                    if (int.TryParse(strValue, out lBestWorstValue))
                    {
                        // The indexer keeps the last value if a name is verified twice.
                        m_dictBestWorst[strName] = lBestWorstValue;
                    }
                    // Best and worst answers, and the _none answer, use the same ranges as a
                    // discrete choice.
                    return VerifyDiscreteChoiceResponse(strName, strValue, ref strReason);
                case ECbcResponseType.Enum.DISCRETE_CHOICE:
                    return VerifyDiscreteChoiceResponse(strName, strValue, ref strReason);
                case ECbcResponseType.Enum.CONSTANT_SUM:
                    return VerifyConstSumResponse(strName, strValue, ref strReason);
                // Any other response type rejects every nonblank value with an empty reason.
                default:
                    break;
            }
            return false;
        }


        private string GetVersionName()
        {
            return "sys_CBCVersion_" + m_oExercise.Name;
        }

        /// <summary>
        /// Accepts any number that is not negative, decimals included, and adds it to its task's
        /// total when totals are checked.
        /// </summary>
        private bool VerifyConstSumResponse(string strName, string strValue, ref string strReason)
        {
            NumericValidator oValidator;
            bool bRet;

            oValidator = new NumericValidator();
            oValidator.AllowDecimal = true;
            oValidator.AllowEmpty = false;
            oValidator.AllowNegative = false;
            oValidator.AllowScript = false;
            oValidator.Text = strValue;
            bRet = oValidator.Verify();
            if (bRet == false)
            {
                strReason = "The value must be greater than or equal to zero.";
            }
            else
            {
                if (m_bCheckConstSumTotal == true)
                {
                    // For Ex_1_3 the key is Ex_1_, so Ex_1_1 to Ex_1_4 add up under one key;
                    // values 40, 35 and 30 give 105.
                    string strNameProtoTask = strName.Substring(0, strName.LastIndexOf("_") + 1);
                    if (!m_dictConstSums.ContainsKey(strNameProtoTask))
                    {
                        m_dictConstSums.Add(strNameProtoTask, GlobalMethods.StringToDouble(strValue, false));
                    }
                    else
                    {
                        // The entry is replaced with the updated sum so the running total for the
                        // task keeps growing.
                        double dCurrentValue = m_dictConstSums[strNameProtoTask];
                        dCurrentValue += GlobalMethods.StringToDouble(strValue, false);
                        m_dictConstSums.Remove(strNameProtoTask);
                        m_dictConstSums.Add(strNameProtoTask, dCurrentValue);
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Chooses the allowed range from the name, then requires a whole number within it.
        /// </summary>
        private bool VerifyDiscreteChoiceResponse(string strName, string strValue, ref string strReason)
        {
            NumericValidator oValidator;
            bool bRet;
            int lUpperLimit;
            int lLowerLimit;

            // See if checking on none response, otherwise check against the number of concept per tasks
            if (strName.Substring(strName.Length - NONE_ENDING.Length) == NONE_ENDING)
            {
                // A dual-response none answer must be 1 or 2.
                lLowerLimit = 1;
                lUpperLimit = 2;
            }
            else
            {
                lLowerLimit = 1;
                // Otherwise the answer is a concept position from 1 to ConceptsPerTask, plus one
                // for a traditional none, so 3 concepts with a traditional none allow 1 to 4.
                lUpperLimit = m_oExercise.ConceptsPerTask;
                if (m_oExercise.NoneOption == ENoneAlternative.Enum.TRADITIONAL)
                {       // Will have a none as one of the alternatives
                    lUpperLimit = lUpperLimit + 1;
                }
            }

            oValidator = new NumericValidator();
            oValidator.AllowDecimal = false;
            oValidator.AllowEmpty = false;
            oValidator.AllowNegative = false;
            oValidator.AllowScript = false;
            oValidator.Text = strValue;
            bRet = oValidator.VerifyBetween(lLowerLimit, lUpperLimit);
            if (bRet == false)
            {
                strReason = "The value must be an integer between " + lLowerLimit + " and " + lUpperLimit +
                    ".  Use a blank value for missing data.";
            }

            return bRet;
        }

        /// <summary>
        /// The version must be a whole number from 1 to the number of designs in the exercise's
        /// design parameters.
        /// </summary>
        private bool VerifyVersion(string strValue, ref string strReason)
        {
            NumericValidator oValidator;
            bool bRet;

            oValidator = new NumericValidator();
            oValidator.AllowDecimal = false;
            oValidator.AllowEmpty = false;
            oValidator.AllowNegative = false;
            oValidator.AllowScript = false;
            oValidator.Text = strValue;
            bRet = oValidator.VerifyBetween(1, m_oExercise.CBCDesignParams.NumDesigns);
            if (bRet == false)
            {
                strReason = "The version number must be an integer between 1 and the current number of versions which is " +
                    m_oExercise.CBCDesignParams.NumDesigns + ".";
            }

            return bRet;
        }
    }
}
