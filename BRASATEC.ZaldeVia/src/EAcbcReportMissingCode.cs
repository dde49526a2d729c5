using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// How the ACBC counts report writes levels or attributes a respondent never saw: blank, as zero, or counted as acceptable or unacceptable.
    /// </summary>
    public static class EAcbcReportMissingCode
    {
        public enum Enum
        {
            MISSING,
            ZERO,
            ACCEPTABLE,
            UNACCEPTABLE
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.ZERO: return "ZERO";
                case Enum.ACCEPTABLE: return "ACCEPTABLE";
                case Enum.UNACCEPTABLE: return "UNACCEPTABLE";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "ZERO": return Enum.ZERO;
                case "ACCEPTABLE": return Enum.ACCEPTABLE;
                case "UNACCEPTABLE": return Enum.UNACCEPTABLE;
            }

            return Enum.MISSING;
        }
    }
}
