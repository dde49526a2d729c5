// Stands in for the CoCVAOLS coclass of the CVA utility calculation COM library (CoCVAUtilCalcLib).
// The CVA OLS engine is a licensed component: it refuses the unlock handshake and so estimates
// nothing (see WellaDex.LicensedComponent).
using WellaDex;

namespace CoCVAUtilCalcLib
{
    public class CoCVAOLS : LicensedComponent, ICVAUtilities
    {
        protected override string ComponentName { get { return "CVA OLS engine"; } }

        public void Estimate(string bstrBuildFile, IProgressWindow oProgress)
        {
            throw Locked();
        }

        public int GetNumRespondents()
        {
            throw Locked();
        }

        public void Reset()
        {
            throw Locked();
        }

        public bool GetNextRespondent(ref int lRespNum, ref double dFit, ref double[] adUtilities)
        {
            throw Locked();
        }
    }
}
