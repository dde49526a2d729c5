/*
 * Translates the paper-and-pencil answer types to and from text, with UNDEFINED as the fallback
 * for anything unrecognised.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;

namespace BRASATEC.ZaldeVia
{
    public static class ECvaPaperAndPencilAnswerType
    {
        public enum Enum
        {
            UNDEFINED,
            RATING,
            CARD_NUMBERS
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.RATING: return "RATING";
                case Enum.CARD_NUMBERS: return "CARD_NUMBERS";
            }

            // UNDEFINED has no case, so it writes as an empty string.
            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "RATING": return Enum.RATING;
                case "CARD_NUMBERS": return Enum.CARD_NUMBERS;
            }

            // An empty or unknown name, including the empty string written for UNDEFINED, reads
            // back as UNDEFINED.
            return Enum.UNDEFINED;
        }
    }
}
