/*
 * Checks and converts the paper-and-pencil best, worst and anchor answers of one MaxDiff exercise,
 * given either as item numbers or as positions within a set. Initialize stores the answer type and
 * reads the design file. For each respondent, PrepRespondent resets the state, VerifyVersion
 * records the design version, and each accepted best or worst answer is kept in a name-to-value
 * table. FinishRespondentVerify uses that version's design rows to confirm that item-number
 * answers belong to their set, and CsvValueToDatValue uses them to turn a position into an item
 * number. Both therefore need the same respondent's version value to have passed Verify first.
 */
using System;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    public class CAccumulateMaxDiffPnpData : IProvidePnpData
    {
        private EMaxdiffPaperAndPencilAnswerType.Enum m_enumMaxDiffAnsType;
        /// <summary>
        /// The current respondent's 1-based design version; it is -1 after PrepRespondent until a
        /// valid version value is verified.
        /// </summary>
        private int m_lRespVersion;
        private CMaxDiffDesignFile m_oDesignFile;
        /// <summary>
        /// The current respondent's accepted best and worst answers, keyed by value name; anchors
        /// and blanks are never stored.
        /// </summary>
        private Dictionary<string, string> m_dictNameValue;
        private CMaxDiffExercise m_oExercise;

        public IExercise Exercise
        {
            set { m_oExercise = (CMaxDiffExercise)value; }
        }

        /// <summary>
        /// Always yields the design id value, for example "MXD4_12_3" for exercise id 4, design id
        /// 12 and designer version 3, using the design file that Initialize read.
        /// </summary>
        public void AdditionalData(ref string strName, ref string strValue)
        {
            strName = "sys_MXDDesignID_" + m_oExercise.Name;
            strValue = "MXD" + m_oExercise.ExerciseId + "_" + m_oDesignFile.DesignId + "_" + m_oDesignFile.DesignerVersion;
        }

        /// <summary>
        /// Only nonblank, non-version values of a positions import are converted, and
        /// AlternativeToItemNumber hands anchors back unchanged.
        /// </summary>
        public string CsvValueToDatValue(string strName, string strValue)
        {
            if (strValue != "" && strName != GetVersionName() && m_enumMaxDiffAnsType == EMaxdiffPaperAndPencilAnswerType.Enum.ALTERNATIVES)
            {
                return AlternativeToItemNumber(strName, strValue);
            }
            else
            {
                return strValue;
            }
        }


        public string FinalMessage()
        {
            return "";
        }

        /// <summary>
        /// Item-number answers get their set membership check here, once the version is known;
        /// position answers were already limited to 1 to the set size.
        /// </summary>
        public void FinishRespondentVerify(ref string strError)
        {
            strError = "";
            if (m_enumMaxDiffAnsType == EMaxdiffPaperAndPencilAnswerType.Enum.ITEM_NUMBERS)
            {
                VerifyItemNumbersFinal(ref strError);
            }
        }

        /// <summary>
        /// Only the MaxDiff answer type is kept; the table created here is what PrepRespondent and
        /// VerifyUniqueValue use.
        /// </summary>
        public void Initialize(ECvaPaperAndPencilAnswerType.Enum enumCvaAnsType, EMaxdiffPaperAndPencilAnswerType.Enum enumMaxDiffAnsType)
        {
            m_dictNameValue = new Dictionary<string, string>();
            m_enumMaxDiffAnsType = enumMaxDiffAnsType;
            m_oDesignFile = new CMaxDiffDesignFile();
            m_oDesignFile.ReadDesignFile(CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name +
                m_oExercise.DesignFileNameSuffix);
        }

        /// <summary>
        /// Lists the version name first, then for each set question carrying the exercise prefix a
        /// _b name, a _w name or both, depending on the response type, plus an _anchor name when
        /// indirect scaling is used.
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
                if (m_oExercise.MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_AND_WORST ||
                    m_oExercise.MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_ONLY)
                {
                    lstNames.Add(CGlobalVariables.Singleton.Study.QuestionManager[lIdx].Name + "_b");
                }
                if (m_oExercise.MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_AND_WORST ||
                    m_oExercise.MaxDiffResponseType == EMaxdiffResponses.Enum.WORST_ONLY)
                {
                    lstNames.Add(CGlobalVariables.Singleton.Study.QuestionManager[lIdx].Name + "_w");
                }
                if (m_oExercise.UseIndirectScaling == true)
                {
                    lstNames.Add(CGlobalVariables.Singleton.Study.QuestionManager[lIdx].Name + "_anchor");
                }
                lIdx = CGlobalVariables.Singleton.Study.QuestionManager.GetNextQuestionWithPrefix(strPrefix, lIdx);
            }

            return lstNames;
        }

        /// <summary>
        /// Clears the version and stored answers so that values from the previous respondent are
        /// not reused.
        /// </summary>
        public void PrepRespondent()
        {
            m_lRespVersion = -1;
            m_dictNameValue.Clear();
        }

        /// <summary>
        /// The version name is checked before the blank test, so a blank version is not accepted as
        /// missing data; names not ending in _b, _w or _anchor, and other answer types, return
        /// false with an empty reason.
        /// </summary>
        public bool Verify(string strName, string strValue, ref string strReason)
        {
            bool bRet;

            bRet = false;
            strReason = "";
            if (strName == GetVersionName())
            {
                return VerifyVersion(strValue, ref strReason);
            }
            if (strValue == "")
            {       // Missing data
                return true;
            }
            if (strName.EndsWith("_b") || strName.EndsWith("_w"))
            {
                switch (m_enumMaxDiffAnsType)
                {
                    case EMaxdiffPaperAndPencilAnswerType.Enum.ALTERNATIVES:
                        bRet = VerifyAlternatives(strValue, ref strReason);
                        break;
                    case EMaxdiffPaperAndPencilAnswerType.Enum.ITEM_NUMBERS:
                        bRet = VerifyItemNumbers(strValue, ref strReason);
                        break;
                }
                // Only answers that pass the range check reach the uniqueness check, which is also
                // where they are stored.
                if (bRet == true)
                {
                    return VerifyUniqueValue(strName, strValue, ref strReason);
                }
            }
            else if (strName.EndsWith("_anchor"))
            {       //anchor value
                // Anchors are compared as text, so only exactly 1, 2 or 3 passes.
                if (strValue == "1" || strValue == "2" || strValue == "3")
                {
                    return true;
                }
                else
                {
                    strReason = "The value must be an integer between 1 and 3.  Use a blank value for missing data.";
                }
            }
            return false;
        }

        /// <summary>
        /// Turns a 1-based position within a set into the 1-based item number that the respondent's
        /// design version shows at that position.
        /// </summary>
        private string AlternativeToItemNumber(string strName, string strValue)
        {
            int[,] alDesign;
            string strQuestionName;
            int lPosition;
            string strNum;

            // The design version is indexed from 0, so this depends on m_lRespVersion having been
            // set by VerifyVersion for the same respondent.
            alDesign = m_oDesignFile.GetVersion(m_lRespVersion - 1);
            strQuestionName = m_oExercise.Name + "_";
            lPosition = -1;
            if (strName.EndsWith("_anchor"))
            {
                return strValue;
            }
            // For Ex_3_b, removing the prefix Ex_ and the two-character suffix leaves 3.
            strNum = strName.Substring(strQuestionName.Length, (strName.Length - strQuestionName.Length - 2)); // Dropping the _b and _w at the end
            lPosition = int.Parse(strNum) - 1;      // Converting base 1 to base 0

            // Design entries are 0-based item indexes; if row 2 of the version holds 6, 1, 8, 3, a
            // value of 2 reads entry 1 and returns "2".
            return (alDesign[lPosition, int.Parse(strValue) - 1] + 1).ToString();
        }

        private string GetVersionName()
        {
            return "sys_MXDVersion_" + m_oExercise.Name;
        }

        private bool VerifyAlternatives(string strValue, ref string strReason)
        {
            NumericValidator oValidator;
            bool bRet;

            oValidator = new NumericValidator();
            oValidator.AllowDecimal = false;
            oValidator.AllowEmpty = false;
            oValidator.AllowNegative = false;
            oValidator.AllowScript = false;
            oValidator.Text = strValue;
            bRet = oValidator.VerifyBetween(1, m_oExercise.DesignParams.NumItemsPerSet);
            if (bRet == false)
            {
                strReason = "The value (alternative) must be an integer between 1 and " +
                    m_oExercise.DesignParams.NumItemsPerSet +
                    ".  Use a blank value for missing data.";
                return bRet;
            }
            return bRet;
        }

        /// <summary>
        /// The item range comes from NumItems or, when that is -1, from the size of the exercise's
        /// parent list; a missing list fails the check with its own reason.
        /// </summary>
        private bool VerifyItemNumbers(string strValue, ref string strReason)
        {
            NumericValidator oValidator;
            int lMaxNumItems;
            bool bRet;

            if (m_oExercise.DesignParams.NumItems != -1)
            {       // a value of -1 indicates non-random-select
                lMaxNumItems = m_oExercise.DesignParams.NumItems;
            }
            else
            {
                CPredefinedList oList = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager")).GetParentListByName(m_oExercise.ListName);
                if (oList != null)
                {
                    lMaxNumItems = oList.Count;
                }
                else
                {
                    strReason = "The value (item number) cannot be verified because a list is missing.";
                    return false;
                }
            }
            oValidator = new NumericValidator();
            oValidator.AllowDecimal = false;
            oValidator.AllowEmpty = false;
            oValidator.AllowNegative = false;
            oValidator.AllowScript = false;
            oValidator.Text = strValue;
            bRet = oValidator.VerifyBetween(1, lMaxNumItems);
            if (bRet == false)
            {
                strReason = "The value (item number) must be an integer between 1 and " +
                    lMaxNumItems +
                    ".  Use a blank value for missing data.";
                return bRet;
            }
            return bRet;
        }

        /// <summary>
        /// Collects the 1-based item numbers of each stored answer's set in the respondent's
        /// version and requires the answer, compared as text, to be among them; the first answer
        /// outside its set ends the check with an error.
        /// </summary>
        private void VerifyItemNumbersFinal(ref string strError)
        {
            int[,] alDesign;
            string strQuestionName;
            int lPosition;
            string strNum;
            int lArrayPos;
            HashSet<string> hsInSet;
            string[] arrKeys;
            string strName;
            string strValue;

            alDesign = m_oDesignFile.GetVersion(m_lRespVersion - 1);
            hsInSet = new HashSet<string>();
            strQuestionName = m_oExercise.Name + "_";
            // The keys are copied to an array before the loop reads values by key.
            arrKeys = new string[m_dictNameValue.Count];
            m_dictNameValue.Keys.CopyTo(arrKeys, 0);
            foreach (string str in arrKeys)
            {
                hsInSet.Clear();
                lPosition = -1;
                strName = str;
                strValue = m_dictNameValue[strName];
                // The table holds only _b and _w names, so dropping the last two characters after
                // the prefix leaves the set number.
                strNum = strName.Substring(strQuestionName.Length, (strName.Length - strQuestionName.Length - 2)); // Dropping the _b and _w at the end
                lPosition = int.Parse(strNum) - 1;      // Converting base 1 to base 0

                for (lArrayPos = 0; lArrayPos < m_oExercise.DesignParams.NumItemsPerSet; ++lArrayPos)
                {
                    hsInSet.Add((alDesign[lPosition, lArrayPos] + 1).ToString());
                }
                if (hsInSet.Contains(strValue) == false)
                {
                    strError = "The value for " + strName + " was not an item number in that set.";
                    return;
                }
            }
        }

        private bool VerifyUniqueValue(string strName, string strValue, ref string strReason)
        {
            string strNamePartner = "";

            // Only best-and-worst exercises get the pair check; every answer is stored for the set
            // check.
            if (m_oExercise.MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_AND_WORST)
            {       // Only BEST AND WORST should have unique values
                // The partner is the other answer of the same set; whichever of the two is
                // verified second detects the clash.
                if (strName.EndsWith("_b"))
                {
                    strNamePartner = strName.Substring(0, strName.Length - 2) + "_w";
                }
                else if (strName.EndsWith("_w"))
                {
                    strNamePartner = strName.Substring(0, strName.Length - 2) + "_b";
                }
                // if the NamePartner is already stored with the same value, error.
                if (m_dictNameValue.ContainsKey(strNamePartner) && m_dictNameValue[strNamePartner].Equals(strValue))
                {
                    strReason = "The values for " + strName + " and " + strNamePartner + " are the same.  These values must be different.";
                    return false;
                }
            }
            m_dictNameValue.Add(strName, strValue);

            return true;
        }

        /// <summary>
        /// Besides checking the range 1 to NumVersions, this stores the version for the design
        /// lookups, so a failing version leaves it at -1.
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
            bRet = oValidator.VerifyBetween(1, m_oExercise.DesignParams.NumVersions);
            if (bRet == false)
            {
                strReason = "The version number must be an integer between 1 and the current number of versions which is " +
                    m_oExercise.DesignParams.NumVersions + ".";
            }
            else
            {
                m_lRespVersion = int.Parse(strValue);
            }

            return bRet;
        }
    }
}
