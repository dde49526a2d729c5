/*
 * Links a missing-levels setting to two forms: an upper-case name through EnumToString and
 * StringToEnum, and a list index through GetOptions, EnumToOption and OptionToEnum. Each label's
 * position in GetOptions equals its option number, so a list built from that array can be set with
 * EnumToOption and read back with OptionToEnum.
 */
namespace BRASATEC.ZaldeVia {

    public static class EMissingLevels {
        public enum Enum {
            UNDEFINED, 
            INFERIOR,
            UNAVAILABLE,
            MISSING
        };

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.INFERIOR: return "INFERIOR";
                case Enum.UNAVAILABLE: return "UNAVAILABLE";
                case Enum.MISSING: return "MISSING";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            switch (strValue.ToUpper()) {
                case "INFERIOR": return Enum.INFERIOR;
                case "UNAVAILABLE": return Enum.UNAVAILABLE;
                case "MISSING": return Enum.MISSING;
            }
            return Enum.UNDEFINED;
        }

        public static string[] GetOptions() {
            // A new array is built on each call, so changes a caller makes to the returned array
            // do not reach later calls.
            string[] data = {
                "Inferior to Included Levels",
                "Unavailable (Zero Probability of Choice)",
                "Missing at Random (Imputed from Population Information)"
            };

            return data;
        }

        public static int EnumToOption(Enum enumValue) {
            switch (enumValue) {
                case Enum.INFERIOR: return 0;
                case Enum.UNAVAILABLE: return 1;
                case Enum.MISSING: return 2;
            }
            // UNDEFINED maps to option 0, the same as INFERIOR, so a round trip turns UNDEFINED
            // into INFERIOR.
            return 0;
        }

        public static Enum OptionToEnum(int lValue) {
            switch (lValue) {
                case 0: return Enum.INFERIOR;
                case 1: return Enum.UNAVAILABLE;
                case 2: return Enum.MISSING;
            }
            // Out-of-range indices such as -1 or 3 also yield INFERIOR.
            return Enum.INFERIOR;
        }

    }
}
