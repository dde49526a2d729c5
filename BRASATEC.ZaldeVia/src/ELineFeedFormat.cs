using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The line ends of a text file: CR LF (PC), LF (Unix) or CR (Mac).
    /// </summary>
    public static class ELineFeedFormat
    {
        public enum Enum
        {
            PC,
            UNIX,
            MAC
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.UNIX: return "UNIX";
                case Enum.MAC: return "MAC";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "UNIX": return Enum.UNIX;
                case "MAC": return Enum.MAC;
            }

            return Enum.PC;
        }
    }
}
