namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// Settings of a managed HB estimation.
    /// </summary>
    public interface IHBSettings
    {
        /// <summary>
        /// Decimal places of the report.
        /// </summary>
        int Precision { get; }

        int BurnInIterations { get; }

        int NumDrawsToSave { get; }

        /// <summary>
        /// Iterations between two saved draws.
        /// </summary>
        int SkipDraws { get; }

        /// <summary>
        /// Iterations between two points on the iteration graph.
        /// </summary>
        int SkipGraph { get; }

        /// <summary>
        /// Pairs of parameter indexes {greater, lesser}; -1 is a parameter fixed at zero.
        /// </summary>
        int[][] Constraints { get; }

        int PriorDegreesOfFreedom { get; }

        double PriorVariance { get; }

        /// <summary>
        /// The share of Metropolis-Hastings candidates to accept, e.g. 0.30.
        /// </summary>
        double TargetAcceptance { get; }

        /// <summary>
        /// 0 seeds from the clock.
        /// </summary>
        int RandomSeed { get; }

        GraphData GraphData { get; }

        bool UseCovariates { get; }

        /// <summary>
        /// Covariate labels, the intercept first; a respondent's demographics hold the others in
        /// the same order.
        /// </summary>
        string[] Covariates { get; }
    }
}
