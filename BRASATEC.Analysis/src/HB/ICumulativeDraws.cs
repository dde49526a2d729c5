using System;

namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// Stored draws: for each respondent a fixed number of draws, each a fit and a utility
    /// vector.
    /// </summary>
    public interface ICumulativeDraws : IDisposable
    {
        void Set(int iRespondent, int iDraw, double dFit, double[] adUtilities);

        /// <summary>
        /// Copies the stored draw into adUtilities, which must have room for it.
        /// </summary>
        void Get(int iRespondent, int iDraw, ref double dFit, ref double[] adUtilities);
    }
}
