// Stands in for CoCBCBuildLib.ENUM_CODING_METHOD of the CBC build COM library: how an attribute is coded in the build file.
namespace CoCBCBuildLib
{
    public enum ENUM_CODING_METHOD
    {
        // The callers pass values of this type through but name no member.
    }
}
