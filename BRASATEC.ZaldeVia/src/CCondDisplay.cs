/*
 * Holds one conditional display rule: text picked by combinations of attribute levels, shown at
 * the top or bottom of a concept or in place of one attribute. Level lookups, the row iterator and
 * most attribute and level edits are passed to the CCondRelTable in CondRelTable. This class adds
 * the display position, an optional label, and the index of the replaced attribute, which it
 * shifts as attributes are inserted, moved or removed. It is saved with .NET serialization and
 * with a versioned line-based study file format, and it also supports printing, verification and
 * translation export and import.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CCondDisplay: ICondRel, 
        ITranslatable, ICloneable<CCondDisplay>, ICloneable,
        ISerializable, IPersistant
    {
        #region Accessors

        /// <summary>
        /// Written as the first line by Save; Load accepts this value or 1 and rejects anything
        /// else.
        /// </summary>
        const int CurrentVersion = 2;

        public EConditionalTextPosition.Enum DisplayPosition { get; set; }

        /// <summary>
        /// Zero-based attribute index, used when DisplayPosition is ATTRIBUTE; the constructor sets
        /// it to -1.
        /// </summary>
        int m_lReplacedAttributeIdx;

        int ICondRel.AttributeCount { get { return this.AttributeCount; } }

        int ICondRel.GetAttributeIndex(int lIndex)
        {
            return this.GetAttributeIndex(lIndex);
        }

        /// <summary>
        /// Counts the attributes in the table, not in the study; GetAttributeIndex maps a table
        /// position to the study's attribute index.
        /// </summary>
        public int AttributeCount { get { return CondRelTable.AttributeCount; } }

        public int GetAttributeIndex(int lIndex)
        {
            return CondRelTable.GetAttributeIndex (lIndex);
        }

        string ICondRel.AttributeLabel { get { return this.AttributeLabel; } set { this.AttributeLabel=value; } }
        public string AttributeLabel { get; set; } 

        public CCondRelTable CondRelTable { get; set; }

        public string GetConditionalText(CTuple oTuple)
        {
            return CondRelTable.GetConditionalText (oTuple);
        }

        public void SetConditionalText(CTuple oTuple, string value)
        {
            CondRelTable.SetConditionalText (oTuple, value);
        }

        public int GetConditionalTextQstOffset(CTuple oTuple)
        {
            return CondRelTable.GetConditionalTextQstOffset (oTuple);
        }

        public void SetConditionalTextQstOffset(CTuple oTuple, int value)
        {
            CondRelTable.SetConditionalTextQstOffset (oTuple, value);
        }

        public bool GetContainsAttribute(int lAttributeIndex)
        {
            return CondRelTable.GetContainsAttribute (lAttributeIndex);
        }

        public bool GetContainsLevel(int lAttributeIndex, int lLevelIndex)
        {
            return CondRelTable.GetContainsLevel (lAttributeIndex, lLevelIndex);
        }

        public EConditionalRelationshipType.Enum RelationshipType { get { return EConditionalRelationshipType.Enum.DISPLAY; } }

		int ICondRel.ReplacedAttributeIdx { get { return this.ReplacedAttributeIdx; } set { this.ReplacedAttributeIdx = value; } }
        public int ReplacedAttributeIdx { get { return m_lReplacedAttributeIdx; } set { m_lReplacedAttributeIdx = value; } }

        ICondRel ICondRel.Clone()
        {
            return this.Clone();
        }
        /// <summary>
        /// The table is cloned through its own Clone rather than shared, so edits to the copy's
        /// table do not reach this instance.
        /// </summary>
        public CCondDisplay Clone()
        {
            return new CCondDisplay
            {
                AttributeLabel = this.AttributeLabel,
                CondRelTable = this.CondRelTable.Clone(),
                DisplayPosition = this.DisplayPosition,
                ReplacedAttributeIdx = this.m_lReplacedAttributeIdx,
            };
        }
        object System.ICloneable.Clone()
        {
            return this.Clone();
        }

        bool ICondRel.GetNextText(ref CTuple oTuple, ref string strText)
        {
            return this.GetNextText(ref oTuple, ref strText);
        }

        public int GetNumConditionalTextRows(CAttributeManager oAttMgr, bool IsCBCAltSpec, bool IsCBCPartialProfile, int startIdx, int endIdx, CAttributeListManager oAttributeListManager = null)
        {
            return this.CondRelTable.GetNumConditionalTextRows(oAttMgr, IsCBCAltSpec, IsCBCPartialProfile, startIdx, endIdx, oAttributeListManager);
        }

        /// <summary>
        /// Keeps the replaced index pointing at the same attribute after an insert at
        /// lAttributeIndex. With a replaced index of 3, an insert at 2 or 3 makes it 4, and an
        /// insert at 5 leaves it at 3.
        /// </summary>
        public void HandleInsertAttribute(int lAttributeIndex)
        {
            if(this.m_lReplacedAttributeIdx >= lAttributeIndex)
            {
                this.m_lReplacedAttributeIdx++;
            }

            this.CondRelTable.HandleInsertAttribute(lAttributeIndex);
        }

        public void HandleInsertLevel(int lAttIdx, int lLevIdx)
        {
            this.CondRelTable.HandleInsertLevel(lAttIdx, lLevIdx);
        }

        /// <summary>
        /// Moving down swaps positions lIdx and lIdx+1, so the replaced index follows its
        /// attribute. With lIdx 2, a replaced index of 2 becomes 3, one of 3 becomes 2, and any
        /// other value is unchanged.
        /// </summary>
        public void HandleMoveAttributeDown(int lIdx)
        {
            if(this.m_lReplacedAttributeIdx == lIdx)
            {
                this.m_lReplacedAttributeIdx++;
            }
            else if(this.m_lReplacedAttributeIdx == lIdx + 1)
            {
                this.m_lReplacedAttributeIdx--;
            }

            this.CondRelTable.HandleMoveAttributeDown(lIdx);
        }

        /// <summary>
        /// The mirror of HandleMoveAttributeDown for positions lIdx and lIdx-1. With lIdx 4, a
        /// replaced index of 4 becomes 3 and one of 3 becomes 4.
        /// </summary>
        public void HandleMoveAttributeUp(int lIdx)
        {
            if(this.m_lReplacedAttributeIdx == lIdx)
            {
                this.m_lReplacedAttributeIdx--;
            }
            else if(this.m_lReplacedAttributeIdx == lIdx - 1)
            {
                this.m_lReplacedAttributeIdx++;
            }

            this.CondRelTable.HandleMoveAttributeUp(lIdx);
        }

        public void HandleMoveLevelDown(int lAttIdx, int lLevIdx)
        {
            this.CondRelTable.HandleMoveLevelDown(lAttIdx, lLevIdx);
        }

        public void HandleMoveLevelUp(int lAttIdx, int lLevIdx)
        {
            this.CondRelTable.HandleMoveLevelUp(lAttIdx, lLevIdx);
        }

        /// <summary>
        /// Only indices above the removed one move down. With a replaced index of 3, removing 1
        /// makes it 2, and an index equal to lIdx is left as is.
        /// </summary>
        public void HandleRemoveAtt(int lIdx)
        {
            if(this.m_lReplacedAttributeIdx > lIdx)
            {
                this.m_lReplacedAttributeIdx--;
            }

            this.CondRelTable.HandleRemoveAtt(lIdx); 
        }

        public void HandleRemoveLev(int lAttIdx, int lLevIdx)
        {
            this.CondRelTable.HandleRemoveLev(lAttIdx, lLevIdx); 
        }

        public void InitializeTable(IList<int> colAttributeIndices)
        {
            this.CondRelTable.InitializeTable (colAttributeIndices);
        }
		
		void ICondRel.InitializeTextIterator (CLongArray oLevelCounts)
		{
			this.InitializeTextIterator (oLevelCounts);
		}

        /// <summary>
        /// True only when the text is shown in place of an attribute and that attribute is
        /// lAttributeIndex; a matching index is ignored for the TOP and BOTTOM positions.
        /// </summary>
        public bool IsAttributeBeingReplaced(int lAttributeIndex)
        {
            bool bRet=false;
            if(this.DisplayPosition == EConditionalTextPosition.Enum.ATTRIBUTE && this.ReplacedAttributeIdx == lAttributeIndex)
            {
                bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// Turns the position into the code that CondRelTable.GetQstObject expects. ATTRIBUTE gives
        /// the one-based attribute number (a replaced index of 0 gives 1), TOP gives -1 and BOTTOM
        /// gives -2. Any other enum value leaves attIndex at 0.
        /// </summary>
        public IQstItem GetQstObject(CLongArray oLevelCounts, IExercise oExercise, CAttributeListManager oAttributeListManager = null)
        {
            int attIndex = 0;

            switch (DisplayPosition)
            {
                case EConditionalTextPosition.Enum.ATTRIBUTE:
					attIndex = m_lReplacedAttributeIdx + 1;
					break;

				case EConditionalTextPosition.Enum.TOP:
					attIndex = -1;
					break;

				case EConditionalTextPosition.Enum.BOTTOM:
					attIndex = -2;
					break;
            }

            return CondRelTable.GetQstObject(attIndex, oLevelCounts, oExercise, oAttributeListManager);
        }

        public IQstItem GetQstObjectWithAttributeLabels(CLongArray oLevelCounts, CSymbolTables oSymbolTables, IExercise oEx, CAttributeListManager oAttributeListManager = null)
        {
            return null;
        }

        #endregion // Accessors

        #region Main

        /// <summary>
        /// A new rule shows at the top, replaces no attribute (-1), and starts with an empty table
        /// and an empty label.
        /// </summary>
        public CCondDisplay()
        {
            DisplayPosition = EConditionalTextPosition.Enum.TOP;
            m_lReplacedAttributeIdx = -1;
            CondRelTable = new CCondRelTable ();

            AttributeLabel = "";
        }


        /// <summary>
        /// Deserialization constructor; the key names and types must match those written by
        /// GetObjectData, or reading fails.
        /// </summary>
        public CCondDisplay(SerializationInfo info, StreamingContext context)
        {
            DisplayPosition = (EConditionalTextPosition.Enum)info.GetValue("DisplayPosition", typeof(EConditionalTextPosition.Enum));
            m_lReplacedAttributeIdx = info.GetInt32("m_lReplacedAttributeIdx");
            AttributeLabel = info.GetString("AttributeLabel");
            CondRelTable = (CCondRelTable)info.GetValue("CondRelTable", typeof(CCondRelTable));
        }


        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("DisplayPosition", DisplayPosition);
            info.AddValue("m_lReplacedAttributeIdx", m_lReplacedAttributeIdx);
            info.AddValue("AttributeLabel", AttributeLabel );
            info.AddValue("CondRelTable", CondRelTable);
        }

        void ICondRel.Load(CStudyFile oStudyFile)
        {
            this.Load (oStudyFile);
        }
        /// <summary>
        /// Reads the version line first and then picks a reader for the rest. A version 1 file
        /// first asks oStudyFile.ShouldConvert, and a false answer throws
        /// StudyConversionCancelException before anything else is read. A file at CurrentVersion is
        /// read with no prompt.
        /// </summary>
        public void Load(CStudyFile oStudyFile)
        {
            int version = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> loader;
            bool isCurrentVersion = true;
            switch(version)
            {
                case 1:
                    loader = ReadStudyFileVersion1;
                    break;
                case CurrentVersion:
                    loader = ReadStudyFileCurrentVersion;
                    isCurrentVersion = false;
                    break;
                default:
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (isCurrentVersion && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            loader(oStudyFile);
        }

        void ICondRel.Save(CStudyFile oStudyFile)
        {
            this.Save(oStudyFile);
        }
        /// <summary>
        /// The field order here (version, label block, position as an int, replaced index, then the
        /// table) is the order that both readers expect after Load has read the version line.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion.ToString());
            oStudyFile.Stream.WriteTextBlock (AttributeLabel);
            oStudyFile.Stream.WriteLine (((int)DisplayPosition).ToString());
            oStudyFile.Stream.WriteLine(m_lReplacedAttributeIdx.ToString());
            CondRelTable.Save(oStudyFile);
        }

        /// <summary>
        /// Reads the fields in the order Save writes them.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            AttributeLabel = oStudyFile.Stream.ReadTextBlock();
            DisplayPosition = (EConditionalTextPosition.Enum)oStudyFile.Stream.ReadLineInt32();
            m_lReplacedAttributeIdx = oStudyFile.Stream.ReadLineInt32();
            CondRelTable.Load(oStudyFile);
        }

        /// <summary>
        /// Reads the same layout as the current version, then re-indexes the table rows so that
        /// level 0 means a missing level, and adds a note asking the user to check the tables.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            AttributeLabel = oStudyFile.Stream.ReadTextBlock();
            DisplayPosition = (EConditionalTextPosition.Enum)oStudyFile.Stream.ReadLineInt32();
            m_lReplacedAttributeIdx = oStudyFile.Stream.ReadLineInt32();
            CondRelTable.Load(oStudyFile);

            // re-index the rows in this conditional text
            CondRelTable.UpdateIndicesAfterConvert();
            
            oStudyFile.AddConversionNote("This study has one or more exercises with Conditional Display settings.  Some design types (alternative-specific or partial profile) have the potential to show a \"missing\" level.  Previously there was no way to specify what should be shown for a \"missing\" level.  The conditional text specified for level 1 was also used for missing levels.  Specifying what text should be shown for the missing level is now possible.  We have included a \"0\" in the Conditional Display table to indicate the \"missing\" level.  We strongly recommend that you review all Conditional Display tables in this study.");
        }

        /// <summary>
        /// Prints the table's attributes, the display position and then each conditional text row
        /// with its levels. Rows come from the table's iterator, which is reset here from the
        /// attribute manager's level counts before it is read. The settings table must hold the
        /// attribute manager under its print key.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, System.Collections.Hashtable dictSettings, bool bForce)
        {
            string strText="";

            CAttributeManager oAttMgr=(CAttributeManager)dictSettings[PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTE_MANAGER];

            CTuple tpl=new CTuple ();
            int cbcPartialStart=-1, cbcPartialEnd=-1;
            bool isCBCPartialProfile=false;
            bool isCBCAltSpec=false;
            for(int i=0; i<AttributeCount; i++)
            {
                oFile.Label2("Attribute #" + (GetAttributeIndex(i) + 1));
				oFile.WriteLine ("");
                oFile.TabbedText (oAttMgr[GetAttributeIndex(i)].Label);
            }
			oFile.WriteLine ("");

            // Display format
            oFile.Label2 ("Display");
            // Shows the one-based attribute number; the attribute label is printed only for the
            // TOP and BOTTOM positions, and only when it is not empty.
            if(DisplayPosition == EConditionalTextPosition.Enum.ATTRIBUTE)
            {
                oFile.WriteLine ("Show in Place of Attribute #" + (ReplacedAttributeIdx + 1));
            }
            else
            {
                switch(DisplayPosition)
                {
                    case EConditionalTextPosition.Enum.TOP:
                        oFile.WriteLine("Show at Top of Concept");
                        break;
                    case EConditionalTextPosition.Enum.BOTTOM:
                        oFile.WriteLine("Show at Bottom of Concept");
                        break;
                }
                if(AttributeLabel != "")
                {
					oFile.Label2 ("Attribute Label");
					oFile.WriteLine ("");
                    oFile.TabbedText (this.AttributeLabel);
                }
            }
            oFile.WriteLine ("");

            // Conditional text
            oFile.Label2 ("Conditional Relationships");
			oFile.WriteLine ("");
            this.InitializeTextIterator(oAttMgr.LevelCounts);
            // The CBC keys are read together: when IsCBCAltSpec is present, the three other keys
            // must be present too, or the casts fail.
            if(dictSettings.Contains("IsCBCAltSpec"))
            {
                isCBCAltSpec=(bool)(dictSettings["IsCBCAltSpec"]);
                isCBCPartialProfile = (bool)(dictSettings["IsCBCPartialProfile"]);
                cbcPartialStart=(int)(dictSettings["CBCPartialProfileStartIdx"]);
                cbcPartialEnd=(int)(dictSettings["CBCPartialProfileEndIdx"]);
            }
            // A level of 0 in a row marks a missing level. Such a row is printed only when every
            // attribute that has a 0 can be missing in the design. In alternative-specific designs
            // that attribute must take part in alternative specification. In partial profile
            // designs its index must fall within the start and end bounds. Otherwise the row is
            // always skipped. For example, a row with levels 2 and 0 is printed as "[2][0]" only
            // under one of those two design types.
            while(GetNextText(ref tpl, ref strText))
            {
                string strLevels="";
                bool showTheseLevels=true;
                // In the cbc alt spec or partial profile case, we may not be  
                // printing out all attributes. Check whether the relevant ones
                // got cut out. 
                HashSet<int> iSet=new HashSet<int>();
                for(int i=0; i<tpl.Count; i++)
                {
                    if(tpl[i] == 0)
                        iSet.Add(i);
                }
                for(int i=0; i<this.CondRelTable.AttributeCount; i++)
                {
                    if(iSet.Contains(i))
                    {
                        if(isCBCAltSpec)
                        {
                            if(oAttMgr.ProhibitionManager.IsInvolvedInAltSpec(this.GetAttributeIndex(i)) == false)
                            {
                                showTheseLevels=false;
                                continue;
                            }
                        }
                        else if(isCBCPartialProfile)
                        {
                            if(this.IsCBCPartialProfileAttribute(cbcPartialStart, cbcPartialEnd, this.GetAttributeIndex(i)) == false)
                            {
                                showTheseLevels=false;
                                continue;
                            }
                        }
                        else
                        {
                            showTheseLevels=false;
                            continue;
                        }
                    }
                    strLevels += "[" + tpl[i] + "]";
                }
                if(showTheseLevels)
                {
                    oFile.WriteLine (strLevels);
                    oFile.TabbedText (strText);
                }
            }
        }

        /// <summary>
        /// Both bounds are inclusive. With a start of 2 and an end of 4, an index of 4 passes and
        /// an index of 5 fails.
        /// </summary>
        private bool IsCBCPartialProfileAttribute(int startIdx, int endIdx, int idx)
        {
            return idx <= endIdx && idx >= startIdx;
        }

        /// <summary>
        /// Verifies the table's texts first, then the script in the attribute label, whose messages
        /// carry the extra "Attribute Label - " prefix.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
			this.CondRelTable.StudyVerify (oStudy, oSymbolTables, oResults, strPrefix);

			// In Conditional Display settings a script may be specified
			// for the attribute label. Verify that this script is valid.
			ScriptMethods.VerifyScriptInText (this.AttributeLabel, oSymbolTables, oResults, strPrefix + "Attribute Label - ");
        }

        /// <summary>
        /// The translation id strPrefix+"AttLabel" must match the one written by SaveToLangFile.
        /// The readable name uses the raw zero-based replaced index, which is -1 when no attribute
        /// is replaced.
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            this.AttributeLabel = GlobalMethods.ImportLanguage (strPrefix+"AttLabel", this.AttributeLabel, strHrPrefix + "Attribute Label - " + m_lReplacedAttributeIdx, oLangFile, dictUnusedTransIds, oCallback);
            this.CondRelTable.LoadFromLangFile (oLangFile, dictUnusedTransIds, oCallback, strPrefix + "CondText_", strHrPrefix + "Conditional Text - ");
        }

        /// <summary>
        /// Writes the label under the same id that LoadFromLangFile reads, and the table's texts
        /// under the "CondText_" prefix that both methods use.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            oCallback.SendMessage ("Exporting Conditional Text");

            oLangFile.AddTransUnit (strPrefix+"AttLabel", AttributeLabel);
            CondRelTable.SaveToLangFile (oLangFile , oCallback, strPrefix + "CondText_");
        }
        #endregion // Main

        #region Helpers

        public int FindAttPosition(int iAttributeIndex)
        {
            return CondRelTable.FindAttPosition (iAttributeIndex);
        }

        /// <summary>
        /// Forwards the table's out-parameter iterator; InitializeTextIterator must be called
        /// first, and a false result ends the loop in PrintToFile.
        /// </summary>
        public bool GetNextText(ref CTuple oTuple, ref string strText)
        {
            return this.CondRelTable.GetNextText(out oTuple, out strText);
        }

        public void InitializeTextIterator(CLongArray oLevelCounts)
        {
            this.CondRelTable.InitializeTextIterator(oLevelCounts);
        }

        #endregion // Helpers 
    }
}
