// Stands in for the CBCLogit coclass of the CBC logit COM library (CoCBCLogitLib). The program only names it in
// its install probe, so it has no members.
namespace CoCBCLogitLib
{
    public class CBCLogit
    {
    }
}
