/*
 * Gathers the fixed texts used as section and option names when a study is printed, together with
 * an enumeration of print-setting keys. Several texts share a value: "Settings" is held by
 * STR_PS_SETTINGS, STR_PS_QUESTION_SETTINGS and STR_PS_LIST_SETTINGS, and "Design Settings" by the
 * ACA, CBC, CVA, MaxDiff and ACBC constants, so a text alone cannot tell which section it names.
 * The enumeration is a separate set of keys; many members mirror a constant's name without the
 * STR_ prefix, but the compiler does not link the two, so renaming one leaves the other unchanged.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Names and keys of the sections used when printing a study.
    /// </summary>
    public static class PrintStudyNames
    {
        /// <summary>
        /// Every member is const, so its value is copied into each referencing call site at compile
        /// time; changing a text takes effect only in assemblies rebuilt against the new value.
        /// </summary>
        public const string STR_PS_SETTINGS = "Settings";
        public const string STR_PS_SETTINGS_HTML = "Include HTML Tags";
        public const string STR_PS_STUDY_NOTES = "Study Notes";
        public const string STR_PS_QUESTIONS = "Questions";
        public const string STR_PS_QUESTIONNAIRE = "Questionnaire";
        public const string STR_PS_DATA_FIELD_USAGE = "Data Field Usage";
        public const string STR_PS_QUESTION_SETTINGS = "Settings";
        public const string STR_PS_QUESTION_SETTINGS_DETAILS = "Question Details";
        public const string STR_PS_QUESTION_SETTINGS_HEADER_LABELS = "Header Labels";
        public const string STR_PS_QUESTION_SETTINGS_LIST_LOGIC = "Constructed List Logic";
        public const string STR_PS_QUESTION_SETTINGS_SHOW_NAMES = "Show Question Names";
        public const string STR_PS_QUESTION_SETTINGS_SHOW_VARIABLES = "Show Variable Names";
        public const string STR_PS_QUESTION_SETTINGS_ERROR_TEXT = "Error Text";
        /// <summary>
        /// This value is identical to STR_PS_GLOBAL_INFO_HEAD_TAG, and the angle brackets are plain
        /// characters within the string.
        /// </summary>
        public const string STR_PS_QUESTION_SETTINGS_HEAD_TAG = "HTML <head> Tag";
        public const string STR_PS_QUESTION_SETTINGS_JAVASCRIPT_VERIFICATION = "Custom JavaScript Verification";
        public const string STR_PS_QUESTION_LIST = "Question List";
        public const string STR_PS_QUESTION_RANDOMIZATION = "Randomization";
        public const string STR_PS_LOOPS_SECTION = "Loops";
        public const string STR_PS_SKIP_SECTION = "Skip Section";
        public const string STR_PS_LIST_SECTION = "List Section";
        public const string STR_PS_LIST_SETTINGS = "Settings";
        public const string STR_PS_LIST_SETTINGS_DETAILS = "List Details";
        public const string STR_PS_LIST_SETTINGS_GROUP_WITH_PARENTS = "Group Constructed Lists with Parents";
        public const string STR_PS_LIST_LISTS = "Lists";
        public const string STR_PS_GLOBAL_INFO = "Study Settings";
        public const string STR_PS_GLOBAL_INFO_ERROR_MSGS = "Error Messages";
        public const string STR_PS_GLOBAL_INFO_BUTTON_FONT = "Next Button and Font";
        public const string STR_PS_GLOBAL_INFO_HEADER = "Page Header";
        public const string STR_PS_GLOBAL_INFO_FOOTER = "Page Footer";
        public const string STR_PS_GLOBAL_INFO_HEAD_TAG = "HTML <head> Tag";
        public const string STR_PS_GLOBAL_INFO_TRANSITIONAL_TEXT = "Simple Browser Transitional Text";
        public const string STR_PS_ACA_SECTION = "ACA Section";
        public const string STR_PS_ACA_DESIGN_SETTINGS = "Design Settings";
        public const string STR_PS_CBC_SECTION = "CBC Section";
        public const string STR_PS_CBC_DESIGN_SETTINGS = "Design Settings";
        public const string STR_PS_CBC_NONE_OPTION = "None Option";
        public const string STR_PS_CONDITIONAL_RELATIONSHIPS = "Conditional Relationships";
        public const string STR_PS_CVA_SECTION = "CVA Section";
        public const string STR_PS_CVA_DESIGN_SETTINGS = "Design Settings";
        public const string STR_PS_MAXDIFF_SECTION = "MaxDiff Section";
        public const string STR_PS_MAXDIFF_DESIGN_SETTINGS = "Design Settings";
        public const string STR_PS_MAXDIFF_ITEMS = "Items";
        public const string STR_PS_ACBC_SECTION = "ACBC Section";
        public const string STR_PS_ACBC_PRICING = "Pricing";
        public const string STR_PS_ACBC_DESIGN_SETTINGS = "Design Settings";
        public const string STR_PS_ACBC_CONDITIONAL_DISPLAY = "Conditional Display";
        public const string STR_PS_ACBC_ALT_SPEC = "Alternative Specific Designs";
        public const string STR_PS_UNDEFINED = "Undefined";
        public const string STR_PS_ATTRIBUTES_AND_LEVELS = "Attributes and Levels";
        public const string STR_PS_ATTRIBUTE_LIST = "Attribute List";
        public const string STR_PS_PROHIBITIONS = "Prohibitions";
        public const string STR_PS_SKIP_LOGIC = "Skip Logic";
        public const string STR_PS_DISPLAY_TEXT = "Display Text";
        public const string STR_PS_INTERNAL_LABELS = "Internal Labels";
        /// <summary>
        /// This and the next constant are full sentences rather than headings, describing the
        /// notation used when prohibitions are printed.
        /// </summary>
        public const string STR_PS_PROHIBITION_FORMAT_INFO = "Prohibitions are shown using (Attribute, Level) notation.";
        public const string STR_PS_PROHIBITION_BETWEEN_CONCEPT_FORMAT_INFO = "Between-concept prohibitions show a '/' between concepts.";
        public const string STR_PS_PASSWORDS_SECTION = "Password Fields";
        public const string STR_PS_MERGED_FIELDS_SECTION = "Merged Fields";
        public const string STR_PS_PASS_IN_FIELDS_SECTION = "Pass-In Fields";

        /// <summary>
        /// Keys of the print settings.
        /// </summary>
        internal enum ENUM_PRINT_STUDY_KEYS
        {
            /// <summary>
            /// Members take implicit int values from 0 in declaration order: PS_SETTINGS is 0,
            /// PS_ACA_SECTION is 49, PS_ACA_TEMPLATE is 50 and PS_PASSWORDS_SECTION is 73, giving
            /// 74 keys; inserting, removing or reordering a member shifts the value of every member
            /// after it.
            /// </summary>
            PS_SETTINGS,
            PS_SETTINGS_HTML,
            PS_STUDY_NOTES,
            PS_QUESTIONS,
            PS_QUESTION_SETTINGS,
            PS_QUESTION_SETTINGS_DETAILS,
            PS_QUESTION_SETTINGS_HEADER_LABELS,
            PS_QUESTION_SETTINGS_LIST_LOGIC,
            PS_QUESTION_SETTINGS_SKIP_LOGIC,
            PS_QUESTION_SETTINGS_SHOW_NAMES,
            PS_QUESTION_SETTINGS_SHOW_VARIABLES,
            PS_QUESTION_SETTINGS_ERROR_TEXT,
            PS_QUESTION_SETTINGS_HEAD_TAG,
            PS_QUESTION_SETTINGS_JAVASCRIPT_VERIFICATION,
            PS_QUESTION_LIST,
            PS_QUESTION_RANDOMIZATION,
            PS_QUESTION_ACARAT,
            PS_QUESTION_ACAIMP,
            PS_QUESTION_ACAPAR,
            PS_QUESTION_ACACAL,
            PS_QUESTION_CBCTASK,
            PS_QUESTION_CVATASK,
            PS_QUESTION_MAXDIFF,
            PS_QUESTION_ACBCBYO,
            PS_QUESTION_ACBCSCREENER,
            PS_QUESTION_ACBCMUSTHAVE,
            PS_QUESTION_ACBCUNACCEPTABLE,
            PS_QUESTION_ACBCCHOICETASK,
            PS_QUESTION_ACBCCALIBRATION,
            PS_SKIP_SECTION,
            PS_LIST_SECTION,
            PS_LIST_SETTINGS,
            PS_LIST_SETTINGS_DETAILS,
            PS_LIST_SETTINGS_GROUP_WITH_PARENTS,
            PS_LIST_LISTS,
            PS_LIST_QUESTION_VIEW,
            PS_LIST_REMOVE_LOGIC,
            PS_LIST_RANDOMIZED,
            PS_LIST_NO_HEADER,
            PS_QUOTAS,
            PS_GLOBAL_INFO,
            PS_GLOBAL_INFO_ERROR_MSGS,
            PS_GLOBAL_INFO_BUTTON_FONT,
            PS_GLOBAL_INFO_HEADER,
            PS_GLOBAL_INFO_FOOTER,
            PS_GLOBAL_INFO_HEAD_TAG,
            PS_GLOBAL_INFO_TRANSITIONAL_TEXT,
            PS_PROHIBITIONS_HEADER_SIZE,
            PS_COND_REL_HEADER_SIZE,
            /// <summary>
            /// From here the keys are grouped by exercise: ACA, then CBC, then the two attribute
            /// keys, then MaxDiff and ACBC, with each group keeping its section and design-settings
            /// keys together.
            /// </summary>
            PS_ACA_SECTION,
            // Keys (by name, with "_" and the exercise id) of the ACA question templates already printed.
            PS_ACA_TEMPLATE,
            PS_ACA_IMPORTANCE_TEMPLATE,
            PS_ACA_PAIR_TEMPLATE,
            PS_ACA_CALIBRATION_TEMPLATE,
            PS_ACA_DESIGN_SETTINGS,
            PS_ACA_ATTRIBUTES_AND_LEVELS,
            PS_ACA_PROHIBITIONS,
            PS_CBC_SECTION,
            PS_CBC_DESIGN_SETTINGS,
            PS_CBC_ATTRIBUTES_AND_LEVELS,
            PS_CBC_NONE_OPTION,
            PS_CBC_PROHIBITIONS,
            PS_CBC_CONDITIONAL_TEXT,
            PS_ATTRIBUTES_AND_LEVELS_LABELS,
            PS_ATTRIBUTE_MANAGER,
            PS_MAXDIFF_SECTION,
            PS_MAXDIFF_DESIGN_SETTINGS,
            PS_MAXDIFF_ITEMS,
            PS_MAXDIFF_PROHIBITIONS,
            PS_ACBC_SECTION,
            PS_ACBC_PRICING,
            PS_ACBC_DESIGN_SETTINGS,
            PS_ACBC_CONDITIONAL_DISPLAY,
            /// <summary>
            /// As the last member this has the highest value, 73; a member added after it takes 74
            /// and leaves every existing value unchanged.
            /// </summary>
            PS_PASSWORDS_SECTION
        }
    }
}
