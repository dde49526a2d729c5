/*
 * Keeps a study's list of prohibitions together with null-level settings and prohibition print
 * settings. Attribute and level edits are passed to every prohibition through the Handle methods.
 * Removing an attribute or level first drops the prohibitions that use it, then renumbers the
 * rest. Load and Save wrap each prohibition's own versioned record with a manager version, the
 * print settings and four null-level values. The data can also be exported one-based as flat or
 * nested item lists, printed, verified and compared, and InitializePairIterator must precede
 * GetNextPair, whose position is kept in fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CProhibitionManager : StorableModel<CProhibitionManager>, IEnumerable<CProhibition>
    {
        /// <summary>
        /// Manager record version; each prohibition also writes its own version line.
        /// </summary>
        private const int CurrentVersion = 2;

        #region Data Members

        /// <summary>
        /// Holds Count prohibitions. It is null on a new manager and a single null slot after
        /// emptying.
        /// </summary>
        private CProhibition[] m_aoProhibs;
        #endregion

        /// <summary>
        /// Index where GetNextPair resumes its scan.
        /// </summary>
        private int m_lPairIterator;
        /// <summary>
        /// Attribute pair GetNextPair looks for, matched in either order.
        /// </summary>
        private int m_lPairIteratorAtt1;
        private int m_lPairIteratorAtt2;

        #region Required Methods

        /// <summary>
        /// Flattens all prohibitions into one list of alternating attribute and level values, made
        /// one-based, except that level -1 is written unchanged. Entry (2,0) becomes 3, 1 and entry
        /// (2,-1) becomes 3, -1. The symbol tables argument is not read.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            CQstItemFactory oFac = new CQstItemFactory();
            CQstItemList oList = new CQstItemList();

            for (int i = 0; i < Count; i++)
            {
                for (int j = 0; j <= m_aoProhibs[i].Count - 1; j++)
                {
                    int lAtt, lLev;
                    m_aoProhibs[i].GetAttLev(j, out lAtt, out lLev);
                    oList.AddItem(oFac.GetNewLong(lAtt + 1));
                    if (lLev == -1)
                    {
                        oList.AddItem(oFac.GetNewLong(lLev));
                    }
                    else
                    {
                        oList.AddItem(oFac.GetNewLong(lLev + 1));
                    }
                }
            }
            return oList;
        }

        /// <summary>
        /// Same values as GetQstObject, but nested: one list per prohibition, holding one
        /// [attribute, level] list per entry.
        /// </summary>
        public IQstItem GetQstObjectList(CSymbolTables oSymbolTables)
        {
            CQstItemFactory oFac = new CQstItemFactory();
            CQstItemList oFullList = new CQstItemList();

            for (int i = 0; i <= Count - 1; i++)
            {
                CQstItemList oConceptList = new CQstItemList();

                for (int j = 0; j <= m_aoProhibs[i].Count - 1; j++)
                {
                    CQstItemList oAttLevList = new CQstItemList();
                    int lAtt, lLev;
                    m_aoProhibs[i].GetAttLev(j, out lAtt, out lLev);
                    oAttLevList.AddItem(oFac.GetNewLong(lAtt + 1));
                    if (lLev == -1)
                    {
                        oAttLevList.AddItem(oFac.GetNewLong(lLev));
                    }
                    else
                    {
                        oAttLevList.AddItem(oFac.GetNewLong(lLev + 1));
                    }
                    oConceptList.AddItem(oAttLevList);
                }
                oFullList.AddItem(oConceptList);
            }

            return oFullList;
        }

        #endregion

        #region IPersistant Members

        /// <summary>
        /// Same version dispatch as CProhibition.Load: version 1 asks the study file to convert and
        /// aborts if refused, and unknown versions throw.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> Read = null;
            bool bConvert = true;

            switch (lVersion)
            {
                case 1: 
                    Read = ReadStudyFileVersion1; 
                    break;
                case CurrentVersion: 
                    Read = ReadStudyFileCurrentVersion;
                    bConvert = false;
                    break;
                default:
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (bConvert && !oStudyFile.ShouldConvert()) { throw new StudyConversionCancelException("The study load has been canceled."); }

            Read(oStudyFile);
        }

        /// <summary>
        /// The order of writes must match ReadStudyFileCurrentVersion: version, count, each
        /// prohibition's own record, print settings, then the four null-level values.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(Count);
            for (int i = 0; i < Count; i++) { this.m_aoProhibs[i].Save(oStudyFile); }

            //Write Prohibitions Print Settings
            this.ProhibitionsPS.Save(oStudyFile);


            oStudyFile.Stream.WriteLine(UseNullLevels);
            oStudyFile.Stream.WriteLine(MinNullLevels);
            oStudyFile.Stream.WriteLine(MaxNullLevels);
            oStudyFile.Stream.WriteLine(NullLevelsAlignCommonAttribs);
        }

        /// <summary>
        /// A zero count leaves the one-slot placeholder array, and each prohibition then reads its
        /// own version line.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            this.Count = oStudyFile.Stream.ReadLineInt32();

            if (Count > 0)
            { this.m_aoProhibs = new CProhibition[Count]; }
            else { this.m_aoProhibs = new CProhibition[1]; }

            for (int i = 0; i < Count; i++)
            {
                m_aoProhibs[i] = new CProhibition();
                m_aoProhibs[i].Load(oStudyFile);
            }

            //Read Prohibitions Print Settings
            this.ProhibitionsPS.Load(oStudyFile);

            UseNullLevels = oStudyFile.Stream.ReadLineBoolean();
            MinNullLevels = oStudyFile.Stream.ReadLineInt32();
            MaxNullLevels = oStudyFile.Stream.ReadLineInt32();
            NullLevelsAlignCommonAttribs = oStudyFile.Stream.ReadLineBoolean();
        }

        /// <summary>
        /// Version 1 records end after the prohibitions, so the print settings and null-level
        /// properties keep their current values.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            this.Count = oStudyFile.Stream.ReadLineInt32();

            if (Count > 0) 
            { this.m_aoProhibs = new CProhibition[Count]; }
            else { this.m_aoProhibs = new CProhibition[1]; }

            for (int i = 0; i < Count; i++) 
            { 
                m_aoProhibs[i] = new CProhibition(); 
                m_aoProhibs[i].Load(oStudyFile); 
            }
        }

        #endregion

        #region IPrintableToFile Members


        /// <summary>
        /// Writes a header whose size comes from the settings (1 to 3; any other value writes
        /// none). Then come the numbered prohibition texts and, when null levels are on, their
        /// limits and each attribute's null level. bForce is not read.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            switch (Convert.ToInt32(dictSettings[PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_PROHIBITIONS_HEADER_SIZE]))
            {

                case 1:
                    oFile.Header1("Prohibitions");
                    break;
                case 2:
                    oFile.Header2("Prohibitions");
                    break;
                case 3:
                    oFile.Header3("Prohibitions");
                    break;
            }

            if (Count > 0)
            {
                oFile.WriteLine("Prohibitions are shown using (Attribute, Level) notation.");
                oFile.WriteLine("Level 0 indicates \"All Levels\"");

                // The '/' note is written only when some prohibition is not a simple pair.
                if (HasNonPairwiseProhibition())
                {
                    oFile.WriteLine("Between-concept prohibitions show a '/' between concepts.");
                }

                List<string> oProhibitions = new List<string>();
                for (int i = 0; i < Count; i++)
                {
                    oProhibitions.Add(m_aoProhibs[i].GetPrintToFileText());
                }

                oFile.NumberedList(oProhibitions);
                oFile.NewLine();
            }

            if (UseNullLevels)
            {
                oFile.Label2("Minimum Null Levels Per Concept");
                oFile.WriteLine(MinNullLevels.ToString());
                oFile.Label2("Maximum Null Levels Per Concept");
                oFile.WriteLine(MaxNullLevels.ToString());
                if (NullLevelsAlignCommonAttribs)
                {
                    oFile.WriteLine("Align Common Attributes on the Same Row");
                }

                // The attribute manager comes from the settings table and is cast without a check.
                CAttributeManager oAtts = ((CAttributeManager)dictSettings[PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTE_MANAGER]);
                if (oAtts.GetNumAttsWithNullLevels() > 0)
                {
                    // The pairs are flattened: even positions hold an attribute and odd ones its
                    // null level. So [2,4] prints Attribute 3 Null Level 5 on one line.
                    CLongArray alNullAttLevs = oAtts.GetNullAttLevs();
                    if (alNullAttLevs.Count > 0)
                    {
                        for (int i = 0; i < alNullAttLevs.Count; i++)
                        {
                            if ((i & 1) == 0)
                            {
                                oFile.WriteText("Attribute " + (alNullAttLevs[i] + 1));
                            }
                            else
                            {
                                oFile.WriteLine(" Null Level " + (alNullAttLevs[i] + 1));
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region IPotentialStudyFileError Members


        /// <summary>
        /// Adds an error-level-2 result when null levels are on and the maximum exceeds the number
        /// of attributes that have a null level. For example, a maximum of 3 with 2 such attributes
        /// fails.
        /// </summary>
        public void StudyVerify(CAttributeManager oAttMgr, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            strPrefix += "Prohibitions - ";
            if (UseNullLevels)
            {
                if (MaxNullLevels > oAttMgr.GetNumAttsWithNullLevels())
                {
                    oResults.Add(new CVerifyResult()
                    {
                        ErrorLevel = 2,
                        ErrorMessage = strPrefix + string.Format("The value for \"Maximum Null Levels Per Concept\" on the \"Null Levels\" tab in the \"Prohibitions\" dialog must be less than or equal to {0} (the number of attributes with a null level).", oAttMgr.GetNumAttsWithNullLevels())
                    });
                }
            }
        }

        #endregion

        #region Counting Properties

        /// <summary>
        /// Number of stored prohibitions, which is 0 while the array holds its one placeholder
        /// slot.
        /// </summary>
        public int Count { get; private set; }

        #endregion

        #region Protected Properties

        #region Prohibition Print Settings Properties

        public CPrintSettings ProhibitionsPS { get; set; }

        #endregion

        #region Null Level Properties

        /// <summary>
        /// Set to 0 by the constructor and kept by binary serialization; neither the study file nor
        /// Clone carries it.
        /// </summary>
        public int QstOffset { get; set; }
        public bool UseNullLevels { get; set; }

        public int MinNullLevels { get; set; }

        public int MaxNullLevels { get; set; }

        public bool NullLevelsAlignCommonAttribs { get; set; }

        #endregion

        #endregion

        #region Public Methods

        #region Indexer Methods
        /// <summary>
        /// There is no check against Count, so lIndex must be below Count.
        /// </summary>
        public CProhibition this[int lIndex]
        {
            get { return m_aoProhibs[lIndex]; }
        }
        #endregion Indexer Methods

        #region Add Methods

        /// <summary>
        /// Appends by growing the array by one slot; on a new manager Array.Resize creates the
        /// array from null. The prohibition is stored by reference, not copied.
        /// </summary>
        public void Add(CProhibition oProhib)
        {
            this.Count = Count + 1;
            Array.Resize(ref m_aoProhibs, Count);
            m_aoProhibs[Count - 1] = oProhib;
        }

        #endregion Add Methods

        /// <summary>
        /// Deep-copies each prohibition and the print settings and copies the null-level values.
        /// QstOffset and the pair iterator state stay at their defaults.
        /// </summary>
        public override CProhibitionManager Clone()
        {
            CProhibitionManager oClone = new CProhibitionManager();
            for (int i = 0; i < Count; i++)
            {
                oClone.Add(m_aoProhibs[i].Clone());
            }
            oClone.ProhibitionsPS = this.ProhibitionsPS.Clone();
            oClone.UseNullLevels = this.UseNullLevels;
            oClone.MinNullLevels = this.MinNullLevels;
            oClone.MaxNullLevels = this.MaxNullLevels;
            oClone.NullLevelsAlignCommonAttribs = this.NullLevelsAlignCommonAttribs;
            return oClone;
        }

        /// <summary>
        /// True when the prohibition lists differ in count, order or content, or when null-level
        /// use differs. Min and max are compared only when oValue has null levels on, and the
        /// alignment flag and print settings are not compared.
        /// </summary>
        public bool ChangesConjointDesign(CProhibitionManager oValue)
        {
            if (oValue.Count != Count)
            {
                return true;
            }
            for (int i = 0; i < Count; i++)
            {
                if (!m_aoProhibs[i].Equals(oValue[i]))
                {
                    return true;
                }
            }
            if (oValue.UseNullLevels != UseNullLevels)
            { return true; }
            if (oValue.UseNullLevels)
            {
                if (oValue.MinNullLevels != MinNullLevels)
                {
                    return true;
                }
                if (oValue.MaxNullLevels != MaxNullLevels)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Most entries held by any one prohibition; 0 when the manager is empty.
        /// </summary>
        public int GetLongestProhibLength()
        {
            int lMax = 0;
            for (int i = 0; i < Count; i++)
            {
                if (m_aoProhibs[i].Count > lMax)
                {
                    lMax = m_aoProhibs[i].Count;
                }
            }
            return lMax;
        }

        /// <summary>
        /// Largest per-prohibition attribute count, as given by GetNumAtts.
        /// </summary>
        public int GetMaxAtts()
        {
            int lMax = 0;
            for (int i = 0; i < this.Count; i++)
            {
                if (m_aoProhibs[i].GetNumAtts() > lMax)
                {
                    lMax = m_aoProhibs[i].GetNumAtts();
                }
            }
            return lMax;
        }

        /// <summary>
        /// Largest per-prohibition concept count, as given by GetNumConcepts.
        /// </summary>
        public int GetMaxConcepts()
        {
            int lMax = 0;
            for (int i = 0; i < this.Count; i++)
            {
                if (m_aoProhibs[i].GetNumConcepts() > lMax)
                {
                    lMax = m_aoProhibs[i].GetNumConcepts();
                }
            }
            return lMax;
        }

        /// <summary>
        /// Scans from the saved position for the next pair prohibition whose two attributes equal
        /// the iterator's pair in either order. On a hit it returns that same instance through
        /// oProhib and moves past it. Otherwise it returns false and leaves oProhib unchanged.
        /// After InitializePairIterator(1,3), a pair on attributes (3,1) matches.
        /// </summary>
        public bool GetNextPair(ref CProhibition oProhib)
        {
            CProhibition oReturnProhib = null;
            for (int i = m_lPairIterator; i < Count; i++)
            { 
                if (m_aoProhibs[i].IsPair())
                {
                    int lAtt1, lAtt2, lLev;
                    // lLev is overwritten here, since only the attributes are compared.
                    m_aoProhibs[i].GetAttLev(0, out lAtt1, out lLev);
                    m_aoProhibs[i].GetAttLev(1, out lAtt2, out lLev);

                    if ((lAtt1 == m_lPairIteratorAtt1 && lAtt2 == m_lPairIteratorAtt2) ||
                        (lAtt1 == m_lPairIteratorAtt2 && lAtt2 == m_lPairIteratorAtt1))
                    {
                        oReturnProhib = m_aoProhibs[i];
                        m_lPairIterator = i + 1;
                        break;
                    }
                }
            }
            if (oReturnProhib == null) { return false; }
            oProhib = oReturnProhib;
            return true;
        }


        #region Remove Methods
        /// <summary>
        /// Forwards to each prohibition; no prohibition is added or dropped.
        /// </summary>
        public void HandleInsertAtt(int lIdx)
        {
            for (int i = 0; i < this.Count; i++)
            {
                m_aoProhibs[i].HandleInsertAtt(lIdx);
            }
        }

        public void HandleInsertLev(int lAttIdx, int lLevIdx)
        {
            for (int i = 0; i < this.Count; i++)
            {
                m_aoProhibs[i].HandleInsertLev(lAttIdx, lLevIdx);
            }
        }

        public void HandleMoveAttDown(int lIdx)
        {
            for (int i = 0; i < Count; i++)
            {
                m_aoProhibs[i].HandleMoveAttDown(lIdx);
            }
        }

        public void HandleMoveAttUp(int lIdx)
        {
            for (int i = 0; i < Count; i++)
            {
                m_aoProhibs[i].HandleMoveAttUp(lIdx);
            }
        }

        public void HandleMoveLevDown(int lAttIdx, int lLevIdx)
        {
            for (int i = 0; i < Count; i++)
            {
                m_aoProhibs[i].HandleMoveLevDown(lAttIdx, lLevIdx);
            }
        }

        public void HandleMoveLevUp(int lAttIdx, int lLevIdx)
        {
            for (int i = 0; i < Count; i++)
            {
                m_aoProhibs[i].HandleMoveLevUp(lAttIdx, lLevIdx);
            }
        }

        /// <summary>
        /// Prohibitions using the attribute are removed first, scanning backwards so Remove's left
        /// shift cannot skip an element. Only then are the remaining indices above lIdx shifted
        /// down.
        /// </summary>
        public void HandleRemoveAtt(int lIdx)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                if (m_aoProhibs[i].UsesAtt(lIdx))
                {
                    Remove(i);
                }
            }
            for (int i = 0; i < Count; i++)
            {
                m_aoProhibs[i].HandleRemoveAtt(lIdx);
            }
        }

        /// <summary>
        /// Same two passes, applied to one level of one attribute.
        /// </summary>
        public void HandleRemoveLev(int lAttIdx, int lLevIdx)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                if (m_aoProhibs[i].UsesLev(lAttIdx, lLevIdx))
                {
                    Remove(i);
                }
            }
            for (int i = 0; i < Count; i++)
            {
                m_aoProhibs[i].HandleRemoveLev(lAttIdx, lLevIdx);
            }
        }
        #endregion

        /// <summary>
        /// True when at least one prohibition is not a single two-attribute pair.
        /// </summary>
        public bool HasNonPairwiseProhibition()
        {
            if (Count == 0) { return false; }
            bool bReturn = false;
            for (int i = 0; i < Count; i++)
            { 
                if(!m_aoProhibs[i].IsPair())
                {
                    bReturn = true;
                    break;
                }
            }
            return bReturn;
        }

        /// <summary>
        /// True when some entry names attribute lAttIdx with level -1.
        /// </summary>
        public bool IsInvolvedInAltSpec(int lAttIdx)
        {
            if (Count == 0)
            {
                return false;
            }
            bool bReturn = false;
            for (int i = 0; i < Count && !bReturn; i++)
            {
                CProhibition oProhib = m_aoProhibs[i];
                for (int j = 0; j < oProhib.Count && !bReturn; j++)
                {
                    int lAtt, lLevel;
                    oProhib.GetAttLev(j, out lAtt, out lLevel);
                    if (lAtt == lAttIdx && lLevel == -1)
                    {
                        bReturn = true;
                    }
                }
            }
            return bReturn;
        }

        /// <summary>
        /// Sets the attribute pair and restarts GetNextPair at the first prohibition.
        /// </summary>
        public void InitializePairIterator(int lAtt1, int lAtt2)
        {
            m_lPairIterator = 0;
            m_lPairIteratorAtt1 = lAtt1;
            m_lPairIteratorAtt2 = lAtt2;
        }

        /// <summary>
        /// Empties the list to the one-slot placeholder, which GetEnumerator treats as empty.
        /// </summary>
        public void RemoveAll()
        {
            this.Count = 0;
            m_aoProhibs = new CProhibition[1];
        }

        /// <summary>
        /// Scans backwards so removals do not shift items that have not been visited yet.
        /// </summary>
        public void RemoveNonPairwiseProhibitions()
        {
            for (int i = Count - 1; i >= 0; i--)
            { 
                if(!m_aoProhibs[i].IsPair())
                {
                    Remove(i);
                }
            }
        }

        /// <summary>
        /// Removes every pair prohibition on attributes lAtt1 and lAtt2, in either order; longer
        /// prohibitions using them stay.
        /// </summary>
        public void RemovePairs(int lAtt1, int lAtt2)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                if (m_aoProhibs[i].IsPair())
                {
                    int lAtt11, lLev1, lAtt21, lLev2;
                    m_aoProhibs[i].GetAttLev(0, out lAtt11, out lLev1);
                    m_aoProhibs[i].GetAttLev(1, out lAtt21, out lLev2);

                    if ((lAtt1 == lAtt11 && lAtt2 == lAtt21) ||
                        (lAtt1 == lAtt21 && lAtt2 == lAtt11))
                    {
                        Remove(i);
                    }
                }
            }
        }

        public void RemoveProhibsInvolvingAtt(int lAtt)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                if (m_aoProhibs[i].UsesAtt(lAtt))
                {
                    Remove(i);
                }
            }
        }

        public bool UsesAtt(int lAtt)
        {
            for (int i = 0; i < Count; i++)
            {
                if (m_aoProhibs[i].UsesAtt(lAtt)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Only pair prohibitions count here.
        /// </summary>
        public bool UsesAttInPairs(int lAtt)
        {
            for (int i = 0; i < Count; i++)
            {
                if (m_aoProhibs[i].IsPair() && m_aoProhibs[i].UsesAtt(lAtt)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Uses the same pair test as RemovePairs: both attributes, in either order.
        /// </summary>
        public bool UsesAttsInPairs(int lAtt1, int lAtt2)
        {
            for (int i = 0; i < Count; i++)
            {
                if (m_aoProhibs[i].IsPair())
                {
                    int lAtt11, lLev1, lAtt21, lLev2;
                    m_aoProhibs[i].GetAttLev(0, out lAtt11, out lLev1);
                    m_aoProhibs[i].GetAttLev(1, out lAtt21, out lLev2);
                    if ((lAtt1 == lAtt11 && lAtt2 == lAtt21) ||
                        (lAtt1 == lAtt21 && lAtt2 == lAtt11))
                    {
                        return true; 
                    }
                }
            }
            return false;
        }

        public bool UsesLev(int lAtt, int lLev)
        {
            for (int i = 0; i < Count; i++)
            {
                if (m_aoProhibs[i].UsesLev(lAtt, lLev)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// True only when prohibitions exist and none of their entries has level -1; an empty
        /// manager returns false.
        /// </summary>
        public bool UsesIndividualProhibitions()
        {
            if (Count == 0)
            {
                return false;
            }
            bool bReturn = false;
            for (int i = 0; i < Count && !bReturn; i++)
            {
                CProhibition oProhib = m_aoProhibs[i];
                for (int j = 0; j < oProhib.Count && !bReturn; j++)
                {
                    int lAtt, lLevel;
                    oProhib.GetAttLev(j, out lAtt, out lLevel);
                    if (lLevel == -1)
                    {
                        bReturn = true;
                    }
                }
            }
            return !bReturn;
        }
        #endregion Public Methods


        #region Private Methods

        /// <summary>
        /// Shifts later items left, then shrinks the array to Count, or resets to the one-slot
        /// array when the last item goes.
        /// </summary>
        private void Remove(int lIndex)
        {
            for (int i = lIndex; i <= Count-2; i++)
            {
                m_aoProhibs[i] = m_aoProhibs[i+1];
            }
            Count--;
            if (Count > 0)
            { Array.Resize<CProhibition>(ref m_aoProhibs, Count); }
            else { m_aoProhibs = new CProhibition[1]; }
        }

        /// <summary>
        /// Leaves the array null; null levels start off, with alignment on.
        /// </summary>
        public CProhibitionManager()
        {
            QstOffset = 0;

            Count = 0;

            //Setup Prohibitions Print Settings
            ProhibitionsPS = new CPrintSettings();

            NullLevelsAlignCommonAttribs = true;
            UseNullLevels = false;
            MinNullLevels = 0;
            MaxNullLevels = 0;
        }

        /// <summary>
        /// Keys must match GetObjectData. The array is restored as stored, including a placeholder
        /// slot.
        /// </summary>
        public CProhibitionManager(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
        {
            QstOffset = info.GetInt32("QstOffset");
            Count = info.GetInt32("Count");
            ProhibitionsPS = (CPrintSettings)info.GetValue("ProhibitionsPS", typeof(CPrintSettings));
            NullLevelsAlignCommonAttribs = info.GetBoolean("NullLevelsAlignCommonAttribs");
            UseNullLevels = info.GetBoolean("UseNullLevels");
            MinNullLevels = info.GetInt32("MinNullLevels");
            MaxNullLevels = info.GetInt32("MaxNullLevels");
            m_aoProhibs = (CProhibition[])info.GetValue("m_aoProhibs", typeof(CProhibition[]));
            m_lPairIterator = info.GetInt32("m_lPairIterator");
            m_lPairIteratorAtt1 = info.GetInt32("m_lPairIteratorAtt1");
            m_lPairIteratorAtt2 = info.GetInt32("m_lPairIteratorAtt2");
        }

        /// <summary>
        /// Writes every field, including QstOffset and the pair iterator state, which Save does not
        /// write.
        /// </summary>
        public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("QstOffset", QstOffset);
            info.AddValue("Count", Count);
            info.AddValue("ProhibitionsPS", ProhibitionsPS);
            info.AddValue("NullLevelsAlignCommonAttribs", NullLevelsAlignCommonAttribs);
            info.AddValue("UseNullLevels", UseNullLevels);
            info.AddValue("MinNullLevels", MinNullLevels);
            info.AddValue("MaxNullLevels", MaxNullLevels);
            info.AddValue("m_aoProhibs", m_aoProhibs);
            info.AddValue("m_lPairIterator", m_lPairIterator);
            info.AddValue("m_lPairIteratorAtt1", m_lPairIteratorAtt1);
            info.AddValue("m_lPairIteratorAtt2", m_lPairIteratorAtt2);
        }

        /// <summary>
        /// Returns nothing for a null array or the lone null placeholder; otherwise it enumerates
        /// the whole array.
        /// </summary>
        public IEnumerator<CProhibition> GetEnumerator()
        {
            if (m_aoProhibs == null || (m_aoProhibs.Length == 1 && m_aoProhibs[0] == null)) { return Enumerable.Empty<CProhibition>().GetEnumerator(); }
            return ((IEnumerable<CProhibition>)m_aoProhibs).GetEnumerator();
        }

        #endregion Private Methods
        /// <summary>
        /// The non-generic form delegates to the generic enumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
