/*
 * Converts one ACBC respondent into the coded design that the Bayesian estimator consumes.
 * ToBuildResp stores its settings and the respondent in static fields, then copies the ID, weight,
 * demographics and included levels. It codes each prior row into constraints and dispatches each
 * task by type to CodeBYOTasks, CodeScreenerTasks or CodeStandardTasks. Each concept row these
 * builders produce has main effects and interaction products first, then a zero column for each
 * attribute that needs the extra BYO parameter, then an optional screener column. CodeBYOConcept
 * and CodeBYOBoundary build the rows for BYO pairs, and the level and piecewise coders turn levels
 * or values into numeric terms while adding extrapolation warnings to a shared list. Because the
 * helpers read the static fields rather than parameters, ToBuildResp must set every field before
 * any coding starts, and it returns the warnings through the ref string at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data;

namespace BRASATEC.Analysis.ACBC
{
    /// <summary>
    /// Provides methods to convert an ACBC project into the form that the 
    /// Bayesian estimator needs.
    /// </summary>
    public static class BuildExtensions
    {
        /// <summary>
		/// Translates a <see cref="Respondent" />, which contains BRASATEC's internal
		/// representation of a respondent, into a <see cref="BuildRespondent" />,
		/// which contains an external representation of a respondent that can be passed
		/// to the Bayesian HB algorithm.
		/// </summary>
		public static BuildRespondent ToBuildResp(this Respondent resp, IAttributeInfo attinfo,
            IEnumerable<OmittedLevelOption> omissions, VariableCodingMethod coding, int summedattribute,
            IEnumerable<int> byoexcludedattributes, double byoexcludedleveltaskweight,
            bool includescreenerparameter, EstimationMethod estimationmethod, ref string warnings)
		{
			// Set the static fields.
			AttributeInfo = attinfo;
			// Every helper below reads these fields instead of taking parameters, so they must all
			// be set before any task is coded; each call overwrites whatever the previous call
			// left.
			lstOmissions = omissions.ToList();
			enumVarCoding = coding;
			iSummedAttribute = summedattribute;
			// A null list clears the previous call's exclusions instead of leaving them in place;
			// a non-null sequence is copied into a new list.
			if (byoexcludedattributes != null)
				lstBYOExcludedAttributes = byoexcludedattributes.ToList();
			else lstBYOExcludedAttributes.Clear();
			dBYOExcludedLevelTaskWeight = byoexcludedleveltaskweight;
			bIncludeScreener = includescreenerparameter;
			enumEstMethod = estimationmethod;

			// The parameter total is the coded main-effect and interaction columns, plus one per
			// attribute needing the extra BYO parameter, plus the screener. For example, 20 coded
			// columns, two such attributes and a screener give 23 columns. CodeBYOBoundary repeats
			// this count, and the screener threshold row is sized from it.
			int iCount = AttributeInfo.GetCodedParameterCount(enumVarCoding, false, false);
			for (int i = 0; i < AttributeInfo.AttributeCount; i++)
				if (RequiresExtraBYOParameter(i)) iCount++;
			if (bIncludeScreener) iCount++;
			iParameterCount = iCount;
			// Warnings from the level coders accumulate here during this call and are joined into
			// the ref string at the end.
			lstWarnings.Clear();

			// Save the respondent.
			oRespondent = resp;

			// Copy the ID, weight, and demographics.
			BuildRespondent o = new BuildRespondent();
			o.ID = resp.ID.Copy();
			o.Weight = resp.Weight;
			// Clone gives the output its own demographics array; without demographics the field is
			// left unset.
			if (resp.Demographics != null)
				o.Demographics = (double[])resp.Demographics.Clone();

			// Copy the levels.
			if (resp.IncludedLevels == null) throw new Exception("The included levels are null");
			// resp.IncludedLevels holds one flag per level of every attribute, in attribute order.
			// The output keeps only non-summed-term attributes, but iResponseCounter still steps
			// past summed-term levels. With attributes of 3, 2 (summed term) and 4 levels, input
			// flags 0-2 and 5-8 are kept and flags 3-4 are skipped.
			var lstLevels = new List<bool>();
			int iResponseCounter = 0;
			for (int i = 0; i < AttributeInfo.AttributeCount; i++)
			{
				if (AttributeInfo.GetAttributeCodingMethod(i) != AttributeCodingMethod.SummedTerm)
					for (int j = 0; j < AttributeInfo.GetAttributeLevelCount(i); j++)
						lstLevels.Add(resp.IncludedLevels[iResponseCounter++]);
				else iResponseCounter += AttributeInfo.GetAttributeLevelCount(i);
			}
			o.IncludedLevels = lstLevels.ToArray();

			// Code the priors.
			if (resp.Priors != null)
			{
				// Each prior row can code into several constraints; all of them are concatenated
				// in row order.
				var c = new List<Constraint>();
				for (int i = 0; i < resp.Priors.RowCount(); i++)
					c.AddRange(Constraint.Code(resp.Priors[i], attinfo, coding, summedattribute));
				o.Constraints = c.ToArray();
			}

			// Code the tasks.  We can't use the same methods as for the standard CBC data
			// because the design matrix has a different number of parameters (and possibly
			// a different parameter definition).
			var lstTasks = new List<BuildRespondent.Task>();
			foreach (Task t in resp.Tasks)
			{
				// A task whose type matches none of these cases adds nothing.
				switch (t.Type)
				{
					case TaskType.BYO:
						lstTasks.AddRange(CodeBYOTasks(t, resp.IncrementalLevelValues));
						break;
					case TaskType.Screener:
						lstTasks.AddRange(CodeScreenerTasks(t));
						break;
					case TaskType.Standard:
						lstTasks.AddRange(CodeStandardTasks(t));
						break;
				}
			}

			// Account for missing levels--add choice tasks that indicate that those
			// levels are less desirable than the most desirable level in the BYO tasks.
			int iAttributeCount = attinfo.AttributeCount;
			// Counts only the attributes other than the summed one, so the test below holds when
			// the BYO-excluded list has as many entries as there are such attributes; the list is
			// compared by count only.
			if (iSummedAttribute != -1) iAttributeCount--;
			// Without any BYO task, or with every attribute excluded from BYO coding, the boundary
			// pairs come from CodeMissingLevelTasks; otherwise CodeBYOTasks adds them per
			// attribute.
			if (resp.Tasks.Count(t => t.Type == TaskType.BYO) == 0 ||
				lstBYOExcludedAttributes.Count == iAttributeCount)
				lstTasks.AddRange(CodeMissingLevelTasks());
			
			// Null entries are dropped before the tasks are stored. The warnings are joined with
			// newlines, which gives an empty string when no helper added any.
			o.Tasks = lstTasks.Where(t => t != null).ToArray();
			warnings = String.Join("\n", lstWarnings.ToArray());
			return o;
		}

		/// <summary>
		/// Returns true when the respondent included none of att's levels, and also for any
		/// summed-term attribute. The offset into oRespondent.IncludedLevels is the sum of the
		/// level counts of all earlier attributes; with 3 and 4 levels before it, att 2 reads from
		/// flag 7 onward. Any earlier CategoricalCoefficients attribute throws.
		/// </summary>
		private static bool MissingAllLevels(int att)
		{
			int iIndex = 0;
			for (int i = 0; i < att; i++)
			{
				switch (AttributeInfo.GetAttributeCodingMethod(i))
				{
					case AttributeCodingMethod.CategoricalDummy:
					case AttributeCodingMethod.Linear:
					case AttributeCodingMethod.LogLinear:
					case AttributeCodingMethod.Piecewise:
					case AttributeCodingMethod.SummedTerm:
						iIndex += AttributeInfo.GetAttributeLevelCount(i);
						break;
					case AttributeCodingMethod.CategoricalCoefficients:
						throw new Exception("This feature is not available.");
				}
			}
			if (AttributeInfo.GetAttributeCodingMethod(att) == AttributeCodingMethod.SummedTerm)
			    return true;
			for (int i = 0; i < AttributeInfo.GetAttributeLevelCount(att); i++)
				if (oRespondent.IncludedLevels[iIndex + i]) return false;
			return true;
		}

		/// <summary>
		/// Returns the coded term for a linear attribute. For an ordinary attribute, level is a
		/// one-based level number whose value is looked up; for the summed attribute, level is
		/// already the raw value. A value outside the defined range is kept but adds a warning.
		/// </summary>
		private static double CodeLinearLevel(int att, double level)
		{
			// A level of 0 means the attribute is unset in this concept and codes as 0 without any
			// lookup.
			if (level == 0.0) return 0.0;
			double dValue = level;
			// Adding 0.1 before Convert.ToInt32 rounds to the nearest whole level, so a level of
			// 3.0 reads index 2 of the level values.
			if (att != iSummedAttribute)
				dValue = AttributeInfo.GetAttributeLevelValue(att, Convert.ToInt32(level + 0.1) - 1, false);
			int iLevelCount = AttributeInfo.GetAttributeLevelCount(att);
			double dMinimumValue = AttributeInfo.GetAttributeLevelValues(att, false).Min();
			double dMaximumValue = AttributeInfo.GetAttributeLevelValues(att, false).Max();
			if (dValue < dMinimumValue || dValue > dMaximumValue)
				lstWarnings.Add(String.Format("Warning: Respondent '{0}' has an extrapolated value of {1:F2} for attribute {2}.",
					oRespondent.ID, dValue, att + 1));
			// Monotone regression maps the level range onto 0..8. Otherwise only the summed
			// attribute is rescaled, onto -1..1, and ordinary attributes keep their raw value.
			// With values 10..30, a value of 20 gives 4 under monotone regression and 0 for the
			// summed attribute.
			if (enumEstMethod == EstimationMethod.MonotoneRegression)
				dValue = 8.0 * (dValue - dMinimumValue) / (dMaximumValue - dMinimumValue);
			else if (att == iSummedAttribute)
				dValue = 2.0 * (dValue - dMinimumValue) / (dMaximumValue - dMinimumValue) - 1.0;
			return dValue;
		}

		/// <summary>
		/// Log-linear form of CodeLinearLevel: it uses the same lookup and warning, but builds the
		/// term from natural logs, so every value involved must be positive.
		/// </summary>
		private static double CodeLogLinearLevel(int att, double level)
		{
			if (level == 0.0) return 0.0;
			double dValue = level;
			if (att != iSummedAttribute)
				dValue = AttributeInfo.GetAttributeLevelValue(att, Convert.ToInt32(level + 0.1) - 1, false);
			int iLevelCount = AttributeInfo.GetAttributeLevelCount(att);
			double dMinimumValue = AttributeInfo.GetAttributeLevelValues(att, false).Min();
			double dMaximumValue = AttributeInfo.GetAttributeLevelValues(att, false).Max();
			// Level 0 has already returned 0, so this test applies only to real values. It also
			// rejects any attribute whose smallest or largest level value is not positive.
			if (dValue <= 0.0 || dMinimumValue <= 0.0 || dMaximumValue <= 0.0)
				throw new Exception("A value specified for a log-linear attribute is less than or equal to zero, " +
					"which cannot be evaluated.");
			if (dValue < dMinimumValue || dValue > dMaximumValue)
				lstWarnings.Add(String.Format("Warning: Respondent '{0}' has an extrapolated value of {1:F2} for attribute {2}.",
					oRespondent.ID, dValue, att + 1));
			// Monotone regression maps the log values onto 0..8. Otherwise the log is centred on
			// the mean of the two log bounds. With bounds 1 and 100, a value of 10 gives ln 10 -
			// ln 100 / 2 = 0, and a value of 100 gives about 2.30.
			if (enumEstMethod == EstimationMethod.MonotoneRegression)
				dValue = 8.0 * (Math.Log(dValue) - Math.Log(dMinimumValue)) / (Math.Log(dMaximumValue) - Math.Log(dMinimumValue));
			else dValue = Math.Log(dValue) - (Math.Log(dMaximumValue) + Math.Log(dMinimumValue)) / 2.0;
			return dValue;
		}

		/// <summary>
		/// Rescales a value for a piecewise linear attribute.
		/// </summary>
		/// <returns>
		/// The rescaled value.
		/// </returns>
		private static double RescalePiecewiseTerm(int att, double value)
		{
			// Maps the level range linearly onto -(n-1)..(n-1), where n is the level count, so
			// each gap between evenly spaced levels spans 2 units. With levels 10, 20 and 30, the
			// values 10, 20 and 30 become -2, 0 and 2.
			double dSegment = ((double)AttributeInfo.GetAttributeLevelCount(att) - 1.0);
			double dMinimum = AttributeInfo.GetAttributeLevelValues(att, false).Min();
			double dMaximum = AttributeInfo.GetAttributeLevelValues(att, false).Max();
			return 2.0 * (value - dMinimum) * dSegment / (dMaximum - dMinimum) - dSegment;
		}

		/// <summary>
		/// Codes a value for a piecewise linear attribute as the sum of a set of piecewise linear
		/// segments.
		/// </summary>
		/// <param name="att">The number of the attribute.</param>
		/// <param name="value">The value to code.</param>
		/// <returns>A set of parameters representing the value.</returns>
		private static IEnumerable<double> CodePiecewiseTerms(int att, double value)
		{
			// The level values and the value are both rescaled first, so the segment boundaries
			// and the coded terms share one scale. The segment walk below treats the rescaled
			// level values as ascending.
			int iLevelCount = AttributeInfo.GetAttributeLevelCount(att);
			double[] adLevelValues
				= AttributeInfo.GetAttributeLevelValues(att, false).Select(v => RescalePiecewiseTerm(att, v)).ToArray();
			double dValue = RescalePiecewiseTerm(att, value);
			// A value below the lowest level throws. A value above the highest level only warns,
			// because the last segment below is uncapped and absorbs it.
			if (dValue < adLevelValues.Min())
				throw new Exception(String.Format("A value of {0:F2} was specified for a piecewise attribute.  " +
					"The minimum value is {1:F2}.", value, AttributeInfo.GetAttributeLevelValues(att, false).Min()));
			if (dValue > adLevelValues.Max())
				lstWarnings.Add(String.Format("Warning: Respondent '{0}' has an extrapolated value of {1:F2} for attribute {2}.",
					oRespondent.ID, value, att + 1));
			// Segment 0 holds the value capped at the second level, not a difference. Each later
			// segment holds how far the value passes its starting level, capped at the next level
			// except for the last segment. Segments beyond the value stay 0. With rescaled levels
			// -2, 0 and 2, a rescaled 1 codes as [0, 1], and -1 codes as [-1, 0] because the loop
			// stops at segment 1.
			int iSegmentCount = iLevelCount - 1;
			var adValues = new double[iSegmentCount];
			for (int i = 0; i < iSegmentCount; i++)
			{
				if (dValue < adLevelValues[i]) break;
				adValues[i] = (i == iSegmentCount - 1) ? dValue : Math.Min(dValue, adLevelValues[i + 1]);
				if (i > 0) adValues[i] -= adLevelValues[i];
			}
			return adValues;
		}

		/// <summary>
		/// True for an attribute that is not summed-term, is ranked best-high, and has the
		/// WorstLevelsOmitted option. Each such attribute gets one extra column, in attribute
		/// order, after the main effects and interactions. lstOmissions must hold an entry for
		/// every attribute index.
		/// </summary>
		private static bool RequiresExtraBYOParameter(int att)
		{
			return AttributeInfo.GetAttributeCodingMethod(att) != AttributeCodingMethod.SummedTerm &&
				AttributeInfo.GetAttributeRankOrder(att) == AttributeRankOrder.BestHigh &&
				lstOmissions[att] == OmittedLevelOption.WorstLevelsOmitted;
		}

		/// <summary>
		/// Codes a BYO task into the set of coded tasks that can be
		/// passed to the build function.
		/// </summary>
		private static IEnumerable<BuildRespondent.Task> CodeBYOTasks(Task task, double[][] aadIncrementalLevelValues)
		{
			// For each usable attribute that is set in the built concept, adds a choice among the
			// respondent's included levels. When the attribute needs the extra parameter, it also
			// adds pairs that compare each level with the boundary row. The alternatives differ
			// only in this attribute and, if there is one, the summed attribute, whose value
			// follows the level through the incremental values.
			var lstTasks = new List<BuildRespondent.Task>();
			var lstIncluded = new List<double>();
			var lstExcluded = new List<double>();

			int iAttributeCount = AttributeInfo.AttributeCount;
			bool[] abValid = new bool[iAttributeCount];
			abValid.Initialize(true);
			// These steps clear the attributes that cannot vary here: the summed attribute,
			// summed-term attributes, attributes with no included level, and attributes on the
			// BYO-excluded list.
			if (iSummedAttribute != -1) abValid[iSummedAttribute] = false;
			for (int i = 0; i < iAttributeCount; i++)
				if (AttributeInfo.GetAttributeCodingMethod(i) == AttributeCodingMethod.SummedTerm) abValid[i] = false;
			for (int i = 0; i < iAttributeCount; i++)
				if (MissingAllLevels(i)) abValid[i] = false;
			foreach (int i in lstBYOExcludedAttributes) abValid[i] = false;

			// Generate all the concepts for each task.
			for (int att = 0; att < iAttributeCount; att++)
			{
				// Only row 0 of a BYO task is read. It is the built concept, with one-based level
				// numbers; a value of 0 means the attribute was left unset, and then the attribute
				// produces no task.
				if (abValid[att] && task[0, att] != 0)
				{
					// The base summed value is the built total minus the increment of the chosen
					// level; CodeBYOConcept then adds back each alternative's own increment. With
					// a total of 500 and a chosen increment of 100, the base is 400, and a level
					// whose increment is 50 codes a total of 450. Without incremental values the
					// base is the full total.
					double dExcludedLevelValue = 0.0;
					if (iSummedAttribute >= 0)
						dExcludedLevelValue = task[0, iSummedAttribute] - (aadIncrementalLevelValues != null ?
						aadIncrementalLevelValues[att][Convert.ToInt32(task[0, att] - 0.9)] : 0);
					// Check whether the utility might go out of bounds, and if so,
					// reset the value.
					if (iSummedAttribute != -1 && aadIncrementalLevelValues != null)
					{
						// For a log-linear or piecewise summed attribute, the base may be reset.
						// If the built total plus this attribute's smallest increment falls below
						// the summed attribute's first level value, the base becomes that first
						// value minus the smallest increment. The lowest reachable total then
						// equals the first level value. With a first value of 100, a smallest
						// increment of -20 and a total of 70, the base becomes 120.
						// CodePiecewiseTerms throws below the minimum, and CodeLogLinearLevel
						// throws at or below zero.
						if (AttributeInfo.GetAttributeCodingMethod(iSummedAttribute) == AttributeCodingMethod.LogLinear ||
							AttributeInfo.GetAttributeCodingMethod(iSummedAttribute) == AttributeCodingMethod.Piecewise)
						{
							double dReference = task[0, iSummedAttribute];
							double dIncrementalValueToCheck = aadIncrementalLevelValues[att][0];
							for (int i = 1; i < AttributeInfo.GetAttributeLevelCount(att); i++)
								dIncrementalValueToCheck
									= Math.Min(aadIncrementalLevelValues[att][i], dIncrementalValueToCheck);
							if (dReference + dIncrementalValueToCheck <
								AttributeInfo.GetAttributeLevelValue(iSummedAttribute, 0, false))
								dExcludedLevelValue
									+= AttributeInfo.GetAttributeLevelValue(iSummedAttribute, 0, false)
									- (dExcludedLevelValue + dIncrementalValueToCheck);
						}
					}

					// Generate the tasks.
					if (RequiresExtraBYOParameter(att))
					{
						// The BYO excluded level parameter is used, so we need 2 questions
						// for each level that wasn't explicitly removed by the respondent.
						GetBYOIncludedLevels(att, ref lstIncluded, ref lstExcluded);

						// This is a choice task over the included levels only. The chosen level,
						// task value minus 1 compared with the zero-based index, gets a response
						// of 1 and the others get 0.
						var adX = new List<double[]>();
						var adY = new List<double>();
						foreach (int level in lstIncluded)
						{
							adX.Add(CodeBYOConcept(att, level, dExcludedLevelValue, aadIncrementalLevelValues).ToArray());
							adY.Add((task[0, att] - 1.0 == level) ? 1.0 : 0.0);
						}
						lstTasks.Add(new BuildRespondent.Task() { Type = task.Type, X = adX.ToArray(), Y = adY.ToArray() });

						// Now code, for each included level, the boundary condition indicating
						// that the excluded level is as good as or better than the included level.
						for (int i = 0; i < lstExcluded.Count; i++)
						{
							// ToArray copied adX into the previous task, so clearing and refilling
							// the list leaves tasks already added unchanged.
							adX.Clear();
							adX.Add(CodeBYOBoundary(att).ToArray());
							adX.Add(CodeBYOConcept(att, lstExcluded[i], dExcludedLevelValue, aadIncrementalLevelValues).ToArray());
							// The boundary is preferred over the excluded level, and the
							// configured weight is used as its response.
							lstTasks.Add(new BuildRespondent.Task() { Type = task.Type, X = adX.ToArray(), Y = new double[] { dBYOExcludedLevelTaskWeight, 0.0 } });
						}
						for (int i = 0; i < lstIncluded.Count; i++)
						{
							adX.Clear();
							adX.Add(CodeBYOBoundary(att).ToArray());
							adX.Add(CodeBYOConcept(att, lstIncluded[i], dExcludedLevelValue, aadIncrementalLevelValues).ToArray());
							// Here the included level is preferred over the boundary row, with a
							// response of 1.
							lstTasks.Add(new BuildRespondent.Task() { Type = task.Type, X = adX.ToArray(), Y = new double[] { 0.0, 1.0 } });
						}
					}
					else
					{
						// An attribute without the extra parameter gets only the choice task among
						// its included levels.
						GetBYOIncludedLevels(att, ref lstIncluded, ref lstExcluded);

						var adX = new List<double[]>();
						var adY = new List<double>();
						foreach (int level in lstIncluded)
						{
							adX.Add(CodeBYOConcept(att, level, dExcludedLevelValue, aadIncrementalLevelValues).ToArray());
							adY.Add((task[0, att] - 1.0 == level) ? 1.0 : 0.0);
						}
						lstTasks.Add(new BuildRespondent.Task() { Type = task.Type, X = adX.ToArray(), Y = adY.ToArray() });
					}
				}
			}
			return lstTasks;
		}

		/// <summary>
		/// Fills lstIncluded and lstExcluded with att's zero-based level indices, as doubles. It
		/// reads the respondent's flags at an offset equal to the level counts of all earlier
		/// attributes, summed-term ones included. Both lists are cleared first, so callers can
		/// reuse them across attributes.
		/// </summary>
		private static void GetBYOIncludedLevels(int att, ref List<double> lstIncluded, ref List<double> lstExcluded)
		{
			int iIndex = 0;
			for (int i = 0; i < att; i++)
				iIndex += AttributeInfo.GetAttributeLevelCount(i);
			lstIncluded.Clear();
			lstExcluded.Clear();
			for (int i = 0; i < AttributeInfo.GetAttributeLevelCount(att); i++)
			{
				if (oRespondent.IncludedLevels[iIndex++]) lstIncluded.Add((double)i);
				else lstExcluded.Add((double)i);
			}
		}

		/// <summary>
		/// Codes one BYO alternative in which att is at the zero-based level and, if there is one,
		/// the summed attribute is at totalvalue plus that level's increment. Every other attribute
		/// adds zeros of its usual width. Summed-term attributes match no case and add no columns.
		/// </summary>
		private static IEnumerable<double> CodeBYOConcept(int att, double level, double totalvalue,
			double[][] aadIncrementalLevelValues)
		{
			var adConcept = new List<double>();

			// Code all the terms in the task.
			for (int c = 0; c < AttributeInfo.AttributeCount; c++)
			{
				switch (AttributeInfo.GetAttributeCodingMethod(c))
				{
					case AttributeCodingMethod.CategoricalDummy:
						// Categorical coding takes the zero-based level directly. A categorical
						// summed attribute throws, since it has only a value and not a level here.
						if (c == att)
							adConcept.AddRange(VariableCoder.Code(enumVarCoding, AttributeInfo.GetAttributeLevelCount(c),
								Convert.ToInt32(level + 0.1)).Select(i => (double)i));
						else
						{
							if (c == iSummedAttribute)
								throw new Exception("This feature is not available.");
							adConcept.AddRange(new double[VariableCoder.GetCodedVariableLength(enumVarCoding,
								AttributeInfo.GetAttributeLevelCount(c))]);
						}
						break;
					case AttributeCodingMethod.Linear:
						// CodeLinearLevel expects a one-based level number for ordinary
						// attributes, hence level + 1.0. For the summed attribute it receives the
						// total value directly.
						if (c == att)
							adConcept.Add(CodeLinearLevel(c, level + 1.0));
						else if (c == iSummedAttribute)
						{
							double dValue = totalvalue;
							if (aadIncrementalLevelValues != null)
								dValue += aadIncrementalLevelValues[att][Convert.ToInt32(level + 0.1)];
							adConcept.Add(CodeLinearLevel(c, dValue));
						}
						else adConcept.Add(0.0);
						break;
					case AttributeCodingMethod.LogLinear:
						if (c == att)
							adConcept.Add(CodeLogLinearLevel(c, level + 1.0));
						else if (c == iSummedAttribute)
						{
							double dValue = totalvalue;
							if (aadIncrementalLevelValues != null)
								dValue += aadIncrementalLevelValues[att][Convert.ToInt32(level + 0.1)];
							adConcept.Add(CodeLogLinearLevel(c, dValue));
						}
						else adConcept.Add(0.0);
						break;
					case AttributeCodingMethod.Piecewise:
						// CodePiecewiseTerms takes a value rather than a level number, so the
						// level's value is looked up first. Other piecewise attributes add one
						// zero per segment, which is their level count minus 1.
						if (c == att)
							adConcept.AddRange(CodePiecewiseTerms(c, AttributeInfo.GetAttributeLevelValue(c,
								Convert.ToInt32(level + 0.1), false)));
						else if (c == iSummedAttribute)
						{
							double dValue = totalvalue;
							if (aadIncrementalLevelValues != null)
								dValue += aadIncrementalLevelValues[att][Convert.ToInt32(level + 0.1)];
							adConcept.AddRange(CodePiecewiseTerms(c, dValue));
						}
						else adConcept.AddRange(new double[AttributeInfo.GetAttributeLevelCount(c) - 1]);
						break;
					case AttributeCodingMethod.CategoricalCoefficients:
						throw new Exception("This feature is not available.");
				}
			}

			// Calculate all the terms in the interactions.
			for (int i = 0; i < AttributeInfo.InteractionCount; i++)
			{
				int iAttribute1 = 0, iAttribute2 = 0;
				AttributeInfo.GetInteraction(i, ref iAttribute1, ref iAttribute2);
				// Each interaction is coded with the lower attribute index first, so its terms
				// come out in one order whichever way round the pair was stored. The product loop
				// appends with the first attribute's terms outermost; a two-column categorical
				// with a linear attribute gives 2 x 1 = 2 terms.
				if (iAttribute1 > iAttribute2)
				{
					int iTemp = iAttribute1;
					iAttribute1 = iAttribute2;
					iAttribute2 = iTemp;
				}

				// Get the coded level values.
				var adCodedLevel1 = new double[0];
				var adCodedLevel2 = new double[0];
				// Piecewise and categorical-coefficient attributes throw inside an interaction. A
				// summed-term attribute leaves its vector empty, so that interaction adds no
				// terms.
				switch (AttributeInfo.GetAttributeCodingMethod(iAttribute1))
				{
					case AttributeCodingMethod.CategoricalDummy:
						if (iAttribute1 == att)
							adCodedLevel1 =
								VariableCoder.Code(enumVarCoding, AttributeInfo.GetAttributeLevelCount(iAttribute1),
								Convert.ToInt32(level + 0.1)).Select(e => (double)e).ToArray();
						else
						{
							if (iAttribute1 == iSummedAttribute)
								throw new Exception("This feature is not available.");
							adCodedLevel1 = new double[VariableCoder.GetCodedVariableLength(enumVarCoding,
								AttributeInfo.GetAttributeLevelCount(iAttribute1))];
						}
						break;
					case AttributeCodingMethod.Linear:
						if (iAttribute1 == att)
							adCodedLevel1 = new double[] { CodeLinearLevel(iAttribute1, level + 1.0) };
						else if (iAttribute1 == iSummedAttribute)
						{
							double dValue = totalvalue;
							if (aadIncrementalLevelValues != null)
								dValue += aadIncrementalLevelValues[att][Convert.ToInt32(level + 0.1)];
							adCodedLevel1 = new double[] { CodeLinearLevel(iAttribute1, dValue) };
						}
						else adCodedLevel1 = new double[1];
						break;
					case AttributeCodingMethod.LogLinear:
						if (iAttribute1 == att)
							adCodedLevel1 = new double[] { CodeLogLinearLevel(iAttribute1, level + 1.0) };
						else if (iAttribute1 == iSummedAttribute)
						{
							double dValue = totalvalue;
							if (aadIncrementalLevelValues != null)
								dValue += aadIncrementalLevelValues[att][Convert.ToInt32(level + 0.1)];
							adCodedLevel1 = new double[] { CodeLogLinearLevel(iAttribute1, dValue) };
						}
						else adCodedLevel1 = new double[1];
						break;
					case AttributeCodingMethod.CategoricalCoefficients:
					case AttributeCodingMethod.Piecewise: throw new Exception("This feature is not available.");
					case AttributeCodingMethod.SummedTerm:
						break;
				}

				// Code level 2.
				switch (AttributeInfo.GetAttributeCodingMethod(iAttribute2))
				{
					case AttributeCodingMethod.CategoricalDummy:
						if (iAttribute2 == att)
							adCodedLevel2 =
								VariableCoder.Code(enumVarCoding, AttributeInfo.GetAttributeLevelCount(iAttribute2),
								Convert.ToInt32(level + 0.1)).Select(e => (double)e).ToArray();
						else
						{
							if (iAttribute2 == iSummedAttribute)
								throw new Exception("This feature is not available.");
							adCodedLevel2 = new double[VariableCoder.GetCodedVariableLength(enumVarCoding,
								AttributeInfo.GetAttributeLevelCount(iAttribute2))];
						}
						break;
					case AttributeCodingMethod.Linear:
						if (iAttribute2 == att)
							adCodedLevel2 = new double[] { CodeLinearLevel(iAttribute2, level + 1.0) };
						else if (iAttribute2 == iSummedAttribute)
						{
							double dValue = totalvalue;
							if (aadIncrementalLevelValues != null)
								dValue += aadIncrementalLevelValues[att][Convert.ToInt32(level + 0.1)];
							adCodedLevel2 = new double[] { CodeLinearLevel(iAttribute2, dValue) };
						}
						else adCodedLevel2 = new double[1];
						break;
					case AttributeCodingMethod.LogLinear:
						if (iAttribute2 == att)
							adCodedLevel2 = new double[] { CodeLogLinearLevel(iAttribute2, level + 1.0) };
						else if (iAttribute2 == iSummedAttribute)
						{
							double dValue = totalvalue;
							if (aadIncrementalLevelValues != null)
								dValue += aadIncrementalLevelValues[att][Convert.ToInt32(level + 0.1)];
							adCodedLevel2 = new double[] { CodeLogLinearLevel(iAttribute2, dValue) };
						}
						else adCodedLevel2 = new double[1];
						break;
					case AttributeCodingMethod.CategoricalCoefficients:
					case AttributeCodingMethod.Piecewise: throw new Exception("This feature is not available.");
					case AttributeCodingMethod.SummedTerm:
						break;
				}

				// Calculate the values of the terms in the interaction.
				for (int l = 0; l < adCodedLevel1.Length; l++)
					for (int j = 0; j < adCodedLevel2.Length; j++)
						adConcept.Add(adCodedLevel1[l] * adCodedLevel2[j]);
			}
			
			// Add the excued level BYO task parameters.
			for (int i = 0; i < AttributeInfo.AttributeCount; i++)
				if (RequiresExtraBYOParameter(i)) adConcept.Add(0.0);

			// Code the screener.
			if (bIncludeScreener) adConcept.Add(0.0);
			// The trailing columns are zero in every concept row. CodeBYOBoundary sets an extra
			// BYO column, and the screener threshold sets the last column.
			return adConcept;
		}

		/// <summary>
		/// Returns a row of iParameterCount columns that is 0 everywhere except att's extra BYO
		/// column. This is the row that each level is compared against in the paired boundary
		/// tasks.
		/// </summary>
		private static IEnumerable<double> CodeBYOBoundary(int att)
		{
			int iIndex = -1;
			int iCount = AttributeInfo.GetCodedParameterCount(enumVarCoding, false, false);
			for (int i = 0; i < AttributeInfo.AttributeCount; i++)
			{
				if (RequiresExtraBYOParameter(i)) iCount++;
				// The column is counted the same way ToBuildResp counts parameters: with 10 coded
				// columns and extra parameters for attributes 1 and 3, att 3 lands on column 11.
				// att must need the extra parameter; otherwise iIndex is the nearest earlier extra
				// column, or the last coded column.
				if (i == att) iIndex = iCount - 1;
			}
			if (bIncludeScreener) iCount++;

			double[] adBoundary = new double[iCount];
			adBoundary[iIndex] = 1.0;
			return adBoundary;
		}

		/// <summary>
		/// Builds only the boundary pairs for each attribute that needs the extra BYO parameter,
		/// with no choice task, a base summed value of 0 and no increments. Unlike CodeBYOTasks, it
		/// does not consult the BYO-excluded list, so excluded attributes still get pairs here.
		/// </summary>
		private static IEnumerable<BuildRespondent.Task> CodeMissingLevelTasks()
		{
			// Create a set of tasks that indicate that all unincluded levels
			// are less desirable than the most desirable included levels.
			var lstTasks = new List<BuildRespondent.Task>();
			var lstIncluded = new List<double>();
			var lstExcluded = new List<double>();

			int iAttributeCount = AttributeInfo.AttributeCount;
			bool[] abValid = new bool[iAttributeCount];
			abValid.Initialize(true);
			if (iSummedAttribute != -1) abValid[iSummedAttribute] = false;
			for (int i = 0; i < iAttributeCount; i++)
				if (AttributeInfo.GetAttributeCodingMethod(i) == AttributeCodingMethod.SummedTerm) abValid[i] = false;
			for (int i = 0; i < iAttributeCount; i++)
				if (MissingAllLevels(i)) abValid[i] = false;

			for (int att = 0; att < iAttributeCount; att++)
			{
				if (abValid[att] && RequiresExtraBYOParameter(att))
				{
					// Generate the tasks.
					// The BYO excluded level parameter is used, so we need 2 questions
					// for each level that wasn't explicitly removed by the respondent.
					GetBYOIncludedLevels(att, ref lstIncluded, ref lstExcluded);

					var adX = new List<double[]>();
					for (int i = 0; i < lstExcluded.Count; i++)
					{
						adX.Clear();
						adX.Add(CodeBYOBoundary(att).ToArray());
						// With a total of 0 and no increments, a linear or log-linear summed
						// attribute codes as 0 through the coders' zero early return.
						adX.Add(CodeBYOConcept(att, lstExcluded[i], 0.0, null).ToArray());
						lstTasks.Add(new BuildRespondent.Task() { Type = TaskType.BYO, X = adX.ToArray(), Y = new double[] { dBYOExcludedLevelTaskWeight, 0.0 } });
					}
					for (int i = 0; i < lstIncluded.Count; i++)
					{
						adX.Clear();
						adX.Add(CodeBYOBoundary(att).ToArray());
						adX.Add(CodeBYOConcept(att, lstIncluded[i], 0.0, null).ToArray());
						lstTasks.Add(new BuildRespondent.Task() { Type = TaskType.BYO, X = adX.ToArray(), Y = new double[] { 0.0, 1.0 } });
					}
				}
			}
			return lstTasks;
		}

		/// <summary>
		/// Codes a screener task.
		/// </summary>
		/// <remarks>
		/// Each screener question is compared to the threshold concept, which has zero
		/// utility.  If the respondent accepts a level, then that level is preferred to the
		/// threshold concept.  If the respondent rejects a level, then the threshold concept
		/// is preferred to that level.
		/// </remarks>
		private static IEnumerable<BuildRespondent.Task> CodeScreenerTasks(Task task)
		{
			// Turns every concept of a screener task into its own two-alternative task, pairing
			// the coded concept with the threshold row. The same threshold array instance is
			// placed in every task, so a later change to it would show in all of them.
			var lstTasks = new List<BuildRespondent.Task>();

			// Create the thershold concept.
			var adThresholdConcept = new double[iParameterCount];
			// The threshold concept has 1 only in the screener column, the last one, when the
			// screener parameter is included; without it the threshold codes as all zeros.
			if (bIncludeScreener) adThresholdConcept[iParameterCount - 1] = 1.0;

			for (int c = 0; c < task.NumConcepts; c++)
			{
				var lstConcept = new List<double>();

				// Code all the terms in the task.
				for (int i = 0; i < AttributeInfo.AttributeCount; i++)
				{
					switch (AttributeInfo.GetAttributeCodingMethod(i))
					{
						case AttributeCodingMethod.CategoricalDummy:
							// Task entries are one-based level numbers: subtracting 0.9 before
							// rounding gives the zero-based index, and an entry of 0 means no
							// level and codes as zeros.
							if (task[c, i] > 0.0)
								lstConcept.AddRange(VariableCoder.Code(enumVarCoding, AttributeInfo.GetAttributeLevelCount(i), Convert.ToInt32(task[c, i] - 0.9)).Select(e => (double)e));
							else lstConcept.AddRange(new double[VariableCoder.GetCodedVariableLength(enumVarCoding, AttributeInfo.GetAttributeLevelCount(i))]);
							break;
						case AttributeCodingMethod.Linear:
							lstConcept.Add(CodeLinearLevel(i, task[c, i]));
							break;
						case AttributeCodingMethod.LogLinear:
							lstConcept.Add(CodeLogLinearLevel(i, task[c, i]));
							break;
						case AttributeCodingMethod.Piecewise:
							// Linear and log-linear entries go through the level-number lookup,
							// but the piecewise entry is passed as a value. Summed-term attributes
							// add no columns.
							lstConcept.AddRange(CodePiecewiseTerms(i, task[c, i]));
							break;
						case AttributeCodingMethod.CategoricalCoefficients:
							throw new Exception("This feature is not available.");
					}
				}

				// Calculate all the terms in the interactions.
				for (int i = 0; i < AttributeInfo.InteractionCount; i++)
				{
					int iAttribute1 = 0, iAttribute2 = 0;
					AttributeInfo.GetInteraction(i, ref iAttribute1, ref iAttribute2);
					if (iAttribute1 > iAttribute2)
					{
						int iTemp = iAttribute1;
						iAttribute1 = iAttribute2;
						iAttribute2 = iTemp;
					}

					// Get the coded level values.
					var adCodedLevel1 = new double[0];
					var adCodedLevel2 = new double[0];
					switch (AttributeInfo.GetAttributeCodingMethod(iAttribute1))
					{
						case AttributeCodingMethod.CategoricalDummy:
							if (task[c, iAttribute1] > 0.0)
								adCodedLevel1 =
									VariableCoder.Code(enumVarCoding, AttributeInfo.GetAttributeLevelCount(iAttribute1),
									Convert.ToInt32(task[c, iAttribute1] - 0.9)).Select(e => (double)e).ToArray();
							else adCodedLevel1 = new double[VariableCoder.GetCodedVariableLength(enumVarCoding,
								AttributeInfo.GetAttributeLevelCount(iAttribute1))];
							break;
						case AttributeCodingMethod.Linear:
							adCodedLevel1 = new double[] { CodeLinearLevel(iAttribute1, task[c, iAttribute1]) };
							break;
						case AttributeCodingMethod.LogLinear:
							adCodedLevel1 = new double[] { CodeLogLinearLevel(iAttribute1, task[c, iAttribute1]) };
							break;
						case AttributeCodingMethod.CategoricalCoefficients:
						case AttributeCodingMethod.Piecewise: throw new Exception("This feature is not available.");
						case AttributeCodingMethod.SummedTerm:
							break;
					}
					switch (AttributeInfo.GetAttributeCodingMethod(iAttribute2))
					{
						case AttributeCodingMethod.CategoricalDummy:
							if (task[c, iAttribute2] > 0.0)
								adCodedLevel2 =
									VariableCoder.Code(enumVarCoding, AttributeInfo.GetAttributeLevelCount(iAttribute2),
									Convert.ToInt32(task[c, iAttribute2] - 0.9)).Select(e => (double)e).ToArray();
							else adCodedLevel2 = new double[VariableCoder.GetCodedVariableLength(enumVarCoding,
								AttributeInfo.GetAttributeLevelCount(iAttribute2))];
							break;
						case AttributeCodingMethod.Linear:
							adCodedLevel2 = new double[] { CodeLinearLevel(iAttribute2, task[c, iAttribute2]) };
							break;
						case AttributeCodingMethod.LogLinear:
							adCodedLevel2 = new double[] { CodeLogLinearLevel(iAttribute2, task[c, iAttribute2]) };
							break;
						case AttributeCodingMethod.CategoricalCoefficients:
						case AttributeCodingMethod.Piecewise: throw new Exception("This feature is not available.");
						case AttributeCodingMethod.SummedTerm:
							break;
					}

					// Calculate the values of the terms in the interaction.
					for (int l = 0; l < adCodedLevel1.Length; l++)
						for (int j = 0; j < adCodedLevel2.Length; j++)
							lstConcept.Add(adCodedLevel1[l] * adCodedLevel2[j]);
				}

				// Code the extra BYO parameters.
				for (int i = 0; i < AttributeInfo.AttributeCount; i++)
					if (RequiresExtraBYOParameter(i)) lstConcept.Add(0.0);

				// Code the screener.
				if (bIncludeScreener) lstConcept.Add(0.0);

				// Create the respondent concept.
				var lstYSet = new double[2];
				// A response of exactly 1.0 means the concept was accepted and is preferred to the
				// threshold; any other value prefers the threshold.
				if (task.Responses[c] == 1.0) lstYSet[0] = 1.0;
				else lstYSet[1] = 1.0;

				lstTasks.Add(new BuildRespondent.Task() { Type = TaskType.Screener, X = new double[][] { lstConcept.ToArray(), adThresholdConcept }, Y = lstYSet });
			}
			return lstTasks;
		}

		/// <summary>
		/// Codes a list of standard CBC tasks into the set of coded tasks that can be
		/// passed to the build function.
		/// </summary>
		private static IEnumerable<BuildRespondent.Task> CodeStandardTasks(Task task)
		{
			// Create a set of concepts (the X matrix).
			var lstC = new List<double[]>();
			// At most one concept may be chosen; a task with no response of 1.0 passes this check.
			if (task.Responses.Where(r => r == 1.0).Count() > 1)
				throw new Exception(
					"The task has more than one response.");
			for (int c = 0; c < task.NumConcepts; c++)
			{
				var lstConcept = new List<double>();

				// Code all the terms in the task.
				for (int i = 0; i < AttributeInfo.AttributeCount; i++)
				{
					switch (AttributeInfo.GetAttributeCodingMethod(i))
					{
						case AttributeCodingMethod.CategoricalDummy:
							if (task[c, i] > 0.0)
								lstConcept.AddRange(VariableCoder.Code(enumVarCoding, AttributeInfo.GetAttributeLevelCount(i), Convert.ToInt32(task[c, i] - 0.9)).Select(e => (double)e));
							else lstConcept.AddRange(new double[VariableCoder.GetCodedVariableLength(enumVarCoding, AttributeInfo.GetAttributeLevelCount(i))]);
							break;
						case AttributeCodingMethod.Linear:
							lstConcept.Add(CodeLinearLevel(i, task[c, i]));
							break;
						case AttributeCodingMethod.LogLinear:
							lstConcept.Add(CodeLogLinearLevel(i, task[c, i]));
							break;
						case AttributeCodingMethod.Piecewise:
							lstConcept.AddRange(CodePiecewiseTerms(i, task[c, i]));
							break;
						case AttributeCodingMethod.CategoricalCoefficients:
							throw new Exception("This feature is not available.");
					}
				}

				// Calculate all the terms in the interactions.
				for (int i = 0; i < AttributeInfo.InteractionCount; i++)
				{
					int iAttribute1 = 0, iAttribute2 = 0;
					AttributeInfo.GetInteraction(i, ref iAttribute1, ref iAttribute2);
					if (iAttribute1 > iAttribute2)
					{
						int iTemp = iAttribute1;
						iAttribute1 = iAttribute2;
						iAttribute2 = iTemp;
					}

					// Get the coded level values.
					var adCodedLevel1 = new double[0];
					var adCodedLevel2 = new double[0];
					switch (AttributeInfo.GetAttributeCodingMethod(iAttribute1))
					{
						case AttributeCodingMethod.CategoricalDummy:
							if (task[c, iAttribute1] > 0.0)
								adCodedLevel1 =
									VariableCoder.Code(enumVarCoding, AttributeInfo.GetAttributeLevelCount(iAttribute1),
									Convert.ToInt32(task[c, iAttribute1] - 0.9)).Select(e => (double)e).ToArray();
							else adCodedLevel1 = new double[VariableCoder.GetCodedVariableLength(enumVarCoding,
								AttributeInfo.GetAttributeLevelCount(iAttribute1))];
							break;
						case AttributeCodingMethod.Linear:
							adCodedLevel1 = new double[] { CodeLinearLevel(iAttribute1, task[c, iAttribute1]) };
							break;
						case AttributeCodingMethod.LogLinear:
							adCodedLevel1 = new double[] { CodeLogLinearLevel(iAttribute1, task[c, iAttribute1]) };
							break;
						case AttributeCodingMethod.CategoricalCoefficients:
						case AttributeCodingMethod.Piecewise: throw new Exception("This feature is not available.");
						case AttributeCodingMethod.SummedTerm:
							break;
					}
					switch (AttributeInfo.GetAttributeCodingMethod(iAttribute2))
					{
						case AttributeCodingMethod.CategoricalDummy:
							if (task[c, iAttribute2] > 0.0)
								adCodedLevel2 =
									VariableCoder.Code(enumVarCoding, AttributeInfo.GetAttributeLevelCount(iAttribute2),
									Convert.ToInt32(task[c, iAttribute2] - 0.9)).Select(e => (double)e).ToArray();
							else adCodedLevel2 = new double[VariableCoder.GetCodedVariableLength(enumVarCoding,
								AttributeInfo.GetAttributeLevelCount(iAttribute2))];
							break;
						case AttributeCodingMethod.Linear:
							adCodedLevel2 = new double[] { CodeLinearLevel(iAttribute2, task[c, iAttribute2]) };
							break;
						case AttributeCodingMethod.LogLinear:
							adCodedLevel2 = new double[] { CodeLogLinearLevel(iAttribute2, task[c, iAttribute2]) };
							break;
						case AttributeCodingMethod.CategoricalCoefficients:
						case AttributeCodingMethod.Piecewise: throw new Exception("This feature is not available.");
						case AttributeCodingMethod.SummedTerm:
							break;
					}

					// Calculate the values of the terms in the interaction.
					for (int j = 0; j < adCodedLevel1.Length; j++)
						for (int k = 0; k < adCodedLevel2.Length; k++)
							lstConcept.Add(adCodedLevel1[j] * adCodedLevel2[k]);
				}

				// Code the extra BYO parameters.
				for (int i = 0; i < AttributeInfo.AttributeCount; i++)
					if (RequiresExtraBYOParameter(i)) lstConcept.Add(0.0);

				// Code the screener.
				if (bIncludeScreener) lstConcept.Add(0.0);

				// Add the coded concept to the list.
				lstC.Add(lstConcept.ToArray());
			}

			var x = new BuildRespondent.Task();
			// All concepts stay in one task, and its Y is a copy of the responses, one per
			// concept.
			x.Type = TaskType.Standard; x.X = lstC.ToArray(); x.Y = (double[])task.Responses.Clone();
			return new BuildRespondent.Task[] { x };
		}

		/// <summary>
		/// Attribute definitions for the current call, read by every coder. It is null until
		/// ToBuildResp sets it.
		/// </summary>
		private static IAttributeInfo AttributeInfo = null;
		/// <summary>
		/// Indexed by attribute number and read by RequiresExtraBYOParameter.
		/// </summary>
		private static List<OmittedLevelOption> lstOmissions = new List<OmittedLevelOption>();
		private static VariableCodingMethod enumVarCoding = VariableCodingMethod.Effects;
		/// <summary>
		/// Index of the attribute whose value is built from increments; -1 means there is none.
		/// </summary>
		private static int iSummedAttribute = -1;
		/// <summary>
		/// Attribute indices that CodeBYOTasks leaves out of BYO coding.
		/// </summary>
		private static List<int> lstBYOExcludedAttributes = new List<int>();
		/// <summary>
		/// Response given to the boundary in each pair where the boundary is preferred over an
		/// excluded level.
		/// </summary>
		private static double dBYOExcludedLevelTaskWeight = 1.0;
		private static bool bIncludeScreener = false;
		private static EstimationMethod enumEstMethod = EstimationMethod.HB;
		/// <summary>
		/// Total columns in each coded row. It is computed in ToBuildResp before any task is coded,
		/// and the screener threshold row is sized from it.
		/// </summary>
		private static int iParameterCount = 0;
		/// <summary>
		/// The respondent being coded; MissingAllLevels and GetBYOIncludedLevels read its level
		/// flags, and the warnings quote its ID.
		/// </summary>
		private static Respondent oRespondent = null;
		/// <summary>
		/// Extrapolation warnings from the level coders. The list is cleared at the start of each
		/// call and joined into the ref string at the end.
		/// </summary>
		private static List<string> lstWarnings = new List<string>();
    }
}
