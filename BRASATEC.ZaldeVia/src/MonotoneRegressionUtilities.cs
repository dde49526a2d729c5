/*
 * Implements IMonotoneRegressionUtilities with an empty GetUtilities; RespondentCount is never set
 * here, so it stays 0.
 */
using BRASATEC.Analysis.ACBC;

namespace BRASATEC.ZaldeVia
{
    public class MonotoneRegressionUtilities : IMonotoneRegressionUtilities
    {
        public void GetUtilities(int idx, ref string id, ref double dFit, ref double[] adUtilities)
        {
        }

        public int RespondentCount { get; private set; }
    }
}
