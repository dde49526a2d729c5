/*
 * Lists the question types of a study and converts each one between three forms: the enum member,
 * a display name with spaces and mixed case, and a numeric questionnaire code. StringToEnum reads
 * the display name that EnumToString writes after upper-casing it, so a change to one switch needs
 * the matching change in the other. UNDEFINED has no display name and is also the result for any
 * unrecognised name. The numeric code follows declaration order.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The type of a question of the study. The study file and the event arguments (DELETE_QUESTIONS) carry the member as an Int32.
    /// </summary>
    public static class EQuestionType
    {
        /// <summary>
        /// The members' numbers are the qst codes and the Int32 carried elsewhere: UNDEFINED is 0,
        /// START 1, SELECT 2, and so on up to ACBC_CALIBRATION at 28. Inserting, removing or
        /// reordering a member renumbers every member after it.
        /// </summary>
        public enum Enum
        {
            UNDEFINED,
            START,
            SELECT,
            NUMERIC,
            OPEN_END,
            TEXT,
            TERMINATING,
            GRID,
            RANKING,
            CONSTANT_SUM,
            FREE_FORMAT,
            QUOTA,
            SEMANTIC_DIFF,
            PAGE_BREAK,
            ACA_RATING,
            ACA_IMPORTANCE,
            ACA_PAIR,
            ACA_CALIBRATION,
            ACA_UNACCEPTABLE,
            CBC_RANDOM_TASK,
            CBC_FIXED_TASK,
            CVA,
            MAXDIFF,
            ACBC_BYO,
            ACBC_SCREENING,
            ACBC_UNACCEPTABLE,
            ACBC_MUST_HAVE,
            ACBC_CHOICE_TASK,
            ACBC_CALIBRATION
        };

        /// <summary>
        /// The display name of a question type, as messages and field verifiers show it ("Select", "ACBC BYO" ...).
        /// </summary>
        public static string EnumToString(Enum enumValue)
        {
            // The display names differ from the member names in places: OPEN_END is "Open-end",
            // TERMINATING is "Terminate", SEMANTIC_DIFF is "Semantic Differential" and CVA is "CVA
            // Task". UNDEFINED, and any value outside the list, falls through to the empty string.
            switch (enumValue)
            {
                case Enum.START: return "Start";
                case Enum.SELECT: return "Select";
                case Enum.NUMERIC: return "Numeric";
                case Enum.OPEN_END: return "Open-end";
                case Enum.TEXT: return "Text";
                case Enum.TERMINATING: return "Terminate";
                case Enum.GRID: return "Grid";
                case Enum.RANKING: return "Ranking";
                case Enum.CONSTANT_SUM: return "Constant Sum";
                case Enum.FREE_FORMAT: return "Free Format";
                case Enum.QUOTA: return "Quota";
                case Enum.SEMANTIC_DIFF: return "Semantic Differential";
                case Enum.PAGE_BREAK: return "Page Break";
                case Enum.ACA_RATING: return "ACA Rating";
                case Enum.ACA_IMPORTANCE: return "ACA Importance";
                case Enum.ACA_PAIR: return "ACA Pair";
                case Enum.ACA_CALIBRATION: return "ACA Calibration";
                case Enum.ACA_UNACCEPTABLE: return "ACA Unacceptable";
                case Enum.CBC_RANDOM_TASK: return "CBC Random Task";
                case Enum.CBC_FIXED_TASK: return "CBC Fixed Task";
                case Enum.CVA: return "CVA Task";
                case Enum.MAXDIFF: return "MaxDiff";
                case Enum.ACBC_BYO: return "ACBC BYO";
                case Enum.ACBC_SCREENING: return "ACBC Screening";
                case Enum.ACBC_UNACCEPTABLE: return "ACBC Unacceptable";
                case Enum.ACBC_MUST_HAVE: return "ACBC Must Have";
                case Enum.ACBC_CHOICE_TASK: return "ACBC Choice Task";
                case Enum.ACBC_CALIBRATION: return "ACBC Calibration";
            }

            return "";
        }

        /// <summary>
        /// Reads a display name written by EnumToString, ignoring case; anything else is UNDEFINED.
        /// </summary>
        public static Enum StringToEnum(string strValue)
        {
            // Each case is the upper-cased display name with its spaces and hyphen kept. So
            // "Constant Sum" and "constant sum" both give CONSTANT_SUM, while "CONSTANT_SUM" gives
            // UNDEFINED. A null strValue throws on ToUpper.
            switch (strValue.ToUpper())
            {
                case "START": return Enum.START;
                case "SELECT": return Enum.SELECT;
                case "NUMERIC": return Enum.NUMERIC;
                // The hyphen matters here: "OPEN END" does not match and reads as UNDEFINED.
                case "OPEN-END": return Enum.OPEN_END;
                case "TEXT": return Enum.TEXT;
                // TERMINATE is the display name of TERMINATING, so the string "TERMINATING" reads
                // as UNDEFINED.
                case "TERMINATE": return Enum.TERMINATING;
                case "GRID": return Enum.GRID;
                case "RANKING": return Enum.RANKING;
                case "CONSTANT SUM": return Enum.CONSTANT_SUM;
                case "FREE FORMAT": return Enum.FREE_FORMAT;
                case "QUOTA": return Enum.QUOTA;
                case "SEMANTIC DIFFERENTIAL": return Enum.SEMANTIC_DIFF;
                case "PAGE BREAK": return Enum.PAGE_BREAK;
                case "ACA RATING": return Enum.ACA_RATING;
                case "ACA IMPORTANCE": return Enum.ACA_IMPORTANCE;
                case "ACA PAIR": return Enum.ACA_PAIR;
                case "ACA CALIBRATION": return Enum.ACA_CALIBRATION;
                case "ACA UNACCEPTABLE": return Enum.ACA_UNACCEPTABLE;
                case "CBC RANDOM TASK": return Enum.CBC_RANDOM_TASK;
                case "CBC FIXED TASK": return Enum.CBC_FIXED_TASK;
                // CVA is read from its display name "CVA Task"; the bare member name "CVA" gives
                // UNDEFINED.
                case "CVA TASK": return Enum.CVA;
                case "MAXDIFF": return Enum.MAXDIFF;
                case "ACBC BYO": return Enum.ACBC_BYO;
                case "ACBC SCREENING": return Enum.ACBC_SCREENING;
                case "ACBC UNACCEPTABLE": return Enum.ACBC_UNACCEPTABLE;
                case "ACBC MUST HAVE": return Enum.ACBC_MUST_HAVE;
                case "ACBC CHOICE TASK": return Enum.ACBC_CHOICE_TASK;
                case "ACBC CALIBRATION": return Enum.ACBC_CALIBRATION;
            }

            return Enum.UNDEFINED;
        }

        /// <summary>
        /// The question type code of the questionnaire (qst) file: the member's number, so UNDEFINED is 0 and START is 1.
        /// </summary>
        public static int EnumToQstNum(Enum enumValue)
        {
            // This is a plain cast, so an out-of-range value passes through unchanged. For
            // example, CBC_RANDOM_TASK gives 19 and MAXDIFF gives 22.
            return (int)enumValue;
        }
    }
}
