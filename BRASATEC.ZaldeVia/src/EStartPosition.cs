using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Where the handle of a semantic differential slider starts; CUSTOM uses the question's own position. EnumToString is the printed name, written in lower case to the questionnaire.
    /// </summary>
    public static class EStartPosition
    {
        public enum Enum
        {
            DEFAULT,
            LEFT,
            CENTER,
            RIGHT,
            CUSTOM
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.LEFT: return "Left";
                case Enum.CENTER: return "Center";
                case Enum.RIGHT: return "Right";
                case Enum.CUSTOM: return "Custom";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "LEFT": return Enum.LEFT;
                case "CENTER": return Enum.CENTER;
                case "RIGHT": return Enum.RIGHT;
                case "CUSTOM": return Enum.CUSTOM;
            }

            return Enum.DEFAULT;
        }
    }
}
