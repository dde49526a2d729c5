using System;
using System.ComponentModel;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// How analysis results number respondents. NOT_USED1 and NOT_USED2 are the former user-name and password numberings that version 1 study files can still hold; loading converts them to OTHER.
    /// </summary>
    public static class ERespondentNumbering
    {
        public enum Enum
        {
            UNDEFINED,
            [Description("Internal Respondent Number")]
            INTERNAL,
            [Description("Sequential Respondent Number")]
            SEQUENTIAL,
            [Description("Other Variable")]
            OTHER,
            NOT_USED1,
            NOT_USED2
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.INTERNAL: return "INTERNAL";
                case Enum.SEQUENTIAL: return "SEQUENTIAL";
                case Enum.OTHER: return "OTHER";
                case Enum.NOT_USED1: return "NOT_USED1";
                case Enum.NOT_USED2: return "NOT_USED2";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "INTERNAL": return Enum.INTERNAL;
                case "SEQUENTIAL": return Enum.SEQUENTIAL;
                case "OTHER": return Enum.OTHER;
                case "NOT_USED1": return Enum.NOT_USED1;
                case "NOT_USED2": return Enum.NOT_USED2;
            }

            return Enum.UNDEFINED;
        }
    }
}
