// Stands in for the CBCDesigner2 coclass of the CBC design COM library (CoCBCDesign2Lib). The CBC
// designer is a licensed component: it refuses the unlock handshake and so builds no design (see
// WellaDex.LicensedComponent).
using WellaDex;

namespace CoCBCDesign2Lib
{
    public class CBCDesigner2 : LicensedComponent
    {
        protected override string ComponentName { get { return "CBC designer"; } }

        public void SetAttributeInfo(ref int[] alNumLevels)
        {
            throw Locked();
        }

        public int GetDesignerVersion()
        {
            throw Locked();
        }

        public void Reset()
        {
            throw Locked();
        }

        public void SetDesignParameters(int lDesignSeed, int lNumberOfVersions, int lNumTasks, int lNumConceptsPerTask,
            ENUM_DESIGN_METHOD enumDesignMethod, ENUM_TASK_GEN_METHOD enumTaskGenMethod)
        {
            throw Locked();
        }

        public void SetPartialProfileParameters(int lStartAttribute, int lEndAttribute, int lNumAttributesPerConcept)
        {
            throw Locked();
        }

        public void SetNoOverlapAttribute(int lAttribute)
        {
            throw Locked();
        }

        public void AddGroupProhibition(int lMinAllowed, int lMaxAllowed, ref int[] alAttLevels)
        {
            throw Locked();
        }

        public void AddProhibition(int lNumAttributes, int lNumConcepts, ref int[] alProhibition)
        {
            throw Locked();
        }

        public void CreateDesign(IProgressWindow oProgress)
        {
            throw Locked();
        }

        public void GetVersion(int lVersion, ref int[] alVersion)
        {
            throw Locked();
        }
    }
}
