/*
 * Converts a named-item category between enum and a display label. EnumToString produces
 * title-case labels with spaces or a hyphen, and StringToEnum upper-cases its input before
 * matching, so each label parses back to its member: "Pass-In Field" becomes "PASS-IN FIELD" and
 * gives PASS_IN_FIELD.
 */
namespace BRASATEC.ZaldeVia {

    public static class ENameType {
        /// <summary>
        /// There is no UNDEFINED member; PAGE_BREAK comes first, so it is value 0 and the default.
        /// </summary>
        public enum Enum {
            PAGE_BREAK,
            QUESTION,
            LIST,
            QUOTA_CELL,
            EXERCISE,
            PASSWORD,
            MERGED_FIELD,
            PASS_IN_FIELD,
            FILTER,
            CUSTOM_SEGMENT,
            RECODE_MAP,
            LOOP
        };

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.PAGE_BREAK: return "Page Break";
                case Enum.QUESTION: return "Question";
                case Enum.LIST: return "List";
                case Enum.QUOTA_CELL: return "Quota Cell";
                case Enum.EXERCISE: return "Exercise";
                case Enum.PASSWORD: return "Password";
                case Enum.MERGED_FIELD: return "Merged Field";
                case Enum.PASS_IN_FIELD: return "Pass-In Field";
                case Enum.FILTER: return "Filter";
                case Enum.CUSTOM_SEGMENT: return "Custom Segment";
                case Enum.RECODE_MAP: return "Recode Map";
                case Enum.LOOP: return "Loop";
            }
            // Only an integer cast outside the twelve members reaches this empty-string return.
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            switch (strValue.ToUpper()) {
                // Cases use the label form, so the enum names themselves do not parse:
                // "PAGE_BREAK" with an underscore matches nothing.
                case "PAGE BREAK": return Enum.PAGE_BREAK;
                case "QUESTION": return Enum.QUESTION;
                case "LIST": return Enum.LIST;
                case "QUOTA CELL": return Enum.QUOTA_CELL;
                case "EXERCISE": return Enum.EXERCISE;
                case "PASSWORD": return Enum.PASSWORD;
                case "MERGED FIELD": return Enum.MERGED_FIELD;
                case "PASS-IN FIELD": return Enum.PASS_IN_FIELD;
                case "FILTER": return Enum.FILTER;
                case "CUSTOM SEGMENT": return Enum.CUSTOM_SEGMENT;
                case "RECODE MAP": return Enum.RECODE_MAP;
                case "LOOP": return Enum.LOOP;
            }
            // Unmatched text falls back to PAGE_BREAK, the same member that "Page Break" yields.
            return Enum.PAGE_BREAK;
        }
    }
}
