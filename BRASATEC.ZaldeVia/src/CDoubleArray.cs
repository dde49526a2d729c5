using System;
using System.Collections;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Resizable list of doubles (utilities, responses, level values); grows with zero entries and
    /// shrinks from the end. In the study file it is a version line, a count line and one value a line.
    /// </summary>
    [Serializable]
    public class CDoubleArray : IEnumerable<double>, IPersistant
    {
        private List<double> m_adValues = new List<double>();

        public int Count
        {
            get { return m_adValues.Count; }
        }

        public double this[int lIndex]
        {
            get { return m_adValues[lIndex]; }
            set { m_adValues[lIndex] = value; }
        }

        public void Add(double dValue)
        {
            m_adValues.Add(dValue);
        }

        /// <summary>
        /// The value at lIndex, as the indexer reads it.
        /// </summary>
        public double GetItem(int lIndex)
        {
            return m_adValues[lIndex];
        }

        public bool Exists(double dValue)
        {
            return m_adValues.Contains(dValue);
        }

        /// <summary>
        /// Growing pads with 0, shrinking drops the highest indices; values below the new size are kept.
        /// </summary>
        public void SetSize(int lSize)
        {
            if (lSize > m_adValues.Count)
            {
                m_adValues.AddRange(new double[lSize - m_adValues.Count]);
            }
            else if (lSize < m_adValues.Count)
            {
                m_adValues.RemoveRange(lSize, m_adValues.Count - lSize);
            }
        }

        public void RemoveAll()
        {
            m_adValues.Clear();
        }

        /// <summary>
        /// Adds the values (another CDoubleArray, a double[] ...) after this array's values; null adds nothing.
        /// </summary>
        public void Append(IEnumerable<double> oValues)
        {
            if (oValues == null)
                return;

            m_adValues.AddRange(oValues);
        }

        public void Sort(ESortOrder.Enum enumSortOrder)
        {
            m_adValues.Sort();
            if (enumSortOrder == ESortOrder.Enum.DESCENDING)
            {
                m_adValues.Reverse();
            }
        }

        /// <summary>
        /// A copy of the values; an empty array when there are none.
        /// </summary>
        public double[] ToArray()
        {
            return m_adValues.ToArray();
        }

        public CDoubleArray Clone()
        {
            // The copy has its own list, so later changes to either array do not affect the other.
            return new CDoubleArray { m_adValues = new List<double>(m_adValues) };
        }

        public void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineLong();
            if (lVersion != 1)
            {
                throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            m_adValues.Clear();
            int lCount = oStudyFile.Stream.ReadLineLong();
            for (int i = 0; i < lCount; i++)
            {
                m_adValues.Add(oStudyFile.Stream.ReadLineDouble());
            }
        }

        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLineLong(1);
            oStudyFile.Stream.WriteLineLong(m_adValues.Count);
            foreach (double dValue in m_adValues)
            {
                oStudyFile.Stream.WriteLine(dValue);
            }
        }

        public IEnumerator<double> GetEnumerator()
        {
            return m_adValues.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
