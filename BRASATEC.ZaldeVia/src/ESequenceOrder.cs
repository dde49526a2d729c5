using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The order of a sequence: none, lowest first or highest first (ACBC attribute sequences, the calibration scale direction).
    /// </summary>
    public static class ESequenceOrder
    {
        public enum Enum
        {
            UNDEFINED = -1,
            NONE,
            SEQ_NONE = NONE,
            LOW_TO_HIGH,
            HIGH_TO_LOW
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.NONE: return "NONE";
                case Enum.LOW_TO_HIGH: return "LOW_TO_HIGH";
                case Enum.HIGH_TO_LOW: return "HIGH_TO_LOW";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "NONE": return Enum.NONE;
                case "LOW_TO_HIGH": return Enum.LOW_TO_HIGH;
                case "HIGH_TO_LOW": return Enum.HIGH_TO_LOW;
            }

            return Enum.UNDEFINED;
        }

        /// <summary>
        /// The entries of the purchase-intent scale direction combo box; index order matches
        /// EnumToPurchaseIntentDisplayOption and PurchaseIntentDisplayOptionToEnum.
        /// </summary>
        public static string[] GetPurchaseIntentDisplayOptions()
        {
            return new string[] { "Low to High", "High to Low" };
        }

        public static int EnumToPurchaseIntentDisplayOption(Enum enumValue)
        {
            return enumValue == Enum.HIGH_TO_LOW ? 1 : 0;
        }

        public static Enum PurchaseIntentDisplayOptionToEnum(int lOption)
        {
            return lOption == 1 ? Enum.HIGH_TO_LOW : Enum.LOW_TO_HIGH;
        }
    }
}
