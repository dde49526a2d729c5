using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// How the survey shows its navigation (submit) buttons: as text buttons or as graphics. The study file stores the member as an Int32.
    /// </summary>
    public static class ESubmitStyle
    {
        public enum Enum
        {
            TEXT,
            GRAPHIC
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.GRAPHIC: return "GRAPHIC";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "GRAPHIC": return Enum.GRAPHIC;
            }

            return Enum.TEXT;
        }
    }
}
