/*
 * Checks and converts the paper-and-pencil values of one CVA exercise, answered either as ratings
 * or as card numbers. Initialize reads the design file, stores the answer type and creates a map.
 * For card numbers, VerifyCardNumbers fills that map for each respondent with a reversed position
 * per card, and CsvValueToDatValue reads it back so each question gets the preference rank of its
 * card. Ratings pass through unchanged after a numeric check. PrepRespondent empties the map
 * between respondents.
 */
using System;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    public class CAccumulateCvaPnpData : IProvidePnpData
    {
        /// <summary>
        /// The key is the exercise name, an underscore and a card number; the value is that card's
        /// reversed position, so the first position holds the number of tasks.
        /// </summary>
        private System.Collections.Hashtable m_dictQuestionNameToDatValue;
        private ECvaPaperAndPencilAnswerType.Enum m_enumCvaAnsType;
        private CCVADesignFile m_oDesignFile;
        private CCvaExercise m_oExercise;

        public IExercise Exercise
        {
            set { m_oExercise = (CCvaExercise)value; }
        }

        /// <summary>
        /// Always yields the design id value, for example "CVA4_12_3" for exercise id 4, design id
        /// 12 and designer version 3; it relies on the design file that Initialize read.
        /// </summary>
        public void AdditionalData(ref string strName, ref string strValue)
        {
            strName = "sys_CVADesignID_" + m_oExercise.Name;
            strValue = "CVA" + m_oExercise.ExerciseId.ToString() + "_" + m_oDesignFile.DesignId.ToString() + "_" +
                       m_oDesignFile.DesignerVersion.ToString(); ;
        }

        /// <summary>
        /// Blank values and the version value pass through unchanged.
        /// </summary>
        public string CsvValueToDatValue(string strName, string strValue)
        {
            string strRet;

            strRet = "";
            if (strValue != "" && strName != GetVersionName())
            {       // Accumulate file does NOT use the missing value string for CVA.  It just leaves it blank.
                if (m_enumCvaAnsType == ECvaPaperAndPencilAnswerType.Enum.RATING)
                {       // save as is
                    strRet = strValue;
                }
                else
                {        // will be a card number.   Must convert into a dat file numeric rating based on that card number
                    // The question's own name is looked up, so question Ex_4 receives the rank of
                    // card 4 wherever that card was placed; a card absent from this respondent's
                    // answers becomes blank.
                    if (m_dictQuestionNameToDatValue.ContainsKey(strName))
                    {
                        strRet = Convert.ToString(m_dictQuestionNameToDatValue[strName]);
                    }
                    else
                    {
                        strRet = "";         // missing data
                    }
                }
            }
            else
            {
                strRet = strValue;
            }
            return strRet;
        }

        /// <summary>
        /// Only card-number imports produce a message, which explains that the ranks now grow with
        /// preference.
        /// </summary>
        public string FinalMessage()
        {
            string strRet;

            strRet = "";
            if (m_enumCvaAnsType == ECvaPaperAndPencilAnswerType.Enum.CARD_NUMBERS)
            {
                strRet = "Your CVA cards for exercise " + m_oExercise.Name + " have been assigned integer rank values (from 1 to the number of cards) where higher values imply greater preference.  When you estimate part worths, we suggest you use Monotone Regression, with the Scale Direction as \"Highest Number Best.\"";
            }

            return strRet;
        }

        /// <summary>
        /// CVA has no checks across values, so a respondent never fails here.
        /// </summary>
        public void FinishRespondentVerify(ref string strError)
        {
            strError = "";
        }

        /// <summary>
        /// Only the CVA answer type is kept; the map created here is the one PrepRespondent clears.
        /// </summary>
        public void Initialize(ECvaPaperAndPencilAnswerType.Enum enumCvaAnsType, EMaxdiffPaperAndPencilAnswerType.Enum enumMaxDiffAnsType)
        {
            m_oDesignFile = new CCVADesignFile();
            m_oDesignFile.ReadDesignFile(CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name +
                m_oExercise.DesignFileNameSuffix);
            m_enumCvaAnsType = enumCvaAnsType;
            m_dictQuestionNameToDatValue = new System.Collections.Hashtable();
        }

        /// <summary>
        /// Lists the version name, then every question name carrying the exercise prefix, with one
        /// value per task.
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
                lstNames.Add(CGlobalVariables.Singleton.Study.QuestionManager[lIdx].Name);
                lIdx = CGlobalVariables.Singleton.Study.QuestionManager.GetNextQuestionWithPrefix(strPrefix, lIdx);
            }

            return lstNames;
        }

        public void PrepRespondent()
        {
            m_dictQuestionNameToDatValue.Clear();
        }

        /// <summary>
        /// The version name is tested before the blank check, so a blank version is checked instead
        /// of being accepted; answer types other than rating and card numbers reject every nonblank
        /// value.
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
            if (m_enumCvaAnsType == ECvaPaperAndPencilAnswerType.Enum.RATING)
            {
                return VerifyRating(strValue, ref strReason);
            }
            else if (m_enumCvaAnsType == ECvaPaperAndPencilAnswerType.Enum.CARD_NUMBERS)
            {
                return VerifyCardNumbers(strName, strValue, ref strReason);
            }
            return false;
        }

        private string GetVersionName()
        {
            return "sys_CVAVersion_" + m_oExercise.Name;
        }

        /// <summary>
        /// A card number must be from 1 to NumTasks and must not repeat within one respondent.
        /// </summary>
        private bool VerifyCardNumbers(string strName, string strValue, ref string strReason)
        {
            NumericValidator oValidator;
            int lValue;
            int lTaskNumber;
            bool bRet;

            oValidator = new NumericValidator();
            oValidator.AllowDecimal = false;
            oValidator.AllowEmpty = false;
            oValidator.AllowNegative = false;
            oValidator.AllowScript = false;
            oValidator.Text = strValue;
            bRet = oValidator.VerifyBetween(1, m_oExercise.DesignParams.NumTasks);
            if (bRet == false)
            {
                strReason = "The value (card number) must be an integer between 1 and " +
                    m_oExercise.DesignParams.NumTasks +
                    ".  Use a blank value for missing data.";
                return bRet;
            }
            // Now check for duplicate values in same exercise marked on the same questionnaire
            string strNameProtoTask = m_oExercise.Name + "_";
            lValue = int.Parse(strValue);
            // The key uses the card number, so the same card written under two different questions
            // of one respondent counts as a duplicate.
            if (m_dictQuestionNameToDatValue.ContainsKey(strNameProtoTask + lValue.ToString()))
            {
                strReason = "The value is a duplicate answer.  When importing answers that are card numbers each answer must be unique.";
                return false;
            }
            // The task number is the part of the name after the exercise prefix.
            lTaskNumber = int.Parse(strName.Substring(strNameProtoTask.Length));
            // Have to "reverse" the value since need values in accumulate file where larger values imply greater preference.
            lTaskNumber = m_oExercise.DesignParams.NumTasks - lTaskNumber + 1;
            // With 5 tasks, card 4 written under Ex_2 is stored as Ex_4 mapped to 5 - 2 + 1 = 4,
            // and a card written under Ex_1 gets 5.
            m_dictQuestionNameToDatValue.Add(strNameProtoTask + lValue.ToString(), lTaskNumber);

            return bRet;
        }

        /// <summary>
        /// A rating may be any number, including negative and decimal values.
        /// </summary>
        private bool VerifyRating(string strValue, ref string strReason)
        {
            NumericValidator oValidator;
            bool bRet;

            oValidator = new NumericValidator();
            oValidator.AllowDecimal = true;
            oValidator.AllowEmpty = false;
            oValidator.AllowNegative = true;
            oValidator.AllowScript = false;
            oValidator.Text = strValue;
            bRet = oValidator.Verify();
            if (bRet == false)
            {
                strReason = "The value must be a numeric value.";
                return bRet;
            }
            return bRet;
        }

        /// <summary>
        /// The version must be a whole number from 1 to NumVersions.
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

            return bRet;
        }
    }
}
