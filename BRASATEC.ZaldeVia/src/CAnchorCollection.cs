/*
 * Stores an ordered list of anchors in an array sized to Count, except that an empty collection
 * keeps a one-slot array. The Add methods and Append grow the array with Array.Resize. Save writes
 * a version line, the count and then each anchor, and Load reads them back into fresh CAnchor
 * objects. GetQstObjectText and GetQstObjectAlign build parallel item lists, one entry per anchor
 * in the same order.
 */
using System;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    //*************************************************************************
    /// <summary>
    /// Anchor collection class for use in the ACBC fixed number of levels attribute
    /// editor and the CBC fixed number of levels/random number attributes attribute
    /// editor.  This class is used to set the scale and type for anchors.
    /// </summary>
    //*************************************************************************
    [Serializable]
    public class CAnchorCollection : IPersistant, ISerializable, ICloneable<CAnchorCollection>
    {
        /// <summary>
        /// Only version 1 exists, so Load never asks the user to convert.
        /// </summary>
        private const Int32 CurrentVersion = 1;

        /// <summary>
        /// Holds Count anchors; when Count is 0 the array still has one slot, so its Length is not
        /// the count.
        /// </summary>
        private CAnchor[] m_aoAnchors;

        public IQstItem GetQstObjectText(CSymbolTables oSymbolTables)
        {
            var oItemFactory = new CQstItemFactory();
            var oItemList = new CQstItemList();
            for (int i = 0; i < Count; i++)
            {
                // Each anchor's text goes through ScriptMethods.ESTEP with the given symbol tables
                // before it becomes a string item.
                oItemList.AddItem(oItemFactory.GetNewString(ScriptMethods.ESTEP(m_aoAnchors[i].Text, oSymbolTables)));
            }
            return oItemList;
        }

        public IQstItem GetQstObjectAlign(CSymbolTables oSymbolTables)
        {
            var oItemFactory = new CQstItemFactory();
            var oItemList = new CQstItemList();
            for (int i = 0; i <= Count - 1; i++)
            {
                // DEFAULT alignment becomes an empty string and any other value becomes its
                // lower-cased name from EAlign.EnumToString, so entry i still matches anchor i in
                // GetQstObjectText.
                oItemList.AddItem(m_aoAnchors[i].Align == EAlign.Enum.DEFAULT
                    ? oItemFactory.GetNewString("")
                    : oItemFactory.GetNewString(EAlign.EnumToString(m_aoAnchors[i].Align).ToLower()));
            }
            return oItemList;
        }

        #region Studyfile Methods
        /// <summary>
        /// Loads from studyfile.
        /// </summary>
        /// <param name="oStudyFile"></param>
        public void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oAction = null;
            bool bAskUser = true;

            switch (lVersion)
            {
                case 1:
                    oAction = ReadStudyFileCurrentVersion;
                    bAskUser = false;
                    break;

                default:
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (bAskUser && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            oAction(oStudyFile);
        }

        /// <summary>
        /// Writes to studyfile.
        /// </summary>
        /// <param name="oStudyFile"></param>
        public void Save(CStudyFile oStudyFile)
        {
            // Version and count are written as text lines; Load reads them back with ReadLineInt32
            // in the same order.
            oStudyFile.Stream.WriteLine(CurrentVersion.ToString());

            oStudyFile.Stream.WriteLine(Count.ToString());
            for (int i = 0; i < Count; i++)
            {
                m_aoAnchors[i].Save(oStudyFile);
            }
        }
        #endregion

        #region Studyfile Methods - Private
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            Count = oStudyFile.Stream.ReadLineInt32();
            // A zero count still gets a one-slot array, matching the constructor and RemoveAll.
            m_aoAnchors = Count > 0 ? new CAnchor[Count] : new CAnchor[1];

            for (int i = 0; i < Count; i++)
            {
                m_aoAnchors[i] = new CAnchor();
                m_aoAnchors[i].Load(oStudyFile);
            }
        }
        #endregion

        #region Study Verification Methods
        //*********************************************************************
        /// <summary>
        /// Verifies a anchors with a text value.
        /// </summary>
        /// <param name="oStudy">Study object</param>
        /// <param name="oSymbolTables">Symbol table used for script validation</param>
        /// <param name="oResults">Collection of verification results</param>
        /// <param name="strPrefix">Message prefix string</param>
        //*********************************************************************
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            for (int i = 0; i < Count; i++)
            {
                // Labels are numbered from 1 in messages, e.g. the third anchor is reported under
                // the prefix followed by Label 3 - .
                ScriptMethods.VerifyScriptInText(m_aoAnchors[i].Text, oSymbolTables, oResults, strPrefix + "Label " + (i + 1) + " - ");
            }
        }
        #endregion

        #region Public Properties
        public Int32 Count { get; private set; }

        /// <summary>
        /// Valid indexes run from 0 to Count - 1.
        /// </summary>
        public CAnchor this[int lIndex]
        {
            get
            {
                return m_aoAnchors[lIndex];
            }
            set
            {
                m_aoAnchors[lIndex] = value;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Inserts at lIndex, or appends when lIndex is -1, shifting later anchors down one; e.g.
        /// [A, B, C] with Add(X, 1) grows to 4, moves C then B, and gives [A, X, B, C].
        /// </summary>
        public void Add(CAnchor oAnchor, int lIndex)
        {
            // Put it on the bottom if lIndex is set to -1.
            if (lIndex == -1)
            {
                lIndex = Count;
            }

            Count = Count + 1;
            // Resize keeps the existing entries in place, so the loop below only moves references.
            Array.Resize(ref m_aoAnchors, Count);

            for (int i = Count - 1; i >= lIndex + 1; i--)
            {
                m_aoAnchors[i] = m_aoAnchors[i - 1];
            }

            m_aoAnchors[lIndex] = oAnchor;
        }

        public void Add(CAnchor oAnchor)
        {
            Add(oAnchor, -1);
        }

        /// <summary>
        /// Always appends a new anchor built from the given text and alignment.
        /// </summary>
        public void AddNewAnchor(string strAnchorText, EAlign.Enum lAnchorAlign)
        {
            Count = Count + 1;
            Array.Resize(ref m_aoAnchors, Count);
            m_aoAnchors[Count - 1] = new CAnchor
            {
                Text = strAnchorText,
                Align = lAnchorAlign
            };
        }

        /// <summary>
        /// Appends the given anchors to this anchor collection.
        /// </summary>
        /// <param name="oAnchors">Anchors to append</param>
        public void Append(CAnchorCollection oAnchors)
        {
            // Appends new copies of the other collection's anchors, so later edits to an anchor in
            // either collection do not show in the other.
            var lOldCount = Count;
            Count += oAnchors.Count;
            Array.Resize(ref m_aoAnchors, Count);

            for (int i = 0; i < oAnchors.Count; i++)
            {
                m_aoAnchors[lOldCount + i] = new CAnchor { Text = oAnchors[i].Text, Align = oAnchors[i].Align };
            }
        }

        /// <summary>
        /// Makes copy of anchor collection.
        /// </summary>
        /// <returns></returns>
        public CAnchorCollection Clone()
        {
            // Deep copy: each anchor is cloned, and Add with no index appends, so the order is
            // kept.
            var oClone = new CAnchorCollection();
            for (int i = 0; i < Count; i++)
            {
                oClone.Add(m_aoAnchors[i].Clone());
            }
            return oClone;
        }

        #region System.ICloneable Members
        object System.ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        /// <summary>
        /// Removes all anchors from this anchor collection.
        /// </summary>
        public void RemoveAll()
        {
            // Drops all anchors and returns to the one-slot empty array.
            Count = 0;
            m_aoAnchors = new CAnchor[1];
        }
        #endregion

        #region Constructors
        public CAnchorCollection()
        {
            Count = 0;
            m_aoAnchors = new CAnchor[1];
        }
        #endregion

        #region Serialization
        /// <summary>
        /// Count and the array are restored under the keys m_lNumAnchors and m_aoAnchors, which
        /// must match GetObjectData; an empty collection restores its one-slot array.
        /// </summary>
        public CAnchorCollection(SerializationInfo info, StreamingContext context)
        {
            Count = info.GetInt32("m_lNumAnchors");
            m_aoAnchors = (CAnchor[])info.GetValue("m_aoAnchors", typeof(CAnchor[]));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("m_lNumAnchors", Count);
            info.AddValue("m_aoAnchors", m_aoAnchors);
        }
        #endregion
    }
}
