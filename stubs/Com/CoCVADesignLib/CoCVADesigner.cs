// Stands in for the CoCVADesigner coclass of the CVA design COM library (CoCVADesignLib). The program only names it in
// its install probe, so it has no members.
namespace CoCVADesignLib
{
    public class CoCVADesigner
    {
    }
}
