/*
 * Converts an exercise kind between the enum and its upper-case name, giving an empty string or
 * UNDEFINED when nothing matches.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The kind of conjoint or MaxDiff exercise an IExercise is.
    /// </summary>
    public static class EExerciseType
    {
        /// <summary>
        /// UNDEFINED is 0 and is therefore the default value. ACA to ACBC take 1 to 5 in
        /// declaration order.
        /// </summary>
        public enum Enum
        {
            UNDEFINED,
            ACA,
            CBC,
            CVA,
            MXD,
            ACBC
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.ACA: return "ACA";
                case Enum.CBC: return "CBC";
                case Enum.CVA: return "CVA";
                case Enum.MXD: return "MXD";
                case Enum.ACBC: return "ACBC";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            // Matches only the five names below, in any case, e.g. "cbc" gives CBC; a null
            // argument throws from ToUpper.
            switch (strValue.ToUpper())
            {
                case "ACA": return Enum.ACA;
                case "CBC": return Enum.CBC;
                case "CVA": return Enum.CVA;
                case "MXD": return Enum.MXD;
                case "ACBC": return Enum.ACBC;
            }

            return Enum.UNDEFINED;
        }
    }
}
