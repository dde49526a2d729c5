using System;
using System.Linq;

namespace BRASATEC.ZaldeVia {
    /// <summary>
    /// Enumerated values corresponding to the responses collected per maxdiff question
    /// </summary>
    public static class EMaxdiffResponses {
        public enum Enum {
            /// <summary>
            /// UNDEFINED comes first, so a default-initialised value is UNDEFINED.
            /// </summary>
            UNDEFINED, BEST_AND_WORST, BEST_ONLY,WORST_ONLY
        };

        /// <summary>
        /// Convert from enumerated value to string
        /// </summary>
        /// <param name="enumValue">Enumerated value</param>
        /// <returns>String representation of response type</returns>
        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.BEST_AND_WORST:
                    return "Best and Worst";
				case Enum.BEST_ONLY:
					return "Best Only";
				case Enum.WORST_ONLY:
					return "Worst Only";
            }
            return "";
        }

        /// <summary>
        /// Convert from string value to enumerated value
        /// </summary>
        /// <param name="strValue">response type string</param>
        /// <returns>Enumerated value</returns>
        public static Enum StringToEnum(string strValue) {
            // Stored text is mixed case ("Best Only"), so it is upper-cased before matching; a
            // null string throws.
            switch (strValue.ToUpper()) {
                case "BEST AND WORST":
                    return Enum.BEST_AND_WORST;
                case "BEST ONLY":
					return Enum.BEST_ONLY;
				case "WORST ONLY":
					return Enum.WORST_ONLY;
                default:
                    // Anything unrecognised becomes UNDEFINED, which EnumToString writes back as
                    // an empty string, and that empty string reads back as UNDEFINED again.
                    return Enum.UNDEFINED;
            }
        }

    }
}
