// Stands in for CoCBCBuildLib.ENUM_DUAL_NONE_RESPONSE of the CBC build COM library: the dual-response None answer of a task.
namespace CoCBCBuildLib
{
    public enum ENUM_DUAL_NONE_RESPONSE
    {
        DNR_NONE = 0
    }
}
