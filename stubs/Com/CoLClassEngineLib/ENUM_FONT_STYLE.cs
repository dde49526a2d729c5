// Stands in for CoLClassEngineLib.ENUM_FONT_STYLE of the latent class engine COM library: the font
// style of a report cell the engine writes through ILClassGrid.
namespace CoLClassEngineLib
{
    public enum ENUM_FONT_STYLE
    {
        ENUM_FONT_STYLE_NORMAL = 0,
        ENUM_FONT_STYLE_BOLD = 1,
        ENUM_FONT_STYLE_ITALIC = 2,
        ENUM_FONT_STYLE_BOLD_ITALIC = 3
    }
}
