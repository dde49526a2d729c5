/*
 * Converts the export file formats to and from their upper-case names: six real formats plus
 * UNDEFINED, which has no name of its own.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;


namespace BRASATEC.ZaldeVia
{
    public static class EExportFileTypes
    {
        public enum Enum
        {
            UNDEFINED,
            CSV,
            SPSS,
            TAB,
            EXCEL,
            EXCEL2007,
            OPEN_END
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.CSV: return "CSV";
                case Enum.SPSS: return "SPSS";
                case Enum.TAB: return "TAB";
                case Enum.EXCEL: return "EXCEL";
                case Enum.EXCEL2007: return "EXCEL2007";
                case Enum.OPEN_END: return "OPEN_END";
            }

            // UNDEFINED, and any integer cast to the enum that matches no member, writes as an
            // empty string.
            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "CSV": return Enum.CSV;
                case "SPSS": return Enum.SPSS;
                case "TAB": return Enum.TAB;
                case "EXCEL": return Enum.EXCEL;
                case "EXCEL2007": return Enum.EXCEL2007;
                case "OPEN_END": return Enum.OPEN_END;
            }

            // Matching ignores case, so "excel2007" gives EXCEL2007, and the switch compares whole
            // strings, so "EXCEL" matches only EXCEL. Unknown or empty text gives UNDEFINED.
            return Enum.UNDEFINED;
        }
    }
}
