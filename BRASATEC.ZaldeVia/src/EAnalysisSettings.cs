/*
 * Maps each analysis kind to its upper-case name and back, so code can show or parse an analysis
 * as text while storing it as a number. EnumToString and StringToEnum are inverses for every named
 * member. Anything else goes to the undefined side: an unknown member gives an empty string, and
 * an unknown name gives UNDEFINED. Because the names equal the member identifiers, values
 * round-trip, e.g. CBC_HB to "CBC_HB" and back.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The analysis a settings object or an analysis run belongs to; settings files store the member as an Int32.
    /// </summary>
    public static class EAnalysisSettings
    {
        /// <summary>
        /// Members after UNDEFINED count up from zero in declaration order: ACA_OLS is 0, CBC_HB is
        /// 5 and ACBC_CUSTOM is 21. Because the member is stored as a number, inserting or
        /// reordering members changes what already-saved values mean, so new members belong at the
        /// end. default(Enum) is ACA_OLS, not UNDEFINED.
        /// </summary>
        public enum Enum
        {
            UNDEFINED = -1,
            ACA_OLS,
            ACA_HB,
            CBC_COUNTS,
            CBC_LOGIT,
            CBC_LATENTCLASS,
            CBC_HB,
            CBC_INTERACTION_SEARCH,
            CBC_CUSTOM,
            CVA_OLS,
            CVA_MONOREG,
            CVA_HB,
            MAXDIFF_COUNTS,
            MAXDIFF_LOGIT,
            MAXDIFF_LATENTCLASS,
            MAXDIFF_HB,
            ACBC_COUNTS_REPORT,
            ACBC_MONOREG,
            ACBC_HB,
            ACBC_NONE_THRESHOLD,
            ACBC_CHO,
            ACBC_INTERACTION_SEARCH,
            ACBC_CUSTOM
        };

        /// <summary>
        /// Returns the member's identifier spelled out. UNDEFINED and any cast integer without a
        /// member, such as 22, have no case and reach the empty string below.
        /// </summary>
        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.ACA_OLS: return "ACA_OLS";
                case Enum.ACA_HB: return "ACA_HB";
                case Enum.CBC_COUNTS: return "CBC_COUNTS";
                case Enum.CBC_LOGIT: return "CBC_LOGIT";
                case Enum.CBC_LATENTCLASS: return "CBC_LATENTCLASS";
                case Enum.CBC_HB: return "CBC_HB";
                case Enum.CBC_INTERACTION_SEARCH: return "CBC_INTERACTION_SEARCH";
                case Enum.CBC_CUSTOM: return "CBC_CUSTOM";
                case Enum.CVA_OLS: return "CVA_OLS";
                case Enum.CVA_MONOREG: return "CVA_MONOREG";
                case Enum.CVA_HB: return "CVA_HB";
                case Enum.MAXDIFF_COUNTS: return "MAXDIFF_COUNTS";
                case Enum.MAXDIFF_LOGIT: return "MAXDIFF_LOGIT";
                case Enum.MAXDIFF_LATENTCLASS: return "MAXDIFF_LATENTCLASS";
                case Enum.MAXDIFF_HB: return "MAXDIFF_HB";
                case Enum.ACBC_COUNTS_REPORT: return "ACBC_COUNTS_REPORT";
                case Enum.ACBC_MONOREG: return "ACBC_MONOREG";
                case Enum.ACBC_HB: return "ACBC_HB";
                case Enum.ACBC_NONE_THRESHOLD: return "ACBC_NONE_THRESHOLD";
                case Enum.ACBC_CHO: return "ACBC_CHO";
                case Enum.ACBC_INTERACTION_SEARCH: return "ACBC_INTERACTION_SEARCH";
                case Enum.ACBC_CUSTOM: return "ACBC_CUSTOM";
            }

            return "";
        }

        /// <summary>
        /// Upper-cases the input with the current culture's rules before matching, so "cbc_hb"
        /// gives CBC_HB. A null argument throws NullReferenceException from ToUpper.
        /// </summary>
        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "ACA_OLS": return Enum.ACA_OLS;
                case "ACA_HB": return Enum.ACA_HB;
                case "CBC_COUNTS": return Enum.CBC_COUNTS;
                case "CBC_LOGIT": return Enum.CBC_LOGIT;
                case "CBC_LATENTCLASS": return Enum.CBC_LATENTCLASS;
                case "CBC_HB": return Enum.CBC_HB;
                case "CBC_INTERACTION_SEARCH": return Enum.CBC_INTERACTION_SEARCH;
                case "CBC_CUSTOM": return Enum.CBC_CUSTOM;
                case "CVA_OLS": return Enum.CVA_OLS;
                case "CVA_MONOREG": return Enum.CVA_MONOREG;
                case "CVA_HB": return Enum.CVA_HB;
                case "MAXDIFF_COUNTS": return Enum.MAXDIFF_COUNTS;
                case "MAXDIFF_LOGIT": return Enum.MAXDIFF_LOGIT;
                case "MAXDIFF_LATENTCLASS": return Enum.MAXDIFF_LATENTCLASS;
                case "MAXDIFF_HB": return Enum.MAXDIFF_HB;
                case "ACBC_COUNTS_REPORT": return Enum.ACBC_COUNTS_REPORT;
                case "ACBC_MONOREG": return Enum.ACBC_MONOREG;
                case "ACBC_HB": return Enum.ACBC_HB;
                case "ACBC_NONE_THRESHOLD": return Enum.ACBC_NONE_THRESHOLD;
                case "ACBC_CHO": return Enum.ACBC_CHO;
                case "ACBC_INTERACTION_SEARCH": return Enum.ACBC_INTERACTION_SEARCH;
                case "ACBC_CUSTOM": return Enum.ACBC_CUSTOM;
            }

            // Covers the empty string and every unknown name, so
            // StringToEnum(EnumToString(UNDEFINED)) gives UNDEFINED again.
            return Enum.UNDEFINED;
        }
    }
}
