/*
 * Converts what a recode entry recodes to and from its upper-case name, ignoring case on input.
 * NO_RECODE is written as an empty string, and an empty or unrecognised name reads back as
 * NO_RECODE, so an unknown value means the entry recodes nothing.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// What a recode map entry recodes: nothing, a question's answer, a list item, an other-specify answer or a none-of-the-above answer.
    /// </summary>
    public static class ERecodeValue
    {
        public enum Enum
        {
            NO_RECODE,
            QUESTION,
            LIST,
            OTHER_SPECIFY,
            NONE_OF_THE_ABOVE
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.QUESTION: return "QUESTION";
                case Enum.LIST: return "LIST";
                case Enum.OTHER_SPECIFY: return "OTHER_SPECIFY";
                case Enum.NONE_OF_THE_ABOVE: return "NONE_OF_THE_ABOVE";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "QUESTION": return Enum.QUESTION;
                case "LIST": return Enum.LIST;
                // The underscores are part of the names, so "OTHER SPECIFY" with a space is not
                // matched and yields NO_RECODE.
                case "OTHER_SPECIFY": return Enum.OTHER_SPECIFY;
                case "NONE_OF_THE_ABOVE": return Enum.NONE_OF_THE_ABOVE;
            }

            return Enum.NO_RECODE;
        }
    }
}
