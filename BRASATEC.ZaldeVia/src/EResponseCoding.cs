using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// How a CVA analysis recodes the ratings before estimating: not at all, centred on zero, or as logits.
    /// </summary>
    public static class EResponseCoding
    {
        public enum Enum
        {
            NONE = 0,
            ZERO_CENTER = 1,
            LOGIT = 2
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.ZERO_CENTER: return "ZERO_CENTER";
                case Enum.LOGIT: return "LOGIT";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "ZERO_CENTER": return Enum.ZERO_CENTER;
                case "LOGIT": return Enum.LOGIT;
            }

            return Enum.NONE;
        }
    }
}
