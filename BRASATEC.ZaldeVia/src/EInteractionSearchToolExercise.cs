/*
 * Converts the exercise kind to and from a name. CBC is written as an empty string, and every
 * string except "ACBC" in any case reads back as CBC, so a blank or unknown value selects CBC.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The kind of exercise the interaction search tool runs on.
    /// </summary>
    public static class EInteractionSearchToolExercise
    {
        public enum Enum
        {
            CBC,
            ACBC
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.ACBC: return "ACBC";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "ACBC": return Enum.ACBC;
            }

            return Enum.CBC;
        }
    }
}
