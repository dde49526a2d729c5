using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Whether a check-box question checks how many boxes are checked (a range) or not.
    /// </summary>
    public static class ECheckVerificationType
    {
        public enum Enum
        {
            NONE,
            RANGE
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.RANGE: return "RANGE";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "RANGE": return Enum.RANGE;
            }

            return Enum.NONE;
        }
    }
}
