using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// What a CStudy object is used for: the study being edited (NORMAL), a preview copy (PREVIEW) or a test study for test designs (TEST). Preview studies skip part of the verification.
    /// </summary>
    public static class EStudyMode
    {
        public enum Enum
        {
            UNDEFINED,
            NORMAL,
            PREVIEW,
            TEST
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.NORMAL: return "NORMAL";
                case Enum.PREVIEW: return "PREVIEW";
                case Enum.TEST: return "TEST";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "NORMAL": return Enum.NORMAL;
                case "PREVIEW": return Enum.PREVIEW;
                case "TEST": return Enum.TEST;
            }

            return Enum.UNDEFINED;
        }
    }
}
