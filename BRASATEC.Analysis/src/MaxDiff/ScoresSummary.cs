/*
 * Keeps one fixed-length score array per respondent and turns them into per-position means and
 * normal-approximation 95% intervals. Create fixes the length, AddScores pads or cuts each
 * respondent to it, and Averages and Confidences are recomputed from the stored list on every
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// Averages of per-respondent scores with their 95% confidence intervals.
    /// </summary>
    public class ScoresSummary
    {
        private int iCount;
        private List<double[]> lstScores = new List<double[]>();

        private ScoresSummary()
        {
        }

        public static ScoresSummary Create(int count)
        {
            return new ScoresSummary { iCount = count };
        }

        /// <summary>
        /// One respondent's scores; missing trailing values count as zero.
        /// </summary>
        public void AddScores(IEnumerable<double> scores)
        {
            double[] a = new double[iCount];
            int i = 0;
            foreach (double d in scores)
            {
                // Values past the fixed count are dropped.
                if (i >= iCount)
                    break;
                a[i++] = d;
            }
            lstScores.Add(a);
        }

        public int RespondentCount
        {
            get { return lstScores.Count; }
        }

        public double[] Averages
        {
            get
            {
                double[] ret = new double[iCount];
                // With no respondents the averages stay zero, because Enumerable.Average throws on
                // an empty sequence.
                if (lstScores.Count > 0)
                    for (int i = 0; i < iCount; i++)
                        ret[i] = lstScores.Average(s => s[i]);
                return ret;
            }
        }

        /// <summary>
        /// [i, 0] the lower and [i, 1] the upper bound of the mean +- 1.96 standard errors;
        /// double.MinValue (no value) with fewer than two respondents.
        /// </summary>
        public double[,] Confidences
        {
            get
            {
                double[,] ret = new double[iCount, 2];
                double[] adMeans = Averages;
                int n = lstScores.Count;
                for (int i = 0; i < iCount; i++)
                {
                    // With one respondent the n - 1 divisor below would be zero.
                    if (n < 2)
                    {
                        ret[i, 0] = ret[i, 1] = double.MinValue;
                        continue;
                    }
                    // Sample variance with an n - 1 divisor. E.g. scores 2 and 4 give mean 3,
                    // variance 2 and a half-width of 1.96 * sqrt(2 / 2) = 1.96, so the interval is
                    // [1.04, 4.96].
                    double dVar = lstScores.Sum(s => (s[i] - adMeans[i]) * (s[i] - adMeans[i])) / (n - 1);
                    double dHalf = 1.96 * Math.Sqrt(dVar / n);
                    ret[i, 0] = adMeans[i] - dHalf;
                    ret[i, 1] = adMeans[i] + dHalf;
                }
                return ret;
            }
        }
    }
}
