/*
 * Tests each pair of conjoint attributes for an interaction by comparing a logit model that
 * includes the pair's interaction against a main-effects baseline, and reports the chi-square,
 * p-value and change in percent certainty for each pair. Search takes one of two paths. With no
 * individual utilities, every scenario re-codes all respondents with the full design and
 * re-estimates every parameter. With utilities, each respondent's main effects are collapsed into
 * one fixed-utility column, and only the interaction columns are estimated beside it. Static
 * fields carry the inputs and the baseline fit between calls, so the baseline scenario must run
 * before any pair, and overlapping searches would share this state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRASATEC.Data.Conjoint;
using BRASATEC.Analysis.Common;
using BRASATEC.Data;
using BRASATEC.Analysis.CBC;

namespace BRASATEC.Analysis.ACBC
{
	public static class InteractionSearch
	{
		/// <summary>
		/// The model passed in is changed in place: interactions are removed and added as scenarios
		/// run, and the last tested pair's interaction stays on it after return. Cancellation is
		/// polled only between scenarios, so an estimate already running completes first.
		/// </summary>
		public static void Search(IEnumerable<Respondent> respondents, IAttributeInfo model, IEnumerable<OmittedLevelOption> omittedlevels, int summedattribute, IIndividualUtilities utils, double confidence, IInteractionSearchProgress progress)
		{
			// The parameters are copied into static fields because the private helpers read them
			// instead of taking them as arguments; the respondents are materialised once so every
			// scenario walks the same list in the same order.
			dConfidence = confidence;
			AttributeModel = model;
			OmittedLevels = omittedlevels.ToArray();
			SummedAttribute = summedattribute;
			lstResps = respondents.ToList();

	        // The screener parameter is switched on if any task of any respondent is a screener
	        // task; the data provider then counts one extra variable for it.
	        IncludeScreenerParameter = lstResps.Any(r => r.Tasks.Any(t => t.Type == TaskType.Screener));

			if (utils == null)
			{
                // First get the main effects:
                RunScenario(progress);

                // With j always above i, each unordered pair is tried once: four attributes give
                // six scenarios (0-1, 0-2, 0-3, 1-2, 1-3, 2-3).
                for (int iAtt1 = 0; iAtt1 < model.AttributeCount - 1; iAtt1++ )
				{
				    if (progress.CheckForCancel()) return;
					for (int iAtt2 = iAtt1 + 1; iAtt2 < model.AttributeCount; iAtt2++)
					{
					    if (progress.CheckForCancel()) return;
						RunScenario(progress, iAtt1, iAtt2);
					}
				}
			}
			else
			{
                // Only the interaction at index 0 is removed, so the main-effects designs built
                // next carry no leftover interaction from an earlier call.
                if (AttributeModel.InteractionCount > 0) AttributeModel.RemoveInteraction(0);

				RespondentList<BuildRespondent> resps_with_main_effects = null;
				RespondentList<BuildRespondent> lstSingleEffect = null;
				// Both lists are created here and owned by Search, which disposes them after the
				// pair loop; they hold the same respondents in the same order.
				GenerateRespsWithMainEffects(utils, out resps_with_main_effects, out lstSingleEffect);

				// The temporary model has one attribute, matching the single utility column each
				// task holds in lstSingleEffect.
				IAttributeInfo tempmodel = GenerateAttributeTable(AttributeModel);

                // The screener flag is false here because any screener utility has already been
                // folded into the single utility column.
                LogitDataProvider lp = new LogitDataProvider(lstSingleEffect, false, tempmodel, new OmittedLevelOption[tempmodel.AttributeCount]);

                double[] point_estimates = null, std_errors = null;
                Dictionary<string, double> item_fit = null;
                string item_fit_warning = null;

                ReportGridData reportgrid = new ReportGridData();
				// A return of 0 marks a successful estimate, and only then is the baseline
				// log-likelihood and percent certainty recorded; on failure the baseline keeps
				// whatever value the static fields already held.
				if (Logit.Estimate(lp, LogitProgressAdapter.Create(progress), reportgrid, ref point_estimates, ref std_errors, ref item_fit, ref item_fit_warning) == 0)
				{
				    string summary_text = "Main Effects";

				    dBaselineLogLikelihood = item_fit["LogLikelihood"];
				    dBaselinePctCert = item_fit["PctCert"];
					// For the baseline row, double.Epsilon stands in for the chi-square, p-value
					// and percent-certainty change, which have nothing to compare against.
					progress.AddReport(summary_text, lp.NumVariables, dBaselineLogLikelihood, double.Epsilon, double.Epsilon, double.Epsilon, reportgrid);
				}
                else
				    progress.AddReport("Main Effects", lp.NumVariables, double.Epsilon, double.Epsilon, double.Epsilon, double.Epsilon, reportgrid);

				// Cancellation sits in the loop conditions so that a cancelled search still falls
				// through to the Dispose calls below.
				for (int iAtt1 = 0; iAtt1 < model.AttributeCount - 1 && !progress.CheckForCancel(); iAtt1++)
				{
					for (int iAtt2 = iAtt1 + 1; iAtt2 < model.AttributeCount && !progress.CheckForCancel(); iAtt2++)
					{
						RunScenario(resps_with_main_effects, lstSingleEffect, utils, progress, iAtt1, iAtt2);
					}
				}
                
				resps_with_main_effects.Dispose();
				lstSingleEffect.Dispose();
			}
		}

		/// <summary>
		/// Shared model that each scenario mutates by adding and removing one interaction.
		/// </summary>
		private static IAttributeInfo AttributeModel = null;
        
	    private static OmittedLevelOption[] OmittedLevels = null;
	    
        private static bool IncludeScreenerParameter = false;

        private static int SummedAttribute = -1;
		
		/// <summary>
		/// Respondents for the current search; reassigned at the start of each Search call.
		/// </summary>
		private static List<Respondent> lstResps = new List<Respondent>();

		/// <summary>
		/// Significance threshold: a pair's chart is built only when its p-value is at or below
		/// this value.
		/// </summary>
		private static double dConfidence = 0.05;

	    /// <summary>
	    /// Parameter count of the baseline fit in the re-estimation path, used to derive each
	    /// pair's degrees of freedom.
	    /// </summary>
	    private static int iNumBaselineVariables = 0;
	    private static double dBaselineLogLikelihood = 0;
	    private static double dBaselinePctCert = 0;
		
		/// <summary>
		/// Called with both indexes left at -1, it fits the main-effects baseline; otherwise it
		/// fits the model with the iAtt1 x iAtt2 interaction. The baseline call must come first
		/// because pair scenarios compare against the fields it sets.
		/// </summary>
		private static void RunScenario(IInteractionSearchProgress progress, int iAtt1 = -1, int iAtt2 = -1)
		{
			ReportGridData reportgrid = new ReportGridData();

		    bool bMainEffect = iAtt1 == -1 && iAtt2 == -1;

            // Clears the interaction left by the previous scenario so that the model holds only
            // the pair under test.
            if (AttributeModel.InteractionCount > 0) AttributeModel.RemoveInteraction(0);

			if (!bMainEffect)
			{
				AttributeModel.AddInteraction(iAtt1, iAtt2);
				var iAtt1CodingMethod = AttributeModel.GetAttributeCodingMethod(iAtt1);
				var iAtt2CodingMethod = AttributeModel.GetAttributeCodingMethod(iAtt2);
				// Text and piecewise pairs return before estimation and produce no report row; the
				// interaction just added stays on the model until the next scenario removes it.
				if (iAtt1CodingMethod == AttributeCodingMethod.Text || iAtt2CodingMethod == AttributeCodingMethod.Text) return;
				if (iAtt1CodingMethod == AttributeCodingMethod.Piecewise || iAtt2CodingMethod == AttributeCodingMethod.Piecewise) return;
			}

			// Respondents are re-coded for every scenario because the design columns depend on
			// which interaction the model currently holds.
			using (var resps = new RespondentList<BuildRespondent>())
			{
				using (var wrtr = resps.GetWriter())
				{
					for (int iResp = 0; iResp < lstResps.Count; iResp++)
					{
						string strSkippedMessage = string.Empty;
						// The skip message is discarded, and respondents whose coding yields no
						// tasks are left out of the estimation.
						BuildRespondent brResp = lstResps[iResp].ToBuildResp(AttributeModel, OmittedLevels, VariableCodingMethod.EffectCoding, SummedAttribute, null, 1.0, IncludeScreenerParameter, EstimationMethod.Logit, ref strSkippedMessage);
						if (brResp.Tasks != null && brResp.Tasks.Length > 0)
							wrtr.Add(brResp);
					}
				}

				LogitDataProvider lp = new LogitDataProvider(resps, IncludeScreenerParameter, AttributeModel, OmittedLevels);
				// Recorded only for the baseline so that later pairs can subtract it when deriving
				// degrees of freedom.
				if (bMainEffect) iNumBaselineVariables = lp.NumVariables;

                double[] point_estimates = null, std_errors = null;
                Dictionary<string, double> item_fit = null;
                string item_fit_warning = null;

				if (Logit.Estimate(lp, LogitProgressAdapter.Create(progress), reportgrid, ref point_estimates, ref std_errors, ref item_fit, ref item_fit_warning) == 0)
				{
				    string summary_text = "Main Effects";

                    if (bMainEffect)
                    {
                        #region Separate this out for now for just main effects
                        dBaselineLogLikelihood = item_fit["LogLikelihood"];
                        dBaselinePctCert = item_fit["PctCert"];
                        #endregion
                    }
					else
						summary_text = string.Format("+ {0} x {1}", AttributeModel.GetAttributeLabel(iAtt1), AttributeModel.GetAttributeLabel(iAtt2));

				    double dPValue = double.Epsilon;
				    double dChi2AgainstBaseline = double.Epsilon;

                    double dPctCertVsBaseline = double.Epsilon;
					if (!bMainEffect)
					{
                        // Likelihood-ratio statistic: for a baseline log-likelihood of -1200 and a
                        // pair fit of -1190, this gives 2 x 10 = 20. The degrees of freedom are
                        // the extra variables the interaction adds; for two effect-coded
                        // attributes with 3 and 4 levels, that is 2 x 3 = 6.
                        dChi2AgainstBaseline = Math.Abs((item_fit["LogLikelihood"] - dBaselineLogLikelihood) * 2.0);
                        double dFreedman = (double)(lp.NumVariables - iNumBaselineVariables);
                        dPValue = Statistics.ChiSquaredC(dChi2AgainstBaseline, dFreedman);

					    // Positive when the model with the interaction classifies choices with
					    // more certainty than the baseline.
					    dPctCertVsBaseline = item_fit["PctCert"] - dBaselinePctCert;
					    if (dPValue <= dConfidence)
					    {
						    InteractionSearchChart chart = new InteractionSearchChart();
						    chart.PValue = dPValue;
						    double[] att1utils = null;
						    double[] att2utils = null;
						    double[] intutils = null;
						    // Splits the estimates into the two attributes' main-effect parameters
						    // and the trailing interaction parameters.
						    ParseEffects(point_estimates, iAtt1, iAtt2, out att1utils, out att2utils, out intutils);
						    chart.Attribute1 = AttributeModel.GetAttributeLabel(iAtt1);
						    chart.Levels1 = AttributeModel.GetAttributeLevelLabels(iAtt1).ToArray();
						    chart.Attribute2 = AttributeModel.GetAttributeLabel(iAtt2);
						    chart.Levels2 = AttributeModel.GetAttributeLevelLabels(iAtt2).ToArray();
						    var att1codingmethod = AttributeModel.GetAttributeCodingMethod(iAtt1);
						    var att2codingmethod = AttributeModel.GetAttributeCodingMethod(iAtt2);
						    // When both attributes are effect-coded, each cell adds both main
						    // effects and one interaction term, with the interaction terms read in
						    // row-major order. With 2 and 3 parameters, cell [1,2] uses intutils[1
						    // x 3 + 2] = intutils[5], so intutils must hold att1utils.Length x
						    // att2utils.Length values.
						    if (att1codingmethod == AttributeCodingMethod.Effect && att2codingmethod == AttributeCodingMethod.Effect)
						    {
							    chart.Effects = new double[att1utils.Length, att2utils.Length];
							    int idx = 0;
							    for (int i = 0; i < att1utils.Length; i++)
							    {
								    for (int j = 0; j < att2utils.Length; j++)
								    {
									    chart.Effects[i, j] = att1utils[i] + att2utils[j] + intutils[idx++];
								    }
							    }
						    }
						    else if (att1codingmethod == AttributeCodingMethod.Effect)
						    {
							    chart.Effects = new double[att1utils.Length, chart.Levels2.Length];
							    int k = 0;
							    for (int i = 0; i < chart.Effects.RowCount(); i++)
							    {
								    for (int j = 0; j < chart.Effects.ColumnCount(); j++)
								    {
									    chart.Effects[i, j] = att1utils[i] + (att2utils[0] + intutils[k]) * AttributeModel.GetAttributeLevelValue(iAtt2, j, att2codingmethod == AttributeCodingMethod.Linear);
								    }
								    k++;
							    }
						    }
						    else if (att2codingmethod == AttributeCodingMethod.Effect)
						    {
							    chart.Effects = new double[chart.Levels1.Length, att2utils.Length];
							    for (int j = 0; j < chart.Effects.RowCount(); j++)
							    {
								    int k = 0;
								    for (int i = 0; i < chart.Effects.ColumnCount(); i++)
								    {
									    chart.Effects[j, i] = (att1utils[0] + intutils[k++]) * AttributeModel.GetAttributeLevelValue(iAtt1, j, att1codingmethod == AttributeCodingMethod.Linear) + att2utils[i];
								    }
							    }
						    }
						    else
						    {
							    chart.Effects = new double[chart.Levels1.Length, chart.Levels2.Length]; // in the utility scale to match with other slices experiments
							    for (int i = 0; i < chart.Effects.RowCount(); i++)
							    {
								    for (int j = 0; j < chart.Effects.ColumnCount(); j++)
								    {
									    chart.Effects[i, j] = att1utils[0] * AttributeModel.GetAttributeLevelValue(iAtt1, i, att1codingmethod == AttributeCodingMethod.Linear) +
										    att2utils[0] * AttributeModel.GetAttributeLevelValue(iAtt2, j, att2codingmethod == AttributeCodingMethod.Linear) +
										    intutils[0] * AttributeModel.GetAttributeLevelValue(iAtt1, i, att1codingmethod == AttributeCodingMethod.Linear) * AttributeModel.GetAttributeLevelValue(iAtt2, j, att2codingmethod == AttributeCodingMethod.Linear);
								    }
							    }
						    }
						    progress.AddChart(chart);
					    }
					}

				    // A successful fit always produces a report row, whether or not the pair was
				    // significant.
				    progress.AddReport(summary_text, lp.NumVariables, item_fit["LogLikelihood"], dChi2AgainstBaseline, dPValue, dPctCertVsBaseline, reportgrid);
                }
                else
				{
				    string summary_text = "Main Effects";

                    if (bMainEffect)
                    {
                        #region Separate this out for now for just main effects
                        dBaselineLogLikelihood = item_fit["LogLikelihood"];
                        dBaselinePctCert = item_fit["PctCert"];
                        #endregion
                    }
                    else
						summary_text = string.Format("+ {0} x {1}", AttributeModel.GetAttributeLabel(iAtt1), AttributeModel.GetAttributeLabel(iAtt2));

					// A failed estimate still reports the scenario, with double.Epsilon
					// placeholders for every statistic.
					progress.AddReport(summary_text, lp.NumVariables, double.Epsilon, double.Epsilon, double.Epsilon, double.Epsilon, reportgrid);
				}
			}
		}

		/// <summary>
		/// Utility path for one pair. Each task's design becomes the fixed-utility column plus the
		/// pair's interaction columns, coded from the untouched main-effects design. The two lists
		/// are paired by position, which holds because lstSingleEffect is built one-to-one from
		/// lstMainEffects.
		/// </summary>
		private static void RunScenario(RespondentList<BuildRespondent> lstMainEffects, RespondentList<BuildRespondent> lstSingleEffect, IIndividualUtilities utils, IInteractionSearchProgress progress, int iAtt1, int iAtt2)
		{
            AttributeCodingMethod eAtt1Method = AttributeModel.GetAttributeCodingMethod(iAtt1);
            AttributeCodingMethod eAtt2Method = AttributeModel.GetAttributeCodingMethod(iAtt2);
            if (eAtt1Method == AttributeCodingMethod.Text || eAtt2Method == AttributeCodingMethod.Text) return;
            if (eAtt1Method == AttributeCodingMethod.Piecewise || eAtt2Method == AttributeCodingMethod.Piecewise) return;


			// Gives one "Main Effects" attribute plus one attribute per interaction column, so the
			// temporary model's width matches the concatenated design.
			IAttributeInfo tempmodel = GenerateAttributeTable(AttributeModel, iAtt1, iAtt2);
			ReportGridData reportgrid = new ReportGridData();
            // Locates each attribute's first column in the main-effects design that
            // CodeInteraction multiplies.
            EffectsParameterIndexHelper indexhelper = EffectsParameterIndexHelper.Create(AttributeModel);

			using (var resps = new RespondentList<BuildRespondent>())
			{
				#region Add in the interaction
				using (var wrtr = resps.GetWriter())
				{
					for (int iResp = 0; iResp < lstSingleEffect.Count; iResp++)
					{
						// Cloning keeps the shared one-column list unchanged, so later pairs start
						// from the same base.
						var brResp = lstSingleEffect[iResp].Clone();
						if (brResp.Tasks != null && brResp.Tasks.Length > 0)
						{
							for (int iTask = 0; iTask < brResp.Tasks.Length; iTask++)
							{
								// Tasks are matched by index, so the clone and its main-effects
								// source must have the same task order and row count.
								brResp.Tasks[iTask].X = brResp.Tasks[iTask].X.ConcatColumns(CodeInteraction(indexhelper, lstMainEffects[iResp].Tasks[iTask], iAtt1, iAtt2));
							}
							wrtr.Add(brResp);
						}
					}
				}
				#endregion

				LogitDataProvider lp = new LogitDataProvider(resps, false, tempmodel, new OmittedLevelOption[tempmodel.AttributeCount]);

                double[] point_estimates = null, std_errors = null;
                Dictionary<string, double> item_fit = null;
                string item_fit_warning = null;

				if (Logit.Estimate(lp, LogitProgressAdapter.Create(progress), reportgrid, ref point_estimates, ref std_errors, ref item_fit, ref item_fit_warning) == 0)
				{
				    string summary_text = "Main Effects";

					summary_text = string.Format("+ {0} x {1}", AttributeModel.GetAttributeLabel(iAtt1), AttributeModel.GetAttributeLabel(iAtt2));

                    double dChi2AgainstBaseline = Math.Abs((item_fit["LogLikelihood"] - dBaselineLogLikelihood) * 2.0);
                    // One variable is treated as the fixed-utility column, so the interaction
                    // columns alone set the degrees of freedom; this baseline log-likelihood is
                    // the one-column fit recorded in Search.
                    double dFreedman = (double)(lp.NumVariables - 1);
                    double dPValue = Statistics.ChiSquaredC(dChi2AgainstBaseline, dFreedman);

				    double dPctCertVsBaseline = item_fit["PctCert"] - dBaselinePctCert;
                    progress.AddReport(summary_text, lp.NumVariables, item_fit["LogLikelihood"], dChi2AgainstBaseline, dPValue, dPctCertVsBaseline, reportgrid);
                }
                else
				{
				    string summary_text = "Main Effects";

				    summary_text = string.Format("+ {0} x {1}", AttributeModel.GetAttributeLabel(iAtt1), AttributeModel.GetAttributeLabel(iAtt2));

					progress.AddReport(summary_text, lp.NumVariables, double.Epsilon, double.Epsilon, double.Epsilon, double.Epsilon, reportgrid);
				}
			}
		}


		/// <summary>
		/// Walks the attributes in model order, advancing a cursor by each attribute's effect-coded
		/// parameter count. It copies out the blocks for the two chosen attributes, and everything
		/// after the last attribute becomes the interaction block. With counts 2, 1 and 3 and the
		/// pair (0,2), the first attribute takes [0..1], index 2 is skipped, the second takes
		/// [3..5], and the interactions start at 6.
		/// </summary>
		private static void ParseEffects(double[] adUtilities, int iAtt1, int iAtt2, out double[] adAtt1Utils, out double[] adAtt2Utils, out double[] adInteractions)
		{
			// The baseline has no pair to split, so this helper is for pair scenarios only.
			if (iAtt1 == -1 && iAtt2 == -1) throw new Exception(); // should never happen

			adAtt1Utils = adAtt2Utils = adInteractions = null;

			int iPos = 0;
            for (int iAtt = 0; iAtt < AttributeModel.AttributeCount; iAtt++)
			{
				if (iAtt == iAtt1)
				{
                    adAtt1Utils = new double[AttributeModel.GetCodedParameterCount(iAtt, VariableCodingMethod.EffectCoding, true)];
					for (int i = 0; i < adAtt1Utils.Length; i++)
					{
						adAtt1Utils[i] = adUtilities[iPos++];
					}
				}
				else if (iAtt == iAtt2)
				{
                    adAtt2Utils = new double[AttributeModel.GetCodedParameterCount(iAtt, VariableCodingMethod.EffectCoding, true)];
					for (int i = 0; i < adAtt2Utils.Length; i++)
					{
						adAtt2Utils[i] = adUtilities[iPos++];
					}
				}
                else iPos += AttributeModel.GetCodedParameterCount(iAtt, VariableCodingMethod.EffectCoding, true);
			}

			List<double> lstInteractions = new List<double>();
			while (iPos < adUtilities.Length) lstInteractions.Add(adUtilities[iPos++]);
			adInteractions = lstInteractions.ToArray();
		}

		private static IAttributeInfo GenerateAttributeTable(IAttributeInfo originalmodel, int iAtt1 = -1, int iAtt2 = -1)
		{
			AttributeTable at = new AttributeTable();

			at.AddAttribute("Main Effects", AttributeCodingMethod.CategoricalCoefficients, AttributeRankOrder.Ascending);
			if (iAtt1 != -1 && iAtt2 != -1)
			{
				string[] att1 = null;
				if (originalmodel.GetAttributeCodingMethod(iAtt1) == AttributeCodingMethod.Effect)
					att1 = originalmodel.GetAttributeLevelLabels(iAtt1).Take(originalmodel.GetAttributeLevelCount(iAtt1) - 1).ToArray();
				else
					att1 = new string[] { originalmodel.GetAttributeLabel(iAtt1) };
				string[] att2 = null;
				if (originalmodel.GetAttributeCodingMethod(iAtt2) == AttributeCodingMethod.Effect)
					att2 = originalmodel.GetAttributeLevelLabels(iAtt2).Take(originalmodel.GetAttributeLevelCount(iAtt2) - 1).ToArray();
				else
					att2 = new string[] { originalmodel.GetAttributeLabel(iAtt2) };
				foreach (string att1label in att1)
				{
					foreach (string att2label in att2)
					{
						at.AddAttribute(string.Format("{0} x {1}", att1label, att2label), AttributeCodingMethod.CategoricalCoefficients, AttributeRankOrder.Ascending);
					}
				}
			}
			return at;
		}

		/// <summary>
		/// Builds two parallel lists: one holds the respondents coded with the main-effects design,
		/// and the other holds clones whose tasks each have one column, the utility of each
		/// alternative computed from the respondent's individual utilities.
		/// </summary>
		private static void GenerateRespsWithMainEffects(IIndividualUtilities utils, out RespondentList<BuildRespondent> lstMainEffects, out RespondentList<BuildRespondent> lstSingleEffect)
		{
			#region Main Effect
			lstMainEffects = new RespondentList<BuildRespondent>();
			using (var wrtr = lstMainEffects.GetWriter())
			{
				for (int iResp = 0; iResp < lstResps.Count; iResp++)
				{
					string strSkippedMessage = string.Empty;
                    BuildRespondent brResp = lstResps[iResp].ToBuildResp(AttributeModel, OmittedLevels, VariableCodingMethod.EffectCoding, SummedAttribute, null, 1.0, IncludeScreenerParameter, EstimationMethod.Logit, ref strSkippedMessage);
					if (brResp.Tasks != null && brResp.Tasks.Length > 0)
						wrtr.Add(brResp);
				}
			}
			#endregion

			#region Single effect
			lstSingleEffect = new RespondentList<BuildRespondent>();
			using (var wrtr = lstSingleEffect.GetWriter())
			{
				for (int iResp = 0; iResp < lstMainEffects.Count; iResp++)
				{
					var brResp = lstMainEffects[iResp].Clone();

					// The utility record is read with a source cursor (iStart) that steps over
					// every level of an effect or summed attribute, while the design uses a
					// destination cursor (iStartDestCount) that steps over coded columns.
					UtilityRecord ur = utils.GetRespondent(brResp.ID);
					// The weight vector is as wide as the coded design, so each coded column gets
					// one utility weight.
					double[] ada = new double[brResp.Tasks.First().X.ColumnCount()];

					double[] scale_utilities = null;
					int scale_attrPos = 0;

					int iStart = 0;
					int iStartDest = 0;
					int iStartDestCount = 0;
					for (int iAtt = 0; iAtt < AttributeModel.AttributeCount; iAtt++)
					{
						// The summed attribute takes no weight here. Its utilities are kept
						// separately and added per row below from its coded columns. Its
						// coded columns still advance the destination index by the coding's column
						// count.
						if (SummedAttribute == iAtt) // some kind of summed price or other piecewise term
						{
							// The summed attribute's column position and all of its level
							// utilities are saved for the per-row step below, and its weight in
							// ada stays 0 so the matrix product ignores it.
							scale_attrPos = iStart;
							iStartDest = iStartDestCount;
							scale_utilities = ur.Utilities.Subset(scale_attrPos, AttributeModel.GetAttributeLevelCount(iAtt));
							iStart += AttributeModel.GetAttributeLevelCount(iAtt);

                            // The destination advances by the columns the coding uses: levels
                            // minus one for effect or piecewise coding, and one for linear or
                            // log-linear coding.
                            switch (AttributeModel.GetAttributeCodingMethod(iAtt))
							{
                                case AttributeCodingMethod.Effect:
                                case AttributeCodingMethod.Piecewise:
                                    iStartDestCount += AttributeModel.GetAttributeLevelCount(iAtt) - 1;
                                    break;
                                case AttributeCodingMethod.Linear:
                                case AttributeCodingMethod.LogLinear:
                                    iStartDestCount++;
                                    break;
                                case AttributeCodingMethod.CategoricalCoefficients:
                                    throw new Exception("Summed price cannot use this attribute coding in interaction search.");
							}
						}
                        else if (AttributeModel.GetAttributeCodingMethod(iAtt) == AttributeCodingMethod.Effect)
						{
							// Under effects coding, the first levels-minus-one utilities are the
							// weights, and the last level's utility is skipped. When the level
							// utilities sum to zero, the last level's -1 codes reproduce its
							// utility.
							for (int iLevel = 0; iLevel < AttributeModel.GetAttributeLevelCount(iAtt) - 1; iLevel++)
							{
								ada[iStartDestCount++] = ur.Utilities[iStart++];
							}
							iStart++;
						}
                        else if (AttributeModel.GetAttributeCodingMethod(iAtt) != AttributeCodingMethod.Text)// skip all text parameters
						{
							ada[iStartDestCount++] = ur.Utilities[iStart++];
						}
					}

					// The screener utility is taken as the record's last value and goes in the
					// design's last column.
					if (IncludeScreenerParameter)
						ada[ada.Length - 1] = ur.Utilities.Last();

					for (int iTask = 0; iTask < brResp.Tasks.Length; iTask++)
					{
						var tsk = brResp.Tasks[iTask];

						// Row utilities from every attribute except the summed one, whose weights
						// are 0.
						double[] utils2 = tsk.X.Multiply(ada);

						if (SummedAttribute != -1)
						{
							switch (AttributeModel.GetAttributeCodingMethod(SummedAttribute))
							{
                                // Effect-coded summed attribute: the row's coded columns are
                                // multiplied by the saved level utilities, the same way the matrix
                                // product handles other attributes.
                                case AttributeCodingMethod.Effect:
									for (int iRow = 0; iRow < tsk.X.RowCount(); iRow++)
									{
										for (int iLevel = 0; iLevel < AttributeModel.GetAttributeLevelCount(SummedAttribute) - 1; iLevel++)
											utils2[iRow] += tsk.X[iRow][iStartDest + iLevel] * scale_utilities[iLevel];
									}
									break;
                                // Piecewise: summing the row's segment columns recovers the
                                // rescaled value (see CodePiecewiseTerms). ToLevelCode places it
                                // among the rescaled level values, and ToLevelValue reads the
                                // matching utility from scale_utilities.
                                case AttributeCodingMethod.Piecewise:
									double[] piecewiseTerms = AttributeModel.GetAttributeLevelValues(SummedAttribute, false).Select(v => RescalePiecewiseTerm(SummedAttribute, v)).ToArray();
									for (int iRow = 0; iRow < tsk.X.RowCount(); iRow++)
									{
										double d = tsk.X[iRow].Subset(iStartDest, AttributeModel.GetAttributeLevelCount(SummedAttribute) - 1).Sum();
										double d2 = LevelValues.ToLevelCode(d, piecewiseTerms);
										utils2[iRow] += LevelValues.ToLevelValue(d2, scale_utilities);
									}
									break;
                                // Linear and log-linear codes are matched against the level values
                                // coded the same way, so a row's code can be mapped back to a
                                // level position and utility.
                                case AttributeCodingMethod.Linear:
		                            double[] linearTerms = AttributeModel.GetAttributeLevelValues(SummedAttribute, false).Select(v=>CodeLinearLevel(SummedAttribute, v)).ToArray();
		                            for (int iRow = 0; iRow < tsk.X.RowCount(); iRow++)
		                            {
			                            double d = LevelValues.ToLevelCode(tsk.X[iRow][iStartDest], linearTerms);
			                            utils2[iRow] += LevelValues.ToLevelValue(d, scale_utilities);
		                            }
		                            break;
                                case AttributeCodingMethod.LogLinear:
		                            double[] logLinearTerms = AttributeModel.GetAttributeLevelValues(SummedAttribute, false).Select(v=>CodeLogLinearLevel(SummedAttribute, v)).ToArray();
		                            for (int iRow = 0; iRow < tsk.X.RowCount(); iRow++)
		                            {
			                            double d = LevelValues.ToLevelCode(tsk.X[iRow][iStartDest], logLinearTerms);
			                            utils2[iRow] += LevelValues.ToLevelValue(d, scale_utilities);
		                            }
		                            break;
							}
						}

						// The task's design is replaced by a single column of the computed
						// utilities.
						tsk.X = CollectionExtensions.AllocateMatrix<double>(tsk.X.RowCount(), 1);

						for (int i = 0; i < tsk.X.RowCount(); i++)
							tsk.X[i][0] = utils2[i];
					}
					wrtr.Add(brResp);
				}
			}
			#endregion
		}

        /// <summary>
        /// Builds n1 x n2 product columns from the main-effects design, with an effect-coded
        /// attribute giving levels minus one columns and any other coding giving one. Columns run
        /// with the first attribute's index outer, matching GenerateAttributeTable's labels: for n1
        /// = 2 and n2 = 3, column 4 is x1[1] x x2[1].
        /// </summary>
        private static double[][] CodeInteraction(EffectsParameterIndexHelper indexhelper, BuildRespondent.Task task, int iAtt1, int iAtt2)
        {
            int n1 = 1;
            if (AttributeModel.GetAttributeCodingMethod(iAtt1) == AttributeCodingMethod.Effect)
                n1 = AttributeModel.GetAttributeLevelCount(iAtt1) - 1;
            int n2 = 1;
            if (AttributeModel.GetAttributeCodingMethod(iAtt2) == AttributeCodingMethod.Effect)
                n2 = AttributeModel.GetAttributeLevelCount(iAtt2) - 1;
            
            double[][] ret = CollectionExtensions.AllocateMatrix<double>(task.X.RowCount(), n1 * n2);

            int iStart1 = indexhelper.GetIndex(iAtt1, 0);
            int iStart2 = indexhelper.GetIndex(iAtt2, 0);
            for (int iRow = 0; iRow < ret.RowCount(); iRow++)
            {
                int iCol1 = 0;
                for (int i1 = 0; i1 < n1; i1++)
                {
                    for (int i2 = 0; i2 < n2; i2++, iCol1++)
                    {
                        ret[iRow][iCol1] = task.X[iRow][iStart1 + i1] * task.X[iRow][iStart2 + i2];
                    }
                }
            }

            return ret;
        }

        
        /// <summary>
        /// Maps a level from [min, max] onto [-1, 1]: with min 10 and max 30, a level of 20 gives 0
        /// and a level of 30 gives 1. Zero is returned as zero before the range check, and any
        /// other value outside the range throws.
        /// </summary>
        private static double CodeLinearLevel(int att, double level)
        {
            if (level == 0.0) return 0.0;
            double d = level;

            int levcount = AttributeModel.GetAttributeLevelCount(att);
            double dmin = AttributeModel.GetAttributeLevelValues(att, false).Min();
            double dmax = AttributeModel.GetAttributeLevelValues(att, false).Max();

            // Check for extrapolation
            if (d < dmin || d > dmax)
                throw new Exception(string.Format("There is an extrapolated value of {0:F2} for attribute {1}.", d, att + 1));

            d = 2 * (d - dmin) / (dmax - dmin) - 1;
            return d;
        }

        /// <summary>
        /// Centres the log of the level on the mean of log min and log max: with min 1 and max 100,
        /// a level of 10 gives ln 10 - ln 100 / 2 = 0. Zero returns 0 first; any other non-positive
        /// input, or a non-positive min or max, throws.
        /// </summary>
        private static double CodeLogLinearLevel(int att, double level)
        {
            if (level == 0.0) return 0.0;
            double d = level;

            AttributeModel.GetAttributeLevelCount(att);
            double dmin = AttributeModel.GetAttributeLevelValues(att, false).Min();
            double dmax = AttributeModel.GetAttributeLevelValues(att, false).Max();
            if (d <= 0.0 || dmin <= 0.0 || dmax <= 0.0) 
                throw new Exception("A value specified for a log-linear attribute is less than or equal to zero, which cannot be evaluated.");
            if (d < dmin || d > dmax)
                throw new Exception(string.Format("There is an extrapolated value of {0:F2} for attribute {1}.", d, att + 1));

            d = Math.Log(d) - (Math.Log(dmax) + Math.Log(dmin)) / 2.0;
            return d;
        }

        /// <summary>
        /// Maps [min, max] onto [-(levels-1), levels-1]: with 4 levels from 100 to 400, a value of
        /// 250 gives 2 x 150 x 3 / 300 - 3 = 0, and a value of 400 gives 3.
        /// </summary>
        private static double RescalePiecewiseTerm(int att, double value)
        {
            double fmax = AttributeModel.GetAttributeLevelCount(att) - 1;
            double dmin = AttributeModel.GetAttributeLevelValues(att, false).Min();
            double dmax = AttributeModel.GetAttributeLevelValues(att, false).Max();
            return (2 * (value - dmin)) * fmax / (dmax - dmin) - fmax;
        }

        /// <summary>
        /// Splits a rescaled value into segment columns whose sum equals that value. With rescaled
        /// levels -3, -1, 1, 3 and a value of 0, the columns are [-1, 1, 0]. The first column is
        /// capped at the next level, later columns hold each segment's span up to the value, and
        /// the loop stops at the first level above the value.
        /// </summary>
        private static IEnumerable<double> CodePiecewiseTerms(int att, double value)
        {
            int cnt = AttributeModel.GetAttributeLevelCount(att);
            double[] levels = AttributeModel.GetAttributeLevelValues(att, false).Select(v => RescalePiecewiseTerm(att, v)).ToArray();
            double level = RescalePiecewiseTerm(att, value);

            if (level < levels.Min()) throw new Exception(string.Format("A value of {0:F2} was specified for a piecewise attribute.  The minimum value is {1:F2}.",
                value, AttributeModel.GetAttributeLevelValues(att, false).Min()));
            if (level > levels.Max()) throw new Exception(string.Format("There is an extrapolated value of {0:F2} for attribute {1}.", level, att + 1));

            int cols = cnt - 1;
            double[] adlevels = new double[cols];
            for (int i = 0; i < cols; i++)
            {
                if (level < levels[i]) break;
                adlevels[i] = Math.Min(level, levels[i + 1]);
                if (i > 0) adlevels[i] -= levels[i];
            }
            return adlevels;
        }

		/// <summary>
		/// Presents a respondent list and a model to Logit.Estimate, with fixed settings: step 1,
		/// at most 100 iterations, convergence at 0.00001, standard report detail and no
		/// constraints.
		/// </summary>
		private class LogitDataProvider : ILogitDataProvider, ILogitSettings
		{
			private IAttributeInfo model;
			private RespondentList<BuildRespondent> lstResps;
			
			public LogitDataProvider(RespondentList<BuildRespondent> resps, bool bIncludeScreener, IAttributeInfo model, IEnumerable<OmittedLevelOption> omittedlevels)
			{
				lstResps = resps;
                IncludeScreenerParameter = bIncludeScreener;
                this.model = model;
                OmittedLevels = omittedlevels.ToArray();
			    // One extra variable is counted for each non-text ascending attribute whose
			    // omitted-level option is WorstLevelsOmitted. The option array is indexed by
			    // attribute, so it must have at least AttributeCount entries.
			    int num_variables = this.model.GetCodedParameterCount(VariableCodingMethod.EffectCoding, false, false);
                for (int iAtt = 0; iAtt < this.model.AttributeCount; iAtt++ )
                {
                    if (this.model.GetAttributeCodingMethod(iAtt) != AttributeCodingMethod.Text &&
                        this.model.GetAttributeRankOrder(iAtt) == AttributeRankOrder.Ascending &&
                        OmittedLevels.ToArray()[iAtt] == OmittedLevelOption.WorstLevelsOmitted)
                        num_variables++;
                }
                if (bIncludeScreener) num_variables += 1;
                NumVariables = num_variables;
            }

		    public IAttributeInfo AttributeInfo
		    {
		        get
		        {
                    return this.model;
                }
		    }

            public IEnumerable<OmittedLevelOption> OmittedLevels { get; private set; }
		    public int NumVariables { get; private set; }
		    public bool IncludeScreenerParameter { get; private set; }
		    public int SummedAttribute { get; private set; }

            public int NumRespondents
            {
                get { return lstResps.Count; }
            }

            public BuildRespondent GetRespondent(int idx)
            {
                return lstResps[idx];
            }

            public LogitReportDetail ReportDetail
            {
                get
                {
                    return LogitReportDetail.Standard;
                }
            }

            public double StepValue
            {
                get
                {
                    return 1;
                }
            }

            public int MaxIterations
            {
                get
                {
                    return 100;
                }
            }

            public double ConvergenceLimit
            {
                get
                {
                    return 0.00001;
                }
            }

            public IEnumerable<Constraint> Constraints
            {
                get
                {
                    return null;
                }
            }
		}

		/// <summary>
		/// Lets Logit.Estimate report progress, messages and cancellation through the search's
		/// progress sink. It is built only through Create so the sink is always set. HideProgress
		/// forwards nothing, so the caller keeps control of when progress is hidden.
		/// </summary>
		private class LogitProgressAdapter : ILogitProgress
		{
			private IInteractionSearchProgress progress;

			public static LogitProgressAdapter Create(IInteractionSearchProgress progress)
			{
				return new LogitProgressAdapter
				{
					progress = progress
				};
			}

			private LogitProgressAdapter()
			{
			}

			public void ShowProgress()
			{
				progress.ShowProgress();
			}

			public void AddMessage(string strText, double dProgress)
			{
				progress.AddMessage(strText, dProgress);
			}

			public bool CheckForCancel()
			{
				return progress.CheckForCancel();
			}

			public void HideProgress()
			{
				// we don't have anything to do in this instance
			}
		}
	}
}
