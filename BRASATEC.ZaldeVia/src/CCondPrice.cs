/*
 * Holds one conditional price relationship: the index of the attribute whose place the price takes
 * (PriceAttribute) plus a CCondRelTable that does almost all the conditional-text work. Attribute
 * insert, remove and move events first adjust PriceAttribute and then pass the same event to the
 * table. The state is stored three ways: versioned study-file lines (version 1 is converted after
 * the user agrees), binary serialization, and language files under a "CondPrice_" prefix.
 * PrintToFile starts the table's text iterator and writes each tuple's levels and text. Rows
 * containing a missing level are dropped unless the design type allows that level.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CCondPrice : ICondRel, ITranslatable, IPersistant, ICloneable<CCondPrice>, ICloneable, ISerializable
    {
        /// <summary>
        /// Save writes this number first and Load matches it; Load still accepts version 1 and
        /// converts it.
        /// </summary>
        private const int CurrentVersion = 2;
        /// <summary>
        /// I don't know why, but this is the only way the compiler will allow the explicit
        /// implementation and ICondRel ambiguous differences
        /// </summary>
        int ICondRel.AttributeCount
        {
            get
            {
                return AttributeCount;
            }
        }

        /// <summary>
        /// Forwards to the public GetAttributeIndex, which asks CondRelTable for the attribute
        /// index at that table position.
        /// </summary>
        int ICondRel.GetAttributeIndex(int lIndex)
        {
            return GetAttributeIndex(lIndex);
        }



		/// <summary>
		/// Returns an empty label for every price relationship and discards any assigned value, so
		/// a label set here is never stored.
		/// </summary>
		public string AttributeLabel
		{
			get
			{
				return "";
			}
			set
			{
				//Valid for choice sets, not prices
			}
		}
        /// <summary>
        /// -1 means no attribute is replaced yet. With it, IsAttributeBeingReplaced is false for
        /// every non-negative index and GetQstObject passes 0 to the table.
        /// </summary>
        public CCondPrice()
        {
            PriceAttribute = -1;
            CondRelTable = new CCondRelTable();
        }
        public int FindAttPosition(int iAttributeIndex)
        {
            return this.CondRelTable.FindAttPosition(iAttributeIndex);
        }

        public string GetConditionalText(CTuple oTuple)
        {
            return this.CondRelTable.GetConditionalText(oTuple);
        }

        public void SetConditionalText(CTuple oTuple, string value)
        {
            this.CondRelTable.SetConditionalText(oTuple, value);
        }

        public int GetConditionalTextQstOffset(CTuple oTuple)
        {
            return this.CondRelTable.GetConditionalTextQstOffset(oTuple);
        }

        public void SetConditionalTextQstOffset(CTuple oTuple, int value)
        {
            this.CondRelTable.SetConditionalTextQstOffset(oTuple, value);
        }

        public bool GetContainsAttribute(int lAttributeIndex)
        {
            return this.CondRelTable.GetContainsAttribute(lAttributeIndex);
        }

        public bool GetContainsLevel(int lAttributeIndex, int lLevelIndex)
        {
            return this.CondRelTable.GetContainsLevel(lAttributeIndex, lLevelIndex);
        }

        public EConditionalRelationshipType.Enum RelationshipType
        {
            get
            {
                return EConditionalRelationshipType.Enum.PRICE;
            }
        }

        /// <summary>
        /// Interface-level name for PriceAttribute; reading or writing either one changes the same
        /// value.
        /// </summary>
        public int ReplacedAttributeIdx
        {
            get
            {
                return PriceAttribute;
            }
            set
            {
                PriceAttribute = value;
            }
        }

        public int AttributeCount
        {
            get
            {
                return CondRelTable.AttributeCount;
            }
        }

        public int GetAttributeIndex(int lIndex)
        {
            return CondRelTable.GetAttributeIndex(lIndex);
        }
        /// <summary>
        /// Every delegating member reads through this property, so assigning a different table
        /// changes what all of them return.
        /// </summary>
        public CCondRelTable CondRelTable
        {
            get;
            set;
        }

        public EConditionalTextPosition.Enum DisplayPosition
        {
            get
            {
                return EConditionalTextPosition.Enum.ATTRIBUTE;
            }
        }
        public int PriceAttribute { get; set; }

        /// <summary>
        /// The copy asks the table for its own Clone instead of reusing this instance's table
        /// reference.
        /// </summary>
        public CCondPrice Clone()
        {
            return new CCondPrice()
            {
                PriceAttribute = PriceAttribute,
                CondRelTable = CondRelTable.Clone(),
            };
        }

        ICondRel ICondRel.Clone()
        {
            return Clone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #region SerializationConstructors
        /// <summary>
        /// Reads the same two keys GetObjectData writes, so the key strings must stay identical in
        /// both places. Unlike the study-file format, this form carries no version number.
        /// </summary>
        public CCondPrice(SerializationInfo info, StreamingContext context)
        {
            PriceAttribute = info.GetInt32("PriceAttribute");
            CondRelTable = (CCondRelTable)info.GetValue("CondRelTable", typeof(CCondRelTable));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("PriceAttribute", PriceAttribute);
            info.AddValue("CondRelTable", CondRelTable);
        }
        #endregion

        #region StudyContractMembers
        bool ICondRel.GetNextText(ref CTuple oTuple, ref string strText)
        {
            return GetNextText(ref oTuple, ref strText);
        }

        public int GetNumConditionalTextRows(CAttributeManager oAttMgr, bool IsCBCAltSpec, bool IsCBCPartialProfile, int startIdx, int endIdx, CAttributeListManager oAttributeListManager)
        {
            return CondRelTable.GetNumConditionalTextRows(oAttMgr, IsCBCAltSpec, IsCBCPartialProfile, startIdx, endIdx, oAttributeListManager);
        }

        /// <summary>
        /// Shifts the index only when the insert lands at or before it. Example: PriceAttribute 3
        /// with an insert at 3 becomes 4, and with an insert at 5 it stays 3. The value -1 is left
        /// alone for any non-negative insert index.
        /// </summary>
        public void HandleInsertAttribute(int lAttributeIndex)
        {
            if (PriceAttribute >= lAttributeIndex)
            {
                // An attribute has been inserted, so we need to increase the index of the
                // price attribute and of the attributes in the table
                ++PriceAttribute;
            }

            CondRelTable.HandleInsertAttribute(lAttributeIndex);
        }

        public void HandleInsertLevel(int lAttIdx, int lLevIdx)
        {
            CondRelTable.HandleInsertLevel(lAttIdx, lLevIdx);
        }

        /// <summary>
        /// Moving attribute lIdx down swaps it with lIdx + 1, so the index follows whichever of the
        /// two it named. Example: with lIdx 2, PriceAttribute 2 becomes 3 and PriceAttribute 3
        /// becomes 2.
        /// </summary>
        public void HandleMoveAttributeDown(int lIdx)
        {
            if (PriceAttribute == lIdx)
            {
                // Moving the attribute being replaced changes what will be shown
                ++PriceAttribute;
            }
            else if (PriceAttribute == (lIdx + 1))
            {
                --PriceAttribute;
            }


            CondRelTable.HandleMoveAttributeDown(lIdx);
        }

        /// <summary>
        /// Mirror of HandleMoveAttributeDown for a swap of lIdx with lIdx - 1. Example: with lIdx
        /// 2, PriceAttribute 2 becomes 1 and PriceAttribute 1 becomes 2.
        /// </summary>
        public void HandleMoveAttributeUp(int lIdx)
        {
            if (PriceAttribute == lIdx)
            {
                // Moving the attribute being replaced changes what will be shown
                --PriceAttribute;
            }
            else if (PriceAttribute == (lIdx - 1))
            {
                ++PriceAttribute;
            }

            CondRelTable.HandleMoveAttributeUp(lIdx);
        }

        public void HandleMoveLevelDown(int lAttIdx, int lLevIdx)
        {
            CondRelTable.HandleMoveLevelDown(lAttIdx, lLevIdx);
        }

        public void HandleMoveLevelUp(int lAttIdx, int lLevIdx)
        {
            CondRelTable.HandleMoveLevelUp(lAttIdx, lLevIdx);
        }


        /// <summary>
        /// The comparison is strict, so only indices after the removed one move down. Example:
        /// PriceAttribute 4 with a removal at 2 becomes 3. When PriceAttribute equals lIdx it keeps
        /// its number.
        /// </summary>
        public void HandleRemoveAtt(int lIdx)
        {
            if (PriceAttribute > lIdx)
            {
                // An attribute has been removed, so we need to decrease the index of the
                // price attribute and of the attributes in the table
                --PriceAttribute;
            }

            CondRelTable.HandleRemoveAtt(lIdx);
        }

        public void HandleRemoveLev(int lAttIdx, int lLevIdx)
        {
            CondRelTable.HandleRemoveLev(lAttIdx, lLevIdx);
        }

        public void InitializeTable(IList<int> colAttributeIndices)
        {
            CondRelTable.InitializeTable(colAttributeIndices);
        }

        void ICondRel.InitializeTextIterator(CLongArray oLevelCounts)
        {
            InitializeTextIterator(oLevelCounts);
        }

        /// <summary>
        /// True only when the index equals PriceAttribute exactly.
        /// </summary>
        public bool IsAttributeBeingReplaced(int lAttributeIndex)
        {
            bool bRet = false;
            if (this.PriceAttribute == lAttributeIndex)
            {
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Passes PriceAttribute shifted by one (2 becomes 3), the same shift PrintToFile applies
        /// when it shows "Attribute #".
        /// </summary>
        public IQstItem GetQstObject(CLongArray oLevelCounts
                                   , IExercise oEx
                                   , CAttributeListManager oAttributeListManager = null)
        {
            return CondRelTable.GetQstObject(PriceAttribute + 1, oLevelCounts, oEx, oAttributeListManager);
        }

        /// <summary>
        /// Returns null for every call; price relationships build no labelled question object here.
        /// </summary>
        public IQstItem GetQstObjectWithAttributeLabels(CLongArray oLevelCounts, CSymbolTables oSymbolTables, IExercise oEx, CAttributeListManager oAttributeListManager = null)
        {
            return null;
        }

        void ICondRel.Load(CStudyFile oStudyFile)
        {
            Load(oStudyFile);
        }

        void ICondRel.Save(CStudyFile oStudyFile)
        {
            Save(oStudyFile);
        }

        /// <summary>
        /// The version line is read before anything else. An unknown version throws and reports the
        /// stream's current line. Version 1 also needs oStudyFile.ShouldConvert to agree, otherwise
        /// StudyConversionCancelException is thrown. Both checks run before any field is assigned,
        /// so a failed or canceled load leaves PriceAttribute and the table as they were.
        /// </summary>
        public void Load(CStudyFile oStudyFile)
        {
            int version = oStudyFile.Stream.ReadLineInt32();

            Action<CStudyFile> loadAction;
            bool shouldConvert = true;

            switch (version)
            {
                case 1:
                    loadAction = ReadStudyFileVersion1;
                    break;
                case CurrentVersion:
                    loadAction = ReadStudyFileCurrentVersion;
                    shouldConvert = false;
                    break;
                default:
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (shouldConvert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            loadAction(oStudyFile);
        }

        /// <summary>
        /// The order (version, PriceAttribute, table) must match ReadStudyFileCurrentVersion,
        /// because lines are read back strictly in sequence.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(PriceAttribute);
            CondRelTable.Save(oStudyFile);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            PriceAttribute = oStudyFile.Stream.ReadLineInt32();
            CondRelTable.Load(oStudyFile);
        }

        /// <summary>
        /// Version 1 uses the same line layout as the current version. The differences are the
        /// table's UpdateIndicesAfterConvert call and the note added for the user.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            PriceAttribute = oStudyFile.Stream.ReadLineInt32();
            CondRelTable.Load(oStudyFile);

            CondRelTable.UpdateIndicesAfterConvert();

            oStudyFile.AddConversionNote(
                @"This study has one or more exercises with Conditional Display settings.  Some design types (alternative-specific or partial profile) have the potential to show a ""missing"" level.  Previously there was no way to specify what should be shown for a ""missing"" level.  The conditional text specified for level 1 was also used for missing levels.  Specifying what text should be shown for the missing level is now possible.  We have included a ""0"" in the Conditional Display table to indicate the ""missing"" level.  We strongly recommend that you review all Conditional Display tables in this study.");

        }

        /// <summary>
        /// dictSettings must hold a CAttributeManager under the PS_ATTRIBUTE_MANAGER key. The CBC
        /// keys are optional, but once "IsCBCAltSpec" is present the other three must be too, or
        /// the casts throw.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, System.Collections.Hashtable dictSettings, bool bForce)
        {
            string strText = "";
            CAttributeManager oAttMgr = (CAttributeManager)dictSettings[PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTE_MANAGER];
            CTuple oTuple = new CTuple();

            // Each heading shows the study attribute index plus one. Example: table position 0
            // mapped to attribute 4 prints "Attribute #5".
            for (int n = 0; n < AttributeCount; ++n)
            {
                oFile.Label2("Attribute #" + (GetAttributeIndex(n) + 1));	// Label2 generates extra linefeed
                oFile.WriteLine("");

                oFile.TabbedText(oAttMgr[GetAttributeIndex(n)].Label);
            }
            
            oFile.WriteLine("");
            oFile.Label2("Display");
            oFile.WriteLine("Show in Place of Attribute #" + (PriceAttribute + 1));
            oFile.WriteLine("");

            oFile.Label2("Conditional Relationships");
            oFile.WriteLine("");

            int startIdx = -1;
            int endIdx = -1;
            bool isPp = false;
            bool isAlt = false;


            // The iterator must be reset before the GetNextText loop, or the loop would not start
            // from the table's first row.
            InitializeTextIterator(oAttMgr.LevelCounts);
			
            if (dictSettings.Contains("IsCBCAltSpec"))
            {
                isAlt = (bool)dictSettings["IsCBCAltSpec"];
                isPp = (bool)dictSettings["IsCBCPartialProfile"];
                startIdx = (int)dictSettings["CBCPartialProfileStartIdx"];
                endIdx = (int)dictSettings["CBCPartialProfileEndIdx"];
            }
            while (GetNextText(ref oTuple, ref strText))
            {
                // A level value of 0 marks the missing level that the version 1 conversion note
                // describes; this collects the tuple positions that hold it.
                var missingIndices = new HashSet<int>();
                for (var i = 0; i < oTuple.Count; i++)
                {
                    if (oTuple[i] == 0)
                    {
                        missingIndices.Add(i);
                    }
                }

                bool bLast = true;
                string output = "";

                // A row is printed only if every missing position is allowed. Alt-spec is checked
                // before partial profile. Alt-spec allows an attribute involved in alt-spec,
                // partial profile allows one inside the start–end range, and any other design
                // allows none. Example: in a plain design, tuple (2, 0) is dropped and (2, 1)
                // prints "[2][1]".
                for (int n = 0; n < CondRelTable.AttributeCount; ++n)
                {
                    if (missingIndices.Contains(n))
                    {
                        if (isAlt)
                        {
                            if (!oAttMgr.ProhibitionManager.IsInvolvedInAltSpec(
                                GetAttributeIndex(n)))
                            {
                                bLast = false;
                                continue;
                            } 
                        }
                        else if (isPp)
                        {
                            if (!IsCBCPartialProfileAttribute(startIdx, endIdx, GetAttributeIndex(n)))
                            {
                                bLast = false;
                                continue;
                            }
                        }
                        else
                        {
                            bLast = false;
                            continue;
                        }
                    }
                    output += "[" + oTuple[n] + "]";
                }

                // bLast stays true only when no position was skipped, so a single disallowed
                // missing level drops both the level line and its text.
                if (bLast)
                {

                    oFile.WriteLine(output);
                    oFile.TabbedText(strText);
                }
            }
        }

        /// <summary>
        /// Inclusive range check. Example: start 2, end 4 accepts 2, 3 and 4 and rejects 1 and 5.
        /// </summary>
        private static bool IsCBCPartialProfileAttribute(int startIdx, int endIdx, int idx)
        {
            return idx <= endIdx && !(idx < startIdx);
        }


        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            CondRelTable.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix);
        }

        /// <summary>
        /// The id prefix "CondPrice_" must match the one SaveToLangFile uses, or loaded
        /// translations would not find their ids.
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile, System.Collections.Generic.Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            CondRelTable.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix + "CondPrice_", strHrPrefix + "Conditional Price - ");
        }

        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            // oCallback is used directly, so callers must pass a non-null progress reporter.
            oCallback.SendMessage("Exporting Conditional Prices");
            CondRelTable.SaveToLangFile(oLangFile, oCallback, strPrefix + "CondPrice_");
        }
        #endregion

        /// <summary>
        /// The incoming values of oTuple and strText are ignored because the table fills them as
        /// out parameters. PrintToFile keeps calling until this returns false.
        /// </summary>
        public bool GetNextText(ref CTuple oTuple, ref string strText)
        {
            return CondRelTable.GetNextText(out oTuple, out strText);
        }

        /// <summary>
        /// Passes the level counts to the table, which PrintToFile uses to reset iteration before
        /// its first GetNextText call.
        /// </summary>
        public void InitializeTextIterator(CLongArray oLevelCounts)
        {
            CondRelTable.InitializeTextIterator(oLevelCounts);
        }
    }
}
