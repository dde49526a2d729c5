using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A three-way setting: DEFAULT (follow the exercise or study setting), YES or NO. The study file stores the
    /// member as an Int32. The Yes/No helpers serve two-entry combo boxes whose index 0 is Yes and 1 is No.
    /// </summary>
    public static class EYesNo
    {
        public enum Enum
        {
            UNDEFINED = -1,
            DEFAULT,
            YES,
            NO
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.DEFAULT: return "DEFAULT";
                case Enum.YES: return "YES";
                case Enum.NO: return "NO";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "DEFAULT": return Enum.DEFAULT;
                case "YES": return Enum.YES;
                case "NO": return Enum.NO;
            }

            return Enum.UNDEFINED;
        }

        /// <summary>
        /// The entries of a Default/Yes/No combo box; index order matches EnumToOption and OptionToEnum.
        /// </summary>
        public static string[] GetOptions()
        {
            return new string[] { "Default", "Yes", "No" };
        }

        public static int EnumToOption(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.YES: return 1;
                case Enum.NO: return 2;
            }

            return 0;
        }

        public static Enum OptionToEnum(int lOption)
        {
            switch (lOption)
            {
                case 1: return Enum.YES;
                case 2: return Enum.NO;
            }

            return Enum.DEFAULT;
        }

        /// <summary>
        /// The entries of a Yes/No combo box: index 0 is Yes, 1 is No.
        /// </summary>
        public static string[] GetYesNoOptions()
        {
            return new string[] { "Yes", "No" };
        }

        public static bool YesNoOptionToBoolean(int lOption)
        {
            return lOption == 0;
        }

        public static int BooleanToYesNoOption(bool bValue)
        {
            return bValue ? 0 : 1;
        }
    }
}
