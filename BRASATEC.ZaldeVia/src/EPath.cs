/*
 * Converts a path base between enum and its name, writing every member, NONE included, by name.
 * NONE is value 0, the default, and the fallback for text that matches no case; "study " with a
 * trailing space gives NONE.
 */
namespace BRASATEC.ZaldeVia {

    public static class EPath {
        public enum Enum { 
            NONE,
            STUDY,
            CUR_DIR 
        };

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.NONE: return "NONE";
                case Enum.STUDY: return "STUDY";
                case Enum.CUR_DIR: return "CUR_DIR";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            switch (strValue.ToUpper()) {
                case "NONE": return Enum.NONE;
                case "STUDY": return Enum.STUDY;
                case "CUR_DIR": return Enum.CUR_DIR;
            }
            return Enum.NONE;
        }

    }
}
