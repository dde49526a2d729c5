/*
 * Declares analysis kinds as an enum nested in a static class, referenced as
 * EAnalysisType.Enum.MAXDIFF.
 */
using System;
using System.Data.SQLite;

namespace BRASATEC.ZaldeVia
{
    public static class EAnalysisType
    {
        public enum Enum
        {
            /// <summary>
            /// Zero is the default value for an unassigned field of this enum type.
            /// </summary>
            UNDEFINED   = 0,
            MAXDIFF     = 1,
            ACA         = 2,
            CVA         = 3,
            ACBC        = 4,
            CBC         = 5
        }
    }
}
