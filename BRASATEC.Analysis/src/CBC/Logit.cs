using System.Collections.Generic;
using BRASATEC.Data;
using BRASATEC.Data.CBC;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.CBC
{
    /// <summary>
    /// Aggregate logit for CBC. The estimation is ACBC's Logit; this class presents a CBC data
    /// provider and its settings to it as one ACBC provider.
    /// </summary>
    public static class Logit
    {
        /// <summary>
        /// When the progress sink is also an IReportGrid (as the analysis classes are), the logit
        /// report is written into it; otherwise the report is kept in memory only.
        /// </summary>
        public static LogitResult Estimate(ILogitDataProvider provider, ILogitSettings settings, ILogitProgress progress,
                                           ref double[] adUtilities, ref double[] adStdErrors,
                                           ref Dictionary<string, double> dicSummaryStats, ref string strWarnings)
        {
            IReportGrid reportgrid = (progress as IReportGrid) ?? (settings as IReportGrid) ?? new ReportGridData();

            return ACBC.Logit.Estimate(new ProviderAdapter(provider, settings), progress, reportgrid,
                                       ref adUtilities, ref adStdErrors, ref dicSummaryStats, ref strWarnings);
        }

        private class ProviderAdapter : ACBC.ILogitDataProvider
        {
            private readonly ILogitDataProvider provider;
            private readonly ILogitSettings settings;

            public ProviderAdapter(ILogitDataProvider provider, ILogitSettings settings)
            {
                this.provider = provider;
                this.settings = settings;

                // The NONE column is there when the provider counts more variables than the
                // attributes code to.
                IncludeScreenerParameter = provider.NoneOption != ChoiceTaskNoneOption.DO_NOT_INCLUDE
                    && provider.NumVariables > provider.AttributeInfo.GetCodedParameterCount(VariableCodingMethod.Effects, false, false);
            }

            public IAttributeInfo AttributeInfo
            {
                get { return provider.AttributeInfo; }
            }

            public IEnumerable<OmittedLevelOption> OmittedLevels
            {
                get { return new OmittedLevelOption[provider.AttributeInfo.AttributeCount]; }
            }

            public int NumVariables
            {
                get { return provider.NumVariables; }
            }

            public bool IncludeScreenerParameter { get; private set; }

            public int SummedAttribute
            {
                get { return -1; }
            }

            public int NumRespondents
            {
                get { return provider.NumRespondents; }
            }

            public BuildRespondent GetRespondent(int idx)
            {
                return provider.GetRespondent(idx);
            }

            public LogitReportDetail ReportDetail
            {
                get { return settings.ReportDetail; }
            }

            public double StepValue
            {
                get { return settings.StepValue; }
            }

            public int MaxIterations
            {
                get { return settings.MaxIterations; }
            }

            public double ConvergenceLimit
            {
                get { return settings.ConvergenceLimit; }
            }

            public IEnumerable<Constraint> Constraints
            {
                get { return provider.Constraints ?? settings.Constraints; }
            }
        }
    }
}
