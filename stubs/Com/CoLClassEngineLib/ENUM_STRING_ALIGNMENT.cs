// Stands in for CoLClassEngineLib.ENUM_STRING_ALIGNMENT of the latent class engine COM library: the
// alignment of a report cell the engine writes through ILClassGrid.
namespace CoLClassEngineLib
{
    public enum ENUM_STRING_ALIGNMENT
    {
        ENUM_STRING_ALIGNMENT_LEFT = 0,
        ENUM_STRING_ALIGNMENT_CENTER = 1,
        ENUM_STRING_ALIGNMENT_RIGHT = 2
    }
}
