/*
 * Keeps an ordered, growable list of booleans behind indexed access, resizing, appending and
 * copying, with every member working on one private list.
 */
using System;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    public class CBooleanArray
    {
        private List<Boolean> m_abValues = new List<Boolean>();

        public int Count
        {
            get { return m_abValues.Count; }
        }

        public void Add(bool bValue)
        {
            m_abValues.Add(bValue);
        }

        public bool this[int lIndex]
        {
            get { return m_abValues[lIndex]; }
            set { m_abValues[lIndex] = value; }
        }

        public bool Exists(bool bValue)
        {
            // True if any stored value equals bValue; false for an empty list.
            return m_abValues.Exists(delegate(bool x) { return x == bValue; });
        }

        /// <summary>
        /// Growing pads with false, the bool default, and shrinking drops values from the end; e.g.
        /// 5 values and SetSize(3) removes indexes 3 and 4.
        /// </summary>
        public void SetSize(int lSize)
        {
            if (lSize == 0)
            {
                RemoveAll();
                return;
            }

            if (lSize > m_abValues.Count)
            {
                m_abValues.AddRange(new bool[lSize - m_abValues.Count]);
            }

            if (lSize < m_abValues.Count)
            {
                m_abValues.RemoveRange(lSize, m_abValues.Count - lSize);
            }
        }

        public void RemoveAll()
        {
            m_abValues.Clear();
        }

        public void Append(CBooleanArray oArray)
        {
            if (oArray.Count == 0)
                return;

            m_abValues.AddRange(oArray.m_abValues);
        }

        public bool[] ToArray()
        {
            bool[] abValues = null;

            if (m_abValues.Count > 0)
            {
                // An empty list yields null, not a zero-length array, so callers must check for
                // null.
                abValues = m_abValues.ToArray();
            }

            return abValues;
        }

        public CBooleanArray Clone()
        {
            // The new list holds its own copy of the values, so later changes to either instance
            // do not affect the other.
            return new CBooleanArray { m_abValues = new List<bool>(m_abValues) };
        }
    }
}
