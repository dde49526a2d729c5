/*
 * Converts an overwrite setting between enum and its member name, with no UNDEFINED member: NO is
 * value 0, the default, and also the result for unmatched text, so unknown text yields NO rather
 * than YES or YES_WITH_PROMPT.
 */
namespace BRASATEC.ZaldeVia {

    public static class EOverwrite {
        public enum Enum { 
            NO,
            YES,
            YES_WITH_PROMPT
        };

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.NO: return "NO";
                case Enum.YES: return "YES";
                case Enum.YES_WITH_PROMPT: return "YES_WITH_PROMPT";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            switch (strValue.ToUpper()) {
                case "NO": return Enum.NO;
                case "YES": return Enum.YES;
                case "YES_WITH_PROMPT": return Enum.YES_WITH_PROMPT;
            }
            return Enum.NO;
        }
    }
}
