/*
 * Translates the web task types to and from text, with UNDEFINED as the fallback in both
 * directions.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;

namespace BRASATEC.ZaldeVia
{
    public static class ECvaWebTaskType
    {
        public enum Enum
        {
            UNDEFINED,
            PAIRWISE,
            SINGLE
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.PAIRWISE: return "PAIRWISE";
                case Enum.SINGLE: return "SINGLE";
            }

            // UNDEFINED has no case and writes as an empty string.
            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "PAIRWISE": return Enum.PAIRWISE;
                case "SINGLE": return Enum.SINGLE;
            }

            // Reading ignores case, so "pairwise" yields PAIRWISE; anything else yields UNDEFINED.
            return Enum.UNDEFINED;
        }
    }
}
