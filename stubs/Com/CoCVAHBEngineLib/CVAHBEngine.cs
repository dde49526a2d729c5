// Stands in for the CVAHBEngine coclass of the CVA HB engine COM library (CoCVAHBEngineLib). The program only names it in
// its install probe, so it has no members.
namespace CoCVAHBEngineLib
{
    public class CVAHBEngine
    {
    }
}
