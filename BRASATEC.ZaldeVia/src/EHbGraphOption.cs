/*
 * Converts the two graph averaging options to and from their upper-case names, with UNDEFINED for
 * anything unrecognised.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;

namespace BRASATEC.ZaldeVia
{
    public static class EHbGraphOption
    {
        public enum Enum
        {
            UNDEFINED,
            POP_AVG,
            POP_EXP_MOVING_AVG
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.POP_AVG: return "POP_AVG";
                case Enum.POP_EXP_MOVING_AVG: return "POP_EXP_MOVING_AVG";
            }

            // UNDEFINED writes as an empty string, which reads back as UNDEFINED.
            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "POP_AVG": return Enum.POP_AVG;
                case "POP_EXP_MOVING_AVG": return Enum.POP_EXP_MOVING_AVG;
            }

            // Whole-string matching keeps "POP_AVG" from matching POP_EXP_MOVING_AVG; unknown text
            // gives UNDEFINED.
            return Enum.UNDEFINED;
        }
    }
}
