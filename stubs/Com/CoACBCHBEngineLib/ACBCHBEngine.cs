// Stands in for the ACBCHBEngine coclass of the ACBC HB engine COM library (CoACBCHBEngineLib). The program only names it in
// its install probe, so it has no members.
namespace CoACBCHBEngineLib
{
    public class ACBCHBEngine
    {
    }
}
