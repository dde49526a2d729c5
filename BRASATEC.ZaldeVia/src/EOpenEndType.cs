/*
 * Converts an open-end type between enum and its name; FIXED and FREE round-trip
 * case-insensitively, UNDEFINED is written as an empty string, and unmatched text parses to
 * UNDEFINED.
 */
namespace BRASATEC.ZaldeVia {

    public static class EOpenEndType {
        public enum Enum { 
            UNDEFINED,
            FIXED,
            FREE
        };

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.FIXED: return "FIXED";
                case Enum.FREE: return "FREE";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            // A null strValue throws here at ToUpper.
            switch (strValue.ToUpper()) {
                case "FIXED": return Enum.FIXED;
                case "FREE": return Enum.FREE;
            }
            return Enum.UNDEFINED;
        }
    }
}
