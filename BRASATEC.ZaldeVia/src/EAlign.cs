using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Horizontal and vertical alignment of questionnaire elements. The study file stores the member as an
    /// Int32; the questionnaire writers write EnumToString in lower case ("left", "top" ...) and leave DEFAULT out.
    /// </summary>
    public static class EAlign
    {
        public enum Enum
        {
            UNDEFINED = -1,
            DEFAULT,
            LEFT,
            CENTER,
            RIGHT,
            TOP,
            BOTTOM
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.DEFAULT: return "DEFAULT";
                case Enum.LEFT: return "LEFT";
                case Enum.CENTER: return "CENTER";
                case Enum.RIGHT: return "RIGHT";
                case Enum.TOP: return "TOP";
                case Enum.BOTTOM: return "BOTTOM";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "DEFAULT": return Enum.DEFAULT;
                case "LEFT": return Enum.LEFT;
                case "CENTER": return Enum.CENTER;
                case "RIGHT": return Enum.RIGHT;
                case "TOP": return Enum.TOP;
                case "BOTTOM": return Enum.BOTTOM;
            }

            return Enum.UNDEFINED;
        }

        /// <summary>
        /// The entries of a Default/Left/Center/Right combo box; index order matches EnumToLcrOption and LcrOptionToEnum.
        /// </summary>
        public static string[] GetLcrOptions()
        {
            return new string[] { "Default", "Left", "Center", "Right" };
        }

        public static int EnumToLcrOption(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.LEFT: return 1;
                case Enum.CENTER: return 2;
                case Enum.RIGHT: return 3;
            }

            // DEFAULT and the values the list does not offer show as Default.
            return 0;
        }

        public static Enum LcrOptionToEnum(int lOption)
        {
            switch (lOption)
            {
                case 1: return Enum.LEFT;
                case 2: return Enum.CENTER;
                case 3: return Enum.RIGHT;
            }

            return Enum.DEFAULT;
        }

        /// <summary>
        /// The entries of a Default/Left/Right combo box; index order matches EnumToLrOption and LrOptionToEnum.
        /// </summary>
        public static string[] GetLrOptions()
        {
            return new string[] { "Default", "Left", "Right" };
        }

        public static int EnumToLrOption(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.LEFT: return 1;
                case Enum.RIGHT: return 2;
            }

            return 0;
        }

        public static Enum LrOptionToEnum(int lOption)
        {
            switch (lOption)
            {
                case 1: return Enum.LEFT;
                case 2: return Enum.RIGHT;
            }

            return Enum.DEFAULT;
        }

        /// <summary>
        /// The entries of a Default/Top/Center/Bottom combo box; index order matches EnumToTcbOption and TcbOptionToEnum.
        /// </summary>
        public static string[] GetTcbOptions()
        {
            return new string[] { "Default", "Top", "Center", "Bottom" };
        }

        public static int EnumToTcbOption(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.TOP: return 1;
                case Enum.CENTER: return 2;
                case Enum.BOTTOM: return 3;
            }

            return 0;
        }

        public static Enum TcbOptionToEnum(int lOption)
        {
            switch (lOption)
            {
                case 1: return Enum.TOP;
                case 2: return Enum.CENTER;
                case 3: return Enum.BOTTOM;
            }

            return Enum.DEFAULT;
        }
    }
}
