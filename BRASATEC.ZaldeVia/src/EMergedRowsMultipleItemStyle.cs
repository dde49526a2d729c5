using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// How merged rows show several items in one cell: one a line, or separated by commas.
    /// </summary>
    public static class EMergedRowsMultipleItemStyle
    {
        public enum Enum
        {
            LINE_BREAK,
            COMMA
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.COMMA: return "COMMA";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "COMMA": return Enum.COMMA;
            }

            return Enum.LINE_BREAK;
        }
    }
}
