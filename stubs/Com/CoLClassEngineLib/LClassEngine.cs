// Stands in for the LClassEngine coclass of the latent class engine COM library (CoLClassEngineLib).
// The CBC latent class engine is a licensed component: it refuses the unlock handshake, so it never
// estimates and has no results (see WellaDex.LicensedComponent).
using WellaDex;

namespace CoLClassEngineLib
{
    public class LClassEngine : LicensedComponent, ILClassEngine, ILClassResults
    {
        protected override string ComponentName { get { return "CBC latent class engine"; } }

        public bool Estimate(string bstrBuildFile, ILClassProgress oProgress, ILClassGrid oGrid)
        {
            throw Locked();
        }

        public void GetNumGroups(ref int iMinGroups, ref int iMaxGroups)
        {
            throw Locked();
        }

        public int GetNumRespondents()
        {
            throw Locked();
        }

        public void GetSolution(int iGroups, ref int iLevels, ref double[] adUtilities, ref double[] adComponentStandardErrors, ref double[] adStandardErrors)
        {
            throw Locked();
        }

        public void GetNextRespondent(int iResp, ref string bstrResp, ref double dWeight, ref double[] adProbabilities)
        {
            throw Locked();
        }
    }
}
