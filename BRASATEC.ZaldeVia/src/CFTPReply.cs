namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Summary description for FTPReply.
    /// </summary>
    public static class CFTPReply
    {
        /// <summary>
        /// Returned by nothing shown here; as a reply value it is below 400, so IsPositive reports
        /// it as positive, while every range check other than IsPositive rejects it.
        /// </summary>
        public const int UNKNOWN = -1;

        /// <summary>
        /// Each member is the lower bound of a range, and each check takes its upper bound from the
        /// next member, so the values must stay ascending. PositiveCompletion and NegativePermanent
        /// alias COMMAND_OK (200) and UNRECOGNIZED_COMMAND (500); renumbering those constants moves
        /// the category boundaries.
        /// </summary>
        enum Category
        {
            PositivePreliminary = 100,
            PositiveCompletion = COMMAND_OK,
            PositiveIntermediate = 300,
            /// <summary>
            /// Shares 400 with NegativeTransient and is not read by any check, so the 4xx range is
            /// always decided by NegativeTransient.
            /// </summary>
            PositiveReservede = 400,
            NegativeTransient = 400,
            NegativePermanent = UNRECOGNIZED_COMMAND,
            ProtectedReplyCode = 600,
            /// <summary>
            /// Caps the protected range at 700, so the invented TIMEOUT code is never classed as
            /// protected.
            /// </summary>
            Timeout = TIMEOUT
        }

        public const int RESTART_MARKER = 110;					// Restart marker reply 
        public const int SERVICE_NOT_READY = 120;				// Service ready in nnn minutes. 
        public const int DATA_CONNECTION_ALREADY_OPEN = 125;    // Data connection already open; transfer starting. 
        public const int FILE_STATUS_OK = 150;					// File status okay; about to open data connection. 
        public const int COMMAND_OK = 200;						// Command okay. 
        public const int COMMAND_IS_SUPERFLUOUS = 202;			// Command not implemented, superfluous at this site. 
        public const int SYSTEM_STATUS = 211;					// System status, or system help reply. 
        public const int DIRECTORY_STATUS = 212;				// Directory status. 
        public const int FILE_STATUS = 213;						// File status. 
        public const int HELP_MESSAGE = 214;					// Help message. 
        public const int NAME_SYSTEM_TYPE = 215;				// NAME system type. 
        public const int SERVICE_READY = 220;					// Service ready for new user. 
        public const int SERVICE_CLOSING_CONTROL_CONNECTION = 221; // Service closing control connection. 
        public const int DATA_CONNECTION_OPEN = 225;            // Data connection open; no transfer in progress. 
        public const int CLOSING_DATA_CONNECTION = 226;			// Closing data connection. 
        public const int ENTERING_PASSIVE_MODE = 227;			// Entering Passive Mode (h1,h2,h3,h4,p1,p2). 
        public const int ENTERING_EPSV_MODE = 229;				// Entering Extended Passive Mode (|||port|). 
        public const int USER_LOGGED_IN = 230;					// User logged in, proceed. 
        public const int USER_LOGGED_OUT = 231;					// User logged out; service terminated. 
        public const int FILE_ACTION_OK = 250;					// Requested file action okay, completed. 
        public const int TRANSFER_COMPLETE_CORRECTLY = 252;		// Transfer completed correctly. 
        public const int RENAME_COMPLETED = 253;                // Rename completed 
        public const int DELETE_COMPLETED = 254;				// Delete completed 
        public const int PATHNAME_CREATED = 257;				// "PATHNAME" created.
        public const int NEED_PASSWORD = 331;					// User name okay, need password. 
        public const int NEED_ACCOUNT = 332;					// Need account for login. 
        public const int FILE_ACTION_PENDING = 350;				// Requested file action pending further information. 
        public const int SERVICE_NOT_AVAILABLE = 421;			// Service not available, closing control connection. 
        public const int CANNOT_OPEN_DATA_CONNECTION = 425;		// Can't open data connection. 
        public const int TRANSFER_ABORTED = 426;				// Connection closed; transfer aborted. 
        public const int FILE_ACTION_NOT_TAKEN = 450;			// Requested file action not taken. File unavailable, e.g., file busy. 
        public const int ACTION_ABORTED = 451;					// Requested action aborted: local error in processing. 
        public const int INSUFFICIENT_STORAGE = 452;			// Requested action not taken. Insufficient storage space in system. 
        public const int UNRECOGNIZED_COMMAND = 500;			// Syntax error, command unrecognized. 
        public const int SYNTAX_ERROR_IN_ARGUMENTS = 501;		// Syntax error in parameters or arguments. 
        public const int COMMAND_NOT_IMPLEMENTED = 502;			// Command not implemented. 
        public const int BAD_COMMAND_SEQUENCE = 503;			// Bad sequence of commands. 
        public const int COMMAND_NOT_IMPLEMENTED_FOR_PARAMETER = 504;// Command not implemented for that parameter. 
        public const int NOT_LOGGED_IN = 530;					// Not logged in. 
        public const int NEED_ACCOUNT_FOR_STORING_FILES = 532;	// Need account for storing files. 
        public const int FILE_UNAVAILABLE = 550;				// Requested action not taken, File unavailable, e.g., file not found, no access.
        public const int PAGE_TYPE_UNKNOWN = 551;				// Requested action aborted. Page type unknown. 
        public const int STORAGE_ALLOCATION_EXCEEDED = 552;		// Requested file action aborted, Exceeded storage allocation (for current directory or data set). 
        public const int FILE_NAME_NOT_ALLOWED = 553;			// Requested action not taken, File name not allowed.
        /// <summary>
        /// Kept at 700 so it falls outside every category range; IsPositive is false for it, so
        /// callers see a timeout as a non-positive reply.
        /// </summary>
        public const int TIMEOUT = 700;                         // Invented code used for timeouts.
        public const int SECURITY_DATA_EXCHANGE_COMPLETE = 234;
        public const int SECURITY_DATA_EXCHANGE_SUCCESSFULLY = 235;
        public const int SECURITY_MECHANISM_IS_OK = 334;
        public const int SECURITY_DATA_IS_ACCEPTABLE = 335;


        public const int UNAVAILABLE_RESOURCE = 431; // transient. A condition identified in the SITE parameters could not be satisfied. 
        /// <summary>
        /// Shares the value 522 with EXTENDED_PORT_FAILURE, so a 522 reply cannot tell these two
        /// meanings apart by code alone.
        /// </summary>
        public const int BAD_TLS_NEGOTIATION_OR_DATA_ENCRYPTION_REQUIRED = 522; // The data connection must use encryption by policy. 
        public const int DENIED_FOR_POLICY_REASONS = 533; // MIC, CONF, and ENC not supported. 
        public const int REQUEST_DENIED = 534;
        public const int FAILED_SECURITY_CHECK = 535;
        public const int REQUESTED_PROT_LEVEL_NOT_SUPPORTED = 536;
        public const int EXTENDED_PORT_FAILURE = 522;  // must be issued immediately after an "RFC 1639 failure". 

        // validation method (returns true if reply is within category) 
        static public bool IsPositivePreliminary(int reply)
        {
            // Half-open range [100, 200): 150 is preliminary, 200 is not.
            return reply >= (int)Category.PositivePreliminary && reply < (int)Category.PositiveCompletion;
        }

        static public bool IsPositiveCompletion(int reply)
        {
            // Half-open range [200, 300): 257 is a completion, 331 is not.
            return reply >= (int)Category.PositiveCompletion && reply < (int)Category.PositiveIntermediate;
        }

        static public bool IsPositiveIntermediate(int reply)
        {
            // Half-open range [300, 400): 350 is intermediate, 421 is not.
            return reply >= (int)Category.PositiveIntermediate && reply < (int)Category.NegativeTransient;
        }

        static public bool IsPositive(int reply)
        {
            // Only an upper bound is checked, so 0, negative values and UNKNOWN also count as
            // positive; pair this with a category check where that matters.
            return reply < (int)Category.NegativeTransient;
        }

        static public bool IsNegativeTransient(int reply)
        {
            // Half-open range [400, 500): 452 is transient, 500 is not.
            return reply >= (int)Category.NegativeTransient && reply < (int)Category.NegativePermanent;
        }

        static public bool IsNegativePermanent(int reply)
        {
            // Half-open range [500, 600): 553 is permanent, 600 is not.
            return reply >= (int)Category.NegativePermanent && reply < (int)Category.ProtectedReplyCode;
        }

        static public bool IsProtectedReplyCode(int reply)
        {
            // Half-open range [600, 700): 631 is protected, while TIMEOUT (700) and anything above
            // falls in no category.
            return reply >= (int)Category.ProtectedReplyCode && reply < (int)Category.Timeout;
        }
    }
}
