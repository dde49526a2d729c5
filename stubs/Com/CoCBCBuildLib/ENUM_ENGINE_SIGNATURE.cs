// Stands in for CoCBCBuildLib.ENUM_ENGINE_SIGNATURE of the CBC build COM library: the engine a build file is written for.
namespace CoCBCBuildLib
{
    public enum ENUM_ENGINE_SIGNATURE
    {
        // The callers pass values of this type through but name no member.
    }
}
