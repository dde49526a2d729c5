// Stands in for the ACAHBEngine coclass of the ACA HB engine COM library (CoACAHBEngineLib). The program only names it in
// its install probe, so it has no members.
namespace CoACAHBEngineLib
{
    public class ACAHBEngine
    {
    }
}
