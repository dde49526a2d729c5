// Stands in for CoLClassEngineLib.ENUM_CELL_STYLE of the latent class engine COM library: flags for
// a report cell the engine writes through ILClassGrid (the callers test them with HasFlag).
using System;

namespace CoLClassEngineLib
{
    [Flags]
    public enum ENUM_CELL_STYLE
    {
        ENUM_CELL_STYLE_NONE = 0,
        ENUM_CELL_STYLE_MERGE_ACROSS = 1,
        ENUM_CELL_STYLE_ADJUST_WIDTH = 2,
        ENUM_CELL_STYLE_ADJUST_HEIGHT = 4,
        ENUM_CELL_STYLE_UNDERLINE = 8,
        ENUM_CELL_STYLE_UNDERLINE_DOUBLE = 16
    }
}
