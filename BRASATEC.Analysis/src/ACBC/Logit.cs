/*
 * Fits a multinomial logit model to respondents' choice tasks using damped Newton steps, and
 * writes the fit and the estimates to a report grid. Each step calls ComputeGradient, which
 * rebuilds the weighted information matrix, inverts it into the shared aadCovariances field and
 * returns the step direction. ComputeLogLikelihood then scores the candidate betas, and the step
 * is kept only if the log-likelihood does not fall. Initialize must run after Provider is set and
 * before any step, because it fixes the weight sums, the null log-likelihood and the matrix size.
 * After the loop, ExpandPartialParameters turns the betas and the last inverse into one utility
 * and one standard error per level, adding the levels that effects coding leaves out; the static
 * Estimate overloads create a fresh instance per run and copy its results into their ref
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data;
using BRASATEC.Analysis.CBC;
using System.Drawing;

namespace BRASATEC.Analysis.ACBC
{
    /// <summary>
    /// Holds the state of one estimation run. Instances are made only through the static Estimate
    /// methods, because the constructor is private.
    /// </summary>
    public class Logit
    {
        /// <summary>
        /// Supplies the respondents, the variable count, the iteration settings and the attribute
        /// layout. Every computation reads it, so it must be assigned before Initialize runs.
        /// </summary>
        private ILogitDataProvider Provider { get; set; }
        
        /// <summary>
        /// Final utilities per level, sized by CountPartialExpandedParameters and filled by
        /// ExpandPartialParameters; the static Estimate hands this same array to the caller.
        /// </summary>
        private double[] adFinalUtilities;
        /// <summary>
        /// Standard errors aligned one-to-one with adFinalUtilities. They come from the diagonal of
        /// aadCovariances or from sums over blocks of it.
        /// </summary>
        private double[] adStdErrors;
        /// <summary>
        /// Highest log-likelihood accepted so far. It starts at the null log-likelihood and can
        /// only rise, because a step is kept only when its log-likelihood is at least this large.
        /// </summary>
        private double dBestLogLikelihood;
        /// <summary>
        /// Square matrix of size NumVariables. Inside ComputeGradient it first accumulates the
        /// weighted information matrix and is then replaced by its inverse. Outside that method it
        /// therefore holds the covariance estimate from the most recent call, evaluated at the
        /// betas that call received.
        /// </summary>
        private double[][] aadCovariances;
        /// <summary>
        /// Count of tasks over all respondents; Initialize adds 1 per task regardless of weight.
        /// The log-likelihood is divided by it to give the per-task fit figure shown in the
        /// iteration table.
        /// </summary>
        private double dSumTaskWeights;
        /// <summary>
        /// Sum of respondent weights. Initialize throws if it is zero, which also happens when
        /// there are no respondents.
        /// </summary>
        private double dSumRespWeights;
        /// <summary>
        /// Sum of weights divided by the respondent count. Weighted sums in ComputeGradient and
        /// ComputeLogLikelihood are divided by it so the weights act as if they averaged 1. With
        /// weights 2 and 4 it is 3, and a weighted total of 12 becomes 4.
        /// </summary>
        private double dAvgRespWeight;
        /// <summary>
        /// Total of all Y entries over all tasks, unweighted. It is the sample size in the CAIC,
        /// BIC and adjusted BIC formulas.
        /// </summary>
        private double dSumResponses;
        /// <summary>
        /// Log-likelihood when every alternative in a task is equally likely: the sum over tasks of
        /// minus the log of the alternative count, unweighted. A task with 3 alternatives adds -ln
        /// 3, about -1.099.
        /// </summary>
        private double dNullLogLikelihood;

        /// <summary>
        /// Required private constructor since we define our own initializer
        /// </summary>
        private Logit()
        {
            // No explicit constructor call is necessary
        }

        /// <summary>
        /// Wraps the build file and settings in a LogitBuildFileDataProvider and delegates to the
        /// provider overload, so both entry points behave the same. The ref outputs keep their
        /// incoming values when the run is canceled.
        /// </summary>
        public static LogitResult Estimate(string strBuildFile, ILogitSettings settings, ILogitProgress progress,
                                           IReportGrid reportgrid, ref double[] adUtilities, ref double[] adStdErrors,
                                           ref Dictionary<string, double> dicSummaryStats, ref string strWarnings)
        {
            LogitBuildFileDataProvider provider = new LogitBuildFileDataProvider(strBuildFile, settings );
            LogitResult res = Estimate(provider , progress, reportgrid, ref adUtilities, ref adStdErrors , ref dicSummaryStats, ref strWarnings);

            return res;
        }

        /// <summary>
        /// Called to estimate a logit model 
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="progress"></param>
        /// <param name="reportgrid"></param>
        /// <param name="adUtilities"></param>
        /// <param name="adStdErrors"></param>
        /// <param name="dicSummaryStats"></param>
        /// <param name="strWarnings"></param>
        /// <returns></returns>
        public static LogitResult Estimate(ILogitDataProvider provider, ILogitProgress progress,
                                           IReportGrid reportgrid, ref double[] adUtilities, ref double[] adStdErrors ,
                                           ref Dictionary<string,double> dicSummaryStats, ref string strWarnings)
        {
            // A new instance per call keeps the fields of one run from carrying into another.
            Logit logit = new Logit();
            // Runs the iteration and the reporting. Cancellation comes back as
            // LogitResult.Canceled, while any other exception passes out of this method.
            LogitResult result = logit.Estimate(provider , progress, reportgrid);

            // If we weren't cancelled then assign the output to the ref variables
            if (result != LogitResult.Canceled)
            {
                // The caller receives the instance's own arrays, which ExpandPartialParameters
                // filled at the end of the run.
                adUtilities = logit.adFinalUtilities;
                adStdErrors = logit.adStdErrors;
                dicSummaryStats = new Dictionary<string, double>();
                // Holds the lines appended when the data were ill-conditioned or did not converge;
                // it is empty when neither happened.
                strWarnings = logit.strbWarnings.ToString();

                // Determine d-error of the estimates
                double dmError = 0;
                // Only the leading iNumBetas rows and columns of the covariance matrix are copied.
                // The count from GetCodedParameterCount must not exceed NumVariables, or the copy
                // below indexes past the matrix.
                int iNumBetas = logit.Provider.AttributeInfo.GetCodedParameterCount(VariableCodingMethod.Generic, false, false);
                double[][] aadNewInfo = CollectionExtensions.AllocateMatrix<double>(iNumBetas);
                for (int iRow = 0; iRow < iNumBetas; iRow++)
                {
                    for (int iCol = 0; iCol < iNumBetas; iCol++)
                    {
                        aadNewInfo[iRow][iCol] = logit.aadCovariances[iRow][iCol];
                    }
                }

                // The figure is the determinant of the covariance block raised to the power -1/p.
                // For p = 2 and a determinant of 0.25, 0.25^(-0.5) gives 2.
                double dbeta = MatrixMath.Determinant(aadNewInfo );
                if (dbeta > 0)
                {
                    // A determinant of zero or less, or any result that IsValid rejects, is stored
                    // as -1, so -1 marks a figure that could not be computed.
                    dmError = Math.Pow(dbeta, -1.0 / (double)iNumBetas);
                }
                else
                {
                    dmError = -1;
                }

                if (!dmError.IsValid())
                {
                    dmError = -1;
                }

                // Place the summary stats in the dictionary (if not canceled)
                dicSummaryStats["DEfficiency"] = dmError;
                dicSummaryStats["LogLikelihood"] = logit.dBestLogLikelihood;
                // Percent certainty equals 100 times (1 - LL / null LL). With a null
                // log-likelihood of -200 and a model log-likelihood of -150 it gives 25.
                dicSummaryStats["PctCert"] = -100 * (logit.dBestLogLikelihood - logit.dNullLogLikelihood ) / logit.dNullLogLikelihood;

            }

            return result;

        }


        /// <summary>
        /// Collects warning lines during the run. The static Estimate reads it after the instance
        /// method returns, for every result except Canceled.
        /// </summary>
        StringBuilder strbWarnings = new StringBuilder();

        /// <summary>
        /// Runs the whole fit: writes the report headings, initializes, iterates, writes the fit
        /// statistics and the per-parameter rows, then expands the parameters. The result starts as
        /// Success and is changed to IllConditioned, DidNotConverge or Canceled by the matching
        /// exit path.
        /// </summary>
        private LogitResult Estimate(ILogitDataProvider provider, ILogitProgress progress,
                                     IReportGrid reportgrid)
        {
            // We assume success
            LogitResult result = LogitResult.Success;

            // The finally block closes the report and hides the progress display on every exit,
            // including exceptions rethrown by the catch-all.
            try
            {
                // Show the progress form
                progress.ShowProgress();


                // Progress is reported as a fraction from 0 to 1. The iteration messages pass the
                // iteration index divided by MaxIterations.
                progress.AddMessage("Initializing...", 0 );

                // Write a reminder about what is in the build file being used
                reportgrid.BeginWriting(true, "");
                // The report opens with the respondent count, then the iteration table headings.
                // Their three columns match the three values written per iteration.
                reportgrid.Write("Number of Respondents", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
                reportgrid.Write(provider.NumRespondents, StringAlignment.Far , FontStyle.Regular, ReportGridCellStyles.None);
                reportgrid.LineFeed(2);
                // Write the headings
                reportgrid.Write("Iteration", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                reportgrid.Write("Chi-Square", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                reportgrid.Write("RLH", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                reportgrid.LineFeed(1);

            
                // First prepare our iteration data provider
                Provider = provider;

                // Initialize the data 
                Initialize();

                // Betas start at zero, where every alternative of a task has the same probability.
                // This matches the equal-likelihood assumption behind the null log-likelihood,
                // which is used as the starting best value.
                double[] adBetas = new double[Provider.NumVariables];
                double[] adAdjBetas = new double[Provider.NumVariables];
                // Replaced by the array ComputeGradient returns on each pass.
                double[] adNewGradient = new double[Provider.NumVariables];

                double dLastLogLikelihood = dNullLogLikelihood;
                // dLastLogLikelihood is the value at the previous accepted iteration and drives
                // the convergence test. dBestLogLikelihood is the running best used to accept or
                // reject a step.
                dBestLogLikelihood = dNullLogLikelihood ;
                                 
                // Step scale applied to the Newton direction. It falls by 0.1 after each rejected
                // step and is never raised again, so later iterations keep the smaller step.
                // Starting from 0.35, rejected steps retry at 0.25, 0.15 and 0.05, and a rejection
                // at 0.05 ends the loop.
                double dadjust = Provider.StepValue;

                // Wall-clock start, used for the runtime message after the loop.
                DateTime runstart = DateTime.Now;
                
                // Iterate up to the maximum iterations specified or until we converge
                int iIter = 0;
                // iIter is still used after the loop. A break leaves it below MaxIterations and
                // counts as convergence; running every iteration leaves it equal to MaxIterations
                // and marks DidNotConverge.
                for (iIter = 0; iIter < Provider.MaxIterations; iIter++)
                {
                    bool bIllConditioned = false;
                    // Besides returning the step direction, this overwrites aadCovariances with
                    // the inverse information matrix at the current betas. It also sets
                    // bIllConditioned if a ridge adjustment was needed.
                    adNewGradient = ComputeGradient(adBetas, ref bIllConditioned);
                                        
                    // Adjust the beta values 
                    for (int i = 0; i < Provider.NumVariables; i++)
                    {
                        // Candidate betas move from the current ones along the returned direction,
                        // scaled by dadjust. adBetas itself is untouched until the candidate is
                        // accepted.
                        adAdjBetas[i] = adBetas[i] + dadjust * adNewGradient[i];
                    }
                    
                    double dTmpLikelihood = ComputeLogLikelihood(adAdjBetas );

                    // Ties are accepted, so a step that leaves the log-likelihood unchanged still
                    // replaces the betas and then meets the convergence test below.
                    if (dTmpLikelihood >= dBestLogLikelihood)
                    {
                        dBestLogLikelihood = dTmpLikelihood;
                        // Copies rather than swaps, so adAdjBetas can be overwritten next
                        // iteration without touching the accepted betas.
                        Array.Copy(adAdjBetas, adBetas, Provider.NumVariables);
                    }
                    else
                    {
                        // Rejection path: the betas stay as they were, and the same iteration is
                        // retried with a smaller step while dadjust is above 0.1. Otherwise the
                        // loop ends and the run is treated as converged at the current best.
                        if (dadjust > 0.1)
                        {
                            dadjust -= 0.1;
                            // Cancels the loop's increment, so a retry does not use up one of the
                            // MaxIterations.
                            iIter--;                                                // Do this iteration again

                            continue;
                        }
                        else
                        {
                            // The data cannot be fit because we no longer find improvements
                            break;
                        }
                    }

                    // Likelihood-ratio chi-square against the null model. For a best
                    // log-likelihood of -150 and a null of -200 it is 100.
                    double dchi2 = (dBestLogLikelihood - dNullLogLikelihood) * 2.0;

                    // Geometric mean of the per-task likelihoods: exp of the log-likelihood
                    // divided by the task count. A log-likelihood of -69.3 over 100 tasks gives
                    // exp(-0.693), about 0.5.
                    double certainty = Math.Exp(dBestLogLikelihood / dSumTaskWeights);
                    // Replaces an infinite value with Double.MaxValue, so the report receives a
                    // finite number.
                    if (double.IsPositiveInfinity(certainty) || double.IsNegativeInfinity(certainty))
                    {
                        certainty = Double.MaxValue;
                    }

                    // Let the caller know about the progress we have made
                    progress.AddMessage(String.Format("Iteration {0}  Log-likelihood = {1}", iIter+1, dBestLogLikelihood),
                        (double)iIter / Provider.MaxIterations);
                    // One report row per accepted iteration, numbered from 1; rejected retries
                    // write no row.
                    reportgrid.Write(iIter + 1, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.Write(dchi2, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.Write(certainty, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.LineFeed(1);

                    // Have we converged?
                    if (dBestLogLikelihood - dLastLogLikelihood < Provider.ConvergenceLimit)
                    {
                        // An improvement since the previous accepted iteration that is below
                        // ConvergenceLimit ends the loop. On the first iteration the comparison is
                        // against the null log-likelihood.
                        break;
                    }

                    dLastLogLikelihood = dBestLogLikelihood;

                    // A per-task fit figure above 0.99999 also ends the loop, even while the
                    // log-likelihood is still rising.
                    if (certainty > 0.99999) break;

                    // The ill-conditioned check comes after the step was accepted, so this
                    // iteration's betas are kept. The break leaves iIter below MaxIterations, so
                    // the runtime message still says converged while the result stays
                    // IllConditioned.
                    if (bIllConditioned)
                    {
                        // We couldn't find the matrix inverse (ill-conditioned data!)
                        reportgrid.Write("*Warning: The data are ill-conditioned.  A ridge adjustment was made.", StringAlignment.Near , FontStyle.Regular, ReportGridCellStyles.Note);
                        reportgrid.LineFeed(1);
                        strbWarnings.AppendLine("The data are ill-conditioned.  A ridge adjustment was made.");
                        result = LogitResult.IllConditioned;
                        break;
                    }

                    // Has the user requested a cancel of the calculations?
                    if (progress.CheckForCancel())
                    {
                        reportgrid.Write("*Canceled by user", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.Note);
                        reportgrid.LineFeed(1);

                        // Caught below and turned into LogitResult.Canceled. The rest of the
                        // report and ExpandPartialParameters are skipped, so the final arrays stay
                        // unset.
                        throw new OperationCanceledException();
                    }

                }   // For MaxIterations.  This loop is (usually) terminated by the convergence check.

                // Sets progress to its end value, whatever the exit path was.
                progress.AddMessage(String.Format("Converged in {0} iterations" ,iIter ), 1);

                string runtimemessage = string.Empty;
                // The Days, Hours, Minutes and Seconds of a TimeSpan are its components, not
                // totals. Each message pairs one unit with the next smaller component.
                TimeSpan duration = DateTime.Now - runstart;
                
                // True after any break; false only when every iteration ran.
                if (iIter < Provider.MaxIterations  )
                {
                    if (duration.TotalHours > 1)
                    {
                        runtimemessage = String.Format("*Converged after {0} hours, {1} minutes.", duration.Hours, duration.Minutes);
                    }
                    else if (duration.TotalMinutes > 1)
                    {
                        runtimemessage = String.Format("*Converged after {0} minutes, {1} seconds.", duration.Minutes, duration.Seconds);
                    }
                    else
                    {
                        // Under a minute, the seconds are shown with two decimals, for example
                        // 12.34 seconds.
                        runtimemessage = String.Format("*Converged after {0:F2} seconds.", duration.TotalSeconds );
                    }
                }
                else
                {
                    // Overwrites the Success result. IllConditioned cannot reach this branch,
                    // because its break leaves iIter below MaxIterations.
                    result = LogitResult.DidNotConverge;
                    if (duration.TotalDays > 1)
                    {
                        runtimemessage = String.Format("*Warning: The data did not converge.  Total elapsed time was {0} days, {1} hours.", duration.Days, duration.Hours);
                    }
                    else if (duration.TotalHours > 1)
                    {
                        runtimemessage = String.Format("*Warning: The data did not converge.  Total elapsed time was {0} hours, {1} minutes.", duration.Hours, duration.Minutes);
                    }
                    else if (duration.TotalMinutes > 1)
                    {
                        runtimemessage = String.Format("*Warning: The data did not converge.  Total elapsed time was {0} minutes, {1} seconds.", duration.Minutes, duration.Seconds);
                    }
                    else
                    {
                        runtimemessage = String.Format("*Warning: The data did not converge.  Total elapsed time was {0:F2} seconds.", duration.TotalSeconds );
                    }

                    // Recorded apart from the report so the caller also gets it in strWarnings.
                    strbWarnings.AppendLine("The data did not converge.");
                }

                // The runtime message goes into the report as a note, whichever branch built it.
                reportgrid.Write(runtimemessage , StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.Note);
                reportgrid.LineFeed(1);
                
                // Write to the report the log-likelihood, chisquare, and converged statistics
                if (Provider.ReportDetail != LogitReportDetail.Standard )
                {
                    // Fit statistics are written for every detail level other than Standard.
                    reportgrid.LineFeed(1);
                    reportgrid.Write("Log-likelihood for this model", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.Write(dBestLogLikelihood, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.LineFeed(1);
                    reportgrid.Write("Log-likelihood for null model", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.Write(dNullLogLikelihood, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.Alert);
                    reportgrid.LineFeed(1);
                    reportgrid.Write("Difference", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.Write(dBestLogLikelihood - dNullLogLikelihood, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None );
                    reportgrid.LineFeed(1);
                    
                    // Worked example for the statistics below: a best log-likelihood of -150, a
                    // null of -200, 5 variables and 100 total responses give a chi-square of 100
                    // and a relative chi-square of 20.
                    double dchi2 = 2 * (dBestLogLikelihood - dNullLogLikelihood);
                    double rchi2 = dchi2 / Provider.NumVariables;
                    // AIC = -2LL + 2k, so 300 + 10 = 310 in the example.
                    double aic = -2 * dBestLogLikelihood + 2 * Provider.NumVariables;
                    // CAIC charges ln(n) + 1 per variable: 300 + 5 × (4.605 + 1) ≈ 328.03.
                    double caic = -2 * dBestLogLikelihood + Provider.NumVariables * (Math.Log(dSumResponses) + 1);
                    // BIC = 300 + 5 × ln 100 ≈ 323.03 in the example.
                    double bic = -2 * dBestLogLikelihood + Provider.NumVariables * Math.Log(dSumResponses);
                    // Adjusted BIC replaces n with (n + 2) / 24: 300 + 5 × ln(102 / 24) ≈ 307.23.
                    double adjbic = -2 * dBestLogLikelihood + Provider.NumVariables * Math.Log((dSumResponses + 2.0) / 24.0);
                    // Same percent certainty as in the summary statistics; 25 in the example.
                    double certainty = -100 * (dBestLogLikelihood - dNullLogLikelihood) / dNullLogLikelihood;
                    reportgrid.LineFeed(1);
                    reportgrid.Write("Percent Certainty", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.Write(certainty, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.LineFeed(1);                    
                    reportgrid.Write("Akaike Info Criterion", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.Write(aic, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.LineFeed(1); 
                    reportgrid.Write("Consistent Akaike Info Criterion", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.Bold);
                    reportgrid.Write(caic, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.LineFeed(1);
                    reportgrid.Write("Bayesian Information Criterion", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.Bold);
                    reportgrid.Write(bic, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.LineFeed(1);
                    reportgrid.Write("Adjusted Bayesian Info Criterion", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.Bold);
                    reportgrid.Write(adjbic, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.LineFeed(1);
                    reportgrid.Write("Chi-Square", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.Write(dchi2, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.LineFeed(1);
                    reportgrid.Write("Relative Chi-Square", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.Write(rchi2, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.LineFeed(1);

                }

                // Write the parameter estimates to the output file
                reportgrid.LineFeed(2);
                // Each parameter row has four cells: the label, the estimate, the standard error
                // and the t ratio, or asterisks in the last two.
                reportgrid.Write("Variable", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
                reportgrid.Write("Effect", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                reportgrid.Write("Std Error", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                reportgrid.Write("t Ratio", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                reportgrid.LineFeed(1);

                // Setup the current index variable
                int iCurrBeta = 0;

                // Walks the betas in the order the code expects the provider's X columns to
                // follow. Attributes come first, in order: effects-coded and piecewise attributes
                // give levels minus one betas each, linear, NLogN and margins give one, and
                // screener gives none. Interactions follow, then the optional screener parameter.
                // iCurrBeta must end each section at the next column, or labels and estimates go
                // out of step.
                for (int iCurrAttrib = 0; iCurrAttrib < Provider.AttributeInfo.AttributeCount; iCurrAttrib++)
                {
                    AttributeCodingMethod eCoding = Provider.AttributeInfo.GetAttributeCodingMethod(iCurrAttrib);
                    switch (eCoding)
                    {
                        // Screener attributes add no beta, so iCurrBeta does not move.
                        case AttributeCodingMethod.Screener:
                            // The screener is not part of this utility function
                            break;

                        case AttributeCodingMethod.EffectsCode:
                            {
                                // The last level gets no row. Effects coding estimates levels
                                // minus one betas, and ExpandPartialParameters derives the last
                                // one.
                                for (int iCurrLevel = 0; iCurrLevel < Provider.AttributeInfo.GetAttributeLevelCount(iCurrAttrib) - 1; iCurrLevel++)
                                {
                                    reportgrid.Write(Provider.AttributeInfo.GetAttributeLevelLabel(iCurrAttrib, iCurrLevel), StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.Bold);
                                    reportgrid.Write(adBetas[iCurrBeta], StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                    // Standard errors come from the diagonal of the inverse left
                                    // by the last ComputeGradient call.
                                    double dParamError = Math.Sqrt(aadCovariances[iCurrBeta][iCurrBeta]);
                                    // A standard error of 100 or more is shown as asterisks in
                                    // both columns instead of a value and a t ratio. So is NaN,
                                    // because it fails the comparison.
                                    if (dParamError < 100)
                                    {
                                        reportgrid.Write(dParamError, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                        // The t ratio is the estimate over its standard error; 0.4
                                        // with an error of 0.1 gives 4.
                                        reportgrid.Write(adBetas[iCurrBeta] / dParamError, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                    }
                                    else
                                    {
                                        reportgrid.Write("*******", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                        reportgrid.Write("*******", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                    }
                                    reportgrid.LineFeed(1);

                                    iCurrBeta++;
                                }
                                reportgrid.LineFeed(1);
                                break;
                            }

                        // Linear, NLogN and margins attributes each own one beta. It is labeled
                        // with the attribute name and followed by a blank line.
                        case AttributeCodingMethod.Linear:
                        case AttributeCodingMethod.NLogN:
                        case AttributeCodingMethod.Margins:
                            {
                                reportgrid.Write(Provider.AttributeInfo.GetAttributeLabel(iCurrAttrib), StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.Bold);
                                reportgrid.Write(adBetas[iCurrBeta], StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                double dEffectError = Math.Sqrt(aadCovariances[iCurrBeta][iCurrBeta]);
                                if (dEffectError < 100)
                                {
                                    reportgrid.Write(dEffectError, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                    reportgrid.Write(adBetas[iCurrBeta] / dEffectError, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                }
                                else
                                {
                                    reportgrid.Write("*******", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                    reportgrid.Write("*******", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                }

                                reportgrid.LineFeed(2);

                                iCurrBeta++;
                                break;
                            }
                        case AttributeCodingMethod.Piecewise:
                            {
                                // Piecewise rows are named by the attribute label and a 1-based
                                // index. An attribute with 4 levels and the label Price yields
                                // Price_1 to Price_3.
                                for (int iCurrLevel = 0; iCurrLevel < Provider.AttributeInfo.GetAttributeLevelCount(iCurrAttrib) - 1; iCurrLevel++)
                                {
                                    string strParamName = string.Format("{0}_{1}", Provider.AttributeInfo.GetAttributeLabel(iCurrAttrib), iCurrLevel + 1);

                                    reportgrid.Write(strParamName, StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.Bold);
                                    reportgrid.Write(adBetas[iCurrBeta], StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                    double dParamError = Math.Sqrt(aadCovariances[iCurrBeta][iCurrBeta]);
                                    if (dParamError < 100)
                                    {
                                        reportgrid.Write(dParamError, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                        reportgrid.Write(adBetas[iCurrBeta] / dParamError, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                    }
                                    else
                                    {
                                        reportgrid.Write("*******", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                        reportgrid.Write("*******", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                    }
                                    reportgrid.LineFeed(1);

                                    iCurrBeta++;
                                }
                                reportgrid.LineFeed(1);
                                break;
                            }
                    }
                }


                // Each interaction owns one beta per pair of labels. An effects-coded side gives
                // levels minus one labels, a linear, NLogN or margins side gives one, and a
                // screener side gives none. A piecewise side throws NotSupportedException, which
                // passes out through the catch-all.
                for (int iCurrInteraction = 0; iCurrInteraction < Provider.AttributeInfo.InteractionCount; iCurrInteraction++)
                {
                    // Filled by GetInteraction with the indices of the two attributes.
                    int iFirstAttrib = 0, iSecondAttrib = 0;

                    // Get information about the current interaction
                    Provider.AttributeInfo.GetInteraction(iCurrInteraction, ref iFirstAttrib, ref iSecondAttrib);

                    // Create the list of labels of the first attributes
                    List<string> arStrFirstLabels = new List<string>();

                    AttributeCodingMethod eFirstCoding = Provider.AttributeInfo.GetAttributeCodingMethod(iFirstAttrib);                    
                    switch (eFirstCoding)
                    {
                        case AttributeCodingMethod.EffectsCode:
                            {
                                for (int iCurrLevel = 0; iCurrLevel < Provider.AttributeInfo.GetAttributeLevelCount(iFirstAttrib) - 1; iCurrLevel++)
                                {
                                    arStrFirstLabels.Add(Provider.AttributeInfo.GetAttributeLevelLabel(iFirstAttrib, iCurrLevel));
                                }
                                break;
                            }
                        case AttributeCodingMethod.Linear:
                        case AttributeCodingMethod.NLogN:
                        case AttributeCodingMethod.Margins:
                            {
                                arStrFirstLabels.Add(Provider.AttributeInfo.GetAttributeLabel(iFirstAttrib));
                                break;
                            }
                        case AttributeCodingMethod.Piecewise:
                            {
                                // Piecewise interactions are not supported
                                throw new NotSupportedException();
                            }
                        // A screener side leaves its label list empty. The nested loop below then
                        // writes no rows and uses no betas for this interaction.
                        case AttributeCodingMethod.Screener:
                            break;
                    }

                    // Create the list of labels of the second attributes
                    List<string> arStrSecondLabels = new List<string>();

                    AttributeCodingMethod eSecondCoding = Provider.AttributeInfo.GetAttributeCodingMethod(iSecondAttrib);
                    switch (eSecondCoding)
                    {
                        case AttributeCodingMethod.EffectsCode:
                            {
                                for (int iCurrLevel = 0; iCurrLevel < Provider.AttributeInfo.GetAttributeLevelCount(iSecondAttrib) - 1; iCurrLevel++)
                                {
                                    arStrSecondLabels.Add(Provider.AttributeInfo.GetAttributeLevelLabel(iSecondAttrib, iCurrLevel));
                                }
                                break;
                            }
                        case AttributeCodingMethod.Linear:
                        case AttributeCodingMethod.NLogN:
                        case AttributeCodingMethod.Margins:
                            {
                                arStrSecondLabels.Add(Provider.AttributeInfo.GetAttributeLabel(iSecondAttrib));
                                break;
                            }
                        case AttributeCodingMethod.Piecewise:
                            {
                                // Piecewise interactions are not supported
                                throw new NotSupportedException();
                            }
                        case AttributeCodingMethod.Screener:
                            break;
                    }

                    // Iterate through each combination of levels from the first and second attributes and write out the labels
                    for (int iFirstLevel = 0; iFirstLevel < arStrFirstLabels.Count; iFirstLevel++)
                    {
                        // Rows go with the first attribute's labels outer and the second's inner.
                        // A 2-label by 3-label interaction therefore uses six consecutive betas in
                        // row-major order.
                        for (int iSecondLevel = 0; iSecondLevel < arStrSecondLabels.Count; iSecondLevel++)
                        {
                            // A level "Red" crossed with "Large" is labeled "Red x Large".
                            string strInteractionLabel = string.Format("{0} x {1}", arStrFirstLabels[iFirstLevel], arStrSecondLabels[iSecondLevel]);

                            // Write out the label for this parameter (interaction)
                            reportgrid.Write(strInteractionLabel, StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.Bold);

                            // Write out the estimate, error, and t-ratio
                            reportgrid.Write(adBetas[iCurrBeta], StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                            double dInteractionStdError = Math.Sqrt(aadCovariances[iCurrBeta][iCurrBeta]);
                            if (dInteractionStdError < 100)
                            {
                                reportgrid.Write(dInteractionStdError, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                reportgrid.Write(adBetas[iCurrBeta] / dInteractionStdError, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                            }
                            else
                            {
                                reportgrid.Write("*******", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                                reportgrid.Write("*******", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                            }

                            reportgrid.LineFeed(1);
                            iCurrBeta++;
                        }

                    }
                }

                // The screener parameter, when included, is the last beta and is written under the
                // label NONE.
                if (Provider.IncludeScreenerParameter)
                {
                    // Write out the final beta, which is expected to be the screener
                    reportgrid.Write("NONE" , StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.Bold);
                    reportgrid.Write(adBetas[iCurrBeta] , StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                    double dBetaError = Math.Sqrt(aadCovariances[iCurrBeta][iCurrBeta]);
                    if (dBetaError < 100)
                    {
                        reportgrid.Write(dBetaError, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                        reportgrid.Write(adBetas[iCurrBeta] / dBetaError, StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                    }
                    else
                    {
                        reportgrid.Write("*******", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                        reportgrid.Write("*******", StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                    }
                    reportgrid.LineFeed(1);
                }

                // Only Full detail prints the whole covariance matrix, with one report row per
                // variable.
                if (Provider.ReportDetail == LogitReportDetail.Full )
                {
                    // Write out the variances and covariances of the model
                    reportgrid.LineFeed(1);
                    reportgrid.Write("Variances and Covariances of Estimates:", StringAlignment.Near, FontStyle.Regular, ReportGridCellStyles.None);
                    reportgrid.LineFeed(1);

                    for (int ncparamRow = 0; ncparamRow < aadCovariances.RowCount(); ncparamRow++)
                    {
                        for (int ncparamCol = 0; ncparamCol < aadCovariances.ColumnCount(); ncparamCol++)
                        {
                            reportgrid.Write(aadCovariances[ncparamRow][ncparamCol], StringAlignment.Far, FontStyle.Regular, ReportGridCellStyles.None);
                        }
                        reportgrid.LineFeed(1);
                    }
                }

                // Save the values and variance so we can write warning messages later
                ExpandPartialParameters(adBetas, ref adFinalUtilities, ref adStdErrors);
            }
            catch (OperationCanceledException)
            {
                // Canceled runs skip ExpandPartialParameters, and the static Estimate then leaves
                // its ref outputs unchanged.
                result = LogitResult.Canceled;
            }
            catch
            {
                // Rethrow
                throw;
            }
            finally
            {
                // Runs on every exit, so the report is always closed.
                reportgrid.FinishedWriting();
                // Hide the progress form
                progress.HideProgress();
            }

            return result;
        }

        /// <summary>
        /// Called to initialize the data that won't change from iteration to iteration.
        /// </summary>
        private void Initialize()
        {
            // Determine the number of observations and a few other quantities useful in the iterations.
            dSumRespWeights = 0.0;
            // All totals are reset first, so running Initialize again on the same instance does
            // not add onto old values.
            dSumTaskWeights = 0.0;
            dSumResponses = 0.0;
            dNullLogLikelihood = 0.0;
            // Reads each respondent once here. GetRespondent is called again on every pass in
            // ComputeGradient and ComputeLogLikelihood.
            for (int iResp = 0; iResp < Provider.NumRespondents; iResp++)
            {
                // Read the respondent's data from disk (or memory)
                BuildRespondent respondent = Provider.GetRespondent(iResp);

                dSumRespWeights += respondent.Weight;

                // Per-respondent count of chosen entries. In the loop below, each task adds 1 to
                // the task total and minus the log of its alternative count to the null
                // log-likelihood; none of this is weighted.
                double respResp = 0;
                foreach (var task in respondent.Tasks)
                {
                    // Add to the total number of observations
                    dSumTaskWeights++;

                    // Add to the total number of "chosen" observations
                    respResp += task.Y.Sum();

                    // Assumption is that each response is equally likely for the null loglikelihood
                    dNullLogLikelihood -= Math.Log(task.Y.Length);
                }

                dSumResponses += respResp;
            }

            // Checked before the division below. A zero sum, including the case with no
            // respondents, stops the run with an exception that passes out of Estimate.
            if (dSumRespWeights == 0)
            {
                throw new Exception("The respondent weights sum to zero.  Please adjust the weighting.");
            }

            // With three respondents weighted 1, 1 and 4, this is 2.
            dAvgRespWeight = dSumRespWeights / Provider.NumRespondents;

            // Sized by NumVariables to match the betas. ComputeGradient zeroes and refills it on
            // each call.
            aadCovariances = CollectionExtensions.AllocateMatrix<double>(Provider.NumVariables);
        }

        /// <summary>
        /// Called to compute the gradient and variance matrix based on the specified utilities
        /// </summary>
        /// <param name="adUtilities"></param>
        /// <param name="bIllConditioned"></param>
        /// <returns></returns>
        private double[] ComputeGradient(double[] adUtilities, ref bool bIllConditioned)
        {
            // Create an array to receive the gradient calculation
            double[] adGradient = new double[Provider.NumVariables];
            // Reused per task to hold the probability-weighted mean of each X column; it is zeroed
            // at the start of each task.
            double[] adSumMatrix = new double[Provider.NumVariables];

            // Reset the covariance matrix
            aadCovariances.InitializeZero();

            // Visits every task of every respondent. Each task adds to the score in adGradient and
            // to the information matrix in aadCovariances, weighted by the respondent's weight.
            for (int iResp = 0; iResp < Provider.NumRespondents; iResp++)
            {
                BuildRespondent respondent = Provider.GetRespondent(iResp);

                for (int iTask = 0; iTask < respondent.Tasks.Length; iTask++)
                {
                    // X is copied because the centering step below changes its rows in place, and
                    // the provider's task data must not be modified.
                    double[][] aadX = respondent.Tasks[iTask].X.Copy();
                    double[] adY = (double[])respondent.Tasks[iTask].Y.Clone();
                    // One row per alternative.
                    int iRows = adY.Length;

                    // The utility of each alternative is its X row times the betas; exponentiating
                    // gives unnormalized choice weights.
                    double[] adYHat = MatrixMath.Multiply(aadX, adUtilities).Select(x => Math.Exp(x)).ToArray();

                    // Dividing by the total gives choice probabilities. The lambda reads the
                    // unnormalized array, because the variable is reassigned only after ToArray
                    // completes. Utilities 0 and ln 2 give weights 1 and 2, then probabilities 1/3
                    // and 2/3.
                    adYHat = adYHat.Select(x => x / adYHat.Sum() ).ToArray();

                    adSumMatrix.InitializeZero();

                    // Sum the columns, weighting with yhat
                    for (int iRow = 0; iRow < iRows; iRow++)
                    {
                        for (int iCol = 0; iCol < Provider.NumVariables; iCol++)
                        {
                            // adSumMatrix becomes the expected X row under the current
                            // probabilities.
                            adSumMatrix[iCol] += aadX[iRow][iCol] * adYHat[iRow];
                        }
                    }

                    for (int iRow = 0; iRow < iRows; iRow++)
                    {
                        for (int iCol = 0; iCol < Provider.NumVariables; iCol++)
                        {
                            // Centers every row on that expectation, so the gradient and
                            // information below use X minus its mean. For probabilities 1/3 and
                            // 2/3 and a column with values 0 and 3, the mean is 2 and the centered
                            // values are -2 and 1.
                            aadX[iRow][iCol] -= adSumMatrix[iCol];
                        }
                    }

                    // Now compute the gradient
                    for (int iRow = 0; iRow < iRows; iRow++)
                    {
                        for (int iCol = 0; iCol < Provider.NumVariables; iCol++)
                        {
                            // Score of the logit log-likelihood: the weighted centered X times the
                            // observed Y, summed over alternatives. With one chosen alternative
                            // this is that alternative's centered row.
                            adGradient[iCol] += respondent.Weight * aadX[iRow][iCol] * adY[iRow];
                        }
                    }

                    // Compute the covariance matrix
                    for (int iRow = 0; iRow < iRows; iRow++)
                    {
                        // Probability of this alternative, which weights its contribution to the
                        // information matrix.
                        double dYHat = adYHat[iRow];

                        for (int iVar = 0; iVar < Provider.NumVariables; iVar++)
                        {
                            for (int iVar2 = 0; iVar2 < Provider.NumVariables; iVar2++)
                            {
                                // Adds weight × probability × the outer product of the centered
                                // row. Summed over alternatives, this is the weighted covariance
                                // of X under the model.
                                aadCovariances[iVar][iVar2] += respondent.Weight * aadX[iRow][iVar] * aadX[iRow][iVar2] * dYHat;
                            }
                        }

                    }
                }
            }

            // We deferred adjusting for the dAvgRespWeight until now
            if (dAvgRespWeight != 1)
            {
                // The division is skipped when the average weight is exactly 1, since it would
                // change nothing. Otherwise both the gradient and the information are rescaled,
                // for example halved when every weight is 2.
                for (int iVar = 0; iVar < Provider.NumVariables; iVar++)
                {
                    adGradient[iVar] /= dAvgRespWeight;
                    for (int iVar2 = 0; iVar2 < Provider.NumVariables; iVar2++)
                    {
                        aadCovariances[iVar][iVar2] /= dAvgRespWeight;
                    }
                }
            }

            // Invert the variance matrix - use a ridge adjustment, if necessary.
            for (int first = 0; first < 10000; first++)
            {
                // The loop ends as soon as the determinant is at least 1e-10, or is NaN, because a
                // NaN comparison is false. Otherwise 1e-05 is added to each diagonal entry and the
                // test repeats, up to 10000 times. That caps the total ridge at 0.1 per diagonal
                // entry.
                if (!(MatrixMath.Determinant(aadCovariances) < 1e-10))
                {
                    break;
                }

                // Set once any ridge is added; the caller stops iterating when it sees the flag.
                bIllConditioned = true;

                // Add a value to the diagonal to see if we can ridge the matrix
                for (int iCol = 0; iCol < Provider.NumVariables ; iCol++)
                {
                    aadCovariances[iCol][iCol] += 1e-05;
                }
            }
            // The field now holds the inverse, which later code reads as the covariance of the
            // estimates. Its product with the gradient is the Newton direction that the caller
            // scales by dadjust.
            aadCovariances = MatrixMath.Inverse(aadCovariances);

            // Multiply the gradient by the variances and return to caller
            return MatrixMath.Multiply(aadCovariances, adGradient);
        }


        /// <summary>
        /// Called to compute the log-likelihood for the specified utilities (preferences)
        /// </summary>
        /// <param name="adUtilities"></param>
        /// <returns></returns>
        private double ComputeLogLikelihood(double[] adUtilities)
        {
            // Weighted sum of the task log-likelihoods at the given betas. Unlike ComputeGradient,
            // it does not touch aadCovariances.
            double dLogLikelihood = 0.0;

            for (int iResp = 0; iResp < Provider.NumRespondents; iResp++)
            {
                BuildRespondent respondent = Provider.GetRespondent(iResp);

                for (int iTask = 0; iTask < respondent.Tasks.Length; iTask++)
                {
                    // Each task counts with its respondent's weight, and the total is then divided
                    // by the average weight. Uniform weights of any size therefore give the
                    // unweighted log-likelihood.
                    dLogLikelihood += ComputeTaskLogLikelihood(respondent.Tasks[iTask].X,
                                                               respondent.Tasks[iTask].Y, adUtilities) * respondent.Weight ;
                }
            }


            // If we weight the respondent's task log-likelihood, we need to adjust the result after the log-likelihood is computed (we do it here)
            return dLogLikelihood / dAvgRespWeight;
        }

        /// <summary>
        /// Returns the log of the probability of the observed Y for one task under a multinomial
        /// logit.
        /// </summary>
        private double ComputeTaskLogLikelihood(double[][] aadX, double[] adY, double[] adBetas)
        {
            int iRows = aadX.RowCount();
            int iCols = aadX.ColumnCount();
                                   
            // One utility per alternative.
            double[] adXBetas = MatrixMath.Multiply(aadX, adBetas);

            // Subtracting the largest utility keeps Math.Exp from overflowing without changing the
            // probabilities, since the numerator and the denominator both scale by exp(-max). LINQ
            // Max throws on a task with no alternatives.
            double dMax = adXBetas.Max();

            for (int iRow = 0; iRow < iRows; iRow++)
            {
                adXBetas[iRow] -= dMax;
            }

            double dDenominator = 0.0;
            // Starts at 1 because the loop multiplies in exp(u)^y for each alternative, which
            // equals exp of the sum of y × u.
            double dNumerator = 1.0;

            for (int iRow = 0; iRow < iRows; iRow++)
            {
                // Entries with a Y of 0 contribute exp(u)^0 = 1, so with one chosen alternative
                // the numerator is exp of its shifted utility.
                dNumerator *= Math.Pow(Math.Exp((adXBetas[iRow])), adY[iRow]);
                dDenominator += Math.Exp(adXBetas[iRow]);
            }

            // Example: shifted utilities 0 and -ln 2 with the first alternative chosen give a
            // numerator of 1 and a denominator of 1.5. The result is ln(2/3), about -0.405.
            return Math.Log(dNumerator / dDenominator);

        }

        /// <summary>
        /// Called to count the number of utilities (preferences)
        /// </summary>
        /// <returns></returns>
        private int CountPartialExpandedParameters()
        {
            // Counts the slots ExpandPartialParameters fills, which include every level that
            // effects coding leaves out. Attributes A (effects-coded, 3 levels) and B (linear), an
            // interaction A x B and a screener parameter give 3 + 1 + 3 + 1 = 8 slots, against 6
            // betas.
            int iNumUtilities = 0;
            // Iterate through the attributes
            for (int iAttrib = 0; iAttrib < Provider.AttributeInfo.AttributeCount; iAttrib++)
            {
                // Screener attributes match no case in the switch and add nothing.
                AttributeCodingMethod eCoding = Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib);
                switch (eCoding)
                {
                    case AttributeCodingMethod.EffectsCode:
                        {
                            // Number utilities equals number levels
                            iNumUtilities += Provider.AttributeInfo.GetAttributeLevelCount(iAttrib);
                        }
                        break;

                    case AttributeCodingMethod.Linear:
                    case AttributeCodingMethod.NLogN:
                    case AttributeCodingMethod.Margins:
                        {
                            ++iNumUtilities;
                        }
                        break;

                    case AttributeCodingMethod.Piecewise:
                        {
                            // Any piecewise attribute makes the expansion throw. Estimate then
                            // ends with this exception after the report has been written.
                            throw new Exception("Invalid coding");
                        }
                }
            }

            // Iterate through each interaction
            for (int iInter = 0; iInter < Provider.AttributeInfo.InteractionCount; iInter++)
            {
                int iAttrib1 = 0, iAttrib2 = 0;
                Provider.AttributeInfo.GetInteraction(iInter, ref iAttrib1, ref iAttrib2);

                // Compute the number of levels for this interaction term
                int iNumAttrib1Levels = Provider.AttributeInfo.GetAttributeLevelCount(iAttrib1);
                // For an interaction, linear, margins and NLogN sides count as one level; every
                // other coding counts its full level count.
                if (Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib1) == AttributeCodingMethod.Linear ||
                    Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib1) == AttributeCodingMethod.Margins ||
                    Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib1) == AttributeCodingMethod.NLogN)
                {
                    iNumAttrib1Levels = 1;
                }
                int iNumAttrib2Levels = Provider.AttributeInfo.GetAttributeLevelCount(iAttrib2);
                if (Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib2) == AttributeCodingMethod.Linear ||
                    Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib2) == AttributeCodingMethod.Margins ||
                    Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib2) == AttributeCodingMethod.NLogN)
                {
                    iNumAttrib2Levels = 1;
                }
                // The full grid of cells, including those that effects coding leaves out.
                iNumUtilities += iNumAttrib1Levels * iNumAttrib2Levels;
            }

            // If there is an extra variable in the file (which will be coded in DataInput as the NONE/None of These Choice), add it as well
            if (Provider.IncludeScreenerParameter)
            {
                // The screener parameter takes the final slot.
                ++iNumUtilities;
            }

            return iNumUtilities;
        }

        /// <summary>
        /// Store the pure beta/std error values, mixed in the attributes and levels
        /// </summary>
        /// <param name="adBetas"></param>
        /// <param name="adUtilities"></param>
        /// <param name="adStdErrors"></param>
        private void ExpandPartialParameters(double[] adBetas, ref double[] adUtilities, ref double[] adStdErrors)
        {
            // Three cursors move independently: iNonIterationIndex through the betas and
            // covariance rows, iIndex through adUtilities and iStdIndex through adStdErrors. The
            // beta cursor advances only for estimated parameters, while the output cursors advance
            // for every level.
            int iNonIterationIndex = 0, iIndex = 0, iStdIndex = 0, iExtended = CountPartialExpandedParameters();

            // Setup the return value arrays
            adUtilities = new double[iExtended];
            // Fresh zero-filled arrays of the size from CountPartialExpandedParameters. The
            // interaction pass relies on the zeros for the cells it leaves out.
            adStdErrors = new double[iExtended];

            // Iterate through the attributes
            for (int iAttrib = 0; iAttrib < Provider.AttributeInfo.AttributeCount; iAttrib++)
            {
                AttributeCodingMethod eCoding = Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib);
                switch (eCoding)
                {
                    case AttributeCodingMethod.Screener:
                        break;

                    // Copies levels minus one betas and sets the last level to minus their sum, so
                    // the levels sum to zero. Betas 0.4 and -0.1 for a 3-level attribute give
                    // utilities 0.4, -0.1 and -0.3.
                    case AttributeCodingMethod.EffectsCode:
                        {
                            // Number utilities equals number levels
                           int iNumLevels= Provider.AttributeInfo.GetAttributeLevelCount(iAttrib);

                            // for effects only all estimabled values sum to 0.
                            double dSum = 0.0;
                            for (int iLevel = 0; iLevel < iNumLevels - 1; iLevel++)
                            {
                                adUtilities[iIndex] = adBetas[iNonIterationIndex + iLevel];
                                dSum -= adBetas[iNonIterationIndex + iLevel];

                                iIndex++;
                            }

                            adUtilities[iIndex++] = dSum;

                             // Compute the error in the coding.                           
                            double dVarianceSum = 0;
                            // Each estimated level takes its own diagonal error. Meanwhile
                            // dVarianceSum collects every entry of the block, which is the
                            // variance of their sum and so of the derived last level.
                            for (int iLevel = 0; iLevel < iNumLevels - 1; iLevel++)
                            {
                                adStdErrors[iStdIndex] = Math.Sqrt(aadCovariances[iNonIterationIndex + iLevel][iNonIterationIndex + iLevel]);

                                for (int jLevel = 0; jLevel < iNumLevels - 1; jLevel++)
                                {
                                    dVarianceSum += aadCovariances[iNonIterationIndex + iLevel][iNonIterationIndex + jLevel];                                   
                                }

                                iStdIndex++;
                            }

                            
                            // Two betas with variances 0.01 and 0.02 and a covariance of 0.005
                            // give sqrt(0.01 + 0.02 + 2 × 0.005) = 0.2.
                            adStdErrors[iStdIndex++] = Math.Sqrt(dVarianceSum);

                            // Increment the nonIterationIndex
                            iNonIterationIndex += iNumLevels - 1;
                        }
                        break;

                    // One beta, one utility and one error, so all three cursors move by one.
                    case AttributeCodingMethod.Linear:
                    case AttributeCodingMethod.NLogN:
                    case AttributeCodingMethod.Margins:
                        {
                            adUtilities[iIndex++] = adBetas[iNonIterationIndex];
                            adStdErrors[iStdIndex++] = Math.Sqrt(aadCovariances[iNonIterationIndex][iNonIterationIndex]);

                            ++iNonIterationIndex;
                        }
                        break;


                    case AttributeCodingMethod.Piecewise:
                        throw new Exception("Invalid coding");
                }

            }

            // Iterate through each interaction
            for (int iInter = 0; iInter < Provider.AttributeInfo.InteractionCount; iInter++)
            {
                int iAttrib1 = 0, iAttrib2 = 0;
                Provider.AttributeInfo.GetInteraction(iInter, ref iAttrib1, ref iAttrib2);

                // Compute the number of levels for this interaction term
                int iNumAttrib1Levels = Provider.AttributeInfo.GetAttributeLevelCount(iAttrib1);
                if (Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib1) == AttributeCodingMethod.Linear ||
                     Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib1) == AttributeCodingMethod.Margins ||
                     Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib1) == AttributeCodingMethod.NLogN)
                {
                    iNumAttrib1Levels = 1;
                }
                int iNumAttrib2Levels = Provider.AttributeInfo.GetAttributeLevelCount(iAttrib2);
                if (Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib2) == AttributeCodingMethod.Linear ||
                    Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib2) == AttributeCodingMethod.Margins ||
                     Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib2) == AttributeCodingMethod.NLogN)
                {
                    iNumAttrib2Levels = 1;
                }

                // The start positions are saved because the cells of this interaction are visited
                // three times: for copying, for deriving and for computing errors.
                int iIterationStart = iNonIterationIndex;
                int iIndexStart = iIndex;
                int iStdIndexStart = iStdIndex;

                // First pass: copies betas into cells in row-major order, skipping the last row or
                // column of any effects-coded side. Skipped cells keep 0 but still move the output
                // cursors, so each cell keeps its fixed position.
                for (int iAttrib1Level = 0; iAttrib1Level < iNumAttrib1Levels; iAttrib1Level++)
                {
                    for (int iAttrib2Level = 0; iAttrib2Level < iNumAttrib2Levels; iAttrib2Level++)
                    {
                        // The last level of an effects-coded attribute is not estimable
                        bool bOkToCopyValues = true;
                        if (Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib1) == AttributeCodingMethod.EffectsCode && iAttrib1Level == iNumAttrib1Levels - 1)
                        {
                            bOkToCopyValues = false;
                        }
                        if (Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib2) == AttributeCodingMethod.EffectsCode && iAttrib2Level == iNumAttrib2Levels - 1)
                        {
                            bOkToCopyValues = false;
                        }
                        if (bOkToCopyValues)
                        {
                            adUtilities[iIndex] = adBetas[iNonIterationIndex];
                            adStdErrors[iStdIndex] = Math.Sqrt(aadCovariances[iNonIterationIndex][iNonIterationIndex]);
                            iNonIterationIndex++;
                        }
                        iIndex++;
                        iStdIndex++;
                    }

                }

                // Fill in the "excluded" interactions
                double[] adRow = new double[iNumAttrib1Levels];
                // Holds the negated row and column sums of the copied cells, plus their grand
                // total. The skipped cells are 0, so they do not count.
                double[] adCol = new double[iNumAttrib2Levels];
                double dCommon = 0.0;
                iIndex = iIndexStart;
                for (int iatt1lvl = 0; iatt1lvl < iNumAttrib1Levels; iatt1lvl++)
                {
                    for (int iatt2lvl = 0; iatt2lvl < iNumAttrib2Levels; iatt2lvl++)
                    {
                        adRow[iatt1lvl] -= adUtilities[iIndex];
                        adCol[iatt2lvl] -= adUtilities[iIndex];
                        dCommon += adUtilities[iIndex];
                        iIndex++;
                    }
                }
                iIndex = iIndexStart;
                // With both sides effects-coded, the last cell of each row takes minus that row's
                // sum, the last row takes minus each column's sum, and the corner takes the grand
                // total. Every row and column then sums to zero: one beta b in a 2x2 grid yields
                // b, -b, -b, b.
                if (Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib1) == AttributeCodingMethod.EffectsCode &&
                    Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib2) == AttributeCodingMethod.EffectsCode)
                {
                    int iLastAttrib1Level = iNumAttrib1Levels - 1;
                    int iLastAttrib2Level = iNumAttrib2Levels - 1;
                    for (int iAttrib1Level = 0; iAttrib1Level < iNumAttrib1Levels; iAttrib1Level++)
                    {
                        for (int iAttrib2Level = 0; iAttrib2Level < iNumAttrib2Levels; iAttrib2Level++)
                        {
                            if (iAttrib2Level == iLastAttrib2Level && iAttrib1Level == iLastAttrib1Level)
                            {
                                adUtilities[iIndex] = dCommon;
                            }
                            else if (iAttrib2Level == iLastAttrib2Level)
                            {
                                adUtilities[iIndex] = adRow[iAttrib1Level];
                            }
                            else if (iAttrib1Level == iLastAttrib1Level)
                            {
                                adUtilities[iIndex] = adCol[iAttrib2Level];
                            }
                            iIndex++;
                        }

                    }
                }
                else if (Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib2) == AttributeCodingMethod.EffectsCode)
                {
                    // Only the second side is effects-coded, so the first side has one level and
                    // the grid is one row. Its last cell is minus that row's sum.
                    adUtilities[iIndex + iNumAttrib2Levels - 1] = adRow[0];
                    iIndex += iNumAttrib2Levels;
                }
                else if (Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib1) == AttributeCodingMethod.EffectsCode)
                {
                    // Only the first side is effects-coded, so the grid is one column. Its last
                    // cell is minus the column's sum.
                    adUtilities[iIndex + iNumAttrib1Levels - 1] = adCol[0];
                    iIndex += iNumAttrib1Levels;
                }

                // Now calculate the errors for this interaction, starting again at the first estimate of the interaction
                iIndex = iIndexStart;
                // The second pass restarts all three cursors. iNonIterationIndex advances only
                // past estimated cells, so at each derived cell it points just after the betas it
                // sums.
                iNonIterationIndex = iIterationStart;
                iStdIndex = iStdIndexStart;
                for (int iatt1lvl = 0; iatt1lvl < iNumAttrib1Levels; iatt1lvl++)
                {
                    bool bLastAttrib1Lvl = (Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib1) == AttributeCodingMethod.EffectsCode && iatt1lvl == iNumAttrib1Levels - 1);
                    for (int iatt2lvl = 0; iatt2lvl < iNumAttrib2Levels; iatt2lvl++)
                    {
                        bool bLastAttrib2Lvl = (Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib2) == AttributeCodingMethod.EffectsCode && iatt2lvl == iNumAttrib2Levels - 1);
                        if (bLastAttrib1Lvl || bLastAttrib2Lvl)
                        {
                            if (bLastAttrib1Lvl && bLastAttrib2Lvl != false)
                            {
                                // Corner cell: its error comes from the whole block of
                                // (L1-1)(L2-1) interaction betas.
                                adStdErrors[iStdIndex] = SumError(iIterationStart, iIterationStart + (iNumAttrib1Levels - 1) * (iNumAttrib2Levels - 1) - 1, 1);
                            }
                            else if (bLastAttrib2Lvl)
                            {
                                // Last-column cell: the L2-1 betas of the current row lie just
                                // before the cursor. For a 3x3 grid starting at beta 10, row 0
                                // sums betas 10 and 11.
                                adStdErrors[iStdIndex] = SumError((iNonIterationIndex - iNumAttrib2Levels + 1), (iNonIterationIndex - 1), 1);
                            }
                            else if (bLastAttrib1Lvl)
                            {
                                if (Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib2) == AttributeCodingMethod.EffectsCode)
                                {
                                    // Last row with an effects-coded second side: the column's
                                    // betas are strided by L2-1. In the 3x3 example the cursor is
                                    // at 14, so column 0 sums betas 10 and 12, and column 1, after
                                    // the increment, sums 11 and 13.
                                    adStdErrors[iStdIndex] = SumError((iNonIterationIndex - ((iNumAttrib1Levels - 1) * (iNumAttrib2Levels - 1))), (iNonIterationIndex - 1), (iNumAttrib2Levels - 1));
                                    iNonIterationIndex++;
                                }
                                else
                                {
                                    // Last row when the second side has one level: the L1-1 betas
                                    // just before the cursor form the column.
                                    adStdErrors[iStdIndex] = SumError((iNonIterationIndex - iNumAttrib1Levels + 1), (iNonIterationIndex - 1), 1);
                                }
                            }
                        }
                        else
                        {
                            // Estimated cells already got their error in the first pass, so only
                            // the beta cursor moves.
                            iNonIterationIndex++;
                        }
                        ++iIndex;
                        ++iStdIndex;
                    }
                }
                // Sets the beta cursor past this interaction's estimated betas before the next
                // interaction. When neither side is effects-coded, the cursor is already there.
                if (Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib1) == AttributeCodingMethod.EffectsCode &&
                    Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib2) == AttributeCodingMethod.EffectsCode)
                {
                    iNonIterationIndex = iIterationStart + (iNumAttrib1Levels - 1) * (iNumAttrib2Levels - 1);
                }
                else if (Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib1) == AttributeCodingMethod.EffectsCode)
                {
                    iNonIterationIndex = iIterationStart + (iNumAttrib1Levels - 1);
                }
                else if (Provider.AttributeInfo.GetAttributeCodingMethod(iAttrib2) == AttributeCodingMethod.EffectsCode)
                {
                    iNonIterationIndex = iIterationStart + (iNumAttrib2Levels - 1);
                }
            }

            // If NONE needs to be added, add the NONE and its error value as the last values
            if (Provider.IncludeScreenerParameter)
            {
                // iIndex and iStdIndex now point just past the last interaction or attribute slot,
                // and iNonIterationIndex at the beta after the interactions, so NONE fills the
                // final element.
                adUtilities[iIndex] = adBetas[iNonIterationIndex];
                adStdErrors[iStdIndex] = Math.Sqrt(aadCovariances[iNonIterationIndex][iNonIterationIndex]);
                ++iStdIndex;
            }
        }


        /// <summary>
        /// Called to sum the errors of the estimates
        /// </summary>
        /// <param name="iStart"></param>
        /// <param name="iEnd"></param>
        /// <param name="iStep"></param>
        /// <returns></returns>
        private double SumError(int iStart, int iEnd, int iStep)
        {
            // Starts at Double.Epsilon, the smallest positive double, instead of 0. For any
            // ordinary sum the result is the same.
            double adDval = Double.Epsilon;

            // Sums every covariance entry whose row and column both lie in the strided index set
            // from iStart to iEnd inclusive. The square root of that sum is the standard error of
            // the sum of those betas.
            for (int nRowCntr = iStart; nRowCntr <= iEnd; nRowCntr += iStep)
            {
                for (int nColCntr = iStart; nColCntr <= iEnd; nColCntr += iStep)
                {
                    adDval += aadCovariances[nRowCntr][nColCntr];
                }
            }

            // For indices 10 and 12 this is sqrt(var10 + var12 + 2 × cov10,12).
            return Math.Sqrt(adDval);
        }
    }
}
