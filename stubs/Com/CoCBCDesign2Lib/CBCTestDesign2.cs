// Stands in for the CBCTestDesign2 coclass of the CBC design COM library (CoCBCDesign2Lib), the
// design tester. It belongs to the licensed CBC design component: it refuses the unlock handshake,
// and so tests no design (see WellaDex.LicensedComponent).
using WellaDex;

namespace CoCBCDesign2Lib
{
    public class CBCTestDesign2 : LicensedComponent
    {
        protected override string ComponentName { get { return "CBC design tester"; } }

        public void Reset()
        {
            throw Locked();
        }

        public void SetAttributeInfo(ref int[] alNumLevels)
        {
            throw Locked();
        }

        public void SetAttributeLabels(ref string[] astrLabels)
        {
            throw Locked();
        }

        public void SetLevelLabels(int lAttribute, ref string[] astrLevelLabels)
        {
            throw Locked();
        }

        public void SetDesignParameters(int lNumVersions, int lNumTasks, int lNumConceptsPerTask, ENUM_TASK_GEN_METHOD enumTaskGenMethod,
            int lDesignSeed, bool bIsImportedDesign)
        {
            throw Locked();
        }

        public void SetShowJointFrequencies(bool bShow)
        {
            throw Locked();
        }

        public void SetAdvancedTest(bool bAdvancedTest, int lNumRespondents, bool bNoneOption, int lPercentNone, bool bTestComputedUtility)
        {
            throw Locked();
        }

        public void AddEffect(int lAttribute1, int lAttribute2)
        {
            throw Locked();
        }

        public void AddVersion(ref int[] alVersion)
        {
            throw Locked();
        }

        public string TestDesign(IProgressWindow oProgress, ref string strWarnings)
        {
            throw Locked();
        }
    }
}
