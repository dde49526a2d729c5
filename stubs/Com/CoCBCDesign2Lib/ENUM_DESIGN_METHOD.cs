// Stands in for CoCBCDesign2Lib.ENUM_DESIGN_METHOD of the CBC design COM library: the kind of CBC
// design to generate.
namespace CoCBCDesign2Lib
{
    public enum ENUM_DESIGN_METHOD
    {
        DM_INVALID = 0,
        DM_STANDARD = 1,
        DM_ALTERNATIVE_SPECIFIC = 2,
        DM_PARTIAL_PROFILE = 3
    }
}
