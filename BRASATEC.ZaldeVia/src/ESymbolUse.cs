/*
 * Converts the use of an upload symbol table to and from its upper-case name, matching input in
 * any case. UNDEFINED has no name: it is written as an empty string, and any unrecognised name
 * reads back as UNDEFINED.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// What a table of upload symbols is built for; CUploadSymbol stores the member as an Int32, -1 while not yet set.
    /// </summary>
    public static class ESymbolUse
    {
        public enum Enum
        {
            /// <summary>
            /// Setting this to -1 makes UPLOAD 0, EXPORT 1 and so on up to REPORT_GENERATION at 4.
            /// As a result, default(Enum) is UPLOAD, not UNDEFINED.
            /// </summary>
            UNDEFINED = -1,
            UPLOAD,
            EXPORT,
            ACCUMULATE,
            DATAGENERATOR,
            REPORT_GENERATION
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.UPLOAD: return "UPLOAD";
                case Enum.EXPORT: return "EXPORT";
                case Enum.ACCUMULATE: return "ACCUMULATE";
                case Enum.DATAGENERATOR: return "DATAGENERATOR";
                case Enum.REPORT_GENERATION: return "REPORT_GENERATION";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "UPLOAD": return Enum.UPLOAD;
                case "EXPORT": return Enum.EXPORT;
                case "ACCUMULATE": return Enum.ACCUMULATE;
                case "DATAGENERATOR": return Enum.DATAGENERATOR;
                // REPORT_GENERATION keeps its underscore, so "REPORT GENERATION" reads as
                // UNDEFINED.
                case "REPORT_GENERATION": return Enum.REPORT_GENERATION;
            }

            return Enum.UNDEFINED;
        }
    }
}
