using System;
using System.Collections.Generic;
using System.Linq;
using BRASATEC.Data.CBC;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.CBC
{
    /// <summary>
    /// Codes a CBC respondent into the form the logit and the HB estimator take (the CBC
    /// counterpart of the ACBC BuildExtensions). A concept row codes every attribute (levels are
    /// 1-based, 0 absent, so the None concept of a traditional None task is all zero), then the
    /// interactions, then a None column when None is estimated. Discrete choice: y is 1 for the
    /// chosen concept. Constant sum: y is the share of the points times the task weight.
    /// Best-worst: the best (response 1) is chosen among all concepts, the worst (response -1)
    /// among the rest with the rows negated. A dual-response None answer adds a task of the chosen
    /// concept against None.
    /// </summary>
    public static class CBCBuildExtensions
    {
        /// <summary>
        /// excludedtasks (0-based task positions, may be null) are left out. The result has the
        /// respondent's id and covariates and a weight of 1; a respondent with no usable task gets
        /// an empty task list.
        /// </summary>
        public static BuildRespondent ToBuildResp(this CBCRespondent resp, IAttributeInfo attinfo, IEnumerable<int> excludedtasks,
            ChoiceTaskResponseType responsetype, ChoiceTaskNoneOption noneoption, VariableCodingMethod coding,
            BuildRespondentOptions options, double taskweight = 1.0)
        {
            HashSet<int> setExcluded = new HashSet<int>(excludedtasks ?? Enumerable.Empty<int>());
            List<BuildRespondent.Task> lstTasks = new List<BuildRespondent.Task>();
            for (int t = 0; t < resp.TaskCount; t++)
                if (!setExcluded.Contains(t))
                    lstTasks.AddRange(CodeTask(resp.Tasks[t], attinfo, responsetype, noneoption, coding, options, taskweight));

            return new BuildRespondent
            {
                ID = resp.ID,
                Weight = 1.0,
                Demographics = resp.Demographics == null ? null : (double[])resp.Demographics.Clone(),
                Tasks = lstTasks.ToArray()
            };
        }

        /// <summary>
        /// True when the None is coded: the task offers one and its data are not ignored.
        /// </summary>
        public static bool EstimatesNone(ChoiceTaskNoneOption noneoption, BuildRespondentOptions options)
        {
            return noneoption != ChoiceTaskNoneOption.DO_NOT_INCLUDE && (options & BuildRespondentOptions.IGNORE_NONE_DATA) == 0;
        }

        private static IEnumerable<BuildRespondent.Task> CodeTask(ChoiceTask task, IAttributeInfo attinfo, ChoiceTaskResponseType responsetype,
            ChoiceTaskNoneOption noneoption, VariableCodingMethod coding, BuildRespondentOptions options, double taskweight)
        {
            List<BuildRespondent.Task> ret = new List<BuildRespondent.Task>();
            if (task.Concepts == null || task.Responses == null)
                return ret;

            bool bEstimatesNone = EstimatesNone(noneoption, options);
            int iConcepts = task.NumConcepts;
            double[][] x = new double[iConcepts][];
            bool[] abNone = new bool[iConcepts];
            for (int c = 0; c < iConcepts; c++)
            {
                abNone[c] = Enumerable.Range(0, task.NumAttributes).All(a => task[c, a] == 0);
                x[c] = CodeConcept(task, c, abNone[c], attinfo, coding, bEstimatesNone);
            }

            // A traditional None concept that is not estimated is left out of the task.
            int[] aiRows = Enumerable.Range(0, iConcepts).Where(c => !abNone[c] || bEstimatesNone).ToArray();
            double[] adResp = aiRows.Select(c => task.Responses[c]).ToArray();

            switch (responsetype)
            {
                case ChoiceTaskResponseType.CONSTANT_SUM:
                    {
                        double dSum = adResp.Where(r => r > 0).Sum();
                        if (dSum > 0)
                            ret.Add(MakeTask(aiRows.Select(c => x[c]), adResp.Select(r => taskweight * Math.Max(r, 0) / dSum)));
                        break;
                    }
                case ChoiceTaskResponseType.BEST_WORST:
                    {
                        int iBest = Array.IndexOf(adResp, 1.0), iWorst = Array.IndexOf(adResp, -1.0);
                        bool bBest = iBest >= 0 && (options & BuildRespondentOptions.ONLY_WORST_BEST) == 0;
                        bool bWorst = iWorst >= 0 && (options & BuildRespondentOptions.ONLY_BEST_WORST) == 0;
                        if (bBest)
                            ret.Add(MakeTask(aiRows.Select(c => x[c]), adResp.Select(r => r == 1.0 ? 1.0 : 0.0)));
                        if (bWorst)
                        {
                            int[] aiRest = Enumerable.Range(0, aiRows.Length).Where(i => !bBest || i != iBest).ToArray();
                            ret.Add(MakeTask(aiRest.Select(i => x[aiRows[i]].Select(v => -v).ToArray()),
                                             aiRest.Select(i => adResp[i] == -1.0 ? 1.0 : 0.0)));
                        }
                        break;
                    }
                default:
                    {
                        if (adResp.Count(r => r == 1.0) == 1)
                            ret.Add(MakeTask(aiRows.Select(c => x[c]), adResp));
                        break;
                    }
            }

            // Dual response: the chosen concept against None.
            if (noneoption == ChoiceTaskNoneOption.DUAL_RESPONSE && bEstimatesNone && task.DualResponseChoice != DualNoneResponse.MISSING)
            {
                int iChosen = Array.IndexOf(task.Responses, 1.0);
                if (iChosen >= 0)
                {
                    int iNumColumns = x[iChosen].Length;
                    double[] adNone = new double[iNumColumns];
                    adNone[iNumColumns - 1] = 1.0;
                    bool bBuy = task.DualResponseChoice == DualNoneResponse.SELECTED;
                    ret.Add(MakeTask(new[] { x[iChosen], adNone }, new[] { bBuy ? 1.0 : 0.0, bBuy ? 0.0 : 1.0 }));
                }
            }
            return ret;
        }

        private static double[] CodeConcept(ChoiceTask task, int c, bool bNone, IAttributeInfo attinfo, VariableCodingMethod coding, bool bEstimatesNone)
        {
            List<double> lst = new List<double>();
            List<double[]> lstCoded = new List<double[]>();
            for (int a = 0; a < attinfo.AttributeCount; a++)
            {
                double[] coded = CodeAttribute(attinfo, coding, a, a < task.NumAttributes ? task[c, a] : 0);
                lstCoded.Add(coded);
                lst.AddRange(coded);
            }
            for (int i = 0; i < attinfo.InteractionCount; i++)
            {
                int a1 = 0, a2 = 0;
                attinfo.GetInteraction(i, ref a1, ref a2);
                foreach (double d1 in lstCoded[a1])
                    foreach (double d2 in lstCoded[a2])
                        lst.Add(d1 * d2);
            }
            if (bEstimatesNone)
                lst.Add(bNone ? 1.0 : 0.0);
            return lst.ToArray();
        }

        /// <summary>
        /// The columns of one attribute for a 1-based level (0: absent, all zero): effects or
        /// dummy columns for part-worth codings, the segment lengths up to the level's value for
        /// piecewise, value and squared value for quadratic, otherwise the centred level value.
        /// </summary>
        private static double[] CodeAttribute(IAttributeInfo attinfo, VariableCodingMethod coding, int a, double dLevel)
        {
            int iColumns = attinfo.GetCodedParameterCount(a, coding, false);
            double[] ret = new double[iColumns];
            int iLevel = Convert.ToInt32(dLevel) - 1;
            int iLevels = attinfo.GetAttributeLevelCount(a);
            if (iLevel < 0 || iLevel >= iLevels || iColumns == 0)
                return ret;

            double[] adValues = attinfo.GetAttributeLevelValues(a, false);
            double[] adCentred = attinfo.GetAttributeLevelValues(a, true);
            switch (attinfo.GetAttributeCodingMethod(a))
            {
                case AttributeCodingMethod.PartWorth:
                case AttributeCodingMethod.Dummy:
                case AttributeCodingMethod.UserSpecified:
                case AttributeCodingMethod.ManualDummy:
                    return VariableCoder.Code(coding, iLevels, iLevel).Select(v => (double)v).ToArray();
                case AttributeCodingMethod.Piecewise:
                case AttributeCodingMethod.Spline:
                    for (int i = 0; i < iColumns && i + 1 < adValues.Length; i++)
                        ret[i] = Math.Max(0.0, Math.Min(adValues[iLevel], adValues[i + 1]) - adValues[i]);
                    return ret;
                case AttributeCodingMethod.Quadratic:
                    ret[0] = adCentred[iLevel];
                    if (iColumns > 1)
                        ret[1] = adCentred[iLevel] * adCentred[iLevel];
                    return ret;
                default:
                    ret[0] = adCentred[iLevel];
                    return ret;
            }
        }

        private static BuildRespondent.Task MakeTask(IEnumerable<double[]> rows, IEnumerable<double> y)
        {
            return new BuildRespondent.Task { Type = TaskType.Standard, X = rows.ToArray(), Y = y.ToArray() };
        }
    }
}
