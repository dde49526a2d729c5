using System;
using System.Web;
using System.Linq;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace BRASATEC.ZaldeVia
{
    //=============================================================================
    //This enum is used to select when to execute a question reponse ping
    //=============================================================================
    public enum ResponderOrder
    {
        /// <summary>
        /// The values rise in the order the names read, from before everything to after everything.
        /// Keep that order, and keep the numbers, if they are stored or compared.
        /// </summary>
        BEFORE_ALL = 0,
        BEFORE_QUESTION = 1,
        BEFORE_VARIABLE = 2,
        AFTER_VARIABLE = 3,
        AFTER_QUESTION = 4,
        AFTER_ALL = 5
    }

    //=============================================================================
    //This is used for the acbcscore title action
    //=============================================================================
    [Serializable]
    struct SAttLev
    {
        public int Att;
        public int Lev;
    }

    /// <summary>
    /// Every member is const, so its value is copied into each assembly that reads it when that
    /// assembly is compiled. After changing a value here, rebuild every project that uses it, or it
    /// keeps the old number.
    /// </summary>
    public static class ZaldeViaConstants
    {
        /// <summary>
        /// This equals MAX_NAME_LENGTH. The study name becomes the prefix of every study file name
        /// built from the FS_ suffixes below.
        /// </summary>
        public const int     MAX_STUDY_NAME_LENGTH      = 24;                                               // Max characters allowed in study name        

        /// <summary>
        /// The same version appears in APACHE_SERVICE_NAME, written there with dots instead of
        /// underscores. Update both together.
        /// </summary>
        public const string ZALDEVIA_VERSION = "8_4_8";
        public const string VERSION_SUFFIX = "";
        public const string APACHE_SERVICE_NAME = "ZALDEVIA8.4.8Apache";

        public const int DAT_CURRENT_VERSION = 4;
        public const int CAPI_DAT_CURRENT_VERSION = 5;

        public const int MAX_DEMO_RESPS      = 5;                    // Maximum number of demo response recs allowed in data file
        public const int MAX_LAB_RESPS       = 250;                  // Maximum number of response recs allowed for a lab study (test sample)

        // Text displayed in Error Handler form if error is result of critical Web file being missing
        public const string  PROGRAMNAME     = "BRASATEC Web";

        public const int ERR_NUM_FILE_PERMISSION_DENIED = 70;        // Permission to write to file denied 
                                        
        public const int MAX_WHOLE_NUMBER_WIDTH = 9;                 // Max places left of decimal for float questions
        public const int MAX_DECIMALS        = 15;                   // Max decimal places for float questions
        /// <summary>
        /// This is always MAX_DECIMALS + 1. With 15 decimals the fraction takes 16 characters,
        /// counting the point.
        /// </summary>
        public const int MAX_DECIMALS_INCLUDING_DECIMAL = 16;        // Max decimal places for float questions plus one for decimal point (e.g. 12.456)
        /// <summary>
        /// Nine digits is also the width of 999999999, the upper limit used by MAX_MAX_RESPS,
        /// MAX_RESP_NUM and MAX_QUOTA_CELL_VALUE.
        /// </summary>
        public const int MAX_NUM_LEN         = 9;                    // Max length for number question

        // These are all of the reserved field names that can be use in a _qst.cgi body to pipe in data for output in web pages
        public const string RESP_REC_CHECKSUM = "sys_CheckSum";
        public const string RESP_REC_SHOW_PREV = "sys_ShowPrev";
        public const string RESP_REC_DATA_SOURCE = "sys_DataSource";
        public const string RESP_REC_DATA_FILE_VERSION = "sys_DataFileVersion";
        public const string RESP_REC_SEQUENTIAL_RESP_NUM = "sys_SequentialRespNum";
        public const string RESP_REC_USER_NAME = "sys_UserName";
        public const string RESP_REC_PASSWORD = "sys_Password";
        public const string RESP_REC_RESP_NUM = "sys_RespNum";
        public const string RESP_REC_ALPHA_RESP_NUM = "sys_AlphaRespNum";
        public const string RESP_REC_DISPOSITION_CODE = "sys_DispositionCode";
        public const string RESP_REC_RESP_STATUS = "sys_RespStatus";
        public const string RESP_REC_END_TIME = "sys_EndTime";
        public const string RESP_REC_PASSWORD_CHECKSUM = "sys_PasswordChecksum";
        public const string RESP_REC_START_TIME = "sys_StartTime";
        public const string RESP_REC_ELAPSED_TIME = "sys_ElapsedTime";
        public const string RESP_REC_NUM_RESPONSES = "sys_NumResponses";
        public const string RESP_REC_RESTART_QUESTION = "sys_RestartQuestion";
        public const string RESP_REC_LAST_QUESTION = "sys_LastQuestion";
        /// <summary>
        /// The field name is the prefix followed by an index. For example, prefix + "1" gives
        /// "sys_CBCVersion_1". The same pattern applies to the five prefixes that follow.
        /// </summary>
        public const string RESP_REC_CBC_VERSION_SEEN_PREFIX = "sys_CBCVersion_";  // use for example "sys_CBCVersion_1" for version CBC_v1
        public const string RESP_REC_CBC_DESIGN_ID_PREFIX = "sys_CBCDesignID_";      // for example "sys_CBCDesignID_1", zero based index
        public const string RESP_REC_CVA_VERSION_SEEN_PREFIX = "sys_CVAVersion_";  // use for example "sys_CVAVersion_1" for version CVA_v1
        public const string RESP_REC_CVA_DESIGN_ID_PREFIX = "sys_CVADesignID_";      // for example "sys_CVADesignID_1", zero based index
        public const string RESP_REC_MXD_VERSION_SEEN_PREFIX = "sys_MXDVersion_";  // use for example "sys_MXDVersion_1" for version MXD_v1
        public const string RESP_REC_MXD_DESIGN_ID_PREFIX = "sys_MXDDesignID_";      // for example "sys_MXDDesignID_1", zero based index
        public const string RESP_REC_ORIGINAL_RESP_NUM = "sys_OriginalRespondentNumber";
        public const string RESP_REC_ORIGINAL_RESP_SIG = "sys_OriginalRespondentSignature";
        public const string RESP_REC_ORIGINAL_FILE = "sys_OriginalFile";
                
        // Used for CBC design generator function
        public const string CLSID_ACA_MANAGER                  = "CACAManager";
        public const string CLSID_ACBC_MANAGER                 = "CAcbcManager";
        public const string CLSID_CBC_MANAGER                  = "CCBCManager";
        public const string CLSID_CVA_MANAGER                  = "CCVAManager";
        public const string CLSID_CONDITIONAL_RELATIONSHIP_MANAGER = "CCondRelManager";
        public const string CLSID_FREE_FORMAT_QUESTION         = "CFreeFormatQuestion";
        public const string CLSID_IL_BINARY_EXPRESSION         = "CILBinaryExpression";
        public const string CLSID_IL_EXPRESSION                = "CILExpression";
        public const string CLSID_IL_FUNCTION_CALL             = "CILFunctionCall";
        public const string CLSID_IL_NUMBER                    = "CILNumber";
        public const string CLSID_IL_OPERATOR                  = "CILOperator";
        public const string CLSID_IL_STRING                    = "CILString";
        public const string CLSID_IL_SYMBOL                    = "CILSymbol";
        public const string CLSID_IL_UNARY_EXPRESSION          = "CILUnaryExpression";
        public const string CLSID_IL_UNVERIFIED_BLOCK          = "CILUnverifiedBlock";
        public const string CLSID_LIST_MANAGER                 = "CListManager";
        public const string CLSID_MAXDIFF_MANAGER              = "CMaxDiffManager";
        public const string CLSID_NAME_MANAGER                 = "CNameManager";
        public const string CLSID_PASSWORD_MANAGER             = "CPasswordManager";  // new in v2.0
        public const string CLSID_MERGED_FIELD_MGR             = "CMergedFieldManager";
        public const string CLSID_PASS_IN_FIELD_MANAGER        = "CPassInFieldManager";
        public const string CLSID_QUESTION_MANAGER             = "CQuestionManager";
        public const string CLSID_QUESTION                     = "CQuestion";
        public const string CLSID_STUDY                        = "CStudy";         

        // Data source names for uploaded data
        public const string SD_WEB_UPLOAD                      = "Web Upload";
        public const string SD_AUTO_WEB_UPLOAD                 = "Auto Web Upload";

        // These are the saved disk files for a study (prefix is StudyName)
        public const string FS_STUDY_DATA_FILE               = "dat.dat";     // Data file (compatible with Reporter)
        public const string FS_STUDY_CHO_FILE                = ".cho";        // Study design file (compatible with CBCAdmin)
        public const string FS_STUDY_CHS_FILE                = ".chs";        // Demo design file
        public const string FS_STUDY_ATT_FILE                = ".att";        // Design attribute file
        public const string FS_STUDY_EFF_FILE                = ".eff";        // Analysis file     
        public const string FS_STUDY_VAL_FILE                = ".val";        // Analysis file
        public const string FS_STUDY_MTRX_FILE               = ".mtrx";       // Analysis file
        public const string FS_STUDY_HBU_FILE                = ".hbu";        // Analysis file
        public const string FS_STUDY_ACBC_CAL_FILE           = ".acbccal";    // Analysis file 
        public const string FS_STUDY_RESTART_FILE            = ".restart";    // temp file for saving r_io for restart stuff not accessible by reporter
        public const string FS_STUDY_RES_FILE                = ".res"; 
        public const string FS_STUDY_UTL_FILE                = ".utl";        // modeling calibration information
        public const string FS_STUDY_SQLITE_FILE             = ".sqlite";     // SQLite database file
        public const string FS_STUDY_ACCUM_DATA_FILE         = ".db3";        // Cross-study accumulation database file

        // These are the global web server directory files
        public const string FS_LOGIN_FILE                    = "login.html";       // file stored in web directory, prompts for global Administrator username and password
        public const string FS_ADMIN_FILE                    = "admin.html";       // file stored in web directory, study management (after global login)
        public const string FS_ADMIN_CONFIG_FILE             = "_config.cgi";      // stores passwords for log in to admin area
        public const string FS_PASSWORD_INDEX_FILE           = "pidx.cgi";         // used for high speed password file access

        // These are the web form files associated with a study
        public const string FS_QUESTIONNAIRE_FILE            = "_qst.cgi";         // Web files located <network file path>/<study_name>/<study_name>_qst.cgi
        public const string FS_QUESTIONNAIRE_FILE_BACKUP     = "_qst.bak";         // Backup version of Qst file (if Convert menu item is used)
        public const string FS_STUDY_FILE                    = ".brasatec";             // Text file containing the study description    
        public const string FS_STUDY_FILE_BACKUP             = ".bak";             // Backup version of Study file (if Convert menu item is used)
        public const string FS_PATH_FILE                     = "_path.cgi";        // Cgi bin path file
        public const string FS_ACA_FILE                      = ".aca";             // ACA attribute file for generating pages
        public const string FS_ACD_FILE                      = ".acd";             // ACA design file for generating pages
        public const string FS_CSV_FILE                      = ".csv";             // CSV file is for exporting text csv data
        public const string FS_LAYOUT_FILE                   = ".lay";             // Web layout file (choices.html)
        public const string FS_TAB_EXPORT_FILE               = ".tab";             // Tab-delimited export file
        public const string FS_SPSS_EXPORT_FILE              = ".sav";             // SPSS export file
        public const string FS_EXCEL_EXPORT_2002             = ".xls";             // Excel export file
        public const string FS_EXCEL_EXPORT_2007             = ".xlsx";            // Excel export file
        public const string FS_LABELS_FILE                   = ".labels";          // Labels background file description
        public const string FS_CAPI_PACKAGE_FILE             = ".capi";            // Package for CAPI printing
        public const string FS_PASSWORDS_FILE                = "_pwds.csv";        // Passwords export file
        /// <summary>
        /// Both endings are suffixes for the study name, like the other FS_ values.
        /// FS_PASSWORDS_FILE adds "_pwds.csv" and this one adds ".pwds".
        /// </summary>
        public const string FS_PASSWORDS_VERSION6_2          = ".pwds";            // Passwords in .pwds and .pwx since v6.2

        // These are additional file names for server-hosted version of .brasatec file
        public const string FS_SERVER_PASSWORDS_FILE         = "_pwds.cgi";        // Passwords file   
        public const string FS_SERVER_LAYOUT_FILE            = "_layout.cgi";      // Web layout file 
        public const string FS_SERVER_QUESTIONNAIRE_FILE     = "_questionnaire.cgi";        // Questionnaire configuration file
        
        // Default perl/graphics directories - these are directories WITHIN the typical web server perl and graphics subdirs        
        public const string g_strDefaultAdminPath            = "../admin/";
        public const string g_strDefaultCgiBinPath           = "cgi-bin/";          // default web server perl directory
        public const string g_strDefaultPerlGraphicsPath     = "../graphics/";      // default web server graphics directory            
        public const string g_strPreviewGraphicsPath         = "../graphics/";      // default BRASATEC Web Preview graphics directory (Modified for Vista)        
        public const string g_strLocalWebPerlGraphicsPath    = "../graphics/";      // local web server (along with sever IP address) graphics sub-directory
        
        // The maximum number of variable questions that a questionnaire can have (any more and the ResponseIndex file won't fit on a 1.44 MB disk)
                                                                                                      
        public const int MAX_FREEFORM_VARIABLES = 850;       // Maximum number of variable questions permitted on a grid   
        public const int MAX_GRID_SIZE = 99;         // Maximum columns/rows for a grid       



        // The following are used in the .AST file section and throughout the rest of the program
        public const int MIN_ATTRIBUTES      = 2;                    // Minimum allowed number of attributes in study (web)
        public const int MIN_LEVELS          = 2;                    // Minimum allowed number of levels per attributes (web)
        public const int WARN_MANY_LEVELS    = 16;                   // # of levels that generate a warning

        /// <summary>
        /// These limits are larger than the MIN_ values above. A study has to fall between
        /// MIN_ATTRIBUTES and SMRT_MAX_ATTRIBUTES, and between MIN_LEVELS and SMRT_MAX_LEVELS.
        /// </summary>
        public const int SMRT_MAX_ATTRIBUTES = 30;                   // Smart's max number of attributes allowed
        public const int SMRT_MAX_LEVELS     = 100;                  // Smart's max number of levels per attributes allowed
        public const int ANALYSIS_MAX_LEVELS = 1000;                 // Analysis module maximum number of attribute levels (super-attribute analysis)
   
        /// <summary>
        /// The three task maximums grow from design (16) to Analysis (101) to ADM/CA (251). A
        /// design valid here therefore also loads in the other two.
        /// </summary>
        public const int MAX_CONCEPTS_PER_TASK = 16;                 // Maximum concepts allowed per task (cbc_io.p has constants)
        public const int MAX_CONCEPTS_PER_TASK_ANALYSIS = 101;       // Maximum allowed when loading into Analysis module (and resizing io_cTaskSets is performed)
        public const int MAX_CONCEPTS_PER_TASK_ADM = 251;            // Maximum concepts allowed per task in ADM/CA (cbc_io.p has constants)
        public const int MIN_CONCEPTS_PER_TASK = 2;                  // Minimum concepts allowed per task        
        public const int MIN_CBC_SUGGESTED_DESIGNS = 80;             // Suggested numbers of designs range can not be less than n but needs to be actual greater than the minimum, hence 80
        public const int MAX_CBC_SUGGESTED_DESIGNS = 5000;           // Suggested numbers of designs range (set by dialog in C++)    
        public const int MIN_CBC_PP_START_ATT = 1;                   // Paper-and-pencil starting attribute can not be zero
        public const int MIN_CBC_PP_PARTICIPATING_ATTS = 2;          // Minimum number of participating attributes for paper-and-pencil studies
        public const int MIN_CBC_PP_NUM_ATTS  = 3;                   // Minimum number of total attributes for paper-and-pencil studies
        /// <summary>
        /// Each MIN/MAX pair below gives the ends of a spinner or entry range. Keep each MIN at or
        /// below its MAX.
        /// </summary>
        public const int MIN_CBC_RTASKS      = 0;                    // Random tasks range (0-150) for CBC_PriorInputDlg.cpp
        public const int MAX_CBC_RTASKS      = 150;
        public const int MIN_CBC_FTASKS      = 0;                    // Fixed tasks range (0-150) for CBC_PriorInputDlg.cpp
        public const int MAX_CBC_FTASKS      = 150;
        public const int MAX_ATT_FILE_LINE_LENGTH = 256;
        public    const string ATT_FILE_MISSING_TEXT = ":";
                                                                                      
        public const string               PAPER_AND_PENCIL_FOLDER = "Paper-and-Pencil";  // Studies of this type are saved here

        public const int MIN_CBC_DESIGNS        = 1;                // Dialog range for specifying number of designs (spinners) (1-999)
        public const int MAX_CBC_DESIGNS        = 999;
        public const int MIN_CBC_DESIGN_SEED    = 1;
        /// <summary>
        /// 999999999 fits in an int, which goes up to 2147483647. Raising this past that value
        /// would overflow.
        /// </summary>
        public const int MAX_CBC_DESIGN_SEED    = 999999999;
        public const int CBC_DEFAULT_NUM_RANDOM_TASKS = 12;
        public const int CBC_DEFAULT_NUM_FIXED_TASKS = 2;



        /// <summary>
        /// This is int.MaxValue. Adding one to it in an int overflows, either wrapping negative or
        /// throwing in a checked context, so it can only serve as the last number.
        /// </summary>
        public const int MAX_INTERNAL_RESP_NUM  = 2147483647;      // Internal value used for final sequential respondent number (can be hugher than .brasatec setting)


        // For Adaptive Choice-Based Conjoint
        public const int MIN_ACBC_ATTRIBUTES = 2;                                            // Must have at least 2 attributes to have conjoint
        public const int MIN_ACBC_LEVELS = 1;                                                // With one price and two levels, attribute can be true (only) unacceptable
        public const int WARN_ACBC_MANY_LEVELS_GREATER_THAN = 7;                             // Can get too many levels on main screen, so suggest something different
        // For Adaptive Choice-Based Conjoint WARN
        public const int MIN_ACBC_SCREENERS = 0;
        public const int MAX_ACBC_SCREENERS = 500;                                           // holds for Version 7.0 (without brought in stuff)
        public const int MIN_ACBC_MUST_HAVES = 0;
        public const int MAX_ACBC_MUST_HAVES = 500;                                          // holds for Version 7.0 (without brought in stuff)
        public const int MIN_ACBC_UNACCEPTABLES = 0;                                         
        public const int MAX_ACBC_UNACCEPTABLES = 500;                                       // holds for Version 7.0 (without brought in stuff)
        public const int MIN_ACBC_CONCEPTS_PER_SCREENING_TASK = 0;                           // 0 = engine picks from random_tasks, if available, otherwise modal
        public const int MAX_ACBC_CONCEPTS_PER_SCREENING_TASK = 12;                          // to hold the memory constraints
        public const int MAX_ACBC_MAX_PRODS_BROUGHT_INTO_CHOICE_SETS = 500;                  // holds for Version 7.0 (without brought in stuff)
        public const int MIN_ACBC_CONCEPTS_PER_CHOICE_TASK = 2;                              // to have real choice tasks
        public const int MAX_ACBC_CONCEPTS_PER_CHOICE_TASK = 3;                              // to limit respondent burden and model complexity
        public const int MIN_ACBC_CALIBRATIONS = 4;
        public const int MAX_ACBC_CALIBRATIONS = 10;
        public const int MIN_ACBC_CALIBRATIONS_ANALYSIS = 3;                                 // for Analysis min required calibration concepts
        public const int MIN_ACBC_ATTS_TO_VARY_MIN = 0;                                      // For just using attribute number (such as in ADM/Analysis)
        public const int MIN_ACBC_ATTS_TO_VARY_MAX = 1;                                      // For using with or without atts_to_vary in screens 
        /// <summary>
        /// This product relies on the 24 in MAX_NAME_LENGTH. If the name limit grows, the
        /// 2500-character string limit grows with it. For example, 32 + 1 = 33 times 100 gives
        /// 3300.
        /// </summary>
        public const int MAX_ACBC_ATTS_TO_VARY = 100;                                        // a name(24)+space(1) = 25 characters * 100 attributes so 2500 character string is max
        /// <summary>
        /// Together with ACBC_CALIB_SCALE_MAX this gives a scale of 3 to 9 points.
        /// </summary>
        public const int ACBC_CALIB_SCALE_MIN = 3;                                           // has to be 3 as minimum
        public const int ACBC_CALIB_SCALE_MAX = 9;
        public const double WARN_ACBC_SUMMED_PRICE_VAR_LESS_THAN = 50;


        // For Choice-Based Conjoint Values
        public const int MAX_CVA_ANCHORS = 9;                                                // Max Sum Anchor values (displayed as _CVAApproxMaxSum); was 99 with sum rating scale (6.2.3)
        public const int MAX_CVA_DESIGNS = 10;                                               // Maximum number of random designs for CVA (10) - not to confuse with CBC
        
        // For Adaptive Conjoint Analysis 
        // what can print on the screen as one page if using unique level list
        public const int ACAS_PER_PAGE_PRIORS                 = 3;                           // Maximum (3) AcaPs (prior questions) allowed to be selected per page   
        public const int ACAS_PER_PAGE_DEFAULT                = 1;                           // Number of AcaP questions that default to be selected per page

        // only used in perl stuff (rec_log.pm) to do a pair before sent off to cbc_io.p and given SetsNum
        public const int MAX_ACA_RECOMMENDED_ATTS_IN_PAIRS    = 20;  
        public const int MIN_ACA_RECOMMENDED_PAIRS            = 10;                          // Used in FormACAOptions.cs
        public const int MAX_ACA_RECOMMENDED_PAIRS            = 30;


        // For MaxDiff exercises
        public const int MIN_MAXDIFF_ITEMS                    = 3;          
        public const int MIN_MAXDIFF_ITEMS_PER_SET            = 2;                          // Minimum allowed number of items per set (size = number of items to print at one time)
        public const int MAX_MAXDIFF_DESIGNS                  = 999;


        // For quota cells
        public const int MIN_QUOTA_CELL_VALUE                 = 1;                           // Minimum allowed numeric value       
        public const int MAX_QUOTA_CELL_VALUE                 = 999999999;                   // Maximum allowed numeric value

        // Export constants
        public const int EXPONUMERIC                          = 1;                           // Checkbox in assign tab
        public const int EXPORT_OPEN_END                      = 2;                           // Export open-end responses
        public const int EXPORT_CONJOINT                      = 4;                           // Export conjoint designs
        public const int EXPORT_COMMA_DELIMITED               = 8;                           // Export comma-delimited (when pound status is exported)
        public const int EXPORT_SYSTEM_TIME                   = 16;                          // Export timer fields (start, end, elapsed, interview date (hours,mins,year,date,day of week)
       
        /// <summary>
        /// Nine matches the digit count of 999999999. The offset can then be rewritten in place
        /// without shifting the text after it.
        /// </summary>
        public const int QST_OFFSET_PAD_LENGTH                = 9;                           // Number of spaces after = assuming max is 999999999

        public const int MAX_PASSWORD_LENGTH                  = 255;                         // Strings are normally limited to 255 characters
        public const int MIN_PASSWORD_LENGTH                  = 1;                           // Minimum password length - 1 allows use of "A-Z, a-z, 0-9" restriction also       
        /// <summary>
        /// 1800 = 9 columns x 200 passwords.
        /// </summary>
        public const int MAX_PASSWORD_DB_FIELDS               = 1800;                        // For in dialog password input, allows 9 db columns with up to 200 passwords

        /// <summary>
        /// Nine characters hold MAX_MAX_RESPS, which is 999999999.
        /// </summary>
        public const int MAX_MAX_RESPS_LENGTH = 9;
        public const int MAX_MAX_RESPS = 999999999;



        public const string               CAPI_PACKAGE_FOLDER     = "CAPI Package Files";                      // Subdirectory to save CAPI packages in


        // User entry constraints
        public const int MAX_LABEL_LENGTH                     = 250;                        // Limit the name length on a label to 250 characters (old was 250 but outfile truncates at 24)        


        // Default names used in Study Manager
        public const int MAX_NAME_LENGTH                      = 24;                          // The maximum length of a variable name
        public const string g_strDefaultListName              = "NewList";                   // Default list name             
        public const string g_strDefaultVariableName          = "NewVar";                    // Default variable name
        public const string g_strDefaultPageName              = "PageBreak";                 // Default name for a Page Break
        public const string g_strDefaultQuotaCellName         = "NewQuotaCell";              // Default name for a quota cell


        // Symbols used in logical expressions
        public const string g_strPower                       = "^";
        public const string g_strAdd                         = "+";
        public const string g_strDash                        = "-";
        public const string g_strMultiply                    = "*";
        public const string g_strDivide                      = "/";
        public const string g_strLParen                      = "(";
        public const string g_strRParen                      = ")";
        /// <summary>
        /// "&lt;=", "&gt;=" and "&lt;&gt;" start with the same character as "&lt;" or "&gt;". Any
        /// matching against these symbols has to try the two-character forms first, or they split
        /// into two tokens.
        /// </summary>
        public const string g_strLessThan                    = "<";
        public const string g_strGreaterThan                 = ">";
        public const string g_strEqual                       = "=";
        public const string g_strLessThanEqual               = "<=";
        public const string g_strGreaterThanEqual            = ">=";
        public const string g_strNotEqual                    = "<>";
        public const string g_strAmpersand                   = "&";
        /// <summary>
        /// The word operators are letters, so they can also occur inside longer names. For example,
        /// "or" appears in "score".
        /// </summary>
        public const string g_strAnd                         = "and";
        public const string g_strOr                          = "or";
        public const string g_strNot                         = "not";
        public const string g_strMod                         = "mod";
        public const string g_strComma                       = ",";
        public const string g_strUnderscore                  = "_";          // must be an _ for browsers so they accept the key


        /// <summary>
        /// This is below 65535, so it is a valid TCP port number.
        /// </summary>
        public const int g_lDefaultLocalWebPortNumber        = 61501;        // Default port number when ZaldeVia is created

        //---------------------------------------------------------------------
        // The following global constants are used in the Multi Design Generation form
        //--------------------------------------------------------
        public const int MIN_RESP_NUM                        =	1;    	  // Minimum value allowed for respondent number entry  
        public const int MAX_RESP_NUM                        = 999999999;     // Maximum value allowed for respondent number entry
        




        public const int    FP_GRID_MAX_CELL_TEXT_LEN        = 32000;                      // Limit size of text user can type into multi-cell components

        public const int    LNG_ENGLISH_INDEX                = 9;                          // Used when the English language is loaded from a study

        public const string MSGBOX_CAPTION                   = "BRASATEC Web";

        // These keys are defined in two places and need to be updated in both
        public const string DATAGENERATOR_PAGEWAIT         = "BrowserPageWait";      	   // For use of the datagenerator browser above

    }
    //=============================================================================
    //Used to invoke an action for delivering status - user could be browser, console, whatever
    //=============================================================================
    public delegate void SendEventHandler(object sender, SendEventArgs e);
}
