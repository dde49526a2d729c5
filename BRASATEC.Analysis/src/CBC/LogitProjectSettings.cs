/*
 * Holds and checks the settings of an aggregate logit run. The constructor copies each default in,
 * and numeric settings take the Value of a SettingDefaults triple whose Minimum and Maximum bound
 * that setting. QueryErrors later tests the current values against the same triples, so a default
 * and its allowed range always live together in one property.
 */
using System.Collections.Generic;

using BRASATEC.Application;

namespace BRASATEC.Analysis.CBC
{
    /// <summary>
    /// Aggregate logit settings of a CBC or MaxDiff analysis, stored in the study as XML. A new
    /// object holds the defaults: step 1, 100 iterations, convergence at a gain below 0.00001,
    /// standard report, None estimated when present, no respondent weights, best and worst
    /// answers both coded.
    /// </summary>
    public class LogitProjectSettings : ISupportErrorQueries
    {
        public LogitProjectSettings()
        {
            // Numeric settings start from the Value of a fresh triple, so a new object always
            // passes QueryErrors.
            BestWorstTaskType = BestWorstTaskTypeDefault;
            ConvergenceLimit = ConvergenceLimitDefaults.Value;
            EstimateNoneIfPresent = EstimateNoneIfPresentDefault;
            MaxIterations = MaxIterationsDefaults.Value;
            ReportDetail = ReportDetailDefault;
            StepValue = StepValueDefaults.Value;
            UseRespondentWeights = UseRespondentWeightsDefault;
        }

        public BestWorstBuildOptions BestWorstTaskType { get; set; }

        public double ConvergenceLimit { get; set; }

        public bool EstimateNoneIfPresent { get; set; }

        public int MaxIterations { get; set; }

        public LogitReportDetail ReportDetail { get; set; }

        public double StepValue { get; set; }

        public bool UseRespondentWeights { get; set; }

        public BestWorstBuildOptions BestWorstTaskTypeDefault
        {
            get { return BestWorstBuildOptions.Both; }
        }

        /// <summary>
        /// The triple reads (value, minimum, maximum): the gain limit defaults to 0.00001 and may
        /// range from 0.0000001 to 1.
        /// </summary>
        public SettingDefaults<double> ConvergenceLimitDefaults
        {
            get { return new SettingDefaults<double>(0.00001, 0.0000001, 1.0); }
        }

        public bool EstimateNoneIfPresentDefault
        {
            get { return true; }
        }

        public SettingDefaults<int> MaxIterationsDefaults
        {
            // 100 iterations by default, allowed from 1 to 10000.
            get { return new SettingDefaults<int>(100, 1, 10000); }
        }

        public LogitReportDetail ReportDetailDefault
        {
            get { return LogitReportDetail.Standard; }
        }

        public SettingDefaults<double> StepValueDefaults
        {
            // The default step of 1.0 is the top of its range; smaller steps down to 0.1 are
            // accepted.
            get { return new SettingDefaults<double>(1.0, 0.1, 1.0); }
        }

        public bool UseRespondentWeightsDefault
        {
            get { return false; }
        }
    
        /// <summary>
        /// Each numeric setting must lie in the range its defaults give.
        /// </summary>
        public IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null)
        {
            // Bounds are inclusive, so a MaxIterations of 10000 passes, while 0 adds "The 'Maximum
            // iterations' (0) must be between 1 and 10000". The argument is not read, and the enum
            // and bool settings are not checked.
            var errors = new ErrorQueryList();
            SettingDefaults<int> oIterations = MaxIterationsDefaults;
            if (MaxIterations < oIterations.Minimum || MaxIterations > oIterations.Maximum)
                errors.Add("Error: The 'Maximum iterations' ({0}) must be between {1} and {2}.", MaxIterations, oIterations.Minimum, oIterations.Maximum);
            SettingDefaults<double> oConvergence = ConvergenceLimitDefaults;
            if (ConvergenceLimit < oConvergence.Minimum || ConvergenceLimit > oConvergence.Maximum)
                errors.Add("Error: The 'Convergence limit' ({0}) must be between {1} and {2}.", ConvergenceLimit, oConvergence.Minimum, oConvergence.Maximum);
            SettingDefaults<double> oStep = StepValueDefaults;
            if (StepValue < oStep.Minimum || StepValue > oStep.Maximum)
                errors.Add("Error: The 'Step size' ({0}) must be between {1} and {2}.", StepValue, oStep.Minimum, oStep.Maximum);
            // Every failure is gathered rather than stopping at the first, so an empty list means
            // all three numeric settings are in range.
            return errors;
        }
    }
}
