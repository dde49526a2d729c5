using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A set of effects between attributes, as zero-based attribute index pairs: a pair of one attribute with
    /// itself is its main effect, a pair of two attributes their interaction (the design test's effects, the
    /// interactions an analysis estimates). The pairs keep the order they were added in; InitializeIterator and
    /// GetNext walk them. Attribute inserts, removals and moves renumber the pairs, and a removal drops the
    /// pairs of the removed attribute. In the study file it is a version line, a count line and one
    /// "attribute,attribute" line a pair.
    /// </summary>
    [Serializable]
    public class CEffects : IEnumerable<KeyValuePair<int, int>>, IPersistant
    {
        private const int CurrentVersion = 1;

        private List<KeyValuePair<int, int>> m_aoPairs = new List<KeyValuePair<int, int>>();

        [NonSerialized]
        private int m_lIterator;

        public int Count
        {
            get { return m_aoPairs.Count; }
        }

        public KeyValuePair<int, int> this[int lIndex]
        {
            get { return m_aoPairs[lIndex]; }
        }

        /// <summary>
        /// Adds the effect of two attributes (the same index twice for a main effect) unless it is already in
        /// the set, in either order.
        /// </summary>
        public void Add(int lAtt1, int lAtt2)
        {
            if (!Exists(lAtt1, lAtt2))
            {
                m_aoPairs.Add(new KeyValuePair<int, int>(lAtt1, lAtt2));
            }
        }

        public bool Exists(int lAtt1, int lAtt2)
        {
            return m_aoPairs.Any(p => (p.Key == lAtt1 && p.Value == lAtt2) || (p.Key == lAtt2 && p.Value == lAtt1));
        }

        public void Remove(int lAtt1, int lAtt2)
        {
            m_aoPairs.RemoveAll(p => (p.Key == lAtt1 && p.Value == lAtt2) || (p.Key == lAtt2 && p.Value == lAtt1));
        }

        public void Clear()
        {
            m_aoPairs.Clear();
        }

        /// <summary>
        /// True when any effect involves the attribute.
        /// </summary>
        public bool UsesAtt(int lAtt)
        {
            return m_aoPairs.Any(p => p.Key == lAtt || p.Value == lAtt);
        }

        /// <summary>
        /// Starts a walk over the pairs with GetNext.
        /// </summary>
        public void InitializeIterator()
        {
            m_lIterator = 0;
        }

        /// <summary>
        /// Gives the next pair of the walk; false once every pair was given.
        /// </summary>
        public bool GetNext(ref int lAtt1, ref int lAtt2)
        {
            if (m_lIterator >= m_aoPairs.Count)
            {
                return false;
            }

            lAtt1 = m_aoPairs[m_lIterator].Key;
            lAtt2 = m_aoPairs[m_lIterator].Value;
            m_lIterator++;
            return true;
        }

        private void Renumber(Func<int, int> oMap)
        {
            m_aoPairs = m_aoPairs.Select(p => new KeyValuePair<int, int>(oMap(p.Key), oMap(p.Value))).ToList();
        }

        /// <summary>
        /// An attribute was inserted at lAttIdx: the attributes from there on move up one.
        /// </summary>
        public void HandleInsertAtt(int lAttIdx)
        {
            Renumber(a => a >= lAttIdx ? a + 1 : a);
        }

        /// <summary>
        /// The attribute at lAttIdx was removed: its effects go, the later attributes move down one.
        /// </summary>
        public void HandleRemoveAtt(int lAttIdx)
        {
            m_aoPairs.RemoveAll(p => p.Key == lAttIdx || p.Value == lAttIdx);
            Renumber(a => a > lAttIdx ? a - 1 : a);
        }

        /// <summary>
        /// The attribute at lAttIdx swapped places with the one after it.
        /// </summary>
        public void HandleMoveAttDown(int lAttIdx)
        {
            Renumber(a => a == lAttIdx ? a + 1 : (a == lAttIdx + 1 ? a - 1 : a));
        }

        /// <summary>
        /// The attribute at lAttIdx swapped places with the one before it.
        /// </summary>
        public void HandleMoveAttUp(int lAttIdx)
        {
            Renumber(a => a == lAttIdx ? a - 1 : (a == lAttIdx - 1 ? a + 1 : a));
        }

        public CEffects Clone()
        {
            return new CEffects { m_aoPairs = new List<KeyValuePair<int, int>>(m_aoPairs) };
        }

        public void Load(CStudyFile oStudyFile)
        {
            LoadPairs(oStudyFile, CurrentVersion, m_aoPairs);
        }

        public void Save(CStudyFile oStudyFile)
        {
            SavePairs(oStudyFile, CurrentVersion, m_aoPairs);
        }

        /// <summary>
        /// Reads a pair list as Save writes it (version line, count line, one "a,b" line a pair)
        /// into aoPairs; a version other than lVersion is refused.
        /// </summary>
        internal static void LoadPairs(CStudyFile oStudyFile, int lVersion, List<KeyValuePair<int, int>> aoPairs)
        {
            int lFileVersion = oStudyFile.Stream.ReadLineInt32();
            if (lFileVersion != lVersion)
            {
                throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            aoPairs.Clear();
            int lCount = oStudyFile.Stream.ReadLineInt32();
            for (int i = 0; i < lCount; i++)
            {
                int[] alPair;
                int lNumValues;
                oStudyFile.Stream.ReadLineInt32Array(out alPair, out lNumValues);
                aoPairs.Add(new KeyValuePair<int, int>(alPair[0], alPair[1]));
            }
        }

        /// <summary>
        /// Writes a pair list: the version line, the count line, one "a,b" line a pair.
        /// </summary>
        internal static void SavePairs(CStudyFile oStudyFile, int lVersion, List<KeyValuePair<int, int>> aoPairs)
        {
            oStudyFile.Stream.WriteLine(lVersion);
            oStudyFile.Stream.WriteLine(aoPairs.Count);
            foreach (KeyValuePair<int, int> oPair in aoPairs)
            {
                oStudyFile.Stream.WriteLineInt32Array(new[] { oPair.Key, oPair.Value }, 2);
            }
        }

        public IEnumerator<KeyValuePair<int, int>> GetEnumerator()
        {
            return m_aoPairs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
