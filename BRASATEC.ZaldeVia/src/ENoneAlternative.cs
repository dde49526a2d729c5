/*
 * Converts the none-alternative setting between enum and member-name text. DO_NOT_INCLUDE,
 * TRADITIONAL and DUAL_RESPONSE round-trip exactly; UNDEFINED, which is value 0 and the default,
 * is written as an empty string and is what StringToEnum returns for any text it does not match,
 * ignoring case.
 */
namespace BRASATEC.ZaldeVia {

    public static class ENoneAlternative {
        public enum Enum {
            UNDEFINED,
            DO_NOT_INCLUDE,
            TRADITIONAL,
            DUAL_RESPONSE
        };

        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.DO_NOT_INCLUDE: return "DO_NOT_INCLUDE";
                case Enum.TRADITIONAL: return "TRADITIONAL";
                case Enum.DUAL_RESPONSE: return "DUAL_RESPONSE";
            }
            return "";
        }

        public static Enum StringToEnum(string strValue) {
            switch (strValue.ToUpper()) {
                case "DO_NOT_INCLUDE": return Enum.DO_NOT_INCLUDE;
                case "TRADITIONAL": return Enum.TRADITIONAL;
                case "DUAL_RESPONSE": return Enum.DUAL_RESPONSE;
            }
            return Enum.UNDEFINED;
        }
    }
}
