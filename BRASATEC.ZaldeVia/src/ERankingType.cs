using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// How respondents enter ranks in a ranking question: choosing from combo boxes or typing numbers.
    /// </summary>
    public static class ERankingType
    {
        public enum Enum
        {
            UNDEFINED,
            COMBO,
            NUMERIC
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.COMBO: return "COMBO";
                case Enum.NUMERIC: return "NUMERIC";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "COMBO": return Enum.COMBO;
                case "NUMERIC": return Enum.NUMERIC;
            }

            return Enum.UNDEFINED;
        }
    }
}
