/*
 * Converts the FTP connection mode to and from its upper-case name, ignoring case on input.
 * AUTO_DETECT has no name: it is written as an empty string, and any name other than ACTIVE or
 * PASSIVE reads back as AUTO_DETECT.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// How the FTP upload connects: detecting the mode, active or passive.
    /// </summary>
    public static class EFtpConnection
    {
        public enum Enum
        {
            AUTO_DETECT,
            ACTIVE,
            PASSIVE
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.ACTIVE: return "ACTIVE";
                case Enum.PASSIVE: return "PASSIVE";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "ACTIVE": return Enum.ACTIVE;
                case "PASSIVE": return Enum.PASSIVE;
            }

            return Enum.AUTO_DETECT;
        }
    }
}
