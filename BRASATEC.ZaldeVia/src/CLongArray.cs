using System;
using System.Collections;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Resizable list of integers (index lists, counts, attribute sets); grows with zero entries and
    /// shrinks from the end. In the study file it is a version line, a count line and one value a line.
    /// </summary>
    [Serializable]
    public class CLongArray : IEnumerable<int>, IPersistant
    {
        private List<int> m_alValues = new List<int>();

        public int Count
        {
            get { return m_alValues.Count; }
        }

        public int this[int lIndex]
        {
            get { return m_alValues[lIndex]; }
            set { m_alValues[lIndex] = value; }
        }

        public void Add(int lValue)
        {
            m_alValues.Add(lValue);
        }

        /// <summary>
        /// The value at lIndex, as the indexer reads it.
        /// </summary>
        public int GetItem(int lIndex)
        {
            return m_alValues[lIndex];
        }

        public bool Exists(int lValue)
        {
            return m_alValues.Contains(lValue);
        }

        /// <summary>
        /// The index of the first entry equal to lValue, or -1.
        /// </summary>
        public int Find(int lValue)
        {
            return m_alValues.IndexOf(lValue);
        }

        /// <summary>
        /// The index of the last entry equal to lValue, or -1.
        /// </summary>
        public int ReverseFind(int lValue)
        {
            return m_alValues.LastIndexOf(lValue);
        }

        /// <summary>
        /// Removes the entry at lIndex; the later entries move down one place.
        /// </summary>
        public void Remove(int lIndex)
        {
            m_alValues.RemoveAt(lIndex);
        }

        /// <summary>
        /// Growing pads with 0, shrinking drops the highest indices; values below the new size are kept.
        /// </summary>
        public void SetSize(int lSize)
        {
            if (lSize > m_alValues.Count)
            {
                m_alValues.AddRange(new int[lSize - m_alValues.Count]);
            }
            else if (lSize < m_alValues.Count)
            {
                m_alValues.RemoveRange(lSize, m_alValues.Count - lSize);
            }
        }

        public void RemoveAll()
        {
            m_alValues.Clear();
        }

        /// <summary>
        /// Adds the values (another CLongArray, an int[] ...) after this array's values; null adds nothing.
        /// </summary>
        public void Append(IEnumerable<int> oValues)
        {
            if (oValues == null)
                return;

            m_alValues.AddRange(oValues);
        }

        public void Sort(ESortOrder.Enum enumSortOrder)
        {
            m_alValues.Sort();
            if (enumSortOrder == ESortOrder.Enum.DESCENDING)
            {
                m_alValues.Reverse();
            }
        }

        /// <summary>
        /// A copy of the values; an empty array when there are none.
        /// </summary>
        public int[] ToArray()
        {
            return m_alValues.ToArray();
        }

        public CLongArray Clone()
        {
            // The copy has its own list, so later changes to either array do not affect the other.
            return new CLongArray { m_alValues = new List<int>(m_alValues) };
        }

        public void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineLong();
            if (lVersion != 1)
            {
                throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            m_alValues.Clear();
            int lCount = oStudyFile.Stream.ReadLineLong();
            for (int i = 0; i < lCount; i++)
            {
                m_alValues.Add(oStudyFile.Stream.ReadLineLong());
            }
        }

        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLineLong(1);
            oStudyFile.Stream.WriteLineLong(m_alValues.Count);
            foreach (int lValue in m_alValues)
            {
                oStudyFile.Stream.WriteLineLong(lValue);
            }
        }

        public IEnumerator<int> GetEnumerator()
        {
            return m_alValues.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
