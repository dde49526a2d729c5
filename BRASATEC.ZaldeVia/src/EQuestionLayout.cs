/*
 * Converts a question layout to and from a name. VERTICAL is the default member and is written as
 * an empty string. Any string except "HORIZONTAL", in any case, reads back as VERTICAL, so a blank
 * value gives a vertical layout.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Whether a question lays its items out vertically or horizontally.
    /// </summary>
    public static class EQuestionLayout
    {
        public enum Enum
        {
            VERTICAL,
            HORIZONTAL
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.HORIZONTAL: return "HORIZONTAL";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "HORIZONTAL": return Enum.HORIZONTAL;
            }

            return Enum.VERTICAL;
        }
    }
}
