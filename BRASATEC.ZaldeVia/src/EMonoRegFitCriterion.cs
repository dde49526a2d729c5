/*
 * Converts a fit criterion between enum and its member name; LINEAR_THETA and QUADRATIC_THETA
 * round-trip exactly, while UNDEFINED is written as an empty string and unmatched text parses to
 * UNDEFINED.
 */
namespace BRASATEC.ZaldeVia {

    public static class EMonoRegFitCriterion {
        public enum Enum { 
            UNDEFINED,
            LINEAR_THETA,
            QUADRATIC_THETA
        };

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.LINEAR_THETA: return "LINEAR_THETA";
                case Enum.QUADRATIC_THETA: return "QUADRATIC_THETA";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            // Input is upper-cased first, so letter case does not matter.
            switch (strValue.ToUpper()) {
                case "LINEAR_THETA": return Enum.LINEAR_THETA;
                case "QUADRATIC_THETA": return Enum.QUADRATIC_THETA;
            }
            return Enum.UNDEFINED;
        }

    }
}
