using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Provides functionality to a paper and pencil exercise.
    /// </summary>
    public interface IProvidePnpData
    {
        /// <summary>Sets the exercise.</summary>
        IExercise Exercise { set; }

        /// <summary>Gets the additional data for P&amp;P analysis.</summary>
        /// <param name="strName">field name is returned in this parameter.</param>
        /// <param name="strValue">field value is returned in this parameter.</param>
        void AdditionalData(ref string strName, ref string strValue);


        /// <summary>
        /// Sometimes there's another set of value labels you want, because the data you entered is in the form
        /// of something, and the data in the CSV is in the form of another value.
        /// </summary>
        /// <param name="strName">parameter name.</param>
        /// <param name="strValue">parameter value.</param>
        /// <returns>the translated value</returns>
        string CsvValueToDatValue(string strName, string strValue);

        /// <summary>Gets final message</summary>
        /// <returns></returns>
        string FinalMessage();

        /// <summary>Finishes verifying a respondent.</summary>
        /// <param name="strError"></param>
        void FinishRespondentVerify(ref string strError);

        /// <summary>Tells the exercise whether the answers for the upcoming respondent are CVA or MaxDiff.</summary>
        /// <param name="enumCvaAnsType">cva answer type</param>
        /// <param name="enumMaxDiffAnsType">maxdiff answer type</param>
        void Initialize(ECvaPaperAndPencilAnswerType.Enum enumCvaAnsType, EMaxdiffPaperAndPencilAnswerType.Enum enumMaxDiffAnsType);

        /// <summary>Prepares the exercise for respondents.</summary>
        void PrepRespondent();

        
        /// <summary>The fields that we can generate transaction files for, but they aren't required to match
        /// the contents of the questionnaire.</summary>
        /// <returns></returns>
        List<string> NamesInAccumulateFile();


        /// <summary>Verifies a piece of data.</summary>
        /// <param name="strName">parameter name.</param>
        /// <param name="strValue">parameter value.</param>
        /// <param name="strReason">Reason string to be returned when verification results are invalid.</param>
        /// <returns>true if the parameter is valid</returns>
        bool Verify(string strName, string strValue, ref string strReason);
    }
}
