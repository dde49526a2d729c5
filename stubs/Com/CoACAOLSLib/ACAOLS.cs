// Stands in for the ACAOLS coclass of the ACA OLS COM library (CoACAOLSLib). The ACA OLS engine is a
// licensed component: it refuses the unlock handshake and so estimates nothing (see
// WellaDex.LicensedComponent).
using WellaDex;

namespace CoACAOLSLib
{
    public class ACAOLS : LicensedComponent, IACAOLSUtilities
    {
        protected override string ComponentName { get { return "ACA OLS engine"; } }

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

        public bool GetNextRespondent(ref int lRespNum, ref double dRSq, ref double[] adUtilities)
        {
            throw Locked();
        }
    }
}
