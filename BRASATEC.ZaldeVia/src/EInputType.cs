/*
 * Converts the input types between enum values, stored names and positions in a two-entry display
 * option list. Name conversion falls back to UNDEFINED or an empty string, while option conversion
 * covers only RADIO and COMBO.
 */
using System;
using System.Windows.Forms;

using Microsoft.Win32;



namespace BRASATEC.ZaldeVia
{
    public static class EInputType
    {
        public enum Enum
        {
            UNDEFINED,
            NUMERIC,
            RADIO,
            COMBO
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.NUMERIC: return "NUMERIC";
                case Enum.RADIO: return "RADIO";
                case Enum.COMBO: return "COMBO";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "NUMERIC": return Enum.NUMERIC;
                case "RADIO": return Enum.RADIO;
                case "COMBO": return Enum.COMBO;
            }

            return Enum.UNDEFINED;
        }

        /// <summary>
        /// Index 0 is the radio label and index 1 the combo label, and EnumToOption and
        /// OptionToEnum rely on this order. A new array is returned on each call.
        /// </summary>
        public static string[] GetOptions()
        {
            return  new string[] {
                  "Radio Buttons",
                  "Combo Box"
                  };
        }

        /// <summary>
        /// NUMERIC and UNDEFINED have no option entry and map to index 0, so they display as radio
        /// buttons.
        /// </summary>
        public static int EnumToOption(Enum enumType)
        {
            switch (enumType)
            {
                case Enum.RADIO: return 0;
                case Enum.COMBO: return 1;
            }

            return 0;
        }

        /// <summary>
        /// Any index other than 0 or 1, such as -1 when nothing is selected, returns RADIO.
        /// </summary>
        public static Enum OptionToEnum(int lValue)
        {
            switch (lValue)
            {
                case 0: return Enum.RADIO;
                case 1: return Enum.COMBO;
            }

            return Enum.RADIO;
        }
    }
}
