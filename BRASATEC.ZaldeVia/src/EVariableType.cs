using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The kind of a variable of the respondent data that the program adds to the fields the survey collects.
    /// </summary>
    public static class EVariableType
    {
        public enum Enum
        {
            AUTO_FIELD,
            SEGMENT_VARIABLE,
            WEIGHT_VARIABLE,
            MERGED_VARIABLE
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.SEGMENT_VARIABLE: return "SEGMENT_VARIABLE";
                case Enum.WEIGHT_VARIABLE: return "WEIGHT_VARIABLE";
                case Enum.MERGED_VARIABLE: return "MERGED_VARIABLE";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "SEGMENT_VARIABLE": return Enum.SEGMENT_VARIABLE;
                case "WEIGHT_VARIABLE": return Enum.WEIGHT_VARIABLE;
                case "MERGED_VARIABLE": return Enum.MERGED_VARIABLE;
            }

            return Enum.AUTO_FIELD;
        }
    }
}
