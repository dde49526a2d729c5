/*
 * Estimates part-worth utilities for each respondent in an ACBC build file by monotone regression.
 * Each respondent gets several random starts, and each start is improved by gradient steps that
 * lower theta: the weighted share of within-task row pairs whose predicted utility difference has
 * the wrong sign against the observed ordering. The best vector from each start is weighted by its
 * tau, and the weighted average is expanded to the output layout, cleaned and rescaled, then
 * written to a cumulative draws store that GetUtilities reads later. Initialize must run before
 * anything else, and most helpers read the respondent loaded into oCurrentRespondent, so they only
 * give meaningful results inside the respondent loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;

using BRASATEC;
using BRASATEC.Analysis.HB;
using BRASATEC.Data;
using BRASATEC.Data.Conjoint;
using Attribute = BRASATEC.Data.Conjoint.Attribute;

namespace BRASATEC.Analysis.ACBC
{
	/// <summary>
	/// Estimates utilties using Monotone Regression.
	/// </summary>
	public class MonotoneRegression : IMonotoneRegressionUtilities
	{
		#region Monotone Regression Estimation

		/// <summary>
		/// Seeded once in Initialize and read only by GetRandomStart, so a fixed nonzero RandomSeed
		/// gives the same starting points on every run.
		/// </summary>
		private IRandomNumberGenerator rand = new MTRandomGenerator();

		/// <summary>
		/// Built in Initialize for iNumVariables slots and applied after every random start and
		/// every gradient step, so each point whose theta is measured already satisfies the
		/// respondent's constraints.
		/// </summary>
		private DummyFullConstraintAlgorithm constraints;
		private ACBCBuildFileReader Provider;
		/// <summary>
		/// Holds one draw per respondent: a fit value (the tau-weighted mean tau) and
		/// iNumExpandedVariables utilities, indexed by respondent position.
		/// </summary>
		private ICumulativeDraws filUtilities;
		private IMonotoneRegressionSettings Settings;

		/// <summary>
		/// Replaced by Provider.GetRespondent for each respondent; the centering, normalizing,
		/// theta, gradient, extrapolation and filling helpers all read its IncludedLevels, Tasks or
		/// Constraints.
		/// </summary>
		private BuildRespondent oCurrentRespondent;		

		private int iNumRespondents;
		/// <summary>
		/// Counts only respondents whose utilities were estimated; respondents skipped by the
		/// not-enough-data path are excluded from it and from the tau statistics.
		/// </summary>
		private int iNumComputedRespondents;

		private IAttributeInfo AttributeInfo;
		private List<OmittedLevelOption> lstOmissions;
		private int iNumAttributes;
		/// <summary>
		/// IncludedLevels is indexed by the running sum of these counts over every attribute,
		/// linear ones included, while the estimated vector gives a linear attribute only one slot,
		/// so the helpers keep two separate indexes.
		/// </summary>
		private int[] aiNumLevels;
		private int iNumVariables;
		/// <summary>
		/// iNumVariables gives effects attributes one slot per level and linear or log-linear
		/// attributes one slot each; iNumExpandedVariables also gives the summed attribute one slot
		/// per level. Both add one for the screener. Example: effects with 3 levels, linear with 4,
		/// summed linear with 5, plus a screener gives 6 variables and 10 expanded.
		/// </summary>
		private int iNumExpandedVariables;
		/// <summary>
		/// Recomputed for each respondent as the number of included effects levels; ComputeTheta
		/// refuses respondents with fewer usable pairs than this.
		/// </summary>
		private int iTotalIncludedVariables;		
		private bool bScreenerParameter;
		/// <summary>
		/// -1 means no attribute is summed; otherwise set by ReadProjectData.
		/// </summary>
		private int iSummedAttribute = -1;
		
		private MonotoneRegression()
		{ }

		/// <summary>
		/// The finalizer closes the reader because Provider must stay open after Estimate returns,
		/// since GetUtilities still calls GetRespondentID.
		/// </summary>
		~MonotoneRegression()
		{
			if (Provider != null) {
				Provider.Close();
				Provider = null;
			}
		}
		
		/// <summary>
		/// Main calling function for ACBC Monotone Regression estimation.
		/// </summary>
		/// <param name="strBuildFile">The name of the .acbc build file.</param>
		/// <param name="settings">Monotone Regression estimation settings.</param>
		/// <param name="progress">Monotone Regression progress interface implementation.</param>
		/// <param name="utilities">Placeholder for a pointer to the utilities interface implementation.</param>
		/// <param name="strResults">String containing the estimation results.</param>
		/// <returns>The estimation result code.</returns>
		public static EstimationResult Estimate(string strBuildFile, IMonotoneRegressionSettings settings, IMonotoneRegressionProgress progress, ref IMonotoneRegressionUtilities utilities, ref string strResults)
		{
			// The instance is passed back through utilities before estimation starts, so the
			// caller receives it even when estimation is cancelled or fails.
			MonotoneRegression oMonotoneRegression = new MonotoneRegression();
			utilities = oMonotoneRegression;
			return oMonotoneRegression.Estimate(strBuildFile, settings, progress, ref strResults);
		}

		private EstimationResult Estimate(string strBuildFile, IMonotoneRegressionSettings settings, IMonotoneRegressionProgress progress, ref string strResults)
		{
			EstimationResult eResult = EstimationResult.Success;

			try
			{
				Initialize(strBuildFile, settings);

				StringBuilder strbLog = new StringBuilder();
				StringBuilder strbRespondentInfo = new StringBuilder();
				strbLog.AppendLine("ACBC Monotone Regression Estimation ({0} {1})", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString());				
				strbLog.AppendLine("=====================================================");

                // These buffers are reused across replications and respondents; they use the
                // compact iNumVariables layout, not the expanded one.
                double[] adRespondentUtilities = new double[iNumVariables];
                double[] adBestRespondentUtilities = new double[iNumVariables];
                double[] adGradient = new double[iNumVariables];
                List<double> respUtilities = new List<double>();

                // Scratch space for ComputeGradient, which writes into it without allocating; it
                // must exist before the first gradient call.
                oComputeGradientHelpers.adDeltaX = new double[iNumVariables];

				// True when any attribute has LevelsOmitted. It decides whether excluded levels
				// get extrapolated values and which range normalization runs.
				bool bSkuZero = false;
				for (int attr = 0; attr < iNumAttributes && !bSkuZero; attr++)
					if (lstOmissions[attr] == OmittedLevelOption.LevelsOmitted)
						bSkuZero = true;

                // These extrapolation buffers are shared by every respondent. The level-value
                // extremes do not depend on the respondent, so they are cached once here.
                oExtrapolateHelpers.adUnaccExtrap = new double[iNumAttributes];
                oExtrapolateHelpers.adMin = new double[iNumAttributes];
                oExtrapolateHelpers.adMax = new double[iNumAttributes];
                oExtrapolateHelpers.adMinLevelValues = new double[iNumAttributes];
                oExtrapolateHelpers.adMaxLevelValues = new double[iNumAttributes];
				for (int i = 0; i < iNumAttributes; ++i)
				{
					oExtrapolateHelpers.adMinLevelValues[i] = AttributeInfo.GetAttributeLevelValues(i).Min();
					oExtrapolateHelpers.adMaxLevelValues[i] = AttributeInfo.GetAttributeLevelValues(i).Max();
				}

				progress.ShowProgress();

				for (int r = 0; r < iNumRespondents; r++)
				{
					Provider.GetRespondent(r, ref oCurrentRespondent);
					// Progress is reported as a fraction, for example 0.75 for respondent 3 of 4.
					// Cancel is checked once per respondent, and the thrown
					// OperationCanceledException is turned into the Cancelled result by the outer
					// catch.
					progress.AddMessage(string.Format("Computing respondent '{0}' ({1} of {2})", oCurrentRespondent.ID, r + 1, iNumRespondents), (r + 1) / (double)iNumRespondents);
					if (progress.CheckForCancel())
						throw new OperationCanceledException();

					// Only included effects levels count; linear attributes move j past their
					// levels but add nothing. Example: an effects attribute with 4 levels, 3 of
					// them included, adds 3.
					iTotalIncludedVariables = 0;
					for (int i = 0, j = 0, c = 0; i < iNumAttributes; i++)
					{
						switch (AttributeInfo.GetAttributeCodingMethod(i))
						{
							case AttributeCodingMethod.None:
								break;

							case AttributeCodingMethod.Effects:
								for (int k = 0; k < aiNumLevels[i]; k++)
									if (oCurrentRespondent.IncludedLevels[j + k])
										iTotalIncludedVariables++;
								c += aiNumLevels[i];
								j += aiNumLevels[i];
								break;

							case AttributeCodingMethod.Linear:
							case AttributeCodingMethod.LogLinear:
								c += 1;
								j += aiNumLevels[i];
								break;

							default:
								// A general Exception here escapes the per-respondent catch and
								// ends the whole run, which the outer handler reports as IOError.
								throw new Exception("Monotone Regression does not allow Piecewise or User Specified codings.");
						}
					}

					if (Settings.ReportRespondentInfo)
					{
						strbRespondentInfo.AppendLine("Computing for respondent {0}", oCurrentRespondent.ID);
						strbRespondentInfo.AppendLine("Replication  Iteration  Theta");
					}

					// Per-respondent accumulators: the tau-weighted sum of best vectors, the sum
					// of tau weights, and the sum of squared tau weights.
					double[] adSumUtilities = new double[iNumVariables];
					double dSumTau = 0.0;
					double dSumTau2 = 0.0;

					try
					{
						for (int rep = 0; rep < Settings.ReplicationCount; ++rep)
						{
							// Each start is centered, normalized and constrained the same way as
							// every later step, so all compared points share the same scale and
							// constraints.
							GetRandomStart(ref adRespondentUtilities);

							Center_NoMissing(ref adRespondentUtilities);
							Normalize_NoMissing(ref adRespondentUtilities);
							adRespondentUtilities = constraints.Constrain(oCurrentRespondent.Constraints, adRespondentUtilities);

							adRespondentUtilities.CopyTo(adBestRespondentUtilities, 0);

							// dTheta follows the current point, while dThetaBest only ever
							// decreases, together with the copy in adBestRespondentUtilities.
							double dTheta = ComputeTheta(adRespondentUtilities);
							double dThetaBest = dTheta;

                            bool bStall = false;


							// The gradient is computed once per iteration at the current point,
							// and up to MaxSteps steps then repeat along that same gradient for as
							// long as theta keeps improving.
							for (int iter = 0; iter < Settings.MaxIterations; ++iter)
							{
								ComputeGradient(dTheta, adRespondentUtilities, ref adGradient);

								for (int step = 0; step < Settings.MaxSteps; ++step)
								{
									// No separate step size is applied; ComputeGradient has
									// already divided the gradient by its scaled total length.
									for (int i = 0; i < iNumVariables; ++i)
										adRespondentUtilities[i] -= adGradient[i];

									Center_NoMissing(ref adRespondentUtilities);
									Normalize_NoMissing(ref adRespondentUtilities);
									adRespondentUtilities = constraints.Constrain(oCurrentRespondent.Constraints, adRespondentUtilities);

									dTheta = ComputeTheta(adRespondentUtilities);

									// An improving step is kept and stepping continues. A theta
									// below 1E-10 means no violated pairs remain, so stepping
									// stops.
									if (dTheta < dThetaBest)
									{
										dThetaBest = dTheta;
										adRespondentUtilities.CopyTo(adBestRespondentUtilities, 0);

										if (dTheta < 1E-10) break;
									}
									else if (iter > 0 && dTheta == dThetaBest)
									{
										// An unchanged theta after the first iteration counts as a
										// stall and ends this replication. A worse step ends only
										// the step loop, and the next iteration computes its
										// gradient from that worse current point, while the best
										// copy is kept aside.
										bStall = true;
										break;
									}
									else
										break;
								}

								if (Settings.ReportRespondentInfo)
									strbRespondentInfo.AppendLine("   {0,5}       {1,3}   {2,10:F5}", rep + 1, iter + 1, dThetaBest);

								// The current start ends early on a near-perfect fit or a stall;
								// otherwise it runs MaxIterations iterations.
								if (dThetaBest < 1E-10 || bStall)
									break;
							}


							// Compute Tau
							double dNotConsistent = 0.0;
							double dConsistent = 0.0;

							// The counts are taken again at the best point. This call, like every
							// ComputeTheta call, can throw the not-enough-data EstimationException
							// that the catch below handles.
							ComputeTheta(adBestRespondentUtilities, out dConsistent, out dNotConsistent);

							// Example: 30 consistent and 10 inconsistent pairs give (30 − 10) / 40
							// = 0.5. Pairs whose predicted difference is exactly zero count as
							// consistent. A NaN tau fails the test below, just like a non-positive
							// one.
							double dTau = (dConsistent - dNotConsistent) / (dConsistent + dNotConsistent);
							if (dTau > 0)
							{
								for (int i = 0; i < iNumVariables; ++i)
									adSumUtilities[i] += adBestRespondentUtilities[i] * dTau;

								dSumTau += dTau;
								dSumTau2 += (dTau * dTau);
							}
							else
							{
								// A replication with non-positive tau still contributes, with the
								// tiny weight 0.0001, so dSumTau is positive once any replication
								// finishes.
								for (int i = 0; i < iNumVariables; ++i)
									adSumUtilities[i] += adBestRespondentUtilities[i] * 0.0001;

								dSumTau += 0.0001;
								dSumTau2 += 0.0001 * 0.0001;
							}

							if (Settings.ReportRespondentInfo)
								strbRespondentInfo.AppendLine("Final Tau = {0}", dTau);
						}
					}
					catch (EstimationException)
					{
						// A respondent without enough data gets a zero fit and zero utilities in
						// its slot, and is left out of the counts and the tau statistics.
						strbLog.AppendLine("**Warning:  There are not enough tasks to compute utilities for respondent {0}.", oCurrentRespondent.ID);
						filUtilities.Set(r, 0, 0.0, new double[iNumExpandedVariables]);
						continue;
					}

					// This is the tau-weighted mean of tau. Example: taus 0.5 and 0.3 give (0.25 +
					// 0.09) / 0.8 = 0.425. It is stored as the respondent's fit.
					double dT2AverageRespondent = dSumTau2 / dSumTau;
					respUtilities.Add(dT2AverageRespondent);
					
					// Dividing by the total weight turns the sum into a tau-weighted average of
					// the best vectors, so replications with better tau pull harder.
					for (int i = 0; i < iNumVariables; ++i)
						adSumUtilities[i] /= dSumTau;

					// Apply highest and lowest level constraints (if none, does not affect utilities)
					double[] adReturnUtilities = ZeroMissingAttributes(Expand(adSumUtilities));
					// With omitted levels, excluded levels first receive extrapolated values and
					// the ranges use every level; otherwise ranges are measured only at included
					// levels.
					if (bSkuZero)
					{
						ExtrapolateInferiorValues(ref adReturnUtilities);
						adReturnUtilities = NormalizeZCD(adReturnUtilities);					
					}
					else
						adReturnUtilities = NormalizeZCD_NoMissing(adReturnUtilities);

					// Put dummy coded utils back into effects coded so any N/A levels can be populated.
					adReturnUtilities = StuffUnavailableValues(adReturnUtilities);

					// Slot r is written for skipped and computed respondents alike, so slot
					// indexes match respondent indexes in GetUtilities.
					filUtilities.Set(r, 0, dT2AverageRespondent, adReturnUtilities);
					iNumComputedRespondents++;

				} // end for each respondent

				// Report some stats
				if (iNumComputedRespondents > 0)
				{
					// These need to be sorted and localized since we don't store this for return
					for (int i = 0; i < iNumComputedRespondents - 1; ++i)
					{
						// An exchange sort puts the fit values in ascending order; the list holds
						// one entry per computed respondent.
						for (int j = i + 1; j < iNumComputedRespondents; ++j)
						{
							if (respUtilities[j] < respUtilities[i])
							{
								double dTemp = respUtilities[j];
								respUtilities[j] = respUtilities[i];
								respUtilities[i] = dTemp;
							}
						}
					}

					double dMedTau = 0.0;
					// Example: sorted values 0.2, 0.4, 0.6, 0.8 take indexes 2 and 1 and give 0.5;
					// with five values, index 2 is the median.
					if (iNumComputedRespondents % 2 == 1)
						dMedTau = respUtilities[iNumComputedRespondents / 2];
					else
						dMedTau = (respUtilities[(iNumComputedRespondents / 2		)] +
								   respUtilities[(iNumComputedRespondents / 2) - 1	]) / 2.0;

					double dAvgTau = 0.0;
					for (int i = 0; i < iNumComputedRespondents; ++i)
						dAvgTau += respUtilities[i];
					dAvgTau /= (double)iNumComputedRespondents;

					strbLog.AppendLine();
					strbLog.AppendLine("The average Tau was {0}.", dAvgTau);
					strbLog.AppendLine("The median Tau was {0}.", dMedTau);
					// Per-respondent detail is appended after the summary, and only when
					// ReportRespondentInfo collected any.
					strbLog.Append(strbRespondentInfo.ToString());
				}


				// Set up string for return to user
				strResults = strbLog.ToString();
			}
			catch (OperationCanceledException)
			{
				// On cancellation strResults is left untouched and the collected log is discarded.
				eResult = EstimationResult.Cancelled;
			}
			catch (EstimationException eec)
			{
				// EstimationExceptions that are not caught per respondent, such as any raised
				// during Initialize, end the run with their own result code.
				strResults = eec.Message;
				eResult = eec.Result;
			}
			catch (Exception ex)
			{
				// Every other failure lands here, including unsupported codings, unsatisfiable
				// constraints and log-linear range errors. Each is reported as IOError with its
				// message.
				strResults = ex.Message;
				eResult = EstimationResult.IOError;
			}
			finally
			{
				// Runs on every exit path, including failures in Initialize that happen before
				// ShowProgress.
				progress.HideProgress();
			}

			return eResult;
		}

		#region Initialization
		private void Initialize(string strBuildFile, IMonotoneRegressionSettings settings)
		{
			// The reader stays open after this method returns, for GetUtilities and the finalizer.
			Provider = ACBCBuildFileReader.Open(strBuildFile);

			// Setup attribute info, etc.
			Attribute[] attributes = null;
			List<int[]> interactions = null;
			// Fills the attributes, one omission option per attribute (indexed by attribute in
			// Estimate), the interaction pairs, the screener flag and the summed attribute index.
			Provider.ReadProjectData(ref attributes, ref lstOmissions, ref interactions, ref bScreenerParameter, ref iSummedAttribute);

			AttributeInfo = new AttributeTable();

			Array.ForEach(attributes, delegate(Attribute att)
			{ AttributeInfo.AddAttribute(att); });

			interactions.ForEach(delegate(int[] x)
			{ AttributeInfo.AddInteraction(x[0], x[1]); });
			
			iNumAttributes = AttributeInfo.AttributeCount;
			// Level counts come from the attributes array, in the same order as the attributes
			// added to AttributeInfo.
			aiNumLevels = attributes.Select(delegate(Attribute a) { return a.LevelCount; }).ToArray();

			// number of respondents
			iNumRespondents = Provider.NumRespondents;

			// Setup some constraints and stuff
			iNumVariables = 0;
			iNumExpandedVariables = 0;
			// Both sizes follow the coding of each attribute; Piecewise and UserSpecified throw,
			// and None adds nothing.
			for (int i = 0; i < iNumAttributes; ++i)
			{
				switch (AttributeInfo.GetAttributeCodingMethod(i))
				{
					case AttributeCodingMethod.None:
						break;

					case AttributeCodingMethod.Effects:
						iNumVariables += this.aiNumLevels[i];
						iNumExpandedVariables += this.aiNumLevels[i];
						break;

					case AttributeCodingMethod.Linear:					
					case AttributeCodingMethod.LogLinear:
						iNumVariables += 1;
						// The summed attribute is estimated as a single slope but expanded to one
						// value per level.
						iNumExpandedVariables += (i == iSummedAttribute) ? this.aiNumLevels[i] : 1;
						break;
					
					case AttributeCodingMethod.Piecewise:
					case AttributeCodingMethod.UserSpecified:
						throw new Exception("This feature is not available.");
				}
			}
			// The screener parameter always takes the last slot of both layouts.
			if (bScreenerParameter)
			{
				iNumVariables += 1;
				iNumExpandedVariables += 1;
			}

			// Settings
			Settings = settings;

			// Random Number Generator			
			int iSeed = Settings.RandomSeed;
			// A zero seed is replaced by a clock-derived value from 1 to 10000; any other seed is
			// used as given.
			if (iSeed == 0)
				iSeed = Convert.ToInt32(DateTime.Now.Ticks % 10000) + 1;
			rand.Seed(iSeed);

			// Constraint bags
			constraints = DummyFullConstraintAlgorithm.CreateConstraintAlgorithm(AttributeInfo, iNumVariables);

			// Set up cumulative draw file with tau replaced FIT
			filUtilities = CumulativeDraws.Create(iNumRespondents, 1, iNumExpandedVariables);
		}		
		#endregion


		/// <summary>
		/// Builds a starting vector in the compact layout. Index c walks the estimated slots and j
		/// walks IncludedLevels. Included effects levels, linear slopes and the screener get values
		/// from rand.NextDouble(0.1); excluded effects levels are skipped, so they keep the value
		/// left by Initialize(0.0).
		/// </summary>
		private void GetRandomStart(ref double[] adUtilities)
		{
			adUtilities.Initialize(0.0);

			double dRange = 0.1;
			
			int c = 0;
			for (int i = 0, j = 0; i < iNumAttributes; ++i)
			{
				switch (AttributeInfo.GetAttributeCodingMethod(i))
				{
					case AttributeCodingMethod.None:
						break;

					case AttributeCodingMethod.Effects:
						for (int k = 0; k < aiNumLevels[i]; k++)
							if (oCurrentRespondent.IncludedLevels[j + k])
								adUtilities[c + k] = rand.NextDouble(dRange);
						c += aiNumLevels[i];
						j += aiNumLevels[i];
						break;

					case AttributeCodingMethod.Linear:
					case AttributeCodingMethod.LogLinear:
						adUtilities[c++] = rand.NextDouble(dRange);
						j += aiNumLevels[i];
						break;

					default:
						throw new Exception("Monotone Regression does not allow Piecewise or User Specified codings.");
				}
			}

			// The screener slot is last, after every attribute slot.
			if (bScreenerParameter)
				adUtilities[c++] = rand.NextDouble(dRange);
		}

                /// <summary>
                /// Reusable per-pair difference buffer, so ComputeGradient does not allocate for
                /// every pair.
                /// </summary>
                private ComputeGradientHelpers oComputeGradientHelpers = new ComputeGradientHelpers();
		private class ComputeGradientHelpers
		{
			public double[] adDeltaX;
		}

		/// <summary>
		/// Convenience overload that discards the consistent and inconsistent counts.
		/// </summary>
		private double ComputeTheta(double[] adUtilities)
		{
			double x, y;
			return ComputeTheta(adUtilities, out x, out y);
		}

		/// <summary>
		/// For each task, every row pair i&lt;j with different Y gets a predicted difference u·(X_i
		/// − X_j), which is wrong when its sign opposes the Y difference. Theta is the wrong weight
		/// over the total weight, using absolute values or squares. Example: differences 2 (right)
		/// and −1 (wrong) give 1/3 in absolute mode and 1/5 in quadratic mode. The result lies
		/// between 0 and 1.
		/// </summary>
		private double ComputeTheta(double[] adUtilities, out double dCountGood, out double dCountBad)
		{
			dCountGood = 0.0;
			dCountBad = 0.0;

			double dIncorrectSquared = 0.0;
			// Starting at double.Epsilon makes the result 0 rather than 0/0 when every predicted
			// difference is zero.
			double dTotalSquared = double.Epsilon;

			foreach (BuildRespondent.Task t in this.oCurrentRespondent.Tasks)
			{
				int TaskSize = t.X.RowCount();

				for (int i = 0; i < TaskSize - 1; i++)
					for (int j = i + 1; j < TaskSize; j++)
					{
						double dDeltaY = t.Y[i] - t.Y[j];
						if (dDeltaY != 0)
						{
							double dDeltaX = 0.0;
							for (int k = 0; k < this.iNumVariables; k++)
								dDeltaX += adUtilities[k] * (t.X[i][k] - t.X[j][k]);

							bool bIncorrect = ((dDeltaY * dDeltaX) < 0.0);
							if (bIncorrect)
								dCountBad = dCountBad + 1.0;
							else
								dCountGood = dCountGood + 1.0;

							if (Settings.UseQuadraticFit)
							{
								dTotalSquared += dDeltaX * dDeltaX;
								if (bIncorrect) dIncorrectSquared += dDeltaX * dDeltaX;
							}
							else
							{
								dTotalSquared += Math.Abs(dDeltaX);
								if (bIncorrect) dIncorrectSquared += Math.Abs(dDeltaX);
							}
						}
					}
			}

			// Fewer non-tied pairs than included effects levels raises an EstimationException,
			// which Estimate catches per respondent to skip that respondent.
			if (dCountGood + dCountBad < iTotalIncludedVariables)
				throw new EstimationException("There are not enough data to estimate utilities.", EstimationResult.Cancelled);

			return dIncorrectSquared / dTotalSquared;
		}

		/// <summary>
		/// Accumulates over every non-tied pair: minus theta·estimate·dx for all pairs, plus
		/// estimate·dx for wrongly signed pairs, then divides by the scaled total length. In
		/// quadratic mode this follows the shape of theta's derivative, (dNumerator −
		/// θ·dDenominator)/denominator, so subtracting it shrinks wrong predictions and enlarges
		/// all others. In absolute mode the estimate becomes its sign and each pair adds one to the
		/// length.
		/// </summary>
		private void ComputeGradient(double dTheta, double[] adUtilities, ref double[] adGradient)
		{
			// compute gradient, depending on choice of quadratic or absolute
			adGradient.Initialize(0.0);
                        oComputeGradientHelpers.adDeltaX.Initialize(0.0);

			// The small starting length keeps the final division finite when no pair contributes.
			double dTotalLength = 1E-10;

			foreach (BuildRespondent.Task t in this.oCurrentRespondent.Tasks)
			{
				int TaskSize = t.X.RowCount();
				for (int i = 0; i < TaskSize - 1; i++)
					for (int j = i + 1; j < TaskSize; j++)
					{
						double dDeltaY = t.Y[i] - t.Y[j];
						if (dDeltaY != 0.0)
						{
							double dEstimate = 0.0;

							for (int k = 0; k < this.iNumVariables; k++)
							{
								oComputeGradientHelpers.adDeltaX[k] = t.X[i][k] - t.X[j][k];
								dEstimate += (adUtilities[k] * oComputeGradientHelpers.adDeltaX[k]);
							}

							if (Settings.UseQuadraticFit)
							{
								dTotalLength += dEstimate * dEstimate;
							}
							else
							{
								// Only the sign is kept in absolute mode; a zero estimate stays
								// zero and adds nothing to the gradient.
								if (dEstimate < 0.0)
									dEstimate = -1.0;
								else if (dEstimate > 0.0)
									dEstimate = 1.0;
								dTotalLength += 1.0;
							}

							// The theta-weighted term applies to every pair, and the next term
							// applies only to pairs predicted in the wrong direction.
							for (int k = 0; k < this.iNumVariables; k++)
								adGradient[k] -= (dTheta * dEstimate * oComputeGradientHelpers.adDeltaX[k]);

							// only increase the gradient if the utilities are incorrect
							if (dDeltaY * dEstimate < 0.0)
								for (int k = 0; k < this.iNumVariables; k++)
									adGradient[k] += dEstimate * oComputeGradientHelpers.adDeltaX[k];
						}
					}
			}

			// A larger GradientScaleFactor enlarges the divisor and so shortens each step.
			dTotalLength *= Settings.GradientScaleFactor;

			for (int i = 0; i < iNumVariables; ++i)
				adGradient[i] /= dTotalLength;
		}

		/// <summary>
		/// Mean-centers each effects attribute over all its levels; linear and log-linear slopes
		/// take one slot and are left as they are.
		/// </summary>
		private void Center(ref double[] adUtilities)
		{
			for (int i = 0, c = 0; i < iNumAttributes; i++)
			{
				switch (AttributeInfo.GetAttributeCodingMethod(i))
				{
					case AttributeCodingMethod.None:
						break;

					case AttributeCodingMethod.Effects:
						double dTemp = 0;
						for (var j = 0; j < this.aiNumLevels[i]; j++)
						{
							dTemp += adUtilities[c + j];
						}
						dTemp = dTemp / this.aiNumLevels[i];
						for (var j = 0; j < this.aiNumLevels[i]; j++)
						{
							adUtilities[c + j] = adUtilities[c + j] - dTemp;
						}
						c += this.aiNumLevels[i];
						break;

					case AttributeCodingMethod.Linear:
					case AttributeCodingMethod.LogLinear:
						c++;
						break;

					default:
						throw new Exception("Monotone Regression does not allow Piecewise or User Specified codings.");
				}
			}
		}

		/// <summary>
		/// Mean-centers each effects attribute over its included levels only, leaving excluded
		/// levels unchanged. Example: included 0.3 and 0.1 with an excluded 0.9 give a mean of 0.2,
		/// so the result is 0.1, −0.1 and 0.9.
		/// </summary>
		private void Center_NoMissing(ref double[] adUtilities)
		{
			for (int i = 0, j = 0, c = 0; i < iNumAttributes; i++)
			{
				switch (AttributeInfo.GetAttributeCodingMethod(i))
				{
					case AttributeCodingMethod.None:
						break;

					case AttributeCodingMethod.Effects:
						int iLvls = 0;
						double dTemp = 0;
						for (int k = 0; k < this.aiNumLevels[i]; k++)
						{
							if (oCurrentRespondent.IncludedLevels[j + k])
							{
								dTemp += adUtilities[c + k];
								iLvls++;
							}
						}
						// If no level is included, the mean stays 0 and nothing changes.
						if (iLvls > 0) dTemp /= (double)iLvls;

						for (var k = 0; k < this.aiNumLevels[i]; k++)
							if (oCurrentRespondent.IncludedLevels[j + k])
								adUtilities[c + k] -= dTemp;

						c += this.aiNumLevels[i];
						j += this.aiNumLevels[i];
						break;

					case AttributeCodingMethod.Linear:
					case AttributeCodingMethod.LogLinear:
						c++;
						j += this.aiNumLevels[i];
						break;

					default:
						throw new Exception("Monotone Regression does not allow Piecewise or User Specified codings.");
				}
			}
		}

		/// <summary>
		/// Scales the vector to unit length using effects levels and non-summed slopes. The summed
		/// slope and the screener are left out of the length but still divided.
		/// </summary>
		private void Normalize(ref double[] adUtilities)
		{
			// The tiny starting sum keeps the division finite for an all-zero vector.
			double dSumSq = 1E-10;

			for (int i = 0, c = 0; i < this.iNumAttributes; i++)
			{
				switch (AttributeInfo.GetAttributeCodingMethod(i))
				{
					case AttributeCodingMethod.None:
						break;

					case AttributeCodingMethod.Effects:
						for (var j = 0; j < this.aiNumLevels[i]; j++)
						{
							dSumSq = dSumSq + (adUtilities[c] * adUtilities[c]);
							c++;
						}
						break;

					case AttributeCodingMethod.Linear:
					case AttributeCodingMethod.LogLinear:
						if (i != iSummedAttribute)
							dSumSq = dSumSq + (adUtilities[c] * adUtilities[c]);
						c++;
						break;

					default:
						throw new Exception("Monotone Regression does not allow Piecewise or User Specified codings.");
				}
			}
			dSumSq = Math.Sqrt(dSumSq);

			for (int i = 0; i < iNumVariables; ++i)
				adUtilities[i] = adUtilities[i] / dSumSq;
		}

		/// <summary>
		/// Same as Normalize, but only included effects levels enter the length; j walks
		/// IncludedLevels in step with c.
		/// </summary>
		private void Normalize_NoMissing(ref double[] adUtilities)
		{
			double dSumSq = 1E-10;

			for (int i = 0, j = 0, c = 0; i < this.iNumAttributes; i++)
			{
				switch (AttributeInfo.GetAttributeCodingMethod(i))
				{
					case AttributeCodingMethod.None:
						break;

					case AttributeCodingMethod.Effects:
						for (int k = 0; k < this.aiNumLevels[i]; k++)
						{
							if (oCurrentRespondent.IncludedLevels[j])
								dSumSq = dSumSq + (adUtilities[c] * adUtilities[c]);
							c++;
							j++;
						}
						break;

					case AttributeCodingMethod.Linear:
					case AttributeCodingMethod.LogLinear:
						if (i != iSummedAttribute)
							dSumSq = dSumSq + (adUtilities[c] * adUtilities[c]);
						c++;
						j += this.aiNumLevels[i];
						break;

					default:
						throw new Exception("Monotone Regression does not allow Piecewise or User Specified codings.");
				}
			}
			dSumSq = Math.Sqrt(dSumSq);

			// Example: included values 3 and 4 give a length of about 5, so they become 0.6 and
			// 0.8.
			for (int i = 0; i < iNumVariables; ++i)
				adUtilities[i] = adUtilities[i] / dSumSq;
		}

		/// <summary>
		/// Maps the compact vector to the output layout. Effects values are copied; a summed
		/// attribute becomes one value per level, its 0..8 transformed level value times its slope;
		/// a non-summed linear slope is rescaled to level units; a non-summed log-linear slope is
		/// copied; the screener goes last.
		/// </summary>
		private double[] Expand(double[] adBetas)
		{
			// Only use effects coding
			double[] adExpanded = new double[iNumExpandedVariables];
			
			int k = 0;
			for (int i = 0, j = 0; i < iNumAttributes; ++i )
			{
				switch (AttributeInfo.GetAttributeCodingMethod(i))
				{
					case AttributeCodingMethod.None:
						break;

					case AttributeCodingMethod.Effects:
						for (int l = 0; l < aiNumLevels[i]; ++l)
							adExpanded[k++] = adBetas[j++];
						break;

					case AttributeCodingMethod.Linear:
						if (i == iSummedAttribute)
						{
							for (int l = 0; l < aiNumLevels[i]; ++l)
								adExpanded[k++] = TransformLinear(i, AttributeInfo.GetAttributeLevelValue(i, l)) * adBetas[j];
							j++;
						}
						else
						{
                            double dMn = AttributeInfo.GetAttributeLevelValues(i).Min();
                            double dMx = AttributeInfo.GetAttributeLevelValues(i).Max();
							// The beta is per unit of the 0..8 scale; the slope is stored per level
							// unit. Equal minimum and maximum level values would divide by zero.
							double dSlope = 8.0 / (dMx - dMn);
							// Example: level values 100 to 500 and beta 0.4 give 8/400 = 0.02, so
							// 0.008 per level unit.
							adExpanded[k++] = adBetas[j++] * dSlope;
						}
						break;

					case AttributeCodingMethod.LogLinear:
						if (i == iSummedAttribute)
						{
							for (int l = 0; l < aiNumLevels[i]; ++l)
								adExpanded[k++] = TransformLogLinear(i, AttributeInfo.GetAttributeLevelValue(i, l)) * adBetas[j];
							j++;
						}
						else
						{
							// The log-linear slope stays on its 0..8 log scale.
							adExpanded[k++] = adBetas[j++];
						}
						break;

					case AttributeCodingMethod.Piecewise:
					case AttributeCodingMethod.UserSpecified:
						throw new Exception("Monotone Regression does not allow Piecewise or User Specified codings.");
				}
			}

			if (bScreenerParameter)
				adExpanded[k++] = adBetas[iNumVariables - 1];

			return adExpanded;
		}

		/// <summary>
		/// Returns a copy in which every effects or summed attribute with no included level is set
		/// entirely to zero. bComplete stays true only while no included level has been seen, and
		/// each loop stops at the first included level. c walks the expanded layout and j walks
		/// IncludedLevels.
		/// </summary>
		private double[] ZeroMissingAttributes(double[] adUtilities)
		{
			double[] adNew = (double[])adUtilities.Clone();
			
			// Determine which indexes to zero out
			for (int i = 0, c = 0, j = 0; i < this.iNumAttributes; i++)
			{
				switch (AttributeInfo.GetAttributeCodingMethod(i))
				{
					case AttributeCodingMethod.Effects:
						bool bComplete = true;
						for (int k = 0; k < aiNumLevels[i] && bComplete != false; k++)
						{
							if (this.oCurrentRespondent.IncludedLevels[j + k])
								bComplete = false;
						}

						if (bComplete)
							for (int k = 0; k < aiNumLevels[i]; k++)
								adNew[c + k] = 0.0;

						c += this.aiNumLevels[i];
						j += this.aiNumLevels[i];
						break;

					case AttributeCodingMethod.Linear:				
					case AttributeCodingMethod.LogLinear:
						if (i == iSummedAttribute)
						{
							// Determine which indexes to zero out
							bComplete = true;
							for (int k = 0; k < aiNumLevels[i] && bComplete != false; k++)
							{
								if (this.oCurrentRespondent.IncludedLevels[j + k])
									bComplete = false;
							}

							if (bComplete)
								for (int k = 0; k < aiNumLevels[i]; k++)
									adNew[c + k] = 0.0;

							c += this.aiNumLevels[i];
							j += this.aiNumLevels[i];
						}
						else
						{
							c += 1;
							j += this.aiNumLevels[i];
						}
						break;

					default:
						throw new Exception("This feature is not available.");
				}
			}
			return adNew;
		}

		/// <summary>
		/// In three passes, finds each attribute's utility range, sets excluded levels of partly
		/// included attributes to its minimum less InferiorExtrapPct times the average range, and
		/// re-centers. Example: average range 2, percentage 0.5 and minimum −1 give −2.
		/// </summary>
		private void ExtrapolateInferiorValues(ref double[] adUtilities)
		{
			int nInferr = lstOmissions.Where(o => o == OmittedLevelOption.LevelsOmitted).Count();
			if (nInferr == 0) return;

			// The buffers are shared across respondents, so they are cleared before each use.
			oExtrapolateHelpers.adUnaccExtrap.Initialize(0.0);
			oExtrapolateHelpers.adMin.Initialize(0.0);
			oExtrapolateHelpers.adMax.Initialize(0.0);
			for (int i = 0, j = 0, k = 0; i < iNumAttributes; ++i)
			{
				AttributeCodingMethod aMethod = AttributeInfo.GetAttributeCodingMethod(i);
				switch (aMethod)
				{
					case AttributeCodingMethod.Effects:
						bool bFirstValue = false;
						for (int l = 0; l < aiNumLevels[i]; ++l)
						{
							double dUtil = adUtilities[j + l];
							if (oCurrentRespondent.IncludedLevels[k + l])
							{
								if (!bFirstValue)
								{
									oExtrapolateHelpers.adMin[i] = oExtrapolateHelpers.adMax[i] = dUtil;
									bFirstValue = true;
								}
								else
								{
									oExtrapolateHelpers.adMin[i] = Math.Min(oExtrapolateHelpers.adMin[i], dUtil);
									oExtrapolateHelpers.adMax[i] = Math.Max(oExtrapolateHelpers.adMax[i], dUtil);
								}
							}
						}
						j += aiNumLevels[i];
						k += aiNumLevels[i];
						break;

					case AttributeCodingMethod.Linear:
						if (i == iSummedAttribute)
						{
							bFirstValue = false;
							for (int l = 0; l < aiNumLevels[i]; ++l)
							{
								double dUtil = adUtilities[j + l];
								if (oCurrentRespondent.IncludedLevels[k + l])
								{
									if (!bFirstValue)
									{
										oExtrapolateHelpers.adMin[i] = oExtrapolateHelpers.adMax[i] = dUtil;
										bFirstValue = true;
									}
									else
									{
										oExtrapolateHelpers.adMin[i] = Math.Min(oExtrapolateHelpers.adMin[i], dUtil);
										oExtrapolateHelpers.adMax[i] = Math.Max(oExtrapolateHelpers.adMax[i], dUtil);
									}
								}
							}
							j += aiNumLevels[i];
						}
						else
						{
							// A non-summed linear attribute has no per-level values here, so its
							// range is the slope magnitude (per level unit) over the level-value
							// extremes, starting at 0.
							oExtrapolateHelpers.adMin[i] = 0.0;
							// Example: level values 1 to 5 and slope magnitude 0.3 give a range
							// from 0 to 1.2.
							oExtrapolateHelpers.adMax[i] = (oExtrapolateHelpers.adMaxLevelValues[i] - oExtrapolateHelpers.adMinLevelValues[i]) * Math.Abs(adUtilities[j]);
							j++;
						}
						k += aiNumLevels[i];
						break;

					case AttributeCodingMethod.LogLinear:
						if (i == iSummedAttribute)
						{
							bFirstValue = false;
							for (int l = 0; l < aiNumLevels[i]; ++l)
							{
								double dUtil = adUtilities[j + l];
								if (oCurrentRespondent.IncludedLevels[k + l])
								{
									if (!bFirstValue)
									{
										oExtrapolateHelpers.adMin[i] = oExtrapolateHelpers.adMax[i] = dUtil;
										bFirstValue = true;
									}
									else
									{
										oExtrapolateHelpers.adMin[i] = Math.Min(oExtrapolateHelpers.adMin[i], dUtil);
										oExtrapolateHelpers.adMax[i] = Math.Max(oExtrapolateHelpers.adMax[i], dUtil);
									}
								}
							}
							j += aiNumLevels[i];
						}
						else
						{
							// TransformLogLinear of the minimum level value is 0, so the minimum
							// here is 0 as well.
							oExtrapolateHelpers.adMin[i] = TransformLogLinear(i, oExtrapolateHelpers.adMinLevelValues[i]) * Math.Abs(adUtilities[j]);
							oExtrapolateHelpers.adMax[i] = TransformLogLinear(i, oExtrapolateHelpers.adMaxLevelValues[i]) * Math.Abs(adUtilities[j]);
							j++;
						}
						k += aiNumLevels[i];
						break;

					default:
						throw new Exception("This feature is not available.");
				}
			}

			double dRangeAve = 0.0;
			int iRanges = 0;
			for (int i = 0; i < iNumAttributes; i++)
			{
				// Only attributes whose minimum and maximum are both nonzero count toward the
				// average range. This leaves out non-summed linear and log-linear attributes,
				// whose minimum is set to zero above.
				if (oExtrapolateHelpers.adMax[i] != 0.0 && oExtrapolateHelpers.adMin[i] != 0.0)
				{
					dRangeAve += (oExtrapolateHelpers.adMax[i] - oExtrapolateHelpers.adMin[i]);
					iRanges++;
				}
			}
			dRangeAve /= iRanges;

			// The value is computed for every attribute but is written only where excluded levels
			// sit beside included ones.
			for (int i = 0; i < iNumAttributes; ++i)
				oExtrapolateHelpers.adUnaccExtrap[i] = oExtrapolateHelpers.adMin[i] - (dRangeAve * Settings.InferiorExtrapPct);

			for (int i = 0, j = 0, k = 0; i < iNumAttributes; ++i)
			{
				AttributeCodingMethod aMethod = AttributeInfo.GetAttributeCodingMethod(i);
				switch (aMethod)
				{
					case AttributeCodingMethod.Effects:
						bool bComplete = true;
						for (int l = 0; l < aiNumLevels[i] && bComplete != false; l++)
						{
							if (this.oCurrentRespondent.IncludedLevels[k + l])
								bComplete = false;
						}

						// Fully excluded attributes keep the zeros set by ZeroMissingAttributes;
						// only partly included attributes get extrapolated values.
						if (!bComplete)
							for (int l = 0; l < aiNumLevels[i]; ++l)
								if (!oCurrentRespondent.IncludedLevels[k + l])
									adUtilities[j + l] = oExtrapolateHelpers.adUnaccExtrap[i];
						j += aiNumLevels[i];
						k += aiNumLevels[i];
						break;

					case AttributeCodingMethod.Linear:
					case AttributeCodingMethod.LogLinear:
						if (i == iSummedAttribute)
						{
							// Determine which indexes to zero out
							bComplete = true;
							for (int l = 0; l < aiNumLevels[i] && bComplete != false; l++)
							{
								if (this.oCurrentRespondent.IncludedLevels[k + l])
									bComplete = false;
							}

							if (!bComplete)
								for (int l = 0; l < aiNumLevels[i]; ++l)
									if (!oCurrentRespondent.IncludedLevels[k + l])
										adUtilities[j + l] = oExtrapolateHelpers.adUnaccExtrap[i];
							j += aiNumLevels[i];
						}
						else
						{
							j++;
						}
						k += aiNumLevels[i];
						break;

					default:
						throw new Exception("This feature is not available.");
				}
			}

			// re-center all utilities since we just changed unavailable levels
			for (int i = 0, j = 0; i < iNumAttributes; i++)
			{
				// The mean now includes the extrapolated levels. Example: 1, −1 and an
				// extrapolated −3 have mean −1 and become 2, 0, −2. Non-summed slopes are skipped.
				switch (AttributeInfo.GetAttributeCodingMethod(i))
				{
					case AttributeCodingMethod.None:
						break;

					case AttributeCodingMethod.Effects:
						double dTemp = 0.0;
						for (var l = 0; l < aiNumLevels[i]; l++)
						{
							dTemp += adUtilities[j + l];
						}
						dTemp /= aiNumLevels[i];
						for (var l = 0; l < aiNumLevels[i]; l++)
						{
							adUtilities[j + l] -= dTemp;
						}
						j += aiNumLevels[i];
						break;

					case AttributeCodingMethod.Linear:
					case AttributeCodingMethod.LogLinear:
						if (i == iSummedAttribute)
						{
							dTemp = 0.0;
							for (var l = 0; l < aiNumLevels[i]; l++)
							{
								dTemp += adUtilities[j + l];
							}
							dTemp /= aiNumLevels[i];
							for (var l = 0; l < aiNumLevels[i]; l++)
							{
								adUtilities[j + l] -= dTemp;
							}
							j += aiNumLevels[i];
						}
						else
						{
							j += 1;
						}
						break;

					default:
						throw new Exception("Monotone Regression does not allow Piecewise or User Specified codings.");
				}
			}
		}

		/// <summary>
		/// Sums one range per attribute: the level spread for effects and summed attributes, or the
		/// transformed level-value spread times the slope magnitude for other slopes. It then
		/// multiplies every expanded value, the screener included, by 2·count/sum, so the average
		/// range becomes 2. Example: ranges 0.5 and 0.5 give a factor of 4.
		/// </summary>
		private double[] NormalizeZCD(double[] adUtilities)
		{
			double[] adNewPartWorths = (double[])adUtilities.Clone();

			double dRangesSum = 0.0;
			int iRANGE = 0, iAttributeEnd = 0;
			for (int i = 0; i < iNumAttributes; ++i)
			{
				switch (AttributeInfo.GetAttributeCodingMethod(i))
				{
					case AttributeCodingMethod.None:
						break;

					case AttributeCodingMethod.Effects:
						double dMin = adNewPartWorths[iAttributeEnd];
						double dMax = adNewPartWorths[iAttributeEnd];
						for (int j = 0; j < aiNumLevels[i]; ++j)
						{
							dMin = Math.Min(dMin, adNewPartWorths[iAttributeEnd + j]);
							dMax = Math.Max(dMax, adNewPartWorths[iAttributeEnd + j]);
						}
						dRangesSum += dMax - dMin;
						iRANGE += 1;
						iAttributeEnd += aiNumLevels[i];
						break;

					case AttributeCodingMethod.Linear:
						if (i == iSummedAttribute)
						{
							dMin = adNewPartWorths[iAttributeEnd];
							dMax = adNewPartWorths[iAttributeEnd];
							for (int j = 0; j < aiNumLevels[i]; ++j)
							{
								dMin = Math.Min(dMin, adNewPartWorths[iAttributeEnd + j]);
								dMax = Math.Max(dMax, adNewPartWorths[iAttributeEnd + j]);
							}
							dRangesSum += dMax - dMin;
							iRANGE += 1;
							iAttributeEnd += aiNumLevels[i];
						}
						else
						{
							double dMinVal = AttributeInfo.GetAttributeLevelValues(i).Min() * Math.Abs(adNewPartWorths[iAttributeEnd]);
							double dMaxVal = AttributeInfo.GetAttributeLevelValues(i).Max() * Math.Abs(adNewPartWorths[iAttributeEnd]);

							dRangesSum += dMaxVal - dMinVal;
							iRANGE += 1;
							iAttributeEnd++;
						}
						break;

					case AttributeCodingMethod.LogLinear:
						if (i == iSummedAttribute)
						{
							dMin = adNewPartWorths[iAttributeEnd];
							dMax = adNewPartWorths[iAttributeEnd];
							for (int j = 0; j < aiNumLevels[i]; ++j)
							{
								dMin = Math.Min(dMin, adNewPartWorths[iAttributeEnd + j]);
								dMax = Math.Max(dMax, adNewPartWorths[iAttributeEnd + j]);
							}
							dRangesSum += dMax - dMin;
							iRANGE += 1;
							iAttributeEnd += aiNumLevels[i];
						}
						else
						{
							double dMinVal = TransformLogLinear(i, AttributeInfo.GetAttributeLevelValues(i).Min()) * Math.Abs(adNewPartWorths[iAttributeEnd]);
							double dMaxVal = TransformLogLinear(i, AttributeInfo.GetAttributeLevelValues(i).Max()) * Math.Abs(adNewPartWorths[iAttributeEnd]);

							dRangesSum += dMaxVal - dMinVal;
							iRANGE += 1;
							iAttributeEnd++;
						}
						break;

					default:
						throw new Exception("Monotone Regression does not allow Piecewise or User Specified codings.");
				}
			}

			// When the ranges sum to zero, the copy is returned unscaled.
			if (dRangesSum != 0)
				for (int i = 0; i < iNumExpandedVariables; ++i)
					adNewPartWorths[i] = adNewPartWorths[i] * 2.0 * iRANGE / dRangesSum;
			return adNewPartWorths;
		}

		/// <summary>
		/// Like NormalizeZCD, but each effects or summed range starts from the attribute's first
		/// value and is widened only at included levels. iStart walks IncludedLevels across every
		/// attribute, and iAttributeEnd walks the expanded layout.
		/// </summary>
		private double[] NormalizeZCD_NoMissing(double[] adUtilities)
		{
			double[] adNewPartWorths = (double[])adUtilities.Clone();

			double dRangesSum = 0.0;
			int iRANGE = 0, iStart = 0, iAttributeEnd = 0;

			for (int i = 0; i < iNumAttributes; ++i)
			{
				switch (AttributeInfo.GetAttributeCodingMethod(i))
				{
					case AttributeCodingMethod.None:
						break;

					case AttributeCodingMethod.Effects:
						double dMin = adNewPartWorths[iAttributeEnd];
						double dMax = adNewPartWorths[iAttributeEnd];
						for (int j = 0; j < aiNumLevels[i]; ++j)
						{
							if (oCurrentRespondent.IncludedLevels[iStart + j])
							{
								dMin = Math.Min(dMin, adNewPartWorths[iAttributeEnd + j]);
								dMax = Math.Max(dMax, adNewPartWorths[iAttributeEnd + j]);
							}
						}
						dRangesSum += dMax - dMin;
						iRANGE += 1;
						iAttributeEnd += aiNumLevels[i];
						iStart += aiNumLevels[i];
						break;

					case AttributeCodingMethod.Linear:
						if (i == iSummedAttribute)
						{
							dMin = adNewPartWorths[iAttributeEnd];
							dMax = adNewPartWorths[iAttributeEnd];
							for (int j = 0; j < aiNumLevels[i]; ++j)
							{
								if (oCurrentRespondent.IncludedLevels[iStart + j])
								{
									dMin = Math.Min(dMin, adNewPartWorths[iAttributeEnd + j]);
									dMax = Math.Max(dMax, adNewPartWorths[iAttributeEnd + j]);
								}
							}
							dRangesSum += dMax - dMin;
							iAttributeEnd += aiNumLevels[i];
						}
						else
						{
							double dMinVal = AttributeInfo.GetAttributeLevelValues(i).Min() * Math.Abs(adNewPartWorths[iAttributeEnd]);
							double dMaxVal = AttributeInfo.GetAttributeLevelValues(i).Max() * Math.Abs(adNewPartWorths[iAttributeEnd]);

							dRangesSum += dMaxVal - dMinVal;
							iAttributeEnd++;
						}
						iRANGE += 1;
						iStart += aiNumLevels[i];
						break;

					case AttributeCodingMethod.LogLinear:
						if (i == iSummedAttribute)
						{
							dMin = adNewPartWorths[iAttributeEnd];
							dMax = adNewPartWorths[iAttributeEnd];
							for (int j = 0; j < aiNumLevels[i]; ++j)
							{
								if (oCurrentRespondent.IncludedLevels[iStart + j])
								{
									dMin = Math.Min(dMin, adNewPartWorths[iAttributeEnd + j]);
									dMax = Math.Max(dMax, adNewPartWorths[iAttributeEnd + j]);
								}
							}
							dRangesSum += dMax - dMin;
							iAttributeEnd += aiNumLevels[i];
						}
						else
						{
							double dMinVal = TransformLogLinear(i, AttributeInfo.GetAttributeLevelValues(i).Min()) * Math.Abs(adNewPartWorths[iAttributeEnd]);
							double dMaxVal = TransformLogLinear(i, AttributeInfo.GetAttributeLevelValues(i).Max()) * Math.Abs(adNewPartWorths[iAttributeEnd]);

							dRangesSum += dMaxVal - dMinVal;
							iAttributeEnd++;
						}
						iRANGE += 1;
						iStart += aiNumLevels[i];
						break;

					default:
						throw new Exception("Monotone Regression does not allow Piecewise or User Specified codings.");
				}
			}
			// Example: ranges 1, 2 and 3 give a factor of 2·3/6 = 1, so the values stay unchanged.
			if (dRangesSum != 0)
				for (int i = 0; i < iNumExpandedVariables; ++i)
					adNewPartWorths[i] = adNewPartWorths[i] * 2.0  * iRANGE / dRangesSum;
			return adNewPartWorths;
		}

		// Fill in any not available tih zero utilities with a given utility
		private double[] StuffUnavailableValues(double[] adUtilities)
		{
			double[] adNewVals = (double[])adUtilities.Clone();
			// The check covers all attributes together: once any attribute is marked
			// NotAvailableOmitted, excluded levels of every attribute are filled.
			int nOmit = this.lstOmissions.Where(o => o == OmittedLevelOption.NotAvailableOmitted).Count();
			if (nOmit == 0) return adNewVals;

			for (int i = 0, j = 0, k = 0; i < this.iNumAttributes; ++i )
			{
				switch (AttributeInfo.GetAttributeCodingMethod(i))
				{
					case AttributeCodingMethod.Effects:
						// Determine which indexes to zero out
						bool bComplete = true;
						for (int l = 0; l < aiNumLevels[i] && bComplete != false; l++)
						{
							if (this.oCurrentRespondent.IncludedLevels[k + l])
								bComplete = false;
						}

						if (!bComplete)
							for (int l = 0; l < aiNumLevels[i]; ++l)
								if (!oCurrentRespondent.IncludedLevels[k + l])
									adNewVals[j + l] = Settings.UnavailableUtility;

						j += this.aiNumLevels[i];
						k += this.aiNumLevels[i];
						break;

					case AttributeCodingMethod.Linear:				
					case AttributeCodingMethod.LogLinear:							
						if (i == iSummedAttribute)
						{
							for (int l = 0; l < this.aiNumLevels[i]; ++l)
								if (!oCurrentRespondent.IncludedLevels[k + l])
									adNewVals[j + l] = Settings.UnavailableUtility;

							j += this.aiNumLevels[i];
						}
						else
						{
							j += 1;
						}
						k += this.aiNumLevels[i];
						break;

					default:
						throw new Exception("This feature is not available.");
				}
			}
			return adNewVals;
		}

		/// <summary>
		/// Maps a level value to a 0..8 scale between the attribute's extreme values. Example:
		/// levels 10, 20, 30 map 20 to 4.
		/// </summary>
		private double TransformLinear(int att, double value)
		{			
			double dMn = AttributeInfo.GetAttributeLevelValues(att).Min();
			double dMx = AttributeInfo.GetAttributeLevelValues(att).Max();
			return 8.0 * (value - dMn) / (dMx - dMn);
		}

		/// <summary>
		/// Maps a level value to a 0..8 log scale. Example: levels 1, 10, 100 map 10 to
		/// 8·ln10/ln100 = 4. Values below the minimum, non-positive values and negative extremes
		/// throw.
		/// </summary>
		private double TransformLogLinear(int att, double value)
		{
			double dMn = AttributeInfo.GetAttributeLevelValues(att).Min();
			double dMx = AttributeInfo.GetAttributeLevelValues(att).Max();

			if (value < dMn) throw new Exception("A value specified for a Math.Log-linear attribute is out of range.");
			if ((value <= 0) || (dMn < 0) || (dMx < 0)) throw new Exception("A value specified for a Math.Log-linear attribute is less than or equal to zero, which cannot be evaluated.");

			return 8.0 * (Math.Log(value) - Math.Log(dMn)) / (Math.Log(dMx) - Math.Log(dMn));
		}
		#endregion		

		#region DummyFullConstraintAlgorithm
		/// <summary>
		/// Applies the respondent's monotonicity constraints to a compact vector. It splits the
		/// vector into per-attribute arrays, enforces every constraint in repeated passes until a
		/// pass changes nothing, and writes the arrays back into a new vector.
		/// </summary>
		private class DummyFullConstraintAlgorithm
		{
			protected IAttributeInfo table;
			protected int iNumAttributes;
			protected int[] aiNumLevels;
			protected int iNumVariables;
			protected Constraint[] aoConstraints;

			/// <summary>
			/// After 10000 full passes, Constrain throws a general Exception, which ends the whole
			/// estimation rather than one respondent.
			/// </summary>
			protected readonly int MAXTRIES = 10000;
			
			#region Additional Instantiation Support
			/// <summary>
			/// Creates a new instance of the ConstraintAlgorithm class based
			/// on the given design matrix.
			/// </summary>
			/// <param name="design">The attribute + interaction information.</param>
			/// <returns>A new instance of the ConstraintAlgorithm class.</returns>
			public static DummyFullConstraintAlgorithm CreateConstraintAlgorithm(IAttributeInfo table, int iNumVariables)
			{
				// Level counts are copied from the table here, so the instance depends only on the
				// table and the variable count.
				DummyFullConstraintAlgorithm algorithm = new DummyFullConstraintAlgorithm();

				algorithm.table = table;

				algorithm.iNumAttributes = table.AttributeCount;
				algorithm.aiNumLevels = new int[table.AttributeCount];
				for (int i = 0; i < table.AttributeCount; i++)
					algorithm.aiNumLevels[i] = table.GetAttributeLevelCount(i);

				algorithm.iNumVariables = iNumVariables;

				return algorithm;
			}			
			#endregion



			/// <summary>
			/// Per-attribute scratch arrays, allocated on the first Constrain call and reused for
			/// every later call and respondent.
			/// </summary>
			private double[][] aadRespondentPartWorths;

			/// <summary>
			/// Constrains the part worths such that monotonicity is maintained.
			/// </summary>
			public double[] Constrain(IEnumerable<Constraint> constraints, double[] adUtils)
			{
				// Without constraints, the same array is returned; Estimate reassigns its buffer
				// either way.
				if (constraints == null || constraints.Count() == 0)
					return adUtils;

				if (this.aadRespondentPartWorths == null)
				{
					this.aadRespondentPartWorths = new double[this.iNumAttributes][];
					for (int i = 0; i < this.iNumAttributes; ++i)
						this.aadRespondentPartWorths[i] = new double[table.GetCodedParameterCount(i, VariableCodingMethod.Effects, false)];
				}

				// Break them out
				for (int i = 0, c = 0; i < iNumAttributes; i++)
				{
					// An attribute with more than one coded parameter takes one slot per level,
					// one with a single parameter takes one slot, and one with none takes no slot.
					// This must match the compact layout built in Initialize.
					if (table.GetCodedParameterCount(i, VariableCodingMethod.Effects, false) > 1)
					{
						for (int j = 0; j < this.aiNumLevels[i]; j++)
						{
							this.aadRespondentPartWorths[i][j] = adUtils[c++];
						}
					}
					else if (table.GetCodedParameterCount(i, VariableCodingMethod.Effects, false) > 0)
					{
						this.aadRespondentPartWorths[i][0] = adUtils[c++];
					}
				}

				// Apply constraint algorithm
				// This is pretty primitive and could probably be sped up
				int iCounter = 0;
				for (iCounter = 0; iCounter < MAXTRIES; ++iCounter)
				{
					bool bChanged = false;
					foreach (Constraint c in constraints)
					{
						switch (c.Type)
						{
							// Level1 must not fall below Level2. A violated pair is moved to its
							// midpoint, plus and minus 0.0001: for example, 0.2 and 0.6 become
							// 0.4001 and 0.3999. Fixing one pair can break another, so the passes
							// repeat.
							case ConstraintType.Level:
								if (this.aadRespondentPartWorths[c.Attribute][c.Level1] < this.aadRespondentPartWorths[c.Attribute][c.Level2])
								{
									double dTemp = (this.aadRespondentPartWorths[c.Attribute][c.Level1] + this.aadRespondentPartWorths[c.Attribute][c.Level2]) / 2.0;
									this.aadRespondentPartWorths[c.Attribute][c.Level1] = dTemp + 0.0001;
									this.aadRespondentPartWorths[c.Attribute][c.Level2] = dTemp - 0.0001;
									bChanged = true;
								}
								break;

							// A linear slope on the wrong side of zero is clamped to zero.
							case ConstraintType.LinearZero:
								if (c.Comparator == ConstraintComparator.GreaterThan && 
								    this.aadRespondentPartWorths[c.Attribute][0] < 0.0)
								{
									this.aadRespondentPartWorths[c.Attribute][0] = 0.0;
									bChanged = true;
								}
								else if (c.Comparator == ConstraintComparator.LessThan && 
								    	 this.aadRespondentPartWorths[c.Attribute][0] > 0.0)
								{
									this.aadRespondentPartWorths[c.Attribute][0] = 0.0;
									bChanged = true;
								}
								break;
						}
					}
					if (!bChanged) break;
				}
				if (iCounter == MAXTRIES) throw new Exception("The contraints could not be satisfied.  Try using fewer constraints.");

				// Put them back and update the respondent utilities
				{
					// newUtils starts from adUtils.Copy(), so slots past the attribute blocks
					// carry the input values.
					double[] newUtils = adUtils.Copy();

					for (int i = 0, c = 0; i < iNumAttributes; i++)
					{
						if (table.GetCodedParameterCount(i, VariableCodingMethod.Effects, false) > 1)
						{
							for (int j = 0; j < this.aiNumLevels[i]; j++)
							{
								newUtils[c++] = this.aadRespondentPartWorths[i][j];
							}
						}
						else if (table.GetCodedParameterCount(i, VariableCodingMethod.Effects, false) == 1)
						{
							newUtils[c++] = this.aadRespondentPartWorths[i][0];
						}
					}

					return newUtils;
				}
			}
		}
		#endregion
		
		#region IMonotoneRegressionUtilities Members

		/// <summary>
		/// Counts every respondent in the file, including skipped ones, whose stored fit and
		/// utilities are zeros.
		/// </summary>
		public int RespondentCount
		{
			get { return this.iNumRespondents; }
		}

		/// <summary>
		/// Allocates the output array when it is null, takes the ID from the still-open reader, and
		/// reads the fit and expanded utilities from slot idx.
		/// </summary>
		public void GetUtilities(int idx, ref string id, ref double dFit, ref double[] adUtilities)
		{
			if (adUtilities == null)
				adUtilities = new double[this.iNumExpandedVariables];

			id = this.Provider.GetRespondentID(idx);
			filUtilities.Get(idx, 0, ref dFit, ref adUtilities);
		}        
		#endregion

		/// <summary>
		/// Buffers shared by ExtrapolateInferiorValues, allocated once in Estimate before the
		/// respondent loop.
		/// </summary>
		private ExtrapolateHelpers oExtrapolateHelpers = new ExtrapolateHelpers();
		private class ExtrapolateHelpers
		{
			public double[] adUnaccExtrap;
			public double[] adMin;
			public double[] adMax;
			public double[] adMinLevelValues;
			public double[] adMaxLevelValues;
		}
	}
}
