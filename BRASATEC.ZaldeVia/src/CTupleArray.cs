namespace BRASATEC.ZaldeVia
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Runtime.Serialization;

  /// <summary>
  /// This class represents a list of tuple objects.  If used in a complex variable, then each tuple object is a column.
  /// An intersection uses this class in order to track which cells are considered the intersection.
  /// </summary>
  [Serializable]
  public class CTupleArray : StorableModel<CTupleArray>, IEnumerable<CTuple>
  {
    /// <summary>
    /// The version number is written separately from the version of each tuple, and each CTuple
    /// writes its own version line.
    /// </summary>
    private const int CurrentVersion = 1;

    #region Properties

    public int Count
    {
      get { return (m_aoTuples.Count); }
    }

    public CTuple this[int index]
    {
      get { return (m_aoTuples[index]); }
      set { m_aoTuples[index] = value; }
    }

    #endregion Properties
    #region Variables

    // This list will be in the same order as the columns in the complex variable.
    // For an intersection, these will be the cells to be considered in the intersection.
    private List<CTuple> m_aoTuples;

    #endregion Variables
    #region Methods

    public IQstItem GetQstObject(CSymbolTables oSymbolTables)
    {
      var qst = new CQstItemList();
      for (int i=0; i<Count; i++)
      {
        qst.AddItem(m_aoTuples[i].GetQstObject(oSymbolTables));
      }
      return qst;
    }

    /// <summary>
    /// Expects the version line, then the tuple count, then each tuple in its own CTuple format.
    /// </summary>
    public override void Load(CStudyFile oStudyFile)
    {
      int lVersion = oStudyFile.Stream.ReadLineInt32();
      Action<CStudyFile> readFunc;
      bool convertFromOldVersion = true;

      if (lVersion == CurrentVersion)
      {
        readFunc = ReadStudyFileCurrentVersion;
        convertFromOldVersion = false;
      }
      else
      {
        throw new System.Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
      }

      if (convertFromOldVersion && !oStudyFile.ShouldConvert())
      {
        throw new StudyConversionCancelException("The study load has been canceled.");
      }
      readFunc(oStudyFile);
    }

    public override void Save(CStudyFile oStudyFile)
    {
      oStudyFile.Stream.WriteLine(CurrentVersion);
      oStudyFile.Stream.WriteLine(this.Count);
      for (int i = 0; i < this.Count; ++i)
      {
        m_aoTuples[i].Save(oStudyFile);
      }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("m_aoTuples", m_aoTuples);
    }

    private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
    {
      // A new list replaces the current tuples, so nothing from before survives the load.
      int lNumTuples = oStudyFile.Stream.ReadLineInt32();
      m_aoTuples = new List<CTuple>();
      for (int i = 0; i < lNumTuples; ++i)
      {
        CTuple oTuple = new CTuple();
        oTuple.Load(oStudyFile);
        m_aoTuples.Add(oTuple);
      }
    }

    /// <summary>
    /// Adds a new tuple element.
    /// </summary>
    public void Add(CTuple oTuple)
    {
      m_aoTuples.Add(oTuple);
    }

    /// <summary>
    /// Append a tuple array object to this one.
    /// </summary>
    /// <param name="oArray">The array object to be appended.</param>
    public void Append(CTupleArray oArray)
    {
      // Only the references are added, so the tuples end up shared with oArray. Use Clone when an
      // independent copy is needed.
      m_aoTuples.AddRange(oArray);
    }

    // The CComplexVariable will call this method when it is Cloned.
    // We clone so that we don't have the problem of two pointers being in different objects.
    public override CTupleArray Clone()
    {
      // Each tuple is cloned so that the copy and the original never share a CTuple instance.
      CTupleArray oTuples = new CTupleArray();

      for (int i = 0; i < Count; ++i)
      {
        oTuples.Add(m_aoTuples[i].Clone());
      }
      return oTuples;
    }

    /// <summary>
    /// Inserts an element at a specific index in the array.
    /// </summary>
    /// <param name="oTuple"></param>
    /// <param name="lIndex"></param>
    public void Insert(CTuple oTuple, int lIndex)
    {
      m_aoTuples.Insert(lIndex, oTuple);
    }

    /// <summary>
    /// Removes all elements from the array.
    /// </summary>
    public void RemoveAll()
    {
      m_aoTuples.Clear();
    }

    /// <summary>
    /// Removes a specific element from the array.
    /// </summary>
    /// <param name="lIndex">The index of the element to be removed.</param>
    public void Remove(int lIndex)
    {
      m_aoTuples.RemoveAt(lIndex);
    }

    internal int[][] To2DArray()
    {
      int[][] alArray = new int[this.Count][];

      // An empty array gives a zero-length jagged array and never null.
      if (this.Count == 0)
      {
        return new int[0][];
      }
      for (int i = 0; i < m_aoTuples.Count; ++i)
      {
        CTuple oTuple = m_aoTuples[i];

        // Each row is sized by its own tuple's Count, so the rows can differ in length.
        alArray[i] = new int[oTuple.Count];
        for (int j = 0; j < oTuple.Count; ++j)
        {
          alArray[i][j] = oTuple[j];
        }
      }
      return alArray;
    }

    public IEnumerator<CTuple> GetEnumerator()
    {
      // The cast picks the list's IEnumerable<CTuple> enumerator, so changing the list while
      // enumerating throws.
      return ((IEnumerable<CTuple>)m_aoTuples).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion Methods
    #region Constructor

    /// <summary>
    /// Class constructor.  Initializes member fields.
    /// </summary>
    public CTupleArray()
      : base()
    {
      m_aoTuples = new List<CTuple>();
    }

    #endregion Constructor

    #region Serializaton
    public CTupleArray(SerializationInfo info, StreamingContext context)
    {
      // Only the list is serialized. Each CTuple restores itself through its own serialization
      // constructor.
      this.m_aoTuples = (List<CTuple>)info.GetValue("m_aoTuples", typeof(List<CTuple>));
    }
    #endregion
  }
}
