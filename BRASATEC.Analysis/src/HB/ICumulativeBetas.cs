using System;

namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// Running sums of each respondent's draws (fit, betas and squared betas), from which the
    /// averages over the saved draws are read.
    /// </summary>
    public interface ICumulativeBetas : IDisposable
    {
        void Add(int idx, double dFit, double[] adBeta, bool bInitialize = false);

        void GetAverage(int idx, ref double dFit, ref double[] adBeta, ref double[] adBetaSquared);
    }
}
