using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The kind of a study of the old single-exercise study files, which CStudy reads when converting them.
    /// </summary>
    public static class EStudyType
    {
        public enum Enum
        {
            UNDEFINED = -1,
            ACA,
            CBC,
            CVA
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.ACA: return "ACA";
                case Enum.CBC: return "CBC";
                case Enum.CVA: return "CVA";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "ACA": return Enum.ACA;
                case "CBC": return Enum.CBC;
                case "CVA": return Enum.CVA;
            }

            return Enum.UNDEFINED;
        }
    }
}
