// Stands in for the CBCHBEngine coclass of the CBC HB engine COM library (CoCBCHBEngineLib). The
// CBC HB engine is a licensed component: it refuses the unlock handshake and so estimates nothing
// (see WellaDex.LicensedComponent).
using WellaDex;

namespace CoCBCHBEngineLib
{
    public class CBCHBEngine : LicensedComponent, ICBCHBEngine
    {
        protected override string ComponentName { get { return "CBC HB engine"; } }

        public bool Estimate(string bstrBuildFile, IUtilityGraph2 oGraph, object oProgress)
        {
            throw Locked();
        }

        public string GetOutputInformation()
        {
            throw Locked();
        }
    }
}
