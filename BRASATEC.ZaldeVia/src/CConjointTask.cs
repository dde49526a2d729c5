using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia {
  // Stores conjoint concepts for a single conjoint task: the concepts along with the attributes' names and levels.
  [Serializable]
  public class CConjointTask : StorableModel<CConjointTask>, IEquatable<CConjointTask> {
    private const int CurrentVersion = 2;
    private readonly List<CConjointConcept> m_aoConjointConcepts;

    // SECTION: StorableModel

    public override void Load(CStudyFile oStudyFile) {
      int studyFileVersion = oStudyFile.Stream.ReadLineInt32();
      Action<CStudyFile> action = null;
      bool convert = true;
      switch (studyFileVersion) {
        case 1:
          action = f => ReadStudyFileVersion1(f);
          break;
        case CurrentVersion:
          action = ReadStudyFileCurrentVersion;
          convert = false;
          break;
        default:
          throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
      }
      // Older formats need the user's approval to convert; refusing raises a cancel exception
      // rather than loading partially.
      if (convert) {
        if (!oStudyFile.ShouldConvert()) {
          throw new StudyConversionCancelException("The study load has been canceled.");
        }
      }
      action(oStudyFile);
    }

    public override void Save(CStudyFile oStudyFile) {
      // The version line must come first because Load reads it before anything else to choose the
      // reader; the count must precede the concepts because the reader loops on it.
      oStudyFile.Stream.WriteLine(CurrentVersion);
      oStudyFile.Stream.WriteLine(m_aoConjointConcepts.Count);
      foreach (CConjointConcept oConcept in m_aoConjointConcepts) {
        oConcept.Save(oStudyFile);
      }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      // The key must match the one read in the serialization constructor, or backup copies will
      // not restore their concepts.
      info.AddValue("m_aoConjointConcepts", m_aoConjointConcepts);
    }

    /// <summary>
    /// Format 2 layout: a concept count line, then each concept's own saved block in order. The
    /// list is cleared first so loading into a used task does not append to old concepts.
    /// </summary>
    private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile) {
      int lConceptCount = oStudyFile.Stream.ReadLineInt32();
      m_aoConjointConcepts.Clear();
      for (int i = 0; i < lConceptCount; i++) {
        m_aoConjointConcepts.Add(new CConjointConcept());
        m_aoConjointConcepts[i].Load(oStudyFile);
      }
    }
    // END SECTION: StorableModel

    public CConjointConcept this[int lIndex] {
      get { return m_aoConjointConcepts[lIndex]; }
      set { m_aoConjointConcepts[lIndex] = value; }
    }

    public override CConjointTask Clone() {
      CConjointTask oClone = new CConjointTask();
      // Zero attributes is enough here because each placeholder is replaced by a clone of the
      // matching concept right after.
      oClone.SetNumConjointConcepts(Count, 0);
      for (int i = 0; i < Count; i++) {
        oClone[i] = m_aoConjointConcepts[i].Clone();
      }
      return oClone;
    }

    public bool Equals(CConjointTask oTask) {
      if (Count != oTask.Count) {
        return false;
      }
      bool bEqual = true;
      // Stops at the first mismatch; concepts are compared by position, so the same concepts in a
      // different order are not equal.
      for (int i = 0; (i < Count) && bEqual; ++i) {
        bEqual = m_aoConjointConcepts[i].Equals(oTask[i]);
      }
      return bEqual;
    }

    // Number of conjoint concepts in this conjoint task.
    public int Count {
      get { return m_aoConjointConcepts.Count; }
    }

    // Called when an attribute is inserted in the conjoint task's design.  The actual attribute does not have to be inserted into the contained concepts before this is called.  This handles inserting dummy levels as well.
    public void HandleInsertAtt(int lAttIdx) {
      // Each concept receives the same index, so attribute positions stay aligned across all
      // concepts in the task.
      for (int i = 0; i < Count; i++) {
        m_aoConjointConcepts[i].HandleInsertAtt(lAttIdx);
      }
    }

    // Called after a new level has been inserted into an already existing attribute.  Called on each CConjointConcept object.
    public void HandleInsertLev(int lAttIdx, int lLevIdx) {
      for (int i = 0; i < Count; i++) {
        m_aoConjointConcepts[i].HandleInsertLev(lAttIdx, lLevIdx);
      }
    }

    // Called after the attribute at the specified index has been removed from the task's design.  This propagates the removal to the conjoint concepts.
    public void HandleRemoveAtt(int lAttIdx) {
      for (int i = 0; i < Count; i++) {
        m_aoConjointConcepts[i].HandleRemoveAtt(lAttIdx);
      }
    }

    // Level lLevIdx of attribute lAttIdx is about to be removed from the task's design.  This function handles calling into the contained conjoint concepts to propagate the level removal.
    public void HandleRemoveLev(int lAttIdx, int lLevIdx) {
      for (int i = 0; i < Count; i++) {
        m_aoConjointConcepts[i].HandleRemoveLev(lAttIdx, lLevIdx);
      }
    }

    // Called after the attribute at the specified index has been moved down in the conjoint task's design.  This propagates the move to the conjoint concepts.
    public void HandleMoveAttDown(int lAttIdx) {
      for (int i = 0; i < Count; i++) {
        m_aoConjointConcepts[i].HandleMoveAttDown(lAttIdx);
      }
    }

    // Called after the attribute at the specified index has been moved up in the conjoint task's design.  This propagates the move to the conjoint concepts.
    public void HandleMoveAttUp(int lAttIdx) {
      for (int i = 0; i < Count; i++) {
        m_aoConjointConcepts[i].HandleMoveAttUp(lAttIdx);
      }
    }

    // Called after the specified attribute's level has been moved down in the conjoint task's design.  This propagates the move to the conjoint concepts.
    public void HandleMoveLevDown(int lAttIdx, int lLevIdx) {
      for (int i = 0; i < Count; i++) {
        m_aoConjointConcepts[i].HandleMoveLevDown(lAttIdx, lLevIdx);
      }
    }

    // Called after the specified attribute's level has been moved up in the conjoint task's design.  This propagates the move to the conjoint concepts.
    public void HandleMoveLevUp(int lAttIdx, int lLevIdx) {
      for (int i = 0; i < Count; i++) {
        m_aoConjointConcepts[i].HandleMoveLevUp(lAttIdx, lLevIdx);
      }
    }

    public bool HasConceptsWithHiddenAttributes() {
      return m_aoConjointConcepts.Any(c => c.HasHiddenAttributes());
    }

    public bool HasPartiallyHiddenAttributesAcrossConcepts() {
      if (Count > 0) {
        // Attribute count is taken from the first concept only, so every concept is assumed to
        // hold at least that many attributes. An uninitialized attribute counts as not hidden, so
        // an unset slot next to a visible one in another concept is not reported as partial
        // hiding.
        for (int i = 0, numAttributes = m_aoConjointConcepts[0].Count; i < numAttributes; ++i) {
          bool firstIsHidden = false;
          if (!m_aoConjointConcepts[0].IsUninitializedAttribute(i)) {
            firstIsHidden = m_aoConjointConcepts[0].IsHiddenAttribute(i);
          }
          for (int j = 1; j < Count; ++j) {
            bool jIsHidden = false;
            if (!m_aoConjointConcepts[j].IsUninitializedAttribute(i)) {
              jIsHidden = m_aoConjointConcepts[j].IsHiddenAttribute(i);
            }
            // Any single concept that disagrees with the first is enough; for example, attribute 2
            // hidden in concept 0 but shown in concept 3 returns true at once.
            if (firstIsHidden != jIsHidden) {
              return true;
            }
          }
        }
      }
      return false;
    }

    public bool HasUninitializedAttributes() {
      return m_aoConjointConcepts.Any(c => c.HasUninitializedAttributes());
    }

    public bool IsCompletelyUninitialized() {
      // On an empty task this returns true, while HasConceptsWithHiddenAttributes and
      // HasUninitializedAttributes return false.
      return m_aoConjointConcepts.All(c => c.IsCompletelyUninitialized());
    }

    // Returns true iff the specified level is used in a conjoint concept as either visible or hidden.
    public bool IsLevelUsed(int lAttIdx, int lLevIdx) {
      return m_aoConjointConcepts.Any(c => c.IsLevelUsed(lAttIdx, lLevIdx));
    }

    // Skips the initial numeric field, then reads the user name.  Returns user name.  Assumes oStudyFile is open for reading.
    public string ReadStudyFileVersion1(CStudyFile oStudyFile) {
      // This leading number is read and discarded, but it must still be consumed to keep the
      // stream aligned on the user name line.
      oStudyFile.Stream.ReadLineInt32();
      string sUserName = oStudyFile.Stream.ReadLine();
      int lNumConjointConcepts = oStudyFile.Stream.ReadLineInt32();
      m_aoConjointConcepts.Clear();
      for (int i = 0; i < lNumConjointConcepts; ++i) {
        m_aoConjointConcepts.Add(new CConjointConcept());
        m_aoConjointConcepts[i].Load(oStudyFile);
      }
      return sUserName;
    }

    // Call this before saving conjoint concepts in order to remove hidden attribute contents (so they aren't saved).
    public void UninitializeHiddenAttributes() {
      for (int i = 0; i < Count; ++i) {
        m_aoConjointConcepts[i].UninitializeHiddenAttributes();
      }
    }

    // Sets the number of conjoint concepts in this conjoint task.  Adds new conjoint concepts if needed with the specified number of attributes and levels.  Removes conjoint concepts if needed.  This does not currently change existing conjoint concepts' number of attributes or their number of levels.
    public void SetNumConjointConcepts(int lNumConjointConcepts, int lNumAtts) {
      // Trims from the end, so the surviving concepts keep their positions; growing only appends,
      // so existing concepts keep their attribute layout and only new ones get lNumAtts
      // attributes.
      while (m_aoConjointConcepts.Count > lNumConjointConcepts) {
        m_aoConjointConcepts.RemoveAt(m_aoConjointConcepts.Count - 1);
      }
      while (m_aoConjointConcepts.Count < lNumConjointConcepts) {
        m_aoConjointConcepts.Add(new CConjointConcept());
        m_aoConjointConcepts.Last().SetNumAttributes(lNumAtts);
      }
    }

    // MARK: - Backup support

    public CConjointTask() {
      m_aoConjointConcepts = new List<CConjointConcept>();
    }

    /// <summary>
    /// Used when restoring a backup copy; the stored list is taken as the task's list.
    /// </summary>
    public CConjointTask(SerializationInfo info, StreamingContext context) {
      m_aoConjointConcepts = (List<CConjointConcept>) info.GetValue("m_aoConjointConcepts", typeof(List<CConjointConcept>));
    }
  }
}
