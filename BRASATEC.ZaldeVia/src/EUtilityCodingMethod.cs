/*
 * Converts an attribute's coding method to and from its upper-case name, ignoring case on input.
 * UNDEFINED has no name: it is written as an empty string, and any empty or unknown name reads
 * back as UNDEFINED. This is distinct from EXCLUDED, an explicit choice that has its own name.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// How an attribute is coded in a utility estimation: part-worths, linear, log-linear or piecewise, user-specified values, or left out.
    /// </summary>
    public static class EUtilityCodingMethod
    {
        public enum Enum
        {
            UNDEFINED,
            PART_WORTH,
            LINEAR,
            LOG_LINEAR,
            PIECEWISE,
            USER_SPECIFY,
            EXCLUDED
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.PART_WORTH: return "PART_WORTH";
                case Enum.LINEAR: return "LINEAR";
                case Enum.LOG_LINEAR: return "LOG_LINEAR";
                case Enum.PIECEWISE: return "PIECEWISE";
                case Enum.USER_SPECIFY: return "USER_SPECIFY";
                case Enum.EXCLUDED: return "EXCLUDED";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                // The names keep their underscores, so "PART WORTH" or "LOG LINEAR" with a space
                // do not match and give UNDEFINED.
                case "PART_WORTH": return Enum.PART_WORTH;
                case "LINEAR": return Enum.LINEAR;
                case "LOG_LINEAR": return Enum.LOG_LINEAR;
                case "PIECEWISE": return Enum.PIECEWISE;
                case "USER_SPECIFY": return Enum.USER_SPECIFY;
                case "EXCLUDED": return Enum.EXCLUDED;
            }

            return Enum.UNDEFINED;
        }
    }
}
