/*
 * Converts a layout style between enum and text, using each member's own name as its string form.
 * The eight styles are four base layouts (SPLIT, LEFT, RIGHT, BOTTOM) plus a WORST_FIRST variant
 * of each, and all eight round-trip exactly.
 */
namespace BRASATEC.ZaldeVia {

    public static class EMaxdiffStyles {
        public enum Enum { 
            UNDEFINED,
            SPLIT,
            LEFT,
            RIGHT,
            BOTTOM,
            SPLIT_WORST_FIRST,
            LEFT_WORST_FIRST,
            RIGHT_WORST_FIRST,
            BOTTOM_WORST_FIRST
        };

        /// <summary>
        /// UNDEFINED has no case and, like any cast value outside the enum, returns an empty
        /// string.
        /// </summary>
        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.SPLIT:                return "SPLIT";
                case Enum.LEFT:                 return "LEFT";
                case Enum.RIGHT:                return "RIGHT";
                case Enum.BOTTOM:               return "BOTTOM";
                case Enum.SPLIT_WORST_FIRST:    return "SPLIT_WORST_FIRST";
                case Enum.LEFT_WORST_FIRST:     return "LEFT_WORST_FIRST";
                case Enum.RIGHT_WORST_FIRST:    return "RIGHT_WORST_FIRST";
                case Enum.BOTTOM_WORST_FIRST:   return "BOTTOM_WORST_FIRST";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            // Matching is case-insensitive, so "split_worst_first" gives SPLIT_WORST_FIRST; any
            // other text, such as a base name with a different suffix, gives UNDEFINED.
            switch (strValue.ToUpper()) {
                case "SPLIT": return Enum.SPLIT;
                case "LEFT": return Enum.LEFT;
                case "RIGHT": return Enum.RIGHT;
                case "BOTTOM": return Enum.BOTTOM;
                case "SPLIT_WORST_FIRST": return Enum.SPLIT_WORST_FIRST;
                case "LEFT_WORST_FIRST": return Enum.LEFT_WORST_FIRST;
                case "RIGHT_WORST_FIRST": return Enum.RIGHT_WORST_FIRST;
                case "BOTTOM_WORST_FIRST": return Enum.BOTTOM_WORST_FIRST;
            }
            return Enum.UNDEFINED;
        }
    }
}
