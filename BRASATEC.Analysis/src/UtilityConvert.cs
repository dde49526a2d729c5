using System;
using System.Collections.Generic;
using System.Linq;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis
{
    /// <summary>
    /// Converts part-worth utilities for reporting and summarizes them over respondents. A
    /// utility vector holds one value per level of each attribute, then one per level
    /// combination of each interaction, then the None utility when there is one.
    /// </summary>
    public class UtilityConvert
    {
        private IAttributeInfo attinfo;
        private bool bIncludeNone;
        private List<double[]> lstCases = new List<double[]>();

        private UtilityConvert()
        {
        }

        /// <summary>
        /// A summary with no cases yet, for utilities laid out by attinfo.
        /// </summary>
        public static UtilityConvert Create(IAttributeInfo attinfo, bool bIncludeNone)
        {
            return new UtilityConvert { attinfo = attinfo, bIncludeNone = bIncludeNone };
        }

        /// <summary>
        /// Adds one respondent's utilities (copied).
        /// </summary>
        public void AddCase(double[] adUtilities)
        {
            lstCases.Add((double[])adUtilities.Clone());
        }

        public int CaseCount
        {
            get { return lstCases.Count; }
        }

        /// <summary>
        /// Mean and standard deviation over the cases of each converted utility.
        /// </summary>
        public void GetAverageUtilities(UtilityConversionType eType, out double[] adMeans, out double[] adStdDevs)
        {
            Summarize(lstCases.Select(c => Rescale(eType, attinfo, bIncludeNone, c)).ToList(), out adMeans, out adStdDevs);
        }

        /// <summary>
        /// Mean and standard deviation over the cases of each attribute's importance (a fraction).
        /// </summary>
        public void GetAverageImportances(out double[] adMeans, out double[] adStdDevs)
        {
            Summarize(lstCases.Select(c => GetImportances(attinfo, c)).ToList(), out adMeans, out adStdDevs);
        }

        /// <summary>
        /// Each attribute's range (best minus worst level) as a fraction of the sum of all ranges;
        /// e.g. ranges 2 and 6 give 0.25 and 0.75. All zero when every range is zero.
        /// </summary>
        public static double[] GetImportances(IAttributeInfo attinfo, double[] adUtilities)
        {
            double[] adRanges = GetRanges(attinfo, adUtilities);
            double dSum = adRanges.Sum();
            return adRanges.Select(r => dSum > 0 ? r / dSum : 0.0).ToArray();
        }

        /// <summary>
        /// Zero-centred differences: each attribute's levels less their mean, then every utility
        /// (interactions and None too) times 100 * attributes / sum of ranges. For example two
        /// attributes with levels {1, 3} and {0, 6}: ranges 2 and 6, factor 200 / 8 = 25, giving
        /// {-25, 25} and {-75, 75}.
        /// </summary>
        public static double[] Rescale(UtilityConversionType eType, IAttributeInfo attinfo, bool bIncludeNone, double[] adUtilities)
        {
            double[] ret = (double[])adUtilities.Clone();
            if (eType == UtilityConversionType.Raw)
                return ret;

            int iPos = 0;
            for (int i = 0; i < attinfo.AttributeCount && iPos < ret.Length; i++)
            {
                int iLevels = Math.Min(attinfo.GetAttributeLevelCount(i), ret.Length - iPos);
                if (iLevels > 0)
                {
                    double dMean = 0.0;
                    for (int j = 0; j < iLevels; j++)
                        dMean += ret[iPos + j] / iLevels;
                    for (int j = 0; j < iLevels; j++)
                        ret[iPos + j] -= dMean;
                }
                iPos += iLevels;
            }

            double dSumRanges = GetRanges(attinfo, adUtilities).Sum();
            if (dSumRanges > 0)
            {
                double dFactor = 100.0 * attinfo.AttributeCount / dSumRanges;
                for (int i = 0; i < ret.Length; i++)
                    ret[i] *= dFactor;
            }
            return ret;
        }

        private static double[] GetRanges(IAttributeInfo attinfo, double[] adUtilities)
        {
            double[] adRanges = new double[attinfo.AttributeCount];
            int iPos = 0;
            for (int i = 0; i < attinfo.AttributeCount && iPos < adUtilities.Length; i++)
            {
                int iLevels = Math.Min(attinfo.GetAttributeLevelCount(i), adUtilities.Length - iPos);
                if (iLevels > 0)
                {
                    double dMin = double.MaxValue, dMax = double.MinValue;
                    for (int j = 0; j < iLevels; j++)
                    {
                        dMin = Math.Min(dMin, adUtilities[iPos + j]);
                        dMax = Math.Max(dMax, adUtilities[iPos + j]);
                    }
                    adRanges[i] = dMax - dMin;
                }
                iPos += iLevels;
            }
            return adRanges;
        }

        /// <summary>
        /// Per position: the mean, and the standard deviation with n - 1 (0 for a single case).
        /// </summary>
        private static void Summarize(List<double[]> lstValues, out double[] adMeans, out double[] adStdDevs)
        {
            int iLength = lstValues.Count == 0 ? 0 : lstValues.Max(v => v.Length);
            adMeans = new double[iLength];
            adStdDevs = new double[iLength];
            int n = lstValues.Count;
            if (n == 0)
                return;

            for (int i = 0; i < iLength; i++)
            {
                double dSum = 0.0;
                foreach (double[] v in lstValues)
                    dSum += i < v.Length ? v[i] : 0.0;
                adMeans[i] = dSum / n;

                if (n > 1)
                {
                    double dSq = 0.0;
                    foreach (double[] v in lstValues)
                    {
                        double d = (i < v.Length ? v[i] : 0.0) - adMeans[i];
                        dSq += d * d;
                    }
                    adStdDevs[i] = Math.Sqrt(dSq / (n - 1));
                }
            }
        }
    }
}
