/*
 * Maps a call-order setting to and from text; EnumToString writes mixed-case "Before" or "After",
 * and StringToEnum upper-cases its input, so those strings parse back to the same member.
 */
namespace BRASATEC.ZaldeVia {

    public static class EJavaScriptCallOrder {
        public enum Enum {
            UNDEFINED,
            BEFORE,
            AFTER
        };

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.BEFORE: return "Before";
                case Enum.AFTER: return "After";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            switch (strValue.ToUpper()) {
                case "BEFORE": return Enum.BEFORE;
                case "AFTER": return Enum.AFTER;
            }
            // Unrecognised text gives UNDEFINED.
            return Enum.UNDEFINED;
        }
    }
}
