using System;
using System.Linq;

namespace BRASATEC.ZaldeVia {
    /// <summary>
    /// Enumerated values corresponding to list types (constructed/predefined)
    /// </summary>
    public static class EListType {

        public enum Enum {
            PREDEFINED,
            CONSTRUCTED,
            // Other names of PREDEFINED used by some callers (a "normal" or "chart" list).
            NORMAL = PREDEFINED,
            CHART = PREDEFINED
        };

        /// <summary>
        /// Convert from enumerated value to string
        /// </summary>
        /// <param name="enumValue">Enumerated value</param>
        /// <returns>String representation of list type</returns>
        public static string EnumToString(Enum enumValue) {
            switch (enumValue) {
                case Enum.PREDEFINED:
                    return "PREDEFINED";
                case Enum.CONSTRUCTED:
                    return "CONSTRUCTED";
            }
            // Reached only for an integer cast outside the declared members.
            return "";
        }

        /// <summary>
        /// Convert from string value to enumerated value
        /// </summary>
        /// <param name="strValue">list type string</param>
        /// <returns>Enumerated value</returns>
        public static Enum StringToEnum(string strValue) {
            // Matching ignores case, so "constructed" and "Constructed" both map to CONSTRUCTED; a
            // null string throws here.
            switch (strValue.ToUpper()) {
                case "PREDEFINED":
                    return Enum.PREDEFINED;
                case "CONSTRUCTED":
                    return Enum.CONSTRUCTED;
            }
            // Any unrecognised string, including an empty one, falls back to PREDEFINED, so a bad
            // stored value reads back as a predefined list instead of failing.
            return Enum.PREDEFINED;
        }
    }
}
