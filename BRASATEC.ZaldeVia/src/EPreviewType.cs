/*
 * Converts a preview scope between enum and its member name. STUDY, PAGE, QUESTION and
 * PAPER_AND_PENCIL round-trip exactly, ignoring case on input; UNDEFINED is value 0, is written as
 * an empty string, and is returned for unmatched text.
 */
namespace BRASATEC.ZaldeVia {

    public static class EPreviewType {
        public enum Enum {
            UNDEFINED,
            STUDY,
            PAGE,
            QUESTION,
            PAPER_AND_PENCIL,
        }

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.STUDY: return "STUDY";
                case Enum.PAGE: return "PAGE";
                case Enum.QUESTION: return "QUESTION";
                case Enum.PAPER_AND_PENCIL: return "PAPER_AND_PENCIL";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            // "Paper_And_Pencil" upper-cases to "PAPER_AND_PENCIL" and matches, but "PAPER AND
            // PENCIL" with spaces does not.
            switch (strValue.ToUpper()) {
                case "STUDY": return Enum.STUDY;
                case "PAGE": return Enum.PAGE;
                case "QUESTION": return Enum.QUESTION;
                case "PAPER_AND_PENCIL": return Enum.PAPER_AND_PENCIL;
            }
            return Enum.UNDEFINED;
        }
    }
}
