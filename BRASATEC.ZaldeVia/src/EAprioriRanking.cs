/*
 * Converts an attribute's a priori level order between the enum and its upper-case name; an
 * unknown member gives an empty string and an unknown name gives UNDEFINED.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The a priori order of an attribute's levels.
    /// </summary>
    public static class EAprioriRanking
    {
        /// <summary>
        /// NONE is 0 and is therefore the default value; UNDEFINED at -1 is what an unparseable
        /// name produces.
        /// </summary>
        public enum Enum
        {
            UNDEFINED = -1,
            NONE,
            BEST_TO_WORST,
            WORST_TO_BEST
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.NONE: return "NONE";
                case Enum.BEST_TO_WORST: return "BEST_TO_WORST";
                case Enum.WORST_TO_BEST: return "WORST_TO_BEST";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "NONE": return Enum.NONE;
                case "BEST_TO_WORST": return Enum.BEST_TO_WORST;
                case "WORST_TO_BEST": return Enum.WORST_TO_BEST;
            }

            return Enum.UNDEFINED;
        }
    }
}
