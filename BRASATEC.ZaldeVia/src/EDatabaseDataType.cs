/*
 * Converts a column's storage type between the enum and an upper-case name. The member names
 * follow the System type names from Boolean to Guid, and STRING serves as the fallback in both
 * directions.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The storage type of a database column.
    /// </summary>
    public static class EDatabaseDataType
    {
        /// <summary>
        /// There is no UNDEFINED member: STRING is 0, so it is both the default value and what any
        /// unrecognised text parses to.
        /// </summary>
        public enum Enum
        {
            STRING,
            BOOLEAN,
            BYTE,
            CHAR,
            INT16,
            INT32,
            INT64,
            UINT16,
            UINT32,
            UINT64,
            SINGLE,
            DOUBLE,
            DECIMAL,
            GUID
        };

        public static string EnumToString(Enum enumValue)
        {
            // STRING has no case, so EnumToString(STRING) returns the empty string, as does any
            // cast value outside 0 to 13.
            switch (enumValue)
            {
                case Enum.BOOLEAN: return "BOOLEAN";
                case Enum.BYTE: return "BYTE";
                case Enum.CHAR: return "CHAR";
                case Enum.INT16: return "INT16";
                case Enum.INT32: return "INT32";
                case Enum.INT64: return "INT64";
                case Enum.UINT16: return "UINT16";
                case Enum.UINT32: return "UINT32";
                case Enum.UINT64: return "UINT64";
                case Enum.SINGLE: return "SINGLE";
                case Enum.DOUBLE: return "DOUBLE";
                case Enum.DECIMAL: return "DECIMAL";
                case Enum.GUID: return "GUID";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "BOOLEAN": return Enum.BOOLEAN;
                case "BYTE": return Enum.BYTE;
                case "CHAR": return Enum.CHAR;
                case "INT16": return Enum.INT16;
                case "INT32": return Enum.INT32;
                case "INT64": return Enum.INT64;
                case "UINT16": return Enum.UINT16;
                case "UINT32": return Enum.UINT32;
                case "UINT64": return Enum.UINT64;
                case "SINGLE": return Enum.SINGLE;
                case "DOUBLE": return Enum.DOUBLE;
                case "DECIMAL": return Enum.DECIMAL;
                case "GUID": return Enum.GUID;
            }

            // Catches "STRING", the empty string and every other unmatched name. So STRING
            // round-trips through "", and an unknown name such as "TEXT" also becomes STRING.
            return Enum.STRING;
        }
    }
}
