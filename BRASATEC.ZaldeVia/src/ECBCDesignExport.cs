using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// What a CBC design file is read or written for: the authoring program, an analysis, or a design export.
    /// </summary>
    public static class ECBCDesignExport
    {
        public enum Enum
        {
            AUTHORING,
            ANALYSIS,
            EXPORT
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.ANALYSIS: return "ANALYSIS";
                case Enum.EXPORT: return "EXPORT";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "ANALYSIS": return Enum.ANALYSIS;
                case "EXPORT": return Enum.EXPORT;
            }

            return Enum.AUTHORING;
        }
    }
}
