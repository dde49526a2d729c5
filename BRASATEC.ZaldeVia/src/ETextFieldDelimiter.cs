/*
 * Converts the text field quote setting to and from its upper-case name, ignoring case on input.
 * NO_DELIMITER is written as an empty string, and an empty or unknown name reads back as
 * NO_DELIMITER, so any unrecognised setting means no delimiter.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The quote a text file puts around its text fields.
    /// </summary>
    public static class ETextFieldDelimiter
    {
        /// <summary>
        /// NO_DELIMITER is 0, which is the enum's default value.
        /// </summary>
        public enum Enum
        {
            NO_DELIMITER,
            DOUBLE_QUOTE_DELIMITER,
            SINGLE_QUOTE_DELIMITER
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.DOUBLE_QUOTE_DELIMITER: return "DOUBLE_QUOTE_DELIMITER";
                case Enum.SINGLE_QUOTE_DELIMITER: return "SINGLE_QUOTE_DELIMITER";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "DOUBLE_QUOTE_DELIMITER": return Enum.DOUBLE_QUOTE_DELIMITER;
                case "SINGLE_QUOTE_DELIMITER": return Enum.SINGLE_QUOTE_DELIMITER;
            }

            return Enum.NO_DELIMITER;
        }
    }
}
