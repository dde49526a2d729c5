// Stands in for the LClassEngineClass class of the latent class engine COM library
// (CoLClassEngineLib), the creatable class behind the LClassEngine coclass.
namespace CoLClassEngineLib
{
    public class LClassEngineClass : LClassEngine
    {
    }
}
