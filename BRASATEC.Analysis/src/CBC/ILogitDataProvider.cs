using System.Collections.Generic;
using BRASATEC.Data;
using BRASATEC.Data.CBC;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.CBC
{
    /// <summary>
    /// The coded CBC respondents of a logit run. NumVariables counts the NONE parameter when the
    /// run estimates one; it is then the last column of every task.
    /// </summary>
    public interface ILogitDataProvider
    {
        IAttributeInfo AttributeInfo { get; }

        ChoiceTaskNoneOption NoneOption { get; }

        int NumRespondents { get; }

        int NumVariables { get; }

        IEnumerable<string> VariableLabels { get; }

        IEnumerable<Constraint> Constraints { get; }

        BuildRespondent GetRespondent(int idx);
    }
}
