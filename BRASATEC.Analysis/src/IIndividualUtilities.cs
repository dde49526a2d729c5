using System.Collections.Generic;

namespace BRASATEC.Analysis
{
    /// <summary>
    /// Utilities per respondent, by record index or by respondent id.
    /// </summary>
    public interface IIndividualUtilities
    {
        int RespondentCount { get; }

        int UtilityCount { get; }

        /// <summary>
        /// The ids in record order.
        /// </summary>
        IEnumerable<string> RespondentIDs { get; }

        UtilityRecord GetRespondent(int idx);

        UtilityRecord GetRespondent(string strID);
    }
}
