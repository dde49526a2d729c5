/*
 * Holds the user-facing message texts for study verification and a small set of integer level
 * codes, all as public compile-time constants in one static class with no state or methods. Texts
 * with {n} placeholders are composite format strings, filled by string.Format with arguments in
 * placeholder order. The others are used as written, and a few are sentence fragments meant to be
 * joined. Because these are public const, their values are copied into each calling assembly when
 * it compiles, so an edit reaches other assemblies only after they are rebuilt.
 */
using BRASATEC.Data;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// This file contains all text strings used in class StudyVerify. 
    /// </summary>

    public static class StudyVerifyStrings
    {
        /// <summary>
        /// SV_UNDEFINED is 0, the default value of an int, and lies outside the SV_FIRST..SV_LAST
        /// range, so a code that was never set can be told apart from a real level.
        /// </summary>
        public const int SV_UNDEFINED = 0;
        /// <summary>
        /// SV_FIRST and SV_LAST bound the valid codes, 1 to 2 inclusive, so a loop from SV_FIRST to
        /// SV_LAST visits each level once.
        /// </summary>
        public const int SV_FIRST = 1;
        /// <summary>
        /// SV_WARNING shares the value 1 with SV_FIRST, so comparing codes by value puts a warning
        /// below an error (2).
        /// </summary>
        public const int SV_WARNING = SV_FIRST;
        public const int SV_ERROR = 2;
        /// <summary>
        /// SV_LAST is an alias of SV_ERROR. If a level above 2 is added, SV_LAST must move with it,
        /// or range checks built on SV_LAST will exclude the new code.
        /// </summary>
        public const int SV_LAST = SV_ERROR;
        // Page 5
        public const string STR_INTERNAL_ERROR_1 =
            "Internal Error #1!  The number of parent list items ({0}) of the list of levels does not match" +
            " the number of levels associated with the level prices ({1}).  Please contact Valletec Software.";
        // Loops
        public const string STR_NO_LEADING_PAGE_BREAKS = "Page breaks are not allowed before the first question.";
        /// <summary>
        /// The page-break messages take no arguments and can be shown exactly as written.
        /// </summary>
        public const string STR_NO_TRAILING_PAGE_BREAKS = "Page breaks are not allowed after the last question.";
        public const string STR_NO_CONSECUTIVE_PAGE_BREAKS = "Consecutive page breaks are not allowed.";
        public const string STR_START_ON_FIRST_PAGE = "\"Questionnaire Access and Passwords\" questions must be on the first page.";
        /// <summary>
        /// Takes two arguments in order: {0} is the loop and {1} the anchor question.
        /// STR_RANDOMIZATION_NOT_FULLY_SPECIFIED has the same shape for a randomization.
        /// </summary>
        public const string STR_LOOPANCHORS_NOT_FULLY_SPECIFIED = "Loop {0} Anchor Question {1} is not fully specified.";
        // Randomization Stuff
        public const string STR_RANDOMIZATION_NOT_FULLY_SPECIFIED = "Randomization {0} Anchor Question {1} is not fully specified.";
        /// <summary>
        /// Reads as a follow-up sentence naming a question the anchor once pointed to, so it fits
        /// after another randomization message rather than standing alone.
        /// </summary>
        public const string STR_RANDOMIZATION_MISSING_ANCHOR = "At one time the missing anchor was a question named '{0}'.";
        /// <summary>
        /// {0} and {1} are the two anchor question names. This message and
        /// STR_RANDOMIZATION_SAME_PAGE state opposite rules, so only one of them applies to a given
        /// randomization.
        /// </summary>
        public const string STR_RANDOMIZATION_DIFFERENT_PAGES = "The anchor questions '{0}' and '{1}' are on different pages. This randomization requires anchor questions on the same page.";
        public const string STR_RANDOMIZATION_SAME_PAGE = "The anchor questions '{0}' and '{1}' are on the same page. This randomization requires anchor questions on different pages.";
        /// <summary>
        /// Four arguments are filled in order: the first randomization's start and end as {0} and
        /// {1}, then the other randomization's start and end as {2} and {3}.
        /// </summary>
        public const string STR_OVERLAPPING_RANDOMIZATION = "The randomization '{0}' to '{1}' overlaps with the randomization '{2}' to {3}'.  Randomization sequences may not overlap.";
        /// <summary>
        /// Same argument order as the message above; this one is about shared pages rather than
        /// shared questions.
        /// </summary>
        public const string STR_OVERLAPPING_RANDOMIZATION_PAGES = "The randomization '{0}' to '{1}' overlaps pages with the randomization '{2}' to {3}'.  Randomization sequences may not overlap.";
        /// <summary>
        /// {0} and {1} are the randomization's two ends and {2} identifies the block set.
        /// STR_PARTIAL_OVERLAP_LOOPS_AND_RANDOM_BLOCKS keeps this order for a loop.
        /// </summary>
        public const string STR_PARTIAL_OVERLAP_RANDOM_PAGES_AND_BLOCKS = "The randomization '{0}' to '{1}' is partially in a random block of Randomized Blocks Set {2}.  The entire randomization must be contained in a single block.";
        public const string STR_PARTIAL_OVERLAP_LOOPS_AND_RANDOM_BLOCKS = "The loop '{0}' to '{1}' is partially in a random block of Randomized Blocks Set {2}.  The entire loop must be contained in a single block.";
        /// <summary>
        /// Takes two arguments, the first and last anchor of the randomization that touches the
        /// first page.
        /// </summary>
        public const string STR_NO_RANDOM_FIRST_PAGE = "The randomization '{0}' to '{1}' involves the first page.  Randomization may not involve the first page in the questionnaire.";
        // CBC, CVA, MaxDiff, and CHBC Lists 
        public const string STR_LIST_NOT_SPECIFIED = "A list must be specified.";
        /// <summary>
        /// No arguments; the caller adds nothing to the text.
        /// </summary>
        public const string STR_PARENT_LIST_DOES_NOT_EXIST = "The parent list does not exist.";
        /// <summary>
        /// The list-size rules come in pairs. The plain form has no placeholder, while the _1 form
        /// inserts a name as {0} before the word "list". For example,
        /// string.Format(STR_MAX_CHECKS_LTEQ_LIST_ITEMS_1, "Brand") ends with "in the Brand list
        /// (or parent list)."
        /// </summary>
        public const string STR_MAX_CHECKS_LTEQ_LIST_ITEMS = "The maximum checks must be less than or equal to the number of items in the list (or parent list).";
        public const string STR_MAX_CHECKS_LTEQ_LIST_ITEMS_1 = "The maximum checks must be less than or equal to the number of items in the {0} list (or parent list).";
        public const string STR_NUM_COLS_LTEQ_LIST_ITEMS = "The number of columns must be less than or equal to the number of items in the list (or parent list).";
        /// <summary>
        /// The minimum and maximum ranking messages differ only in the first adjective; the _1
        /// variants below take the list name as {0}.
        /// </summary>
        public const string STR_MIN_NUM_RANKED_LTEQ_LIST_ITEMS = "The minimum number of items ranked must be less than or equal to the number of items in the list (or parent list).";
        public const string STR_MAX_NUM_RANKED_LTEQ_LIST_ITEMS = "The maximum number of items ranked must be less than or equal to the number of items in the list (or parent list).";
        public const string STR_MIN_NUM_RANKED_LTEQ_LIST_ITEMS_1 = "The minimum number of items ranked must be less than or equal to the number of items in the {0} list (or parent list).";
        public const string STR_MAX_NUM_RANKED_LTEQ_LIST_ITEMS_1 = "The maximum number of items ranked must be less than or equal to the number of items in the {0} list (or parent list).";
        /// <summary>
        /// A fragment, not a sentence: it ends in "must be " and needs one comparison fragment and
        /// one closing fragment after it. For example, STR_NUM_COMBO_ITEMS + STR_LTEQ +
        /// string.Format(STR_NUM_ITEMS_IN_LIST, "Colors") gives "The number of combo box items must
        /// be less than or equal to the number of items in the Colors list (or parent list)."
        /// </summary>
        public const string STR_NUM_COMBO_ITEMS = "The number of combo box items must be ";
        /// <summary>
        /// Each comparison fragment ends in a space so it can sit between STR_NUM_COMBO_ITEMS and a
        /// closing fragment; without it the words would run together.
        /// </summary>
        public const string STR_LTEQ = "less than or equal to ";
        public const string STR_GTEQ = "greater than or equal to ";
        public const string STR_EQ = "equal to ";
        /// <summary>
        /// A closing fragment that needs the list name as {0} and supplies the final period.
        /// STR_MAX_NUM_ITEMS_RANKED is the alternative ending and takes no argument.
        /// </summary>
        public const string STR_NUM_ITEMS_IN_LIST = "the number of items in the {0} list (or parent list).";
        public const string STR_MAX_NUM_ITEMS_RANKED = "the maximum number of items to be ranked.";
        /// <summary>
        /// {0} is the predefined list's name. The escaped double quotes around the menu path pass
        /// through string.Format unchanged.
        /// </summary>
        public const string STR_LIST_DOES_NOT_CONTAIN_ITEMS = "The predefined list '{0}' does not contain any list members.  Click \"Compose | Lists\" on the menu to add list members or delete the list.";
        /// <summary>
        /// No arguments.
        /// </summary>
        public const string STR_SET_DOES_NOT_CONTAIN_BLOCKS = "The randomized block set does not contain any blocks. Please delete the set or add blocks.";
        // Page 1(Design)
        public const string STR_EXCEEDED_CIW_LICENSE_SIZE = "The number of data fields ({0}) is greater than the license size ({1}).  The questionnaire will not run in any mode." +
            "  Make sure that all of the licenses that you have purchased are listed on the 'About / License' dialog.  You may also reduce the number of data fields or contact Valletec Software to" +
            " upgrade the license size.";
        /// <summary>
        /// No arguments, unlike STR_EXCEEDED_CIW_LICENSE_SIZE above, which takes the data field
        /// count as {0} and the license size as {1}.
        /// </summary>
        public const string STR_EXCEEDED_ZALDEVIA_DATA_FIELDS = "You have exceeded the maximum number of data fields allowed for BRASATEC Web.  Please contact Valletec Software for more information.";
        // Page 2 (CBC/ADM)
        public const string STR_CBC_PP_ATTS_PER_CONCEPT_GT = "The number of attributes shown in each concept must be greater than or equal to {0}.";
        /// <summary>
        /// Long messages are built with + between string literals. Because every piece is a
        /// literal, the joined result is still a compile-time constant, so the field can stay
        /// const. Each continuation piece starts with a space or ends with one, so sentences do not
        /// run together.
        /// </summary>
        public const string STR_CBC_ATT_LABELS_WITH_NO_ASD_ALIGN =
            "The CBC question template indicates attribute labels should be shown, yet the CBC Settings indicate" +
            " common attributes will not be aligned on the same row.  This is not possible to display.  To prevent" +
            " attribute labels from being shown, edit a CBC question, select the \"Format\" tab, and uncheck" +
            " \"Include Attribute Labels in Tasks\"." +
            "  Alternatively, common attributes may be aligned on the same row by editing the CBC Settings," +
            " select the \"Advanced Design Module\" tab, and check \"Align Common Attributes on the Same Row.\"";
        /// <summary>
        /// This message has no placeholders. It names the null-level settings where
        /// STR_CBC_ATT_LABELS_WITH_NO_ASD_ALIGN names the design settings.
        /// </summary>
        public const string STR_CBC_ATT_LABELS_WITH_NO_NULL_LEVEL_ALIGN =
            "The CBC question template indicates attribute labels should be shown, yet the Null Level Prohibition Settings indicate" +
            " common attributes will not be aligned on the same row.  This is not possible to display.  To prevent" +
            " attribute labels from being shown, edit a CBC question, select the \"Format\" tab, and uncheck" +
            " \"Include Attribute Labels in Tasks\"." +
            "  Alternatively, common attributes may be aligned on the same row.  To do this, edit the Prohibitions," +
            " select the \"Null Levels\" tab, and check \"Align Common Attributes on the Same Row.\"";
        /// <summary>
        /// Same wording as STR_CBC_ATT_LABELS_WITH_NO_NULL_LEVEL_ALIGN except for the question
        /// type. A change to the shared wording must be made in both to keep them matching.
        /// </summary>
        public const string STR_CVA_ATT_LABELS_WITH_NO_NULL_LEVEL_ALIGN =
            "The CVA question template indicates attribute labels should be shown, yet the Null Level Prohibition Settings indicate" +
            " common attributes will not be aligned on the same row.  This is not possible to display.  To prevent" +
            " attribute labels from being shown, edit a CVA question, select the \"Format\" tab, and uncheck" +
            " \"Include Attribute Labels in Tasks\"." +
            "  Alternatively, common attributes may be aligned on the same row.  To do this, edit the Prohibitions," +
            " select the \"Null Levels\" tab, and check \"Align Common Attributes on the Same Row.\"";
        /// <summary>
        /// No arguments. It names the two dialogs whose alignment settings must agree.
        /// </summary>
        public const string STR_CBC_ATTRIBUTE_ALIGN_NEQ =
            "\"Align Common Attributes on the Same Row\" differs between the CBC Settings dialog (Advanced Design Module tab) and the Prohibitions dialog" +
            " (Null Levels tab).  The setting must be the same on both dialogs.";
        /// <summary>
        /// No arguments. It describes an allowed but discouraged combination, so it reads as advice
        /// rather than as a blocking rule.
        /// </summary>
        public const string STR_CBC_ADM_COMPLEX_PROHIBITION =
            "You have chosen to use an Alternative-Specific Design while having advanced prohibitions (between-concept or involving three or more attributes).  Although this is allowed, " +
            "such prohibitions may make it difficult for the designer to find proper alternative-specific designs.  Alternative-specific designs are typically specified by using a series " +
            "of standard, within-concept prohibitions, for attributes taken just two at a time.  (Please look in the help documentation for more guidance on implementing alternative-specific " +
            "designs.)";
        /// <summary>
        /// The script tag uses square brackets and percent signs, not curly braces, so passing this
        /// text through string.Format does no harm. Any literal { or } added to a string here must
        /// be doubled ({{ }}) wherever string.Format is applied to it.
        /// </summary>
        public const string STR_CBC_NONE_SCRIPT_MISSING = "The CBC settings specify that the none option will be in one of the header or footer fields of the CBC Choice Task.  Please include the " +
            "BRASATEC Script '[%CBCNone( )%]' in one of the header or footer fields, or change the none position setting to be the last concept in the task.";
        public const string STR_CBC_BEST_WORST_WITH_TRADITIONAL_NONE = "It is not advised to choose best-worst response type with a traditional none option.";
        /// <summary>
        /// No arguments. The text explains a likely side effect rather than a forbidden setting.
        /// </summary>
        public const string STR_CONCEPT_SORTING_NEQ_LEVELS = "The number of levels in the attribute used to sort the concept order is not equal to the number of concepts shown in the tasks (not including the 'None').  This will NOT result in each level always being shown in the same concept position across tasks, which is usually the desired effect if choosing this option.";
        /// <summary>
        /// {0} is the number of levels in attribute 1 and {1} the number of concepts per task. For
        /// example, 3 and 4 give "...the number of levels in attribute 1 (3) must be greater than
        /// or equal to the number of concepts per task (4)."
        /// </summary>
        public const string STR_ENFORCE_NO_OVERLAP_NOT_POSSIBLE = "Your study settings indicate that the levels of attribute #1 should only be shown once per task.  In order for this setting to have effect, the number of levels in attribute 1 ({0}) must be greater than or equal to the number of concepts per task ({1}).  Please fix this error by adding more levels, reducing the number of concepts per task, or by unchecking the \"Show Levels of First Attribute no More than Once per Task\" check box on the \"Design\" tab of the \"CBC Settings\" dialog.";
        /// <summary>
        /// {0} is the selected number of questionnaire versions; the rest of the long text is fixed
        /// advice.
        /// </summary>
        public const string STR_CBC_LOW_VERSION_COUNT = "The number of questionnaire versions you have selected ({0}) is potentially too low.  " +
            "If using standard computer interviewing, you may want to generate many more versions.  If you plan to use paper-and-pencil interviewing, you should carefully " +
            "consider the tradeoff between the benefits of more questionnaire versions and the extra work of managing many versions in the field.  Depending on your study design, " +
            "few versions may actually be needed to estimate main effects efficiently.  In any case, we recommend you test the design to ensure at a minimum that you can " +
            "estimate main effect part worths efficiently.  To test the ability of the design to estimate interaction effects, you may want to use the advanced test procedure to " +
            "generate \"dummy\" data, run logit, and examine the standard errors of the interaction effects.  (Please look in the help documentation for more guidance on testing " +
            "designs and paper-and-pencil design strategies.)";
        /// <summary>
        /// The two license messages take no arguments.
        /// </summary>
        public const string STR_CBC_ADM_LICENSE_REQUIRED = "This design requires the Advanced Design Module.  Please contact Valletec Software for more information.";
        public const string STR_CBC_ADM_LICENSE_REQUIRED_PROHIBITIONS = "Advanced Prohibitions require the Advanced Design Module.    Please contact Valletec Software for more information.";
        /// <summary>
        /// {0} is the concept-count threshold that the study exceeds.
        /// </summary>
        public const string STR_CBC_MANY_CONCEPTS = "Your study settings indicate that you have more than {0} concepts in your choice tasks.  Evaluating a large number of concepts can be problematic in some situations.";
        /// <summary>
        /// {0} is a concept-count threshold; per the text, the count includes the none option.
        /// </summary>
        public const string STR_CBC_MANY_CONCEPTS_ANALYSIS = "Use of more than {0} concepts per task (including the none option) is not supported in SMRT .cho import, SMRT count analysis, SMRT aggregate logit, or SMRT Latent Class.";
        /// <summary>
        /// No arguments; the "Warning:" prefix is part of the text itself.
        /// </summary>
        public const string STR_CBC_INDIVIDUAL_PROHIBITIONS = "Warning: It may be dangerous to use individual prohibitions in alternative-specific designs. Please review your prohibitions.";
        // Page 3 (Attributes)
        public const string STR_MANY_LEVELS = "Your study settings indicate that you have {0} levels or more in one or more of your attributes.  Evaluating a large number of levels within an attribute can be problematic in some situations.";
        /// <summary>
        /// Attribute messages take the attribute's position or label as {0}; the level variants
        /// below add the level as {1}.
        /// </summary>
        public const string STR_BLANK_ATTRIBUTE = "The display text and internal label are blank for attribute {0}.";
        public const string STR_NOT_UNIQUE_ATTRIBUTE = "The display text for attribute {0} is not unique.";
        public const string STR_NOT_UNIQUE_ATTRIBUTE_INTERNAL_LABEL = "The internal label for attribute {0} is not unique.";
        public const string STR_BLANK_LEVEL = "The display text and internal label are blank for attribute {0} level {1}.";
        public const string STR_NOT_UNIQUE_LEVEL = "The display text for attribute {0} level {1} is not unique.";
        public const string STR_NOT_UNIQUE_LEVEL_INTERNAL_LABEL = "The internal label for attribute {0} level {1} is not unique.";
        /// <summary>
        /// {0} is the required minimum number of attributes.
        /// </summary>
        public const string STR_MIN_ATTS = "The exercise needs a minimum of {0} attributes.";
        /// <summary>
        /// {0} is the minimum number of levels and {1} the attribute that falls short.
        /// </summary>
        public const string STR_MIN_LEVS = "Attributes need a minimum of {0} levels.  Attribute {1} has too few levels.";
        /// <summary>
        /// {0} is the actual attribute count and {1} the licensed limit.
        /// </summary>
        public const string STR_ATTRIBUTE_LICENSE_EXCEEDED = "The number of attributes ({0}) in the exercise exceeds the licensed number of attributes ({1}).  Please reduce the number of attributes or contact Valletec Software to upgrade the system size.";
        /// <summary>
        /// Three arguments in order: {0} the attribute, {1} its level count, {2} the licensed level
        /// limit.
        /// </summary>
        public const string STR_LEVEL_LICENSE_EXCEEDED = "The number of levels in attribute {0} ({1}) exceeds the licensed number of levels ({2}).  Please reduce the number of levels or contact Valletec Software to upgrade the system size.";
        // Page 4 (Questions)
        public const string STR_QUESTIONS_BEFORE_QUESTIONS = "All {0} questions must come before all {1} questions in the questionnaire.";
        /// <summary>
        /// {0} and {1} are two question type names.
        /// </summary>
        public const string STR_QUESTIONS_NOT_ALLOWED_ON_SAME_PAGE = "{0} questions and {1} questions may not be on the same page.";
        /// <summary>
        /// The fixed-design messages take no arguments.
        /// </summary>
        public const string STR_CBC_FIXED_DESIGN_MISSING = "The fixed choice task design has not been completely specified.  Please specify the fixed design by editing the question, clicking the 'Design' tab, and clicking the \"Fixed Task Designs\" button.";
        public const string STR_CBC_FIXED_DESIGN_ATTRIBUTE_MIXES_SHOWN = "The fixed choice task design has an attribute that is marked as both shown and not" +
            " shown across concepts.  With partial profile designs, an attribute that is shown in one concept must" +
            " be shown in all concepts within that fixed task.";
        /// <summary>
        /// No arguments.
        /// </summary>
        public const string STR_ACA_CAL_HORIZ_LAYOUT_REQUIRES_CONSECUTIVE = "With the ACA Calibration question layout set to horizontal, all ACA Calibration questions must be consecutive and on the same page.  Please reposition the ACA Calibration questions or change the layout to vertical.";
        /// <summary>
        /// {0} is the question type. {1} is the question that currently comes later and {2} the one
        /// it follows.
        /// </summary>
        public const string STR_QUESTIONS_REQUIRE_NUMERIC_ORDER = "{0} questions must be in the correct numeric order.  Currently question '{1}' comes after question '{2}'.";
        /// <summary>
        /// {0} identifies the randomized block set that the exercise straddles.
        /// </summary>
        public const string STR_EXERCISE_BLOCK_RANDOMIZATION_NOT_ALLOWED ="The exercise is partially in a random block of Randomized Blocks Set {0}." +
            "  The entire exercise must be contained in a single block.";
        /// <summary>
        /// {0} is the question type and {1} the question name. STR_BLOCK_RANDOMIZATION_WARNING has
        /// the same order.
        /// </summary>
        public const string STR_PAGE_RANDOMIZATION_WARNING = "The {0} question '{1}' is involved in a page randomization sequence.";
        public const string STR_BLOCK_RANDOMIZATION_WARNING = "The {0} question '{1}' is involved in a block randomization sequence.";
        /// <summary>
        /// {0} appears twice and is filled by one argument. For example,
        /// string.Format(STR_LOOP_QUESTION_ERROR, "X", "Q5") gives "The X question 'Q5' is involved
        /// in a loop.  X questions may not be included in a loop."
        /// </summary>
        public const string STR_LOOP_QUESTION_ERROR = "The {0} question '{1}' is involved in a loop.  {0} questions may not be included in a loop.";
        /// <summary>
        /// {0} (the block set) and {1} (the loop) each appear twice, so two arguments fill all four
        /// places.
        /// </summary>
        public const string STR_RANDOMBLOCKS_IN_LOOP_ERROR = "Some blocks from Randomized Blocks Set '{0}' are not contained in Loop '{1}' or Loop '{1}' is overlapping some blocks from Randomized Blocks Set '{0}'.  All blocks from Randomized Block Sets must be completely contained in Loops or Loops must be completely contained in a block.";
        /// <summary>
        /// Three arguments: the randomization's two ends as {0} and {1}, then the loop as {2}.
        /// </summary>
        public const string STR_RANDOMPAGES_IN_LOOP_ERROR = "The randomization '{0}' to '{1}' is partially in Loop '{2}'. Randomizations must be entirely in a Loop.";
        /// <summary>
        /// Here {0} is the question name and {1} the type, the reverse of
        /// STR_PAGE_RANDOMIZATION_WARNING, so callers must not reuse that argument order.
        /// </summary>
        public const string STR_PAGE_RANDOMIZATION_NOT_ALLOWED = "The question '{0}' is involved in a page randomization sequence.  {1} questions may not be randomized in a page randomization.";
        public const string STR_QUESTION_RANDOMIZATION_NOT_ALLOWED = "The question '{0}' is involved in a question randomization sequence.  {1} questions may not be randomized in a question randomization.";
        // Priors at beginning of the exercise
        public const string STR_ACA_EMPTY_ATT_IMPORTANCE_SCRIPT = "One or more of the attribute importances have been left blank.  Please specify an importance for each attribute by opening the ACA Settings dialog and clicking on " +
            "the \"Specify Questions...\" button on the \"Priors\" tab.";
        /// <summary>
        /// No arguments.
        /// </summary>
        public const string STR_NO_TERMINATING = "The questionnaire does not contain a Terminate / Link question marked as terminating.";
        /// <summary>
        /// {0} is the question type; the leading "A" is fixed, whatever word fills {0}.
        /// </summary>
        public const string STR_QUESTION_REQUIRES_OWN_PAGE = "A {0} question may not have any other questions on the same page.";
        // Skips
        public const string STR_EMPTY_LOGIC = "The logic is empty.";
        /// <summary>
        /// The logic messages take no arguments.
        /// </summary>
        public const string STR_MULTI_LINE_LOGIC = "The logic must be a single line.";
        public const string STR_BOOLEAN_LOGIC = "The logic must evaluate to true or false.";
        /// <summary>
        /// {0} is a question name, placed inside escaped double quotes.
        /// </summary>
        public const string STR_QUESTION_INVALID = "The \"{0}\" question is invalid.";
        /// <summary>
        /// {0} is a question type.
        /// </summary>
        public const string STR_SKIP_TO_UNSUPPORTED = "{0} questions may not be skipped to directly.";
        /// <summary>
        /// Like STR_RANDOMIZATION_MISSING_ANCHOR, a follow-up sentence with {0} naming a question
        /// used earlier.
        /// </summary>
        public const string STR_SKIP_TO_PREVIOUS = "At one time a question named '{0}' was being used.";
        /// <summary>
        /// No arguments; there is no closing period inside the quotes or after them.
        /// </summary>
        public const string STR_POST_SKIPS_NO_NEXT = "A post-skip may not skip to \"Next Question\"";
        /// <summary>
        /// The skip rules from here through STR_NO_SKIP_TO_FIRST_PAGE take no arguments.
        /// </summary>
        public const string STR_PRE_SKIPS_NO_FIRST_PAGE = "Pre-skips are not allowed on the first page.";
        public const string STR_PRE_SKIPS_NO_ABOVE_ON_SAME_PAGE = "A pre-skip is not allowed to skip to itself or a question above it on the same page.";
        public const string STR_INVALID_ACA_SKIP = "Skipping into an ACA exercise is not allowed.  The ACA exercise may only be skipped out of or skipped as a whole.";
        public const string STR_INVALID_ACBC_SKIP = "Skipping into an ACBC exercise is not allowed.  The ACBC exercise may only be skipped out of or skipped as a whole.";
        public const string STR_NO_SKIP_TO_FIRST_PAGE = "Skipping to a question on the first page is not allowed.";
        /// <summary>
        /// Built from two literals joined with +; the first ends in a space so the sentences stay
        /// apart.
        /// </summary>
        public const string STR_INVALID_QUESTION_RANDOMIZATION_SKIP = "Skipping to a question within a question randomization is not allowed.  Skipping to the first question of a question randomization is allowed, " +
            "and the first randomized question will be shown.";
        public const string STR_INVALID_PAGE_RANDOMIZATION_SKIP = "Skipping to a question within a page randomization is not allowed.  Skipping to the first question on the first page of a page randomization is allowed, " +
            "and the first randomized page will be shown.";
        /// <summary>
        /// The randomization and block skip messages take no arguments.
        /// </summary>
        public const string STR_INVALID_WITHIN_PAGE_RANDOMIZATION_SKIP = "Skipping to a question that is involved in the same page randomization as the question being skipped from is not allowed.";
        public const string STR_INVALID_WITHIN_BLOCK_RANDOMIZATION_SKIP = "Skipping to a question that is not in the same randomized block as the question being skipped from is not allowed." +
            " Change the Skip To question to a question contained in the same block or outside the set range.";
        public const string STR_INVALID_OUTSIDE_BLOCK_RANDOMIZATION_SKIP = "Skipping to a question that is involved in a randomized block requires the \"Skip To\" question be the first question of the first block of the Randomized Block Set.";
        /// <summary>
        /// {0} is the question whose page would be skipped.
        /// </summary>
        public const string STR_PRE_SKIPS_CAUSE_PAGE_NOT_SHOWN = "This pre-skips to a question on a different page.  The entire page containing question '{0}' will not be shown if this skip is executed.";
        public const string STR_SKIP_TO_END_OF_BLOCK_REQUIRES_BLOCK = "Skipping to \"End of Block\" requires that the question is part of a randomized block.";
        /// <summary>
        /// {0} is the label of the skip target shown in escaped quotes.
        /// </summary>
        public const string STR_SKIP_TO_LOOP_REQUIRES_LOOP = "Skipping to \"{0}\" requires that the question is part of a loop.";
        /// <summary>
        /// No arguments.
        /// </summary>
        public const string STR_FIRST_PAGE_CONSTRUCTED_OR_RANDOMIZED_NOT_ALLOWED = "Questions on the first page may not use either constructed lists or randomized predefined lists.";
        // Advanced Features
        public const string STR_EXCEEDED_DEMO_PWD_SIZE = "The number of passwords ({0}) is greater than a demo study permits ({1}).";
        /// <summary>
        /// No arguments. STR_EXCEEDED_DEMO_PWD_SIZE above takes the password count as {0} and the
        /// demo limit as {1}.
        /// </summary>
        public const string STR_CORRUPT_PWD_FILES = "The password files are corrupt.";
        /// <summary>
        /// A fragment with no final punctuation, meant to have more text appended.
        /// </summary>
        public const string STR_QUOTA_NOT_QUALIFIED = "Respondents that do not qualify skip to";
        /// <summary>
        /// {0} is a name placed inside escaped double quotes.
        /// </summary>
        public const string STR_QUOTA_NOT_QUALIFIED_SKIP_TO_SELF = "\"{0}\" is not allowed to skip to the originating quota.";
        /// <summary>
        /// The quota cell messages take no arguments.
        /// </summary>
        public const string STR_QUOTA_NO_CELLS = "No quota cells are defined.  Please add quota cells or delete the quota.";
        public const string STR_QUOTA_CELL_LIMIT_ZERO = "The quota cell limit is zero.";
        public const string STR_QUOTA_CELL_LIMUNDEFINED = "The quota cell limit has not been specified.";
        /// <summary>
        /// No arguments; each continuation literal starts with a space.
        /// </summary>
        public const string STR_MAXDIFF_CLIST = "This exercise uses a constructed list, an advanced feature that can lead" +
                   " to erroneous results if not used properly.  Please read the documentation and ensure you fully understand" +
                   " the implications from design to analysis.";
        /// <summary>
        /// {0} is the constructed list's name and {1} the number shown inside SetListLength( ).
        /// </summary>
        public const string STR_MAXDIFF_CLIST_REQUIRES_SET_LENGTH = "The last command in the constructed list '{0}' must be SetListLength({1}).";
        /// <summary>
        /// Three arguments: {0} a command name, {1} the constructed list, {2} the item count.
        /// </summary>
        public const string STR_MAXDIFF_SET_LENGTH_MUST_MATCH = 
			"The last {0} command in the constructed list '{1}' and the number of items in the exercise ({2}) must be equal.";
        /// <summary>
        /// {0} is a question type.
        /// </summary>
        public const string STR_QUESTION_NOT_ALLOWED_ON_FIRST_PAGE = "{0} questions are not allowed on the first page.";
        /// <summary>
        /// {0} is a question type.
        /// </summary>
        public const string STR_ACA_RANDOMIZED_QUESTION_NOT_ALLOWED_ON_FIRST_PAGE		= "{0} questions are not allowed on the first page when involved in an ACA Priors randomization.";
		/// <summary>
		/// {0} is the item count and {1} the licensed limit.
		/// STR_MAXDIFF_LICENSE_EXCEEDED_WITH_CONSTRUCTED_LIST keeps this order, using the parent
		/// list count.
		/// </summary>
		public const string STR_MAXDIFF_LICENSE_EXCEEDED = "The number of items in the exercise ({0}) exceeds the licensed number of MaxDiff items ({1}).  " +
    		"Please reduce the number of items or contact Valletec Software to upgrade the MaxDiff size.";
        public const string STR_MAXDIFF_LICENSE_EXCEEDED_WITH_CONSTRUCTED_LIST = "The number of parent list items in the exercise ({0}) exceeds the licensed number of MaxDiff items ({1}).  " +
            "Please reduce the number of items or contact Valletec Software to upgrade the MaxDiff size.";
        /// <summary>
        /// No arguments.
        /// </summary>
        public const string STR_MAXDIFF_DEMO_DESIGN = "The design file was generated with a demo version of BRASATEC Web MaxDiff and should be regenerated.";
        /// <summary>
        /// {0} is the number of attributes that have a null level.
        /// </summary>
        public const string STR_INVALID_MAX_NULL_LEVELS = "The value for \"Maximum Null Levels Per Concept\" on the \"Null Levels\" tab in the \"Prohibitions\" dialog must be less than or equal to {0} (the number of attributes" +
			" with a null level).";
        /// <summary>
        /// {0} is the largest allowed total of password and merged fields.
        /// </summary>
        public const string STR_TOO_MANY_PWD_FIELDS = "There are too many password and merged fields.  The number of password fields plus the number of merged fields may not be greater than {0}.";
        /// <summary>
        /// No arguments.
        /// </summary>
        public const string STR_MERGED_FIELD_REQUIRES_PWD_FIELD = "At least one password field must exist if merged fields exist.";
        /// <summary>
        /// {0} is the kind of name, {1} the name itself, and {2} a further sentence appended after
        /// two spaces.
        /// </summary>
        public const string STR_INVALID_NAME = "The {0} name '{1}' is not valid.  {2}";
        /// <summary>
        /// {0} is the attribute whose levels are all prohibited.
        /// </summary>
        public const string STR_CVA_PROHIBIT_ALL_LEVELS_NOT_ALLOWED = "It is not valid to prohibit all levels of an attribute in a CVA exercise.  " +
            "All levels of attribute {0} are involved in a prohibition.  Please modify or delete this prohibition.";
        /// <summary>
        /// The prohibition and list-of-levels rules through
        /// STR_CONSTRUCTED_LEV_LIST_PUT_EXCLUSIVE_AT_END take no arguments.
        /// </summary>
        public const string STR_PROHIBIT_TOO_MANY_CONCEPTS = "A between-concept prohibition exists with more concepts than exist in this exercise.  Please modify or delete this prohibition.";
        public const string STR_LEV_LIST_NOT_SPECIFIED = "A List of Levels must be specified for all attributes (except the Summed Pricing Attribute if applicable).";
        public const string STR_ATT_LIST_NO_EXCLUSIVES = "An Attribute List based on a predefined list may not have any list members marked \"Exclusive\".  This requires using a constructed list for the Attribute List.";
        public const string STR_LEV_LIST_NO_EXCLUSIVES = "A List of Levels based on a predefined list may not have any list members marked \"Exclusive\".  This requires using a constructed list for the List of Levels.";
        public const string STR_CONSTRUCTED_ATT_LIST_PUT_NO_LEVS_AT_END = "With an Attribute List based on a constructed list, attributes without a list of levels defined are only allowed at the end of the attribute list.";
        public const string STR_CONSTRUCTED_LEV_LIST_PUT_EXCLUSIVE_AT_END =	"With a List of Levels based on a constructed list, list members marked \"Exclusive\" are only allowed at the end of the parent list.  (These members will not be included in analysis.)";
        /// <summary>
        /// {0} appears twice and is filled by one argument, the minimum number of attributes.
        /// </summary>
        public const string STR_MIN_ATTS_LIST_LEVS = "The minimum number of attributes is {0}.  A List of Levels must be specified for at least {0} attributes (less the Summed Pricing Attribute if applicable).";
        /// <summary>
        /// {0} is the attribute count and {1} the licensed limit; the constructed-list variant uses
        /// the parent list count as {0}.
        /// </summary>
        public const string STR_ACBC_ATT_LICENSE_EXCEEDED =	"The number of attributes in the exercise ({0}) exceeds the licensed number of ACBC attributes ({1}).  " +
            "Please reduce the number of attributes or contact Valletec Software to upgrade the ACBC size.";
        public const string STR_ACBC_ATT_LICENSE_EXCEEDED_WITH_CONSTRUCTED_LIST = "The number of parent list items ({0}) of the attribute list in the exercise exceeds the licensed number of ACBC attributes ({1}).  " +
            "Please reduce the number of attributes or contact Valletec Software to upgrade the ACBC size.";
        /// <summary>
        /// {0} is the level count, {1} the attribute, {2} the limit. This is not the order of
        /// STR_LEVEL_LICENSE_EXCEEDED, where the attribute comes first.
        /// </summary>
        public const string STR_ACBC_LEV_LICENSE_EXCEEDED = "The number of levels ({0}) of attribute {1} in the exercise exceeds the licensed number of ACBC levels ({2}).  " +
            "Please reduce the number of levels or contact Valletec Software to upgrade the ACBC size.";
        public const string STR_ACBC_LEV_LICENSE_EXCEEDED_WITH_CONSTRUCTED_LIST = "The number of parent list items ({0}) of the list of levels of attribute {1} in the exercise exceeds the licensed number of ACBC levels ({2}).  " +
            "Please reduce the number of levels or contact Valletec Software to upgrade the ACBC size.";
        /// <summary>
        /// {0} appears twice in each of these analysis-limit messages and is filled by a single
        /// argument.
        /// </summary>
        public const string STR_SMRT_MAX_ATTS = "Valletec Software SMRT will only analyze an exercise with {0} or fewer attributes.  " +
            "This exercise has more than {0} attributes.  It will require a different simulation tool, such as Valletec Software's Online Simulator.";
        public const string STR_SMRT_MAX_LEVS = "Valletec Software SMRT will only analyze an exercise with attributes that have {0} or fewer levels.  " +
            "This exercise has an attribute with more than {0} levels.  It will require a different simulation tool, such as Valletec Software's Online Simulator.";
        public const string STR_ANALYSIS_MAX_LEVS = "Valletec Software's current analysis tools (including HB and Latent Class) will only analyze {0} or fewer levels." +
           " This exercise has more than {0} levels.  It will require different analysis tools.";
        /// <summary>
        /// {0} is the minimum number of list members.
        /// </summary>
        public const string STR_MIN_LIST_LEVS = "The minimum number of list members allowed for a level list (or parent list) is {0}.";
        /// <summary>
        /// {0} is the approximate number of levels the warning refers to.
        /// </summary>
        public const string STR_ACBC_MANY_LEVS = "Carrying more than about {0} levels of an attribute forward to a respondent's ACBC questionnaire may lead to problems achieving stable utility estimation. Each level may not have enough exposures per respondent to ensure reasonable individual-level estimation. You might consider reducing the number of levels for the attribute, using constructed lists (so that only a subset of relevant levels are brought into each respondent's ACBC questionnaire), and/or increasing the number of product concepts each respondent evaluates.";
        /// <summary>
        /// {0} and {1} are question types; the two messages below use the same pair.
        /// </summary>
        public const string STR_Q1_NOT_BEFORE_Q2 = "{0} questions may not appear before (or on the same page as) {1} questions.";
        public const string STR_Q1_NOT_BEFORE_FIRST_Q2 = "{0} questions may not appear before (or on the same page as) the first {1} question.";
        public const string STR_Q1_NOT_AFTER_LAST_Q2 = "{0} questions may not appear after (or on the same page as) the last {1} question.";
        /// <summary>
        /// {0} is the entered value and {1} the maximum. The text describes the maximum as half the
        /// BYO attribute count plus one, for example 8 / 2 + 1 = 5, but {1} is whatever the caller
        /// supplies.
        /// </summary>
        public const string STR_ACBC_MAX_ALLOWED_ATTS_DEFINED = "The number entered ({0}) is greater than the maximum number allowed.  " + 
			"The maximum number allowed is {1}, which is half the number of attributes that appear in the BYO plus one.";
        /// <summary>
        /// No arguments.
        /// </summary>
        public const string STR_ACBC_TWO_BYO_ATTS_POOR_DESIGN = "Including only 2 attributes in BYO questions and generating near-neighbor designs varying min=1 and max=1 attributes from the BYO selections will result in poor design efficiency.  " + 
            "Please modify your design settings, such as to vary min=0 and max=2 attributes from BYO selections.";
        /// <summary>
        /// No arguments.
        /// </summary>
        public const string STR_ACBC_WARN_REDUCE_MAX_ATTS_TO_VARY = "Setting the \"Maximum Attributes to Vary\" such that more than half of the attributes in the BYO question are changed from their BYO " +
            "levels when generating concepts can lead to problems in good design generation. We recommend you reduce your \"Maximum Attributes to Vary\" value.";
        /// <summary>
        /// {0} appears twice and names a level; {1} is the minimum number of attributes to vary.
        /// </summary>
        public const string STR_ACBC_ALT_SPEC_LTE_MIN_ATTS_TO_VARY = "We recommend you decrease the Minimum Attributes to Vary from BYO Selections.  Currently, if the respondent chooses a " +
             "\"{0}\" in the BYO question then no other \"{0}\" concept can be shown since you are asking ACBC to generate near-neighbor concepts by varying at minimum {1} attributes from the BYO-selected concept.";
        /// <summary>
        /// {0} is a question type, in both of these messages.
        /// </summary>
        public const string STR_QUESTIONS_IN_NUMERICAL_ORDER = "{0} questions must be in numerical order.";
        public const string STR_QUESTIONS_ON_DIFFERENT_PAGES = "Only one {0} question is allowed per page.";
        /// <summary>
        /// {0} is the number of Unacceptable questions, the upper end of the allowed range.
        /// </summary>
        public const string STR_PRICE_BEGIN_UNACCEPTABLE = "The beginning Unacceptable question number must be between one and the number of Unacceptable questions ({0}).";
        /// <summary>
        /// No arguments.
        /// </summary>
        public const string STR_PRICE_BEGIN_UNACCEPTABLE_NONE = "Using Price in Unacceptables is not permitted when no Unacceptable questions exist.";
        /// <summary>
        /// {0} is the threshold compared with % Above plus % Below; the rest of the text is fixed.
        /// </summary>
        public const string STR_PRICE_LOW_VARIATION = "You have chosen a relatively low amount of random variation to apply to summed price (% Above + % Below < {0}).  " +
            "Your estimates for price may have low precision, depending on the size of the \"base price\" relative to your \"level-based prices.\"  Please refer to the Help Documentation for Summed Pricing for more information." +
            "  You may also refer to the article entitled: \"Three Ways to Treat Overall Price in Conjoint Analysis\" (available in the Technical Papers Library at www.valletecsoftware.com) for guidance regarding" +
            " an appropriate degree of random price variation for your study.";
        /// <summary>
        /// {0} is the attribute that lacks levels.
        /// </summary>
        public const string STR_COND_REL_ATT_NEEDS_LEVS = "Attribute {0} may not participate in a conditional relationship unless levels are specified for the attribute.";
        /// <summary>
        /// No arguments.
        /// </summary>
        public const string STR_SEMANTIC_DIFF_LIST_LENGTHS_MUST_MATCH = "The number of items in the left-side list (or parent list) and " +
            "right-side list (or parent list) must be equal.";
        /// <summary>
        /// No arguments.
        /// </summary>
        public const string STR_SEMANTIC_DIFF_TWO_CONSTRUCTED_LISTS = "Either the left-side list or the right-side list may be a" +
            " constructed list, but not both.";
        /// <summary>
        /// {0} is the upper bound of a range that starts at 1.
        /// </summary>
        public const string STR_SEMANTIC_DIFF_CUSTOM_HANDLE_START_POSITION_LIST = "The value must be between 1 and {0} (the" +
            " range of Scale Anchor Text List Values).";
        /// <summary>
        /// {0} is the lower bound and {1} the upper bound.
        /// </summary>
        public const string STR_SEMANTIC_DIFF_CUSTOM_HANDLE_START_POSITION_CUSTOM = "The value must be between {0} and {1} (the" +
            " range of Custom Saved Values).";
    }
}
