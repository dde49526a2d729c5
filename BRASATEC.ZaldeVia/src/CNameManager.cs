/*
 * Tracks every name used in a study in one case-insensitive dictionary from name to kind, checks
 * proposed names and builds free variants of taken ones. As an event listener it works in two
 * passes: QueryMessage vets a proposed new or renamed question, list or quota cell by setting
 * bCancel and strError, then ActionMessage records the change, drops deleted names or renames a
 * name that clashes with 'Start'. A valid name has 1 to 24 ASCII letters and digits, begins with a
 * letter, is not reserved and is not taken. Other code adds names directly through the Add
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BRASATEC.ZaldeVia
{
    public class CNameManager :
        IEventListener, IDisposable
    {
        int m_lEventListenerId;
        /// <summary>
        /// Keys compare with OrdinalIgnoreCase, so 'Q1' and 'q1' are the same name; each name maps
        /// to the kind that owns it.
        /// </summary>
        Dictionary<string, ENameType.Enum> m_oNames;
        /// <summary>
        /// This set uses the default case-sensitive comparer, but IsReserved looks names up
        /// upper-cased, so entries have to be stored in upper case.
        /// </summary>
        private HashSet<string> m_reservedQNames;   // reserved question names which cannot be used anywhere

        public CNameManager()
        {
            m_lEventListenerId = 0;

            m_reservedQNames = new HashSet<string>();
            m_oNames = new Dictionary<string, ENameType.Enum>(StringComparer.OrdinalIgnoreCase);
            // 'Start' is not in this set; IsReserved tests it separately and ignores case.
            m_reservedQNames.Add("SYS");
            m_reservedQNames.Add("HID");
            m_reservedQNames.Add("STUDYNAME");
            m_reservedQNames.Add("BEGIN");
            m_reservedQNames.Add("UNVERIFIED");
			m_reservedQNames.Add("PERL");
            
			m_reservedQNames.Add("END");
            m_reservedQNames.Add("IF");
            m_reservedQNames.Add("ELSE");
            m_reservedQNames.Add("THEN");
            m_reservedQNames.Add("FOR");
            m_reservedQNames.Add("NEXT");
            m_reservedQNames.Add("WHILE");
            m_reservedQNames.Add("LOOP");
            m_reservedQNames.Add("EXIT");
            m_reservedQNames.Add("AND");
            m_reservedQNames.Add("OR");
            m_reservedQNames.Add("NOT");
            m_reservedQNames.Add("MOD");
        }



        #region IEventListener Members

        public void ActionMessage(EEventMessage.Enum enumMessage, object[] varArgs)
        {
            // varArgs carries the name, or the old name, in [0]; for renames [1] is the new name,
            // and for NEW_QUESTION [1] is the question type as an integer. New names are recorded
            // only if they still pass Verify, and deletes remove names without any check.
            switch (enumMessage)
            {
                case EEventMessage.Enum.NEW_QUESTION:
                    this.HandleNewQuestion(Convert.ToString(varArgs[0]), (EQuestionType.Enum)Convert.ToInt32(varArgs[1]));
                    break;
                case EEventMessage.Enum.RENAME_QUESTION:
                    this.Rename(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
                    break;
                case EEventMessage.Enum.DELETE_QUESTIONS:
                    this.HandleDeleteQuestions((System.Collections.ArrayList)varArgs[0]);
                    break;
                case EEventMessage.Enum.NEW_LIST:
                    this.HandleNewList(Convert.ToString(varArgs[0]));
                    break;
                case EEventMessage.Enum.RENAME_LIST:
                    this.Rename(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
                    break;
                case EEventMessage.Enum.DELETE_LISTS:
                    this.HandleDeleteLists((System.Collections.Generic.IList<string>)varArgs[0]);
                    break;
                case EEventMessage.Enum.NEW_QUOTA_CELL:
                    this.HandleNewQuotaCell(Convert.ToString(varArgs[0]));
                    break;
                case EEventMessage.Enum.RENAME_QUOTA_CELL:
                    this.Rename(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
                    break;
                case EEventMessage.Enum.DELETE_QUOTA_CELLS:
                    this.HandleDeleteQuotaCells((IList<string>)varArgs[0]);
                    break;
                case EEventMessage.Enum.RENAME_PASSWORD_TO_START:
                    HandleRenamePasswordToStart();
                    break;
                case EEventMessage.Enum.NEW_RESERVED_NAME_START:
                    this.HandleNewReservedName((CStudyFile)varArgs[0], "Start");
                    break;
            }
        }

        public void QueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs)
        {
            // Only new and renamed questions, lists and quota cells are vetted; other messages
            // leave bCancel and strError unchanged.
            switch (enumMessage)
            {
                case EEventMessage.Enum.NEW_QUESTION:
                    this.QueryNewQuestion(Convert.ToString(varArgs[0]), (EQuestionType.Enum)Convert.ToInt32(varArgs[1]), ref bCancel, ref strError);
                    break;
                case EEventMessage.Enum.RENAME_QUESTION:
                    this.QueryRename(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]), ref bCancel, ref strError);
                    break;
                case EEventMessage.Enum.NEW_LIST:
                    this.QueryNewList(Convert.ToString(varArgs[0]), ref bCancel, ref strError);
                    break;
                case EEventMessage.Enum.RENAME_LIST:
                    this.QueryRename(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]), ref bCancel, ref strError);
                    break;
                case EEventMessage.Enum.NEW_QUOTA_CELL:
                    this.QueryNewQuotaCell(Convert.ToString(varArgs[0]), ref bCancel, ref strError);
                    break;
                case EEventMessage.Enum.RENAME_QUOTA_CELL:
                    this.QueryRename(Convert.ToString(varArgs[0]),Convert.ToString(varArgs[1]),ref bCancel,ref strError);
                    break;
            }
        }

        public void Register()
        {
            // The event manager writes the assigned id into m_lEventListenerId through the ref
            // argument.
            CGlobalVariables.Singleton.EventManager.RegisterAsListener(this, ref m_lEventListenerId);
        }

        public void Unregister()
        {
            CGlobalVariables.Singleton.EventManager.UnregisterAsListener(ref m_lEventListenerId);
        }

        #endregion

        /// <summary>
        /// Names that are not present are ignored, because Dictionary.Remove just returns false.
        /// </summary>
        void DeleteNames(System.Collections.Generic.IEnumerable<string> oNames)
        {
            foreach (string name in oNames)
            {
                this.RemoveName(name);
            }
        }

        void HandleDeleteLists(System.Collections.Generic.IEnumerable<string> oListNames)
        {
            this.DeleteNames(oListNames);
        }

        /// <summary>
        /// The list holds pairs with the name second, so only odd indices are read: [type1, "Q1",
        /// type2, "Q2"] yields Q1 and Q2. Its count must be even, or the last j + 1 falls out of
        /// range.
        /// </summary>
        void HandleDeleteQuestions(System.Collections.ArrayList colQuestTypeName)
        {
            System.Collections.Generic.List<string> oQuestNames = new System.Collections.Generic.List<string>();
            for (int j = 0; j < colQuestTypeName.Count; j += 2)
            {
                oQuestNames.Add(colQuestTypeName[j + 1].ToString());
            }
            this.DeleteNames(oQuestNames);
        }

        void HandleDeleteQuotaCells(System.Collections.Generic.IEnumerable<string> oQuotaCellNames)
        {
            this.DeleteNames(oQuotaCellNames);
        }

        void HandleNewList(string strListName)
        {
            this.HandleNewName(strListName, ENameType.Enum.LIST);
        }

        /// <summary>
        /// The result is discarded, so a name that fails Verify (invalid, reserved or taken) is
        /// simply not recorded.
        /// </summary>
        void HandleNewName(string strName, ENameType.Enum enumNameType)
        {
            string strError = "";
            this.AddNameIfVerified(strName, enumNameType, ref strError);
        }

        void HandleNewQuestion(string strQuestionName, EQuestionType.Enum enumQuestionType)
        {
            // Every question type other than PAGE_BREAK is recorded as QUESTION, the same kind
            // that QueryNewQuestion vetted.
            ENameType.Enum enumNameType = enumQuestionType == EQuestionType.Enum.PAGE_BREAK ? ENameType.Enum.PAGE_BREAK : ENameType.Enum.QUESTION;
            this.HandleNewName(strQuestionName, enumNameType);
        }

        void HandleNewQuotaCell(string strQuotaCellName)
        {
            this.HandleNewName(strQuotaCellName, ENameType.Enum.QUOTA_CELL);
        }

        /// <summary>
        /// Acts only when strReservedName is already taken. It looks up the stored casing for the
        /// conversion note, builds a free variant with MangleName and broadcasts a rename for
        /// questions, exercises, lists and quota cells. The dictionary changes only when Rename
        /// handles that message; other kinds get the note but no rename.
        /// </summary>
        void HandleNewReservedName(CStudyFile oStudyFile, string strReservedName)
        {
            if (this.m_oNames.ContainsKey(strReservedName))
            {
                ENameType.Enum enumType = this.m_oNames[strReservedName];
                string strOldName = this.GetCaseName(strReservedName);
                string strNewName = this.MangleName(strOldName, enumType);
                oStudyFile.AddConversionNote(string.Format(StudyConversionStrings.STR_NAME_CHANGED, ENameType.EnumToString(enumType), strOldName, strNewName));                
                switch (enumType)
                {
                    case ENameType.Enum.QUESTION:
                    case ENameType.Enum.EXERCISE:
                        CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.RENAME_QUESTION, new object[] {strReservedName,strNewName});
                        break;
                    case ENameType.Enum.LIST:
                        CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.RENAME_LIST, new object[] {strReservedName,strNewName});
                        break;
                    case ENameType.Enum.QUOTA_CELL:
                        CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.RENAME_QUOTA_CELL, new object[] {strReservedName,strNewName});
                        break;
                }
            }
        }

        /// <summary>
        /// Broadcasts a question rename from 'Password' to 'Start'; it is static because it touches
        /// only the global event manager.
        /// </summary>
        private static void HandleRenamePasswordToStart()
        {
            CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.RENAME_QUESTION, new object[] { "Password", "Start" });
        }

        void QueryNewList(string strNewList, ref bool bCancel, ref string strError)
        {
            this.QueryNewName(strNewList, ENameType.Enum.LIST, ref bCancel, ref strError);
        }

        /// <summary>
        /// bCancel becomes true exactly when Verify fails, with strError holding the message of the
        /// first check that failed; a passing name sets bCancel back to false.
        /// </summary>
        void QueryNewName(string strNewName, ENameType.Enum enumType, ref bool bCancel, ref string strError)
        {
            bool bResult = this.Verify(strNewName, enumType, ref strError);
            bCancel = !bResult;
        }

        void QueryNewQuestion(string strQuestionName, EQuestionType.Enum enumQuestionType, ref bool bCancel, ref string strError)
        {
            // Page breaks are queried as PAGE_BREAK, as in HandleNewQuestion, so they may keep a
            // name starting with "PageBreak".
            ENameType.Enum enumNameType = enumQuestionType == EQuestionType.Enum.PAGE_BREAK ? ENameType.Enum.PAGE_BREAK : ENameType.Enum.QUESTION;
            this.QueryNewName(strQuestionName, enumNameType, ref bCancel, ref strError);
        }

        void QueryNewQuotaCell(string strNewQuotaCell, ref bool bCancel, ref string strError)
        {
            this.QueryNewName(strNewQuotaCell, ENameType.Enum.QUOTA_CELL, ref bCancel, ref strError);
        }

        /// <summary>
        /// An unknown old name leaves bCancel unchanged. A change of case only, such as 'q1' to
        /// 'Q1', skips the uniqueness test because the old name would match itself; any other
        /// rename is checked as a new name of the old name's kind.
        /// </summary>
        void QueryRename(string strOldName, string strNewName, ref bool bCancel, ref string strError)
        {
            if (this.m_oNames.ContainsKey(strOldName))
            {
                ENameType.Enum enumType = this.m_oNames[strOldName];
                if (strOldName.Equals(strNewName, System.StringComparison.OrdinalIgnoreCase))
                {
                    if (IsValid(strNewName, ref strError) == false)
                    {
                        bCancel = true;
                    }
                    else if (this.IsReserved(strNewName, enumType, ref strError))
                    {
                        bCancel = true;
                    }
                }
                else
                {
                    this.QueryNewName(strNewName, enumType, ref bCancel, ref strError);
                }
            }
        }

        /// <summary>
        /// The old entry is removed before the new one is verified, so a case-only rename is not
        /// rejected as taken; if the new name fails Verify, the old one is already gone and nothing
        /// replaces it.
        /// </summary>
        void Rename(string strOldName, string strNewName)
        {
            string strError = "";

            if (this.m_oNames.ContainsKey(strOldName))
            {
                ENameType.Enum enumType = this.m_oNames[strOldName];
                this.RemoveName(strOldName);
                this.AddNameIfVerified(strNewName, enumType, ref strError);
            }
        }

        /// <summary>
        /// Preview studies are not checked. Every stored name is rechecked for form and reservation
        /// but not uniqueness, since dictionary keys are already distinct, and each failure adds a
        /// result at error level 2.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
        {
            if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
            {
                foreach (KeyValuePair<string, ENameType.Enum> de in this.m_oNames)
                {
                    string strName = de.Key;
                    ENameType.Enum value = de.Value;
                    bool isValid = true;
                    string strError = "";
                    if (IsValid(strName, ref strError) == false)
                    {
                        isValid = false;
                    }
                    else if (IsReserved(strName, value, ref strError))
                    {
                        isValid = false;
                    }

                    if (isValid == false)
                    {
                        CVerifyResult oResult = new CVerifyResult();
                        oResult.ErrorLevel = 2;
                        oResult.ErrorMessage = string.Format("The {0} name '{1}' is not valid.  {2}", ENameType.EnumToString(value), strName, strError);
                        oResults.Add(oResult);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a legal name from free text. Line breaks and HTML are stripped, characters before
        /// the first ASCII letter are dropped, later characters that are not letters or digits are
        /// skipped, and the result stops at 24 characters. If MangleIfVerified rejects it, one
        /// trailing character is cut and the call recurses; at 1 character or fewer it restarts
        /// from the kind's name. For '1. Start!' the filter gives 'Start', which is reserved, so
        /// the retry gives 'Star'.
        /// </summary>
        public bool AddMangle(string strName, ENameType.Enum enumType, ref string strError, ref string strAddedName)
        {
            string strMangledName = "";
            strName = GlobalMethods.RemoveLineBreaks(strName);
            strName = GlobalMethods.StripHtml(strName);
            foreach (char c in strName)
            {
                if (strMangledName == "")
                {
                    if (IsValidFirstCharacter(c))
                    {
                        strMangledName += c.ToString();
                    }
                }
                else
                {
                    if (IsValidTrailingCharacter(c))
                    {
                        strMangledName += c.ToString();
                    }
                }
                if (strMangledName.Length == 24)
                {
                    break;
                }
            }

            // A taken name is not rejected here: MangleIfVerified returns a free variant in
            // strAddedName, and that variant is added.
            if (MangleIfVerified(strMangledName, enumType, ref strError, ref strAddedName))
            {
                this.m_oNames.Add(strAddedName, enumType);
                return true;
            }
            else if (strMangledName.Length <= 1) // infinite loop protection
            {
                return AddMangle(ENameType.EnumToString(enumType), enumType, ref strError, ref strAddedName);
            }
            else
            {
                return AddMangle(strMangledName.Substring(0, strMangledName.Length - 1), enumType, ref strError, ref strAddedName);
            }
        }

        /// <summary>
        /// Unlike AddMangle, strName is not filtered or shortened; a name that fails the form or
        /// reservation check returns false and nothing is added.
        /// </summary>
        public bool AddMangleIfVerified(string strName, ENameType.Enum enumType, ref string strError, ref string strAddedName)
        {
            if (MangleIfVerified(strName, enumType, ref strError, ref strAddedName))
            {
                this.m_oNames.Add(strAddedName, enumType);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Skips the form and reservation checks; only an existing entry, matched ignoring case,
        /// blocks the add.
        /// </summary>
        public bool AddNameNoVerify(string strName, ENameType.Enum enumType, ref string strError)
        {
            if (this.IsUnique(strName, ref strError))
            {
                this.m_oNames.Add(strName, enumType);
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool AddNameIfVerified(string strName, ENameType.Enum enumType, ref string strError)
        {
            if (this.Verify(strName, enumType, ref strError))
            {
                this.m_oNames.Add(strName, enumType);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Names are copied with AddNameNoVerify, so entries that would now fail Verify are kept;
        /// the listener id is not copied and the clone starts unregistered.
        /// </summary>
        public CNameManager Clone()
        {
            string strError = "";
            CNameManager oNameManager = new CNameManager();
            foreach (KeyValuePair<string, ENameType.Enum> de in this.m_oNames)
            {
                oNameManager.AddNameNoVerify(de.Key, de.Value, ref strError);
            }
            return oNameManager;
        }

        /// <summary>
        /// Checks form and reservation only. When the name passes, strNewName is the name itself if
        /// free, or a MangleName variant if taken; when it fails, strNewName keeps its incoming
        /// value. Nothing is added to the dictionary.
        /// </summary>
        public bool MangleIfVerified(string strName, ENameType.Enum enumType, ref string strError, ref string strNewName)
        {
            bool isValid = true;
            if (IsValid(strName, ref strError) == false)
            {
                isValid = false;
            }
            else if (this.IsReserved(strName, enumType, ref strError))
            {
                isValid = false;
            }

            if (isValid)
            {
                if (this.m_oNames.ContainsKey(strName))
                {
                    strNewName = this.MangleName(strName, enumType);
                }
                else
                {
                    strNewName = strName;
                }
            }
            return isValid;
        }

        public void RemoveAllNames()
        {
            this.m_oNames.Clear();
        }

        public void RemoveAllNamesOfType(ENameType.Enum enumType)
        {
            // Keys are copied to an array first, because removing entries while enumerating the
            // dictionary's Keys would throw.
            string[] keys = new string[this.m_oNames.Count];
            this.m_oNames.Keys.CopyTo(keys, 0);

            foreach (string key in keys)
            {
                if (this.m_oNames[key] == enumType)
                {
                    this.m_oNames.Remove(key);
                }
            }
        }

        public void RemoveName(string strName)
        {
            this.m_oNames.Remove(strName);
        }

        /// <summary>
        /// Checks run in the order form, reservation, uniqueness; the first failure sets strError
        /// and the later checks are skipped.
        /// </summary>
        public bool Verify(string strName, ENameType.Enum enumType, ref string strError)
        {
            bool isValid = true;
            if (IsValid(strName, ref strError) == false)
            {
                isValid = false;
            }
            else if (this.IsReserved(strName, enumType, ref strError))
            {
                isValid = false;
            }
            else if (this.IsUnique(strName, ref strError) == false)
            {
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Same as Verify, except that the form check allows underscores between segments.
        /// </summary>
        public bool VerifyAllowUnderScore(string strName, ENameType.Enum enumType, ref string strError)
        {
            bool isValid = true;
            if (IsValidAllowUnderscore(strName, ref strError) == false)
            {
                isValid = false;
            }
            else if (this.IsReserved(strName, enumType, ref strError))
            {
                isValid = false;
            }
            else if (this.IsUnique(strName, ref strError) == false)
            {
                isValid = false;
            }
            return isValid;
        }

        bool IsReserved(string strName, ENameType.Enum enumType, ref string strError)
        {
            bool isInvalid = false;
            // IndexOf(...) + 1 == 1 holds only when the match is at index 0, that is, when the
            // name starts with 'PageBreak' in any case; only the PAGE_BREAK kind may do so. Page
            // breaks still face the 'Start' and reserved-set tests.
            if (enumType != ENameType.Enum.PAGE_BREAK && (strName.IndexOf("PAGEBREAK", System.StringComparison.OrdinalIgnoreCase) + 1) == 1)
            {
                strError = "Names cannot start with 'PageBreak'.";
                isInvalid = true;
            }
            else if (strName.Equals("Start", System.StringComparison.OrdinalIgnoreCase) || this.m_reservedQNames.Contains(strName.ToUpper()))
            {
                strError = "'" + strName + "' is a reserved name.";
                isInvalid = true;
            }
            return isInvalid;
        }

        bool IsUnique(string strName, ref string strError)
        {
            bool isUnique = true;
            // The lookup ignores case, and the error names the kind that owns the clashing name.
            if (this.m_oNames.ContainsKey(strName))
            {
                strError = "The name is already in use by a " + ENameType.EnumToString(m_oNames[strName]) + ".";
                isUnique = false;
            }
            return isUnique;
        }

        private static bool IsValid(string strName, ref string strError)
        {
            bool isValid = true;
            // The order of checks decides the message: a space is reported before length or
            // emptiness, so a 30-character name containing a space reports spaces. An underscore
            // fails the trailing-character check.
            if (strName.IndexOf(' ') >= 0)
            {
                strError = "Names cannot contain spaces.";
                isValid = false;
            }
            else if (strName.Length > 24)
            {
                strError = "Names must be " + 24 + " or fewer characters in length.";
                isValid = false;
            }
            else if (strName.Length == 0)
            {
                strError = "Names cannot be blank.";
                isValid = false;
            }
            else if (!IsValidFirstCharacter(strName[0]))
            {
                strError = "Names cannot begin with numbers or other invalid characters.";
                isValid = false;
            }
            else if (!AreValidTrailingCharacters(strName))
            {
                strError = "The name contains an invalid character.";
                isValid = false;
            }
            return isValid;
        }

        private static bool IsValidAllowUnderscore(string strName, ref string strError)
        {
            bool isValid = true;
            // The name is split on '_': the first segment must pass IsValid, and each later one
            // must be space-free, at most 24 characters and match ^\w+$, which needs at least one
            // word character. An empty segment, as in 'A__B' or a trailing '_', fails. The
            // 24-character limit applies per segment, so the whole name can be longer than 24.
            string[] split = strName.Split('_');
            isValid = IsValid(split[0], ref strError);
            Regex regex = new Regex(@"^\w+$", RegexOptions.Compiled);

            for (int i = 1; isValid && i < split.Length; i++)
            {
                if (split[i].IndexOf(' ') >= 0)
                {
                    strError = "Names cannot contain spaces.";
                    isValid = false;
                }
                else if (split[i].Length > 24)
                {
                    strError = "Names must be " + 24 + " or fewer characters in length.";
                    isValid = false;
                }
                else if (!regex.IsMatch(split[i]))
                {
                    strError = "The name contains an invalid character.";
                    isValid = false;
                }
            }

            return isValid;
        }

        static bool AreValidTrailingCharacters(string strName)
        {
            // Starts at index 1 because the first character is checked separately by
            // IsValidFirstCharacter.
            for (int i = 1; i < strName.Length; i++)
            {
                if (!IsValidTrailingCharacter(strName[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the stored key with its own casing; for example, 'start' finds a stored 'Start'.
        /// If nothing matches, the input is returned unchanged.
        /// </summary>
        string GetCaseName(string strName)
        {
            string strReturn = strName;
            foreach (System.Collections.Generic.KeyValuePair<string, ENameType.Enum> de in this.m_oNames)
            {
                if (de.Key.Equals(strName, System.StringComparison.OrdinalIgnoreCase))
                {
                    strReturn = de.Key;
                    break;
                }
            }

            return strReturn;
        }

        /// <summary>
        /// Only ASCII A-Z and a-z pass; accented letters, digits and '_' do not.
        /// </summary>
        private static bool IsValidFirstCharacter(char c)
        {
            bool isValid = false;
            if (c >= 'A' && c <= 'Z')
            {
                isValid = true;
            }
            else if (c >= 'a' && c <= 'z')
            {
                isValid = true;
            }
            return isValid;
        }

        private static bool IsValidTrailingCharacter(char c)
        {
            bool isValid = false;
            if (IsValidFirstCharacter(c))
            {
                isValid = true;
            }
            else if (c >= '0' && c <= '9')
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// Splits the name into a prefix and a trailing number, then counts the number up until
        /// prefix plus number is free. Digits are read from the end and weighted by position; the
        /// scan stops at the first non-digit, and the prefix is cut to 21 characters to leave room
        /// for 3 digits. For 'Question2' with 'Question2' and 'Question3' taken: iLow 2, prefix
        /// 'Question', result 'Question4'. 'Age' gives 'Age1'. A name that is not taken comes back
        /// unchanged.
        /// </summary>
        string MangleName(string strName, ENameType.Enum enumType)
        {
            string strPrefix = "";
            string strTemp = "";
            string strNewName = strName;
            int iLow = 0;
            int i;
            for (i = strNewName.Length; i >= 1; i--)
            {
                string strDigit = strNewName[i - 1].ToString();
                // Are we parsing an integer?
                if (Convert.ToInt32(strDigit[0]) >= 48 && Convert.ToInt32(strDigit[0]) <= 57)
                {
                    int iDigit = int.Parse(strDigit) * (int)Math.Pow(10, (strNewName.Length - i));
                    // A digit worth 10^8 or more ends the number, and that digit and everything
                    // before it stay in the prefix, which keeps iLow bounded.
                    if (iDigit >= (int)Math.Pow(10, 8))
                    {
                        strPrefix = strNewName.Substring(0, i);
                        break;
                    }
                    else
                    {
                        iLow += iDigit;
                    }
                }
                else
                {
                    strPrefix = strNewName.Substring(0, i);
                    if (strPrefix.Length > 21)
                    {
                        strPrefix = strPrefix.Substring(0, 21);
                    }
                    break;
                }
            }
            while (this.m_oNames.ContainsKey(strNewName))
            {
                iLow++;
                strNewName = strPrefix + iLow;
            }

            // If prefix plus number passes 24 characters, it falls back to random 24-letter
            // upper-case names, retried until one passes the form, reservation and uniqueness
            // checks.
            if (strNewName.Length > 24)
            {
                Random oRandom = new Random();
                do
                {
                    strNewName = GlobalMethods.GetRandomString(24, "ABCDEFGHIJKLMNOPQRSTUVWXYZ", oRandom);
                }
                while (IsValid(strNewName, ref strTemp) == false ||
                    this.IsReserved(strNewName, enumType, ref strTemp) ||
                    this.IsUnique(strNewName, ref strTemp) == false);
            }
            return strNewName;
        }

        #region IDisposable Members

        /// <summary>
        /// Clears the names but does not unregister from the event manager; that is left to
        /// Unregister.
        /// </summary>
        public void Dispose()
        {
            this.m_oNames.Clear();
        }

        #endregion

    }
}
