using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// How an export symbol turns its data tags into one value: as they are, or several checked tags into one value (MANY_TO_ONE).
    /// </summary>
    public static class EExportSymbolTransform
    {
        public enum Enum
        {
            NONE,
            MANY_TO_ONE
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.MANY_TO_ONE: return "MANY_TO_ONE";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "MANY_TO_ONE": return Enum.MANY_TO_ONE;
            }

            return Enum.NONE;
        }
    }
}
