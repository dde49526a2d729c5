using System;
using System.Collections.Generic;
using System.Linq;

namespace BRASATEC.Analysis.MaxDiff
{
    /// <summary>
    /// Rescales anchored MaxDiff utilities (the anchor is zero). The results have one value per
    /// item and the anchor's value last.
    /// </summary>
    public static class AnchoredScoreRescaler
    {
        /// <summary>
        /// exp(u) / (exp(u) + a - 1) for the items and the anchor (u = 0); bScaleToAnchor scales
        /// them so that the anchor is 100 / a, e.g. 25 for sets of 4.
        /// </summary>
        public static IEnumerable<double> ToProbabilityScaledScores(IEnumerable<double> utilities, int iSetSize, bool bScaleToAnchor)
        {
            double[] u = utilities.Concat(new[] { 0.0 }).ToArray();
            double[] p = u.Select(x => Math.Exp(x) / (Math.Exp(x) + iSetSize - 1)).ToArray();
            return bScaleToAnchor ? p.Select(x => 100.0 * x).ToArray() : p;
        }

        /// <summary>
        /// The utilities with the anchor's zero appended; bScaleRange scales them so that the
        /// widest of the items and the anchor differ by 100, keeping the anchor at zero.
        /// </summary>
        public static IEnumerable<double> ToAnchoredIntervalScores(IEnumerable<double> utilities, bool bScaleRange)
        {
            double[] u = utilities.Concat(new[] { 0.0 }).ToArray();
            double dRange = u.Max() - u.Min();
            double dFactor = bScaleRange && dRange > 0 ? 100.0 / dRange : 1.0;
            return u.Select(x => x * dFactor).ToArray();
        }
    }
}
