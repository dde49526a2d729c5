namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// Settings of a MaxDiff aggregate logit run.
    /// </summary>
    public interface ILogitSettings
    {
        /// <summary>
        /// Decimal places of the report.
        /// </summary>
        int Precision { get; }

        double StepValue { get; }

        int MaxIterations { get; }

        double ConvergenceLimit { get; }

        /// <summary>
        /// Pairs of parameter indexes {greater, lesser} as ConstraintCoder gives them.
        /// </summary>
        int[][] Constraints { get; }

        bool DisplayCovarianceMatrix { get; }
    }
}
