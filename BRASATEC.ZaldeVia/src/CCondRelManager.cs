/*
 * Keeps an ordered list of conditional relationships and the set of attributes marked invisible,
 * and turns them into print output, script-engine objects, study-file records and translation
 * entries. The relationships' order sets their 1-based number in all of these outputs. Attribute
 * and level edits go through the Handle* methods, which renumber the invisible list here and pass
 * the same call to every relationship. Save and Load write and read one fixed sequence of records.
 * The Query* methods ask the user before an edit that would change relationship tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Owns the relationship list and the invisible-attribute list, and holds references to the
    /// attribute list manager and the conditional-text print settings. It supports both study-file
    /// saving and ISerializable-style serialization.
    /// </summary>
    [Serializable()]
    public class CCondRelManager : IPrintStudy, ITranslatable, IDisposable
    {

        #region Private Member Data

        /// <summary>
        /// Written first by Save. Load maps this number to ReadStudyFileCurrentVersion, so a new
        /// format needs a new value here and a new case in Load.
        /// </summary>
        const int CurrentVersion = 2;

        /// <summary>
        /// List order is significant: a relationship's position gives its number in printed labels,
        /// verification prefixes and translation ids, and its place in the "relationships" list
        /// sent to the script engine.
        /// </summary>
        List<ICondRel> m_aoConditionalRelationships;

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds exactly one node, and only for text printing. SetTreeViewNodes relies on this count
        /// to take the node back from the front of the list.
        /// </summary>
        public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {

            // Create the node for data analysis settings
            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                CCheckTreeViewNode oNode = ConditionalTextPS.GetCheckTreeViewNode();
                oNode.Name = "Conditional Relationships";
                colTreeViewNodes.Add(oNode);
            }
        }

        /// <summary>
        /// Prints nothing unless the conditional-text node is checked or bForce is set.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            if (!ConditionalTextPS.Checked && !bForce)
                return;
            // Determine the size of the header
            int nHeaderSize = Convert.ToInt32(dictSettings[PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_COND_REL_HEADER_SIZE]);


            // Print the Header
            switch (nHeaderSize)
            {
                // A header size outside 1 to 3 prints no header, and the body still follows.
                case 1:
                    oFile.Header1("Conditional Relationships");
                    break;
                case 2:
                    oFile.Header2("Conditional Relationships");
                    break;
                case 3:
                    oFile.Header3("Conditional Relationships");
                    break;
            }

            // Attributes are stored 0-based and printed 1-based, separated by commas, so a stored
            // {0, 2} prints as "1, 3".
            if (InvisibleAttributes.Count > 0)
            {
                oFile.Label1("Attributes Not Visible");
                for (int i = 0; i < InvisibleAttributes.Count; i++)
                {
                    if (i > 0)
                        oFile.WriteText(", ");
                    oFile.WriteText((InvisibleAttributes[i] + 1).ToString());
                }
                oFile.NewLine();
            }
            // Print out each conditional relationship
            for (int i = 0; i < m_aoConditionalRelationships.Count; i++)
            {
                // Each relationship prints under a 1-based label. A blank line and a short
                // separator go only between relationships, not after the last one.
                oFile.Label1("Conditional Relationship #" + (i + 1));

                // Print the conditional relationship
                m_aoConditionalRelationships[i].PrintToFile(oFile, dictSettings, bForce);

                // Output a separator
                if (i < (m_aoConditionalRelationships.Count - 1))
                {
                    oFile.WriteLine("");
                    oFile.ShortSeparator();
                }
            }
        }

        /// <summary>
        /// Consumes the first node in the list, the one GetTreeViewNodes added for text printing,
        /// and removes it so that later consumers of the same list find their own node at index 0.
        /// Returns true only when the print settings report a change from that node. For other
        /// print methods nothing is consumed and the result is false.
        /// </summary>
        public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            bool bData = false;

            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                CCheckTreeViewNode oNode = (CCheckTreeViewNode)colTreeViewNodes[0];
                colTreeViewNodes.RemoveAt(0);

                if (ConditionalTextPS.SetCheckTreeViewNode(oNode))
                    bData = true;
            }

            return bData;
        }

        ///////////////////////////////////////////////////////////////////////
        // GetQstObject() generates the QST object represented by the current
        //   CAttributeCollection, which is then passed to the script engine.
        ///////////////////////////////////////////////////////////////////////
        public IQstItem GetQstObject(CAttributeManager oAttMgr, CSymbolTables oSymbolTables, IExercise oExercise)
        {
            // Builds the script-engine object in this order: the relationships, the zero-level
            // attributes (for CBC exercises only), the invisible attributes, then the top and
            // bottom label lists. oExercise is dereferenced without a null test, so it must be
            // supplied.
            CQstItemFactory qstObjectFactory = new CQstItemFactory();
            // Create the object to be returned
            // Use the old type for backwards compatibility
            CQstObject oQstCondRelMgr = new CQstObject();
            // The type string and the item keys below form the shape the script engine receives,
            // so renaming any of them changes that shape.
            oQstCondRelMgr.QstType = "conditional_settings";

            // Create the list of conditional relationships stored by manager
            CQstItemList oQstCondRels = new CQstItemList();

            // Each relationship gets the attribute manager's level counts, the exercise and this
            // manager's AttributeListManager, in list order.
            foreach (ICondRel oCondRel in m_aoConditionalRelationships)
                oQstCondRels.AddItem(oCondRel.GetQstObject(oAttMgr.LevelCounts, oExercise, AttributeListManager));

            // Add Data to Main Object
            oQstCondRelMgr.AddItem("relationships", oQstCondRels);

            // For ACBC, generate the qst object that says which attributes are involved in the screening
            if (oExercise.AnalysisType == EExerciseType.Enum.CBC)
            {
                // The cast assumes that a CBC analysis type always comes with a CCbcExercise
                // instance.
                CCbcExercise oCbcExercise = (CCbcExercise)oExercise;
                CQstObject oQstZeroLevelAttributes = new CQstObject() { ObfuscateKeys = false };
                
                bool isPartialProductProfileZeroLevel = false;
                // Marks an attribute when, in a partial-profile design, its 0-based index falls
                // inside the inclusive first..last range, or when, in an alternative-specific
                // design, the prohibition manager reports it as involved. With a range of 2..4,
                // keys "3", "4" and "5" are added, each with the value 1.
                for (int i = 0; i < oCbcExercise.AttManager.Count; i++)
                {
                    // For items that are in the screening design
                    if (oCbcExercise.DesignType == ECbcDesignType.Enum.PARTIAL_PROFILE
                        && i <= oCbcExercise.CBCDesignParams.PartialProfileLastAtt
                        && i >= oCbcExercise.CBCDesignParams.PartialProfileFirstAtt)
                    {
                        isPartialProductProfileZeroLevel = true;
                    }
                    else if (oCbcExercise.DesignType == ECbcDesignType.Enum.ALT_SPECIFIC
                        && oCbcExercise.AttManager.ProhibitionManager.IsInvolvedInAltSpec(i))
                    {
                        isPartialProductProfileZeroLevel = true;
                    }

                    if (isPartialProductProfileZeroLevel)
                    {
                        oQstZeroLevelAttributes.AddItem((i + 1).ToString(), new CQstLong() { Value = 1 });
                    }

                    // The flag is reset each pass so that a match on one attribute does not carry
                    // over to the next one.
                    isPartialProductProfileZeroLevel = false;
                }
                // The key is left out entirely when no attribute qualifies, rather than sent as an
                // empty object.
                if (oQstZeroLevelAttributes.ItemCount > 0)
                    oQstCondRelMgr.AddItem("zero_level_atts", oQstZeroLevelAttributes);
            }


            // Create qst object for invisible attributes
            if (InvisibleAttributes.Count > 0)
            {
                CQstItemList oList = new CQstItemList();
                // Sent here as a plain list of 1-based numbers. The labels variant below sends the
                // same attributes as an object keyed by number.
                foreach (int nAtt in InvisibleAttributes)
                    oList.AddItem(qstObjectFactory.GetNewLong(nAtt + 1));
                oQstCondRelMgr.AddItem("invisible_attributes", oList);
            }

            // Create qst objects for text position cond rels
            if (NumTopPositionRelationships() > 0)
                oQstCondRelMgr.AddItem("top_labels", GetQstObjectTopLabels(oSymbolTables));
            if (NumBottomPositionRelationships() > 0)
                oQstCondRelMgr.AddItem("bottom_labels", GetQstObjectBottomLabels(oSymbolTables));

            // Return the object
            return oQstCondRelMgr;
        }

        /// <summary>
        /// Same output as GetQstObject, but each relationship builds its object with attribute
        /// labels, the caller supplies the level counts and list manager, and no top or bottom
        /// label lists are added. A null oExercise is allowed here and simply skips the zero-level
        /// block.
        /// </summary>
        public IQstItem GetQstObjectWithAttributeLabels(CLongArray oLevelCounts,
                                                        CSymbolTables oSymbolTables,
                                                        IExercise oExercise,
                                                        CAttributeListManager oAttributeListManager)
        {
            // Get the factory object
            CQstItemFactory qstObjectFactory = new CQstItemFactory();

            // Create the object to be returned
            // Use the old type for backwards compatibility
            CQstObject oQstCondRelMgr = new CQstObject();
            oQstCondRelMgr.QstType = "conditional_settings";

            // Create the list of conditional relationships stored by manager
            CQstItemList oQstCondRels = new CQstItemList();

            foreach (ICondRel condRel in m_aoConditionalRelationships)
                oQstCondRels.AddItem(condRel.GetQstObjectWithAttributeLabels(oLevelCounts, oSymbolTables,
                                                                        oExercise, oAttributeListManager));

            // Add Data to Main Object
            oQstCondRelMgr.AddItem("relationships", oQstCondRels);

            // Create qst object for invisible attributes
            if (InvisibleAttributes.Count > 0)
            {
                // Invisible attributes become keys: stored indices {0, 2} give {"1": 1, "3": 1}.
                CQstObject oInvisAttr = new CQstObject() { ObfuscateKeys = false };
                for (int i = 0; i < InvisibleAttributes.Count; i++)
                {
                    int nAtt = InvisibleAttributes[i] + 1;
                    oInvisAttr.AddItem(nAtt.ToString(), qstObjectFactory.GetNewLong(1));
                }
                oQstCondRelMgr.AddItem("invisible_attributes", oInvisAttr);
            }

            // For ACBC, generate the qst object that says which attributes are involved in the screening
            if (oExercise != null && oExercise.AnalysisType == EExerciseType.Enum.CBC)
            {
                // The zero-level rules are the same as in GetQstObject, but this object is added
                // after the invisible attributes instead of before them.
                CQstObject oQstZeroLevelAttributes = new CQstObject() { ObfuscateKeys = false };
                CCbcExercise oCbcExercise = (CCbcExercise)oExercise;
                bool isPartialProductProfileZeroLevel = false;
                for (int i = 0; i < oCbcExercise.AttManager.Count; i++)
                {
                    // For items that are in the screening design
                    if (oCbcExercise.DesignType == ECbcDesignType.Enum.PARTIAL_PROFILE
                        && i <= oCbcExercise.CBCDesignParams.PartialProfileLastAtt
                        && i >= oCbcExercise.CBCDesignParams.PartialProfileFirstAtt)
                    {
                        isPartialProductProfileZeroLevel = true;
                    }
                    else if (oCbcExercise.DesignType == ECbcDesignType.Enum.ALT_SPECIFIC
                        && oCbcExercise.AttManager.ProhibitionManager.IsInvolvedInAltSpec(i))
                    {
                        isPartialProductProfileZeroLevel = true;
                    }

                    if (isPartialProductProfileZeroLevel)
                    {
                        oQstZeroLevelAttributes.AddItem((i + 1).ToString(), new CQstLong() { Value = 1 });
                    }

                    isPartialProductProfileZeroLevel = false;
                }
                if (oQstZeroLevelAttributes.ItemCount > 0)
                    oQstCondRelMgr.AddItem("zero_level_atts", oQstZeroLevelAttributes);
            }

            // Return the object
            return oQstCondRelMgr;
        }

        /// <summary>
        /// Returns the label of the lBottomIndex-th (0-based) DISPLAY relationship positioned at
        /// the bottom, counting in list order. With bottom displays at list positions 1 and 4,
        /// index 1 returns the label at position 4.
        /// </summary>
        private string BottomPositionRelationshipAttributeLabel(int lBottomIndex)
        {
            int lTargetIndex = 0;
            int lBottomCount = 0;

            // Find AttributeLabel for bottom position conditional display
            // at the lBottomIndex index
            for (int i = 0; i < m_aoConditionalRelationships.Count; i++)
            {
                if (m_aoConditionalRelationships[i].RelationshipType == EConditionalRelationshipType.Enum.DISPLAY
                    && ((CCondDisplay)m_aoConditionalRelationships[i]).DisplayPosition == EConditionalTextPosition.Enum.BOTTOM)
                {
                    // Bottom Position Display Relationship Found
                    if (lBottomIndex == lBottomCount)
                    {
                        // Current bottom position display relationship index found
                        // save index and exit
                        lTargetIndex = i;
                        break;
                    }
                    lBottomCount++;
                }
            }
            // The callers below only pass indices smaller than NumBottomPositionRelationships, so
            // the loop always finds a match before it ends.
            return m_aoConditionalRelationships[lTargetIndex].AttributeLabel;
        }

        /// <summary>
        /// Produces one evaluated label string per bottom display, in list order. Each lookup
        /// rescans the whole relationship list.
        /// </summary>
        private IQstItem GetQstObjectBottomLabels(CSymbolTables oSymbolTables)
        {
            CQstItemFactory qstObjectFactory = new CQstItemFactory();
            CQstItemList oQstBottomLabels = new CQstItemList();

            for (int i = 0, n = NumBottomPositionRelationships(); i < n; ++i)
            {
                // For each in order, get AttributeLabel and add to string list

                string attLabel = BottomPositionRelationshipAttributeLabel(i);
                // The stored label goes through ESTEP with the current symbol tables, and the
                // result is what gets sent.
                string evalAttLabel = ScriptMethods.ESTEP(attLabel, oSymbolTables);

                oQstBottomLabels.AddItem(qstObjectFactory.GetNewString(evalAttLabel));
            }

            return oQstBottomLabels;
        }

        /// <summary>
        /// Top-position version of GetQstObjectBottomLabels; same ordering and evaluation.
        /// </summary>
        private IQstItem GetQstObjectTopLabels(CSymbolTables oSymbolTables)
        {
            CQstItemFactory qstObjectFactory = new CQstItemFactory();
            CQstItemList oQstTopLabels = new CQstItemList();

            for (int i = 0, n = NumTopPositionRelationships(); i < n; ++i)
            {
                // For each in order, get AttributeLabel and add to string list

                string attLabel = TopPositionRelationshipAttributeLabel(i);
                string evalAttLabel = ScriptMethods.ESTEP(attLabel, oSymbolTables);

                oQstTopLabels.AddItem(qstObjectFactory.GetNewString(evalAttLabel));
            }

            return oQstTopLabels;
        }

        /// <summary>
        /// Counts the DISPLAY relationships whose position is bottom. The cast to CCondDisplay is
        /// applied only after the type filter, so other kinds of relationship are never cast.
        /// </summary>
        private int NumBottomPositionRelationships()
        {
            return m_aoConditionalRelationships
                    .Where(t => t.RelationshipType == EConditionalRelationshipType.Enum.DISPLAY)
                    .Select(t => (CCondDisplay)t)
                    .Where(oCondDisplay => oCondDisplay.DisplayPosition == EConditionalTextPosition.Enum.BOTTOM)
                    .Aggregate(0, (current, oCondDisplay) => current + 1);
        }

        /// <summary>
        /// Counts the DISPLAY relationships whose position is top, filtering the same way as the
        /// bottom count.
        /// </summary>
        private int NumTopPositionRelationships()
        {
            return m_aoConditionalRelationships
                    .Where(t => t.RelationshipType == EConditionalRelationshipType.Enum.DISPLAY)
                    .Select(t => (CCondDisplay)t)
                    .Where(oCondDisplay => oCondDisplay.DisplayPosition == EConditionalTextPosition.Enum.TOP)
                    .Aggregate(0, (current, oCondDisplay) => current + 1);
        }

        /// <summary>
        /// Top-position version of BottomPositionRelationshipAttributeLabel, with the same 0-based
        /// counting over DISPLAY relationships in list order.
        /// </summary>
        private string TopPositionRelationshipAttributeLabel(int lTopIndex)
        {
            int lTargetIndex = 0;
            int lTopCount = 0;

            // Find AttributeLabel for top position conditional display
            // at the lTopIndex index
            for (int i = 0; i < m_aoConditionalRelationships.Count; i++)
            {
                if (m_aoConditionalRelationships[i].RelationshipType == EConditionalRelationshipType.Enum.DISPLAY
                    && ((CCondDisplay)m_aoConditionalRelationships[i]).DisplayPosition == EConditionalTextPosition.Enum.TOP)
                {
                    // Top Position Display Relationship Found
                    if (lTopIndex == lTopCount)
                    {
                        // Current top position display relationship index found
                        // save index and exit
                        lTargetIndex = i;
                        break;
                    }
                    lTopCount++;
                }
            }
            return m_aoConditionalRelationships[lTargetIndex].AttributeLabel;
        }

        /// <summary>
        /// Reads the version number first and picks a reader from it. An unknown version throws and
        /// reports the stream's current line.
        /// </summary>
        public void Load(CStudyFile oStudyFile, CAttributeManager oAttMgr)
        {
            int nFileVersion = oStudyFile.Stream.ReadLineInt32();

            Action<CStudyFile,CAttributeManager> loadMethod;
            bool isConvertible = true;

            // Version 1 is older and is read only after the study file agrees to a conversion.
            // Version 2 is the current format, so it is read without asking.
            switch (nFileVersion)
            {
                case 1:
                    loadMethod = ReadStudyFileVersion1;
                    break;
                case 2:
                    loadMethod = ReadStudyFileCurrentVersion;
                    isConvertible = false;
                    break;
                default:
                    // We don't know how to read this
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // The current version is not convertible
            if (isConvertible && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");

            // The reader runs only after the conversion check, so a cancelled conversion leaves
            // this manager unchanged.
            loadMethod(oStudyFile, oAttMgr);
        }

        /// <summary>
        /// Writes version, invisible count, each invisible index, relationship count, then each
        /// relationship's type code followed by its own data, and finally the print settings.
        /// ReadStudyFileCurrentVersion reads in exactly this order, so the two must change
        /// together.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            // Save invisible attributes
            oStudyFile.Stream.WriteLine(InvisibleAttributes.Count);
            foreach (int nAtt in InvisibleAttributes)
                oStudyFile.Stream.WriteLine(nAtt);

            oStudyFile.Stream.WriteLine(m_aoConditionalRelationships.Count);

            // Save the conditional relationships
            foreach (ICondRel oCondRel in m_aoConditionalRelationships)
            {
                // The type code is written before each relationship's data so that the reader
                // knows which class to create.
                oStudyFile.Stream.WriteLine((int)oCondRel.RelationshipType);
                oCondRel.Save(oStudyFile);
            }

            // Save conditional text settings
            ConditionalTextPS.Save(oStudyFile);
        }

        /// <summary>
        /// Replaces the invisible list and clears the relationships, so a load overwrites the
        /// current state instead of adding to it.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile, CAttributeManager oAttMgr)
        {
            int lInvisibleAttributeCount = oStudyFile.Stream.ReadLineInt32();
            InvisibleAttributes = new List<int>();

            for (int i = 0; i < lInvisibleAttributeCount; i++)
                InvisibleAttributes.Add(oStudyFile.Stream.ReadLineInt32());

            int lCondRelCount = oStudyFile.Stream.ReadLineInt32();
            m_aoConditionalRelationships.Clear();

            // Load each relationship
            for (int i = 0; i < lCondRelCount; i++)
            {
                // Create a conditional relationship of the correct type
                EConditionalRelationshipType.Enum enumType = (EConditionalRelationshipType.Enum)oStudyFile.Stream.ReadLineInt32();
                // DISPLAY_ACBC relationships get the attribute manager passed into Load before
                // they read their data.
                switch (enumType)
                {
                    case EConditionalRelationshipType.Enum.DISPLAY:
                        m_aoConditionalRelationships.Add(new CCondDisplay());
                        break;

                    case EConditionalRelationshipType.Enum.PRICE:
                        m_aoConditionalRelationships.Add(new CCondPrice());
                        break;

                    case EConditionalRelationshipType.Enum.DISPLAY_ACBC:
                        m_aoConditionalRelationships.Add(new CCondDisplayAcbc() { AttributeManager = oAttMgr });
                        break;
                }

                // The relationship for record i is added just before this call, so index i is the
                // one that reads the rest of that record.
                m_aoConditionalRelationships[i].Load(oStudyFile);
            }

            // Load conditional text settings
            ConditionalTextPS.Load(oStudyFile);
        }

        /// <summary>
        /// Version 1 has no DISPLAY_ACBC type and no print-settings block, so ConditionalTextPS
        /// keeps whatever it already held.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile, CAttributeManager oAttMgr)
        {
            int lInvisibleAttributeCount = oStudyFile.Stream.ReadLineInt32();
            InvisibleAttributes = new List<int>();

            for (int i = 0; i < lInvisibleAttributeCount; i++)
                InvisibleAttributes.Add(oStudyFile.Stream.ReadLineInt32());

            int lCondRelCount = oStudyFile.Stream.ReadLineInt32();
            m_aoConditionalRelationships.Clear();

            // Load each relationship
            for (int i = 0; i < lCondRelCount; i++)
            {
                // Create a conditional relationship of the correct type
                EConditionalRelationshipType.Enum enumType = (EConditionalRelationshipType.Enum)oStudyFile.Stream.ReadLineInt32();
                switch (enumType)
                {
                    case EConditionalRelationshipType.Enum.DISPLAY:
                        m_aoConditionalRelationships.Add(new CCondDisplay());
                        break;

                    case EConditionalRelationshipType.Enum.PRICE:
                        m_aoConditionalRelationships.Add(new CCondPrice());
                        break;
                }

                m_aoConditionalRelationships[i].Load(oStudyFile);
            }
        }

        /// <summary>
        /// Each relationship checks itself, and its messages carry the caller's prefix plus a
        /// 1-based number, such as "Conditional Relationship 2 - ".
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            for (int i = 0; i < m_aoConditionalRelationships.Count; ++i)
            {
                string strFormatHrPrefix = "Conditional Relationship " + (i + 1) + " - ";
                m_aoConditionalRelationships[i].StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + strFormatHrPrefix);
            }
        }

        #endregion

        #region ITranslatable Members

        /// <summary>
        /// Translation ids come from list position ("Cond_Rel_1_", "Cond_Rel_2_", and so on), so
        /// reordering relationships between save and load maps text to different relationships.
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            strHrPrefix += "Conditional Relationships - ";

            for (int i = 0; i < m_aoConditionalRelationships.Count; ++i)
            {
                string strFormatPrefix = "Cond_Rel_" + (i + 1) + "_";
                ((ITranslatable)m_aoConditionalRelationships[i]).LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback,
                                                                         strPrefix + strFormatPrefix, strHrPrefix);
            }
        }

        /// <summary>
        /// Uses the same position-based prefix as LoadFromLangFile, so entries saved here match the
        /// ids that load looks up.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            for (int i = 0; i < m_aoConditionalRelationships.Count; ++i)
            {
                string strFormatPrefix = "Cond_Rel_" + (i + 1) + "_";
                ((ITranslatable)m_aoConditionalRelationships[i]).SaveToLangFile(oLangFile, oCallback, strPrefix + strFormatPrefix);
            }
        }

        #endregion

        #region References To External Data

        /// <summary>
        /// Passed on to every relationship by GetQstObject, and shared by reference with clones.
        /// </summary>
        public CAttributeListManager AttributeListManager { get; set; }

        //Stores what items are displayed at the top of the page, in what order etc.
        public CPrintSettings ConditionalTextPS { get; set; }

        #endregion

        #region Helper Methods

        public int Count { get { return m_aoConditionalRelationships.Count; } }

        /// <summary>
        /// Tests the runtime type, so any CCondPrice instance counts, whatever its RelationshipType
        /// value.
        /// </summary>
        public bool HasConditionalPrice
        {
            get
            {
                return m_aoConditionalRelationships.Exists(c => c is CCondPrice);
            }
        }

        /// <summary>
        /// Holds 0-based attribute indices. Handle* calls renumber them, and Remove drops those no
        /// remaining relationship contains.
        /// </summary>
        public List<int> InvisibleAttributes { get; set; }

        /// <summary>
        /// True if at least one relationship reports the 0-based attribute as replaced; false when
        /// the list is empty.
        /// </summary>
        public bool GetIsAttributeBeingReplaced(int lAttributeIndex)
        {
            return m_aoConditionalRelationships.Any(t => t.IsAttributeBeingReplaced(lAttributeIndex));
        }

        /// <summary>
        /// Compares the 0-based index against the invisible list.
        /// </summary>
        public bool GetIsAttributeInvisible(int lAttributeIndex)
        {
            return InvisibleAttributes.Any(t => t == lAttributeIndex);
        }

        /// <summary>
        /// True if any relationship refers to the attribute at all. The Query* prompts and the
        /// invisible-list cleanup use the same test.
        /// </summary>
        public bool GetIsAttributeUsed(int lAttributeIndex)
        {
            return m_aoConditionalRelationships.Any(t => t.GetContainsAttribute(lAttributeIndex));
        }

        /// <summary>
        /// The setter replaces a relationship directly and does not prune the invisible list.
        /// </summary>
        public ICondRel this[int lIndex]
        {
            get
            {
                return m_aoConditionalRelationships[lIndex];
            }
            set
            {
                m_aoConditionalRelationships[lIndex] = value;
            }
        }

        public void Add(ICondRel oNewConditionalRelationship)
        {
            m_aoConditionalRelationships.Add(oNewConditionalRelationship);
        }

        /// <summary>
        /// The invisible list is copied, each relationship is cloned, and the print settings are
        /// cloned, so edits to the copy do not reach this instance. AttributeListManager is shared
        /// by reference.
        /// </summary>
        public CCondRelManager Clone()
        {
            return new CCondRelManager(AttributeListManager)
            {
                InvisibleAttributes = InvisibleAttributes.ToList(),
                m_aoConditionalRelationships = m_aoConditionalRelationships.Select(c => c.Clone()).ToList(),
                ConditionalTextPS = ConditionalTextPS.Clone()
            };
        }

        /// <summary>
        /// Every invisible index at or after lIdx goes up by one: inserting at 2 turns {1, 3} into
        /// {1, 4}. Relationships then renumber their own references.
        /// </summary>
        public void HandleInsertAtt(int lIdx)
        {
            // The loop runs backward and appends each updated value at the end, so appended items
            // sit past i and are never visited again.
            for (int i = InvisibleAttributes.Count - 1; i >= 0; i--)
            {
                // Atts at or after the inserted one are shifted by one
                if (InvisibleAttributes[i] >= lIdx)
                {
                    InvisibleAttributes.Add(InvisibleAttributes[i] + 1);
                    InvisibleAttributes.RemoveAt(i);
                }
            }
            foreach (ICondRel condRel in m_aoConditionalRelationships)
            {
                condRel.HandleInsertAttribute(lIdx);
            }
        }

        /// <summary>
        /// Only the relationships hold level references, so level insertion is passed straight to
        /// them.
        /// </summary>
        public void HandleInsertLev(int lAttIdx, int lLevIdx)
        {
            foreach (ICondRel condRel in m_aoConditionalRelationships)
            {
                condRel.HandleInsertLevel(lAttIdx, lLevIdx);
            }
        }

        /// <summary>
        /// Swaps attribute lIdx with lIdx + 1 in the invisible list. With {2, 3} and lIdx 2, the 3
        /// becomes 2 and the 2 becomes 3, leaving the same set in a new order.
        /// </summary>
        public void HandleMoveAttDown(int lIdx)
        {
            // Going backward with append-then-remove means each shifted value is handled once; a
            // value already changed to lIdx or lIdx + 1 is never tested again.
            for (int i = InvisibleAttributes.Count - 1; i >= 0; i--)
            {
                if (InvisibleAttributes[i] == lIdx)
                {
                    // Shift the attribute to just below its moved
                    InvisibleAttributes.Add(InvisibleAttributes[i] + 1);
                    InvisibleAttributes.RemoveAt(i);
                }
                else if (InvisibleAttributes[i] == lIdx + 1)
                {
                    // Shift the attribute that was below up to the moved one's place
                    InvisibleAttributes.Add(InvisibleAttributes[i] - 1);
                    InvisibleAttributes.RemoveAt(i);
                }
            }
            // Relationships apply the same swap to their own attribute references.
            foreach (ICondRel condRel in m_aoConditionalRelationships)
            {
                condRel.HandleMoveAttributeDown(lIdx);
            }
        }

        /// <summary>
        /// Swaps attribute lIdx with lIdx - 1: with {1, 2} and lIdx 2, the 2 becomes 1 and the 1
        /// becomes 2.
        /// </summary>
        public void HandleMoveAttUp(int lIdx)
        {
            // Uses the same backward append-then-remove walk as HandleMoveAttDown, so no value is
            // shifted twice.
            for (int i = InvisibleAttributes.Count - 1; i >= 0; i--)
            {
                if (InvisibleAttributes[i] == lIdx)
                {
                    // Shift the attribute to just above the moved one
                    InvisibleAttributes.Add(InvisibleAttributes[i] - 1);
                    InvisibleAttributes.RemoveAt(i);
                }
                else if (InvisibleAttributes[i] == lIdx - 1)
                {
                    // Shift the attribute that was above down to the one the moved one was previously
                    InvisibleAttributes.Add(InvisibleAttributes[i] + 1);
                    InvisibleAttributes.RemoveAt(i);
                }
            }
            foreach (ICondRel condRel in m_aoConditionalRelationships)
            {
                condRel.HandleMoveAttributeUp(lIdx);
            }
        }

        public void HandleMoveLevDown(int lAttIdx, int lLevIdx)
        {
            foreach (ICondRel condRel in m_aoConditionalRelationships)
            {
                condRel.HandleMoveLevelDown(lAttIdx, lLevIdx);
            }
        }

        public void HandleMoveLevUp(int lAttIdx, int lLevIdx)
        {
            foreach (ICondRel condRel in m_aoConditionalRelationships)
            {
                condRel.HandleMoveLevelUp(lAttIdx, lLevIdx);
            }
        }

        /// <summary>
        /// Relationships that use the attribute are dropped first. The invisible list and the
        /// remaining relationships then renumber their attribute references: lIdx is removed and
        /// higher indices move down by one, so removing 1 turns {1, 3} into {2}.
        /// </summary>
        public void HandleRemoveAtt(int lIdx)
        {
            // Dropping the relationships first means later renumbering only touches relationships
            // that survive.
            RemoveCondRelsInvolvingAtt(lIdx);

            // Walking backward keeps the unvisited indices valid while entries are removed or
            // re-appended.
            for (int i = InvisibleAttributes.Count - 1; i >= 0; i--)
            {
                if (InvisibleAttributes[i] == lIdx)
                    InvisibleAttributes.RemoveAt(i);
                else if (InvisibleAttributes[i] > lIdx)
                {
                    InvisibleAttributes.Add(InvisibleAttributes[i] - 1);
                    InvisibleAttributes.RemoveAt(i);
                }
            }
            foreach (ICondRel condRel in m_aoConditionalRelationships)
            {
                condRel.HandleRemoveAtt(lIdx);
            }
        }

        public void HandleRemoveLev(int lAttIdx, int lLevIdx)
        {
            foreach (ICondRel condRel in m_aoConditionalRelationships)
            {
                condRel.HandleRemoveLev(lAttIdx, lLevIdx);
            }
        }

        public void Insert(ICondRel oNewConditionalRelationship, int lIndex)
        {
            m_aoConditionalRelationships.Insert(lIndex, oNewConditionalRelationship);
        }

        /// <summary>
        /// Moves the relationship one place, which changes its number in print, verification and
        /// translation ids.
        /// </summary>
        public void MoveUp(int lIndex)
        {
            m_aoConditionalRelationships.MoveUp(lIndex);
        }

        public void MoveDown(int lIndex)
        {
            m_aoConditionalRelationships.MoveDown(lIndex);
        }

        /// <summary>
        /// Asks only when some relationship uses the attribute. The number shown is 1-based.
        /// Answering No sets bCancel; Yes leaves it as it was, so an earlier cancel by another
        /// handler stays in force.
        /// </summary>
        public void QueryAddLevels(int lAttIdx, ref bool bCancel)
        {
            if (m_aoConditionalRelationships.Any(t => t.GetContainsAttribute(lAttIdx)))
            {
                DialogResult eDlgRes = MessageBox.Show("Adding a level to attribute #" + (lAttIdx + 1) + " will cause new blank lines to be added to one or more of the conditional relationship tables.\n\n" +
                        "Are you sure you would like to add a new level?"
                        , "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                // bCancel is only ever set to true here, never cleared.
                if (eDlgRes == DialogResult.No)
                    bCancel = true;
            }
        }

        /// <summary>
        /// Stops at the first attribute that any relationship uses and asks once for the whole set.
        /// An empty list asks nothing.
        /// </summary>
        public void QueryDeleteAttributes(IList<int> oAtts, ref bool bCancel)
        {
            bool bAttUsed = false;
            foreach (int lAttIdx in oAtts)
            {
                if (m_aoConditionalRelationships.Any(t => t.GetContainsAttribute(lAttIdx)))
                    bAttUsed = true;
                if (bAttUsed)
                    break;
            }

            if (bAttUsed)
            {
                DialogResult eDlgRes = MessageBox.Show("One or more of the attributes to be deleted is currently being " +
                        "used in one or more conditional relationship tables.  If these attributes are deleted, then the " +
                        "conditional relationship tables that use them will also be deleted." +
                        "\n\nWould you like to delete the attribute(s) and their associated conditional relationship " +
                        "table(s)?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (eDlgRes == DialogResult.No)
                    bCancel = true;
            }
        }

        /// <summary>
        /// Stops checking at the first level in use and asks once for all of them. As with the
        /// attribute prompt, No sets bCancel and Yes leaves it alone.
        /// </summary>
        public void QueryDeleteLevels(int lAttIdx, IList<int> oLevs, ref bool bCancel)
        {
            bool bLevUsed = false;
            for (int i = 0; i <= oLevs.Count - 1; i++)
            {
                int lLevIdx = oLevs[i];
                if (m_aoConditionalRelationships.Any(t => t.GetContainsLevel(lAttIdx, lLevIdx)))
                    bLevUsed = true;
                if (bLevUsed)
                    break;
            }

            if (bLevUsed)
            {
                DialogResult eDlgRes = MessageBox.Show("One or more of the levels to be deleted is currently being " +
                        "used in one or more conditional relationship tables.  If these levels are deleted, then some " +
                        "of the rows of the conditional relationship tables that use them will also be deleted." +
                        "\n\nWould you like to delete the level(s) and their associated conditional relationship rows?"
                        , "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (eDlgRes == DialogResult.No)
                    bCancel = true;
            }
        }

        /// <summary>
        /// After the removal, invisible attributes that no remaining relationship contains are
        /// pruned. Removing the last relationship therefore empties the invisible list.
        /// </summary>
        public void Remove(int lIndex)
        {
            m_aoConditionalRelationships.RemoveAt(lIndex);
            CleanUnusedInvisibleAttributes();
        }

        /// <summary>
        /// Clears both lists directly without pruning, and leaves the print settings unchanged.
        /// </summary>
        public void RemoveAll()
        {
            m_aoConditionalRelationships.Clear();
            InvisibleAttributes.Clear();
        }

        /// <summary>
        /// Relationships are removed from the back so the indices not yet visited stay valid.
        /// No index is renumbered here, so the invisible list keeps the relationships' numbering:
        /// HandleRemoveAtt renumbers both afterwards, and a placeholder left in the attribute's
        /// place keeps every number.
        /// </summary>
        public void RemoveCondRelsInvolvingAtt(int lIdx)
        {
            for (int i = m_aoConditionalRelationships.Count - 1; i >= 0; i--)
            {
                // Each Remove also prunes the invisible list against the relationships that are
                // left.
                if (m_aoConditionalRelationships[i].GetContainsAttribute(lIdx))
                    Remove(i);
            }
        }

        /// <summary>
        /// Keeps only the invisible attributes that some relationship still contains.
        /// </summary>
        private void CleanUnusedInvisibleAttributes()
        {
            // A null list is replaced with an empty one and nothing else is checked.
            if (InvisibleAttributes == null)
            {
                InvisibleAttributes = new List<int>();
                return;
            }

            // Iterating backward lets RemoveAt run inside the loop without skipping the entry that
            // moves into slot i.
            for (int i = InvisibleAttributes.Count - 1; i >= 0; --i)
                if (!m_aoConditionalRelationships.Any(t => t.GetContainsAttribute(InvisibleAttributes[i])))
                    InvisibleAttributes.RemoveAt(i);
        }

        #endregion

        #region Construction, Serialization and Destruction

        /// <summary>
        /// Starts with no relationships, no invisible attributes and new print settings. The list
        /// manager may be left null.
        /// </summary>
        public CCondRelManager(CAttributeListManager oAttributeListManager = null)
        {
            AttributeListManager = oAttributeListManager;
            m_aoConditionalRelationships = new List<ICondRel>();
            InvisibleAttributes = new List<int>();
            ConditionalTextPS = new CPrintSettings();
        }

        /// <summary>
        /// Reads the four values stored by GetObjectData; the key strings must match the ones used
        /// there.
        /// </summary>
        public CCondRelManager(SerializationInfo info, StreamingContext context)
        {
            m_aoConditionalRelationships = (List<ICondRel>)info.GetValue("m_aoConditionalRelationships", typeof(List<ICondRel>));
            InvisibleAttributes = (List<int>)info.GetValue("InvisibleAttributes", typeof(List<int>));
            ConditionalTextPS = (CPrintSettings)info.GetValue("ConditionalTextPS", typeof(CPrintSettings));
            AttributeListManager = (CAttributeListManager)info.GetValue("AttributeListManager", typeof(CAttributeListManager));
        }
        /// <summary>
        /// Clears the relationship list only; the relationships themselves are not disposed here.
        /// </summary>
        public void Dispose()
        {
            m_aoConditionalRelationships.Clear();
        }

        /// <summary>
        /// Stores the same four members under the same keys that the serialization constructor
        /// reads.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("m_aoConditionalRelationships", m_aoConditionalRelationships);
            info.AddValue("InvisibleAttributes", InvisibleAttributes);
            info.AddValue("ConditionalTextPS", ConditionalTextPS);
            info.AddValue("AttributeListManager", AttributeListManager);
        }

        #endregion
    }
}
