// Stands in for the ACBCHBEngine coclass of the ACBC HB engine COM library (CoACBCHBEngineLib). The
// ACBC HB engine is a licensed component: it refuses the unlock handshake and so estimates nothing
// (see WellaDex.LicensedComponent). Its member is the one the program's CAcbcHb calls.
using WellaDex;

namespace CoACBCHBEngineLib
{
    public class ACBCHBEngine : LicensedComponent
    {
        protected override string ComponentName { get { return "ACBC HB engine"; } }

        /// <summary>
        /// Estimates the utilities of the ACBC build file's respondents with the HB settings the
        /// build file holds, writing the .hbu file named by the settings' output base name; the
        /// progress shows over the parent window. Returns false when the user stops it.
        /// </summary>
        public bool Estimate(string bstrBuildFile, int lParentWindow)
        {
            throw Locked();
        }
    }
}
