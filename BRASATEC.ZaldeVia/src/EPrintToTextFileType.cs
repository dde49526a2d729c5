/*
 * Converts a text-file print format between enum and its name, with unmatched text giving
 * UNDEFINED.
 */
namespace BRASATEC.ZaldeVia {

    public static class EPrintToTextFileType {
        public enum Enum {  
            /// <summary>
            /// UNDEFINED is -1, so TEXT is 0 and the default value, and PTT is 1.
            /// </summary>
            UNDEFINED = -1,
            TEXT,
            PTT
        };

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.TEXT: return "TEXT";
                case Enum.PTT: return "PTT";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            switch (strValue.ToUpper()) {
                case "TEXT": return Enum.TEXT;
                case "PTT": return Enum.PTT;
            }
            return Enum.UNDEFINED;
        }
    }
}
