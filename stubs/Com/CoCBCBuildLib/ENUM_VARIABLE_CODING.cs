// Stands in for CoCBCBuildLib.ENUM_VARIABLE_CODING of the CBC build COM library: how attribute levels become design variables.
namespace CoCBCBuildLib
{
    public enum ENUM_VARIABLE_CODING
    {
        VC_DUMMY = 0
    }
}
