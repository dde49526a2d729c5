/*
 * Converts a multi-edit value status between enum and text. NORMAL is 0 and so the default value;
 * UNDEFINED, value 1, is written as an empty string but never comes out of StringToEnum, whose
 * fallback is NORMAL.
 */
namespace BRASATEC.ZaldeVia {

    public static class EMultiEditValueStatus {
        public enum Enum {
            NORMAL,
            UNDEFINED,
            CHANGED
        };

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.NORMAL: return "NORMAL";
                case Enum.CHANGED: return "CHANGED";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            switch (strValue.ToUpper()) {
                case "NORMAL": return Enum.NORMAL;
                case "CHANGED": return Enum.CHANGED;
            }
            return Enum.NORMAL;
        }
    }

}
