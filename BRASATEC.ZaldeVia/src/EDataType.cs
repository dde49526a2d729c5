using System;
using System.ComponentModel;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The data type of a pass-in, password or data field; the study file stores the member as an Int32.
    /// </summary>
    public static class EDataType
    {
        public enum Enum
        {
            UNDEFINED,
            [Description("Text")]
            TEXT,
            [Description("Whole Number")]
            INTEGER,
            [Description("Decimal")]
            NUMERIC
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.TEXT: return "TEXT";
                case Enum.INTEGER: return "INTEGER";
                case Enum.NUMERIC: return "NUMERIC";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "TEXT": return Enum.TEXT;
                case "INTEGER": return Enum.INTEGER;
                case "NUMERIC": return Enum.NUMERIC;
            }

            return Enum.UNDEFINED;
        }
    }
}
