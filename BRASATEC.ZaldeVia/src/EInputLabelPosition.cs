/*
 * Maps the input label positions to text and back, with UNDEFINED for anything unrecognised.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;


namespace BRASATEC.ZaldeVia
{
    public static class EInputLabelPosition
    {
        public enum Enum
        {
            UNDEFINED,
            LEFT,
            RIGHT
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                // Unlike the other converters, these names are written in lower case. StringToEnum
                // upper-cases its input, so "left" still reads back as LEFT.
                case Enum.LEFT: return "left";
                case Enum.RIGHT: return "right";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "LEFT": return Enum.LEFT;
                case "RIGHT": return Enum.RIGHT;
            }

            // Any other text, including the empty string written for UNDEFINED, returns UNDEFINED.
            return Enum.UNDEFINED;
        }
    }
}
