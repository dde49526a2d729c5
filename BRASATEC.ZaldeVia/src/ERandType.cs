/*
 * Converts a randomization kind to and from its upper-case name, ignoring case on input. UNDEFINED
 * is distinct from NONE and has no name: it is written as an empty string, and an empty or unknown
 * name reads back as UNDEFINED, never as NONE.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// What a question or task template randomizes: nothing, all items, or a range of them.
    /// </summary>
    public static class ERandType
    {
        public enum Enum
        {
            UNDEFINED,
            NONE,
            ALL,
            RANGE
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.NONE: return "NONE";
                case Enum.ALL: return "ALL";
                case Enum.RANGE: return "RANGE";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "NONE": return Enum.NONE;
                case "ALL": return Enum.ALL;
                case "RANGE": return Enum.RANGE;
            }

            return Enum.UNDEFINED;
        }
    }
}
