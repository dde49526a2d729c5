namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The texts of converting an older study file: the keys of CStudyFile's conversion cache (STR_CCK_*),
    /// through which the readers of one part hand converted objects to another, the conversion notes shown to
    /// the user after the load (STR_*; some are format strings), and the placeholders (ASTERISK_*) that stand
    /// for a name until the conversion knows it. The cache keys are words, so they never equal the numeric
    /// keys CStudyFile.Save turns into conversion events.
    /// </summary>
    public static class StudyConversionStrings
    {
        // Conversion cache keys.
        public const string STR_CCK_APP_VERSION = "CCK_APP_VERSION";
        public const string STR_CCK_ACA_EXERCISE = "CCK_ACA_EXERCISE";
        public const string STR_CCK_ACA_ANA_MGR = "CCK_ACA_ANA_MGR";
        public const string STR_CCK_CVA_EXERCISE = "CCK_CVA_EXERCISE";
        public const string STR_CCK_CVA_ANA_MGR = "CCK_CVA_ANA_MGR";
        public const string STR_CCK_CBC_FIXED_TASK = "CCK_CBC_FIXED_TASK";
        public const string STR_CCK_CONVERT_ATTRIBUTES = "CCK_CONVERT_ATTRIBUTES";
        public const string STR_CCK_COND_REL_MGR = "CCK_COND_REL_MGR";
        public const string STR_CCK_CONVERT_ACBC_ATTRIBUTES = "CCK_CONVERT_ACBC_ATTRIBUTES";
        /// <summary>Followed by the exercise id, one entry an ACBC exercise.</summary>
        public const string STR_CCK_CONVERT_ACBC_SUMMED_PRICE_ATT = "CCK_CONVERT_ACBC_SUMMED_PRICE_ATT_";
        public const string STR_CCK_USE_USER_NAMES = "CCK_USE_USER_NAMES";
        public const string STR_CCK_USE_PASSWORDS = "CCK_USE_PASSWORDS";
        public const string STR_CCK_USER_NAME_NAME = "CCK_USER_NAME_NAME";
        public const string STR_CCK_PASSWORD_NAME = "CCK_PASSWORD_NAME";
        public const string STR_CCK_USER_NAME_FORMATTED_TEXT = "CCK_USER_NAME_FORMATTED_TEXT";
        public const string STR_CCK_PASSWORD_FORMATTED_TEXT = "CCK_PASSWORD_FORMATTED_TEXT";
        public const string STR_CCK_CONVERT_PASSWORD_Q_TO_START_Q = "CCK_CONVERT_PASSWORD_Q_TO_START_Q";
        public const string STR_CCK_QUOTA_QUESTION = "CCK_QUOTA_QUESTION";
        public const string STR_CCK_QUOTA_ANCHOR = "CCK_QUOTA_ANCHOR";
        public const string STR_CCK_QUOTA_NAME = "CCK_QUOTA_NAME";

        // Placeholders for names the conversion fills in later.
        public const string ASTERISK_USER_NAME = "*UserName";
        public const string ASTERISK_PASSWORD = "*Password";
        public const string ASTERISK_QUOTA = "*Quota";

        // Conversion notes.
        /// <summary>{0} the kind of name, {1} the old name, {2} the new name.</summary>
        public const string STR_NAME_CHANGED = "The {0} name '{1}' has been changed to '{2}'.";
        /// <summary>{0} the question name.</summary>
        public const string STR_WARN_JAVASCRIPT_VERIFY = "Question '{0}' uses custom JavaScript verification.  Please check that it still works with this version.";
        public const string STR_ERROR_MESSAGES_ON_PAGE = "Error messages are now shown on the page beside the question they refer to.  Please review the error message settings.";
        public const string STR_RESET_RESPONDENT_FILTERS = "The respondent filters of the export settings have been reset.  Please set them again.";
        /// <summary>{0} the study name.</summary>
        public const string STR_CONVERT_DAT_DOT_DAT = "The data file of study '{0}' has been converted to the current data format.";
        public const string STR_PASSWORD_TO_START = "The Password question is now the Start question.";
        public const string STR_DROPPED_USE_QUOTA_CONTROL = "The 'Use Quota Control' setting is no longer supported and has been removed.  Quotas are now defined in the question list.";
        /// <summary>{0} the former close text; line breaks are shown as &lt;br/&gt;.</summary>
        public const string STR_DROPPED_CLOSE_WHEN_QUOTA_FULL = "The 'Close When Quota Full' setting is no longer supported and has been removed.\r\nIts text was:\r\n{0}";
        public const string STR_MAX_RESPS_NOT_SUPPORTED = "The maximum number of respondents per password is no longer supported and has been removed.";
    }
}
