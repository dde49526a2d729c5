/*
 * Stores conditional text keyed by combinations of levels across a chosen set of attributes. The
 * data sits in parallel arrays of level tuples, text rows and questionnaire offsets, and is turned
 * into questionnaire items, study-file records and translation units. Lookups scan the tuple array
 * linearly, and setting text adds, replaces or removes a row depending on whether the tuple exists
 * and whether the text is blank. An odometer-style iterator, started by InitializeTextIterator and
 * advanced by GetNextText, walks every level combination, and the Qst builders reset it each time
 * they run. The Handle methods renumber attribute and level references so stored rows stay aligned
 * after edits elsewhere in the study.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Rows exist only for tuples that have non-blank text, and combinations without a row read
	/// back as empty text with offset 0. Stored tuple values are one higher than the level indices
	/// passed to the level Handle methods. A value of 0 is what the Qst builders treat as an
	/// uninitialized or hidden position.
	/// </summary>
	[Serializable()]
    public class CCondRelTable : ITranslatable, IPersistant, ICloneable<CCondRelTable>, ICloneable, ISerializable
	{
        #region Private Member Vars

        /// <summary>
        /// Version number written first by Save; Load rejects any other value.
        /// </summary>
        private const int CurrentVersion = 1;

		/// <summary>
		/// Parallel row arrays indexed 0..m_lNumTextRows-1. When the table has no rows they still
		/// hold one placeholder slot, so their length is not the row count, and the loops here are
		/// bounded by m_lNumTextRows instead.
		/// </summary>
		private CTuple[] m_aoTuples;
        private string[] m_astrTextRows;
        /// <summary>
        /// Qst offset for each row, set only through SetConditionalTextQstOffset; offsets are
        /// neither saved by Save nor copied by Clone.
        /// </summary>
        private int[] m_alQstOffsets;
        /// <summary>
        /// Number of real rows; it can be 0 while the arrays have length 1.
        /// </summary>
        private int m_lNumTextRows;

        /// <summary>
        /// Study attribute index for each table position: position i of every tuple holds a level
        /// for attribute m_alAtts[i]. The default constructor gives it one slot while
        /// AttributeCount is 0.
        /// </summary>
        private int[] m_alAtts;

        //Level counts, but must include the uninitialized value -1 so that the last level has level index 0
        private int[] m_alIteratorMaxLevels;
        /// <summary>
        /// Current odometer reading. It is not serialized, so InitializeTextIterator must run
        /// before GetNextText on any new or deserialized instance.
        /// </summary>
        private int[] m_alIteratorCurLevels;

        #endregion Private Member Vars

        #region Attributes
        
        /// <summary>
        /// Gets the number of attributes (and thus the tuple length)
        /// </summary>
        public int AttributeCount { get; private set; }

        /// <summary>
        /// Returns the attribute index of the attribute in position lIndex
        /// </summary>
        public int GetAttributeIndex(int lIndex)
        {
            // lIndex is a table position (0..AttributeCount-1), not a study attribute index;
            // FindAttPosition does the reverse mapping.
            return m_alAtts[lIndex];
        }

        /// <summary>
        /// Gets the conditional text at a specific tuple index
        /// </summary>
        /// <param name="oTuple">A tuple object specifying the row to retrieve</param>
        /// <returns>The requested text</returns>
        public string GetConditionalText(CTuple oTuple)
        {
            // A linear scan; a tuple with no row yields an empty string instead of an error.
            int lIndex = GetTuplesRowIndex(oTuple);
            if (lIndex <= -1)
                return "";
            else
                return m_astrTextRows[lIndex];
        }

        /// <summary>
        /// Sets the conditional text at a specific tuple index.
        /// </summary>
        /// <param name="oTuple">A tuple object specifying the row to modify</param>
        /// <param name="value">The text to put at the specified row</param>
        public void SetConditionalText(CTuple oTuple, string value)
        {
            // Four cases by existence and blankness: missing and non-blank adds a row, present and
            // blank deletes it, present and non-blank replaces the text, missing and blank does
            // nothing. Trim is called on value, so value must not be null; the text itself is
            // stored untrimmed.
            int lIndex = GetTuplesRowIndex(oTuple);
            if (lIndex == -1 && value.Trim() != "")
            {
                AddNewTupleAndTextRow(oTuple, value);
            }
            else if (lIndex > -1 && value.Trim() == "")
            {
                RemoveTupleAndTextRow(lIndex);
            }
            else if (lIndex > -1 && value.Trim() != "")
            {
                m_astrTextRows[lIndex] = value;
            }
        }

        /// <summary>
        /// Gets the Qst Offset of the text at a specific tuple index
        /// </summary>
        /// <param name="oTuple">A tuple object specifying the row to retrieve</param>
        /// <returns>The requested offset</returns>
        public int GetConditionalTextQstOffset(CTuple oTuple)
        {
            // A missing tuple reports offset 0, the same value a row has before any offset is set.
            int lIndex = GetTuplesRowIndex(oTuple);
            if (lIndex <= -1)
                return 0;
            else
                return m_alQstOffsets[lIndex];
        }

        /// <summary>
        /// Sets the conditional text Qst Offset at a specific tuple index.  The tuple index must already exist.
        /// </summary>
        /// <param name="oTuple">A tuple object specifying the row to modify</param>
        /// <param name="value">The offset to put at the specified row</param>
        public void SetConditionalTextQstOffset(CTuple oTuple, int value)
        {
            // Silently ignored when no row matches, so an offset can only be attached after
            // SetConditionalText has created the row.
            int lIndex = GetTuplesRowIndex(oTuple);
            if (lIndex > -1)
                m_alQstOffsets[lIndex] = value;
        }

        #endregion Attributes

        #region Methods

        /// <summary>
        /// Gets the QstObject representation of this conditional relationship table
        /// </summary>
        public IQstItem GetQstObject(int lPosition, CLongArray oLevelCounts, IExercise oExercise, CAttributeListManager oAttributeListManager)
        {
            // CBC Alt spec
            CQstItemFactory oQstItemFactory = new CQstItemFactory();
            // Builds a relationship object with three entries: the 1-based attribute indices, the
            // caller's position, and one offset per level combination the filter keeps, in the
            // iterator's order.
            CQstObject oRelationshipList = new CQstObject() { QstType = "relationship" };

            //attributes
            CQstItemList attributes = new CQstItemList();
            for (int i = 0; i < AttributeCount; i++)
            {
                // Study attribute indices are written 1-based.
                attributes.AddItem(oQstItemFactory.GetNewLong(m_alAtts[i] + 1));
            }
            oRelationshipList.AddItem("attributes", attributes);

            oRelationshipList.AddItem("position", oQstItemFactory.GetNewLong(lPosition));

            //offsets
            CQstItemList oOffsets = new CQstItemList();

            CTuple oTuple;
            string strCondText;
            // Resets the shared iterator, so any iteration a caller had in progress is lost.
            InitializeTextIterator(oLevelCounts);
            // Every combination from the odometer is visited once, including those with no text
            // row, which contribute offset 0. Example: level counts 2 and 3 yield (2+1)*(3+1)=12
            // combinations.
            while (GetNextText(out oTuple, out strCondText))
            {
                        // Positions whose value is 0 are the only ones the filter below examines,
                        // so a tuple with no zero is always kept.
                        HashSet<int> uninitializedOrHidden = new HashSet<int>();

                        for (int i = 0; i < oTuple.Count; i++)
                        {
                            if (oTuple[i] == 0)
                            {
                                uninitializedOrHidden.Add(i);
                            }
                        }
                bool bAdd;

                bAdd = true;
                // A zero position drops the tuple unless its attribute qualifies. With a list
                // manager, the attribute must be involved in alt spec. For CBC exercises,
                // partial-profile designs need it inside the partial-profile range, alt-specific
                // designs need it involved in alt spec, undefined designs drop it, and other
                // designs keep it. CVA exercises drop it, and other exercise types keep it. The
                // loop stops at the first failing position.
                for (int i = 0; bAdd && i < m_alAtts.Length; i++)
                {
                    if (uninitializedOrHidden.Contains(i))
                    {
                        //iah-this ensures that if an att contains a altSpec attribute, then it is left out for non altSpec attributes.
                        if (oAttributeListManager != null)
                        {
                            if (!oAttributeListManager.IsInvolvedInAltSpec(GetAttributeIndex(i)))
                            {
                                bAdd = false;
                            }
                        }
                        else if (oExercise.AnalysisType == EExerciseType.Enum.CBC)
                        {
                            // The cast depends on AnalysisType CBC coming only from a
                            // CCbcExercise. oExercise is dereferenced whenever a zero position
                            // exists and no list manager is given.
                            CCbcExercise cbcExercise = (CCbcExercise)oExercise;

                            if (cbcExercise.DesignType == ECbcDesignType.Enum.PARTIAL_PROFILE
                                && !IsCBCPartialProfileAttribute(cbcExercise.DesignType == ECbcDesignType.Enum.PARTIAL_PROFILE, cbcExercise.CBCDesignParams.PartialProfileFirstAtt, cbcExercise.CBCDesignParams.PartialProfileLastAtt, GetAttributeIndex(i)))
                            {
                                bAdd = false;
                            }
                            if (cbcExercise.DesignType == ECbcDesignType.Enum.ALT_SPECIFIC &&
                                !cbcExercise.AttManager.ProhibitionManager.IsInvolvedInAltSpec(GetAttributeIndex(i)))
                            {
                                bAdd = false;
                            }
                            if (cbcExercise.DesignType == ECbcDesignType.Enum.UNDEFINED)
                            {
                                bAdd = false;
                            }
                        }
                        else if (oExercise is CCvaExercise)
                        {
                            bAdd = false;
                        }
                    }
                }

                if (bAdd)
                {
                    // GetConditionalTextQstOffset returns 0 for combinations without a text row.
                    oOffsets.AddItem(oQstItemFactory.GetNewOffset(GetConditionalTextQstOffset(oTuple)));
                }
            }
            oRelationshipList.AddItem("offsets", oOffsets);

            return oRelationshipList;
        }

        /// <summary>
        /// Returns the same list GetQstObject stores under "attributes", as a standalone item.
        /// </summary>
        public IQstItem GetQstObjectAttributes()
        {
            CQstItemFactory oQstItemFactory = new CQstItemFactory();

            CQstItemList oAttributeList = new CQstItemList();

            for (int i = 0; i < AttributeCount; i++)
            {
                oAttributeList.AddItem(oQstItemFactory.GetNewLong(m_alAtts[i] + 1));
            }

            return oAttributeList;
        }

        /// <summary>
        /// Produces only the offsets list of GetQstObject, using the same iterator walk and
        /// zero-position filter. The difference is that the CBC branch is chosen by the runtime
        /// type of oExercise rather than by AnalysisType, so a null or other-typed exercise keeps
        /// the tuple.
        /// </summary>
        public IQstItem GetQstObjectOffsets(CLongArray oLevelCounts, IExercise oExercise, CAttributeListManager oAttributeListManager)
        {
            CQstItemFactory oQstItemFactory = new CQstItemFactory();
            CQstItemList oOffsets = new CQstItemList();

            CTuple oTuple;
            string strCondText;
            InitializeTextIterator(oLevelCounts);
            while (GetNextText(out oTuple, out strCondText))
            {
                HashSet<int> uninitializedOrHidden = new HashSet<int>();

                for (int i = 0; i < oTuple.Count; i++)
                {
                    if (oTuple[i] == 0)
                    {
                        uninitializedOrHidden.Add(i);
                    }
                }
                bool bAdd;

                bAdd = true;
                for (int i = 0; bAdd && i < m_alAtts.Length; i++)
                {
                    if (uninitializedOrHidden.Contains(i))
                    {
                        if (oAttributeListManager != null)
                        {
                            if (!oAttributeListManager.IsInvolvedInAltSpec(GetAttributeIndex(i)))
                            {
                                bAdd = false;
                            }
                        }
                        else
                        {
                            if (oExercise is CCbcExercise)
                            {
                                CCbcExercise cbcExercise = oExercise as CCbcExercise;
                                if (cbcExercise.DesignType == ECbcDesignType.Enum.PARTIAL_PROFILE
                                    && !IsCBCPartialProfileAttribute(cbcExercise.DesignType == ECbcDesignType.Enum.PARTIAL_PROFILE, cbcExercise.CBCDesignParams.PartialProfileFirstAtt, cbcExercise.CBCDesignParams.PartialProfileLastAtt, GetAttributeIndex(i)))
                                {
                                    bAdd = false;
                                }
                                if (cbcExercise.DesignType == ECbcDesignType.Enum.ALT_SPECIFIC &&
                                    !cbcExercise.AttManager.ProhibitionManager.IsInvolvedInAltSpec(GetAttributeIndex(i)))
                                {
                                    bAdd = false;
                                }
                                if (cbcExercise.DesignType == ECbcDesignType.Enum.UNDEFINED)
                                {
                                    bAdd = false;
                                }
                            }
                            else if (oExercise is CCvaExercise)
                            {
                                bAdd = false;
                            }
                        }
                    }
                }

                if (bAdd)
                {
                    oOffsets.AddItem(oQstItemFactory.GetNewOffset(GetConditionalTextQstOffset(oTuple)));
                }

            }

            return oOffsets;
        }

        #endregion Methods

        #region IPersistantMethods

        public void Load(CStudyFile oStudyFile)
        {
            // Reads the version line and dispatches to the matching reader; any other version
            // throws with the stream's current line number.
            int lFileVersion = oStudyFile.Stream.ReadLineInt32();

            Action<CStudyFile> InvokeReadMethod = null;
            bool bConvert = true;

            if (lFileVersion == CurrentVersion)
            {
                InvokeReadMethod = ReadStudyFileCurrentVersion;
                bConvert = false;
            }
            else
            {
                throw new Exception(
                    string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (bConvert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            InvokeReadMethod(oStudyFile);
        }

        public void Save(CStudyFile oStudyFile)
        {
            // Layout: version, attribute count, one line per attribute index, row count, then for
            // each row its AttributeCount level values followed by the text block. Qst offsets are
            // not written.
            oStudyFile.Stream.WriteLine(CurrentVersion);

            oStudyFile.Stream.WriteLine(AttributeCount);
            for (int i = 0; i < AttributeCount; i++)
            {
                oStudyFile.Stream.WriteLine(m_alAtts[i]);
            }

            oStudyFile.Stream.WriteLine(m_lNumTextRows);
            for (int i = 0; i < m_lNumTextRows; i++)
            {
                for (int j = 0; j < AttributeCount; j++)
                {
                    oStudyFile.Stream.WriteLine(m_aoTuples[i][j]);
                }

                oStudyFile.Stream.WriteTextBlock(m_astrTextRows[i]);
            }
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // Mirrors Save's layout. With zero rows it restores the one-slot placeholder arrays,
            // and every loaded offset starts at 0.
            AttributeCount = oStudyFile.Stream.ReadLineInt32();
            m_alAtts = new int[AttributeCount];
            for (int i = 0; i < AttributeCount; i++)
            {
                m_alAtts[i] = oStudyFile.Stream.ReadLineInt32();
            }

            m_lNumTextRows = oStudyFile.Stream.ReadLineInt32();
            if (m_lNumTextRows > 0)
            {
                m_aoTuples = new CTuple[m_lNumTextRows];
                m_astrTextRows = new string[m_lNumTextRows];
                m_alQstOffsets = new int[m_lNumTextRows];
                for (int i = 0; i < m_lNumTextRows; i++)
                {
                    m_aoTuples[i] = new CTuple();
                    m_aoTuples[i].Initialize(AttributeCount);
                    for (int j = 0; j < AttributeCount; j++)
                    {
                        m_aoTuples[i][j] = oStudyFile.Stream.ReadLineInt32();
                    }

                    m_astrTextRows[i] = oStudyFile.Stream.ReadTextBlock();
                }
            }
            else
            {
                m_aoTuples = new CTuple[1];
                m_astrTextRows = new string[1] { "" };
                m_alQstOffsets = new int[1];
            }
        }

        #endregion IPersistantMethods

        #region IVerificationMethods

        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            // Checks the script in every text row, prefixing each result with that row's attribute
            // and level description.
            for (int i = 0; i < m_lNumTextRows; i++)
            {
                ScriptMethods.VerifyScriptInText(m_astrTextRows[i], oSymbolTables, oResults, strPrefix + CreateStudyVerifyPrefix(i));
            }
        }

        private string CreateStudyVerifyPrefix(int lRowIdx)
        {
            CTuple oTuple = m_aoTuples[lRowIdx];

            StringBuilder strPrefix = new StringBuilder();
            for (int i = 0; i < AttributeCount; i++)
            {
                // Both numbers are printed one higher than stored. Example: attributes [2,5] with
                // tuple [1,3] give "Attribute 3 Level 2 Attribute 6 Level 4 - ".
                strPrefix.Append("Attribute " + (m_alAtts[i] + 1).ToString() + " Level " + (oTuple[i] + 1).ToString() + " ");
            }
            strPrefix.Append("- ");

            return strPrefix.ToString();
        }

        #endregion IVerificationMethods

        #region ITranslatableMethods

        public void LoadFromLangFile(ILanguageFile oLangFile,
            Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback,
            string strPrefix, string strHrPrefix)
        {
            // Rebuilds the same key SaveToLangFile writes and replaces the row's text with the
            // imported value. The key ends with the row number, so the rows must be in the order
            // they had when the file was saved.
            for (int i = 0; i < m_lNumTextRows; i++)
            {
                CTuple oTuple = m_aoTuples[i];
                StringBuilder nameExtension = new StringBuilder();
                for (int j = 0; j < AttributeCount; j++)
                {
                    // Example: attributes [2,5], tuple [1,3] and row 0 give the key strPrefix +
                    // "Att3_Lev2_Att6_Lev4_1".
                    nameExtension.Append("Att" + (m_alAtts[j] + 1) + "_Lev" + (oTuple[j] + 1) + "_");
                }

                m_astrTextRows[i] = GlobalMethods.ImportLanguage(strPrefix + nameExtension + (i + 1), m_astrTextRows[i],
                    strHrPrefix + CreateStudyVerifyPrefix(i) + i + " - ", oLangFile, dictUnusedTransIds, oCallback);
            }
        }

        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            // Writes one translation unit per row, keyed as in LoadFromLangFile.
            for (int i = 0; i < m_lNumTextRows; i++)
            {
                CTuple oTuple = m_aoTuples[i];
                StringBuilder nameExtension = new StringBuilder();
                for (int j = 0; j < AttributeCount; j++)
                {
                    nameExtension.Append("Att" + (m_alAtts[j] + 1) + "_Lev" + (oTuple[j] + 1) + "_");
                }

                oLangFile.AddTransUnit(strPrefix + nameExtension + (i + 1), m_astrTextRows[i]);
            }
        }

        #endregion ITranslatableMethods

        #region Table & Attribute Manipulation Methods

        /// <summary>
        /// Determines whether or not an conditional entry matches a requested index.
        /// </summary>
        /// <param name="lAttributeIndex">The index of the matching attribute.</param>
        /// <returns>Returns true if and only if the requested attribute is found</returns>
        public bool GetContainsAttribute(int lAttributeIndex)
        {
            // True when the study attribute appears at any table position.
            int lPos = FindAttPosition(lAttributeIndex);
            if (lPos == -1)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Determines whether or not an conditional entry matches a requested attribute and level.
        /// </summary>
        /// <param name="lAttributeIndex">The index of the matching attribute.</param>
        /// <param name="lLevelIndex">The index of the matching level.</param>
        /// <returns>Returns true if and only if the requested level is found for the specified attribute</returns>
        public bool GetContainsLevel(int lAttributeIndex, int lLevelIndex)
        {
            bool bFound = false;

            // Compares stored tuple values directly with lLevelIndex. It returns false when the
            // attribute is not in the table or when no row holds that value.
            int lAttPos = FindAttPosition(lAttributeIndex);
            if (lAttPos == -1)
                return false;

            for (int i = 0; i < m_lNumTextRows; i++)
            {
                if (m_aoTuples[i][lAttPos] == lLevelIndex)
                {
                    bFound = true;
                    break;
                }
            }

            return bFound;
        }

        /// <summary>
        /// Updates all indices to new indices compatible with SSW version 8.0
        /// </summary>
        public void UpdateIndicesAfterConvert()
        {
            // Adds one to every position of every stored tuple; the null check skips the empty
            // placeholder slot left when there are no rows.
            foreach (CTuple oTuple in m_aoTuples)
            {
                if (oTuple != null)
                {
                    for (int i = 0; i < oTuple.Count; i++)
                    {
                        oTuple[i]++;
                    }
                }
            }
        }

        #endregion Table & Attribute Manipulation Methods


        public CCondRelTable Clone()
        {
            // Copies the attribute list, then each row's tuple and text, through InitializeTable
            // and ProtectedAppend. Qst offsets and iterator state are not copied.
            CCondRelTable copy = new CCondRelTable();

            List<int> attributes = new List<int>();
            for (int i = 0; i < AttributeCount; i++)
            {
                attributes.Add(m_alAtts[i]);
            }
            copy.InitializeTable(attributes);
            for (int i = 0; i < m_lNumTextRows; i++)
            {
                copy.ProtectedAppend(m_aoTuples[i], m_astrTextRows[i]);
            }

            return copy;

        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        // Function to return the position of the attribute in the table [Returns -1 if the requested attribute is not found]
        public int FindAttPosition(int lAttributeIndex)
        {
            // Returns the first table position holding the study attribute index, or -1.
            int lReturnIndex = -1;
            for (int i = 0; i < AttributeCount; i++)
            {
                if (m_alAtts[i] == lAttributeIndex)
                {
                    lReturnIndex = i;
                    break;
                }
            }
            return lReturnIndex;
        }

        // Function to iterate through the Matrix one cell at a time in the program
        public bool GetNextText(out CTuple oTuple, out string strText)
        {
            // Advances like an odometer from the last position. A position at its maximum wraps to
            // 0 and carries left; otherwise it is incremented and the call returns true. Example
            // for maxima [1,2] starting at [0,-1]: successive calls give [0,0], [0,1], [0,2],
            // [1,0], [1,1], [1,2], then the wrap to [0,0] returns false.
            bool bReturnResult = false;
            for (int i = AttributeCount - 1; i >= 0; i--)
            {
                if (m_alIteratorCurLevels[i] == m_alIteratorMaxLevels[i])
                {
                    m_alIteratorCurLevels[i] = 0;
                }
                else
                {
                    m_alIteratorCurLevels[i]++;
                    bReturnResult = true;
                    break;
                }
            }
            // The tuple and text are still built on the final false call, where the reading has
            // wrapped to all zeros; the while loops above stop before using them.
            oTuple = new CTuple();
            oTuple.Initialize(AttributeCount);
            for (int i = 0; i < AttributeCount; i++)
            {
                oTuple[i] = m_alIteratorCurLevels[i];
            }
            strText = GetConditionalText(oTuple);
            return bReturnResult;
        }

        public int GetNumConditionalTextRows(CAttributeManager oAttMgr, bool IsCBCAltSpec = false, bool IsCBCPartialProfile = false, int iCBCPPStartIdx = -1, int iCBCPPEndIdx = -1, CAttributeListManager oAttributeListManager = null)
        {
            // Multiplies the level counts of the table's attributes. An attribute gets one extra
            // level when it is alt-spec involved per the list manager, alt-spec involved in a CBC
            // alt-spec design, or inside the partial-profile range. Example: level counts 3 and 4
            // with only the second in alt spec give 3*(4+1)=15. A table with no attributes gives
            // 1.
            int lResult = 1;
            for (int i = 0; i < AttributeCount; i++)
            {
                // A negative running product means the previous multiplication overflowed int;
                // this is checked before each further multiplication.
                if (lResult < 0)
                    throw new Exception(
                        "The conditional relationship you tried to create is too large for this table.  \n\nIt would have produced over 2 billion rows.  Please select fewer attributes to continue."
                        );
                int lOldResult = lResult;
                int lLevCount = oAttMgr[m_alAtts[i]].LevelCount;
                int lHasCbcsAltSpecLevel;

                // iah-If we currently don't want to include attribute if it is involved in altspec (i.e.  this conditional exists in the non-altspec part).
                if ((oAttributeListManager == null || !oAttributeListManager.IsInvolvedInAltSpec(m_alAtts[i]))
                    && (!IsCBCAltSpec || !oAttMgr.ProhibitionManager.IsInvolvedInAltSpec(m_alAtts[i]))
                    && (!IsCBCPartialProfileAttribute(IsCBCPartialProfile, iCBCPPStartIdx, iCBCPPEndIdx, m_alAtts[i])))
                {
                    lHasCbcsAltSpecLevel = 0;
                }
                else
                {
                    lHasCbcsAltSpecLevel = 1;
                }

                lResult = lOldResult * (lLevCount + lHasCbcsAltSpecLevel);
            }
            return lResult;
        }

        private bool IsCBCPartialProfileAttribute(bool IsCBCPartialProfile, int startIdx, int endIdx, int idx)
        {
            // Inclusive range check, active only when the partial-profile flag is set.
            return (IsCBCPartialProfile && idx <= endIdx && idx >= startIdx);
        }

        public void HandleInsertAttribute(int lAttributeIndex)
        {
            // Shifts references to study attributes at or after the inserted index up by one;
            // table positions and tuples are unchanged.
            for (int i = 0; i < AttributeCount; i++)
            {
                if (m_alAtts[i] >= lAttributeIndex)
                    m_alAtts[i]++;
            }
        }

        public void HandleInsertLevel(int lAttIdx, int lLevIdx)
        {
            int lAttPos = FindAttPosition(lAttIdx);
            if (lAttPos == -1)
                return;

            for (int i = 0; i < m_lNumTextRows; i++)
            {
                // Stored values are one above level indices, so this shifts levels at or after
                // lLevIdx. Example: inserting at level 1 turns a stored 2 into 3 and leaves a
                // stored 1.
                if (m_aoTuples[i][lAttPos] >= lLevIdx + 1)
                    m_aoTuples[i][lAttPos]++;
            }
        }

        public void HandleMoveAttributeDown(int lIdx)
        {
            // Swaps references to study attributes lIdx and lIdx+1 so the table follows the moved
            // attribute; rows keep their positions.
            for (int i = 0; i < AttributeCount; i++)
            {
                if (m_alAtts[i] == lIdx)
                    m_alAtts[i]++;
                else if (m_alAtts[i] == lIdx + 1)
                    m_alAtts[i]--;
            }
        }

        public void HandleMoveAttributeUp(int lIdx)
        {
            // Swaps references to study attributes lIdx and lIdx-1.
            for (int i = 0; i < AttributeCount; i++)
            {
                if (m_alAtts[i] == lIdx)
                    m_alAtts[i]--;
                else if (m_alAtts[i] == lIdx - 1)
                    m_alAtts[i]++;
            }
        }

        public void HandleMoveLevelDown(int lAttIdx, int lLevIdx)
        {
            int lAttPos = FindAttPosition(lAttIdx);
            if (lAttPos == -1)
                return;

            // Swaps stored values lLevIdx+1 and lLevIdx+2, that is, levels lLevIdx and lLevIdx+1.
            for (int i = 0; i < m_lNumTextRows; i++)
            {
                if (m_aoTuples[i][lAttPos] == lLevIdx + 1)
                    m_aoTuples[i][lAttPos]++;
                else if (m_aoTuples[i][lAttPos] == lLevIdx + 2)
                    m_aoTuples[i][lAttPos]--;
            }
        }

        public void HandleMoveLevelUp(int lAttIdx, int lLevIdx)
        {
            int lAttPos = FindAttPosition(lAttIdx);
            if (lAttPos == -1)
                return;

            // Swaps stored values lLevIdx+1 and lLevIdx, that is, levels lLevIdx and lLevIdx-1.
            for (int i = 0; i < m_lNumTextRows; i++)
            {
                if (m_aoTuples[i][lAttPos] == lLevIdx + 1)
                    m_aoTuples[i][lAttPos]--;
                else if (m_aoTuples[i][lAttPos] == lLevIdx)
                    m_aoTuples[i][lAttPos]++;
            }
        }

        public void HandleRemoveAtt(int lIdx)
        {
            // Decrements references to study attributes that come after the removed one.
            for (int i = 0; i < AttributeCount; i++)
            {
                if (m_alAtts[i] > lIdx)
                    m_alAtts[i]--;

            }
        }

        public void HandleRemoveLev(int lAttIdx, int lLevIdx)
        {
            int lAttPos = FindAttPosition(lAttIdx);
            if (lAttPos == -1)
                return;

            // Walks backwards because RemoveTupleAndTextRow shifts later rows down, which keeps
            // the unvisited indices valid. Rows at the removed level are deleted, and higher
            // levels move down by one.
            for (int i = m_lNumTextRows - 1; i >= 0; i--)
            {
                if (m_aoTuples[i][lAttPos] == lLevIdx + 1)
                    RemoveTupleAndTextRow(i);
                else if (m_aoTuples[i][lAttPos] > lLevIdx + 1)
                    m_aoTuples[i][lAttPos]--;
            }
        }

        public void InitializeTable(IList<int> colAttributeIndices)
        {
            // Replaces the attribute list and drops every row, restoring the one-slot placeholder
            // arrays.
            AttributeCount = colAttributeIndices.Count;
            m_alAtts = new int[AttributeCount];
            colAttributeIndices.CopyTo(m_alAtts, 0);

            m_aoTuples = new CTuple[1];
            m_astrTextRows = new string[1] { "" };
            m_alQstOffsets = new int[1];
            m_lNumTextRows = 0;
        }

        public void InitializeTextIterator(CLongArray oLevelCounts)
        {
            // Each position's maximum is the level count of its study attribute, read from
            // oLevelCounts by study attribute index. Only the last position starts at -1, so the
            // first GetNextText call lands on all zeros.
            m_alIteratorMaxLevels = new int[AttributeCount];
            m_alIteratorCurLevels = new int[AttributeCount];
            for (int i = 0; i < AttributeCount; i++)
            {
                m_alIteratorMaxLevels[i] = oLevelCounts[m_alAtts[i]];
                if (i < AttributeCount - 1)
                    m_alIteratorCurLevels[i] = 0;
                else
                    m_alIteratorCurLevels[i] = -1;
            }
        }

        public object ProtectedAppend(CTuple oTuple, string strValue)
        {
            // Appends without the existence check SetConditionalText makes; the return value is
            // always null.
            AddNewTupleAndTextRow(oTuple, strValue);
            return null;
        }


        #region ( Constructors & Destructors )

        public CCondRelTable()
        {
            // Placeholder arrays of length 1 with zero rows; m_alAtts also has one slot while
            // AttributeCount is 0.
            m_aoTuples = new CTuple[1];
            m_astrTextRows = new string[1] { "" };
            m_alQstOffsets = new int[1];
            m_lNumTextRows = 0;

            m_alAtts = new int[1];
            AttributeCount = 0;
        }

        public CCondRelTable(SerializationInfo info, StreamingContext context)
        {
            // Restores the fields GetObjectData writes, under the same names; the iterator arrays
            // stay null.
            m_aoTuples = (CTuple[])info.GetValue("m_aoTuples", typeof(CTuple[]));
            m_astrTextRows = (string[])info.GetValue("m_astrTextRows", typeof(string[]));
            m_alQstOffsets = (int[])info.GetValue("m_alQstOffsets", typeof(int[]));
            m_lNumTextRows = info.GetInt32("m_lNumTextRows");

            m_alAtts = (int[])info.GetValue("m_alAtts", typeof(int[]));
            AttributeCount = info.GetInt32("AttributeCount");
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The iterator arrays are not written.
            info.AddValue("m_aoTuples", m_aoTuples);
            info.AddValue("m_astrTextRows", m_astrTextRows);
            info.AddValue("m_alQstOffsets", m_alQstOffsets);
            info.AddValue("m_lNumTextRows", m_lNumTextRows);

            info.AddValue("m_alAtts", m_alAtts);
            info.AddValue("AttributeCount", AttributeCount);
        }

        #endregion ( Constructors & Destructors )



        #region ( Private Member Methods )

        private void AddNewTupleAndTextRow(CTuple oTuple, string strTextRow)
        {
            // Grows all three parallel arrays to the new count. On an empty table the count
            // becomes 1 and the placeholder slot is reused. The stored tuple is oTuple.Clone()
            // rather than the caller's instance, and the row's offset is not set here.
            m_lNumTextRows++;
            Array.Resize(ref m_aoTuples, m_lNumTextRows);
            Array.Resize(ref m_astrTextRows, m_lNumTextRows);
            Array.Resize(ref m_alQstOffsets, m_lNumTextRows);
            m_aoTuples[m_lNumTextRows - 1] = oTuple.Clone();
            m_astrTextRows[m_lNumTextRows - 1] = strTextRow;
        }

        private int GetTuplesRowIndex(CTuple oTuple)
        {
            int lResult = -1;

            // Returns the first row whose first AttributeCount values equal oTuple's; oTuple must
            // have at least AttributeCount values.
            for (int i = 0; i < m_lNumTextRows; i++)
            {
                bool bEqual = true;
                for (int j = 0; j < AttributeCount; j++)
                {
                    if (m_aoTuples[i][j] != oTuple[j])
                    {
                        bEqual = false;
                        break;
                    }
                }

                if (bEqual == true)
                {
                    lResult = i;
                    break;
                }
            }

            return lResult;
        }

        private void RemoveTupleAndTextRow(int lRowIndex)
        {
            // Moves tuples and texts after the removed row down by one before the arrays shrink.
            for (int k = lRowIndex; k <= m_lNumTextRows - 2; k++)
            {
                m_aoTuples[k] = m_aoTuples[k + 1];
                m_astrTextRows[k] = m_astrTextRows[k + 1];
            }

            m_lNumTextRows--;
            // An empty table goes back to one-slot placeholder arrays rather than zero-length
            // ones.
            if (m_lNumTextRows > 0)
            {
                Array.Resize(ref m_aoTuples, m_lNumTextRows);
                Array.Resize(ref m_astrTextRows, m_lNumTextRows);
                Array.Resize(ref m_alQstOffsets, m_lNumTextRows);
            }
            else
            {
                m_aoTuples = new CTuple[1];
                m_astrTextRows = new string[1] { "" };
                m_alQstOffsets = new int[1];
            }
        }

        #endregion ( Private Member Methods )
    }
}
