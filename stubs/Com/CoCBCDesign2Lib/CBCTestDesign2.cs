// Stands in for the CBCTestDesign2 coclass of the CBC design COM library (CoCBCDesign2Lib). The
// program only names it in its install probe, so it has no members.
namespace CoCBCDesign2Lib
{
    public class CBCTestDesign2
    {
    }
}
