using System.Collections.Generic;
using BRASATEC.Analysis.CBC;
using BRASATEC.Data;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.ACBC
{
    /// <summary>
    /// The coded respondents and model of an aggregate logit run, with its settings. When
    /// IncludeScreenerParameter is set, the last of the NumVariables columns is the screener (NONE)
    /// parameter.
    /// </summary>
    public interface ILogitDataProvider : ILogitSettings
    {
        IAttributeInfo AttributeInfo { get; }

        IEnumerable<OmittedLevelOption> OmittedLevels { get; }

        int NumVariables { get; }

        bool IncludeScreenerParameter { get; }

        int SummedAttribute { get; }

        int NumRespondents { get; }

        BuildRespondent GetRespondent(int idx);
    }
}
