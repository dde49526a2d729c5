/*
 * Converts the two ACA/HB fit choices to and from text; StringToEnum ignores case and reads any
 * text other than PAIRS_AND_PRIORS as PAIRS.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// What ACA/HB fits: the pairs only, or the pairs and the priors.
    /// </summary>
    public static class EAcaHbFitModel
    {
        public enum Enum
        {
            PAIRS,
            PAIRS_AND_PRIORS
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.PAIRS_AND_PRIORS: return "PAIRS_AND_PRIORS";
            }

            // PAIRS gives an empty string here, which StringToEnum reads back as PAIRS, so the
            // round trip holds.
            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "PAIRS_AND_PRIORS": return Enum.PAIRS_AND_PRIORS;
            }

            return Enum.PAIRS;
        }
    }
}
