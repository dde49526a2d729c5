/*
 * Converts the category of a data field between the enum and its upper-case name. The enum lists
 * the general question kinds first, then one block per exercise kind, each block opening with its
 * own *_SYSTEM member. EnumToString spells out each member's identifier, and StringToEnum reverses
 * this after upper-casing the input. An unmatched member yields an empty string and an unmatched
 * name yields UNDEFINED, so the two methods agree on every named member.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The kind of study object that owns a data field; upload symbols store the member as an Int32 (CUploadSymbol).
    /// </summary>
    public static class EDataCategory
    {
        /// <summary>
        /// Values count up from SYSTEM = 0 in declaration order, so default(Enum) is SYSTEM rather
        /// than UNDEFINED. Because the member is stored as an Int32, a new member must be appended
        /// after ACBC_CALIBRATION (42). Inserting one earlier would shift every later stored value
        /// by one.
        /// </summary>
        public enum Enum
        {
            UNDEFINED = -1,
            /// <summary>
            /// The members from SYSTEM to CONSTRUCTED_LIST (0 to 14) are not tied to any one
            /// exercise block.
            /// </summary>
            SYSTEM,
            PASSWORD_FIELD,
            PASS_IN_FIELD,
            MERGED_FIELD,
            MERGED_VARIABLE,
            SEGMENT_VARIABLE,
            SELECT,
            NUMERIC,
            OPEN_END,
            GRID,
            RANKING,
            /// <summary>
            /// This CONSTANT_SUM is EDataCategory's and has the value 11, while
            /// ECbcResponseType.CONSTANT_SUM belongs to a different type and has the value 2. Both
            /// convert to the same name, but they are not interchangeable without a cast.
            /// </summary>
            CONSTANT_SUM,
            SEMANTIC_DIFFERENTIAL,
            QUOTA,
            CONSTRUCTED_LIST,
            /// <summary>
            /// FREE_FORMAT is 15, and its variants FREE_FORMAT_TEXT to FREE_FORMAT_HIDDEN take 16
            /// to 22, each converted under its own full name.
            /// </summary>
            FREE_FORMAT,
            FREE_FORMAT_TEXT,
            FREE_FORMAT_TEXTAREA,
            FREE_FORMAT_RADIO,
            FREE_FORMAT_CHECK_BOX,
            FREE_FORMAT_COMBO_BOX,
            FREE_FORMAT_NUMERIC,
            FREE_FORMAT_HIDDEN,
            /// <summary>
            /// The exercise blocks start at ACA_SYSTEM = 23, CBC_SYSTEM = 29, CVA_SYSTEM = 32,
            /// MAXDIFF_SYSTEM = 34 and ACBC_SYSTEM = 36. Any test of whether a value falls inside
            /// one block depends on this order staying fixed.
            /// </summary>
            ACA_SYSTEM,
            ACA_RATING,
            ACA_IMPORTANCE,
            ACA_PAIR,
            ACA_CALIBRATION,
            /// <summary>
            /// ACA_UNACCEPTABLE (28) and ACBC_UNACCEPTABLE (39) are separate members with separate
            /// names, so each needs its own case in both switches.
            /// </summary>
            ACA_UNACCEPTABLE,
            CBC_SYSTEM,
            CBC_RANDOM_TASK,
            CBC_FIXED_TASK,
            CVA_SYSTEM,
            CVA,
            MAXDIFF_SYSTEM,
            MAXDIFF,
            ACBC_SYSTEM,
            ACBC_BYO,
            ACBC_SCREENING,
            ACBC_UNACCEPTABLE,
            ACBC_MUST_HAVE,
            ACBC_CHOICE_TASK,
            ACBC_CALIBRATION
        };

        /// <summary>
        /// Every member from SYSTEM to ACBC_CALIBRATION has a case. UNDEFINED, and any integer cast
        /// outside 0 to 42, falls through to the empty string.
        /// </summary>
        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.SYSTEM: return "SYSTEM";
                case Enum.PASSWORD_FIELD: return "PASSWORD_FIELD";
                case Enum.PASS_IN_FIELD: return "PASS_IN_FIELD";
                case Enum.MERGED_FIELD: return "MERGED_FIELD";
                case Enum.MERGED_VARIABLE: return "MERGED_VARIABLE";
                case Enum.SEGMENT_VARIABLE: return "SEGMENT_VARIABLE";
                case Enum.SELECT: return "SELECT";
                case Enum.NUMERIC: return "NUMERIC";
                case Enum.OPEN_END: return "OPEN_END";
                case Enum.GRID: return "GRID";
                case Enum.RANKING: return "RANKING";
                case Enum.CONSTANT_SUM: return "CONSTANT_SUM";
                case Enum.SEMANTIC_DIFFERENTIAL: return "SEMANTIC_DIFFERENTIAL";
                case Enum.QUOTA: return "QUOTA";
                case Enum.CONSTRUCTED_LIST: return "CONSTRUCTED_LIST";
                case Enum.FREE_FORMAT: return "FREE_FORMAT";
                case Enum.FREE_FORMAT_TEXT: return "FREE_FORMAT_TEXT";
                case Enum.FREE_FORMAT_TEXTAREA: return "FREE_FORMAT_TEXTAREA";
                case Enum.FREE_FORMAT_RADIO: return "FREE_FORMAT_RADIO";
                case Enum.FREE_FORMAT_CHECK_BOX: return "FREE_FORMAT_CHECK_BOX";
                case Enum.FREE_FORMAT_COMBO_BOX: return "FREE_FORMAT_COMBO_BOX";
                case Enum.FREE_FORMAT_NUMERIC: return "FREE_FORMAT_NUMERIC";
                case Enum.FREE_FORMAT_HIDDEN: return "FREE_FORMAT_HIDDEN";
                case Enum.ACA_SYSTEM: return "ACA_SYSTEM";
                case Enum.ACA_RATING: return "ACA_RATING";
                case Enum.ACA_IMPORTANCE: return "ACA_IMPORTANCE";
                case Enum.ACA_PAIR: return "ACA_PAIR";
                case Enum.ACA_CALIBRATION: return "ACA_CALIBRATION";
                case Enum.ACA_UNACCEPTABLE: return "ACA_UNACCEPTABLE";
                case Enum.CBC_SYSTEM: return "CBC_SYSTEM";
                case Enum.CBC_RANDOM_TASK: return "CBC_RANDOM_TASK";
                case Enum.CBC_FIXED_TASK: return "CBC_FIXED_TASK";
                case Enum.CVA_SYSTEM: return "CVA_SYSTEM";
                case Enum.CVA: return "CVA";
                case Enum.MAXDIFF_SYSTEM: return "MAXDIFF_SYSTEM";
                case Enum.MAXDIFF: return "MAXDIFF";
                case Enum.ACBC_SYSTEM: return "ACBC_SYSTEM";
                case Enum.ACBC_BYO: return "ACBC_BYO";
                case Enum.ACBC_SCREENING: return "ACBC_SCREENING";
                case Enum.ACBC_UNACCEPTABLE: return "ACBC_UNACCEPTABLE";
                case Enum.ACBC_MUST_HAVE: return "ACBC_MUST_HAVE";
                case Enum.ACBC_CHOICE_TASK: return "ACBC_CHOICE_TASK";
                case Enum.ACBC_CALIBRATION: return "ACBC_CALIBRATION";
            }

            return "";
        }

        /// <summary>
        /// Upper-cases the input with the current culture before matching, so "Grid" and "grid"
        /// both give GRID; a null argument throws from ToUpper. This case list must mirror
        /// EnumToString exactly for names to round-trip.
        /// </summary>
        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "SYSTEM": return Enum.SYSTEM;
                case "PASSWORD_FIELD": return Enum.PASSWORD_FIELD;
                case "PASS_IN_FIELD": return Enum.PASS_IN_FIELD;
                case "MERGED_FIELD": return Enum.MERGED_FIELD;
                case "MERGED_VARIABLE": return Enum.MERGED_VARIABLE;
                case "SEGMENT_VARIABLE": return Enum.SEGMENT_VARIABLE;
                case "SELECT": return Enum.SELECT;
                case "NUMERIC": return Enum.NUMERIC;
                case "OPEN_END": return Enum.OPEN_END;
                case "GRID": return Enum.GRID;
                case "RANKING": return Enum.RANKING;
                case "CONSTANT_SUM": return Enum.CONSTANT_SUM;
                case "SEMANTIC_DIFFERENTIAL": return Enum.SEMANTIC_DIFFERENTIAL;
                case "QUOTA": return Enum.QUOTA;
                case "CONSTRUCTED_LIST": return Enum.CONSTRUCTED_LIST;
                case "FREE_FORMAT": return Enum.FREE_FORMAT;
                case "FREE_FORMAT_TEXT": return Enum.FREE_FORMAT_TEXT;
                case "FREE_FORMAT_TEXTAREA": return Enum.FREE_FORMAT_TEXTAREA;
                case "FREE_FORMAT_RADIO": return Enum.FREE_FORMAT_RADIO;
                case "FREE_FORMAT_CHECK_BOX": return Enum.FREE_FORMAT_CHECK_BOX;
                case "FREE_FORMAT_COMBO_BOX": return Enum.FREE_FORMAT_COMBO_BOX;
                case "FREE_FORMAT_NUMERIC": return Enum.FREE_FORMAT_NUMERIC;
                case "FREE_FORMAT_HIDDEN": return Enum.FREE_FORMAT_HIDDEN;
                case "ACA_SYSTEM": return Enum.ACA_SYSTEM;
                case "ACA_RATING": return Enum.ACA_RATING;
                case "ACA_IMPORTANCE": return Enum.ACA_IMPORTANCE;
                case "ACA_PAIR": return Enum.ACA_PAIR;
                case "ACA_CALIBRATION": return Enum.ACA_CALIBRATION;
                case "ACA_UNACCEPTABLE": return Enum.ACA_UNACCEPTABLE;
                case "CBC_SYSTEM": return Enum.CBC_SYSTEM;
                case "CBC_RANDOM_TASK": return Enum.CBC_RANDOM_TASK;
                case "CBC_FIXED_TASK": return Enum.CBC_FIXED_TASK;
                case "CVA_SYSTEM": return Enum.CVA_SYSTEM;
                case "CVA": return Enum.CVA;
                case "MAXDIFF_SYSTEM": return Enum.MAXDIFF_SYSTEM;
                case "MAXDIFF": return Enum.MAXDIFF;
                case "ACBC_SYSTEM": return Enum.ACBC_SYSTEM;
                case "ACBC_BYO": return Enum.ACBC_BYO;
                case "ACBC_SCREENING": return Enum.ACBC_SCREENING;
                case "ACBC_UNACCEPTABLE": return Enum.ACBC_UNACCEPTABLE;
                case "ACBC_MUST_HAVE": return Enum.ACBC_MUST_HAVE;
                case "ACBC_CHOICE_TASK": return Enum.ACBC_CHOICE_TASK;
                case "ACBC_CALIBRATION": return Enum.ACBC_CALIBRATION;
            }

            // Reached by the empty string that EnumToString gives for UNDEFINED, and by any name
            // not listed above.
            return Enum.UNDEFINED;
        }
    }
}
