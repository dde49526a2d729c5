/*
 * Holds one prohibition as an ordered list of (attribute, level) index pairs grouped into
 * concepts. A new concept starts each time the first entry's attribute appears again, so entries
 * (0,1),(2,0),(0,3),(2,1) form two concepts of two attributes. Load and Save read and write the
 * list one value per line behind a version number. The Handle methods renumber the stored indices
 * when attributes or levels are inserted, removed or reordered. InitializeIterator must run before
 * GetNext, which walks the entries and reports each one's concept number, while counting, printing
 * and sorting take the concept size as Count divided by the concept count.
 */
using FarPoint.Win.Spread;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CProhibition : IEquatable<CProhibition>, IPersistant, ICloneable<CProhibition>, ICloneable, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Version number written first by Save; Load reads it back to choose a reader.
        /// </summary>
        private const int CurrentVersion = 2;

        /// <summary>
        /// Entries of the prohibition. Clear and an empty load leave a single unused slot here
        /// rather than an empty array.
        /// </summary>
        private SAttLev[] m_aoAttLevs;
        /// <summary>
        /// Index of the next entry GetNext will return.
        /// </summary>
        private int m_lIteratorAttLevIdx;
        /// <summary>
        /// Concept number of the last entry GetNext returned; it starts at -1 so the first entry
        /// raises it to 0.
        /// </summary>
        private int m_lIteratorConcept;
        /// <summary>
        /// Attribute of entry 0, captured by InitializeIterator; each reappearance of it marks a
        /// new concept.
        /// </summary>
        private int m_lIteratorFirstAtt;

        #region IPersistant Members

        /// <summary>
        /// Reads the version line, then dispatches to the matching reader. Version 1 needs the
        /// study file's consent to convert, and any other version throws with the current line
        /// number.
        /// </summary>
        public void Load(CStudyFile oStudyFile)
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

            // A refused conversion aborts the load before any entry is read.
            if (bConvert && !oStudyFile.ShouldConvert()) { throw new StudyConversionCancelException("The study load has been canceled."); }

            Read(oStudyFile);
        }

        /// <summary>
        /// Writes the version, then the count, then attribute and level on separate lines per
        /// entry, which is the layout ReadStudyFileCurrentVersion expects.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(this.Count);

            for (int i = 0; i <= this.Count - 1; i++)
            {
                oStudyFile.Stream.WriteLine(m_aoAttLevs[i].Att);
                oStudyFile.Stream.WriteLine(m_aoAttLevs[i].Lev);
            }
        }

        /// <summary>
        /// Reads a count, then that many attribute/level line pairs; a zero count leaves the
        /// one-slot placeholder array.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            this.Count = oStudyFile.Stream.ReadLineInt32();
            if (this.Count > 0)
            { m_aoAttLevs = new SAttLev[this.Count]; }
            else { m_aoAttLevs = new SAttLev[1]; }

            for (int i = 0; i < this.Count; i++)
            {
                m_aoAttLevs[i].Att = oStudyFile.Stream.ReadLineInt32();
                m_aoAttLevs[i].Lev = oStudyFile.Stream.ReadLineInt32();
            }
        }

        /// <summary>
        /// Version 1 records hold exactly two entries and no count line. When the first attribute
        /// is larger, e.g. (4,0),(1,2), the single-concept sort reorders them to (1,2),(4,0) so
        /// attributes ascend.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            this.Count = 2;
            m_aoAttLevs = new SAttLev[this.Count];
            for (int i = 0; i < this.Count; i++)
            {
                m_aoAttLevs[i].Att = oStudyFile.Stream.ReadLineInt32();
                m_aoAttLevs[i].Lev = oStudyFile.Stream.ReadLineInt32();
            }
            if (m_aoAttLevs[0].Att > m_aoAttLevs[1].Att)
            {
                SortWithinConcepts(1);
            }
        }

        #endregion


        #region Counting Properties
        
        /// <summary>
        /// Number of used entries, which is 0 while the array still holds its one placeholder slot.
        /// </summary>
        public int Count { get; private set; }

        #endregion

        /// <summary>
        /// Appends one entry, growing the array by one slot per call; on a new instance
        /// Array.Resize creates the array from null.
        /// </summary>
        public void AddAttLev ( int lAtt, int lLev )
        {
            Count = Count + 1;
            Array.Resize(ref m_aoAttLevs, Count);
            m_aoAttLevs[Count-1].Att = lAtt;
            m_aoAttLevs[Count - 1].Lev = lLev;
        }

        /// <summary>
        /// Builds the copy entry by entry through AddAttLev, so it gets its own array; iterator
        /// state is not carried over.
        /// </summary>
        public CProhibition Clone() 
        {
            CProhibition oNewProhib = new CProhibition();
            for (int i = 0; i< this.Count; i++ )
            {
                oNewProhib.AddAttLev(m_aoAttLevs[i].Att, m_aoAttLevs[i].Lev);
            }
            return oNewProhib;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Empties the list and resets to the same one-slot placeholder array an empty load uses.
        /// </summary>
        public void Clear()
        {
            this.Count = 0;
            this.m_aoAttLevs = new SAttLev[1];
        }

        /// <summary>
        /// Equal only when both hold the same entries in the same order; the same pairs in another
        /// order compare unequal.
        /// </summary>
        public bool Equals(CProhibition oValue)
        {
            bool bResult = true;
            if (oValue.Count != this.Count)
            {
                bResult = false;
            }
            else
            {
                for (int i = 0; i < this.Count; i++)
                {
                    int lAtt, lLev;
                    oValue.GetAttLev(i, out lAtt, out lLev);
                    if (lAtt != m_aoAttLevs[i].Att || lLev != m_aoAttLevs[i].Lev)
                    {
                        bResult = false;
                        break;
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Distinct attribute indices read from the backing array, in order of first appearance.
        /// </summary>
        public int[] GetUsedAtts()
        {
            return m_aoAttLevs.Select((a) => a.Att).Distinct().ToArray();
        }

        /// <summary>
        /// There is no check against Count, so lIndex must be below Count.
        /// </summary>
        public void GetAttLev(int lIndex, out int lAtt, out int lLev) 
        {
            lAtt = m_aoAttLevs[lIndex].Att;
            lLev = m_aoAttLevs[lIndex].Lev;
        }

        /// <summary>
        /// Returns false once all entries are consumed, leaving the ref arguments unchanged. For
        /// entries (0,1),(2,0),(0,3),(2,1) the reported concepts are 0,0,1,1, because each entry
        /// with the first attribute starts a new concept.
        /// </summary>
        public bool GetNext(ref int lConcept, ref int lAtt, ref int lLev)
        {
            bool bHasNext;
            if (m_lIteratorAttLevIdx < this.Count)
            {
                lAtt = m_aoAttLevs[m_lIteratorAttLevIdx].Att;
                if (lAtt == this.m_lIteratorFirstAtt)
                {
                    m_lIteratorConcept++;
                }
                lConcept = m_lIteratorConcept;
                lLev = m_aoAttLevs[m_lIteratorAttLevIdx].Lev;
                m_lIteratorAttLevIdx++;
                bHasNext = true;
            }
            else
            {
                bHasNext = false;
            }
            return bHasNext;
        }

        /// <summary>
        /// Attributes per concept: Count divided by the concept count, rounded by Convert.ToInt32.
        /// For example, 4 entries over 2 concepts gives 2.
        /// </summary>
        public int GetNumAtts()
        {
            return (this.Count == 0) ? 0 : Convert.ToInt32((double)Count / (double) GetNumConcepts());
        }

        /// <summary>
        /// Counts how often entry 0's attribute occurs, each occurrence being the start of a
        /// concept; an empty list has 0 concepts.
        /// </summary>
        public int GetNumConcepts()
        {
            if (this.Count == 0) { return 0; }
            int lInitAtt = m_aoAttLevs[0].Att;
            int lNumConcepts = 1;
            for (int i = 1; i < this.Count; i++)
            {
                if (m_aoAttLevs[i].Att == lInitAtt)
                {
                    lNumConcepts++;
                }
            }
            return lNumConcepts;
        }

        /// <summary>
        /// Prints each entry one-based as (Att, Lev), so level -1 prints as 0, and puts '/ ' before
        /// each entry that starts a new concept block. Entries (0,1),(2,0),(0,3),(2,1) print as (1,
        /// 2) (3, 1) / (1, 4) (3, 2).
        /// </summary>
        public string GetPrintToFileText()
        {
            int lNumConcepts = GetNumConcepts();
            string strTitle = "";

            for (int i = 0; i < this.Count; i++)
            {
                if (i > 0) 
                {
                    strTitle += " ";
                    // Block boundaries come from index arithmetic with the per-concept size, not
                    // from the attribute values.
                    if (lNumConcepts > 1 && (i % Convert.ToInt32((double)Count / (double)lNumConcepts) == 0) )
                    {
                        strTitle += "/ ";
                    }
                }
                strTitle += "(" +
                    (m_aoAttLevs[i].Att + 1) + ", " + (m_aoAttLevs[i].Lev + 1) + ")";
            }

            return strTitle;
        }

        /// <summary>
        /// Shifts every attribute index at or above lIdx up by one, so entries keep naming the same
        /// attributes after one is inserted at lIdx. Inserting at 2 turns 2 into 3 and leaves 1
        /// alone.
        /// </summary>
        public void HandleInsertAtt(int lIdx)
        {
            for(int i=0; i< this.Count; i++)
            {
                if (m_aoAttLevs[i].Att >= lIdx)
                {
                    m_aoAttLevs[i].Att = m_aoAttLevs[i].Att + 1;
                }
            }
        }

        /// <summary>
        /// Same shift for levels, applied only to entries of attribute lAttIdx.
        /// </summary>
        public void HandleInsertLev(int lAttIdx, int lLevIdx)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (m_aoAttLevs[i].Att == lAttIdx && m_aoAttLevs[i].Lev >= lLevIdx)
                {
                    m_aoAttLevs[i].Lev = m_aoAttLevs[i].Lev + 1;
                }
            }
        }

        /// <summary>
        /// Exchanges attribute indices lIdx and lIdx+1 in every entry, then resorts each concept so
        /// attributes ascend again. Nothing is sorted when neither index is used.
        /// </summary>
        public void HandleMoveAttDown(int lIdx)
        {
            bool bWasChanged = false;
            // The concept count is taken before any index changes.
            int lNumConcepts = GetNumConcepts();
            for (int i = 0; i < this.Count; i++)
            {
                if (m_aoAttLevs[i].Att == lIdx)
                {
                    m_aoAttLevs[i].Att = lIdx + 1;
                    bWasChanged = true;
                }
                else if (m_aoAttLevs[i].Att == (lIdx + 1))
                {
                    m_aoAttLevs[i].Att = lIdx;
                    bWasChanged = true;
                }
            }
            if (bWasChanged)
            {
                SortWithinConcepts(lNumConcepts);
            }
        }

        /// <summary>
        /// Mirror of HandleMoveAttDown, exchanging lIdx with lIdx-1.
        /// </summary>
        public void HandleMoveAttUp(int lIdx)
        {
            bool bWasChanged = false;
            int lNumConcepts = GetNumConcepts();
            for (int i = 0; i < this.Count; i++)
            {
                if (m_aoAttLevs[i].Att == lIdx)
                {
                    m_aoAttLevs[i].Att = lIdx - 1;
                    bWasChanged = true;
                }
                else if (m_aoAttLevs[i].Att == (lIdx - 1))
                {
                    m_aoAttLevs[i].Att = lIdx;
                    bWasChanged = true;
                }
            }
            if (bWasChanged)
            {
                SortWithinConcepts(lNumConcepts);
            }
        }

        /// <summary>
        /// Exchanges level indices lLevIdx and lLevIdx+1 within attribute lAttIdx. No resort
        /// follows, since the sort order depends only on attributes.
        /// </summary>
        public void HandleMoveLevDown(int lAttIdx, int lLevIdx)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (m_aoAttLevs[i].Att == lAttIdx)
                {
                    if (m_aoAttLevs[i].Lev == lLevIdx)
                    {
                        m_aoAttLevs[i].Lev = lLevIdx + 1;
                    }
                    else if (m_aoAttLevs[i].Lev == (lLevIdx + 1))
                    {
                        m_aoAttLevs[i].Lev = lLevIdx;
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of HandleMoveLevDown, exchanging lLevIdx with lLevIdx-1.
        /// </summary>
        public void HandleMoveLevUp(int lAttIdx, int lLevIdx)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (m_aoAttLevs[i].Att == lAttIdx)
                {
                    if (m_aoAttLevs[i].Lev == lLevIdx)
                    {
                        m_aoAttLevs[i].Lev = lLevIdx - 1;
                    }
                    else if (m_aoAttLevs[i].Lev == (lLevIdx - 1))
                    {
                        m_aoAttLevs[i].Lev = lLevIdx;
                    }
                }
            }        
        }

        /// <summary>
        /// Closes the gap left by a removed attribute by shifting higher indices down one. Entries
        /// naming lIdx itself are left as they are, and the manager drops those prohibitions before
        /// calling this.
        /// </summary>
        public void HandleRemoveAtt(int lIdx)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (m_aoAttLevs[i].Att > lIdx)
                {
                    m_aoAttLevs[i].Att = m_aoAttLevs[i].Att - 1;
                }
            }
        }

        /// <summary>
        /// Same as HandleRemoveAtt for the levels of one attribute; entries at lLevIdx itself are
        /// unchanged.
        /// </summary>
        public void HandleRemoveLev(int lAttIdx, int lLevIdx)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (m_aoAttLevs[i].Att == lAttIdx)
                {
                    if (m_aoAttLevs[i].Lev > lLevIdx)
                    {
                        m_aoAttLevs[i].Lev = m_aoAttLevs[i].Lev - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Must be called before the first GetNext. It resets the position and records entry 0's
        /// attribute, or -1 when the list is empty.
        /// </summary>
        public void InitializeIterator()
        {
            this.m_lIteratorAttLevIdx = 0;
            this.m_lIteratorConcept = -1;

            if ( Count > 0 ) 
            {
                this.m_lIteratorFirstAtt = m_aoAttLevs[0].Att;
            } else 
            {
                this.m_lIteratorFirstAtt = -1;
            }
        }

        /// <summary>
        /// A pair is a single concept of exactly two attributes, such as a two-entry list with two
        /// different attributes.
        /// </summary>
        public bool IsPair()
        {
            return (GetNumAtts() == 2 && GetNumConcepts() == 1);
        }

        /// <summary>
        /// Flattens the entries to [Att0, Lev0, Att1, Lev1, ...]; an empty list returns the array
        /// with no size set.
        /// </summary>
        public CLongArray ToLongArray()
        {
            CLongArray alProhib = new CLongArray();
            if (Count > 0)
            {
                int size = Count * 2;
                alProhib.SetSize(size);
                for (int i = 0; i < Count; i++)
                {
                    int index = i * 2;
                    alProhib[index] = m_aoAttLevs[i].Att;
                    alProhib[index + 1] = m_aoAttLevs[i].Lev;
                }
            }
            return alProhib;
        }

        /// <summary>
        /// True when any entry names attribute lAtt, at any level.
        /// </summary>
        public bool UsesAtt(int lAtt)
        {
            for (int i = 0; i < Count; i++)
            {
                if (m_aoAttLevs[i].Att == lAtt) { return true; }
            }
            return false;
        }

        /// <summary>
        /// True only when a single entry matches both the attribute and the level.
        /// </summary>
        public bool UsesLev(int lAtt, int lLev)
        {
            for (int i = 0; i < Count; i++)
            {
                if (m_aoAttLevs[i].Att == lAtt && m_aoAttLevs[i].Lev == lLev) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Exchange-sorts each block of Count/lNumConcepts consecutive entries by attribute,
        /// keeping each level with its attribute and the blocks in their order. With one concept
        /// the whole list is one block.
        /// </summary>
        private void SortWithinConcepts(int lNumConcepts)
        {
            int lNumAttsPerConcept = Convert.ToInt32((double)Count / (double)lNumConcepts);

            for (int i = 0; i < lNumConcepts; i++)
            {
                int lConceptIdx = i * lNumAttsPerConcept;
                for (int j = lConceptIdx, n = (lConceptIdx + lNumAttsPerConcept - 1); j < n; j++)
                {
                    for (int k = j + 1; k <= n; k++)
                    {
                        if (m_aoAttLevs[j].Att > m_aoAttLevs[k].Att)
                        {
                            m_aoAttLevs.Swap<SAttLev>(j, k);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Leaves the array null and Count at 0 until AddAttLev or Load fills them.
        /// </summary>
        public CProhibition()
        {
        }

        /// <summary>
        /// Count is stored with the entries, as an emptied array still holds one unused slot.
        /// </summary>
        public CProhibition(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
        {
            // Keys must match those written by GetObjectData.
            m_aoAttLevs = (SAttLev[])info.GetValue("m_aoAttLevs", typeof(SAttLev[]));
            m_lIteratorAttLevIdx = info.GetInt32("m_lIteratorAttLevIdx");
            m_lIteratorConcept = info.GetInt32("m_lIteratorConcept");
            m_lIteratorFirstAtt = info.GetInt32("m_lIteratorFirstAtt");
            Count = info.GetInt32("Count");
        }

        /// <summary>
        /// Writes the array, the iterator state and Count, so a restored object resumes iteration
        /// where it left off.
        /// </summary>
        public void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("m_aoAttLevs", m_aoAttLevs);
            info.AddValue("m_lIteratorAttLevIdx", m_lIteratorAttLevIdx);
            info.AddValue("m_lIteratorConcept", m_lIteratorConcept);
            info.AddValue("m_lIteratorFirstAtt", m_lIteratorFirstAtt);
            info.AddValue("Count", this.Count);
        }

    }
}
