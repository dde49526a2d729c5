// Stands in for the CBCHBEngineClass class of the CBC HB engine COM library (CoCBCHBEngineLib), the
// creatable class behind the CBCHBEngine coclass.
namespace CoCBCHBEngineLib
{
    public class CBCHBEngineClass : CBCHBEngine
    {
    }
}
