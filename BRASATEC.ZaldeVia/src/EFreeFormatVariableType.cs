/*
 * Translates the seven free-format variable kinds to and from their upper-case names, falling back
 * to UNDEFINED when text is unrecognised and to an empty string when a value has no name.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;

namespace BRASATEC.ZaldeVia
{
    public static class EFreeFormatVariableType
    {
        public enum Enum
        {
            UNDEFINED,
            COMBO,
            TEXT_AREA,
            TEXT,
            NUMERIC,
            CHECK_BOX,
            RADIO,
            HIDDEN
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.COMBO: return "COMBO";
                case Enum.TEXT_AREA: return "TEXT_AREA";
                case Enum.TEXT: return "TEXT";
                case Enum.NUMERIC: return "NUMERIC";
                case Enum.CHECK_BOX: return "CHECK_BOX";
                case Enum.RADIO: return "RADIO";
                case Enum.HIDDEN: return "HIDDEN";
            }

            // UNDEFINED has no case here, so it writes as an empty string that StringToEnum turns
            // back into UNDEFINED.
            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "COMBO": return Enum.COMBO;
                case "TEXT_AREA": return Enum.TEXT_AREA;
                // TEXT and TEXT_AREA are separate whole-string cases, so "TEXT_AREA" never
                // resolves to TEXT.
                case "TEXT": return Enum.TEXT;
                case "NUMERIC": return Enum.NUMERIC;
                case "CHECK_BOX": return Enum.CHECK_BOX;
                case "RADIO": return Enum.RADIO;
                case "HIDDEN": return Enum.HIDDEN;
            }

            // An unknown or empty name returns UNDEFINED; a null name throws on the ToUpper call
            // before any matching.
            return Enum.UNDEFINED;
        }
    }
}
