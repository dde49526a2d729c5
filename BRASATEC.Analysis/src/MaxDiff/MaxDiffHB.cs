/*
 * Runs hierarchical Bayes for MaxDiff and exposes the averaged individual utilities. Estimate
 * builds a Sampler, runs it, and turns any exception into an EstimationResult with its message.
 * The Sampler keeps each respondent's current betas, covariates and cached log-likelihood. Every
 * iteration draws the upper-level means, then has the shared CovarianceMatrix draw covariances
 * from them, then moves each respondent's betas, each step using the previous step's output. After
 * burn-in, selected draws go to a CumulativeBetas store that GetUtilities averages. The Sampler is
 * also handed to CovarianceMatrix.Initialize as its ICurrentBetas source.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRASATEC.Analysis.HB;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// Hierarchical Bayes estimation of individual MaxDiff utilities (multinomial logit at the
    /// lower level, multivariate normal at the upper level) by Gibbs sampling:
    ///   1. the upper-level means (alpha, one row per covariate) given the betas and covariances;
    ///   2. the covariance matrix D from its inverse-Wishart posterior (CovarianceMatrix);
    ///   3. each respondent's betas by a Metropolis-Hastings random walk whose step size follows
    ///      the target acceptance rate; candidates that break a constraint are rejected.
    /// After the burn-in every SkipDraws-th draw is added up (CumulativeBetas); the utilities are
    /// the means of the saved draws, the fit the mean root likelihood (RLH).
    /// </summary>
    public static class MaxDiffHB
    {
        /// <summary>
        /// utilities gets one value per item (the reference item 0 when not anchored). Error
        /// comes back with the reason in strMessages.
        /// </summary>
        public static EstimationResult Estimate(DataProvider provider, IHBSettings settings, UtilityGraphAdapter graph,
                                                ref IHBUtilities utilities, ref int iTotalIterations, ref double dFit,
                                                ref double dIterationsPerSecond, ref string strMessages)
        {
            try
            {
                if (provider.NumRespondents == 0)
                    throw new EstimationException("There are no respondents to estimate.", EstimationResult.Error);

                Sampler sampler = new Sampler(provider, settings, graph);
                sampler.Run();

                // The sampler itself is returned as the utilities, so GetUtilities reads its saved
                // draws after the run.
                utilities = sampler;
                iTotalIterations = sampler.TotalIterations;
                dFit = sampler.Fit;
                dIterationsPerSecond = sampler.IterationsPerSecond;
                strMessages = "";
                return EstimationResult.OK;
            }
            catch (EstimationException exc)
            {
                // EstimationException carries its own result code; any other exception, such as a
                // singular or non-positive-definite matrix during sampling, maps to Error with its
                // message.
                strMessages = exc.Message;
                return exc.Result;
            }
            catch (Exception exc)
            {
                strMessages = exc.Message;
                return EstimationResult.Error;
            }
        }

        private class Sampler : IHBUtilities, ICurrentBetas
        {
            private readonly DataProvider provider;
            private readonly IHBSettings settings;
            private readonly UtilityGraphAdapter graph;

            /// <summary>
            /// n respondents, p parameters per respondent, and k upper-level rows: the covariate
            /// count, or 1 for the intercept alone.
            /// </summary>
            private readonly int n, p, k;
            private readonly BuildRespondent[] aoResps;
            /// <summary>
            /// Covariate rows; column 0 is always 1.0.
            /// </summary>
            private readonly double[][] aadZ;
            private readonly double[][] aadBetas;
            /// <summary>
            /// Log-likelihood of each respondent's current betas, updated only on acceptance, so
            /// each iteration computes one new likelihood per respondent.
            /// </summary>
            private readonly double[] adLogLik;
            private readonly int[] aiNumTasks;
            private double[][] aadAlpha;

            private readonly MTRandomGenerator rand;
            private readonly MultivariateNormals normals;
            private readonly CovarianceMatrix cov = new CovarianceMatrix();
            private ICumulativeBetas draws;

            public int TotalIterations { get; private set; }
            public double Fit { get; private set; }
            public double IterationsPerSecond { get; private set; }

            public Sampler(DataProvider provider, IHBSettings settings, UtilityGraphAdapter graph)
            {
                this.provider = provider;
                this.settings = settings;
                this.graph = graph;

                n = provider.NumRespondents;
                p = provider.NumVariables;
                // Without covariates k is 1, and alpha is a single row of mean betas.
                k = settings.UseCovariates && settings.Covariates != null && settings.Covariates.Length > 0 ? settings.Covariates.Length : 1;

                aoResps = new BuildRespondent[n];
                aadZ = CollectionExtensions.AllocateMatrix<double>(n, k);
                aiNumTasks = new int[n];
                for (int j = 0; j < n; j++)
                {
                    aoResps[j] = provider.GetRespondent(j);
                    aiNumTasks[j] = aoResps[j].Tasks.Length;
                    aadZ[j][0] = 1.0;
                    // Column c from 1 reads Demographics[c - 1]; a missing or short demographics
                    // array leaves those entries 0.
                    for (int c = 1; c < k; c++)
                        if (aoResps[j].Demographics != null && c - 1 < aoResps[j].Demographics.Length)
                            aadZ[j][c] = aoResps[j].Demographics[c - 1];
                }

                // Betas start at zero. With one choice per task among 4 items, the starting
                // log-likelihood is -ln 4 per task and the RLH is 0.25.
                aadBetas = CollectionExtensions.AllocateMatrix<double>(n, p);
                aadAlpha = CollectionExtensions.AllocateMatrix<double>(k, p);
                adLogLik = new double[n];
                for (int j = 0; j < n; j++)
                    adLogLik[j] = LogLikelihood(j, aadBetas[j]);

                int iSeed = settings.RandomSeed != 0 ? settings.RandomSeed : Convert.ToInt32(DateTime.Now.Ticks % 10000) + 1;
                rand = new MTRandomGenerator(iSeed);
                normals = new MultivariateNormals(rand);
                // Called last, once the betas and covariates this sampler exposes are filled.
                cov.Initialize(p, k, n, normals, this, PriorCovarianceMatrix.MaxDiff(settings.PriorVariance, p));
            }

            public void Run()
            {
                int iSkip = Math.Max(1, settings.SkipDraws);
                int iSkipGraph = Math.Max(1, settings.SkipGraph);
                // Example: burn-in 10000, 1000 saved draws and SkipDraws 10 give 20000 iterations,
                // with saves at 10010, 10020, ..., 20000.
                int iTotal = settings.BurnInIterations + settings.NumDrawsToSave * iSkip;
                // Scale of the random-walk step, adapted after every iteration.
                double dRho = 0.1;
                bool bFirstSave = true;

                draws = CumulativeBetas.Create(n, p);
                graph.SetSeries("MaxDiff HB", new[] { "RLH", settings.GraphData == GraphData.AverageVariance ? "Avg Variance" : "Avg Importance" });

                Stopwatch watch = Stopwatch.StartNew();
                double[] adCandidate = new double[p];
                double[] adStep = new double[p];
                double[] adMean = new double[p];

                for (int iIter = 1; iIter <= iTotal; iIter++)
                {
                    DrawAlpha();
                    cov.DrawCovariances(aadAlpha);
                    // The Cholesky factor turns standard normals into steps with covariance D; the
                    // inverse enters the prior term of the acceptance ratio.
                    double[][] aadChol = MatrixMath.Cholesky(cov.Covariances);
                    double[][] aadInv = cov.InverseCovariances;

                    int iAccepted = 0;
                    for (int j = 0; j < n; j++)
                    {
                        for (int v = 0; v < p; v++)
                        {
                            adMean[v] = 0.0;
                            for (int c = 0; c < k; c++)
                                adMean[v] += aadZ[j][c] * aadAlpha[c][v];
                        }

                        // Candidate = current betas + dRho * L e, a normal step with covariance
                        // dRho squared times D.
                        normals.DrawNormalVector(ref adStep, aadChol);
                        for (int v = 0; v < p; v++)
                            adCandidate[v] = aadBetas[j][v] + dRho * adStep[v];
                        // A candidate that breaks a constraint is rejected outright and counts as
                        // not accepted.
                        if (Violates(adCandidate))
                            continue;

                        double dNewLogLik = LogLikelihood(j, adCandidate);
                        // Metropolis-Hastings log ratio: the likelihood gain plus the change in
                        // the normal prior's log density around mean Z alpha. The symmetric step
                        // needs no proposal term.
                        double dLogRatio = dNewLogLik - adLogLik[j]
                            - 0.5 * (Quadratic(adCandidate, adMean, aadInv) - Quadratic(aadBetas[j], adMean, aadInv));
                        // double.Epsilon keeps Log away from log(0); a positive ratio is always
                        // accepted, since log u is below 0.
                        if (Math.Log(rand.NextDouble() + double.Epsilon) < dLogRatio)
                        {
                            Array.Copy(adCandidate, aadBetas[j], p);
                            adLogLik[j] = dNewLogLik;
                            iAccepted++;
                        }
                    }

                    // The step size follows the target acceptance rate.
                    dRho *= (double)iAccepted / n > settings.TargetAcceptance ? 1.1 : 0.9;

                    // Mean RLH of the current betas, used for the graph; after the run it is
                    // replaced by the mean over saved draws when any were saved.
                    Fit = Enumerable.Range(0, n).Average(j => Rlh(j));

                    // bFirstSave is true only during the first saving pass, for every respondent
                    // in it.
                    if (iIter > settings.BurnInIterations && (iIter - settings.BurnInIterations) % iSkip == 0)
                    {
                        for (int j = 0; j < n; j++)
                            draws.Add(j, Rlh(j), aadBetas[j], bFirstSave);
                        bFirstSave = false;
                    }

                    // A graph point every SkipGraph iterations, never less than every one.
                    if (iIter % iSkipGraph == 0)
                        graph.AddPoint(iIter, new[] { Fit, GraphValue() });

                    TotalIterations = iIter;
                }

                watch.Stop();
                // Zero elapsed time reports 0 rather than dividing by it.
                IterationsPerSecond = watch.Elapsed.TotalSeconds > 0 ? iTotal / watch.Elapsed.TotalSeconds : 0.0;
                // With no saved draws, Fit stays the last iteration's mean RLH.
                if (!bFirstSave)
                {
                    double dSumFit = 0.0;
                    for (int j = 0; j < n; j++)
                    {
                        double dRespFit = 0.0;
                        double[] adBeta = null, adBetaSq = null;
                        // Only the fit is used here; the averaged betas are read again per
                        // respondent in GetUtilities.
                        draws.GetAverage(j, ref dRespFit, ref adBeta, ref adBetaSq);
                        dSumFit += dRespFit;
                    }
                    Fit = dSumFit / n;
                }
            }

            /// <summary>
            /// alpha given the betas and D: the regression of the betas on the covariates plus
            /// normal noise with covariance D (x) (Z'Z)^-1.
            /// </summary>
            private void DrawAlpha()
            {
                // Builds Z'Z (k x k) and Z'B (k x p); with the intercept alone Z'Z is n, and the
                // mean is the average beta.
                double[][] aadZtZ = CollectionExtensions.AllocateMatrix<double>(k);
                double[][] aadZtB = CollectionExtensions.AllocateMatrix<double>(k, p);
                for (int j = 0; j < n; j++)
                    for (int a = 0; a < k; a++)
                    {
                        for (int b = 0; b < k; b++)
                            aadZtZ[a][b] += aadZ[j][a] * aadZ[j][b];
                        for (int v = 0; v < p; v++)
                            aadZtB[a][v] += aadZ[j][a] * aadBetas[j][v];
                    }

                // Inverse and Cholesky throw on a singular or non-positive-definite matrix;
                // Estimate then reports the message.
                double[][] aadZtZInv = MatrixMath.Inverse(aadZtZ);
                double[][] aadLz = MatrixMath.Cholesky(aadZtZInv);
                double[][] aadLd = MatrixMath.Cholesky(cov.Covariances);

                double[][] aadE = CollectionExtensions.AllocateMatrix<double>(k, p);
                for (int a = 0; a < k; a++)
                    for (int v = 0; v < p; v++)
                        aadE[a][v] = rand.NextNormal();

                double[][] aadNew = CollectionExtensions.AllocateMatrix<double>(k, p);
                for (int a = 0; a < k; a++)
                    for (int v = 0; v < p; v++)
                    {
                        // dHat is the least-squares coefficient (Z'Z)^-1 Z'B at [a][v].
                        double dHat = 0.0, dNoise = 0.0;
                        for (int b = 0; b < k; b++)
                            dHat += aadZtZInv[a][b] * aadZtB[b][v];
                        // The noise entry is (Lz E Ld')[a][v]; the bounds b <= a and w <= v skip
                        // terms where the lower-triangular factors are zero.
                        for (int b = 0; b <= a; b++)
                            for (int w = 0; w <= v; w++)
                                dNoise += aadLz[a][b] * aadE[b][w] * aadLd[v][w];
                        aadNew[a][v] = dHat + dNoise;
                    }
                // alpha is replaced as a whole, never half-updated.
                aadAlpha = aadNew;
            }

            /// <summary>
            /// Sums over tasks of t.Y times the log softmax of the row utilities, computed as the
            /// chosen utilities minus Y.Sum() times the log of the summed exponentials. The largest
            /// utility is subtracted first to avoid overflow.
            /// </summary>
            private double LogLikelihood(int j, double[] adBeta)
            {
                double dLogLik = 0.0;
                foreach (BuildRespondent.Task t in aoResps[j].Tasks)
                {
                    double[] u = MatrixMath.Multiply(t.X, adBeta);
                    double dMax = u.Max();
                    double dSum = 0.0, dChosen = 0.0;
                    for (int r = 0; r < u.Length; r++)
                    {
                        dSum += Math.Exp(u[r] - dMax);
                        dChosen += t.Y[r] * (u[r] - dMax);
                    }
                    dLogLik += dChosen - t.Y.Sum() * Math.Log(dSum);
                }
                return dLogLik;
            }

            private double Rlh(int j)
            {
                // Geometric mean probability per task, exp(LL / tasks): LL -2.77 over 2 tasks
                // gives 0.25. A respondent without tasks gets 0.
                return aiNumTasks[j] > 0 ? Math.Exp(adLogLik[j] / aiNumTasks[j]) : 0.0;
            }

            private static double Quadratic(double[] b, double[] mu, double[][] inv)
            {
                // (b - mu)' inv (b - mu) over the full matrix.
                double d = 0.0;
                for (int r = 0; r < b.Length; r++)
                    for (int c = 0; c < b.Length; c++)
                        d += (b[r] - mu[r]) * inv[r][c] * (b[c] - mu[c]);
                return d;
            }

            private bool Violates(double[] adBeta)
            {
                int[][] aaiConstraints = settings.Constraints;
                if (aaiConstraints == null)
                    return false;
                foreach (int[] c in aaiConstraints)
                {
                    // Each constraint [a, b] requires beta[a] >= beta[b], and a negative index
                    // stands for a utility of 0, so [3, -1] requires beta 3 to be at least 0.
                    double da = c[0] >= 0 ? adBeta[c[0]] : 0.0, db = c[1] >= 0 ? adBeta[c[1]] : 0.0;
                    if (da < db)
                        return true;
                }
                return false;
            }

            /// <summary>
            /// The range of the average item utilities (reference item or anchor at zero), or the
            /// mean of D's diagonal.
            /// </summary>
            private double GraphValue()
            {
                if (settings.GraphData == GraphData.AverageVariance)
                    return Enumerable.Range(0, p).Average(v => cov.Covariances[v][v]);
                // alpha[0] is the intercept row, with 0 appended for the item without a parameter;
                // 1.2, -0.5 and 0 give a range of 1.7.
                double[] adAvg = aadAlpha[0].Concat(new[] { 0.0 }).ToArray();
                return adAvg.Max() - adAvg.Min();
            }

            public void Get(int idx, ref double[] adCovariates, ref double[] adBetas)
            {
                // The caller's arrays must already hold at least k and p entries.
                Array.Copy(aadZ[idx], adCovariates, k);
                Array.Copy(aadBetas[idx], adBetas, p);
            }

            public int RespondentCount
            {
                get { return n; }
            }

            /// <summary>
            /// Mean of the saved draws and fit, one utility per item.
            /// </summary>
            public void GetUtilities(int idx, ref double dFit, ref double[] adUtilities)
            {
                double[] adBeta = null, adBetaSq = null;
                // adBeta comes back from GetAverage in parameter order; items are then mapped
                // through ParameterIndex, and an item with no parameter gets 0.
                draws.GetAverage(idx, ref dFit, ref adBeta, ref adBetaSq);

                adUtilities = new double[provider.NumItems];
                for (int i = 0; i < provider.NumItems; i++)
                {
                    int v = ConstraintCoder.ParameterIndex(i, provider.NumItems, provider.AnchorMethod);
                    adUtilities[i] = v >= 0 ? adBeta[v] : 0.0;
                }
            }
        }
    }
}
