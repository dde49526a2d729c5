using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// How an export writes a multiple-response question: a checked/unchecked column per item, the checked item numbers in columns, or all of them in one column.
    /// </summary>
    public static class EExportMultipleResponseFormat
    {
        public enum Enum
        {
            CHECKED_UNCHECKED,
            ITEM_NUMBERS,
            ITEM_NUMBERS_ONE_COLUMN
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.ITEM_NUMBERS: return "ITEM_NUMBERS";
                case Enum.ITEM_NUMBERS_ONE_COLUMN: return "ITEM_NUMBERS_ONE_COLUMN";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "ITEM_NUMBERS": return Enum.ITEM_NUMBERS;
                case "ITEM_NUMBERS_ONE_COLUMN": return Enum.ITEM_NUMBERS_ONE_COLUMN;
            }

            return Enum.CHECKED_UNCHECKED;
        }
    }
}
