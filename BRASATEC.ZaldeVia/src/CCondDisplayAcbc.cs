/*
 * Holds an ACBC conditional display relationship: a CCondRelTable of conditional texts keyed by
 * level tuples, plus flags, positions, a size and texts for showing that text in the BYO view and
 * after it. Most ICondRel members forward straight to CondRelTable. The attribute insert, move and
 * remove handlers also shift ReplacedAttributeIdx so it keeps pointing at the same attribute.
 * GetQstObjectWithAttributeLabels builds the item tree for this relationship, and PrintToFile
 * writes a readable report. Load/Save, the serialization constructor with GetObjectData, and the
 * language-file methods each persist the same own fields, and Save and both version readers share
 * one field order followed by the table's own data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CCondDisplayAcbc : ICondRel, ITranslatable, IPersistant, ICloneable<CCondDisplayAcbc>, System.ICloneable, ISerializable 
    {

        #region Public properties
        /// <summary>
        /// Number of attributes the conditional table covers, read from CondRelTable rather than
        /// stored here.
        /// </summary>
        public int AttributeCount
        {
            get
            {
                return CondRelTable.AttributeCount;
            }
        }
        /// <summary>
        /// Maps a position in the table (0 to AttributeCount-1) to an index in the study's
        /// attribute list; PrintToFile adds one to that index for display.
        /// </summary>
        public int GetAttributeIndex(int lIndex)
        {
            return CondRelTable.GetAttributeIndex(lIndex);
        }



        /// <summary>
        /// Label text shown with after-BYO text. It is empty by default, and
        /// GetQstObjectWithAttributeLabels emits it only for TOP or BOTTOM placement and only when
        /// it is not blank after trimming.
        /// </summary>
        public string AttributeLabel
        {
            get;
            set;
        }

        /// <summary>
        /// Explicit ICondRel implementation over the same auto-property, so both views read and
        /// write one value.
        /// </summary>
        string ICondRel.AttributeLabel
        {
            get
            {
                return AttributeLabel;
            }
            set
            {
                AttributeLabel = value;
            }
        }

        /// <summary>
        /// Conditional text for one level tuple; storage and lookup belong entirely to
        /// CondRelTable.
        /// </summary>
        public string GetConditionalText(CTuple oTuple)
        {
            return CondRelTable.GetConditionalText(oTuple);
        }
        public void SetConditionalText(CTuple oTuple, string value)
        {
            CondRelTable.SetConditionalText(oTuple, value);
        }

        /// <summary>
        /// Offset stored per tuple alongside the text, also held by CondRelTable.
        /// </summary>
        public int GetConditionalTextQstOffset(CTuple oTuple)
        {
            return CondRelTable.GetConditionalTextQstOffset(oTuple);
        }
        public void SetConditionalTextQstOffset(CTuple oTuple, int value)
        {
            CondRelTable.SetConditionalTextQstOffset(oTuple, value);
        }

        public bool GetContainsAttribute(int lAttributeIndex)
        {
            return CondRelTable.GetContainsAttribute(lAttributeIndex);
        }
        public bool GetContainsLevel(int lAttributeIndex, int lLevelIndex)
        {
            return CondRelTable.GetContainsLevel(lAttributeIndex, lLevelIndex);
        }

        /// <summary>
        /// ByoHeight and ByoWidth use -1 for "not set" (the constructor default);
        /// GetQstObjectWithAttributeLabels leaves out the height and width entries in that case.
        /// </summary>
        public int ByoHeight { get; set; }
        public int ByoWidth { get; set; }

        public CCondRelTable CondRelTable { get; set; }

        /// <summary>
        /// Fixed type tag for this relationship class; it has no setter.
        /// </summary>
        public EConditionalRelationshipType.Enum RelationshipType
        {
            get
            {
                return EConditionalRelationshipType.Enum.DISPLAY_ACBC;
            }
        }

        public string ByoDefaultText { get; set; }
        public bool DisplayAfterByo { get; set; }
        public bool DisplayInByo { get; set; }
        /// <summary>
        /// The after-BYO position accepts ATTRIBUTE, TOP or BOTTOM in
        /// GetQstObjectWithAttributeLabels, while the in-BYO position maps TOP, BOTTOM, LEFT, RIGHT
        /// or CUSTOM.
        /// </summary>
        public EConditionalTextPosition.Enum DisplayAfterByoPosition { get; set; }
        public EConditionalTextPosition.Enum DisplayInByoPosition { get; set; }

        int ICondRel.ReplacedAttributeIdx
        {
            get
            {
                return ReplacedAttributeIdx;
            }
            set
            {
                ReplacedAttributeIdx = value;
            }
        }

        /// <summary>
        /// Zero-based attribute index whose place the after-BYO text takes when
        /// DisplayAfterByoPosition is ATTRIBUTE; -1 means none. The Handle* methods below keep it
        /// aligned with attribute edits.
        /// </summary>
        public int ReplacedAttributeIdx { get; set; }

        /// <summary>
        /// Carried through Clone, serialization and the constructor; no other member here reads it.
        /// </summary>
        public CAttributeManager AttributeManager { get; set; }

        /// <summary>
        /// Copies the table and attribute manager through their own Clone methods, while strings,
        /// ints, bools and enums are assigned directly, since they are immutable or value types.
        /// </summary>
        public CCondDisplayAcbc Clone()
        {
            CCondDisplayAcbc oClone = new CCondDisplayAcbc();
            oClone.AttributeLabel = AttributeLabel;
            oClone.CondRelTable = CondRelTable.Clone();
            oClone.ReplacedAttributeIdx = ReplacedAttributeIdx;
            oClone.ByoWidth = ByoWidth;
            oClone.ByoHeight = ByoHeight;
            oClone.DisplayAfterByoPosition = DisplayAfterByoPosition;
            oClone.DisplayInByoPosition = DisplayInByoPosition;
            oClone.DisplayInByo = DisplayInByo;
            oClone.DisplayAfterByo = DisplayAfterByo;
            oClone.ByoDefaultText = ByoDefaultText;
            oClone.AttributeManager = AttributeManager.Clone();
            return oClone;
        }
        ICondRel ICondRel.Clone()
        {
            return Clone();
        }
        object System.ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// The incoming values of the ref arguments are ignored; both are overwritten by the table
        /// iterator's out results. Returns false when the iterator has no more texts.
        /// </summary>
        public bool GetNextText(ref CTuple oTuple, ref string strText)
        {
            return CondRelTable.GetNextText(out oTuple, out strText);
        }
        public int GetNumConditionalTextRows(CAttributeManager oValue, bool IsCBCAltSpec, bool IsCBCPartialProfile, int startIdx, int endIdx, CAttributeListManager oAttributeListManager)
        {
            return CondRelTable.GetNumConditionalTextRows(oValue, IsCBCAltSpec, IsCBCPartialProfile, startIdx, endIdx, oAttributeListManager);
        }

        /// <summary>
        /// An insert at or before the replaced attribute pushes it down one, e.g.
        /// ReplacedAttributeIdx 2 with an insert at 2 becomes 3, and an insert at 3 leaves it 2. A
        /// value of -1 stays -1 for any non-negative insert index.
        /// </summary>
        public void HandleInsertAttribute(int lAttributeIndex)
        {
            if (ReplacedAttributeIdx >= lAttributeIndex)
            {
                ReplacedAttributeIdx++;
            }
            CondRelTable.HandleInsertAttribute(lAttributeIndex);
        }
        public void HandleInsertLevel(int lAttIdx, int lLevIdx)
        {
            CondRelTable.HandleInsertLevel(lAttIdx, lLevIdx);
        }

        /// <summary>
        /// Moving lIdx down swaps it with lIdx+1, so the index follows whichever of the two it
        /// named. For example, with ReplacedAttributeIdx 4, moving 4 down gives 5, and moving 3
        /// down gives 3.
        /// </summary>
        public void HandleMoveAttributeDown(int lIdx)
        {
            if (ReplacedAttributeIdx == lIdx)
            {
                ReplacedAttributeIdx++;
            }
            else if (ReplacedAttributeIdx == (lIdx + 1))
            {
                ReplacedAttributeIdx--;
            }
            CondRelTable.HandleMoveAttributeDown(lIdx);
        }
        /// <summary>
        /// Mirror of HandleMoveAttributeDown for a swap of lIdx with lIdx-1. For example, with
        /// ReplacedAttributeIdx 4, moving 4 up gives 3, and moving 5 up gives 5.
        /// </summary>
        public void HandleMoveAttributeUp(int lIdx)
        {
            if (ReplacedAttributeIdx == lIdx)
            {
                ReplacedAttributeIdx--;
            }
            else if (ReplacedAttributeIdx == (lIdx - 1))
            {
                ReplacedAttributeIdx++;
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
        /// Removing an attribute below the replaced one shifts the replaced index down by one, e.g.
        /// 5 becomes 4 after removing 2. Only then is the table told to drop its column.
        /// </summary>
        public void HandleRemoveAtt(int lIdx)
        {
            if (ReplacedAttributeIdx > lIdx)
            {
                ReplacedAttributeIdx--;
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
        public void InitializeTextIterator(CLongArray oLevelCounts)
        {
            CondRelTable.InitializeTextIterator(oLevelCounts);
        }

        /// <summary>
        /// True only when after-BYO display is on, placed at ATTRIBUTE, and the index matches.
        /// While ReplacedAttributeIdx is -1, it returns false for every non-negative index.
        /// </summary>
        public bool IsAttributeBeingReplaced(int lAttributeIndex)
        {
            bool bRet = false;
            if (DisplayAfterByo)
            {
                if (DisplayAfterByoPosition == EConditionalTextPosition.Enum.ATTRIBUTE)
                {
                    if (ReplacedAttributeIdx == lAttributeIndex)
                    {
                        bRet = true;
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Always returns null; the item tree for this relationship is built by
        /// GetQstObjectWithAttributeLabels instead.
        /// </summary>
        public IQstItem GetQstObject(CLongArray oLevelCounts, IExercise oEx, CAttributeListManager oAttributeListManager = null)
        {
            return null;
        }
        /// <summary>
        /// Builds a "relationship" object holding the table's attributes and offsets. It adds a
        /// "byo" child when DisplayInByo is set and an "after_byo" child when DisplayAfterByo is
        /// set; both, one or neither may appear.
        /// </summary>
        public IQstItem GetQstObjectWithAttributeLabels(CLongArray oLevelCounts, CSymbolTables oSymbolTables, IExercise oEx, CAttributeListManager oAttributeListManager)
        {
            int lPos = 0;
            CQstItemFactory oFactory = new CQstItemFactory();
            string strPos = "";
            CQstObject oItem = new CQstObject();
            oItem.QstType = "relationship";
            oItem.AddItem("attributes", CondRelTable.GetQstObjectAttributes());
            oItem.AddItem("offsets", CondRelTable.GetQstObjectOffsets(oLevelCounts, oEx, oAttributeListManager));
            if (DisplayInByo)
            {
                CQstObject oObj = new CQstObject();
                oObj.QstType = "byo_rel";
                // Enum values outside these five cases, such as ATTRIBUTE, leave strPos as the
                // empty string it was initialised with.
                switch (DisplayInByoPosition)
                {
                    case EConditionalTextPosition.Enum.TOP:
                        strPos = "top";
                        break;
                    case EConditionalTextPosition.Enum.BOTTOM:
                        strPos = "bottom";
                        break;
                    case EConditionalTextPosition.Enum.LEFT:
                        strPos = "left";
                        break;
                    case EConditionalTextPosition.Enum.RIGHT:
                        strPos = "right";
                        break;
                    case EConditionalTextPosition.Enum.CUSTOM:
                        strPos = "custom";
                        break;
                }
                oObj.AddItem("position", oFactory.GetNewString(strPos));
                // Default text is emitted only when non-blank after trimming, and it is first
                // passed through ScriptMethods.ESTEP with the symbol tables.
                if (ByoDefaultText.Trim() != "")
                {
                    oObj.AddItem("default", oFactory.GetNewString(ScriptMethods.ESTEP(ByoDefaultText, oSymbolTables)));
                }
                if (ByoWidth != -1)
                {
                    oObj.AddItem("width", oFactory.GetNewLong(ByoWidth));
                }
                if (ByoHeight != -1)
                {
                    oObj.AddItem("height", oFactory.GetNewLong(ByoHeight));
                }
                oItem.AddItem("byo", oObj);
            }
            if (DisplayAfterByo)
            {
                CQstObject oObj = new CQstObject();
                oObj.QstType = "after_byo_rel";
                // Encodes placement as a number: ATTRIBUTE gives the one-based attribute position
                // (ReplacedAttributeIdx 2 gives 3), TOP gives -1 and BOTTOM gives -2. Any other
                // value leaves lPos at 0.
                switch (DisplayAfterByoPosition)
                {
                    case EConditionalTextPosition.Enum.ATTRIBUTE:
                        lPos = ReplacedAttributeIdx + 1;
                        break;
                    case EConditionalTextPosition.Enum.TOP:
                        lPos = -1;
                        break;
                    case EConditionalTextPosition.Enum.BOTTOM:
                        lPos = -2;
                        break;
                }
                oObj.AddItem("position", oFactory.GetNewLong(lPos));
                // The label accompanies only top or bottom placement. In attribute placement, no
                // label entry is added.
                if (lPos == -1 || lPos == -2)
                {
                    if (AttributeLabel.Trim() != "")
                    {
                        oObj.AddItem("label", oFactory.GetNewString(ScriptMethods.ESTEP(AttributeLabel, oSymbolTables)));
                    }
                }
                oItem.AddItem("after_byo", oObj);
            }
            return oItem;
        }

        #endregion
        #region Load and save
        void ICondRel.Load(CStudyFile oStudyFile)
        {
            Load(oStudyFile);
        }
        void ICondRel.Save(CStudyFile oStudyFile)
        {
            Save(oStudyFile);
        }
        /// <summary>
        /// Reads the version line first. Version 1 needs the user's consent through ShouldConvert,
        /// and a refusal throws StudyConversionCancelException. Version 2 loads silently, and any
        /// other version throws with the current stream line.
        /// </summary>
        public void Load(CStudyFile oStudyFile)
        {
            const int CurrentVersion = 2;
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> del;
            bool prompt = true;
            switch (lVersion)
            {
                case 1:
                    del = ReadStudyFileVersion1;
                    break;
                case CurrentVersion:
                    del = ReadStudyFileCurrentVersion;
                    prompt = false; // Don't need to prompt user
                    break;
                default:
                    throw (new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line)));
            }
            if(prompt)
            {
                if(oStudyFile.ShouldConvert() == false)
                {
                    throw (new StudyConversionCancelException("The study load has been canceled."));
                }
            }
            // Runs only after any prompt, so a cancelled conversion has consumed nothing beyond
            // the version line.
            del(oStudyFile);
        }
        /// <summary>
        /// Writes version 2 and then the fields in exactly the order both readers consume them,
        /// with the table data last. Reordering here breaks loading unless the readers change with
        /// it.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
            const int CurrentVersion = 2;
            oStudyFile.Stream.WriteLine(CurrentVersion.ToString());
            oStudyFile.Stream.WriteLine(this.DisplayInByo);
            oStudyFile.Stream.WriteLine((int)this.DisplayInByoPosition);
            oStudyFile.Stream.WriteLine(this.ByoHeight);
            oStudyFile.Stream.WriteLine(this.ByoWidth);
            oStudyFile.Stream.WriteTextBlock(this.ByoDefaultText);
            oStudyFile.Stream.WriteLine(this.DisplayAfterByo);
            oStudyFile.Stream.WriteLine((int)this.DisplayAfterByoPosition);
            oStudyFile.Stream.WriteTextBlock(this.AttributeLabel);
            oStudyFile.Stream.WriteLine(this.ReplacedAttributeIdx);
            this.CondRelTable.Save(oStudyFile);
        }
        /// <summary>
        /// Mirrors Save field for field; the version line has already been consumed by Load.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            this.DisplayInByo = oStudyFile.Stream.ReadLineBoolean();
            this.DisplayInByoPosition = (EConditionalTextPosition.Enum)oStudyFile.Stream.ReadLineInt32();
            this.ByoHeight = oStudyFile.Stream.ReadLineInt32();
            this.ByoWidth = oStudyFile.Stream.ReadLineInt32();
            this.ByoDefaultText = oStudyFile.Stream.ReadTextBlock();
            this.DisplayAfterByo = oStudyFile.Stream.ReadLineBoolean();
            this.DisplayAfterByoPosition = (EConditionalTextPosition.Enum)oStudyFile.Stream.ReadLineInt32();
            this.AttributeLabel = oStudyFile.Stream.ReadTextBlock();
            this.ReplacedAttributeIdx = oStudyFile.Stream.ReadLineInt32();
            this.CondRelTable.Load(oStudyFile);
        }
        /// <summary>
        /// Same layout as the current version. After the table loads, UpdateIndicesAfterConvert
        /// adjusts its indices, and a conversion note is recorded about the new "0" entry for a
        /// missing level.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            this.DisplayInByo = oStudyFile.Stream.ReadLineBoolean();
            this.DisplayInByoPosition = (EConditionalTextPosition.Enum)oStudyFile.Stream.ReadLineInt32();
            this.ByoHeight = oStudyFile.Stream.ReadLineInt32();
            this.ByoWidth = oStudyFile.Stream.ReadLineInt32();
            this.ByoDefaultText = oStudyFile.Stream.ReadTextBlock();
            this.DisplayAfterByo = oStudyFile.Stream.ReadLineBoolean();
            this.DisplayAfterByoPosition = (EConditionalTextPosition.Enum)oStudyFile.Stream.ReadLineInt32();
            this.AttributeLabel = oStudyFile.Stream.ReadTextBlock();
            this.ReplacedAttributeIdx = oStudyFile.Stream.ReadLineInt32();

            this.CondRelTable.Load(oStudyFile);
            this.CondRelTable.UpdateIndicesAfterConvert();

            oStudyFile.AddConversionNote("This study has one or more exercises with Conditional Display settings.  Some design types (alternative-specific or partial profile) have the potential to show a \"missing\" level.  Previously there was no way to specify what should be shown for a \"missing\" level.  The conditional text specified for level 1 was also used for missing levels.  Specifying what text should be shown for the missing level is now possible.  We have included a \"0\" in the Conditional Display table to indicate the \"missing\" level.  We strongly recommend that you review all Conditional Display tables in this study.");
        }
       

        /// <summary>
        /// Expects dictSettings to hold a CAttributeManager under the attribute-manager key and a
        /// CAttributeListManager under "AttributeListManager"; both are cast directly.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, System.Collections.Hashtable dictSettings, bool bForce)
        {
            CAttributeManager oAttMgr = (CAttributeManager)dictSettings[PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTE_MANAGER];

            // Prints one heading per table attribute using a one-based number, e.g. study index 0
            // prints "Attribute #1", followed by that attribute's label.
            for (int n = 0; n < CondRelTable.AttributeCount; n++)
            {
                int lAtt = CondRelTable.GetAttributeIndex(n);
                oFile.Label2("Attribute #" + (lAtt + 1));
                oFile.WriteLine("");
                oFile.TabbedText(oAttMgr[lAtt].Label);
            }
            oFile.WriteLine("");

            oFile.Label2("Display in BYO");
            if (DisplayInByo)
            {
                oFile.WriteLine("Yes");
                if (ByoDefaultText != "")
                {
                    oFile.Label2("Default Display");
                    oFile.WriteLine("");
                    oFile.TabbedText(ByoDefaultText);
                    oFile.WriteLine("");
                }
            }
            else
            {
                oFile.WriteLine("No");
            }
            oFile.Label2("Display after BYO");
            if (DisplayAfterByo)
            {
                oFile.WriteText("Yes");
                // The replaced attribute is named only for ATTRIBUTE placement with a set index,
                // shown one-based.
                if (DisplayAfterByoPosition == EConditionalTextPosition.Enum.ATTRIBUTE && ReplacedAttributeIdx > -1)
                {
                    oFile.WriteText(" - Show in place of Attribute #" + (ReplacedAttributeIdx + 1));
                }
                oFile.WriteLine("");
                if (AttributeLabel != "")
                {
                    oFile.Label2("Attribute Label");
                    oFile.WriteLine("");
                    oFile.TabbedText(AttributeLabel);
                    oFile.WriteLine("");
                }
            }
            else
            {
                oFile.WriteLine("No");
            }

            // Loop through relationship table
             oFile.WriteLine("");
             oFile.Label2("Conditional Relationships");
             oFile.WriteLine("");
             // The iterator must be reset with the level counts before the GetNextText loop, or
             // the loop would not start from the first text.
             CondRelTable.InitializeTextIterator(oAttMgr.LevelCounts);
             var oAttListMgr = (CAttributeListManager)dictSettings["AttributeListManager"];
             CTuple oTupIter;
             string strIterText;
             while (CondRelTable.GetNextText(out oTupIter, out strIterText))
             {
                 // Collects the tuple positions whose level is 0, which the version-1 conversion
                 // note describes as the "missing" level.
                 var s = new HashSet<int>();
                 for (int i = 0; i < oTupIter.Count; i++)
                 {
                     if (oTupIter[i] == 0)
                     {
                         s.Add(i);
                     }
                 }

                 // A row is skipped if any level-0 position belongs to an attribute not involved
                 // in alternative-specific design. For example, a tuple [0][2] whose first
                 // attribute is not alt-spec is not printed, while the same tuple with an alt-spec
                 // first attribute prints "[0][2]".
                 bool print = true;
                 string strRow = "";
                 for (int i = 0; i < CondRelTable.AttributeCount; i++)
                 {
                     if ((oAttListMgr.IsInvolvedInAltSpec(GetAttributeIndex(i)) == false) &&
                         (s.Contains(i) == true))
                     {
                         print = false;
                     }
                     else
                     {
                         strRow += "[" + oTupIter[i] + "]";
                     }
                 }

                 if(print)
                 {
                     oFile.WriteLine(strRow);
                     oFile.TabbedText(strIterText);
                 }
             }
        }

        
        #endregion
        #region Script verification
        /// <summary>
        /// Verifies the table's texts, then any script in the default text and the label, each
        /// reported under its own prefix.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            this.CondRelTable.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix);
            ScriptMethods.VerifyScriptInText(this.ByoDefaultText, oSymbolTables, oResults, strPrefix + "Default Text - ");
            ScriptMethods.VerifyScriptInText(this.AttributeLabel, oSymbolTables, oResults, strPrefix + "Attribute Label - ");
        }
        #endregion
        #region Multi-lingual
        /// <summary>
        /// Translation ids are strPrefix+"CondTextAcbc_" for the table, strPrefix+"DefaultText" and
        /// strPrefix+"AttLabel". They must match SaveToLangFile, and the human-readable prefix is
        /// extended before any lookup.
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            strHrPrefix += "ACBC Conditional Display Text - ";
            this.CondRelTable.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix + "CondTextAcbc_", strHrPrefix);
            this.ByoDefaultText = GlobalMethods.ImportLanguage(strPrefix + "DefaultText", this.ByoDefaultText, strHrPrefix + "Default Text - ", oLangFile, dictUnusedTransIds, oCallback);
            this.AttributeLabel = GlobalMethods.ImportLanguage(strPrefix + "AttLabel", this.AttributeLabel, strHrPrefix + "Attribute Label - ", oLangFile, dictUnusedTransIds, oCallback);
        }
        /// <summary>
        /// Exports the table first and then the two own texts under the same ids LoadFromLangFile
        /// reads.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            oCallback.SendMessage("Exporting ACBC Conditional Display Text");
            this.CondRelTable.SaveToLangFile(oLangFile, oCallback, strPrefix + "CondTextAcbc_");
            oLangFile.AddTransUnit(strPrefix + "DefaultText", this.ByoDefaultText);
            oLangFile.AddTransUnit(strPrefix + "AttLabel", this.AttributeLabel);
        }
        #endregion

        /// <summary>
        /// Defaults: both displays on, after-BYO at TOP and in-BYO at RIGHT, size and replaced
        /// index at -1 (unset), empty texts, and a fresh table and attribute manager.
        /// </summary>
        public CCondDisplayAcbc() : base()
        {
            DisplayInByo = true;
            DisplayAfterByo = true;
            DisplayAfterByoPosition = EConditionalTextPosition.Enum.TOP;
            DisplayInByoPosition = EConditionalTextPosition.Enum.RIGHT;
            ByoHeight = -1;
            ByoWidth = -1;
            ReplacedAttributeIdx = -1;
            CondRelTable = new CCondRelTable();
            AttributeLabel = "";
            ByoDefaultText = "";
            AttributeManager = new CAttributeManager();
        }

        /// <summary>
        /// Restores each field from the keys GetObjectData writes; the key names in the two methods
        /// must stay identical.
        /// </summary>
        public CCondDisplayAcbc(
            SerializationInfo info,
            StreamingContext context)
        {
            DisplayInByo = info.GetBoolean("DisplayInByo");
            DisplayAfterByo = info.GetBoolean("DisplayAfterByo");
            DisplayAfterByoPosition = (EConditionalTextPosition.Enum)info.GetValue("DisplayAfterByoPosition", typeof(EConditionalTextPosition.Enum));
            DisplayInByoPosition = (EConditionalTextPosition.Enum)info.GetValue("DisplayInByoPosition", typeof(EConditionalTextPosition.Enum));
            ByoHeight = info.GetInt32("ByoHeight");
            ByoWidth = info.GetInt32("ByoWidth");
            ReplacedAttributeIdx = info.GetInt32("ReplacedAttributeIdx");
            CondRelTable = (CCondRelTable)info.GetValue("CondRelTable", typeof(CCondRelTable));
            AttributeLabel = info.GetString("AttributeLabel");
            ByoDefaultText = info.GetString("ByoDefaultText");
            AttributeManager = (CAttributeManager)info.GetValue("AttributeManager", typeof(CAttributeManager));
        }

        /// <summary>
        /// Stores every persisted field, including the table and attribute manager objects, under
        /// the names the serialization constructor reads.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("DisplayInByo", DisplayInByo);
            info.AddValue("DisplayAfterByo", DisplayAfterByo);
            info.AddValue("DisplayAfterByoPosition", DisplayAfterByoPosition);
            info.AddValue("DisplayInByoPosition", DisplayInByoPosition);
            info.AddValue("ByoHeight", ByoHeight);
            info.AddValue("ByoWidth", ByoWidth);
            info.AddValue("ReplacedAttributeIdx", ReplacedAttributeIdx);
            info.AddValue("CondRelTable", CondRelTable);
            info.AddValue("AttributeLabel", AttributeLabel);
            info.AddValue("ByoDefaultText", ByoDefaultText);
            info.AddValue("AttributeManager", AttributeManager);
        }
    }
}
