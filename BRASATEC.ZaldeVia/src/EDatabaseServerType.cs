/*
 * Converts the database server kind to and from its stored text; SQLITE is stored as an empty
 * string.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The kind of database server a study's data is stored in.
    /// </summary>
    public static class EDatabaseServerType
    {
        public enum Enum
        {
            SQLITE,
            MYSQL
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.MYSQL: return "MYSQL";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            // Case is ignored, so "mysql" gives MYSQL; any other text, empty included, falls
            // through to SQLITE, and a null strValue throws.
            switch (strValue.ToUpper())
            {
                case "MYSQL": return Enum.MYSQL;
            }

            return Enum.SQLITE;
        }
    }
}
