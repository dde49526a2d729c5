/*
 * Converts a sort direction to and from its upper-case name, matching input in any case.
 * UNDEFINED, the default member, is written as an empty string and is what an empty or unknown
 * name reads back as. In that case the caller gets neither ASCENDING nor DESCENDING.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The direction of a sort (CLongArray.Sort, CIndexStringDictionary.InitializeIterator).
    /// </summary>
    public static class ESortOrder
    {
        public enum Enum
        {
            UNDEFINED,
            ASCENDING,
            DESCENDING
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.ASCENDING: return "ASCENDING";
                case Enum.DESCENDING: return "DESCENDING";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "ASCENDING": return Enum.ASCENDING;
                case "DESCENDING": return Enum.DESCENDING;
            }

            return Enum.UNDEFINED;
        }
    }
}
