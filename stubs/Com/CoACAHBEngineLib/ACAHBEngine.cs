// Stands in for the ACAHBEngine coclass of the ACA HB engine COM library (CoACAHBEngineLib). The ACA HB
// engine is a licensed component: it refuses the unlock handshake and so estimates nothing (see
// WellaDex.LicensedComponent). Its members are the ones the program's CAcaHbEngine calls.
using WellaDex;

namespace CoACAHBEngineLib
{
    public class ACAHBEngine : LicensedComponent
    {
        protected override string ComponentName { get { return "ACA HB engine"; } }

        /// <summary>Estimates the utilities of the build file's respondents, showing its progress over the parent window.</summary>
        public void Estimate(string bstrBuildFile, int lParentWindow)
        {
            throw Locked();
        }

        public int GetNumRespondents()
        {
            throw Locked();
        }

        /// <summary>Moves the respondent cursor back to the first respondent.</summary>
        public void Reset()
        {
            throw Locked();
        }

        /// <summary>Gives the next respondent's number, fit (RLH) and utilities; false after the last.</summary>
        public bool GetNextRespondent(ref int lRespNum, ref double dRlh, ref double[] adUtilities)
        {
            throw Locked();
        }
    }
}
