/*
 * Holds the study's 21 editable survey error message texts together with one shared text format
 * and one print setting, and moves them between memory, study files, binary serialization,
 * language files and the Qst output. The texts live in one array whose slots are tied to
 * ErrorMessageId values by the ErrIdToIdx and IdxToErrId pair, and that pair must stay exact
 * inverses. Study files key each text by its enum number, binary serialization by its array index,
 * and language files by its enum name. Version 6 files are read by id, while versions 1 to 5 are
 * read in enum order and also raise a conversion note.
 */
using System;
using System.Collections;
using System.Data;
using BRASATEC.Analysis.ACBC;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Persists through StorableModel's Load and Save and through ISerializable, prints through
    /// IPrintStudy, and translates through ITranslatable, all built on the same indexed message
    /// array.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(CErrMsgManagerConverter))]
    public class CErrMsgManager : StorableModel<CErrMsgManager>, IPrintStudy, ITranslatable
    {

        #region Enumerated Types
        
        /// <summary>
        /// Save writes these numbers and the version 1 to 5 readers walk them by position, so
        /// existing members must keep their values: inserting or reordering one would shift every
        /// later message.
        /// </summary>
        public enum ErrorMessageId
        {
            /// <summary>
            /// Returned by IdxToErrId for any index outside 0 to 20; it has no slot and
            /// GetErrorName and ErrIdToQstKey map it to an empty string.
            /// </summary>
            UNDEFINED = -1,
            MISSING_ANS,
            MIN_CHECK,
            MAX_CHECK,
            RANGE_NUM,
            INVALID_NUM,
            MIN_CHARS,
            MAX_CHARS,
            PASSWORD_CLOSED,
            FINISHED,
            LOGIN,
            RANK,
            RANK_COUNT,
            NONE_ABOVE,
            CONST_SUM,
            /// <summary>
            /// Has no array slot because ErrIdToIdx returns -1 for it, so the old readers drop its
            /// text. This is why the enum has 22 real ids but NumActiveErrIds is 21.
            /// </summary>
            SUBMIT_ONCE,
            MAXDIFF_UNIQUE,
            ACBC_PROHIBITED,
            ACBC_PRICE_ADJUSTMENT_WARNING,
            /// <summary>
            /// Enum value 18 but array slot 0, so array order and enum order differ.
            /// </summary>
            PAGE,
            SURVEY_PAUSED,
            BEST_WORST_CBC_SAME,
            REQUIRE_JAVASCRIPT
        }
        
        #endregion

        #region Constructors
        
        /// <summary>
        /// Only this constructor runs Initialize, which creates the format and print objects and
        /// fills every slot with its default text; Clone and GetTestClone depend on that.
        /// </summary>
        public CErrMsgManager() : base()
        {
            Initialize();
        }
        /// <summary>
        /// Does not call Initialize, so the properties and texts come only from the stream. Texts
        /// are keyed by array index as strings ("0", "1", ...), matching GetObjectData, and any
        /// slot beyond the stored count stays null.
        /// </summary>
        public CErrMsgManager(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            ErrorMsgFormat = (CFormattedText)info.GetValue("ErrorMsgFormat", typeof(CFormattedText));
            ErrorMsgPS = (CPrintSettings)info.GetValue("ErrorMsgPS", typeof(CPrintSettings));
            // The stored count is used instead of the constant, so it must not exceed 21 or the
            // array write goes out of range.
            int numActiveErrIds = info.GetInt32("NumActiveErrIds");
            for (int i = 0; i < numActiveErrIds; ++i)
                m_astrErrorMsgs[i] = info.GetString(i.ToString());
        }
        
        #endregion

        #region Member Variables
        
        /// <summary>
        /// One text per active id at the slot ErrIdToIdx gives it. The reference is readonly but
        /// the contents are replaced freely through the indexer and the loaders.
        /// </summary>
        private readonly string[] m_astrErrorMsgs = new string[NumActiveErrIds];
        /// <summary>
        /// Written first by Save; Load reads this version directly and treats 1 through 6 as
        /// conversions.
        /// </summary>
        private const int CurrentVersion = 7;
        /// <summary>
        /// Size of the message array and bound of every index loop; it must equal the number of
        /// slots ErrIdToIdx hands out (0 to 20).
        /// </summary>
        private const int NumActiveErrIds = 21;
        /// <summary>
        /// Its string form is the key of the conversion cache item that the version 1 to 5 readers
        /// add.
        /// </summary>
        private const int ErrorMsgOnPageAddedKey = 41;

        #endregion 

        #region IPrintStudy Implementation
        
        /// <summary>
        /// Compute the TreeViewNodes that are used to generate
        /// the checkbox list that determines what is printed.
        /// </summary>
        public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            // Only the TEXT print method contributes a node; for any other method the list is left
            // unchanged.
            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                // The node comes from ErrorMsgPS, and SetTreeViewNodes later hands the edited node
                // back to the same object.
                CCheckTreeViewNode oNode = ErrorMsgPS.GetCheckTreeViewNode();
                oNode.Name = "Error Messages";
                colTreeViewNodes.Add(oNode);
            }
        }
        
        /// <summary>
        /// Print the error messages settings out to a file.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            // Nothing is written unless the print checkbox is set or the caller forces output.
            if (!ErrorMsgPS.Checked && !bForce)
                return;
            oFile.Header2("Error Messages");
            // Prints in slot order, so "Page Error" comes first even though PAGE is late in the
            // enum.
            for (int i = 0; i < NumActiveErrIds; i++)
            {
                oFile.Label1(GetErrorName(i));
                oFile.WriteLine(m_astrErrorMsgs[i]);
            }
        }
        
        /// <summary>
        /// Sets the TreeViewNodes to match the checkbox
        /// list that determines what is printed.
        /// </summary>
        public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            bool bChange = false;

            // Must mirror GetTreeViewNodes: a node is consumed only for TEXT, because only then
            // was one added.
            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                // Takes and removes the front node, so callers must pass nodes in the order
                // GetTreeViewNodes added them and each consumer removes its own. An empty list
                // makes the ArrayList indexer throw.
                CCheckTreeViewNode oNode = (CCheckTreeViewNode)colTreeViewNodes[0];
                colTreeViewNodes.RemoveAt(0);
                if (ErrorMsgPS.SetCheckTreeViewNode(oNode)) bChange = true;
            }
            return bChange;
        }

        #endregion

        #region ITranslatable Implementation

        public void LoadFromLangFile(ILanguageFile oLangFile, System.Collections.Generic.Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            for (int i = 0; i < NumActiveErrIds; ++i)
            {
                // The translation id is prefix + "Error_" + the enum name. For example, with
                // prefix "S_" slot 1 becomes "S_Error_MISSING_ANS". The human label reads "Study
                // Settings - 'Missing Answer' Error Message - ".
                m_astrErrorMsgs[i] = GlobalMethods.ImportLanguage(strPrefix + "Error_" + IdxToErrId(i), m_astrErrorMsgs[i], strHrPrefix + "Study Settings - '" + GetErrorName(i) + "' Error Message - ", oLangFile, dictUnusedTransIds, oCallback);
            }
        }

        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            for (int i = 0; i < NumActiveErrIds; ++i)
            {
                // Uses the same id scheme as LoadFromLangFile, so the two must change together or
                // saved translations stop matching.
                oLangFile.AddTransUnit(strPrefix + "Error_" + IdxToErrId(i), m_astrErrorMsgs[i]);
            }
        }

        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            CQstItemFactory oFactory = new CQstItemFactory();
            CQstObject oItem = new CQstObject();
            oItem.QstType = "HTMLLine";
            // The format's post-format Qst form goes under its own key, separate from the
            // messages.
            oItem.AddItem("error_messages_format", ErrorMsgFormat.GetQstObjectPostFormat(oSymbolTables));

            CQstObject oMessages = new CQstObject();
            for (int i = 0; i < NumActiveErrIds; ++i)
            {
                // Each message is keyed by its Qst name; for example slot 0 is PAGE, which becomes
                // "page_error". Its text goes through ScriptMethods.ESTEP with the symbol tables
                // before it is wrapped as a string item.
                oMessages.AddItem(ErrIdToQstKey(IdxToErrId(i)), oFactory.GetNewString(ScriptMethods.ESTEP(this[i], oSymbolTables)));
            }
            oItem.AddItem("messages", oMessages);
            return oItem;
        }
        
        #endregion

        #region Serializable Implementation
        
        public override void Load(CStudyFile oStudyFile)
        {
            // The first line of the block is the version number, which decides how the rest is
            // parsed.
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> readMethod;
            bool bConvert = true;
            // Picks the reader for the version; every version other than CurrentVersion is flagged
            // for conversion.
            switch (lVersion)
            {
                case CurrentVersion:
                    readMethod = ReadStudyFileCurrentVersion;
                    bConvert = false;
                    break;
                case 6:
                    readMethod = ReadStudyFileVersion6;
                    break;
                case 5:
                    readMethod = ReadStudyFileVersion5;
                    break;
                case 4:
                    readMethod = ReadStudyFileVersion4;
                    break;
                case 3:
                    readMethod = ReadStudyFileVersion3;
                    break;
                case 2:
                    readMethod = ReadStudyFileVersion2;
                    break;
                case 1:
                    readMethod = ReadStudyFileVersion1;
                    break;
                default:
                    // Any unknown version, including one above 7, stops the load and reports the
                    // stream line.
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
            // The conversion prompt comes before any of the body is read, so a cancel leaves the
            // stream just past the version line.
            if (bConvert && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");
            readMethod(oStudyFile);
        }

        public override void Save(CStudyFile oStudyFile)
        {
            // Layout: version, format, print settings, count, then one id line and one text block
            // per message. The id is the enum number, not the slot, so PAGE is written as 18 in
            // the first pair.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            ErrorMsgFormat.Save(oStudyFile);
            ErrorMsgPS.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(NumActiveErrIds);
            for (int i = 0; i < NumActiveErrIds; ++i)
            {
                oStudyFile.Stream.WriteLine((int)IdxToErrId(i));
                oStudyFile.Stream.WriteTextBlock(m_astrErrorMsgs[i]);
            }
        }
        
        /// <summary>
        /// Implementation of the ISerializable interface. The error
        /// messages are saved in sequential order.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Texts are keyed by slot index, not enum id, so changing the slot mapping changes the
            // meaning of data serialized this way, unlike study files.
            info.AddValue("ErrorMsgFormat", ErrorMsgFormat);
            info.AddValue("ErrorMsgPS", ErrorMsgPS);
            info.AddValue("NumActiveErrIds", NumActiveErrIds);
            for (int i = 0; i < NumActiveErrIds; ++i)
                info.AddValue(i.ToString(), m_astrErrorMsgs[i]);
        }

        #endregion

        #region Load Methods for Old Versions

        void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            ErrorMsgFormat.Load(oStudyFile);
            ErrorMsgPS.Load(oStudyFile);
            // The count comes from the file and each text is placed by its id, so the pairs may
            // come in any order. Slots the file does not list keep whatever they held before the
            // call.
            int lNumErrors = oStudyFile.Stream.ReadLineInt32();
            for (int i = 0; i < lNumErrors; ++i)
            {
                // Each id read must be one ErrIdToIdx maps to a slot; for any other id it returns
                // -1.
                ErrorMessageId id = (ErrorMessageId)oStudyFile.Stream.ReadLineInt32();
                m_astrErrorMsgs[ErrIdToIdx(id)] = oStudyFile.Stream.ReadTextBlock();
            }
        }

        void ReadStudyFileVersion6(CStudyFile oStudyFile)
        {
            ErrorMsgFormat.Load(oStudyFile);
            ErrorMsgPS.Load(oStudyFile);
            // The count line is read only to advance the stream; a version 6 block is taken to
            // hold exactly 18 id and text pairs.
            oStudyFile.Stream.ReadLineInt32();
            for (int i = 0; i < 18; ++i)
            {
                ErrorMessageId id = (ErrorMessageId)oStudyFile.Stream.ReadLineInt32();
                m_astrErrorMsgs[ErrIdToIdx(id)] = oStudyFile.Stream.ReadTextBlock();
            }
        }

        void ReadStudyFileVersion5(CStudyFile oStudyFile)
        {
            ErrorMsgFormat.Load(oStudyFile);
            ErrorMsgPS.Load(oStudyFile);

            // Version 5 stores texts in enum order, so i is the enum number. At i = 14
            // (SUBMIT_ONCE) the slot is -1 and the text is dropped, while i = 17 lands in slot 17.
            // Texts for PAGE, SURVEY_PAUSED, BEST_WORST_CBC_SAME and REQUIRE_JAVASCRIPT are not in
            // these files.
            for (int i = 0; i <= 17; ++i)
            {
                string strMsg = oStudyFile.Stream.ReadTextBlock();
                int iIdx = ErrIdToIdx((ErrorMessageId)i);
                if (iIdx != -1) m_astrErrorMsgs[iIdx] = strMsg;
                // Each message carries its own print settings in this format; they are loaded only
                // to move the stream past them and then discarded.
                CPrintSettings oPS = new CPrintSettings();
                oPS.Load(oStudyFile);
            }
            // Records a conversion note and a cache item under the ErrorMsgOnPageAddedKey string;
            // the item's value is null.
            oStudyFile.AddConversionNote(StudyConversionStrings.STR_ERROR_MESSAGES_ON_PAGE);
            oStudyFile.AddConversionCacheItem(ErrorMsgOnPageAddedKey.ToString(), null);
        }

        void ReadStudyFileVersion4(CStudyFile oStudyFile)
        {
            ErrorMsgFormat.Load(oStudyFile);
            ErrorMsgPS.Load(oStudyFile);

            // Version 4 holds enum values 0 to 16, so the ACBC price adjustment text is also
            // absent.
            for (int i = 0; i <= 16; ++i)
            {
                string strMsg = oStudyFile.Stream.ReadTextBlock();
                int iIdx = ErrIdToIdx((ErrorMessageId)i);
                if (iIdx != -1) m_astrErrorMsgs[iIdx] = strMsg;
                CPrintSettings oPS = new CPrintSettings();
                oPS.Load(oStudyFile);
            }
            oStudyFile.AddConversionNote(StudyConversionStrings.STR_ERROR_MESSAGES_ON_PAGE);
            oStudyFile.AddConversionCacheItem(ErrorMsgOnPageAddedKey.ToString(), null);
        }

        void ReadStudyFileVersion3(CStudyFile oStudyFile)
        {
            ErrorMsgFormat.Load(oStudyFile);
            ErrorMsgPS.Load(oStudyFile);

            // Version 3 holds enum values 0 to 15 and has the same per-message print settings as
            // versions 4 and 5.
            for (int i = 0; i <= 15; ++i)
            {
                string strMsg = oStudyFile.Stream.ReadTextBlock();
                int iIdx = ErrIdToIdx((ErrorMessageId)i);
                if (iIdx != -1) m_astrErrorMsgs[iIdx] = strMsg;
                CPrintSettings oPS = new CPrintSettings();
                oPS.Load(oStudyFile);
            }
            oStudyFile.AddConversionNote(StudyConversionStrings.STR_ERROR_MESSAGES_ON_PAGE);
            oStudyFile.AddConversionCacheItem(ErrorMsgOnPageAddedKey.ToString(), null);
        }

        void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            // Version 2 has no ErrorMsgPS and no per-message print settings, so ErrorMsgPS keeps
            // the object it held before the call.
            ErrorMsgFormat.Load(oStudyFile);

            for (int i = 0; i <= 15; ++i)
            {
                string strMsg = oStudyFile.Stream.ReadTextBlock();
                int iIdx = ErrIdToIdx((ErrorMessageId)i);
                if (iIdx != -1) m_astrErrorMsgs[iIdx] = strMsg;
            }
            oStudyFile.AddConversionNote(StudyConversionStrings.STR_ERROR_MESSAGES_ON_PAGE);
            oStudyFile.AddConversionCacheItem(ErrorMsgOnPageAddedKey.ToString(), null);
        }

        void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            ErrorMsgFormat.Load(oStudyFile);

            // Version 1 holds enum values 0 to 14; the last of these is SUBMIT_ONCE, whose text is
            // dropped.
            for (int i = 0; i <= 14; ++i)
            {
                string strMsg = oStudyFile.Stream.ReadTextBlock();
                int iIdx = ErrIdToIdx((ErrorMessageId)i);
                if (iIdx != -1) m_astrErrorMsgs[iIdx] = strMsg;
            }
            oStudyFile.AddConversionNote(StudyConversionStrings.STR_ERROR_MESSAGES_ON_PAGE);
            oStudyFile.AddConversionCacheItem(ErrorMsgOnPageAddedKey.ToString(), null);
        }
        
        #endregion

        #region Verify Methods

        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
        {
            for (int i = 0; i < NumActiveErrIds; ++i)
            {
                // Each message's embedded script is checked against the symbol tables, and any
                // result is labelled with the message's display name.
                ScriptMethods.VerifyScriptInText(m_astrErrorMsgs[i], oSymbolTables, oResults, "Study Settings - '" + GetErrorName(i) + "' Error Message - ");
            }
        }
        
        #endregion

        #region Error Message Manager Operations

        /// <summary>
        /// Access to the total number of error messages.
        /// </summary>
        public int Count
        {
            get {
                // A fixed count of slots, so valid indexer and GetErrorName arguments run from 0
                // to Count - 1.
                return NumActiveErrIds;
            }
        }

        public CFormattedText ErrorMsgFormat { get; set; }
        
        public CPrintSettings ErrorMsgPS { get; set; }
        
        /// <summary>
        /// Get the name of an error message. Useful for looping.
        /// </summary>
        public string GetErrorName(int lIdx)
        {
            // Converts slot to id first, so the name follows the slot mapping. An index outside 0
            // to 20 becomes UNDEFINED and yields "".
            ErrorMessageId enumId = IdxToErrId(lIdx);
            switch (enumId)
            {
                case ErrorMessageId.MISSING_ANS:
                    return "Missing Answer";
                case ErrorMessageId.MIN_CHECK:
                    return "Minimum Checks";
                case ErrorMessageId.MAX_CHECK:
                    return "Maximum Checks";
                case ErrorMessageId.RANGE_NUM:
                    return "Out of Range (Numeric)";
                case ErrorMessageId.INVALID_NUM:
                    return "Invalid Input (Numeric)";
                case ErrorMessageId.MIN_CHARS:
                    return "Minimum Characters";
                case ErrorMessageId.MAX_CHARS:
                    return "Maximum Characters";
                case ErrorMessageId.PASSWORD_CLOSED:
                    return "Password Closed";
                case ErrorMessageId.FINISHED:
                    return "Finished";
                case ErrorMessageId.LOGIN:
                    return "Invalid Login";
                case ErrorMessageId.RANK:
                    return "Rank";
                case ErrorMessageId.RANK_COUNT:
                    return "Rank Count";
                case ErrorMessageId.NONE_ABOVE:
                    return "None of the Above";
                case ErrorMessageId.CONST_SUM:
                    return "Constant Sum";
                case ErrorMessageId.SUBMIT_ONCE:
                    return "Submit Only Once";
                case ErrorMessageId.MAXDIFF_UNIQUE:
                    return "MaxDiff Unique Answers";
                case ErrorMessageId.ACBC_PROHIBITED:
                    return "ACBC Prohibited";
                case ErrorMessageId.ACBC_PRICE_ADJUSTMENT_WARNING:
                    return "ACBC Price Adjustment Warning";
                case ErrorMessageId.PAGE:
                    return "Page Error";
                case ErrorMessageId.SURVEY_PAUSED:
                    return "Survey Paused";
                case ErrorMessageId.BEST_WORST_CBC_SAME:
                    return "CBC Best-Worst Unique Answers";
                case ErrorMessageId.REQUIRE_JAVASCRIPT:
                    return "Require JavaScript";
                default:
                    return "";
            }
        }
        
        /// <summary>
        /// Allows index-based access to the error messages
        /// properties. Max index is determined by NumActiveErrIds.
        /// </summary>
        public string this[int lIndex]
        {
            get
            {
                // Indexes the array directly with no id conversion; an index outside 0 to 20
                // throws.
                return m_astrErrorMsgs[lIndex];
            }
            set
            {
                m_astrErrorMsgs[lIndex] = value;
            }
        }

        #endregion

        #region Cloneable Implementation

        public override CErrMsgManager Clone()
        {
            // The new instance runs Initialize, and its default format, print settings and texts
            // are then overwritten below.
            CErrMsgManager oClone = new CErrMsgManager();
            oClone.ErrorMsgFormat = ErrorMsgFormat.Clone();
            oClone.ErrorMsgPS = ErrorMsgPS.Clone();
            for (int i = 0; i < NumActiveErrIds; ++i)
            {
                // Strings are immutable, so copying references gives the clone independent texts.
                oClone[i] = m_astrErrorMsgs[i];
            }
            return oClone;
        }
        
        /// <summary>
        /// Get a copy of the object suitable for the Test interview.
        /// </summary>
        public CErrMsgManager GetTestClone()
        {
            // Returns a fresh instance with default texts and format, not this instance's edited
            // values.
            return new CErrMsgManager();
        }
        
        /// <summary>
        /// Get a copy of the object suitable for the preview window.
        /// </summary>
        public CErrMsgManager GetPreviewClone()
        {
            // Keeps cloned format and print settings but blanks every text.
            CErrMsgManager oClone = Clone();

            for (int i = 0; i < NumActiveErrIds; ++i)
            {
                oClone[i] = ""; 
            }
            return oClone;
        }

        #endregion

        #region Translatable File Support
        
        /// <summary>
        /// Returns whether the index-based error message allows HTML
        /// </summary>
        public bool UsesHtml(int iIdx)
        {
            ErrorMessageId eId = IdxToErrId(iIdx);
            switch(eId)
            {
                // The ACBC price adjustment warning is the only message marked as not allowing
                // HTML; every other slot, and any out-of-range index, returns true.
                case ErrorMessageId.ACBC_PRICE_ADJUSTMENT_WARNING: 
                    return false;
                default:
                    return true;
            }
        }
        
        private static string ErrIdToQstKey(ErrorMessageId enumErrId)
        {
            // SUBMIT_ONCE and UNDEFINED have no case and fall to "", which is harmless because no
            // slot maps to them.
            switch (enumErrId)
            {
                case ErrorMessageId.MISSING_ANS:
                    return "missing";
                case ErrorMessageId.MIN_CHECK:
                    return "chk_min";
                case ErrorMessageId.MAX_CHECK:
                    return "chk_max";
                case ErrorMessageId.RANGE_NUM:
                    return "num_range";
                case ErrorMessageId.INVALID_NUM:
                    return "not_numeric";
                case ErrorMessageId.MIN_CHARS:
                    return "chr_min";
                case ErrorMessageId.MAX_CHARS:
                    return "chr_max";
                case ErrorMessageId.PASSWORD_CLOSED:
                    return "password_closed";
                case ErrorMessageId.FINISHED:
                    return "finished";
                case ErrorMessageId.LOGIN:
                    return "invalid_pass";
                case ErrorMessageId.RANK:
                    return "rank_unique";
                case ErrorMessageId.RANK_COUNT:
                    return "rank_count";
                case ErrorMessageId.NONE_ABOVE:
                    return "none_above";
                case ErrorMessageId.CONST_SUM:
                    return "cons_sum";
                case ErrorMessageId.MAXDIFF_UNIQUE:
                    return "maxdiff_unique";
                case ErrorMessageId.ACBC_PROHIBITED:
                    return "acbc_prohibited";
                case ErrorMessageId.ACBC_PRICE_ADJUSTMENT_WARNING:
                    return "acbc_cond_price";
                case ErrorMessageId.PAGE:
                    return "page_error";
                case ErrorMessageId.SURVEY_PAUSED:
                    return "survey_paused";
                case ErrorMessageId.BEST_WORST_CBC_SAME:
                    return "cbc_unique";
                case ErrorMessageId.REQUIRE_JAVASCRIPT:
                    return "javascript_required";
                default:
                    return "";
            }
        }
        
        /// <summary>
        /// Conversion between error messages id and the array index.
        /// </summary>
        static int ErrIdToIdx(ErrorMessageId enumId)
        {
            // Starts at -1, so SUBMIT_ONCE and UNDEFINED (which has no case) both report no slot;
            // callers indexing the array must avoid or skip -1.
            int lIdx = -1;

            // Do these items fall in the active script error ids?
            switch (enumId)
            {
                // PAGE takes slot 0, while the other ids follow enum order with SUBMIT_ONCE left
                // out, shifting everything after it.
                case ErrorMessageId.PAGE:
                    lIdx = 0;
                    break;
                case ErrorMessageId.MISSING_ANS:
                    lIdx = 1;
                    break;
                case ErrorMessageId.MIN_CHECK:
                    lIdx = 2;
                    break;
                case ErrorMessageId.MAX_CHECK:
                    lIdx = 3;
                    break;
                case ErrorMessageId.RANGE_NUM:
                    lIdx = 4;
                    break;
                case ErrorMessageId.INVALID_NUM:
                    lIdx = 5;
                    break;
                case ErrorMessageId.MIN_CHARS:
                    lIdx = 6;
                    break;
                case ErrorMessageId.MAX_CHARS:
                    lIdx = 7;
                    break;
                case ErrorMessageId.PASSWORD_CLOSED:
                    lIdx = 8;
                    break;
                case ErrorMessageId.FINISHED:
                    lIdx = 9;
                    break;
                case ErrorMessageId.LOGIN:
                    lIdx = 10;
                    break;
                case ErrorMessageId.RANK:
                    lIdx = 11;
                    break;
                case ErrorMessageId.RANK_COUNT:
                    lIdx = 12;
                    break;
                case ErrorMessageId.NONE_ABOVE:
                    lIdx = 13;
                    break;
                case ErrorMessageId.CONST_SUM:
                    lIdx = 14;
                    break;
                case ErrorMessageId.SUBMIT_ONCE:
                    lIdx = -1;  
                    break;
                case ErrorMessageId.MAXDIFF_UNIQUE:
                    lIdx = 15;
                    break;
                case ErrorMessageId.ACBC_PROHIBITED:
                    lIdx = 16;
                    break;
                case ErrorMessageId.ACBC_PRICE_ADJUSTMENT_WARNING:
                    lIdx = 17;
                    break;
                case ErrorMessageId.SURVEY_PAUSED:
                    lIdx = 18;
                    break;
                case ErrorMessageId.BEST_WORST_CBC_SAME:
                    lIdx = 19;
                    break;
                case ErrorMessageId.REQUIRE_JAVASCRIPT:
                    lIdx = 20;
                    break;
            }
            return lIdx;
        }
        
        /// <summary>
        /// Conversion between the array index and the error messages id.
        /// </summary>
        static ErrorMessageId IdxToErrId(int lIdx)
        {
            // Exact inverse of ErrIdToIdx for 0 to 20; any other index gives UNDEFINED.
            ErrorMessageId enumId = ErrorMessageId.UNDEFINED;

            // Do these items fall in the active script error ids?
            switch (lIdx)
            {
                case 0:
                    enumId = ErrorMessageId.PAGE;
                    break;
                case 1:
                    enumId = ErrorMessageId.MISSING_ANS;
                    break;
                case 2:
                    enumId = ErrorMessageId.MIN_CHECK;
                    break;
                case 3:
                    enumId = ErrorMessageId.MAX_CHECK;
                    break;
                case 4:
                    enumId = ErrorMessageId.RANGE_NUM;
                    break;
                case 5:
                    enumId = ErrorMessageId.INVALID_NUM;
                    break;
                case 6:
                    enumId = ErrorMessageId.MIN_CHARS;
                    break;
                case 7:
                    enumId = ErrorMessageId.MAX_CHARS;
                    break;
                case 8:
                    enumId = ErrorMessageId.PASSWORD_CLOSED;
                    break;
                case 9:
                    enumId = ErrorMessageId.FINISHED;
                    break;
                case 10:
                    enumId = ErrorMessageId.LOGIN;
                    break;
                case 11:
                    enumId = ErrorMessageId.RANK;
                    break;
                case 12:
                    enumId = ErrorMessageId.RANK_COUNT;
                    break;
                case 13:
                    enumId = ErrorMessageId.NONE_ABOVE;
                    break;
                case 14:
                    enumId = ErrorMessageId.CONST_SUM;
                    break;
                case 15:
                    enumId = ErrorMessageId.MAXDIFF_UNIQUE;
                    break;
                case 16:
                    enumId = ErrorMessageId.ACBC_PROHIBITED;
                    break;
                case 17:
                    enumId = ErrorMessageId.ACBC_PRICE_ADJUSTMENT_WARNING;
                    break;
                case 18:
                    enumId = ErrorMessageId.SURVEY_PAUSED;
                    break;
                case 19:
                    enumId = ErrorMessageId.BEST_WORST_CBC_SAME;
                    break;
                case 20:
                    enumId = ErrorMessageId.REQUIRE_JAVASCRIPT;
                    break;
            }
            return enumId;
        }

        #endregion

        #region Initialization

        void Initialize()
        {
            ErrorMsgPS = new CPrintSettings();
            ErrorMsgFormat = new CFormattedText();
            // Each default is placed through ErrIdToIdx, so it lands in the right slot whatever
            // the mapping. Text inside [% %] is script, checked by StudyVerify.
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.MISSING_ANS)] = "A response is required.  [%ErrText()%]";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.MIN_CHECK)] = "The minimum number of checks is [%ErrMin()%].  [%ErrText()%]";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.MAX_CHECK)] = "The maximum number of checks is [%ErrMax()%].  [%ErrText()%]";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.RANGE_NUM)] = "The response must be between [%ErrMin()%] and [%ErrMax()%].  [%ErrText()%]";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.INVALID_NUM)] = "The response must be a number.  [%ErrText()%]";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.MIN_CHARS)] = "The response must contain at least [%ErrMin()%] characters.  [%ErrText()%]";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.MAX_CHARS)] = "The response cannot contain more than [%ErrMax()%] characters.  [%ErrText()%]";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.PASSWORD_CLOSED)] = "No additional interviewing permitted using this login.";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.FINISHED)] = "Your survey has already been submitted.  Thank you.";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.LOGIN)] = "Invalid login.  Access denied.";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.RANK)] = "Each response needs to be unique.  [%ErrText()%]";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.RANK_COUNT)] = "Please rank [%ErrTotal()%] items.  [%ErrText()%]";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.NONE_ABOVE)] = "\"None of the Above\" and another option cannot both be selected.  [%ErrText()%]";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.CONST_SUM)] = "The responses need to sum to [%ErrTotal()%]. Their current sum is [%ErrCurSum()%].  [%ErrText()%]";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.MAXDIFF_UNIQUE)] = "The same item cannot be selected twice.  [%ErrText()%]";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.ACBC_PROHIBITED)] = "You've chosen some features that together are not feasible. The prohibited combinations are highlighted. Please reconsider.  [%ErrText()%]";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.ACBC_PRICE_ADJUSTMENT_WARNING)] = "The price has changed on one or more of the items that you selected. Please review the price.";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.PAGE)] = "An error has occurred on this page.  Please fix this error and try again.";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.SURVEY_PAUSED)] = "The survey is currently being updated.  Please try again in a few seconds.";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.BEST_WORST_CBC_SAME)] = "Product cannot be chosen as both Best and Worst";
            m_astrErrorMsgs[ErrIdToIdx(ErrorMessageId.REQUIRE_JAVASCRIPT)] = "This survey requires a JavaScript-enabled browser. Please enable JavaScript for your browser and then enter the survey again.";
        }

        #endregion
    }
}
