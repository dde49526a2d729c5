namespace BRASATEC.ZaldeVia
{
  using System;
  using System.Linq;
  using System.Runtime.Serialization;

  /// <summary>
  /// This class represents a tuple.  A tuple is an ordered list of indices.  This class is used by complex variables
  /// and intersections in conjunction with the CTupleArray.
  /// </summary>
  [Serializable]
  public class CTuple : IPersistant, ICloneable<CTuple>, ISerializable
  {
    /// <summary>
    /// Wraps each index as a long item in a list, in index order.
    /// </summary>
    public IQstItem GetQstObject(CSymbolTables oSymbolTables)
    {
      var qst = new CQstItemList();
      var factory = new CQstItemFactory();
      for (int i=0; i<Count; i++)
      {
        qst.AddItem(factory.GetNewLong(m_alIndices[i]));
      }
      return qst;
    }

    private const int CurrentVersion = 1;

    #region Properties

    public int Count
    {
      get;
      private set;
    }

    public int this[int lIndex]
    {
      get { return (m_alIndices[lIndex]); }
      set { m_alIndices[lIndex] = value; }
    }

    #endregion Properties
    #region Variables

    // This is the list of indices is in the same order as the variables in a complex variable.
    private int[] m_alIndices;

    #endregion Variables
    #region Methods

    public void Load(CStudyFile oStudyFile)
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

      // convertFromOldVersion is always false by the time this is reached, because any other
      // version has already thrown.
      if (convertFromOldVersion && !oStudyFile.ShouldConvert())
      {
        throw new StudyConversionCancelException("The study load has been canceled.");
      }
      readFunc(oStudyFile);
    }

    public void Save(CStudyFile oStudyFile)
    {
      // The order written here is version, count, then one index per line, which is what Load
      // expects.
      oStudyFile.Stream.WriteLine(CurrentVersion);
      oStudyFile.Stream.WriteLine(Count);
      for (int i = 0; i < Count; ++i)
      {
        oStudyFile.Stream.WriteLine(m_alIndices[i]);
      }
    }

    private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
    {
      Count = oStudyFile.Stream.ReadLineInt32();
      // The array for a zero count has one slot so that it is never empty. Count stays 0, so the
      // slot is never read as an index.
      m_alIndices = (Count > 0) ? new int[Count] : new int[1];
      for (int i = 0; i < Count; ++i)
      {
        m_alIndices[i] = oStudyFile.Stream.ReadLineInt32();
      }
    }

    /// <summary>
    /// This method initializes the tuple.
    /// This Initialize function will set the size of the list to be used.
    /// </summary>
    /// <param name="lSize">Size of the index list.</param>
    public void Initialize(int lSize)
    {
      // Any existing indices are discarded. The new array holds lSize zeros.
      m_alIndices = new int[lSize];
      Count = lSize;
    }

    // Since An intersection has a tuple inside of it, an intersection will call this
    // method when it is duplicated.
    public CTuple Clone()
    {
      CTuple oTuple = new CTuple();

      oTuple.Initialize(this.Count);
      // Only the first Count entries are copied, into a new array, so the clone shares no storage
      // with the original.
      Array.Copy(m_alIndices, oTuple.m_alIndices, this.Count);
      return oTuple;
    }

    object ICloneable.Clone()
    {
      return Clone();
    }

    #endregion Methods
    #region Constructor

    /// <summary>
    /// Class constructor.  Initializes member fields.
    /// </summary>
    public CTuple()
      : base()
    {
    }

    #endregion Constructor

        #region Serialization
        public CTuple(SerializationInfo info, StreamingContext context)
        {
            // Count is restored separately and is not derived from the array length.
            this.m_alIndices = (int[])info.GetValue("m_alIndices", typeof(int[]));
            this.Count = info.GetInt32("Count");
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("m_alIndices", this.m_alIndices);
            info.AddValue("Count", this.Count);
        }
        #endregion
    }
}
