using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The input of a select question or select variable. EnumToString is the display name shown beside the question type ("Select Radio").
    /// </summary>
    public static class ESelectQuestionType
    {
        public enum Enum
        {
            UNDEFINED,
            RADIO,
            CHECK,
            COMBO
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.RADIO: return "Radio";
                case Enum.CHECK: return "Checkbox";
                case Enum.COMBO: return "Combo Box";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "RADIO": return Enum.RADIO;
                case "CHECKBOX": return Enum.CHECK;
                case "COMBO BOX": return Enum.COMBO;
            }

            return Enum.UNDEFINED;
        }
    }
}
