using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Where a CBC task shows its none option: after the last concept or at a position of its own.
    /// </summary>
    public static class ENoneOptionPositionType
    {
        public enum Enum
        {
            LAST_CONCEPT_NONE_POSITION,
            CUSTOM_NONE_POSITION
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.CUSTOM_NONE_POSITION: return "CUSTOM_NONE_POSITION";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "CUSTOM_NONE_POSITION": return Enum.CUSTOM_NONE_POSITION;
            }

            return Enum.LAST_CONCEPT_NONE_POSITION;
        }
    }
}
