/*
 * Keeps an ordered list of CAttListMemberAna objects and lets callers add, insert, remove, find by
 * AttributeListIndex and enumerate them. Save writes a version line, the member count and then
 * each member's own block in list order. Load accepts only version 1, clears the list and rebuilds
 * it by creating a default member for each counted entry and letting that member load itself.
 * Member blocks carry their own versions, so older members convert inside CAttListMemberAna.Load
 * even though this collection has a single layout. Clone copies every member, and Dispose only
 * empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;


namespace BRASATEC.ZaldeVia
{
    //=====================Class CAttListMemberAnaArray=============================//
    //
    [Serializable]
    public class CAttListMemberAnaArray : StorableModel<CAttListMemberAnaArray>, IDisposable, IEnumerable<CAttListMemberAna>
    {
        /// <summary>
        /// Only version 1 is accepted, so no conversion path exists for this type.
        /// </summary>
        const int CurrentVersion = 1;

        /// <summary>
        /// The single backing store for Count, the indexer, enumeration, Save and every find or
        /// remove method.
        /// </summary>
        private List<CAttListMemberAna> m_aoAttListMemberAnas;
        //------------------------- Properties --------------------------------------//
        public Int32 Count
        {
            // The number of members currently held. Save writes this same count before the member
            // blocks.
            get { return m_aoAttListMemberAnas.Count; }
        }
        //--------------------------------------------------------------------------//
        public CAttListMemberAna this[Int32 lIndex]
        {
            // Indexes follow List rules: anything outside 0 to Count - 1 throws
            // ArgumentOutOfRangeException.
            get { return m_aoAttListMemberAnas[lIndex]; }
            set { m_aoAttListMemberAnas[lIndex] = value; }
        }
        //---------------------------- Methods --------------------------------------//
        public override void Load(CStudyFile oStudyFile)
        {
            Int32 lFileVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oMethod;
            Boolean bIsConversion = true;

            switch (lFileVersion)
            {
                // Any other version reaches the default branch and throws, so bIsConversion is
                // always false when the check below runs.
                case CurrentVersion:
                    oMethod = ReadStudyFileCurrentVersion;
                    bIsConversion = false;
                    break;
                default:
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (bIsConversion && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            oMethod(oStudyFile);
        }
        //---------------------------------------------------------------------//
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);

            // The count comes first so the reader knows how many members follow; each member then
            // writes its own version.
            oStudyFile.Stream.WriteLine(m_aoAttListMemberAnas.Count);

            // Members are written in list order. Load restores that order, so positions survive a
            // save and load.
            foreach (CAttListMemberAna attListMemberAna in m_aoAttListMemberAnas)
            {
                attListMemberAna.Save(oStudyFile);
            }
        }
        //---------------------------------------------------------------------//
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("m_aoAttListMemberAnas", m_aoAttListMemberAnas);
        }
        //---------------------------------------------------------------------//
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // This count decides how many member blocks are read next.
            Int32 lOfAttListMemberAnas = oStudyFile.Stream.ReadLineInt32();

            // Existing members are dropped before loading, so a load replaces the list.
            m_aoAttListMemberAnas.Clear();

            for (Int32 i = 0; i < lOfAttListMemberAnas; i++)
            {
                // The new member starts with constructor defaults, which a version 1 member block
                // does not overwrite for PriceConstraint and LevelConstraints.
                m_aoAttListMemberAnas.Add(new CAttListMemberAna());
                // Position i is valid because the list was cleared and one member has just been
                // added per pass.
                m_aoAttListMemberAnas[i].Load(oStudyFile);
            }
        }
        //---------------------------------------------------------------------//
        public void Add(CAttListMemberAna oAttListMemberAna)
        {
            // No check for a repeated AttributeListIndex is made. Lookups by index then return the
            // first match.
            m_aoAttListMemberAnas.Add(oAttListMemberAna);
        }
        //---------------------------------------------------------------------//
        public Int32 AttributeListIndexToIdx(Int32 lAttributeListIndex)
        {
            // Returns the position of the first member with that attribute-list index, or -1 if
            // none has it.
            return m_aoAttListMemberAnas.FindIndex((i) => i.AttributeListIndex == lAttributeListIndex);
        }
        //---------------------------------------------------------------------//
        public override CAttListMemberAnaArray Clone()
        {
            // Deep copy: each member is cloned into a new list.
            CAttListMemberAnaArray oAttListMemberAnaArray = new CAttListMemberAnaArray()
            {
                m_aoAttListMemberAnas = m_aoAttListMemberAnas.Select<CAttListMemberAna, CAttListMemberAna>(a => a.Clone()).ToList<CAttListMemberAna>()
            };

            return oAttListMemberAnaArray;
        }
        //---------------------------------------------------------------------//
        public CAttListMemberAna GetByAttributeListIndex(Int32 lAttributeListIndex)
        {
            // Returns null when no member has that index.
            return m_aoAttListMemberAnas.Find(a => a.AttributeListIndex == lAttributeListIndex);
        }
        //---------------------------------------------------------------------//
        public void Insert(CAttListMemberAna oAttListMemberAna, Int32 lIndex)
        {
            // Follows List.Insert: lIndex may range from 0 to Count, and Count appends at the end.
            m_aoAttListMemberAnas.Insert(lIndex, oAttListMemberAna);
        }
        //---------------------------------------------------------------------//
        public void Remove(Int32 lIndex)
        {
            // Removes by list position, not by AttributeListIndex.
            m_aoAttListMemberAnas.RemoveAt(lIndex);
        }
        //---------------------------------------------------------------------//
        public void RemoveAll()
        {
            m_aoAttListMemberAnas.Clear();
        }
        //---------------------------------------------------------------------//
        public void RemoveByAttributeListIndex(Int32 lAttributeListIndex)
        {
            // An unknown index is ignored.
            Int32 lIdx = AttributeListIndexToIdx(lAttributeListIndex);
            if (lIdx >= 0)
            {
                // Only the first member with a matching index is removed, as
                // AttributeListIndexToIdx returns the first match.
                m_aoAttListMemberAnas.RemoveAt(lIdx);
            }
        }
        //---------------------- Constructors ---------------------------------------//
        public CAttListMemberAnaArray()
            : base()
        {
            // Starts empty. Load and the serialization constructor fill or replace this list.
            m_aoAttListMemberAnas = new List<CAttListMemberAna>();
        }
        //---------------------------------------------------------------------//
        public CAttListMemberAnaArray(SerializationInfo info, StreamingContext context)
        {
            // Restores the list stored under the key used in GetObjectData.
            m_aoAttListMemberAnas = (List<CAttListMemberAna>)info.GetValue("m_aoAttListMemberAnas", typeof(List<CAttListMemberAna>));
        }
        //---------------------------------------------------------------------//
        public void Dispose()
        {
            // Dispose only empties the list; members are not disposed.
            RemoveAll();
        }
        //---------------------------------------------------------------------//
        public IEnumerator<CAttListMemberAna> GetEnumerator()
        {
            // Enumerates the backing list directly, so adding or removing members during a foreach
            // makes the enumerator throw.
            return m_aoAttListMemberAnas.GetEnumerator();
        }
        //---------------------------------------------------------------------//
        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator forwards to the generic one, so both walk the same list.
            return GetEnumerator();
        }
        //---------------------------------------------------------------------//
    }
}
