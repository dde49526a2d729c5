/*
 * Converts a CBC response type between the enum and its upper-case name. When nothing matches, it
 * returns UNDEFINED or an empty string, depending on the direction.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// How respondents answer a CBC task: one choice, points allocated (constant sum) or best and worst.
    /// </summary>
    public static class ECbcResponseType
    {
        /// <summary>
        /// Unlike most enums here, UNDEFINED is 0 rather than -1. So default(Enum) and an unset
        /// field read as UNDEFINED, and DISCRETE_CHOICE is 1.
        /// </summary>
        public enum Enum
        {
            UNDEFINED,
            DISCRETE_CHOICE,
            CONSTANT_SUM,
            BEST_WORST
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.DISCRETE_CHOICE: return "DISCRETE_CHOICE";
                case Enum.CONSTANT_SUM: return "CONSTANT_SUM";
                case Enum.BEST_WORST: return "BEST_WORST";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "DISCRETE_CHOICE": return Enum.DISCRETE_CHOICE;
                case "CONSTANT_SUM": return Enum.CONSTANT_SUM;
                case "BEST_WORST": return Enum.BEST_WORST;
            }

            return Enum.UNDEFINED;
        }
    }
}
