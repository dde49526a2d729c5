namespace BRASATEC.Analysis.ACBC
{
    public interface IMonotoneRegressionSettings
    {
        /// <summary>
        /// Adds each respondent's iteration log to the results.
        /// </summary>
        bool ReportRespondentInfo { get; }

        /// <summary>
        /// Fraction of a level range by which unacceptable levels are extrapolated below the
        /// worst level, e.g. 2.0 for 200%.
        /// </summary>
        double InferiorExtrapPct { get; }

        /// <summary>
        /// The utility given to levels that were not available to the respondent.
        /// </summary>
        double UnavailableUtility { get; }

        bool UseQuadraticFit { get; }

        int ReplicationCount { get; }

        int MaxIterations { get; }

        int MaxSteps { get; }

        double GradientScaleFactor { get; }

        /// <summary>
        /// 0 seeds from the clock.
        /// </summary>
        int RandomSeed { get; }
    }
}
