using System.Collections.Generic;
using System.Globalization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Checks the respondent numbers of a data view one at a time: each must be a whole number
    /// (analysis files store respondent numbers as integers; "12.0" counts as 12) and no two
    /// respondents may share one. One validator is used for one pass over the respondents.
    /// </summary>
    public class CSmrtRespNumValidator
    {
        private readonly HashSet<long> m_oSeenNumbers = new HashSet<long>();

        /// <summary>
        /// True when strRespNum is a whole number not seen before in this pass; otherwise false,
        /// with the reason in strError.
        /// </summary>
        public bool Validate(string strRespNum, ref string strError)
        {
            decimal dValue;
            string strTrimmed = (strRespNum ?? "").Trim();
            if (strTrimmed.Length == 0)
            {
                strError = "A respondent has an empty respondent number. Respondent numbers must be unique whole numbers.";
                return false;
            }
            if (!decimal.TryParse(strTrimmed, NumberStyles.Number, CultureInfo.InvariantCulture, out dValue)
                || dValue != decimal.Truncate(dValue) || dValue < long.MinValue || dValue > long.MaxValue)
            {
                strError = "The respondent number '" + strTrimmed + "' is not a whole number. Respondent numbers must be unique whole numbers.";
                return false;
            }
            if (!m_oSeenNumbers.Add((long)dValue))
            {
                strError = "The respondent number " + (long)dValue + " is used by more than one respondent. Respondent numbers must be unique whole numbers.";
                return false;
            }
            return true;
        }
    }
}
