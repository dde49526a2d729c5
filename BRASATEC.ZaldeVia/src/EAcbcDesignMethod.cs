using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// How the ACBC designer builds near-neighbour concepts: by attribute balance only, or mixed.
    /// </summary>
    public static class EAcbcDesignMethod
    {
        public enum Enum
        {
            ATTRIBUTE_BALANCE,
            MIXED
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.MIXED: return "MIXED";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "MIXED": return Enum.MIXED;
            }

            return Enum.ATTRIBUTE_BALANCE;
        }
    }
}
