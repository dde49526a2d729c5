/*
 * Converts the progress bar position to and from a name. TOP is the first member, and so the
 * enum's default, and it is written as an empty string. Every string other than "BOTTOM", in any
 * case, reads back as TOP.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Where the survey pages show the progress bar.
    /// </summary>
    public static class EProgressBarPosition
    {
        public enum Enum
        {
            TOP,
            BOTTOM
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.BOTTOM: return "BOTTOM";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "BOTTOM": return Enum.BOTTOM;
            }

            return Enum.TOP;
        }
    }
}
