using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The prohibited item pairs of a MaxDiff design: two list items (zero-based) that never appear in one set.
    /// Item inserts, deletions and moves of the exercise's list renumber the pairs, and a deletion drops the
    /// pairs of the deleted item. In the study file it is a version line, a count line and one
    /// "item,item" line a pair.
    /// </summary>
    [Serializable]
    public class CMaxDiffProhibitions : IPersistant
    {
        private const int CurrentVersion = 1;

        private List<KeyValuePair<int, int>> m_aoPairs = new List<KeyValuePair<int, int>>();

        public int Count
        {
            get { return m_aoPairs.Count; }
        }

        public void GetProhibition(int lIndex, out int lItem1, out int lItem2)
        {
            lItem1 = m_aoPairs[lIndex].Key;
            lItem2 = m_aoPairs[lIndex].Value;
        }

        /// <summary>
        /// Prohibits two items together, unless the pair (in either order) is already prohibited.
        /// </summary>
        public void Add(int lItem1, int lItem2)
        {
            if (!m_aoPairs.Any(p => (p.Key == lItem1 && p.Value == lItem2) || (p.Key == lItem2 && p.Value == lItem1)))
            {
                m_aoPairs.Add(new KeyValuePair<int, int>(lItem1, lItem2));
            }
        }

        public void Remove(int lIndex)
        {
            m_aoPairs.RemoveAt(lIndex);
        }

        public void RemoveAll()
        {
            m_aoPairs.Clear();
        }

        /// <summary>
        /// True when a prohibition involves the item.
        /// </summary>
        public bool HasProhibitedItems(int lItem)
        {
            return m_aoPairs.Any(p => p.Key == lItem || p.Value == lItem);
        }

        private void Renumber(Func<int, int> oMap)
        {
            m_aoPairs = m_aoPairs.Select(p => new KeyValuePair<int, int>(oMap(p.Key), oMap(p.Value))).ToList();
        }

        /// <summary>
        /// lNumItems items were inserted at lInsertIdx: the items from there on move up.
        /// </summary>
        public void HandleAddItems(int lInsertIdx, int lNumItems)
        {
            Renumber(i => i >= lInsertIdx ? i + lNumItems : i);
        }

        /// <summary>
        /// The item at lItem was deleted: its prohibitions go, the later items move down one.
        /// </summary>
        public void HandleDeleteItem(int lItem)
        {
            m_aoPairs.RemoveAll(p => p.Key == lItem || p.Value == lItem);
            Renumber(i => i > lItem ? i - 1 : i);
        }

        public void HandleMoveItemDown(int lItem)
        {
            Renumber(i => i == lItem ? i + 1 : (i == lItem + 1 ? i - 1 : i));
        }

        public void HandleMoveItemUp(int lItem)
        {
            Renumber(i => i == lItem ? i - 1 : (i == lItem - 1 ? i + 1 : i));
        }

        public bool SameAs(CMaxDiffProhibitions oOther)
        {
            return oOther != null && m_aoPairs.SequenceEqual(oOther.m_aoPairs);
        }

        public CMaxDiffProhibitions Clone()
        {
            return new CMaxDiffProhibitions { m_aoPairs = new List<KeyValuePair<int, int>>(m_aoPairs) };
        }

        public void Load(CStudyFile oStudyFile)
        {
            CEffects.LoadPairs(oStudyFile, CurrentVersion, m_aoPairs);
        }

        public void Save(CStudyFile oStudyFile)
        {
            CEffects.SavePairs(oStudyFile, CurrentVersion, m_aoPairs);
        }
    }
}
