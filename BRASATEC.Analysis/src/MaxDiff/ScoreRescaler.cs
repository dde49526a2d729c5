using System;
using System.Collections.Generic;
using System.Linq;

namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// Rescales MaxDiff item utilities (logit scale, one per item) for reporting.
    /// </summary>
    public static class ScoreRescaler
    {
        /// <summary>
        /// The utilities less their mean; bScaleRange also scales them so that best minus worst
        /// is 100. E.g. {1, 2, 3} gives {-1, 0, 1}, scaled {-50, 0, 50}.
        /// </summary>
        public static IEnumerable<double> ToZeroCenteredScores(IEnumerable<double> utilities, bool bScaleRange)
        {
            double[] u = utilities.ToArray();
            if (u.Length == 0)
                return u;
            double dMean = u.Average();
            double dRange = u.Max() - u.Min();
            double dFactor = bScaleRange && dRange > 0 ? 100.0 / dRange : 1.0;
            return u.Select(x => (x - dMean) * dFactor).ToArray();
        }

        /// <summary>
        /// Each item's chance of being chosen best from a set of iSetSize items all at the
        /// average utility, exp(u) / (exp(u) + a - 1) after centring; bScaleTo100 scales them to
        /// sum to 100.
        /// </summary>
        public static IEnumerable<double> ToProbabilityScaledScores(IEnumerable<double> utilities, int iSetSize, bool bScaleTo100)
        {
            double[] u = ToZeroCenteredScores(utilities, false).ToArray();
            double[] p = u.Select(x => Math.Exp(x) / (Math.Exp(x) + iSetSize - 1)).ToArray();
            double dSum = p.Sum();
            return bScaleTo100 && dSum > 0 ? p.Select(x => 100.0 * x / dSum).ToArray() : p;
        }
    }
}
