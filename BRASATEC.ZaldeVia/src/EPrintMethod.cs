/*
 * Converts a print method between enum and its name; TEXT and GRAPHICAL round-trip
 * case-insensitively, UNDEFINED (value 0) is written as an empty string, and unmatched text parses
 * to UNDEFINED.
 */
namespace BRASATEC.ZaldeVia {

    public static class EPrintMethod {
        public enum Enum {
            UNDEFINED,
            TEXT,
            GRAPHICAL
        };

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.TEXT: return "TEXT";
                case Enum.GRAPHICAL: return "GRAPHICAL";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            switch (strValue.ToUpper()) {
                case "TEXT": return Enum.TEXT;
                case "GRAPHICAL": return Enum.GRAPHICAL;
            }
            return Enum.UNDEFINED;
        }
    }
}
