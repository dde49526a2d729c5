/*
 * Enumerates the interview-element types with fixed numeric codes and gives each a short text
 * naming the kind of value it carries. EnumToQuickInfo returns that text as a fixed string per
 * member, while EIlQuickInfoType.IlTypeToQuickInfo maps the same members to flags in its own
 * switch. A member added here falls to the empty-string or UNDEFINED default in both until it is
 * given a case in each.
 */
namespace BRASATEC.ZaldeVia {

    public static class EIlType {
        /// <summary>
        /// Every member has an explicit value from 0 to 37, so the integer codes stay the same even
        /// if members are reordered.
        /// </summary>
        public enum Enum {
            UNDEFINED                   = 0,
            VOID                        = 1,
            NUMBER_TYPE                 = 2,
            STRING_TYPE                 = 3,
            BOOLEAN_TYPE                = 4,
            NUMERIC                     = 5,
            OPEN_END                    = 6,
            CHECK                       = 7,
            SINGLE_SELECT               = 8,
            MULTI_SELECT                = 9,
            MULTI_NUMERIC               = 10,
            GRID_RADIO                  = 11,
            CBC_TASK                    = 12,
            LIST                        = 13,
            FF_SINGLE_SELECT_NUMBER     = 14,
            FF_SINGLE_SELECT_STRING     = 15,
            FF_MULTI_SELECT             = 16,
            FF_RADIO_NUMBER             = 17,
            FF_RADIO_STRING             = 18,
            FF_HIDDEN_NUMBER            = 19,
            FF_HIDDEN_STRING            = 20,
            MAXDIFF_SET                 = 21,
            QUOTA                       = 22,
            ACBC_EXERCISE               = 23,
            ACA_EXERCISE                = 24,
            MAXDIFF_EXERCISE            = 25,
            LOOP                        = 26,
            DATA_DEF_NUMBER             = 27,
            DATA_DEF_STRING             = 28,
            TEXT_QUESTION               = 29,
            GRID_QUESTION               = 30,
            FREEFORMAT_QUESTION         = 31,
            ACBC_BYO                    = 32,
            ACBC_SCREENER               = 33,
            ACBC_UNACCEPTABLE           = 34,
            ACBC_MUSTHAVE               = 35,
            ACBC_CHOICETASK             = 36,
            ACBC_CALIBRATION            = 37,
        };

        public static string EnumToQuickInfo(Enum enumValue) {
            switch (enumValue) {
                case Enum.NUMBER_TYPE: return "Numeric";
                case Enum.STRING_TYPE: return "String";
                case Enum.BOOLEAN_TYPE: return "Boolean";
                case Enum.NUMERIC: return "Numeric";
                case Enum.OPEN_END: return "String";
                // Types marked "Numeric, Boolean" (CHECK, MULTI_SELECT and ACBC_SCREENER) list
                // both kinds in one comma-separated string rather than as separate values.
                case Enum.CHECK: return "Numeric, Boolean";
                case Enum.SINGLE_SELECT: return "Numeric";
                case Enum.MULTI_SELECT: return "Numeric, Boolean";
                case Enum.MULTI_NUMERIC: return "Numeric";
                case Enum.GRID_RADIO: return "Numeric";
                case Enum.CBC_TASK: return "Numeric";
                case Enum.LIST: return "List";
                case Enum.FF_SINGLE_SELECT_NUMBER: return "Numeric";
                case Enum.FF_SINGLE_SELECT_STRING: return "String";
                case Enum.FF_MULTI_SELECT: return "Numeric";
                case Enum.FF_RADIO_NUMBER: return "Numeric";
                case Enum.FF_RADIO_STRING: return "String";
                case Enum.FF_HIDDEN_NUMBER: return "Numeric";
                case Enum.FF_HIDDEN_STRING: return "String";
                case Enum.MAXDIFF_SET: return "Numeric";
                case Enum.QUOTA: return "Numeric";
                // The exercise and loop types return a single label naming the element kind
                // instead of a value kind.
                case Enum.ACBC_EXERCISE: return "AcbcExercise";
                case Enum.ACA_EXERCISE: return "AcaExercise";
                case Enum.MAXDIFF_EXERCISE: return "MaxdiffExercise";
                case Enum.LOOP: return "Loop";
                // TEXT_QUESTION has a label here, while GRID_QUESTION and FREEFORMAT_QUESTION have
                // no case.
                case Enum.TEXT_QUESTION: return "Text Question";
                // The ACBC sub-types all report "Numeric" except the screener, which also reports
                // Boolean.
                case Enum.ACBC_BYO: return "Numeric";
                case Enum.ACBC_SCREENER: return "Numeric, Boolean";
                case Enum.ACBC_UNACCEPTABLE: return "Numeric";
                case Enum.ACBC_MUSTHAVE: return "Numeric";
                case Enum.ACBC_CHOICETASK: return "Numeric";
                case Enum.ACBC_CALIBRATION: return "Numeric";
            }
            // UNDEFINED, VOID, DATA_DEF_NUMBER, DATA_DEF_STRING, GRID_QUESTION,
            // FREEFORMAT_QUESTION and any cast value outside the enum fall through to an empty
            // string.
            return "";
        }
    }
}
