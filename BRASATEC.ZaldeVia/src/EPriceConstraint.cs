/*
 * Converts a price constraint between enum and its name. NONE is a real member, written as "NONE"
 * and parsed back to NONE, while UNDEFINED, value 0, is written as an empty string and is the
 * result for unmatched text, so an explicit NONE and an unset value stay distinct.
 */
namespace BRASATEC.ZaldeVia {

    public static class EPriceConstraint {
        public enum Enum {
            UNDEFINED,
            NONE,
            POSITIVE,
            NEGATIVE
        }

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.NONE: return "NONE";
                case Enum.POSITIVE: return "POSITIVE";
                case Enum.NEGATIVE: return "NEGATIVE";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            switch (strValue.ToUpper()) {
                case "NONE": return Enum.NONE;
                case "POSITIVE": return Enum.POSITIVE;
                case "NEGATIVE": return Enum.NEGATIVE;
            }
            return Enum.UNDEFINED;
        }
    }
}
