using System;

namespace BRASATEC.Data.IO
{
    /// <summary>
    /// The numeric value of an enum member in the 16-bit form the engine settings blocks store.
    /// </summary>
    public static class EnumValueExtensions
    {
        public static short ToInt16(this Enum value)
        {
            return Convert.ToInt16(value);
        }
    }
}
