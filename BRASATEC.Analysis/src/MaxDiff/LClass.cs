/*
 * Fits latent class MaxDiff models for a range of group counts and writes a report comparing them.
 * Estimate loads all respondents once and seeds one generator shared by every start. For each
 * group count it calls EstimateSolution NumReplications times and keeps the run with the highest
 * log-likelihood. EstimateSolution alternates two steps. An M-step builds a weighted copy of the
 * data for each group and hands it to the aggregate Logit estimator. An E-step recomputes
 * membership probabilities from LogLikelihood. WriteReport then turns the kept solutions into a
 * summary tab, one tab per solution, and optional cross-tabs of neighbouring solutions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BRASATEC.Analysis.HB;
using BRASATEC.Application;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// Latent class MaxDiff: for each number of groups from MinGroups to MaxGroups, the EM
    /// algorithm from NumReplications random starts, keeping the start with the highest
    /// log-likelihood. The M-step estimates each group's utilities with the aggregate MaxDiff
    /// logit, each respondent weighted by his probability of belonging to the group; the E-step
    /// updates those probabilities from the groups' likelihoods of his answers.
    /// </summary>
    public static class LClass
    {
        /// <summary>
        /// One fitted model: Sizes, Utilities and StdErrors are indexed by group, and Memberships
        /// by respondent, then group.
        /// </summary>
        private class Solution
        {
            public int Groups;
            public double LogLikelihood;
            public double[] Sizes;
            public double[][] Utilities;
            public double[][] StdErrors;
            public double[][] Memberships;
        }

        private class Results : ILClassResults
        {
            public List<Solution> Solutions = new List<Solution>();
        }

        /// <summary>
        /// Settings for each inner Logit call: step 1.0 and at most 25 iterations per M-step.
        /// Precision, convergence limit and the constraints (when scale constraints are on) come
        /// from the latent class settings.
        /// </summary>
        private class InnerSettings : ILogitSettings
        {
            public int Precision { get; set; }
            public double StepValue { get { return 1.0; } }
            public int MaxIterations { get { return 25; } }
            public double ConvergenceLimit { get; set; }
            public int[][] Constraints { get; set; }
            public bool DisplayCovarianceMatrix { get { return false; } }
        }

        /// <summary>
        /// Progress sink that shows nothing and never cancels, so the many inner Logit runs leave
        /// the caller's meter alone.
        /// </summary>
        private class SilentProgress : ILogitProgress
        {
            public void ShowProgress() { }
            public void AddMessage(string strText, double dProgress) { }
            public bool CheckForCancel() { return false; }
            public void HideProgress() { }
        }

        public static LClassResult Estimate(DataProvider provider, ILClassSettings settings, IProgressMeter progress, IReportGrid grid, ref ILClassResults results)
        {
            int n = provider.NumRespondents;
            // With no respondents the method returns Failed before writing anything, and results
            // is left unchanged.
            if (n == 0)
                return LClassResult.Failed;

            BuildRespondent[] aoResps = Enumerable.Range(0, n).Select(provider.GetRespondent).ToArray();
            // A zero seed means one is taken from the clock; Ticks % 10000 + 1 lies in 1..10000.
            int iSeed = settings.RandomSeed != 0 ? settings.RandomSeed : Convert.ToInt32(DateTime.Now.Ticks % 10000) + 1;
            MTRandomGenerator rand = new MTRandomGenerator(iSeed);
            InnerSettings inner = new InnerSettings
            {
                Precision = settings.Precision,
                ConvergenceLimit = settings.ConvergenceLimit,
                Constraints = settings.UseScaleConstraints ? settings.Constraints : null
            };

            // Group counts are held at 1 or more, and a MaxGroups below MinGroups collapses to one
            // count; Min 2, Max 1 runs only 2 groups.
            int iMin = Math.Max(1, settings.MinGroups), iMax = Math.Max(iMin, settings.MaxGroups);
            int iReps = Math.Max(1, settings.NumReplications);
            // Progress counts starts: groups 2 to 4 with 5 replications make 15, and the bar shows
            // 100 * done / 15 in whole percent.
            int iTotal = (iMax - iMin + 1) * iReps, iDone = 0;
            Results res = new Results();

            for (int g = iMin; g <= iMax; g++)
            {
                Solution best = null;
                for (int rep = 0; rep < iReps; rep++)
                {
                    // Cancellation is checked before each start; a cancel leaves results unchanged
                    // and writes no report.
                    if (progress.CheckForCancel())
                        return LClassResult.Canceled;
                    progress.SetPosition(100 * iDone / iTotal, String.Format("{0} groups, replication {1}", g, rep + 1));

                    Solution s = EstimateSolution(provider, aoResps, g, settings, inner, rand);
                    // Ties keep the earlier start.
                    if (best == null || s.LogLikelihood > best.LogLikelihood)
                        best = s;
                    iDone++;
                }
                res.Solutions.Add(best);
            }
            progress.SetPosition(100, "Done");

            WriteReport(grid, provider, aoResps, settings, res.Solutions);
            results = res;
            return LClassResult.Success;
        }

        /// <summary>
        /// Runs EM from one random start for g groups and returns the final log-likelihood and
        /// memberships.
        /// </summary>
        private static Solution EstimateSolution(DataProvider provider, BuildRespondent[] aoResps, int g, ILClassSettings settings,
                                                 InnerSettings inner, MTRandomGenerator rand)
        {
            int n = aoResps.Length, p = provider.NumVariables;
            double[][] aadResp = CollectionExtensions.AllocateMatrix<double>(n, g);
            // Random starting memberships: 0.01 is added so no entry is zero, then each row is
            // normalized. For g = 2, draws of 0.3 and 0.5 become 0.31 and 0.51, then 0.378 and
            // 0.622.
            for (int j = 0; j < n; j++)
            {
                for (int c = 0; c < g; c++)
                    aadResp[j][c] = rand.NextDouble() + 0.01;
                double dSum = aadResp[j].Sum();
                for (int c = 0; c < g; c++)
                    aadResp[j][c] /= dSum;
            }

            Solution s = new Solution { Groups = g, Sizes = new double[g], Utilities = new double[g][], StdErrors = new double[g][] };
            // One row of parameters per group, in the column order of the design rows
            // LogLikelihood multiplies. It starts at zero and keeps its previous values for a
            // group skipped in an M-step.
            double[][] aadBetas = CollectionExtensions.AllocateMatrix<double>(g, p);
            double dTotalWeight = aoResps.Sum(r => r.Weight);
            // Negative infinity makes the first gain infinite, so at least two iterations run
            // unless MaxIterations is 1 or less.
            double dLastLL = double.NegativeInfinity;

            for (int iter = 0; iter < Math.Max(1, settings.MaxIterations); iter++)
            {
                // M-step
                for (int c = 0; c < g; c++)
                {
                    double dWeight = 0.0;
                    for (int j = 0; j < n; j++)
                        dWeight += aoResps[j].Weight * aadResp[j][c];
                    // A group's size is its share of total respondent weight; each respondent's
                    // memberships sum to 1, so the sizes sum to 1.
                    s.Sizes[c] = dWeight / dTotalWeight;
                    // A group with almost no weight skips the logit fit. Its utilities stay from
                    // the previous iteration, or stay null until they are zero-filled after the
                    // loop.
                    if (dWeight < 1e-8)
                        continue;

                    // A fresh provider per group and iteration holds clones of every respondent,
                    // weighted by membership in this group. The aggregate logit thus fits a
                    // weighted model without changing the shared respondents.
                    DataProvider pc = DataProvider.Create(provider.Labels, provider.SetSize, provider.AnchorMethod);
                    using (var writer = pc.GetRespondentWriter())
                        for (int j = 0; j < n; j++)
                        {
                            BuildRespondent br = aoResps[j].Clone();
                            br.Weight = aoResps[j].Weight * aadResp[j][c];
                            writer.Add(br);
                        }

                    double[] adUtils = null, adErrors = null, adAnchor = null;
                    string strWarnings = "";
                    // The inner run's report grid and warnings are discarded.
                    Logit.Estimate(pc, inner, new SilentProgress(), new ReportGridData(), ref adUtils, ref adErrors, ref adAnchor, ref strWarnings);
                    s.Utilities[c] = adUtils;
                    s.StdErrors[c] = adErrors;
                    // Logit returns one value per item, and ParameterIndex maps an item to its
                    // parameter column; a negative index marks an item without its own parameter,
                    // which is skipped.
                    for (int i = 0; i < provider.NumItems; i++)
                    {
                        int v = ConstraintCoder.ParameterIndex(i, provider.NumItems, provider.AnchorMethod);
                        if (v >= 0)
                            aadBetas[c][v] = adUtils[i];
                    }
                }

                // E-step
                double dLL = 0.0;
                for (int j = 0; j < n; j++)
                {
                    double[] adLog = new double[g];
                    // Log of size times likelihood; sizes are floored at 1e-300 so that an empty
                    // group yields a very small term instead of log(0).
                    for (int c = 0; c < g; c++)
                        adLog[c] = Math.Log(Math.Max(s.Sizes[c], 1e-300)) + LogLikelihood(aoResps[j], aadBetas[c]);
                    // Log-sum-exp: shifting by the largest term keeps exp from underflowing, and
                    // dMax + log(dSum) recovers the log of the total. Logs of -1000 and -1001 give
                    // memberships 0.731 and 0.269, where unshifted exp would give 0/0.
                    double dMax = adLog.Max();
                    double dSum = adLog.Sum(l => Math.Exp(l - dMax));
                    for (int c = 0; c < g; c++)
                        aadResp[j][c] = Math.Exp(adLog[c] - dMax) / dSum;
                    dLL += aoResps[j].Weight * (dMax + Math.Log(dSum));
                }

                s.LogLikelihood = dLL;
                // Iteration stops when the gain falls below the limit, which includes any drop in
                // log-likelihood; s.LogLikelihood keeps the last iteration's value.
                if (dLL - dLastLL < settings.ConvergenceLimit)
                    break;
                dLastLL = dLL;
            }

            // Groups never estimated get zero vectors, so the report can print every group.
            for (int c = 0; c < g; c++)
                if (s.Utilities[c] == null)
                {
                    s.Utilities[c] = new double[provider.NumItems];
                    s.StdErrors[c] = new double[provider.NumItems];
                }
            s.Memberships = aadResp;
            return s;
        }

        /// <summary>
        /// Scores one respondent under one group's parameters. In each task the design rows t.X
        /// times beta give row utilities, and the log of their softmax probabilities, weighted by
        /// t.Y, is summed over tasks.
        /// </summary>
        private static double LogLikelihood(BuildRespondent resp, double[] adBeta)
        {
            double dLL = 0.0;
            foreach (BuildRespondent.Task t in resp.Tasks)
            {
                double[] u = MatrixMath.Multiply(t.X, adBeta);
                double dMax = u.Max();
                double dSum = u.Sum(x => Math.Exp(x - dMax));
                for (int r = 0; r < u.Length; r++)
                    dLL += t.Y[r] * (u[r] - dMax - Math.Log(dSum));
            }
            return dLL;
        }

        private static void WriteReport(IReportGrid grid, DataProvider provider, BuildRespondent[] aoResps, ILClassSettings settings, List<Solution> lstSolutions)
        {
            double dN = aoResps.Sum(r => r.Weight);
            // Null log-likelihood treats every task as a uniform choice among its t.Y.Length rows,
            // weighted by respondent weight; a task of 4 rows adds -ln 4, about -1.386.
            double dNullLL = aoResps.Sum(r => r.Weight * r.Tasks.Sum(t => -Math.Log(t.Y.Length)));
            int p = provider.NumVariables;

            grid.BeginWriting(true, "Summary");
            foreach (string strHead in new[] { "Groups", "Log-likelihood", "Pct Certainty", "CAIC", "BIC" })
                grid.Write(strHead, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.Bold);
            grid.LineFeed(1);
            foreach (Solution s in lstSolutions)
            {
                // Parameter count: p per group plus g - 1 free group sizes; 3 groups of 10
                // parameters give 32.
                int k = s.Groups * p + s.Groups - 1;
                grid.Write(s.Groups, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                grid.Write(s.LogLikelihood, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                // Percent improvement over the null log-likelihood: LL -600 against a null of
                // -1000 gives 40.
                grid.Write(100.0 * (1.0 - s.LogLikelihood / dNullLL), StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                // CAIC and BIC both start from -2LL; CAIC adds k(ln N + 1) and BIC adds k ln N,
                // where N is the total respondent weight.
                grid.Write(-2 * s.LogLikelihood + k * (Math.Log(dN) + 1), StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                grid.Write(-2 * s.LogLikelihood + k * Math.Log(dN), StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                grid.LineFeed(1);
            }

            foreach (Solution s in lstSolutions)
            {
                grid.AddTab(String.Format("{0}-Group Solution", s.Groups));
                grid.Write("Group size", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.Bold);
                foreach (double d in s.Sizes)
                    grid.Write(d, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                grid.LineFeed(2);

                WriteItemTable(grid, provider, "Utilities", s.Utilities);
                if (settings.ReportStandardErrors)
                    WriteItemTable(grid, provider, "Standard errors", s.StdErrors);
                // Each group's utilities are rescaled by ScoreRescaler using the set size.
                if (settings.DisplayRescaledUtils)
                    WriteItemTable(grid, provider, "Probability scores",
                        s.Utilities.Select(u => ScoreRescaler.ToProbabilityScaledScores(u, provider.SetSize, true).ToArray()).ToArray());
            }

            // Each solution is compared with the next one in the list. Respondents are counted
            // unweighted by the group they most likely belong to in each.
            if (settings.TabulateSolutions)
                for (int i = 0; i + 1 < lstSolutions.Count; i++)
                {
                    Solution a = lstSolutions[i], b = lstSolutions[i + 1];
                    grid.AddTab(String.Format("{0} x {1} Groups", a.Groups, b.Groups));
                    double[,] adCounts = new double[a.Groups, b.Groups];
                    for (int j = 0; j < aoResps.Length; j++)
                        adCounts[ArgMax(a.Memberships[j]), ArgMax(b.Memberships[j])] += 1;
                    // An empty first cell leaves room for the row labels.
                    grid.Write();
                    for (int c = 0; c < b.Groups; c++)
                        grid.Write("Group " + (c + 1), StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.Bold);
                    grid.LineFeed(1);
                    for (int r = 0; r < a.Groups; r++)
                    {
                        grid.Write("Group " + (r + 1), StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.Bold);
                        for (int c = 0; c < b.Groups; c++)
                            grid.Write(adCounts[r, c], StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                        grid.LineFeed(1);
                    }
                }

            grid.FinishedWriting();
        }

        /// <summary>
        /// One row per item and one column per group; aadValues is indexed by group first, so row i
        /// reads entry i of each group.
        /// </summary>
        private static void WriteItemTable(IReportGrid grid, DataProvider provider, string strTitle, double[][] aadValues)
        {
            grid.Write(strTitle, StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.Bold);
            for (int c = 0; c < aadValues.Length; c++)
                grid.Write("Group " + (c + 1), StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.Bold);
            grid.LineFeed(1);
            for (int i = 0; i < provider.NumItems; i++)
            {
                grid.Write(provider.Labels[i], StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
                for (int c = 0; c < aadValues.Length; c++)
                    grid.Write(aadValues[c][i], StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                grid.LineFeed(1);
            }
            grid.LineFeed(1);
        }

        /// <summary>
        /// Ties go to the lowest index.
        /// </summary>
        private static int ArgMax(double[] ad)
        {
            int iBest = 0;
            for (int i = 1; i < ad.Length; i++)
                if (ad[i] > ad[iBest])
                    iBest = i;
            return iBest;
        }
    }
}
