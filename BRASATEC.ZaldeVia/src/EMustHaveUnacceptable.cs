/*
 * Converts an acceptability mark between enum and text, with integer values -1, 0 and 1 for
 * UNACCEPTABLE, ACCEPTABLE and MUST_HAVE, so default(Enum) is ACCEPTABLE.
 */
namespace BRASATEC.ZaldeVia {
    
    public static class EMustHaveUnacceptable {
        public enum Enum {
            UNACCEPTABLE    = -1,
            ACCEPTABLE      = 0,
            MUST_HAVE       = 1,
        };

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.UNACCEPTABLE: return "UNACCEPTABLE";
                case Enum.ACCEPTABLE: return "ACCEPTABLE";
                case Enum.MUST_HAVE: return "MUST_HAVE";

            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            switch (strValue.ToUpper()) {
                case "UNACCEPTABLE": return Enum.UNACCEPTABLE;
                case "ACCEPTABLE": return Enum.ACCEPTABLE;
                case "MUST_HAVE": return Enum.MUST_HAVE;
            }
            // Unmatched text falls back to UNACCEPTABLE, not to the zero value ACCEPTABLE; "must
            // have" with a space, for example, gives UNACCEPTABLE.
            return Enum.UNACCEPTABLE;
        }

    }

}
