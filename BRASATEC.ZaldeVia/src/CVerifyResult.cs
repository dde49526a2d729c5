/*
 * Collects verification messages, each with a numeric severity, and summarises them. CVerifyResult
 * stores a level and a raw message and adds an "Error: " or "Warning: " prefix when the message is
 * read. CVerifyResultCollection counts results by level and joins their prefixed messages with
 * CRLF separators.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    public class CVerifyResultCollection : List<CVerifyResult>
    {
        public Int32 ErrorCount
        {
            get
            {
                // Levels are compared as literal numbers, so a result left at the default level 0
                // counts as neither an error nor a warning, yet it still appears in
                // MessagesToString.
                return this.Count(x => x.ErrorLevel == 2);
            }
        }

        public Int32 WarningCount
        {
            get
            {
                return this.Count(x => x.ErrorLevel == 1);
            }
        }

        public String MessagesToString()
        {
            return string.Join("\r\n", this.Select(x => x.ErrorMessage));
        }

        public String WarningMessagesToString()
        {
            return string.Join("\r\n", this.Where(x => x.ErrorLevel == 1).Select(x => x.ErrorMessage));
        }

        public String ErrorMessagesToString()
        {
            return string.Join("\r\n", this.Where(x => x.ErrorLevel == 2).Select(x => x.ErrorMessage));
        }
    }

    public class CVerifyResult
    {
        /// <summary>The error levels that CVerifyResultCollection counts: 2 is an error, 1 a warning.</summary>
        public const int ERRORLEVEL_WARNING = 1;
        public const int ERRORLEVEL_ERROR = 2;

        /// <summary>The same error levels under the names some verifiers use.</summary>
        public static class EType
        {
            public const int WARNING = ERRORLEVEL_WARNING;
            public const int ERROR = ERRORLEVEL_ERROR;
        }

        public static class ERROR_LEVEL
        {
            public const int WARNING = ERRORLEVEL_WARNING;
            public const int ERROR = ERRORLEVEL_ERROR;
        }

        /// <summary>
        /// Starts at level 0, which adds no prefix to the message.
        /// </summary>
        int m_lErrorLevel = 0;
        string m_strErrorMessage = "";

        public CVerifyResult()
        { }

        public CVerifyResult(int iErrorLevel, string strErrorMessage)
        {
            this.ErrorLevel = iErrorLevel;
            this.ErrorMessage = strErrorMessage;
        }

        public int ErrorLevel
        {
            get { return m_lErrorLevel; }
            set { m_lErrorLevel = value; }
        }

        /// <summary>
        /// The prefix is added on every read and is never stored. Copying ErrorMessage from one
        /// result into another that has a level set therefore doubles the prefix, as in "Error:
        /// Error: text".
        /// </summary>
        public String ErrorMessage
        {
            get {
                string strErrorStart = "";
                if (m_lErrorLevel == 2)
                {
                    strErrorStart = "Error: ";
                }
                else if (m_lErrorLevel == 1)
                {
                    strErrorStart = "Warning: ";
                }
                return (strErrorStart + m_strErrorMessage); 
                }
            set 
            { 
                m_strErrorMessage = value;
            }
        }

    }
}
