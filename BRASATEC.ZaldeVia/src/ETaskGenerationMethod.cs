/*
 * Converts the random task generation method between the enum, a display name with spaces, and a
 * zero-based index into the design method combo box. EnumToString and StringToEnum share the
 * display names. GetOptions lists the same names in member order, so option i is the member
 * numbered i.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// How the CBC designer generates random tasks. EnumToString is the name the design summary and the study printout show.
    /// </summary>
    public static class ETaskGenerationMethod
    {
        public enum Enum
        {
            /// <summary>
            /// The value -1 keeps UNDEFINED out of the option range, so COMPLETE_ENUMERATION
            /// through BALANCED_OVERLAP are 0 to 3, the same as their combo box indices.
            /// </summary>
            UNDEFINED = -1,
            COMPLETE_ENUMERATION,
            SHORTCUT,
            RANDOM,
            BALANCED_OVERLAP
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.COMPLETE_ENUMERATION: return "Complete Enumeration";
                case Enum.SHORTCUT: return "Shortcut";
                case Enum.RANDOM: return "Random";
                case Enum.BALANCED_OVERLAP: return "Balanced Overlap";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "COMPLETE ENUMERATION": return Enum.COMPLETE_ENUMERATION;
                case "SHORTCUT": return Enum.SHORTCUT;
                case "RANDOM": return Enum.RANDOM;
                case "BALANCED OVERLAP": return Enum.BALANCED_OVERLAP;
            }

            return Enum.UNDEFINED;
        }

        /// <summary>
        /// The entries of the design method combo box; index order matches EnumToOption and OptionToEnum.
        /// </summary>
        public static string[] GetOptions()
        {
            return new string[] { "Complete Enumeration", "Shortcut", "Random", "Balanced Overlap" };
        }

        public static int EnumToOption(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.SHORTCUT: return 1;
                case Enum.RANDOM: return 2;
                case Enum.BALANCED_OVERLAP: return 3;
            }

            // COMPLETE_ENUMERATION and UNDEFINED both give option 0, so an unset method shows as
            // Complete Enumeration.
            return 0;
        }

        public static Enum OptionToEnum(int lOption)
        {
            switch (lOption)
            {
                case 1: return Enum.SHORTCUT;
                case 2: return Enum.RANDOM;
                case 3: return Enum.BALANCED_OVERLAP;
            }

            // Option 0, -1 and any index above 3 all give COMPLETE_ENUMERATION. For example,
            // option 2 gives RANDOM, whose display name is "Random".
            return Enum.COMPLETE_ENUMERATION;
        }
    }
}
