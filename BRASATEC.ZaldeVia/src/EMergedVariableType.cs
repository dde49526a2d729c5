/*
 * Converts a merged variable's kind to and from its upper-case name, matching input in any case.
 * UNDEFINED is written as an empty string, and an empty or unrecognised name reads back as
 * UNDEFINED.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The kind of a merged variable of the respondent data; stored as an Int32.
    /// </summary>
    public static class EMergedVariableType
    {
        /// <summary>
        /// The kind is stored by number, so UNDEFINED is 0 and TEXT is 3. Appending a member keeps
        /// the existing numbers, but inserting one shifts them.
        /// </summary>
        public enum Enum
        {
            UNDEFINED,
            CATEGORICAL,
            CONTINUOUS,
            TEXT
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.CATEGORICAL: return "CATEGORICAL";
                case Enum.CONTINUOUS: return "CONTINUOUS";
                case Enum.TEXT: return "TEXT";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "CATEGORICAL": return Enum.CATEGORICAL;
                case "CONTINUOUS": return Enum.CONTINUOUS;
                case "TEXT": return Enum.TEXT;
            }

            return Enum.UNDEFINED;
        }
    }
}
