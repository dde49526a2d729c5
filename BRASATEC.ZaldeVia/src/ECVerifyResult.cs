using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The level of a verify result as an enum; cast to int it is the CVerifyResult.ErrorLevel that CVerifyResultCollection counts (1 warning, 2 error).
    /// </summary>
    public static class ECVerifyResult
    {
        public enum Enum
        {
            NONE = 0,
            WARNING = 1,
            ERROR = 2
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.WARNING: return "WARNING";
                case Enum.ERROR: return "ERROR";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "WARNING": return Enum.WARNING;
                case "ERROR": return Enum.ERROR;
            }

            return Enum.NONE;
        }
    }
}
