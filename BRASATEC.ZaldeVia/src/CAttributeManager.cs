/*
 * Holds a study's ordered list of attributes together with two companion managers, one for
 * prohibitions and one for conditional relationships, and keeps all three in step. Each insert,
 * move or remove of an attribute or level changes the attribute array first and then passes the
 * same indexes to both managers, so the indexes they store keep pointing at the same items. Data
 * is saved and loaded through a versioned study text file, through language files keyed by
 * attribute and level position, and through .NET serialization. Verification adds errors and
 * warnings to a result collection and then hands off to both managers. The delete queries ask the
 * user, through dialogs, to confirm deletions that touch prohibitions or null levels.
 */
namespace BRASATEC.ZaldeVia {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Runtime.Serialization;

    /// <summary>
    /// Only the first Count slots of m_aoAttributes are in use. An empty manager holds a one-slot
    /// array rather than an empty one, so every loop here is bounded by Count and never by the
    /// array length.
    /// </summary>
    [Serializable]
    public class CAttributeManager : StorableModel<CAttributeManager>, ITranslatable, IEnumerable<CAttribute> {

        /// <summary>
        /// Save always writes this version, while Load accepts both 1 and 2.
        /// </summary>
        private const int CurrentVersion = 2;

        /// <summary>
        /// After any insert, remove or load, the length equals Count, or is 1 with a null slot when
        /// Count is 0.
        /// </summary>
        private CAttribute[] m_aoAttributes;
        public int Count { get; private set; }
        public CCondRelManager CondRelManager { get; set; }
        /// <summary>
        /// Setting through the indexer replaces an attribute in place without notifying the
        /// prohibition or conditional-relationship managers.
        /// </summary>
        public CAttribute this[int lIndex] {
            get { return m_aoAttributes[lIndex]; }
            set { m_aoAttributes[lIndex] = value; }
        }
        /// <summary>
        /// Total number of levels across all attributes. For example, attributes with 3, 4 and 2
        /// levels give 9.
        /// </summary>
        public int LevelCount {
            get {
                int lCount = 0;
                for (int lAttIdx = 0; lAttIdx <= Count - 1; lAttIdx++) {
                    lCount += m_aoAttributes[lAttIdx].LevelCount;
                }
                return lCount;
            }
        }

        /// <summary>
        /// Per-attribute level counts in attribute order. For example, the same three attributes
        /// give [3, 4, 2].
        /// </summary>
        public CLongArray LevelCounts {
            get {
                CLongArray oLevCounts = new CLongArray();
                oLevCounts.SetSize(Count);
                for (int i = 0; i <= Count - 1; i++) {
                    oLevCounts[i] = m_aoAttributes[i].LevelCount;
                }
                return oLevCounts;
            }
        }
        public CProhibitionManager ProhibitionManager { get; set; }
        public int QstOffset { get; set; }

        /// <summary>
        /// Builds one item list with an entry per attribute, in attribute order, and each attribute
        /// builds its own entry from the same symbol tables.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables) {
            CQstItemList oItemList = new CQstItemList();
            for (int i = 0; i <= Count - 1; i++) {
                oItemList.AddItem(m_aoAttributes[i].GetQstObject(oSymbolTables));
            }

            return oItemList;
        }

        /// <summary>
        /// The version line is read first and decides which reader runs. Version 1 files have no
        /// conditional-relationship section, so they go through the conversion path. An unknown
        /// version throws and reports the stream's current line.
        /// </summary>
        public override void Load(CStudyFile oStudyFile) {
            int fileVer = oStudyFile.Stream.ReadLineInt32();

            Action<CStudyFile> load;
            bool shouldConvert = true;

            switch (fileVer) {
                case 1:
                    load = this.ReadStudyFileVersion1;
                    break;
                case CurrentVersion:
                    load = this.ReadStudyFileCurrentVersion;
                    shouldConvert = false;
                    break;
                default:
                    throw new Exception($"Invalid study file version on line {oStudyFile.Stream.Line}.");
            }


            // Conversion is confirmed before anything past the version line is read, so a declined
            // conversion throws with this manager's state untouched.
            if (shouldConvert && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");
            load(oStudyFile);
        }

        /// <summary>
        /// Writes the version, the count, each attribute, the prohibitions and then the conditional
        /// relationships. This is the exact order ReadStudyFileCurrentVersion reads them, and the
        /// stream is sequential, so the two must change together.
        /// </summary>
        public override void Save(CStudyFile oStudyFile) {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(Count);
            for (int i = 0; i < Count; i++) {
                m_aoAttributes[i].Save(oStudyFile);
            }
            ProhibitionManager.Save(oStudyFile);
            CondRelManager.Save(oStudyFile);
        }

        /// <summary>
        /// Replaces the attribute array outright. A count of 0 yields the one-slot array. The
        /// existing manager objects then load in place, and CondRelManager is handed this manager
        /// only after every attribute has been read.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile) {
            Count = oStudyFile.Stream.ReadLineInt32();
            m_aoAttributes = (Count > 0 ? new CAttribute[Count] : new CAttribute[1]);
            for (int i = 0; i < Count; i++) {
                m_aoAttributes[i] = new CAttribute();
                m_aoAttributes[i].Load(oStudyFile);
            }
            ProhibitionManager.Load(oStudyFile);
            CondRelManager.Load(oStudyFile, this);
        }


