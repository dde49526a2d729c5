/*
 * Converts a CBC design type between the enum and its name; an unknown member gives an empty
 * string and an unknown name gives UNDEFINED.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The design of a CBC exercise. STANDARD and FULL_PROFILE are other names of TRADITIONAL (full-profile) and share its value.
    /// </summary>
    public static class ECbcDesignType
    {
        public enum Enum
        {
            UNDEFINED = -1,
            TRADITIONAL = 0,
            STANDARD = TRADITIONAL,
            FULL_PROFILE = TRADITIONAL,
            ALT_SPECIFIC = 1,
            PARTIAL_PROFILE = 2
        };

        public static string EnumToString(Enum enumValue)
        {
            // The TRADITIONAL case also catches STANDARD and FULL_PROFILE, since all three are 0,
            // so either alias prints as "TRADITIONAL". A separate case for an alias would be a
            // duplicate label and would not compile.
            switch (enumValue)
            {
                case Enum.TRADITIONAL: return "TRADITIONAL";
                case Enum.ALT_SPECIFIC: return "ALT_SPECIFIC";
                case Enum.PARTIAL_PROFILE: return "PARTIAL_PROFILE";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            // For value 0 only "TRADITIONAL" is matched; the alias names parse to UNDEFINED.
            switch (strValue.ToUpper())
            {
                case "TRADITIONAL": return Enum.TRADITIONAL;
                case "ALT_SPECIFIC": return Enum.ALT_SPECIFIC;
                case "PARTIAL_PROFILE": return Enum.PARTIAL_PROFILE;
            }

            return Enum.UNDEFINED;
        }
    }
}
