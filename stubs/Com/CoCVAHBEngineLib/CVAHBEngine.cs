// Stands in for the CVAHBEngine coclass of the CVA HB engine COM library (CoCVAHBEngineLib). The CVA
// HB engine is a licensed component: it refuses the unlock handshake and so estimates nothing (see
// WellaDex.LicensedComponent). Its member is the one the program's CCvaHb calls.
using WellaDex;

namespace CoCVAHBEngineLib
{
    public class CVAHBEngine : LicensedComponent
    {
        protected override string ComponentName { get { return "CVA HB engine"; } }

        /// <summary>
        /// Estimates the utilities of the CVA build file's respondents with the given HB settings
        /// and writes them to the .hbu file; the progress shows over the parent window. Returns
        /// false when the user stops it.
        /// </summary>
        public bool Estimate(string bstrBuildFile, string bstrHbuFile, int lBurnInIters, int lDraws,
            int lPriorDegreesOfFreedom, double dPriorVariance, int lRandomSeed, int lParentWindow)
        {
            throw Locked();
        }
    }
}
