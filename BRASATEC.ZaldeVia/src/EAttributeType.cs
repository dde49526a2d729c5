using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The kind of an attribute: a plain attribute, an ACBC attribute, the ACBC summed-price attribute or a placeholder.
    /// </summary>
    public static class EAttributeType
    {
        public enum Enum
        {
            STANDARD,
            ACBC,
            SUMMED_PRICE,
            PLACEHOLDER
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.ACBC: return "ACBC";
                case Enum.SUMMED_PRICE: return "SUMMED_PRICE";
                case Enum.PLACEHOLDER: return "PLACEHOLDER";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "ACBC": return Enum.ACBC;
                case "SUMMED_PRICE": return Enum.SUMMED_PRICE;
                case "PLACEHOLDER": return Enum.PLACEHOLDER;
            }

            return Enum.STANDARD;
        }
    }
}
