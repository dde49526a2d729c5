namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// Settings of a MaxDiff latent class run.
    /// </summary>
    public interface ILClassSettings
    {
        /// <summary>
        /// Decimal places of the report.
        /// </summary>
        int Precision { get; }

        int MinGroups { get; }

        int MaxGroups { get; }

        /// <summary>
        /// Random starts per number of groups; the best (highest log-likelihood) is kept.
        /// </summary>
        int NumReplications { get; }

        int MaxIterations { get; }

        /// <summary>
        /// A start stops when the log-likelihood gains less than this in an iteration.
        /// </summary>
        double ConvergenceLimit { get; }

        /// <summary>
        /// Pairs of parameter indexes {greater, lesser} as ConstraintCoder gives them.
        /// </summary>
        int[][] Constraints { get; }

        /// <summary>
        /// Whether the constraints are applied to every group's utilities.
        /// </summary>
        bool UseScaleConstraints { get; }

        bool ReportStandardErrors { get; }

        /// <summary>
        /// Adds cross-tabulations of group membership between solutions with one group apart.
        /// </summary>
        bool TabulateSolutions { get; }

        /// <summary>
        /// Adds the utilities as probability scores summing to 100.
        /// </summary>
        bool DisplayRescaledUtils { get; }

        /// <summary>
        /// 0 seeds from the clock.
        /// </summary>
        int RandomSeed { get; }
    }
}
