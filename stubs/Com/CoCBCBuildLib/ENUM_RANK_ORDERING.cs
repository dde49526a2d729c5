// Stands in for CoCBCBuildLib.ENUM_RANK_ORDERING of the CBC build COM library: the a priori order of an attribute's levels.
namespace CoCBCBuildLib
{
    public enum ENUM_RANK_ORDERING
    {
        RO_NONE = 0
    }
}
