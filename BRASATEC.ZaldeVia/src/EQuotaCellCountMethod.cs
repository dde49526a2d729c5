using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// What a quota cell counts: completed respondents only, or also respondents still in the survey.
    /// </summary>
    public static class EQuotaCellCountMethod
    {
        public enum Enum
        {
            COMPLETES,
            IN_PROCESS
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.IN_PROCESS: return "IN_PROCESS";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "IN_PROCESS": return Enum.IN_PROCESS;
            }

            return Enum.COMPLETES;
        }
    }
}
