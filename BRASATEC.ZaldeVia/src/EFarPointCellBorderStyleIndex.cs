using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The sides of a cell that CFarPointSpread.SetCellBorder draws; sides combine with |.
    /// </summary>
    public static class EFarPointCellBorderStyleIndex
    {
        [Flags]
        public enum Enum
        {
            RIGHT  = 1,
            BOTTOM = 2
        }
    }
}
