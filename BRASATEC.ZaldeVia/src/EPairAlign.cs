/*
 * Converts a paired alignment between enum and its member name, with unmatched text parsing to
 * UNDEFINED.
 */
namespace BRASATEC.ZaldeVia {

    public static class EPairAlign {
        public enum Enum { 
            /// <summary>
            /// UNDEFINED is set to -1, so the four alignments take values 0 to 3; LEFT_LEFT is
            /// therefore 0 and the default, while StringToEnum's fallback is -1, distinct from
            /// every alignment.
            /// </summary>
            UNDEFINED = -1, 
            LEFT_LEFT,
            CENTER_CENTER,
            RIGHT_RIGHT,
            LEFT_RIGHT
        };

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.LEFT_LEFT: return "LEFT_LEFT";
                case Enum.CENTER_CENTER: return "CENTER_CENTER";
                case Enum.RIGHT_RIGHT: return "RIGHT_RIGHT";
                case Enum.LEFT_RIGHT: return "LEFT_RIGHT";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            switch (strValue.ToUpper()) {
                case "LEFT_LEFT": return Enum.LEFT_LEFT;
                case "CENTER_CENTER": return Enum.CENTER_CENTER;
                case "RIGHT_RIGHT": return Enum.RIGHT_RIGHT;
                case "LEFT_RIGHT": return Enum.LEFT_RIGHT;
            }
            return Enum.UNDEFINED;
        }

    }
}
