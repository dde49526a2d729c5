// Stands in for CoCBCBuildLib.ENUM_NONE_OPTION of the CBC build COM library: whether a task has a None alternative.
namespace CoCBCBuildLib
{
    public enum ENUM_NONE_OPTION
    {
        NO_NONE = 0
    }
}
