// Stands in for the CBCBuild coclass of the CBC build COM library (CoCBCBuildLib). The CBC build
// file writer is a licensed component: it refuses the unlock handshake and so writes no build file
// (see WellaDex.LicensedComponent).
using WellaDex;

namespace CoCBCBuildLib
{
    public class CBCBuild : LicensedComponent
    {
        protected override string ComponentName { get { return "CBC build file writer"; } }

        public void AddAttribute(string bstrLabel, ENUM_CODING_METHOD enumCoding, ENUM_RANK_ORDERING enumRankOrdering)
        {
            throw Locked();
        }

        public void SetTaskWeight(double dWeight)
        {
            throw Locked();
        }

        public void SetEngineInfo(ENUM_ENGINE_SIGNATURE enumSignature, byte[] abytInfo)
        {
            throw Locked();
        }

        public void SetVariableCoding(ENUM_VARIABLE_CODING enumCoding)
        {
            throw Locked();
        }

        public void StartBuild(string bstrBuildFile)
        {
            throw Locked();
        }

        public bool PrepRespondent(int lRespNum, ref double[] adResponses, short iNumTasks, ref string bstrError)
        {
            throw Locked();
        }

        public bool PrepTask(short iNumConcepts, short iNumAttributes, ENUM_NONE_OPTION enumNoneOption, ref double[] adConcepts,
            ref double[] adResponses, ENUM_DUAL_NONE_RESPONSE enumDualNoneResponse, ref string bstrError)
        {
            throw Locked();
        }

        public bool AddRespondent(ref string bstrResults)
        {
            throw Locked();
        }

        public void EndBuild(ref int lValidAdded, ref int lInvalidAdded)
        {
            throw Locked();
        }
    }
}
