// Stands in for CoCBCDesign2Lib.ENUM_TASK_GEN_METHOD of the CBC design COM library: how the CBC
// designer builds its tasks. The program also casts its own task generation setting to it.
namespace CoCBCDesign2Lib
{
    public enum ENUM_TASK_GEN_METHOD
    {
        TGM_INVALID = 0,
        TGM_COMPLETE_ENUMERATION = 1,
        TGM_SHORTCUT = 2,
        TGM_RANDOM = 3,
        TGM_BALANCED_OVERLAP = 4
    }
}
