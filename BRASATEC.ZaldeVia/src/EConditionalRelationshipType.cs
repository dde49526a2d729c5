/*
 * Maps the three conditional relationship kinds to and from their upper-case names, so they can be
 * stored as text and read back to the same value.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;


namespace BRASATEC.ZaldeVia
{
    public static class EConditionalRelationshipType
    {
        public enum Enum
        {
            PRICE,
            DISPLAY,
            DISPLAY_ACBC
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.PRICE: return "PRICE";
                case Enum.DISPLAY: return "DISPLAY";
                case Enum.DISPLAY_ACBC: return "DISPLAY_ACBC";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "PRICE": return Enum.PRICE;
                case "DISPLAY": return Enum.DISPLAY;
                case "DISPLAY_ACBC": return Enum.DISPLAY_ACBC;
            }

            // Matching ignores case, and any unknown name falls back to PRICE, so misspelled text
            // reads as PRICE instead of failing.
            return Enum.PRICE;
        }
    }
}
