/*
 * Converts the six conditional text positions between enum values and their upper-case names, so a
 * stored name reads back to the same value.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;


namespace BRASATEC.ZaldeVia
{
    public static class EConditionalTextPosition
    {
        public enum Enum
        {
            TOP,
            BOTTOM,
            ATTRIBUTE,
            LEFT,
            RIGHT,
            CUSTOM
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.TOP: return "TOP";
                case Enum.BOTTOM: return "BOTTOM";
                case Enum.ATTRIBUTE: return "ATTRIBUTE";
                case Enum.LEFT: return "LEFT";
                case Enum.RIGHT: return "RIGHT";
                case Enum.CUSTOM: return "CUSTOM";
            }

            // Reached only for a value outside the six named members, such as a cast integer, and
            // yields an empty string.
            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "TOP": return Enum.TOP;
                case "BOTTOM": return Enum.BOTTOM;
                case "ATTRIBUTE": return Enum.ATTRIBUTE;
                case "LEFT": return Enum.LEFT;
                case "RIGHT": return Enum.RIGHT;
                case "CUSTOM": return Enum.CUSTOM;
            }

            // Lookup ignores case, so "bottom" gives BOTTOM; unknown or empty text defaults to
            // TOP.
            return Enum.TOP;
        }
    }
}
