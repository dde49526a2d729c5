using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// When a skip is evaluated: before its question's page is shown (PRE_SKIP) or after the page is submitted (POST_SKIP). The study file stores the member as an Int32; EnumToString is the printed label.
    /// </summary>
    public static class ESkipType
    {
        public enum Enum
        {
            UNDEFINED = -1,
            PRE_SKIP,
            POST_SKIP
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.PRE_SKIP: return "Pre-Skip";
                case Enum.POST_SKIP: return "Post-Skip";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "PRE-SKIP": return Enum.PRE_SKIP;
                case "POST-SKIP": return Enum.POST_SKIP;
            }

            return Enum.UNDEFINED;
        }
    }
}
