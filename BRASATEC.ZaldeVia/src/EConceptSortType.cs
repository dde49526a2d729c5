using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// How a CBC task orders its concepts: as designed, in a random order, or in a fixed attribute order.
    /// </summary>
    public static class EConceptSortType
    {
        public enum Enum
        {
            SORT_NONE,
            SORT_RANDOM,
            SORT_FIXED,
            // Another name of SORT_NONE.
            NO_SORT = SORT_NONE
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.SORT_RANDOM: return "SORT_RANDOM";
                case Enum.SORT_FIXED: return "SORT_FIXED";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "SORT_RANDOM": return Enum.SORT_RANDOM;
                case "SORT_FIXED": return Enum.SORT_FIXED;
            }

            return Enum.SORT_NONE;
        }
    }
}
