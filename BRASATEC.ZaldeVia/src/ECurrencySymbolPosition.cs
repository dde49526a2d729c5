/*
 * Converts a currency symbol position between its enum value and its upper-case name; BEFORE and
 * AFTER round-trip exactly, while UNDEFINED and any cast value without a case are written as an
 * empty string.
 */
namespace BRASATEC.ZaldeVia {

    public static class ECurrencySymbolPosition {
        public enum Enum { 
            UNDEFINED, 
            BEFORE,
            AFTER
        };

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.BEFORE: return "BEFORE";
                case Enum.AFTER: return "AFTER";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            // Input is upper-cased first, so "after" gives AFTER; unmatched text gives UNDEFINED,
            // and a null string throws at ToUpper.
            switch (strValue.ToUpper()) {
                case "BEFORE": return Enum.BEFORE;
                case "AFTER": return Enum.AFTER;
            }
            return Enum.UNDEFINED;
        }
    }
}
