using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Where an ACA exercise takes prior attribute importances from: equal importances, group means of earlier respondents, or a script.
    /// </summary>
    public static class EAcaImportancesSource
    {
        public enum Enum
        {
            UNDEFINED,
            EQUAL,
            GROUP_MEANS,
            SCRIPT
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.EQUAL: return "EQUAL";
                case Enum.GROUP_MEANS: return "GROUP_MEANS";
                case Enum.SCRIPT: return "SCRIPT";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "EQUAL": return Enum.EQUAL;
                case "GROUP_MEANS": return Enum.GROUP_MEANS;
                case "SCRIPT": return Enum.SCRIPT;
            }

            return Enum.UNDEFINED;
        }
    }
}
