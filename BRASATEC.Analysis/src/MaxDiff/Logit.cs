using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// Aggregate logit for MaxDiff: ACBC's Logit estimates the item parameters (one linear term
    /// each). Constraints are met by pooling: when a pair comes out in the wrong order, its two
    /// parameters are estimated as one (or a parameter held below the reference is fixed at the
    /// reference's zero) and the model is estimated again.
    /// </summary>
    public static class Logit
    {
        /// <summary>
        /// adUtilities and adStdErrors come back per item (the reference item 0 without an
        /// anchor); adAnchorValues holds the anchor's probability score when anchored, otherwise
        /// null. The scores table is added to the report.
        /// </summary>
        public static LogitResult Estimate(DataProvider provider, ILogitSettings settings, ILogitProgress progress, IReportGrid reportgrid,
                                           ref double[] adUtilities, ref double[] adStdErrors, ref double[] adAnchorValues, ref string strWarnings)
        {
            int iNumVars = provider.NumVariables;
            int[] aiGroup = Enumerable.Range(0, iNumVars).ToArray();
            int[][] aaiConstraints = settings.Constraints ?? new int[0][];

            double[] adBetas = null, adErrors = null;
            Dictionary<string, double> dicStats = null;
            string strLogitWarnings = "";
            LogitResult result = LogitResult.Success;

            for (int iPass = 0; iPass <= iNumVars; iPass++)
            {
                GroupedProvider gp = new GroupedProvider(provider, settings, aiGroup);
                double[] adGroupBetas = null, adGroupErrors = null;
                result = ACBC.Logit.Estimate(gp, progress, reportgrid, ref adGroupBetas, ref adGroupErrors, ref dicStats, ref strLogitWarnings);
                if (result == LogitResult.Canceled)
                    return result;

                adBetas = new double[iNumVars];
                adErrors = new double[iNumVars];
                for (int p = 0; p < iNumVars; p++)
                    if (aiGroup[p] >= 0)
                    {
                        adBetas[p] = adGroupBetas[aiGroup[p]];
                        adErrors[p] = adGroupErrors[aiGroup[p]];
                    }

                if (!Pool(aiGroup, aaiConstraints, adBetas))
                    break;
            }

            int iNumItems = provider.NumItems;
            adUtilities = new double[iNumItems];
            adStdErrors = new double[iNumItems];
            for (int i = 0; i < iNumItems; i++)
            {
                int p = ConstraintCoder.ParameterIndex(i, iNumItems, provider.AnchorMethod);
                if (p >= 0)
                {
                    adUtilities[i] = adBetas[p];
                    adStdErrors[i] = adErrors[p];
                }
            }

            double dSum = adUtilities.Sum(u => ProbabilityScore(u, provider.SetSize));
            bool bAnchored = provider.AnchorMethod != AnchorMethod.Constrained;
            adAnchorValues = bAnchored ? new[] { 100.0 * ProbabilityScore(0.0, provider.SetSize) / dSum } : null;
            strWarnings = strLogitWarnings;

            WriteScores(reportgrid, provider, adUtilities, adStdErrors, dSum, adAnchorValues);
            return result;
        }

        /// <summary>
        /// exp(u) / (exp(u) + a - 1), the chance of an item being chosen best from a set of a
        /// items all at utility zero but itself.
        /// </summary>
        public static double ProbabilityScore(double dUtility, int iSetSize)
        {
            return Math.Exp(dUtility) / (Math.Exp(dUtility) + iSetSize - 1);
        }

        /// <summary>
        /// Merges the groups of the first violated constraint; a group held below the fixed
        /// reference (-1) is fixed at zero. Returns false when every constraint holds.
        /// </summary>
        private static bool Pool(int[] aiGroup, int[][] aaiConstraints, double[] adBetas)
        {
            foreach (int[] c in aaiConstraints)
            {
                int a = c[0], b = c[1];
                double da = a >= 0 ? adBetas[a] : 0.0, db = b >= 0 ? adBetas[b] : 0.0;
                int ga = a >= 0 ? aiGroup[a] : -1, gb = b >= 0 ? aiGroup[b] : -1;
                if (da >= db - 1e-12 || ga == gb)
                    continue;

                // A wrong-ordered pair against the reference fixes the other side at zero;
                // otherwise the two groups become one.
                int iFrom = ga == -1 ? gb : ga;
                int iTo = (ga == -1 || gb == -1) ? -1 : gb;
                for (int p = 0; p < aiGroup.Length; p++)
                    if (aiGroup[p] == iFrom)
                        aiGroup[p] = iTo;

                // Renumber the remaining groups 0..n-1 in order of first appearance.
                Dictionary<int, int> dicNew = new Dictionary<int, int>();
                for (int p = 0; p < aiGroup.Length; p++)
                    if (aiGroup[p] >= 0)
                    {
                        if (!dicNew.ContainsKey(aiGroup[p]))
                            dicNew[aiGroup[p]] = dicNew.Count;
                        aiGroup[p] = dicNew[aiGroup[p]];
                    }
                return true;
            }
            return false;
        }

        private static void WriteScores(IReportGrid grid, DataProvider provider, double[] adUtilities, double[] adStdErrors, double dSum, double[] adAnchorValues)
        {
            grid.LineFeed(2);
            grid.Write("Item", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.Bold);
            grid.Write("Logit Utility", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.Bold);
            grid.Write("Std Error", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.Bold);
            grid.Write("Probability Score", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.Bold);
            grid.LineFeed(1);
            for (int i = 0; i < adUtilities.Length; i++)
            {
                grid.Write(provider.Labels[i], StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
                grid.Write(adUtilities[i], StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                grid.Write(adStdErrors[i], StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                grid.Write(100.0 * ProbabilityScore(adUtilities[i], provider.SetSize) / dSum, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                grid.LineFeed(1);
            }
            if (adAnchorValues != null)
            {
                grid.Write("Anchor", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
                grid.Write(0.0, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                grid.Write();
                grid.Write(adAnchorValues[0], StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                grid.LineFeed(1);
            }
            grid.FinishedWriting();
        }

        /// <summary>
        /// The provider's tasks with the parameters of one group summed into one column; columns
        /// of parameters fixed at zero (group -1) are left out. Each group is one linear term.
        /// </summary>
        private class GroupedProvider : ACBC.ILogitDataProvider
        {
            private readonly DataProvider provider;
            private readonly ILogitSettings settings;
            private readonly int[] aiGroup;
            private readonly int iNumGroups;
            private readonly AttributeTable table = new AttributeTable();

            public GroupedProvider(DataProvider provider, ILogitSettings settings, int[] aiGroup)
            {
                this.provider = provider;
                this.settings = settings;
                this.aiGroup = aiGroup;
                iNumGroups = aiGroup.Length == 0 ? 0 : aiGroup.Max() + 1;

                for (int g = 0; g < iNumGroups; g++)
                {
                    string[] astrItems = Enumerable.Range(0, aiGroup.Length).Where(p => aiGroup[p] == g)
                        .Select(p => provider.Labels[p]).ToArray();
                    table.AddAttribute(string.Join(" = ", astrItems), AttributeCodingMethod.Linear, AttributeRankOrder.None);
                }
            }

            public IAttributeInfo AttributeInfo
            {
                get { return table; }
            }

            public IEnumerable<OmittedLevelOption> OmittedLevels
            {
                get { return new OmittedLevelOption[iNumGroups]; }
            }

            public int NumVariables
            {
                get { return iNumGroups; }
            }

            public bool IncludeScreenerParameter
            {
                get { return false; }
            }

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
                BuildRespondent br = provider.GetRespondent(idx);
                BuildRespondent ret = br.Clone();
                foreach (BuildRespondent.Task t in ret.Tasks)
                {
                    double[][] x = CollectionExtensions.AllocateMatrix<double>(t.X.Length, iNumGroups);
                    for (int r = 0; r < t.X.Length; r++)
                        for (int p = 0; p < aiGroup.Length; p++)
                            if (aiGroup[p] >= 0)
                                x[r][aiGroup[p]] += t.X[r][p];
                    t.X = x;
                }
                return ret;
            }

            public LogitReportDetail ReportDetail
            {
                get { return settings.DisplayCovarianceMatrix ? LogitReportDetail.Full : LogitReportDetail.Standard; }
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

            public IEnumerable<BRASATEC.Data.Conjoint.Constraint> Constraints
            {
                get { return null; }
            }
        }
    }
}
