/*
 * Converts grid direction between the enum and the names "ROWS" and "COLS", with UNDEFINED as the
 * fallback.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;

namespace BRASATEC.ZaldeVia
{
    public static class EGridDirection
    {
        public enum Enum
        {
            UNDEFINED,
            ROWS,
            COLS
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.ROWS: return "ROWS";
                case Enum.COLS: return "COLS";
            }

            // UNDEFINED writes as an empty string.
            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "ROWS": return Enum.ROWS;
                case "COLS": return Enum.COLS;
            }

            // Matching ignores case, so "cols" gives COLS; anything else, including the empty
            // string, gives UNDEFINED.
            return Enum.UNDEFINED;
        }
    }
}
