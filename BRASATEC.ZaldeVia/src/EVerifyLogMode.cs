using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// What the verify log shows: the errors that stop an action, or warnings the user may accept.
    /// </summary>
    public static class EVerifyLogMode
    {
        public enum Enum
        {
            ERROR,
            WARNING
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.WARNING: return "WARNING";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "WARNING": return Enum.WARNING;
            }

            return Enum.ERROR;
        }
    }
}
