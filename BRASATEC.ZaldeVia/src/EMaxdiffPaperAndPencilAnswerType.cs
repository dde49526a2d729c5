/*
 * Converts a paper-and-pencil answer type between enum and its upper-case name; parsing ignores
 * case and maps unknown text to UNDEFINED, while UNDEFINED itself is written as an empty string.
 */
namespace BRASATEC.ZaldeVia {

    public static class EMaxdiffPaperAndPencilAnswerType {
        public enum Enum {
            UNDEFINED,
            ALTERNATIVES,
            ITEM_NUMBERS
        };

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.ALTERNATIVES:    return "ALTERNATIVES";
                case Enum.ITEM_NUMBERS:     return "ITEM_NUMBERS";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            // A null strValue throws at ToUpper before any case is tested.
            switch (strValue.ToUpper()) {
                case "ALTERNATIVES":   return Enum.ALTERNATIVES;
                case "ITEM_NUMBERS":    return Enum.ITEM_NUMBERS;
            }
            return Enum.UNDEFINED;
        }
    }
}
