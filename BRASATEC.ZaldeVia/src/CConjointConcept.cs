/*
 * Holds one level index per attribute for a single concept, using -1 to mark a hidden attribute
 * and -2 an uninitialized one. Values are persisted either to the study file as a version line
 * plus an int array, or through ISerializable under one key. The Handle methods keep the indices
 * aligned when attributes or levels elsewhere in the study are inserted, removed or reordered, and
 * a removed level turns its entry uninitialized. Equals and Clone treat the two markers as states
 * rather than plain numbers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// This class represents a virtual profile used to populate fields on the conjoint editor
    /// page.  The -1 index represents a hidden attribute, and the -2 index represents the
    /// not-of-interest (no opinion) corresponds to an uninitialized attribute 
    /// </summary>
    [Serializable]
	public class CConjointConcept : StorableModel<CConjointConcept>, 
        IEquatable<CConjointConcept>
    {
        #region Private Member Constants And Vars

        /// <summary>
        /// Written before the index array; Load rejects any other version.
        /// </summary>
        private const int CurrentVersion = 1;
        private const int Hidden = -1;
        private const int Uninitialized = -2;
        /// <summary>
        /// One entry per attribute in attribute order, where a non-negative entry is a level index.
        /// Because the field is readonly, loading and resizing change the list in place.
        /// </summary>
        private readonly List<int> m_alLevelIndices;
        
		#endregion Private Member Constants And Vars

        #region Persistance Methods

		public override void Load(CStudyFile oStudyFile)
        {
            // Only CurrentVersion is read; any other version throws with the stream's current line
            // number.
            int lFileVersion = oStudyFile.Stream.ReadLineInt32();

            Action<CStudyFile> InvokeReadMethod = null;
            bool bConvert = true;

            if (lFileVersion == CurrentVersion)
            {
                InvokeReadMethod = ReadStudyFileCurrentVersion;
                bConvert = false;
            }
            else
            {
                throw new Exception(
                    string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (bConvert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            InvokeReadMethod(oStudyFile);
        }

		public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            // Writes the whole list as one int array together with its count.
            oStudyFile.Stream.WriteLineInt32Array(m_alLevelIndices.ToArray(), m_alLevelIndices.Count);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The list is stored under the key the serialization constructor reads back.
            info.AddValue("m_alLevelIndices", m_alLevelIndices);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            int[] alLevelIndices;
            int lNumLineIndices;
            oStudyFile.Stream.ReadLineInt32Array(out alLevelIndices, out lNumLineIndices);
            // Appends to the existing list, so Load on a fresh instance yields exactly the stored
            // indices.
            m_alLevelIndices.AddRange(alLevelIndices);
        }

        #endregion Persistance Methods

        #region Level Index Methods

        public int this[int lAttIndex]
        {
            // Raw access that returns or stores the -1 and -2 markers as plain values.
            get { return m_alLevelIndices[lAttIndex]; }
            set { m_alLevelIndices[lAttIndex] = value; }
        }

        public int Count
        {
            get { return m_alLevelIndices.Count; }
        }

        public override CConjointConcept Clone()
        {
            CConjointConcept oResult = new CConjointConcept();
            // SetNumAttributes fills the copy with uninitialized entries, so uninitialized
            // positions can simply be skipped. Hidden positions are re-marked and the rest copy
            // the level, giving a concept that Equals this one.
            oResult.SetNumAttributes(Count);
			
            for (int i = 0; i < Count; i++)
            {
                if (IsUninitializedAttribute(i))
                    continue;

                if (IsHiddenAttribute(i))
                {
                    oResult.HideAttribute(i);
                }
                else
                {
                    oResult[i] = m_alLevelIndices[i];
                }
			}

            return oResult;
        }

        /// <summary>
        /// Tests if two profiles are exactly alike.
        /// </summary>
        /// <param name="oConcept">The profile to compare against the active profile.</param>
        /// <returns>
		/// Returns true if the attribute count on both profiles are equal, and for each attribute in list of 
        /// level indexes (order 0, 1, 2, ...), either 
        /// 1) both attributes are uninitialized, or
        /// 2) both are not uninitialized, and both attributes are hidden, or
        /// 3) both are not uninitialized or hidden, and both contain the same level index value.
		/// Otherwise, returns false.
		/// </returns>
        public bool Equals(CConjointConcept oConcept)
        {
            if (Count != oConcept.Count)
                return false;

            for (int i = 0; i < Count; i++)
            {
                if (IsUninitializedAttribute(i) != oConcept.IsUninitializedAttribute(i))
                    return false;

                if (IsUninitializedAttribute(i))
                    continue;

                if (IsHiddenAttribute(i) != oConcept.IsHiddenAttribute(i))
                    return false;

                if (IsHiddenAttribute(i))
                    continue;

                if (m_alLevelIndices[i] != oConcept[i])
                    return false;
            }

            return true;
        }

        public void HandleInsertAtt(int lAttIndex)
        {
            // The new attribute starts uninitialized, and the entries after it shift right.
            m_alLevelIndices.Insert(lAttIndex, Uninitialized);
        }

        public void HandleInsertLev(int lAttIdx, int lLevIdx)
        {
            // Shifts levels at or after the inserted one. The markers are negative, so a
            // non-negative lLevIdx never changes them. Example: inserting level 1 turns 1 into 2
            // and leaves 0.
            if (m_alLevelIndices[lAttIdx] >= lLevIdx)
                m_alLevelIndices[lAttIdx]++;
        }

        public void HandleRemoveAtt(int lAttIndex)
        {
            m_alLevelIndices.RemoveAt(lAttIndex);
        }

        public void HandleRemoveLev(int lAttIdx, int lLevIdx)
        {
            // The removed level becomes uninitialized and higher levels move down. Example:
            // removing level 1 turns 1 into -2 and 3 into 2, and leaves 0.
            if (m_alLevelIndices[lAttIdx] == lLevIdx)
                m_alLevelIndices[lAttIdx] = Uninitialized;
            else if (m_alLevelIndices[lAttIdx] > lLevIdx)
                m_alLevelIndices[lAttIdx]--;
        }

        public void HandleMoveAttDown(int lAttIdx)
        {
            m_alLevelIndices.MoveDown(lAttIdx);
        }

        public void HandleMoveAttUp(int lAttIdx)
        {
            m_alLevelIndices.MoveUp(lAttIdx);
        }


        public void HandleMoveLevDown(int lAttIdx, int lLevIdx)
        {
            // Swaps levels lLevIdx and lLevIdx+1 for this attribute only.
            if (m_alLevelIndices[lAttIdx] == lLevIdx)
                m_alLevelIndices[lAttIdx] = lLevIdx + 1;
            else if (m_alLevelIndices[lAttIdx] == lLevIdx + 1)
                m_alLevelIndices[lAttIdx] = lLevIdx;
        }

        public void HandleMoveLevUp(int lAttIdx, int lLevIdx)
        {
            // Swaps levels lLevIdx and lLevIdx-1 for this attribute only.
            if (m_alLevelIndices[lAttIdx] == lLevIdx)
                m_alLevelIndices[lAttIdx] = lLevIdx - 1;
            else if (m_alLevelIndices[lAttIdx] == lLevIdx - 1)
                m_alLevelIndices[lAttIdx] = lLevIdx;
        }

        public bool HasHiddenAttributes()
        {
            // True if any entry holds the hidden marker; false for an empty list.
            bool bResult = false;

            for (int i = 0; i < m_alLevelIndices.Count; i++)
            {
                if (IsHiddenAttribute(i) == true)
                {
                    bResult = true;
                    break;
                }
            }

            return bResult;
        }

        public void HideAttribute(int lAttIndex)
        {
            m_alLevelIndices[lAttIndex] = Hidden;
        }

        public bool HasUninitializedAttributes()
        {
            bool bResult = false;

            for (int i = 0; i < m_alLevelIndices.Count; i++)
            {
                if (IsUninitializedAttribute(i))
                {
                    bResult = true;
                    break;
                }
            }

            return bResult;
        }

        public bool IsCompletelyUninitialized()
        {
            // Also true for an empty list.
            bool bResult = true;

            for (int i = 0; i < m_alLevelIndices.Count; i++)
            {
                if (!IsUninitializedAttribute(i))
                {
                    bResult = false;
                    break;
                }
            }

            return bResult;
        }

        public bool IsHiddenAttribute(int lAttIndex)
        {
            return m_alLevelIndices[lAttIndex] == Hidden;
        }

        public bool IsUninitializedAttribute(int lAttIndex)
        {
            return m_alLevelIndices[lAttIndex] == Uninitialized;
        }

        public bool IsLevelUsed(int lAttIdx, int lLevIdx)
        {
            // Compares the raw entry, so a marker value passed as lLevIdx matches entries holding
            // that marker.
            return (m_alLevelIndices[lAttIdx] == lLevIdx);
        }

        public void UninitializeHiddenAttributes()
        {
            for (int i = 0; i < m_alLevelIndices.Count; i++)
            {
                // Turns every hidden entry into uninitialized and leaves level values alone.
                if (IsHiddenAttribute(i))
                    m_alLevelIndices[i] = Uninitialized;
            }
        }

        public void SetNumAttributes(int lNumIndices)
        {
            // Pads with uninitialized entries or trims from the end; entries below the new count
            // are kept.
            while (m_alLevelIndices.Count < lNumIndices)
			{
				m_alLevelIndices.Add(Uninitialized);
			}

			while (m_alLevelIndices.Count > lNumIndices)
			{
				m_alLevelIndices.RemoveAt(m_alLevelIndices.Count - 1);
			}
        }

        public void UninitializeAttribute(int lAttIndex)
        {
            m_alLevelIndices[lAttIndex] = Uninitialized;
        }

		#endregion Level Index Methods

        #region Constructors & Destructors

        public CConjointConcept()
        {
            // Starts with no entries; SetNumAttributes or Load adds them.
            m_alLevelIndices = new List<int>();
        }

        public CConjointConcept(SerializationInfo info, StreamingContext context)
        {
            // Restores the list from the key GetObjectData writes.
            m_alLevelIndices = (List<int>) info.GetValue("m_alLevelIndices", typeof(List<int>));
        }

        #endregion Constructors & Destructors
    }
}
