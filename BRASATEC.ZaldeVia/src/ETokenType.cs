/*
 * Converts a token kind to and from its upper-case name, ignoring case on input. UNDEFINED has no
 * name: it is written as an empty string, and any empty or unrecognised name reads back as
 * UNDEFINED.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The kind of a token the script lexer (CSSILexer) reads.
    /// </summary>
    public static class ETokenType
    {
        public enum Enum
        {
            /// <summary>
            /// UNDEFINED is 0, so a default-initialised token kind is UNDEFINED.
            /// </summary>
            UNDEFINED,
            SYMBOL,
            NUMBER,
            STRING,
            OPERATOR,
            UNVERIFIED_PERL
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.SYMBOL: return "SYMBOL";
                case Enum.NUMBER: return "NUMBER";
                case Enum.STRING: return "STRING";
                case Enum.OPERATOR: return "OPERATOR";
                case Enum.UNVERIFIED_PERL: return "UNVERIFIED_PERL";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "SYMBOL": return Enum.SYMBOL;
                case "NUMBER": return Enum.NUMBER;
                case "STRING": return Enum.STRING;
                case "OPERATOR": return Enum.OPERATOR;
                // The whole name, underscore included, must match; "UNVERIFIED PERL" or "PERL" on
                // its own gives UNDEFINED.
                case "UNVERIFIED_PERL": return Enum.UNVERIFIED_PERL;
            }

            return Enum.UNDEFINED;
        }
    }
}