        /// <summary>
        /// Same layout as the current version but without the conditional-relationship section, so
        /// CondRelManager is left as it was before the load.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile) {
            Count = oStudyFile.Stream.ReadLineInt32();
            m_aoAttributes = (Count > 0 ? new CAttribute[Count] : new CAttribute[1]);
            for (int i = 0; i < Count; i++) {
                m_aoAttributes[i] = new CAttribute();
                m_aoAttributes[i].Load(oStudyFile);
            }
            ProhibitionManager.Load(oStudyFile);
        }

        /// <summary>
        /// Whether the settings contain the labels key decides whether the numbered list shows each
        /// attribute's Label or its Text. Each attribute's detailed block then follows, separated,
        /// and numbered from 1.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce) {
            List<string> oList = new List<string>();
            for (int i = 0; i <= Count - 1; i++) {
                oList.Add(!dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTES_AND_LEVELS_LABELS) ? m_aoAttributes[i].Text : m_aoAttributes[i].Label);
            }

            oFile.Label1("Attribute List");

            oFile.NumberedList(oList);

            for (int i = 0; i <= Count - 1; i++) {
                oFile.WriteLine("");
                oFile.ShortSeparator();
                m_aoAttributes[i].PrintToFile(oFile, dictSettings, bForce, i + 1);
            }
        }

        /// <summary>
        /// The prefix is extended once, so messages read like "Attributes - ...". Count and
        /// licensing checks use ErrorLevel 2 and the remaining checks use 1. Results are appended
        /// in the order the checks run.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lMaxAtts, int lMaxLevs, CVerifyResultCollection oResults, string strPrefix) {
            strPrefix = strPrefix + "Attributes - ";
            
            // This also fires when there are no attributes at all.
            if (Count < 2) {
                oResults.Add(new CVerifyResult {
                    ErrorLevel = 2,
                    ErrorMessage = strPrefix + $"The exercise needs a minimum of {2} attributes."
                });
            }

            if (Count > lMaxAtts) {
                oResults.Add(new CVerifyResult {
                    ErrorLevel=2,
                    ErrorMessage= strPrefix + $"The number of attributes ({Count}) in the exercise exceeds the licensed number of attributes ({lMaxAtts}).  Please reduce the number of attributes or contact Valletec Software to upgrade the system size."
                });
            }

            // Each attribute is checked separately, so every offending attribute adds its own
            // result.
            for (int i = 0; i < Count; i++) {
                if (m_aoAttributes[i].LevelCount < 2) {
                    oResults.Add(new CVerifyResult {
                        ErrorLevel = 2,
                        ErrorMessage = strPrefix + $"Attributes need a minimum of {2} levels.  Attribute {i + 1} has too few levels."
                    });
                }
                if (m_aoAttributes[i].LevelCount > lMaxLevs) {
                    oResults.Add(new CVerifyResult {
                        ErrorLevel = 2,
                        ErrorMessage = strPrefix + $"The number of levels in attribute {i + 1} ({m_aoAttributes[i].LevelCount}) exceeds the licensed number of levels ({lMaxLevs}).  Please reduce the number of levels or contact Valletec Software to upgrade the system size."
                    });
                }
            }


            // This fixed limit of 30 is independent of lMaxAtts, so both this warning and the
            // licensing error can appear for the same study.
            if (Count > 30) {
                 oResults.Add(new CVerifyResult {
                     ErrorLevel = 1,
                     ErrorMessage = strPrefix + $"Valletec Software SMRT will only analyze an exercise with {30} or fewer attributes.  This exercise has more than {30} attributes.  It will require a different simulation tool, such as Valletec Software's Online Simulator."
                 });
            }

            // This check uses the total across all attributes. For example, 40 attributes of 26
            // levels each give 1040 and trigger it.
            if (LevelCount > 1000) {
                oResults.Add(new CVerifyResult {
                    ErrorLevel = 1,
                    ErrorMessage = strPrefix + $"Valletec Software's current analysis tools (including HB and Latent Class) will only analyze {1000} or fewer levels. This exercise has more than {1000} levels.  It will require different analysis tools."
                });
            }


            // Script checks run on every attribute text and level text, and the prefix locates
            // each one, for example "Attributes - Attribute 2 Level 3 - ".
            for (int i = 0; i < Count; i++) {
                ScriptMethods.VerifyScriptInText(m_aoAttributes[i].Text, oSymbolTables, oResults, strPrefix + "Attribute " + (i + 1) + " - ");
                for (var j = 0; j <= m_aoAttributes[i].LevelCount - 1; j++) {
                    ScriptMethods.VerifyScriptInText(m_aoAttributes[i].GetLevel(j).Text, oSymbolTables, oResults, strPrefix + "Attribute " + (i + 1) + " Level " + (j + 1) + " - ");
                }
            }

            //Verify unique attribute and level display text (and literal label):
            //Take care of attributes first:
            Hashtable htAttTexts = new Hashtable();
            // The Hashtables act as sets with case-sensitive string keys. When both text and label
            // are blank, the text is not added, so two fully blank attributes each report blanks
            // but not a duplicate. A blank text with a label does add "", so a second such
            // attribute is reported as a duplicate text.
            Hashtable htAttLits = new Hashtable();
            for (int i = 0; i < this.Count; i++) {
                CAttribute oAtt = this.m_aoAttributes[i];
                if (oAtt.Text == "" && oAtt.LiteralLabel == "") {
                    oResults.Add(new CVerifyResult {
                        ErrorLevel = 1,
                        ErrorMessage = strPrefix + $"The display text and internal label are blank for attribute {i + 1}.",
                    });
                } else if (htAttTexts.ContainsKey(oAtt.Text)) {
                    oResults.Add(new CVerifyResult {
                            ErrorLevel = 1,
                            ErrorMessage = strPrefix + $"The display text for attribute {i + 1} is not unique.",
                        });
                } else {
                    htAttTexts.Add(oAtt.Text, null);
                }
                
                // Internal labels are checked for uniqueness separately from texts, and a blank
                // label is never counted.
                if (oAtt.LiteralLabel != "") {
                    if (htAttLits.ContainsKey(oAtt.LiteralLabel)) {
                        oResults.Add(new CVerifyResult {
                            ErrorLevel = 1,
                            ErrorMessage = strPrefix + $"The internal label for attribute {i + 1} is not unique.",
                        });
                    } else {
                        htAttLits.Add(oAtt.LiteralLabel, null);
                    }
                }

                //then levels:
                Hashtable htLevTexts = new Hashtable();
                // The level sets are recreated for each attribute, so duplicates are only caught
                // within one attribute. The same level text under two different attributes passes.
                Hashtable htLevLits = new Hashtable();
                for (int j = 0; j < oAtt.LevelCount; j++) {
                    CLevel oLev = oAtt.GetLevel(j);
                    if (oLev.Text == "" && oLev.LiteralLabel == "") {
                        oResults.Add(new CVerifyResult {
                            ErrorLevel = 1,
                            ErrorMessage = strPrefix + $"The display text and internal label are blank for attribute {i + 1} level {j + 1}.",
                        });
                    } else if (htLevTexts.ContainsKey(oLev.Text)) {
                        oResults.Add(new CVerifyResult {
                            ErrorLevel = 1,
                            ErrorMessage = strPrefix + $"The display text for attribute {i + 1} level {j + 1} is not unique.",
                        });
                    } else {
                        htLevTexts.Add(oLev.Text, null);
                    }

                    if (oLev.LiteralLabel != "") {
                        if (htLevLits.ContainsKey(oLev.LiteralLabel)) {
                            oResults.Add(new CVerifyResult {
                                ErrorLevel = 1,
                                ErrorMessage = strPrefix + $"The internal label for attribute {i + 1} level {j + 1} is not unique.",
                            });
                        } else {
                            htLevLits.Add(oLev.LiteralLabel, null);
                        }
                    }
                }

            }



            //if any attribute has 16 or more levels, add a warning
            for (int i = 0; i < Count; i++) {
                // The break limits this warning to a single result, however many attributes reach
                // 16 levels.
                if (m_aoAttributes[i].LevelCount >= 16) {
                    oResults.Add(new CVerifyResult {
                        ErrorLevel = 1,
                        ErrorMessage = strPrefix + $"Your study settings indicate that you have {16} levels or more in one or more of your attributes.  Evaluating a large number of levels within an attribute can be problematic in some situations.",
                    });
                    break;
                }
            }

            // The managers are verified last, with the same prefix. The prohibition check is given
            // this manager, while the conditional-relationship check is given the study.
            ProhibitionManager.StudyVerify(this, oSymbolTables, oResults, strPrefix);
            CondRelManager.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix);
        }

        /// <summary>
        /// Keys follow the same scheme SaveToLangFile writes, such as strPrefix + "Att2_Lev3".
        /// Texts are therefore matched by position, so attributes or levels reordered between a
        /// save and a load receive each other's text. The human-readable prefix becomes, for
        /// example, "Attributes - Attribute - 2 Level - 3 - ".
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix) {
            strHrPrefix += "Attributes - Attribute - ";
            string strKey;
            for (int lAttIdx = 0; lAttIdx < Count; lAttIdx++) {
                CAttribute oAtt = m_aoAttributes[lAttIdx];
                strKey = strPrefix + "Att" + (lAttIdx + 1);
                oAtt.Text = GlobalMethods.ImportLanguage(strKey, oAtt.Text, strHrPrefix + (lAttIdx + 1) + " - ", oLangFile, dictUnusedTransIds, oCallback);

                for (int lLevIdx = 0; lLevIdx < oAtt.LevelCount; lLevIdx++) {
                    oAtt.GetLevel(lLevIdx).Text = GlobalMethods.ImportLanguage(strKey + "_Lev" + (lLevIdx + 1), oAtt.GetLevel(lLevIdx).Text, strHrPrefix + (lAttIdx + 1) + " Level - " + (lLevIdx + 1) + " - ", oLangFile, dictUnusedTransIds, oCallback);
                }
            }
            // The conditional-relationship manager receives strHrPrefix already extended with the
            // attribute section text.
            CondRelManager.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
        }

        /// <summary>
        /// Writes one translation unit per attribute and one per level. With strPrefix "X_",
        /// attribute 2 level 3 gets the key "X_Att2_Lev3", which is the key LoadFromLangFile looks
        /// for.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix) {
            for (int lAttIdx = 0; lAttIdx < Count; lAttIdx++) {
                CAttribute oAtt = m_aoAttributes[lAttIdx];
                oLangFile.AddTransUnit(strPrefix + "Att" + (lAttIdx + 1), oAtt.Text);

                for (int lLevIdx = 0; lLevIdx < oAtt.LevelCount; lLevIdx++) {
                    oLangFile.AddTransUnit(strPrefix + "Att" + (lAttIdx + 1) + "_Lev" + (lLevIdx + 1), oAtt.GetLevel(lLevIdx).Text);
                }
            }
            CondRelManager.SaveToLangFile(oLangFile, oCallback, strPrefix);
        }

        /// <summary>
        /// Appending goes through HandleInsertAtt at index Count, so both managers are notified
        /// exactly as they are for an insert.
        /// </summary>
        public void Add(CAttribute oAttribute) {
            HandleInsertAtt(oAttribute, Count);
        }

        /// <summary>
        /// The new level is placed after the attribute's last level, through the same notifying
        /// path as an insert.
        /// </summary>
        public void AddLevel(CLevel oLevel, int lAttIdx) {
            HandleInsertLev(oLevel, lAttIdx, m_aoAttributes[lAttIdx].LevelCount);
        }

        /// <summary>
        /// Each attribute is cloned and added, which notifies the new manager's freshly built
        /// companion managers. Those managers are then replaced by clones of this manager's own, so
        /// only the cloned prohibitions and conditional relationships remain.
        /// </summary>
        public override CAttributeManager Clone() {
            CAttributeManager dup = new CAttributeManager();
            for (int i = 0; i < Count; i++) {
                dup.Add(m_aoAttributes[i].Clone());
            }
            dup.CondRelManager = CondRelManager.Clone();
            dup.ProhibitionManager = ProhibitionManager.Clone();
            return dup;
        }

        /// <summary>
        /// An existing read-only file is reported, by message box when there is no callback and
        /// through the callback otherwise, and the method returns without writing. Any other
        /// existing file is deleted before the new one is created.
        /// </summary>
        public void CreateACAFile(string strFilename, IReportProgress oCallback = null) {
            FileInfo info = null;

            info = new FileInfo(strFilename);
            if (info.Exists) {
                if (info.IsReadOnly) {
                    if (oCallback == null) {
                        MessageBox.Show("The following file is currently marked as read-only and cannot be modified:\n\n" + strFilename + "\n\nPlease fix this error and try again.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    } else {
                        oCallback.SendMessage("Failed.  The following file is currently marked as read-only and cannot be modified:\n\n" + strFilename + "\n\nPlease fix this error and try again.");
                    }
                    return;
                } else {
                    info.Delete();
                }
            }

            CoUtf8File oACAFile = new CoUtf8File();
            try {
                oACAFile.Create(strFilename, true);

                for (int i = 0; i <= Count - 1; i++) {
                    CAttribute oAtt = m_aoAttributes[i];

                    //Write Att Section header
                    oACAFile.WriteLine("[ACA_ATTR" + (i + 1).ToString() + "]");
                    //Write Att_Name
                    oACAFile.WriteLine("Attr_Name=" + oAtt.Label);
                    //Write Att_Rank
                    oACAFile.WriteLine("Attr_Rank=" + ((int)oAtt.APrioriRanking).ToString());
                    //Write Ask_Mostlikelies
                    oACAFile.WriteLine("Ask_Mostlikelies=0");
                    //Write Ask_Unacceptables
                    oACAFile.WriteLine("Ask_Unacceptables=0");
                    //Write Levels
                    for (int j = 0; j <= oAtt.LevelCount - 1; j++) {
                        // Level numbers are 1-based, and each level's value is its number with
                        // ".0", so level 3 writes "LEVEL3VALUE=3.0".
                        oACAFile.WriteLine("LEVEL" + (j + 1).ToString() + "TEXT1=" + oAtt.GetLevel(j).Label);
                        oACAFile.WriteLine("LEVEL" + (j + 1).ToString() + "VALUE=" + (j + 1).ToString() + ".0");
                    }

                    // A blank line separates one attribute section from the next.
                    oACAFile.WriteBlankLines(1);
                    //end-for i
                }
            } finally {
                // The file is closed even when creating or writing throws.
                oACAFile.Close();
            }
        }

        /// <summary>
        /// Attribute labels in attribute order.
        /// </summary>
        public List<string> GetAttLabels() {
            List<string> oNames = new List<string>();
            for (int i = 0; i <= Count - 1; i++) {
                oNames.Add(m_aoAttributes[i].Label);
            }

            return oNames;
        }


        /// <summary>
        /// lLevNum is a 1-based number over all levels in attribute order, and the outputs are a
        /// zero-based attribute and level index. With level counts 3, 4, 2 and lLevNum 5, attribute
        /// 0 fails (3 &lt; 5), attribute 1 passes (3 + 4 &gt;= 5), so lAttIdx = 1 and lLevIdx = 5 -
        /// 3 - 1 = 1. When lLevNum exceeds LevelCount, lAttIdx ends equal to Count.
        /// </summary>
        public void GetAttLevFromLevNum(int lLevNum, ref int lAttIdx, ref int lLevIdx) {
            int lTotal = 0;

            lAttIdx = 0;
            for (; lAttIdx <= Count - 1; lAttIdx++) {
                if (m_aoAttributes[lAttIdx].LevelCount + lTotal >= lLevNum) {
                    break;
                }
                lTotal += m_aoAttributes[lAttIdx].LevelCount;
            }

            lLevIdx = lLevNum - lTotal - 1;
        }

        /// <summary>
        /// Counts the attributes that report having a null level.
        /// </summary>
        public int GetNumAttsWithNullLevels() {
            int num = 0;
            for (int i = 0; i <= Count - 1; i++) {
                if (m_aoAttributes[i].HasNullLevel()) {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Returns a flat list of pairs, attribute index followed by its null level index.
        /// Attributes 0 and 2 with null levels 4 and 1 give [0, 4, 2, 1]. When no attribute has a
        /// null level, the array is returned without its size being set.
        /// </summary>
        public CLongArray GetNullAttLevs() {
            CLongArray oList = new CLongArray();
            if (GetNumAttsWithNullLevels() > 0) {
                int lSize = GetNumAttsWithNullLevels() * 2;
                oList.SetSize(lSize);
                int lIdx = 0;
                for (int i = 0; i <= Count - 1; i++) {
                    if (m_aoAttributes[i].HasNullLevel()) {
                        oList[lIdx] = i; //Attribute index
                        oList[lIdx + 1] = m_aoAttributes[i].GetNullLevel(); //Level index
                        lIdx += 2;
                    }
                }
            }
            return oList;
        }

        /// <summary>
        /// lAttIdx may range from 0 to the old Count. Example: with an old Count of 3, inserting at
        /// 1 grows the array to 4, copies slot 2 to 3 and slot 1 to 2, then stores the new
        /// attribute in slot 1. The array changes before the managers shift their own indexes.
        /// </summary>
        public void HandleInsertAtt(CAttribute oAttribute, int lAttIdx) {
            Count++;
            Array.Resize(ref m_aoAttributes, Count);
            for (int i = Count - 1; i >= lAttIdx + 1; i--) {
                m_aoAttributes[i] = m_aoAttributes[i - 1];
            }
            m_aoAttributes[lAttIdx] = oAttribute;

            ProhibitionManager.HandleInsertAtt(lAttIdx);
            CondRelManager.HandleInsertAtt(lAttIdx);
        }

        /// <summary>
        /// The attribute inserts the level first, and then both managers shift their references for
        /// that attribute.
        /// </summary>
        public void HandleInsertLev(CLevel oLevel, int lAttIdx, int lLvlIdx) {
            m_aoAttributes[lAttIdx].InsertLevel(oLevel, lLvlIdx);
            ProhibitionManager.HandleInsertLev(lAttIdx, lLvlIdx);
            CondRelManager.HandleInsertLev(lAttIdx, lLvlIdx);
        }

        /// <summary>
        /// Swaps the attribute with the next one, so lAttIdx must be below Count - 1. Both managers
        /// receive the original, lower index.
        /// </summary>
        public void HandleMoveAttDown(int lAttIdx) {
            CAttribute oAtt = m_aoAttributes[lAttIdx + 1];
            m_aoAttributes[lAttIdx + 1] = m_aoAttributes[lAttIdx];
            m_aoAttributes[lAttIdx] = oAtt;
            ProhibitionManager.HandleMoveAttDown(lAttIdx);
            CondRelManager.HandleMoveAttDown(lAttIdx);
        }

        /// <summary>
        /// Swaps the attribute with the previous one, so lAttIdx must be at least 1. Both managers
        /// receive the index the attribute held before the move.
        /// </summary>
        public void HandleMoveAttUp(int lAttIdx) {
            CAttribute oAtt = m_aoAttributes[lAttIdx - 1];
            m_aoAttributes[lAttIdx - 1] = m_aoAttributes[lAttIdx];
            m_aoAttributes[lAttIdx] = oAtt;
            ProhibitionManager.HandleMoveAttUp(lAttIdx);
            CondRelManager.HandleMoveAttUp(lAttIdx);
        }

        /// <summary>
        /// The attribute reorders its own levels, and both managers receive the level's index from
        /// before the move.
        /// </summary>
        public void HandleMoveLevDown(int lAttIdx, int lLvlIdx) {
            m_aoAttributes[lAttIdx].MoveLevelDown(lLvlIdx);
            ProhibitionManager.HandleMoveLevDown(lAttIdx, lLvlIdx);
            CondRelManager.HandleMoveLevDown(lAttIdx, lLvlIdx);
        }

        /// <summary>
        /// The attribute reorders its own levels, and both managers receive the level's index from
        /// before the move.
        /// </summary>
        public void HandleMoveLevUp(int lAttIdx, int lLvlIdx) {
            m_aoAttributes[lAttIdx].MoveLevelUp(lLvlIdx);
            ProhibitionManager.HandleMoveLevUp(lAttIdx, lLvlIdx);
            CondRelManager.HandleMoveLevUp(lAttIdx, lLvlIdx);
        }

        /// <summary>
        /// Example: with Count 4, removing index 1 copies slot 2 to 1 and slot 3 to 2, clears slot
        /// 3 and shrinks the array to 3. Removing the last attribute falls back to a one-slot
        /// array, which keeps the non-empty-array rule.
        /// </summary>
        public void HandleRemoveAtt(int lIndex) {
            for (int i = lIndex; i <= Count - 2; i++) {
                m_aoAttributes[i] = m_aoAttributes[i + 1];
            }
            m_aoAttributes[Count - 1] = null;
            Count -= 1;
            if (Count > 0) {
                Array.Resize(ref m_aoAttributes, Count);
            } else {
                m_aoAttributes = new CAttribute[1];
            }
            ProhibitionManager.HandleRemoveAtt(lIndex);
            CondRelManager.HandleRemoveAtt(lIndex);
        }

        /// <summary>
        /// The level is removed from its attribute before the managers drop or shift their
        /// references to it.
        /// </summary>
        public void HandleRemoveLev(int lAttIdx, int lLvlIdx) {
            m_aoAttributes[lAttIdx].RemoveLevel(lLvlIdx);
            ProhibitionManager.HandleRemoveLev(lAttIdx, lLvlIdx);
            CondRelManager.HandleRemoveLev(lAttIdx, lLvlIdx);
        }

        /// <summary>
        /// Compares the NullLevel flag of each level with the level at the same position in
        /// oAttMgr, and stops at the first difference. oAttMgr must have at least as many
        /// attributes, and at least as many levels per attribute, as this manager.
        /// </summary>
        public bool HaveNullLevelsChanged(CAttributeManager oAttMgr) {
            bool bChanged = false;

            for (int i = 0; i <= Count - 1; i++) {
                CAttribute oAtt = m_aoAttributes[i];
                CAttribute oAttOrig = oAttMgr[i];
                for (int j = 0; j <= oAtt.LevelCount - 1; j++) {
                    if (oAtt.GetLevel(j).NullLevel != oAttOrig.GetLevel(j).NullLevel) {
                        bChanged = true;
                        break;
                    }
                }
                if (bChanged) {
                    break;
                }
            }
            return bChanged;
        }

        /// <summary>
        /// lCount is the last index, so each array has Count entries. alLevCounts is passed by ref
        /// and read again afterwards, so whatever array SetAttributeInfo leaves in it decides the
        /// size of each level label array.
        /// </summary>
        public void PopulateAttInfoUser(IAttInfoUser oUser) {
            int lCount = Count - 1;
            int[] alLevCounts = new int[lCount + 1];
            EAprioriRanking.Enum[] alAttRankings = new EAprioriRanking.Enum[lCount + 1];
            string[] astrAttLabels = new string[lCount + 1];

            for (int i = 0; i <= lCount; i++) {
                alLevCounts[i] = this[i].LevelCount;
                alAttRankings[i] = this[i].APrioriRanking;
                astrAttLabels[i] = this[i].Label;
            }

            oUser.SetAttributeInfo(ref alLevCounts, alAttRankings);
            oUser.SetAttributeLabels(ref astrAttLabels);

            for (int i = 0; i <= lCount; i++) {
                string[] astrLevLabels = new string[alLevCounts[i]];
                for (int j = 0; j <= alLevCounts[i] - 1; j++) {
                    astrLevLabels[j] = this[i].GetLevel(j).Label;
                }
                oUser.SetLevelLabels(i, ref astrLevLabels);
            }
        }

        /// <summary>
        /// Only the conditional-relationship manager is asked whether levels may be added, and
        /// prohibitions are not consulted.
        /// </summary>
        public void QueryAddLevels(int lAttIdx, ref bool bCancel) {
            CondRelManager.QueryAddLevels(lAttIdx, ref bCancel);
        }

        /// <summary>
        /// The checks run in order: a prohibition prompt, then the conditional-relationship veto,
        /// then a null-level prompt. Any refusal sets bCancel and clears strError before returning.
        /// This method itself only ever sets bCancel to true and strError to empty.
        /// </summary>
        public void QueryDeleteAttributes(IList<int> oAtts, ref bool bCancel, ref string strError) {
            bool bFoundProh = false;
            for (int i = 0; i <= oAtts.Count - 1; i++) {
                if (ProhibitionManager.UsesAtt(oAtts[i])) {
                    bFoundProh = true;
                    break;
                }
            }

            if (bFoundProh) {
                if (MessageBox.Show("One or more prohibitions use one or more of the attributes that are about to be deleted.  If these attributes are deleted then the prohibitions containing them will be deleted as well.\n\nWould you like to continue and delete the selected attributes and the prohibitions that use them?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) {
                    bCancel = true;
                    strError = "";
                    return;
                }
            }
            // This is reached only when no prohibition uses the attributes or the user agreed to
            // continue.
            CondRelManager.QueryDeleteAttributes(oAtts, ref bCancel);
            if (bCancel) {
                strError = "";
                return;
            }

            bool bFoundNull = false;
            for (int i = 0; i <= oAtts.Count - 1; i++) {
                if (m_aoAttributes[oAtts[i]].HasNullLevel()) {
                    bFoundNull = true;
                    break;
                }
            }
            if (bFoundNull) {
                if (MessageBox.Show("One or more attributes that are about to be deleted have null levels.  If these attributes are deleted then the null level prohibition settings may need to be adjusted.\n\nWould you like to continue and delete the selected attributes?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) {
                    bCancel = true;
                    strError = "";
                    return;
                }
            }

        }

        /// <summary>
        /// Mirrors QueryDeleteAttributes for levels within the single attribute lAttIdx, using the
        /// same three steps in the same order.
        /// </summary>
        public void QueryDeleteLevels(int lAttIdx, IList<int> oLevs, ref bool bCancel, ref string strError) {
            int lLvlIdx = 0;
            bool bFoundProh = false;
            for (int i = 0; i <= oLevs.Count - 1; i++) {
                lLvlIdx = oLevs[i];
                if (ProhibitionManager.UsesLev(lAttIdx, lLvlIdx)) {
                    bFoundProh = true;
                    break;
                }
            }
            if (bFoundProh) {
                if (MessageBox.Show("One or more prohibitions use one or more of the levels that are about to be deleted.  If you delete these levels then the prohibitions containing them will also be deleted.\n\nWould you like to delete the selected levels and the prohibitions that use them?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) {
                    bCancel = true;
                    strError = "";
                    return;
                }
            }
            CondRelManager.QueryDeleteLevels(lAttIdx, oLevs, ref bCancel);
            if (bCancel) {
                strError = "";
                return;
            }

            bool bFoundNull = false;
            for (int i = 0; i <= oLevs.Count - 1; i++) {
                lLvlIdx = oLevs[i];
                if (m_aoAttributes[lAttIdx].GetLevel(lLvlIdx).NullLevel) {
                    bFoundNull = true;
                    break;
                }
            }
            if (bFoundNull) {
                if (MessageBox.Show("One or more levels that are about to be deleted are null levels.  If these levels are deleted then the null level prohibition settings may need to be adjusted.\n\nWould you like to continue and delete the selected levels?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) {
                    bCancel = true;
                    strError = "";
                    return;
                }
            }

        }

        /// <summary>
        /// Returns to the same empty state the constructor sets up and clears both managers.
        /// </summary>
        public void RemoveAll() {
            Count = 0;
            m_aoAttributes = new CAttribute[1];
            ProhibitionManager.RemoveAll();
            CondRelManager.RemoveAll();
        }

        /// <summary>
        /// Starts empty, with the one-slot array and new, empty companion managers.
        /// </summary>
        public CAttributeManager() {
            QstOffset = 0;
            Count = 0;
            m_aoAttributes = new CAttribute[1];
            CondRelManager = new CCondRelManager(null);
            ProhibitionManager = new CProhibitionManager();
        }

        /// <summary>
        /// Reads back the keys GetObjectData writes, so the key names in the two methods must stay
        /// identical.
        /// </summary>
        public CAttributeManager(SerializationInfo info, StreamingContext context)
        {
            QstOffset = info.GetInt32("QstOffset");
            Count = info.GetInt32("Count");
            m_aoAttributes = (CAttribute[])info.GetValue("m_aoAttributes", typeof(CAttribute[]));
            CondRelManager = (CCondRelManager)info.GetValue("CondRelManager", typeof(CCondRelManager));
            ProhibitionManager = (CProhibitionManager)info.GetValue("ProhibitionManager", typeof(CProhibitionManager));
        }

        /// <summary>
        /// Take(Count) keeps the spare null slot of an empty manager from ever being yielded.
        /// </summary>
        public IEnumerator<CAttribute> GetEnumerator() { return ((IEnumerable<CAttribute>)m_aoAttributes).Take(Count).GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>
        /// Stores the array as it is, with its length of Count, or 1 when empty, alongside Count,
        /// so deserialization restores the same layout.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("QstOffset", QstOffset);
            info.AddValue("Count", Count);
            info.AddValue("m_aoAttributes", m_aoAttributes);
            info.AddValue("CondRelManager", CondRelManager);
            info.AddValue("ProhibitionManager", ProhibitionManager);
        }
    }
}
