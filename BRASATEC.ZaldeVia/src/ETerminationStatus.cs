using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The status a terminating question gives the respondent, numbered as the interview engine codes it: 4 disqualified, 5 qualified/complete.
    /// </summary>
    public static class ETerminationStatus
    {
        public enum Enum
        {
            UNDEFINED = 0,
            TERM_INCOMPLETE = 4,
            TERM_COMPLETE = 5
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.TERM_INCOMPLETE: return "TERM_INCOMPLETE";
                case Enum.TERM_COMPLETE: return "TERM_COMPLETE";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "TERM_INCOMPLETE": return Enum.TERM_INCOMPLETE;
                case "TERM_COMPLETE": return Enum.TERM_COMPLETE;
            }

            return Enum.UNDEFINED;
        }
    }
}
