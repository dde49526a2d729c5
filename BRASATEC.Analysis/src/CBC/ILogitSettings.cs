using System.Collections.Generic;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.CBC
{
    /// <summary>
    /// Settings of an aggregate logit run for CBC and ACBC.
    /// </summary>
    public interface ILogitSettings
    {
        LogitReportDetail ReportDetail { get; }

        /// <summary>
        /// Fraction of the Newton step taken per iteration; 1 takes the whole step.
        /// </summary>
        double StepValue { get; }

        int MaxIterations { get; }

        /// <summary>
        /// The run stops when the log-likelihood gains less than this in an iteration.
        /// </summary>
        double ConvergenceLimit { get; }

        /// <summary>
        /// Null when no constraints apply.
        /// </summary>
        IEnumerable<Constraint> Constraints { get; }
    }
}
